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

        // Kierunki jak na ekranie: P(rawo) +X, L(ewo) -X, G(óra) -Y, D(ół) +Y (oś Y ekranu w dół; obrysy odwraca się OdwrocZnakWspY).
        public CDMPunkt PolarP(double d, bool zmienId = false, string noweId = "") { return Kopia(X + d, Y, Z, zmienId, noweId); }
        public CDMPunkt PolarL(double d, bool zmienId = false, string noweId = "") { return Kopia(X - d, Y, Z, zmienId, noweId); }
        public CDMPunkt PolarG(double d, bool zmienId = false, string noweId = "") { return Kopia(X, Y - d, Z, zmienId, noweId); }
        public CDMPunkt PolarD(double d, bool zmienId = false, string noweId = "") { return Kopia(X, Y + d, Z, zmienId, noweId); }

        /// <summary>
        /// Kopia obrócona wokół srodek o kat w stopniach (dodatni przeciwnie do wskazówek zegara przy osi Y w górę); Z bez zmian.
        /// </summary>
        public CDMPunkt Rotacja(CDMPunkt srodek, double kat)
        {
            double r = CDM.Deg_Rad(kat), dx = X - srodek.X, dy = Y - srodek.Y;
            return Kopia(srodek.X + dx * Math.Cos(r) - dy * Math.Sin(r), srodek.Y + dx * Math.Sin(r) + dy * Math.Cos(r), Z);
        }

        public static CDMPunkt operator +(CDMPunkt p, CDMWektor3D v) { return p.Kopia(p.X + v.X, p.Y + v.Y, p.Z + v.Z); }

        // kopia w nowym miejscu: zachowuje ID i ListaInnychID, chyba że zmienId (wtedy ID = noweId)
        internal CDMPunkt Kopia(double x, double y, double z, bool zmienId = false, string noweId = "")
        {
            return new CDMPunkt(zmienId ? noweId : ID, x, y, z) { ListaInnychID = ListaInnychID == null ? null : new List<string>(ListaInnychID) };
        }
    }
}
