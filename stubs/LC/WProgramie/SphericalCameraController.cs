// Zastępstwo biblioteki producenta LC_MAT: napisane na podstawie wywołań w programie RusztPalowy.
// Kompiluje się w projekcie programu, bo przyjmuje jego MainWindow i TrybRysowania.
using System;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using RusztPalowy;

namespace LC_MAT
{
    /// <summary>
    /// Kamera orbitująca (R, theta, phi) wokół środka sceny, sterowana myszą na kanwach.
    /// </summary>
    public class SphericalCameraController
    {
        public double CameraR { get; set; }
        public double CameraTheta { get; set; }
        public double CameraPhi { get; set; }
        public event EventHandler CameraPositionChanged;

        public SphericalCameraController(PerspectiveCamera camera, Viewport3D viewport, MainWindow window, Canvas c1, Canvas c2, double R, double theta, double phi, Canvas c3, Canvas c4, TrybRysowania tryb)
        {
            throw new NotImplementedException();
        }

        public void PositionCamera() { throw new NotImplementedException(); }
    }
}
