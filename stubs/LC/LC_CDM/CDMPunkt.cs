// Zastępstwo biblioteki producenta LC_CDM: napisane na podstawie wywołań w programie RusztPalowy.
using System;
using System.Collections.Generic;

namespace LC_CDM
{
    /// <summary>
    /// Punkt 2D/3D z opcjonalną nazwą (ID).
    /// </summary>
    [Serializable]
    public class CDMPunkt
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public string ID { get; set; }
        public List<string> ListaInnychID { get; set; }

        public CDMPunkt() { }
        public CDMPunkt(double x, double y) : this("", x, y, 0) { }
        public CDMPunkt(double x, double y, double z) : this("", x, y, z) { }
        public CDMPunkt(string id, double x, double y) : this(id, x, y, 0) { }
        public CDMPunkt(string id, double x, double y, double z)
        {
            ID = id; X = x; Y = y; Z = z;
        }

        public CDMPunkt PolarP(double d, bool zmienId = false, string noweId = "") { throw new NotImplementedException(); }
        public CDMPunkt PolarL(double d, bool zmienId = false, string noweId = "") { throw new NotImplementedException(); }
        public CDMPunkt PolarG(double d, bool zmienId = false, string noweId = "") { throw new NotImplementedException(); }
        public CDMPunkt PolarD(double d, bool zmienId = false, string noweId = "") { throw new NotImplementedException(); }
        public CDMPunkt Rotacja(CDMPunkt srodek, double kat) { throw new NotImplementedException(); }

        public static CDMPunkt operator +(CDMPunkt p, CDMWektor3D v) { throw new NotImplementedException(); }
    }
}
