using System;

namespace RusztPalowy.ModelMES
{
    [Serializable]
    public class Pret3D
    {
        public int ID { get; set; }
        public int Nr { get; set; }
        public Wezel3D Wi { get; set; }
        public Wezel3D Wj { get; set; }
        public double DL { get; set; }
        public PrzekrojPreta przekroj { get; set; }
        public TypPreta typPreta { get; set; }
        public bool konstrukcyjny { get; set; }
        public double katGamma { get; set; }    // kat obrotu wokol osi x jako osi preta. Potrzebne gdy zmieniane jest ustawienie elementu skonczonego od ustawienia przyjetego w MES
        public double katXY { get; set; }    // kat w płaszczyźnie XY od osi wezla poczatkowego do osi wezla koncowego
        public bool strefaZarysowana { get; set; }
        public int nrElementu { get; set; } // ES elements // -1 tzn. że pręt nie ma ES (jest fikcyjnym prętem np. do wymuszenia redukcji)
        public int nrDzwigara { get; set; }

        public Pret3D()
        {

        }

        public Pret3D(int Id, int nr, Wezel3D Wi, Wezel3D Wj, TypPreta typPreta, bool strefaZarysowana = false)
        {
            this.ID = Id;
            this.Nr = nr;
            this.Wi = Wi;
            this.Wj = Wj;
            // Length is rounded to 3 decimals and the XY angle to 2 decimals in degrees. The
            // rounded angle is compared exactly when the next bar in the same direction is
            // searched.
            this.DL = Math.Round(LC_CDM.CDM.Dist(Wi.pkt, Wj.pkt), 3);
            this.przekroj = null;
            this.typPreta = typPreta;
            // Only bars of the fake type are marked non-structural.
            this.konstrukcyjny = typPreta == TypPreta.fake ? false : true;
            this.katGamma = 0;
            this.katXY = Math.Round(LC_CDM.CDM.Rad_Deg(LC_CDM.CDM.angle(Wi.pkt, Wj.pkt)), 2);
            this.strefaZarysowana = strefaZarysowana;
            // Both numbers start at -1, meaning no finite element and no girder are assigned yet.
            this.nrElementu = -1;
            this.nrDzwigara = -1;
        }

        public Pret3D(int Id, int nr, Wezel3D Wi, Wezel3D Wj, TypPreta typPreta, PrzekrojPreta przekroj, bool strefaZarysowana = false)
        {
            this.ID = Id;
            this.Nr = nr;
            this.Wi = Wi;
            this.Wj = Wj;
            this.DL = Math.Round(LC_CDM.CDM.Dist(Wi.pkt, Wj.pkt), 3);
            this.przekroj = przekroj;
            this.typPreta = typPreta;
            this.konstrukcyjny = typPreta == TypPreta.fake ? false : true;
            this.katGamma = 0;
            this.katXY = Math.Round(LC_CDM.CDM.Rad_Deg(LC_CDM.CDM.angle(Wi.pkt, Wj.pkt)), 2);
            this.strefaZarysowana = strefaZarysowana;
            this.nrElementu = -1;
            this.nrDzwigara = -1;
        }
    }
}
