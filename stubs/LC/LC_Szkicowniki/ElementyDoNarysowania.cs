// Zastępstwo biblioteki producenta LC_Szkicowniki: napisane na podstawie wywołań w programie RusztPalowy.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using LC_CDM;
using LC_Visual;

namespace LC_Szkicowniki
{
    /// <summary>
    /// Lista elementów rysunku 2D, w pikselach kanwy, którą program rysuje w Kreslarz2D.
    /// </summary>
    public class ElementyDoNarysowania
    {
        public class danePoligon
        {
            public PointCollection PC;
            public bool czyJestWykresem;
            public SolidColorBrush kolorWypelnienia;
            public Brush kolorObrysu;
            public double grubosc;
            public double przezroczystosc;
            public int ZIndex;
            public bool czyDoDWG;
        }

        public class daneLinia
        {
            public double X1, Y1, X2, Y2;
            public Brush kolor;
            public double grubosc;
            public double przezroczystosc;
            public int ZIndex;
        }

        public class daneCircle
        {
            public double X1, Y1, R;
            public Brush kolorObrysu;
            public Brush kolorWypelnienia;
            public double grubosc;
            public double przezroczystosc;
            public int ZIndex;
        }

        public class daneLuk
        {
            public double x, y, radius, start_angle, end_angle;
            public SweepDirection lukDir;
            public Brush kolor;
            public double grubosc;
        }

        public class daneLabel
        {
            public string nazwaZmiennej;
            public string wartosc;
            public Brush kolor;
            public double opacity;
            public double fontSize;
            public double labW, labH;
            public double X, Y;
            public double kierPrzesB, kierPrzesH;
            public bool czyDoEdycji;
            public int ZIndex;
        }

        public class daneLabel2
        {
            public string tekst;
            public Brush kolor;
            public double fontSize;
            public double X, Y;
            public double kierPrzesB, kierPrzesH;
            public int ZIndex;
        }

        public class daneLabel3
        {
            public string narzuconaJednostkaOpcj;
            public string nazwaObc;
            public string tekstOpcjonalny;
            public string wartosc;
            public Brush kolorTekstu;
            public Brush kolorTla;
            public double fontSize;
            public double X, Y;
            public double kierPrzesB, kierPrzesH;
            public int ZIndex;
        }

        public class daneTekstu
        {
            public string tekst;
            public HorizontalAlignment HorizontalAlignment;
            public VerticalAlignment VerticalAlignment;
            public double B, H;
            public double grRamki;
            public double Opacity;
            public double fontSize;
            public double X, Y;
            public double Luz;
            public Brush kolorTekstu;
            public Brush kolorRamki;
            public Brush kolorTla;
            public int ZIndex;
        }

        public List<danePoligon> listaPoligonow { get; } = new List<danePoligon>();
        public List<daneLinia> listaLinii { get; } = new List<daneLinia>();
        public List<daneCircle> listaCircle { get; } = new List<daneCircle>();
        public List<daneLuk> listaLukow { get; } = new List<daneLuk>();
        public List<daneLabel> listaPunktow { get; } = new List<daneLabel>();
        public List<daneLabel2> listaPunktow2 { get; } = new List<daneLabel2>();
        public List<daneLabel3> listaPunktow3 { get; } = new List<daneLabel3>();
        public List<daneTekstu> listaTekstow { get; } = new List<daneTekstu>();

        /// <summary>
        /// Piksele kanwy na jednostkę modelu. Skala.metry i Skala.milimetry: oba rysunki są w metrach
        /// i mają tę samą skalę, bo łączy się je operatorem + (KreslarzWspolny); MainWindow i tak
        /// dopasowuje kanwę do zawartości. Skala.i1do1: jednostką jest piksel.
        /// </summary>
        public double Mnoznik { get; private set; }

        // Początek układu w pikselach kanwy. Oś Y kanwy skierowana jest w dół: wołający odwracają Y
        // obrysów sami (OdwrocZnakWspY), a G(óra) w CDMPunkt to -Y.
        private double X0, Y0;
        private const double PikseliNaMetr = 25;

