// Zastępstwo biblioteki producenta LC_MAT: napisane na podstawie wywołań w programie RusztPalowy.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace LC_MAT
{
    /// <summary>
    /// Krawędź siatki (para punktów) do usuwania powtórzeń w HashSet.
    /// </summary>
    public class Edge
    {
        public Point3D P1 { get; }
        public Point3D P2 { get; }

        public Edge(Point3D p1, Point3D p2) { P1 = p1; P2 = p2; }

        public override bool Equals(object obj) { throw new NotImplementedException(); }
        public override int GetHashCode() { throw new NotImplementedException(); }
    }

    /// <summary>
    /// Budowa siatek MeshGeometry3D.
    /// </summary>
    public static class MeshExtensions
    {
        public static GeometryModel3D MakeModel(MeshGeometry3D mesh, Brush brush) { throw new NotImplementedException(); }
        public static void AddAxes(Model3DGroup group, Point3D origin, double axisLength = 1, double zOffset = 0, double cross = 0) { throw new NotImplementedException(); }
        public static void AddBox(this MeshGeometry3D mesh, Point3D corner, Vector3D dx, Vector3D dy, Vector3D dz) { throw new NotImplementedException(); }
        public static void AddCylinder(this MeshGeometry3D mesh, Point3D[] basePolygon, Vector3D axis, bool capped) { throw new NotImplementedException(); }
        public static GeometryModel3D AddFittedText(this MeshGeometry3D mesh, string text, Point3D p1, Point3D p2, Point3D p3, Point3D p4, Brush background, Brush foreground, TextAlignment align) { throw new NotImplementedException(); }
        public static void AddGeodesicSphere(this MeshGeometry3D mesh, Point3D center, double radius, int subdivisions) { throw new NotImplementedException(); }
        public static void AddHalfTorus(this MeshGeometry3D mesh, Point3D center, double R, double r, int n1, int n2, bool flowerPattern) { throw new NotImplementedException(); }
        public static void AddPolygon(this MeshGeometry3D mesh, Point3D[] points) { throw new NotImplementedException(); }
        public static void AddPolygonEdges(this MeshGeometry3D mesh, HashSet<Edge> edges, double thickness, params Point3D[] points) { throw new NotImplementedException(); }
        public static void AddPyramid(this MeshGeometry3D mesh, Point3D apexOrBase, Point3D[] basePolygon, Vector3D dir) { throw new NotImplementedException(); }
        public static void ApplyTransformation(this MeshGeometry3D mesh, Transform3D t) { throw new NotImplementedException(); }
        public static void Merge(this MeshGeometry3D mesh, MeshGeometry3D other) { throw new NotImplementedException(); }
    }

    /// <summary>
    /// Punkty wielokątów foremnych.
    /// </summary>
    public static class G3
    {
        public static Point3D[] MakePolygonPoints(int n, Point3D center, Vector3D v1, Vector3D v2) { throw new NotImplementedException(); }
    }

    /// <summary>
    /// Rzutowanie punktów sceny na płaszczyznę Viewport3D.
    /// </summary>
    public static class Cameras
    {
        public static Point[] Convert3DPoints(Point3D[] points, System.Windows.Controls.Viewport3D viewport) { throw new NotImplementedException(); }
    }
}
