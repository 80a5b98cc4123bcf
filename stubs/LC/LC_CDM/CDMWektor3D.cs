// Zastępstwo biblioteki producenta LC_CDM: napisane na podstawie wywołań w programie RusztPalowy.
using System;

namespace LC_CDM
{
    /// <summary>
    /// Wektor 3D.
    /// </summary>
    [Serializable]
    public class CDMWektor3D
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public CDMWektor3D(double x, double y, double z) { X = x; Y = y; Z = z; }
        public CDMWektor3D(CDMPunkt od, CDMPunkt doPkt) : this(doPkt.X - od.X, doPkt.Y - od.Y, doPkt.Z - od.Z) { }

        public double Dlugosc { get { return Math.Sqrt(X * X + Y * Y + Z * Z); } }

        public static CDMWektor3D operator *(CDMWektor3D v, double k) { return new CDMWektor3D(v.X * k, v.Y * k, v.Z * k); }
    }
}