        public ElementyDoNarysowania(int canvasH, int canvasW, double wspX0, double wspY0, Jednostki jedn, Skala skala)
        {
            X0 = wspX0 * canvasW;
            Y0 = wspY0 * canvasH;
            Mnoznik = skala == Skala.i1do1 ? 1 : PikseliNaMetr;
        }

        private ElementyDoNarysowania() { }

        /// <summary>
        /// Nowy zestaw z elementami obu składników; początek układu i skala z pierwszego.
        /// </summary>
        public static ElementyDoNarysowania operator +(ElementyDoNarysowania a, ElementyDoNarysowania b)
        {
            var suma = new ElementyDoNarysowania { X0 = a.X0, Y0 = a.Y0, Mnoznik = a.Mnoznik };
            foreach (var e in new[] { a, b })
            {
                suma.listaPoligonow.AddRange(e.listaPoligonow);
                suma.listaLinii.AddRange(e.listaLinii);
                suma.listaCircle.AddRange(e.listaCircle);
                suma.listaLukow.AddRange(e.listaLukow);
                suma.listaPunktow.AddRange(e.listaPunktow);
                suma.listaPunktow2.AddRange(e.listaPunktow2);
                suma.listaPunktow3.AddRange(e.listaPunktow3);
                suma.listaTekstow.AddRange(e.listaTekstow);
            }
            return suma;
        }

        public void DodajLinie(CDMPunkt p1, CDMPunkt p2, SolidColorBrush kolor, double grubosc = 1, double przezroczystosc = 1, int zIndex = 0)
        {
            Linia(Px(p1), Px(p2), kolor, grubosc, przezroczystosc, zIndex);
        }

        /// <summary>
        /// Linia osiowa kreska-kropka, złożona z krótkich odcinków (kreska 12 px, kropka 2 px, przerwy 3 px).
        /// </summary>
        public void DodajLinieOsiowa(CDMPunkt p1, CDMPunkt p2)
        {
            Point a = Px(p1), b = Px(p2);
            double dl = (b - a).Length;
            Vector u = Jedn(b - a);
            for (double s = 0; s < dl; s += 20)
            {
                Linia(a + u * s, a + u * Math.Min(s + 12, dl), Brushes.Red, 0.8, 1, 1);
                if (s + 17 < dl) Linia(a + u * (s + 15), a + u * (s + 17), Brushes.Red, 0.8, 1, 1);
            }
        }

        public void DodajPoligon(CDMKolekcjaPunktow kp, SolidColorBrush wypelnienie, SolidColorBrush obrys, double grubosc, double przezroczystosc = 1, int zIndex = 0, bool czyJestWykresem = false, bool czyDoDWG = false)
        {
            var pc = new PointCollection();
            foreach (CDMPunkt p in kp.listaPkt) pc.Add(Px(p));
            listaPoligonow.Add(new danePoligon { PC = pc, czyJestWykresem = czyJestWykresem, kolorWypelnienia = wypelnienie, kolorObrysu = obrys,
                grubosc = grubosc, przezroczystosc = przezroczystosc, ZIndex = zIndex, czyDoDWG = czyDoDWG });
        }

        /// <summary>
        /// Tekst w ramce B x H (piksele) stojącej na p (dolna krawędź w p): srodkowe - wyśrodkowana względem p, lewe - zaczyna się w p.
        /// </summary>
        public void DodajTekst(CDMPunkt p, SolidColorBrush kolorTekstu, SolidColorBrush kolorTla, SolidColorBrush kolorRamki, double przezroczystosc, double fontSize, string tekst, double B, double H, Pozycja pozycja)
        {
            Point q = Px(p);
            bool srodek = pozycja == Pozycja.srodkowe;
            Tekst(q.X - (srodek ? B / 2 : 0), q.Y - H, kolorTekstu, kolorTla, kolorRamki, przezroczystosc, fontSize, tekst, B, H, 1, 0,
                srodek ? HorizontalAlignment.Center : HorizontalAlignment.Left, VerticalAlignment.Center, 5);
        }

