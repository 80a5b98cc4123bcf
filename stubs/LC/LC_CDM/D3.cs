// Zastępstwo biblioteki producenta LC_CDM: napisane na podstawie wywołań w programie RusztPalowy.
using System.Windows.Media.Media3D;

namespace LC_CDM
{
    /// <summary>
    /// Pomocnicze funkcje 3D (WPF).
    /// </summary>
    public static class D3
    {
        public static Vector3D XVector(double dl = 1) { return new Vector3D(dl, 0, 0); }
        public static Vector3D YVector(double dl = 1) { return new Vector3D(0, dl, 0); }
        public static Vector3D ZVector(double dl = 1) { return new Vector3D(0, 0, dl); }
        public static Transform3D Rotate(Vector3D os, Point3D srodek, double katDeg) { return new RotateTransform3D(new AxisAngleRotation3D(os, katDeg), srodek); }
    }
}
