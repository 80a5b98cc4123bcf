using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace RusztPalowy
{
    /// <summary>
    /// Ustawienia widoku 3D: kolory, czcionki etykiet, grubości, przezroczystości i skale.
    /// Wymiary w jednostkach modelu [m], czcionki w pikselach etykiet WPF, kąty etykiet w stopniach.
    /// Nie jest zapisywana do pliku - po wczytaniu projektu MainWindow tworzy nowe ustawienia.
    /// </summary>
    public class Ustawienia3D
    {
        //kolory obciążeń - klucz dla każdej wartości Obc3D
        public Dictionary<Obc3D, Brush> koloryObciazen { get; set; } = new Dictionary<Obc3D, Brush>()
        {
            { Obc3D.skupione, Brushes.Red },
            { Obc3D.momenty, Brushes.DarkOrange },
            { Obc3D.liniowe, Brushes.Gold },
            { Obc3D.powierzchniowe, Brushes.YellowGreen },
            { Obc3D.temperatura, Brushes.Orchid },
            { Obc3D.osiadanie, Brushes.SandyBrown }
        };

        //kolory wykresów sił wewnętrznych - klucz dla każdej wartości SilaWewn
        public Dictionary<SilaWewn, Brush> koloryWykresow { get; set; } = new Dictionary<SilaWewn, Brush>()
        {
            { SilaWewn.Fx, Brushes.LightSkyBlue },
            { SilaWewn.Fy, Brushes.LightGreen },
            { SilaWewn.Fz, Brushes.LightSalmon },
            { SilaWewn.Mx, Brushes.Khaki },
            { SilaWewn.My, Brushes.Plum },
            { SilaWewn.Mz, Brushes.Aquamarine }
        };

        //deformacje - jednostka etykiet i skala (przemieszczenia rzędu mm)
        public JednostkaDeform jednostkiDeform { get; set; } = JednostkaDeform.mm;
        public double skalaDeform { get; set; } = 100;

        //skale wykresów [m/kN, m/kNm]: 1 - siła osiowa Fx (rzędu 1000 kN), 2 - pozostałe (rzędu 100)
        public double skalaWykresow1 { get; set; } = 0.001;
        public double skalaWykresow2 { get; set; } = 0.01;
        public int wykresy_gestoscPodzialu { get; set; } = 5;
        public double wykresy_grubosc { get; set; } = 0.01;

        //węzły
        public Brush Wezly_brush { get; set; } = Brushes.DarkBlue;
        public FontWeight Wezly_fontWeight { get; set; } = FontWeights.Normal;
        public double Wezly_fontSize { get; set; } = 10;
        public double Wezly_opacity { get; set; } = 1;
        public double Wezly_katLab { get; set; } = 0;
        public double Wezly_radius { get; set; } = 0.04;

        //pręty
        public Brush Prety_brush { get; set; } = Brushes.DimGray;
        public Brush PretyNr_brush { get; set; } = Brushes.DarkGreen;
        public FontWeight Prety_fontWeight { get; set; } = FontWeights.Normal;
        public double Prety_fontSize { get; set; } = 10;
        public double Prety_opacity { get; set; } = 1;
        public double Prety_katLab { get; set; } = 0;
        public double Prety_gr { get; set; } = 0.03;

        //lokalne układy współrzędnych prętów
        public Brush LUW_x_brush { get; set; } = Brushes.Red;
        public Brush LUW_y_brush { get; set; } = Brushes.Green;
        public Brush LUW_z_brush { get; set; } = Brushes.Blue;
        public double LUWlok_dl { get; set; } = 0.3;
        public double LUWlok_gr { get; set; } = 0.01;

        //siatka
        public Brush Siatka_brush { get; set; } = Brushes.LightGray;
        public double Siatka_gr { get; set; } = 0.005;
        public double Siatka_radius { get; set; } = 0.015;

        //podpory - skala to bok symbolu podpory [m], grLinii i skalaR względem symbolu
        public Brush Podpory_brush { get; set; } = Brushes.SaddleBrown;
        public Brush PodporyKod_brush { get; set; } = Brushes.Maroon;
        public FontWeight Podpory_fontWeight { get; set; } = FontWeights.Normal;
        public double Podpory_fontSize { get; set; } = 10;
        public double Podpory_opacity { get; set; } = 1;
        public double Podpory_grLinii { get; set; } = 0.1;
        public double Podpory_skala { get; set; } = 0.3;
        public double Podpory_skalaR { get; set; } = 0.3;

        //etykiety obciążeń i wykresów
        public double Obc_fontSize { get; set; } = 10;
        public double Obc_opacity { get; set; } = 0.9;
        public double Wykr_fontSize { get; set; } = 10;
        public double Wykr_opacity { get; set; } = 0.9;

        //deformacje
        public Brush Deform_brush { get; set; } = Brushes.Magenta;
        public Brush Deform_Labelbrush { get; set; } = Brushes.Pink;
        public double Deform_opacity { get; set; } = 0.9;

        //reakcje
        public Brush ReakcjeBrush { get; set; } = Brushes.LightYellow;
        public Brush ReakcjeFontColor { get; set; } = Brushes.Black;
        public Brush ReakcjeGruntu_brush { get; set; } = Brushes.Peru;
        public double Reakcje_fontSize { get; set; } = 10;
        public double Reakcje_opacity { get; set; } = 0.9;

        //wizualizacja pali
        public Brush PaleWizual3D_brush { get; set; } = Brushes.LightSteelBlue;
        public Brush PaleWizual3D_brush_selected { get; set; } = Brushes.Orange;
        public Brush PaleWizual3D_brush_selectedKnot { get; set; } = Brushes.Red;
    }
}