        /// <summary>
        /// Tekst w ramce B x H (piksele); ha i va wyrównują zarówno treść, jak i ramkę względem p
        /// (Left/Top - ramka zaczyna się w p, Right/Bottom - kończy w p, pozostałe - wyśrodkowana).
        /// </summary>
        public void DodajTekst1(CDMPunkt p, SolidColorBrush kolorTekstu, SolidColorBrush kolorTla, SolidColorBrush kolorRamki, double przezroczystosc, double fontSize, string tekst, double B, double H, double grRamki, double luz, HorizontalAlignment ha, VerticalAlignment va, int zIndex)
        {
            Point q = Px(p);
            double x = ha == HorizontalAlignment.Left ? q.X : ha == HorizontalAlignment.Right ? q.X - B : q.X - B / 2;
            double y = va == VerticalAlignment.Top ? q.Y : va == VerticalAlignment.Bottom ? q.Y - H : q.Y - H / 2;
            Tekst(x, y, kolorTekstu, kolorTla, kolorRamki, przezroczystosc, fontSize, tekst, B, H, grRamki, luz, ha, va, zIndex);
        }

        /// <summary>
        /// Koło o promieniu R w jednostkach modelu; niepusty opis trafia na prostą etykietę w środku koła.
        /// </summary>
        public void DodajCircle(CDMPunkt srodek, double R, SolidColorBrush wypelnienie, SolidColorBrush obrys, double grubosc, double przezroczystosc, int zIndex, string opis = "")
        {
            Point q = Px(srodek);
            listaCircle.Add(new daneCircle { X1 = q.X, Y1 = q.Y, R = R * Mnoznik, kolorObrysu = obrys, kolorWypelnienia = wypelnienie,
                grubosc = grubosc, przezroczystosc = przezroczystosc, ZIndex = zIndex });
            if (!string.IsNullOrEmpty(opis))
                listaPunktow2.Add(new daneLabel2 { tekst = opis, kolor = obrys, fontSize = 12, X = q.X, Y = q.Y, kierPrzesB = -0.3 * opis.Length, kierPrzesH = -0.7, ZIndex = zIndex + 1 });
        }

        /// <summary>
        /// Wypełniony trójkąt z wierzchołkiem w p, skierowany pod kątem kat (radiany, oś Y kanwy w dół,
        /// -π/2 = do góry); dl i szer w jednostkach modelu.
        /// </summary>
        public void DodajGrot(Grot typ, CDMPunkt p, double kat, double dl, double szer, SolidColorBrush wypelnienie, SolidColorBrush obrys)
        {
            Trojkat(Px(p), kat, dl * Mnoznik, szer * Mnoznik, wypelnienie, obrys, 1, 3);
        }

        /// <summary>
        /// Lokalny układ osi w p: X (czerwona) w prawo, Y (zielona) w górę, długość dl w jednostkach modelu, bez grotów.
        /// </summary>
        public void DodajUkladWsp(CDMPunkt p, KierOsiX kierX, OsieJakoStrzalki osie, GrotCzyLotka grot, bool flag, double dl, double przezroczystosc)
        {
            Point q = Px(p);
            Linia(q, q + new Vector(dl * Mnoznik, 0), Brushes.Red, 2, przezroczystosc, 4);
            Linia(q, q + new Vector(0, -dl * Mnoznik), Brushes.Green, 2, przezroczystosc, 4);
        }

        /// <summary>
        /// Układ osi w p o długości 1 jednostki modelu, z grotami.
        /// </summary>
        public void DodajUkladWsp3(CDMPunkt p)
        {
            Point q = Px(p);
            DodajUkladWsp(p, KierOsiX.prawo, OsieJakoStrzalki.BezGrotu, GrotCzyLotka.Grot, false, 1, 1);
            Trojkat(q + new Vector(Mnoznik, 0), 0, 8, 6, Brushes.Red, Brushes.Red, 1, 4);
            Trojkat(q + new Vector(0, -Mnoznik), -Math.PI / 2, 8, 6, Brushes.Green, Brushes.Green, 1, 4);
        }

