// Zastępstwo biblioteki producenta LC_MAT: napisane na podstawie wywołań w programie RusztPalowy.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace LC_MAT
{
    /// <summary>
    /// Krawędź siatki (para punktów) do usuwania powtórzeń w HashSet.
    /// Krawędź a-b jest równa krawędzi b-a.
    /// </summary>
    public class Edge
    {
        public Point3D P1 { get; }
        public Point3D P2 { get; }

        public Edge(Point3D p1, Point3D p2) { P1 = p1; P2 = p2; }

        public override bool Equals(object obj)
        {
            Edge e = obj as Edge;
            return e != null && ((P1 == e.P1 && P2 == e.P2) || (P1 == e.P2 && P2 == e.P1));
        }

        // XOR nie zależy od kolejności punktów, tak jak Equals
        public override int GetHashCode() { return P1.GetHashCode() ^ P2.GetHashCode(); }
    }

    /// <summary>
    /// Budowa siatek MeshGeometry3D.
    /// Bryły wypukłe (prostopadłościan, graniastosłup, ostrosłup, kula, rurka torusa) mają ściany
    /// skierowane na zewnątrz niezależnie od kolejności podanych wektorów; wielokąt płaski zostaje
    /// w kolejności punktów. Materiał modelu jest dwustronny, więc widać obie strony ścian.
    /// </summary>
    public static class MeshExtensions
    {
        public static GeometryModel3D MakeModel(MeshGeometry3D mesh, Brush brush)
        {
            Material material = new DiffuseMaterial(brush);
            return new GeometryModel3D(mesh, material) { BackMaterial = material };
        }

        /// <summary>
        /// Osie X (czerwona), Y (zielona), Z (niebieska) jako pręty o przekroju cross (przy 0: axisLength/50),
        /// podniesione o zOffset w górę (oś Y sceny), żeby nie chowały się w powierzchni w punkcie origin.
        /// </summary>
        public static void AddAxes(Model3DGroup group, Point3D origin, double axisLength = 1, double zOffset = 0, double cross = 0)
        {
            double gr = cross > 0 ? cross : axisLength / 50;
            Point3D p0 = origin + new Vector3D(0, zOffset, 0);
            Vector3D[] osie = { new Vector3D(axisLength, 0, 0), new Vector3D(0, axisLength, 0), new Vector3D(0, 0, axisLength) };
            Brush[] kolory = { Brushes.Red, Brushes.Green, Brushes.Blue };

            for (int i = 0; i < 3; i++)
            {
                MeshGeometry3D mesh = new MeshGeometry3D();
                mesh.AddPolygonEdges(new HashSet<Edge>(), gr, p0, p0 + osie[i]);
                group.Children.Add(MakeModel(mesh, kolory[i]));
            }
        }

        /// <summary>
        /// Prostopadłościan (równoległościan) o narożniku corner i krawędziach dx, dy, dz.
        /// </summary>
        public static void AddBox(this MeshGeometry3D mesh, Point3D corner, Vector3D dx, Vector3D dy, Vector3D dz)
        {
            Point3D p0 = corner, p1 = corner + dx, p2 = p1 + dy, p3 = corner + dy;
            Point3D p4 = p0 + dz, p5 = p1 + dz, p6 = p2 + dz, p7 = p3 + dz;
            Point3D srodek = corner + 0.5 * (dx + dy + dz);

            DodajCzworokat(mesh, p0, p3, p2, p1, srodek);
            DodajCzworokat(mesh, p4, p5, p6, p7, srodek);
            DodajCzworokat(mesh, p0, p1, p5, p4, srodek);
            DodajCzworokat(mesh, p1, p2, p6, p5, srodek);
            DodajCzworokat(mesh, p2, p3, p7, p6, srodek);
            DodajCzworokat(mesh, p3, p0, p4, p7, srodek);
        }

        /// <summary>
        /// Graniastosłup: wielokąt podstawy przesunięty o wektor axis; capped dodaje obie podstawy.
        /// </summary>
        public static void AddCylinder(this MeshGeometry3D mesh, Point3D[] basePolygon, Vector3D axis, bool capped)
        {
            int n = basePolygon.Length;
            Point3D sr = Srodek(basePolygon);
            Point3D wewn = sr + 0.5 * axis;

            for (int i = 0; i < n; i++)
            {
                Point3D a = basePolygon[i], b = basePolygon[(i + 1) % n];
                DodajCzworokat(mesh, a, b, b + axis, a + axis, wewn);
                if (capped)
                {
                    DodajTrojkat(mesh, sr, a, b, wewn);
                    DodajTrojkat(mesh, sr + axis, a + axis, b + axis, wewn);
                }
            }
        }

        /// <summary>
        /// Prostokątny panel p1-p2-p3-p4 (lewy dolny, prawy dolny, prawy górny, lewy górny) z tekstem
        /// wpasowanym w jego wysokość na tle background. Panel trafia do mesh, zwracany jest model
        /// tej siatki z pędzlem tekstu.
        /// </summary>
        public static GeometryModel3D AddFittedText(this MeshGeometry3D mesh, string text, Point3D p1, Point3D p2, Point3D p3, Point3D p4, Brush background, Brush foreground, TextAlignment align)
        {
            // Proporcje kontrolki takie jak panelu, żeby tekst nie był rozciągnięty
            double wys = 100, szer = wys * (p2 - p1).Length / (p4 - p1).Length;

            Viewbox viewbox = new Viewbox
            {
                Child = new TextBlock { Text = text, Foreground = foreground, TextAlignment = align },
                HorizontalAlignment = align == TextAlignment.Left ? HorizontalAlignment.Left
                    : align == TextAlignment.Right ? HorizontalAlignment.Right : HorizontalAlignment.Center
            };
            Border border = new Border { Background = background, Child = viewbox, Width = szer, Height = wys };
            border.Measure(new Size(szer, wys));
            border.Arrange(new Rect(0, 0, szer, wys));

            int start = mesh.Positions.Count;
            foreach (Point3D p in new[] { p1, p2, p3, p4 }) mesh.Positions.Add(p);
            foreach (Point t in new[] { new Point(0, 1), new Point(1, 1), new Point(1, 0), new Point(0, 0) }) mesh.TextureCoordinates.Add(t);
            foreach (int i in new[] { 0, 1, 2, 0, 2, 3 }) mesh.TriangleIndices.Add(start + i);

            Material material = new DiffuseMaterial(new VisualBrush(border));
            return new GeometryModel3D(mesh, material) { BackMaterial = material };
        }

        /// <summary>
        /// Kula z dwudziestościanu foremnego, którego ściany dzieli się subdivisions razy na 4 trójkąty.
        /// </summary>
        public static void AddGeodesicSphere(this MeshGeometry3D mesh, Point3D center, double radius, int subdivisions)
        {
            foreach (Vector3D[] sciana in Dwudziestoscian())
                DodajTrojkatKuli(mesh, center, radius, sciana[0], sciana[1], sciana[2], subdivisions);
        }

        /// <summary>
        /// Połowa torusa: rurka o promieniu r wzdłuż półokręgu o promieniu R w płaszczyźnie XZ,
        /// po stronie z mniejszych od center.Z (od +X do -X); n1 - podział przekroju rurki,
        /// n2 - podział półokręgu. flowerPattern nie zmienia kształtu (wywołania podają false).
        /// </summary>
        public static void AddHalfTorus(this MeshGeometry3D mesh, Point3D center, double R, double r, int n1, int n2, bool flowerPattern)
        {
            Vector3D pion = new Vector3D(0, 1, 0);
            for (int i = 0; i < n2; i++)
            {
                double u0 = Math.PI * i / n2, u1 = Math.PI * (i + 1) / n2;
                Vector3D e0 = new Vector3D(Math.Cos(u0), 0, -Math.Sin(u0)), e1 = new Vector3D(Math.Cos(u1), 0, -Math.Sin(u1));
                // Oś rurki w punkcie a, b: wektor od niej do a jest normalną rurki
                Point3D wewn = center + R * e0;

                for (int j = 0; j < n1; j++)
                {
                    double v0 = 2 * Math.PI * j / n1, v1 = 2 * Math.PI * (j + 1) / n1;
                    Point3D a = center + R * e0 + r * (Math.Cos(v0) * e0 + Math.Sin(v0) * pion);
                    Point3D b = center + R * e0 + r * (Math.Cos(v1) * e0 + Math.Sin(v1) * pion);
                    Point3D c = center + R * e1 + r * (Math.Cos(v1) * e1 + Math.Sin(v1) * pion);
                    Point3D d = center + R * e1 + r * (Math.Cos(v0) * e1 + Math.Sin(v0) * pion);
                    DodajCzworokat(mesh, a, b, c, d, wewn);
                }
            }
        }

        /// <summary>
        /// Wielokąt płaski w kolejności punktów, podzielony na trójkąty wachlarzem z pierwszego punktu.
        /// </summary>
        public static void AddPolygon(this MeshGeometry3D mesh, Point3D[] points)
        {
            int start = mesh.Positions.Count;
            foreach (Point3D p in points) mesh.Positions.Add(p);
            for (int i = 1; i < points.Length - 1; i++)
            {
                mesh.TriangleIndices.Add(start);
                mesh.TriangleIndices.Add(start + i);
                mesh.TriangleIndices.Add(start + i + 1);
            }
        }

        /// <summary>
        /// Krawędzie łamanej (zamkniętej, gdy punktów jest więcej niż 2) jako cienkie pręty o przekroju
        /// kwadratowym thickness x thickness. Krawędź już zapisana w edges (w dowolnym kierunku) jest pomijana.
        /// </summary>
        public static void AddPolygonEdges(this MeshGeometry3D mesh, HashSet<Edge> edges, double thickness, params Point3D[] points)
        {
            int n = points.Length, ile = n > 2 ? n : n - 1;
            for (int i = 0; i < ile; i++)
            {
                Point3D a = points[i], b = points[(i + 1) % n];
                Vector3D d = b - a;
                if (d.Length == 0 || !edges.Add(new Edge(a, b))) continue;

                // Dwa wektory prostopadłe do krawędzi i do siebie
                Vector3D u = Vector3D.CrossProduct(d, Math.Abs(d.Y) < 0.9 * d.Length ? new Vector3D(0, 1, 0) : new Vector3D(1, 0, 0));
                Vector3D w = Vector3D.CrossProduct(d, u);
                u *= thickness / u.Length;
                w *= thickness / w.Length;
                mesh.AddBox(a - 0.5 * (u + w), d, u, w);
            }
        }

        /// <summary>
        /// Ostrosłup o podstawie basePolygon i wierzchołku apexOrBase + dir (apexOrBase jest środkiem
        /// podstawy, np. grot strzałki o podstawie w pGrota1 i ostrzu w węźle).
        /// Trzecia pozycja dodana do siatki jest wierzchołkiem ostrosłupa.
        /// </summary>
        public static void AddPyramid(this MeshGeometry3D mesh, Point3D apexOrBase, Point3D[] basePolygon, Vector3D dir)
        {
            int n = basePolygon.Length;
            Point3D wierzch = apexOrBase + dir;
            Point3D sr = Srodek(basePolygon);
            Point3D wewn = sr + (wierzch - sr) / 3;

            for (int i = 0; i < n; i++)
                DodajTrojkat(mesh, basePolygon[i], basePolygon[(i + 1) % n], wierzch, wewn);
            for (int i = 0; i < n; i++)
                DodajTrojkat(mesh, basePolygon[i], basePolygon[(i + 1) % n], sr, wewn);
        }

        public static void ApplyTransformation(this MeshGeometry3D mesh, Transform3D t)
        {
            for (int i = 0; i < mesh.Positions.Count; i++)
                mesh.Positions[i] = t.Transform(mesh.Positions[i]);
            for (int i = 0; i < mesh.Normals.Count; i++)
                mesh.Normals[i] = t.Transform(mesh.Normals[i]);
        }

        /// <summary>
        /// Dołącza pozycje i trójkąty other; normalne i współrzędne tekstury tylko wtedy, gdy obie siatki
        /// mają je dla wszystkich pozycji.
        /// </summary>
        public static void Merge(this MeshGeometry3D mesh, MeshGeometry3D other)
        {
            int start = mesh.Positions.Count, ile = other.Positions.Count;
            bool normalne = mesh.Normals.Count == start && other.Normals.Count == ile;
            bool tekstura = mesh.TextureCoordinates.Count == start && other.TextureCoordinates.Count == ile;

            for (int i = 0; i < ile; i++)
            {
                mesh.Positions.Add(other.Positions[i]);
                if (normalne) mesh.Normals.Add(other.Normals[i]);
                if (tekstura) mesh.TextureCoordinates.Add(other.TextureCoordinates[i]);
            }
            foreach (int i in other.TriangleIndices) mesh.TriangleIndices.Add(start + i);
        }

        #region pomocnicze

        private static Point3D Srodek(Point3D[] punkty)
        {
            Vector3D suma = new Vector3D();
            foreach (Point3D p in punkty) suma += (Vector3D)p;
            return (Point3D)(suma / punkty.Length);
        }

        /// <summary>
        /// Trójkąt z własnymi wierzchołkami, obrócony tak, by jego normalna wskazywała od punktu wewn.
        /// Przy odwróceniu zamieniane są dwa pierwsze wierzchołki, trzeci zostaje na swoim miejscu.
        /// </summary>
        private static void DodajTrojkat(MeshGeometry3D mesh, Point3D a, Point3D b, Point3D c, Point3D wewn)
        {
            if (Vector3D.DotProduct(Vector3D.CrossProduct(b - a, c - a), a - wewn) < 0) { Point3D t = a; a = b; b = t; }
            int start = mesh.Positions.Count;
            mesh.Positions.Add(a);
            mesh.Positions.Add(b);
            mesh.Positions.Add(c);
            mesh.TriangleIndices.Add(start);
            mesh.TriangleIndices.Add(start + 1);
            mesh.TriangleIndices.Add(start + 2);
        }

        /// <summary>
        /// Czworokąt a-b-c-d (4 wierzchołki, 2 trójkąty) skierowany od punktu wewn.
        /// </summary>
        private static void DodajCzworokat(MeshGeometry3D mesh, Point3D a, Point3D b, Point3D c, Point3D d, Point3D wewn)
        {
            bool odwroc = Vector3D.DotProduct(Vector3D.CrossProduct(b - a, c - a), a - wewn) < 0;
            int start = mesh.Positions.Count;
            mesh.Positions.Add(a);
            mesh.Positions.Add(b);
            mesh.Positions.Add(c);
            mesh.Positions.Add(d);
            foreach (int i in odwroc ? new[] { 0, 2, 1, 0, 3, 2 } : new[] { 0, 1, 2, 0, 2, 3 })
                mesh.TriangleIndices.Add(start + i);
        }

        private static List<Vector3D[]> dwudziestoscian;

        /// <summary>
        /// Ściany dwudziestościanu wpisanego w kulę jednostkową: trójki wierzchołków odległych
        /// od siebie o długość krawędzi (2 przed normalizacją).
        /// </summary>
        private static List<Vector3D[]> Dwudziestoscian()
        {
            if (dwudziestoscian != null) return dwudziestoscian;

            double f = (1 + Math.Sqrt(5)) / 2;
            List<Vector3D> w = new List<Vector3D>();
            foreach (double s1 in new[] { -1.0, 1.0 })
                foreach (double s2 in new[] { -f, f })
                {
                    w.Add(new Vector3D(s1, s2, 0));
                    w.Add(new Vector3D(0, s1, s2));
                    w.Add(new Vector3D(s2, 0, s1));
                }

            List<Vector3D[]> sciany = new List<Vector3D[]>();
            Func<Vector3D, Vector3D, bool> sasiednie = (p, q) => Math.Abs((p - q).Length - 2) < 1e-9;
            for (int i = 0; i < w.Count; i++)
                for (int j = i + 1; j < w.Count; j++)
                    for (int k = j + 1; k < w.Count; k++)
                        if (sasiednie(w[i], w[j]) && sasiednie(w[j], w[k]) && sasiednie(w[i], w[k]))
                        {
                            Vector3D a = w[i], b = w[j], c = w[k];
                            a.Normalize(); b.Normalize(); c.Normalize();
                            sciany.Add(new[] { a, b, c });
                        }
            return dwudziestoscian = sciany;
        }

        private static void DodajTrojkatKuli(MeshGeometry3D mesh, Point3D c, double r, Vector3D a, Vector3D b, Vector3D d, int podzial)
        {
            if (podzial <= 0)
            {
                DodajTrojkat(mesh, c + r * a, c + r * b, c + r * d, c);
                return;
            }
            Vector3D ab = a + b, bd = b + d, da = d + a;
            ab.Normalize(); bd.Normalize(); da.Normalize();
            DodajTrojkatKuli(mesh, c, r, a, ab, da, podzial - 1);
            DodajTrojkatKuli(mesh, c, r, ab, b, bd, podzial - 1);
            DodajTrojkatKuli(mesh, c, r, da, bd, d, podzial - 1);
            DodajTrojkatKuli(mesh, c, r, ab, bd, da, podzial - 1);
        }

        #endregion
    }

    /// <summary>
    /// Punkty wielokątów foremnych.
    /// </summary>
    public static class G3
    {
        /// <summary>
        /// n punktów center + cos(t)·v1 + sin(t)·v2 dla t = 2πk/n (elipsa o półosiach |v1|, |v2|).
        /// </summary>
        public static Point3D[] MakePolygonPoints(int n, Point3D center, Vector3D v1, Vector3D v2)
        {
            Point3D[] punkty = new Point3D[n];
            for (int k = 0; k < n; k++)
            {
                double t = 2 * Math.PI * k / n;
                punkty[k] = center + Math.Cos(t) * v1 + Math.Sin(t) * v2;
            }
            return punkty;
        }
    }

    /// <summary>
    /// Rzutowanie punktów sceny na płaszczyznę Viewport3D.
    /// </summary>
    public static class Cameras
    {
        /// <summary>
        /// Rzut kamerą perspektywiczną viewportu (tak jak rzutuje WPF: poziomy kąt widzenia FieldOfView)
        /// na piksele viewportu. Punkt za kamerą dostaje współrzędne double.PositiveInfinity.
        /// </summary>
        public static Point[] Convert3DPoints(Point3D[] points, Viewport3D viewport)
        {
            PerspectiveCamera kamera = (PerspectiveCamera)viewport.Camera;
            double szer = viewport.ActualWidth > 0 ? viewport.ActualWidth : viewport.Width;
            double wys = viewport.ActualHeight > 0 ? viewport.ActualHeight : viewport.Height;

            // Układ kamery: z wstecz od kierunku patrzenia, x w prawo, y w górę
            Vector3D z = -kamera.LookDirection;
            z.Normalize();
            Vector3D x = Vector3D.CrossProduct(kamera.UpDirection, z);
            x.Normalize();
            Vector3D y = Vector3D.CrossProduct(z, x);

            double skalaX = 1 / Math.Tan(kamera.FieldOfView * Math.PI / 360);
            double skalaY = skalaX * szer / wys;

            Point[] wynik = new Point[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                Vector3D v = points[i] - kamera.Position;
                double glebokosc = -Vector3D.DotProduct(v, z);
                if (glebokosc <= 0)
                {
                    wynik[i] = new Point(double.PositiveInfinity, double.PositiveInfinity);
                    continue;
                }
                double nx = skalaX * Vector3D.DotProduct(v, x) / glebokosc;
                double ny = skalaY * Vector3D.DotProduct(v, y) / glebokosc;
                wynik[i] = new Point((nx + 1) * szer / 2, (1 - ny) * wys / 2);
            }
            return wynik;
        }
    }
}
