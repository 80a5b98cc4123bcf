// Zastępstwo biblioteki producenta LC_CDM: napisane na podstawie wywołań w programie RusztPalowy.
using System;
using System.Collections.Generic;
using System.Linq;

namespace LC_CDM
{
    /// <summary>
    /// Funkcje geometryczne (kąty w radianach, o ile nie zaznaczono inaczej).
    /// Geometria płaska liczona w X, Y; dokladnosc = liczba miejsc po przecinku (tolerancja 10^-dokladnosc).
    /// </summary>
    public static class CDM
    {
        public static double Deg_Rad(double deg) { return deg * Math.PI / 180.0; }
        public static double Rad_Deg(double rad) { return rad * 180.0 / Math.PI; }

        /// <summary>Odległość w przestrzeni (X, Y, Z).</summary>
        public static double Dist(CDMPunkt a, CDMPunkt b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y, dz = b.Z - a.Z;
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }
        public static double Dist(double x1, double y1, double x2, double y2) { return Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1)); }

        /// <summary>Kąt kierunku a→b w płaszczyźnie XY, w radianach z przedziału [0, 2π).</summary>
        public static double angle(CDMPunkt a, CDMPunkt b)
        {
            double kat = Math.Atan2(b.Y - a.Y, b.X - a.X);
            return kat < 0 ? kat + 2 * Math.PI : kat;
        }

        public static void Polar(double x0, double y0, double kat, double r, ref double x, ref double y)
        {
            x = x0 + r * Math.Cos(kat);
            y = y0 + r * Math.Sin(kat);
        }

        /// <summary>Kopia p odsunięta o d pod kątem kat (rad); ID jak w p, chyba że zmienId (wtedy id).</summary>
        public static CDMPunkt Polar(CDMPunkt p, double kat, double d, bool zmienId, string id = "")
        {
            return p.Kopia(p.X + d * Math.Cos(kat), p.Y + d * Math.Sin(kat), p.Z, zmienId, id);
        }

        /// <summary>Pole poligonu (wartość bezwzględna, niezależnie od kierunku obiegu).</summary>
        public static double PolygonArea(CDMKolekcjaPunktow kp) { return Math.Abs(PoleZeZnakiem(kp.listaPkt)); }

        /// <summary>Środek ciężkości poligonu o polu pole; przy zerowym polu średnia punktów (np. obrys o zerowej szerokości).</summary>
        public static CDMPunkt PolygonCentrePoint(CDMKolekcjaPunktow kp, double pole)
        {
            List<CDMPunkt> l = kp.listaPkt;
            double s = PoleZeZnakiem(l);
            if (l.Count == 0) return new CDMPunkt();
            if (Math.Abs(pole) < 1e-12 || s == 0)
                return new CDMPunkt(l.Average(a => a.X), l.Average(a => a.Y));
            double sx = 0, sy = 0;
            for (int i = 0; i < l.Count; i++)
            {
                CDMPunkt a = l[i], b = l[(i + 1) % l.Count];
                double w = a.X * b.Y - b.X * a.Y;
                sx += (a.X + b.X) * w;
                sy += (a.Y + b.Y) * w;
            }
            double k = Math.Sign(s) / (6 * Math.Abs(pole));
            return new CDMPunkt(sx * k, sy * k);
        }

        /// <summary>Punkt środkowy odcinka ab.</summary>
        public static CDMPunkt Symetria(CDMPunkt a, CDMPunkt b) { return new CDMPunkt((a.X + b.X) / 2, (a.Y + b.Y) / 2, (a.Z + b.Z) / 2); }

        /// <summary>
        /// Punkt przecięcia odcinków a1a2 i b1b2 (zaokrąglony do dokladnosc miejsc) albo null, gdy się nie przecinają
        /// lub są równoległe; flag: czy liczą się końce odcinków.
        /// </summary>
        public static CDMPunkt PunktPrzecieciaDwochOdcinkow(CDMPunkt a1, CDMPunkt a2, CDMPunkt b1, CDMPunkt b2, int dokladnosc, bool flag)
        {
            CDMPunkt p = PunktPrzecieciaDwochProstych(a1, a2, b1, b2, dokladnosc);
            return CzyDwaOdcinkiSiePrzecinaja(p, a1, a2, b1, b2, dokladnosc, flag) ? p : null;
        }

        /// <summary>Punkt przecięcia prostych a1a2 i b1b2 (zaokrąglony do dokladnosc miejsc) albo null dla prostych równoległych.</summary>
        public static CDMPunkt PunktPrzecieciaDwochProstych(CDMPunkt a1, CDMPunkt a2, CDMPunkt b1, CDMPunkt b2, int dokladnosc)
        {
            double ax = a2.X - a1.X, ay = a2.Y - a1.Y, bx = b2.X - b1.X, by = b2.Y - b1.Y;
            double mian = ax * by - ay * bx;
            if (Math.Abs(mian) <= 1e-10 * Math.Sqrt((ax * ax + ay * ay) * (bx * bx + by * by)))
                return null;
            double t = ((b1.X - a1.X) * by - (b1.Y - a1.Y) * bx) / mian;
            return new CDMPunkt(Math.Round(a1.X + t * ax, dokladnosc), Math.Round(a1.Y + t * ay, dokladnosc));
        }

        /// <summary>Czy pktPrzec (może być null) leży na obu odcinkach; flag: czy liczą się końce odcinków.</summary>
        public static bool CzyDwaOdcinkiSiePrzecinaja(CDMPunkt pktPrzec, CDMPunkt a1, CDMPunkt a2, CDMPunkt b1, CDMPunkt b2, int dokladnosc, bool flag)
        {
            double tol = Math.Pow(10, -dokladnosc);
            return pktPrzec != null && NaOdcinku(pktPrzec, a1, a2, tol, flag) && NaOdcinku(pktPrzec, b1, b2, tol, flag);
        }

        /// <summary>
        /// Czy p leży wewnątrz poligonu lub na jego brzegu (brzeg liczy się jako wnętrze);
        /// przeszloInneWarunki = true, gdy p leży na brzegu.
        /// </summary>
        public static bool CzyPunktLezyWewnatrzPoligonu(CDMKolekcjaPunktow poligon, CDMPunkt p, int dokladnosc, ref bool przeszloInneWarunki)
        {
            przeszloInneWarunki = NaBrzegu(poligon.listaPkt, p, Math.Pow(10, -dokladnosc));
            return przeszloInneWarunki || WewnatrzParzystosc(poligon.listaPkt, p);
        }

        /// <summary>
        /// Jak CzyPunktLezyWewnatrzPoligonu, ale brzeg liczy się jako wnętrze tylko gdy flag; w zwrocony
        /// daje obrys zamknięty (pierwszy punkt dodany na końcu), po którym wywołujący szuka boku z punktem.
        /// </summary>
        public static bool CzyPunktLezyWewnatrzPoligonu2(CDMKolekcjaPunktow poligon, ref CDMKolekcjaPunktow zwrocony, CDMPunkt p, int dokladnosc, bool flag)
        {
            zwrocony = new CDMKolekcjaPunktow { listaPkt = new List<CDMPunkt>(poligon.listaPkt) };
            if (zwrocony.Count > 0) zwrocony.Add(zwrocony.listaPkt[0]);
            if (NaBrzegu(poligon.listaPkt, p, Math.Pow(10, -dokladnosc)))
                return flag;
            return WewnatrzParzystosc(poligon.listaPkt, p);
        }

        /// <summary>
        /// Czy cały poligon A leży w B: każdy wierzchołek A wewnątrz lub na brzegu B i żaden bok A nie przecina
        /// boku B poza końcami (także A i B zdegenerowane, np. punkt na obrysie o zerowej szerokości).
        /// </summary>
        public static bool CzyPoligonAwCalosciLezyWewnatrzPoligonuB(CDMKolekcjaPunktow A, CDMKolekcjaPunktow B, int dokladnosc)
        {
            bool naBrzegu = false;
            if (!A.listaPkt.All(p => CzyPunktLezyWewnatrzPoligonu(B, p, dokladnosc, ref naBrzegu)))
                return false;
            List<CDMPunkt> a = A.listaPkt, b = B.listaPkt;
            for (int i = 0; i < a.Count; i++)
                for (int j = 0; j < b.Count; j++)
                    if (PunktPrzecieciaDwochOdcinkow(a[i], a[(i + 1) % a.Count], b[j], b[(j + 1) % b.Count], dokladnosc, false) != null)
                        return false;
            return true;
        }

        /// <summary>Czy p leży na odcinku ab (z końcami), z tolerancją 10^-dokladnosc.</summary>
        public static bool czyPunktPrzynalezyDoOdcinkaAB(CDMPunkt p, CDMPunkt a, CDMPunkt b, int dokladnosc)
        {
            return NaOdcinku(p, a, b, Math.Pow(10, -dokladnosc), true);
        }

        /// <summary>Kopia bez punktów pustych i bez punktów powtarzających współrzędne któregoś wcześniejszego (tolerancja 0.001).</summary>
        public static CDMKolekcjaPunktow DajKolekcjePktBezPowtorzonychWspolrz(CDMKolekcjaPunktow kp)
        {
            CDMKolekcjaPunktow wynik = new CDMKolekcjaPunktow();
            foreach (CDMPunkt p in kp.listaPkt)
                if (p != null && !wynik.listaPkt.Exists(a => Math.Abs(a.X - p.X) < 1e-3 && Math.Abs(a.Y - p.Y) < 1e-3 && Math.Abs(a.Z - p.Z) < 1e-3))
                    wynik.Add(p);
            return wynik;
        }

        /// <summary>
        /// Czy obrys (zamykany z ostatniego do pierwszego punktu) ma dwa niesąsiednie boki ze wspólnym punktem
        /// (przecięcie albo dotknięcie, tolerancja 0.001); punkty puste pomija.
        /// </summary>
        public static bool IsPolygonSelfCrossing(CDMKolekcjaPunktow kp)
        {
            List<CDMPunkt> l = kp.listaPkt.Where(a => a != null).ToList();
            int n = l.Count;
            for (int i = 0; i < n; i++)
                for (int j = i + 2; j < n; j++)
                    if (!(i == 0 && j == n - 1) && OdcinkiMajaWspolnyPunkt(l[i], l[(i + 1) % n], l[j], l[(j + 1) % n], 1e-3))
                        return true;
            return false;
        }

        /// <summary>
        /// Poligon z tych samych punktów ułożonych wg kąta wokół ich średniej: poprawny obrys dla punktów
        /// wypukłego obszaru (części obciążenia w elemencie) zebranych w dowolnej kolejności.
        /// </summary>
        public static CDMKolekcjaPunktow MakeCorrectPolygonFromSelfIntersecting(CDMKolekcjaPunktow kp)
        {
            List<CDMPunkt> l = kp.listaPkt.Where(a => a != null).ToList();
            if (l.Count == 0) return new CDMKolekcjaPunktow();
            double sx = l.Average(a => a.X), sy = l.Average(a => a.Y);
            return new CDMKolekcjaPunktow { listaPkt = l.OrderBy(a => Math.Atan2(a.Y - sy, a.X - sx)).ToList() };
        }

        // podwojone pole ze znakiem (dodatnie przy obiegu przeciwnym do wskazówek zegara, oś Y w górę)
        private static double PoleZeZnakiem(List<CDMPunkt> l)
        {
            double s = 0;
            for (int i = 0; i < l.Count; i++)
                s += l[i].X * l[(i + 1) % l.Count].Y - l[(i + 1) % l.Count].X * l[i].Y;
            return s / 2;
        }

        // odległość punktu p od odcinka ab w płaszczyźnie XY
        private static double OdlOdOdcinka(CDMPunkt p, CDMPunkt a, CDMPunkt b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y, dl2 = dx * dx + dy * dy;
            double t = dl2 == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / dl2));
            return Dist(p.X, p.Y, a.X + t * dx, a.Y + t * dy);
        }

        private static bool NaOdcinku(CDMPunkt p, CDMPunkt a, CDMPunkt b, double tol, bool zKoncami)
        {
            if (OdlOdOdcinka(p, a, b) > tol) return false;
            return zKoncami || (Dist(p.X, p.Y, a.X, a.Y) > tol && Dist(p.X, p.Y, b.X, b.Y) > tol);
        }

        private static bool NaBrzegu(List<CDMPunkt> l, CDMPunkt p, double tol)
        {
            for (int i = 0; i < l.Count; i++)
                if (OdlOdOdcinka(p, l[i], l[(i + 1) % l.Count]) <= tol) return true;
            return false;
        }

        // test promienia (reguła parzystości) dla punktu nie leżącego na brzegu
        private static bool WewnatrzParzystosc(List<CDMPunkt> l, CDMPunkt p)
        {
            bool wewnatrz = false;
            for (int i = 0, j = l.Count - 1; i < l.Count; j = i++)
                if ((l[i].Y > p.Y) != (l[j].Y > p.Y) && p.X < l[j].X + (p.Y - l[j].Y) * (l[i].X - l[j].X) / (l[i].Y - l[j].Y))
                    wewnatrz = !wewnatrz;
            return wewnatrz;
        }

        // czy odcinki ab i cd mają wspólny punkt (przecięcie właściwe albo koniec jednego na drugim)
        private static bool OdcinkiMajaWspolnyPunkt(CDMPunkt a, CDMPunkt b, CDMPunkt c, CDMPunkt d, double tol)
        {
            double o1 = Orient(a, b, c), o2 = Orient(a, b, d), o3 = Orient(c, d, a), o4 = Orient(c, d, b);
            if (o1 * o2 < 0 && o3 * o4 < 0) return true;
            return OdlOdOdcinka(c, a, b) <= tol || OdlOdOdcinka(d, a, b) <= tol || OdlOdOdcinka(a, c, d) <= tol || OdlOdOdcinka(b, c, d) <= tol;
        }

        private static double Orient(CDMPunkt a, CDMPunkt b, CDMPunkt c) { return (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X); }
    }
}