        /// <summary>
        /// Wymiar poziomy lub pionowy, z linią wymiarową przez pktLiniiWymiarowej. Pionowy dla lewo, prawo,
        /// doLewej i doGory, poziomy dla gora, dol, doPrawej i doDolu. Etykieta (nazwa = wartosc, szerTekstu x
        /// wysTekstu) w połowie linii: na niej przy wymiarze poziomym, po stronie dalszej od mierzonego odcinka
        /// przy pionowym. flag - etykieta do edycji; rodzaj 1 - z kreskami na końcach, inny - bez nich.
        /// </summary>
        public void DodajWymiar(CDMPunkt p1, CDMPunkt p2, KierOdsuniecia kier, CDMPunkt pktLiniiWymiarowej, SolidColorBrush kolor, string nazwa, string wartosc, bool flag = true, int rodzaj = 1, double przezroczystosc = 1, int fontSize = 12, int szerTekstu = 70, int wysTekstu = 20)
        {
            Point a = Px(p1), b = Px(p2), w = Px(pktLiniiWymiarowej);
            bool pionowy = kier == KierOdsuniecia.lewo || kier == KierOdsuniecia.prawo || kier == KierOdsuniecia.doLewej || kier == KierOdsuniecia.doGory;
            Point a2 = pionowy ? new Point(w.X, a.Y) : new Point(a.X, w.Y);
            Point b2 = pionowy ? new Point(w.X, b.Y) : new Point(b.X, w.Y);
            Wymiar(a, b, a2, b2, kolor, rodzaj, przezroczystosc);
            double przesB = !pionowy ? -0.5 : w.X < (a.X + b.X) / 2 ? -1 : 0;
            Etykieta(a2 + (b2 - a2) / 2, przesB, kolor, nazwa, wartosc, flag, przezroczystosc, fontSize, szerTekstu, wysTekstu);
        }

        /// <summary>
        /// Wymiar łukowy: łuk o promieniu R (jednostki modelu) wokół srodek od katPocz do katKon (radiany,
        /// oś Y kanwy w dół) i etykieta w połowie łuku; flag i rodzaj jak w DodajWymiar.
        /// </summary>
        public void DodajWymiarLukowy(CDMPunkt srodek, double R, double katPocz, double katKon, SolidColorBrush kolor, string nazwa, string wartosc, bool flag, int rodzaj, double przezroczystosc, int fontSize, int szerTekstu, int wysTekstu, SweepDirection kierunek)
        {
            Point c = Px(srodek);
            double r = R * Mnoznik;
            listaLukow.Add(new daneLuk { x = c.X, y = c.Y, radius = r, start_angle = katPocz, end_angle = katKon, lukDir = kierunek, kolor = kolor, grubosc = 1 });
            Vector u1 = new Vector(Math.Cos(katPocz), Math.Sin(katPocz)), u2 = new Vector(Math.Cos(katKon), Math.Sin(katKon));
            if (rodzaj == 1)
            {
                Linia(c + u1 * (r - 4), c + u1 * (r + 4), kolor, 1.5, przezroczystosc, 4);
                Linia(c + u2 * (r - 4), c + u2 * (r + 4), kolor, 1.5, przezroczystosc, 4);
            }
            // Łuk rysowany jest krótszą drogą, więc jego środek leży na dwusiecznej kątów (przy 180° - prostopadle).
            Vector s = u1 + u2;
            s = s.Length < 1e-9 ? new Vector(-u1.Y, u1.X) : Jedn(s);
            Etykieta(c + s * r, -0.5, kolor, nazwa, wartosc, flag, przezroczystosc, fontSize, szerTekstu, wysTekstu);
        }

        /// <summary>
        /// Wymiar równoległy do p1-p2, odsunięty o odsuniecie (jednostki modelu) na lewo od kierunku p1→p2
        /// patrząc na kanwę; etykieta do edycji w połowie linii wymiarowej.
        /// </summary>
        public void DodajWymiarNormalny(CDMPunkt p1, CDMPunkt p2, double odsuniecie, SolidColorBrush kolor, string nazwa, string wartosc)
        {
            Point a = Px(p1), b = Px(p2);
            Vector u = Jedn(b - a);
            Vector n = new Vector(u.Y, -u.X) * odsuniecie * Mnoznik;
            Wymiar(a, b, a + n, b + n, kolor, 1, 1);
            Etykieta(a + n + (b - a) / 2, -0.5, kolor, nazwa, wartosc, true, 1, 12, 70, 20);
        }

