// Zastępstwo biblioteki producenta LC_MAT: napisane na podstawie wywołań w programie RusztPalowy.
// Kompiluje się w projekcie programu, bo przyjmuje jego MainWindow i TrybRysowania.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using RusztPalowy;

namespace LC_MAT
{
    /// <summary>
    /// Kamera orbitująca (R, theta, phi) wokół środka sceny, sterowana myszą na kanwach.
    /// Środkiem sceny jest początek układu (Kreslarz3D przesuwa środek bryły do (0,0,0)), oś Y sceny
    /// jest pionowa. Kąty w radianach: phi od pionu (0 - widok z góry), theta w poziomie od osi +Z sceny
    /// (modelowe -Y) w stronę +X; theta = 0, phi = π/2 - kamera po stronie -Y modelu, theta = 3π/2 - po stronie -X.
    /// Mysz: lewy przycisk obraca, kółko przybliża (zmienia R), środkowy przesuwa kanwę c3 po c4.
    /// Prawego przycisku nie używa (MainWindow wybiera nim pal).
    /// </summary>
    public class SphericalCameraController
    {
        public double CameraR { get; set; }
        public double CameraTheta { get; set; }
        public double CameraPhi { get; set; }
        public event EventHandler CameraPositionChanged;

        private const double katNaPiksel = 0.01;

        private readonly PerspectiveCamera camera;
        private readonly Canvas canvasPrzesuwany, canvasBazowy;
        private MouseButton? wcisniety;
        private Point ostatniPkt;

        /// <summary>
        /// c1 - kanwa obrotu myszą, c2 - kanwa kółka myszy, c3 - kanwa przesuwana, c4 - kanwa,
        /// w której mierzy się ruch myszy (rodzic c3). window i tryb nie są potrzebne: ukryta
        /// kanwa 3D w trybie 2D nie dostaje zdarzeń myszy.
        /// </summary>
        public SphericalCameraController(PerspectiveCamera camera, Viewport3D viewport, MainWindow window, Canvas c1, Canvas c2, double R, double theta, double phi, Canvas c3, Canvas c4, TrybRysowania tryb)
        {
            this.camera = camera;
            canvasPrzesuwany = c3;
            canvasBazowy = c4;
            CameraR = R;
            CameraTheta = theta;
            CameraPhi = phi;

            // WPF liczy rzut z tan(FieldOfView/2); kąt ponad 180° (Kreslarz3D podaje 300) obraca obraz
            // o 180°, więc zostaje kąt o tym samym rozwarciu bez obrotu (300 -> 60).
            if (camera.FieldOfView > 180) camera.FieldOfView = 360 - camera.FieldOfView;
            viewport.Camera = camera;

            c1.MouseDown += Canvas_MouseDown;
            c1.MouseMove += Canvas_MouseMove;
            c1.MouseUp += Canvas_MouseUp;
            c2.MouseWheel += Canvas_MouseWheel;

            PositionCamera();
        }

        public void PositionCamera()
        {
            double sinPhi = Math.Sin(CameraPhi);
            Vector3D v = new Vector3D(sinPhi * Math.Sin(CameraTheta), Math.Cos(CameraPhi), sinPhi * Math.Cos(CameraTheta)) * CameraR;

            camera.Position = (Point3D)v;
            camera.LookDirection = -v;
            camera.UpDirection = new Vector3D(0, 1, 0);

            CameraPositionChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Canvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left && e.ChangedButton != MouseButton.Middle) return;
            wcisniety = e.ChangedButton;
            ostatniPkt = e.GetPosition(canvasBazowy);
            Mouse.Capture((IInputElement)sender);
        }

        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (wcisniety == null) return;
            Point pkt = e.GetPosition(canvasBazowy);
            Vector d = pkt - ostatniPkt;
            ostatniPkt = pkt;

            if (wcisniety == MouseButton.Left)
            {
                // Ruch w prawo obraca model w prawo, ruch w dół podnosi kamerę. phi zostaje między
                // biegunami (widok z góry ma phi = 2π + 0.01, czyli 0.01).
                CameraTheta -= d.X * katNaPiksel;
                CameraPhi = Math.Min(Math.PI - 0.01, Math.Max(0.01, Math.IEEERemainder(CameraPhi, 2 * Math.PI) - d.Y * katNaPiksel));
                PositionCamera();
            }
            else
            {
                Canvas.SetLeft(canvasPrzesuwany, Canvas.GetLeft(canvasPrzesuwany) + d.X);
                Canvas.SetTop(canvasPrzesuwany, Canvas.GetTop(canvasPrzesuwany) + d.Y);
            }
        }

        private void Canvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != wcisniety) return;
            wcisniety = null;
            Mouse.Capture(null);
        }

        private void Canvas_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            CameraR *= e.Delta > 0 ? 0.9 : 1 / 0.9;
            PositionCamera();
        }
    }
}
