// Zastępstwo biblioteki producenta LC_CDM: napisane na podstawie wywołań w programie RusztPalowy.
using System;

namespace LC_CDM
{
    /// <summary>
    /// Funkcje geometryczne (kąty w radianach, o ile nie zaznaczono inaczej).
    /// </summary>
    public static class CDM
    {
        public static double Deg_Rad(double deg) { throw new NotImplementedException(); }
        public static double Rad_Deg(double rad) { throw new NotImplementedException(); }
        public static double Dist(CDMPunkt a, CDMPunkt b) { throw new NotImplementedException(); }
        public static double Dist(double x1, double y1, double x2, double y2) { throw new NotImplementedException(); }
        public static double angle(CDMPunkt a, CDMPunkt b) { throw new NotImplementedException(); }
        public static void Polar(double x0, double y0, double kat, double r, ref double x, ref double y) { throw new NotImplementedException(); }
        public static CDMPunkt Polar(CDMPunkt p, double kat, double d, bool zmienId, string id = "") { throw new NotImplementedException(); }
        public static double PolygonArea(CDMKolekcjaPunktow kp) { throw new NotImplementedException(); }
        public static CDMPunkt PolygonCentrePoint(CDMKolekcjaPunktow kp, double pole) { throw new NotImplementedException(); }
        public static CDMPunkt Symetria(CDMPunkt a, CDMPunkt b) { throw new NotImplementedException(); }
        public static CDMPunkt PunktPrzecieciaDwochOdcinkow(CDMPunkt a1, CDMPunkt a2, CDMPunkt b1, CDMPunkt b2, int dokladnosc, bool flag) { throw new NotImplementedException(); }
        public static CDMPunkt PunktPrzecieciaDwochProstych(CDMPunkt a1, CDMPunkt a2, CDMPunkt b1, CDMPunkt b2, int dokladnosc) { throw new NotImplementedException(); }
        public static bool CzyDwaOdcinkiSiePrzecinaja(CDMPunkt pktPrzec, CDMPunkt a1, CDMPunkt a2, CDMPunkt b1, CDMPunkt b2, int dokladnosc, bool flag) { throw new NotImplementedException(); }
        public static bool CzyPunktLezyWewnatrzPoligonu(CDMKolekcjaPunktow poligon, CDMPunkt p, int dokladnosc, ref bool przeszloInneWarunki) { throw new NotImplementedException(); }
        public static bool CzyPunktLezyWewnatrzPoligonu2(CDMKolekcjaPunktow poligon, ref CDMKolekcjaPunktow zwrocony, CDMPunkt p, int dokladnosc, bool flag) { throw new NotImplementedException(); }
        public static bool CzyPoligonAwCalosciLezyWewnatrzPoligonuB(CDMKolekcjaPunktow A, CDMKolekcjaPunktow B, int dokladnosc) { throw new NotImplementedException(); }
        public static bool czyPunktPrzynalezyDoOdcinkaAB(CDMPunkt p, CDMPunkt a, CDMPunkt b, int dokladnosc) { throw new NotImplementedException(); }
        public static CDMKolekcjaPunktow DajKolekcjePktBezPowtorzonychWspolrz(CDMKolekcjaPunktow kp) { throw new NotImplementedException(); }
        public static bool IsPolygonSelfCrossing(CDMKolekcjaPunktow kp) { throw new NotImplementedException(); }
        public static CDMKolekcjaPunktow MakeCorrectPolygonFromSelfIntersecting(CDMKolekcjaPunktow kp) { throw new NotImplementedException(); }
    }
}