        private Point Px(CDMPunkt p)
        {
            return new Point(X0 + p.X * Mnoznik, Y0 + p.Y * Mnoznik);
        }

        private static Vector Jedn(Vector v)
        {
            return v.Length > 0 ? v / v.Length : new Vector();
        }

        private void Linia(Point a, Point b, Brush kolor, double grubosc, double przezroczystosc, int zIndex)
        {
            listaLinii.Add(new daneLinia { X1 = a.X, Y1 = a.Y, X2 = b.X, Y2 = b.Y, kolor = kolor, grubosc = grubosc, przezroczystosc = przezroczystosc, ZIndex = zIndex });
        }

        private void Trojkat(Point wierzch, double kat, double dl, double szer, SolidColorBrush wypelnienie, Brush obrys, double przezroczystosc, int zIndex)
        {
            Vector u = new Vector(Math.Cos(kat), Math.Sin(kat)), n = new Vector(-u.Y, u.X) * szer / 2;
            Point s = wierzch - u * dl;
            listaPoligonow.Add(new danePoligon { PC = new PointCollection { wierzch, s + n, s - n }, kolorWypelnienia = wypelnienie, kolorObrysu = obrys,
                grubosc = 0.5, przezroczystosc = przezroczystosc, ZIndex = zIndex });
        }

        private void Tekst(double x, double y, Brush kolorTekstu, Brush kolorTla, Brush kolorRamki, double przezroczystosc, double fontSize, string tekst, double B, double H, double grRamki, double luz, HorizontalAlignment ha, VerticalAlignment va, int zIndex)
        {
            listaTekstow.Add(new daneTekstu { tekst = tekst, HorizontalAlignment = ha, VerticalAlignment = va, B = B, H = H, grRamki = grRamki, Opacity = przezroczystosc,
                fontSize = fontSize, X = x, Y = y, Luz = luz, kolorTekstu = kolorTekstu, kolorRamki = kolorRamki, kolorTla = kolorTla, ZIndex = zIndex });
        }

        // Linie pomocnicze od a, b do a2, b2 (z wysunięciem 4 px), linia wymiarowa a2-b2 i, dla rodzaju 1, ukośne kreski na jej końcach.
        private void Wymiar(Point a, Point b, Point a2, Point b2, Brush kolor, int rodzaj, double przezroczystosc)
        {
            Linia(a, a2 + Jedn(a2 - a) * 4, kolor, 0.5, przezroczystosc, 4);
            Linia(b, b2 + Jedn(b2 - b) * 4, kolor, 0.5, przezroczystosc, 4);
            Linia(a2, b2, kolor, 1, przezroczystosc, 4);
            if (rodzaj != 1) return;
            Vector u = Jedn(b2 - a2), k = (u + new Vector(u.Y, -u.X)) * 3;
            Linia(a2 - k, a2 + k, kolor, 1.5, przezroczystosc, 4);
            Linia(b2 - k, b2 + k, kolor, 1.5, przezroczystosc, 4);
        }

        // Etykieta wymiaru zaczepiona w p, przesunięta o przesB szerokości i o pół wysokości w górę.
        private void Etykieta(Point p, double przesB, Brush kolor, string nazwa, string wartosc, bool doEdycji, double przezroczystosc, double fontSize, double szer, double wys)
        {
            listaPunktow.Add(new daneLabel { nazwaZmiennej = nazwa, wartosc = wartosc, kolor = kolor, opacity = przezroczystosc, fontSize = fontSize,
                labW = szer, labH = wys, X = p.X, Y = p.Y, kierPrzesB = przesB, kierPrzesH = -0.5, czyDoEdycji = doEdycji, ZIndex = 6 });
        }
    }
}
