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

        public double Mnoznik { get; private set; }

        public ElementyDoNarysowania(int canvasH, int canvasW, double wspX0, double wspY0, Jednostki jedn, Skala skala)
        {
            throw new NotImplementedException();
        }

        public static ElementyDoNarysowania operator +(ElementyDoNarysowania a, ElementyDoNarysowania b) { throw new NotImplementedException(); }

        public void DodajLinie(CDMPunkt p1, CDMPunkt p2, SolidColorBrush kolor, double grubosc = 1, double przezroczystosc = 1, int zIndex = 0) { throw new NotImplementedException(); }
        public void DodajLinieOsiowa(CDMPunkt p1, CDMPunkt p2) { throw new NotImplementedException(); }
        public void DodajPoligon(CDMKolekcjaPunktow kp, SolidColorBrush wypelnienie, SolidColorBrush obrys, double grubosc, double przezroczystosc = 1, int zIndex = 0, bool czyJestWykresem = false, bool czyDoDWG = false) { throw new NotImplementedException(); }
        public void DodajTekst(CDMPunkt p, SolidColorBrush kolorTekstu, SolidColorBrush kolorTla, SolidColorBrush kolorRamki, double przezroczystosc, double fontSize, string tekst, double B, double H, Pozycja pozycja) { throw new NotImplementedException(); }
        public void DodajTekst1(CDMPunkt p, SolidColorBrush kolorTekstu, SolidColorBrush kolorTla, SolidColorBrush kolorRamki, double przezroczystosc, double fontSize, string tekst, double B, double H, double grRamki, double luz, HorizontalAlignment ha, VerticalAlignment va, int zIndex) { throw new NotImplementedException(); }
        public void DodajCircle(CDMPunkt srodek, double R, SolidColorBrush wypelnienie, SolidColorBrush obrys, double grubosc, double przezroczystosc, int zIndex, string opis = "") { throw new NotImplementedException(); }
        public void DodajGrot(Grot typ, CDMPunkt p, double kat, double dl, double szer, SolidColorBrush wypelnienie, SolidColorBrush obrys) { throw new NotImplementedException(); }
        public void DodajUkladWsp(CDMPunkt p, KierOsiX kierX, OsieJakoStrzalki osie, GrotCzyLotka grot, bool flag, double dl, double przezroczystosc) { throw new NotImplementedException(); }
        public void DodajUkladWsp3(CDMPunkt p) { throw new NotImplementedException(); }
        public void DodajWymiar(CDMPunkt p1, CDMPunkt p2, KierOdsuniecia kier, CDMPunkt pktLiniiWymiarowej, SolidColorBrush kolor, string nazwa, string wartosc, bool flag = true, int rodzaj = 1, double przezroczystosc = 1, int fontSize = 12, int szerTekstu = 70, int wysTekstu = 20) { throw new NotImplementedException(); }
        public void DodajWymiarLukowy(CDMPunkt srodek, double R, double katPocz, double katKon, SolidColorBrush kolor, string nazwa, string wartosc, bool flag, int rodzaj, double przezroczystosc, int fontSize, int szerTekstu, int wysTekstu, SweepDirection kierunek) { throw new NotImplementedException(); }
        public void DodajWymiarNormalny(CDMPunkt p1, CDMPunkt p2, double odsuniecie, SolidColorBrush kolor, string nazwa, string wartosc) { throw new NotImplementedException(); }
    }
}
