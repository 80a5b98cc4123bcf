/*
 * Holds a bar cross-section's geometry and material constants. One constructor takes all values
 * directly and scales E and G by 1000. The other two compute area, moments of inertia, torsion
 * constant and extreme fibre distances for a b×h rectangle or a solid circle of diameter fi
 * centred at the origin. They leave the material values at 0 until DodajParametryMaterialowe fills
 * them.
 */
using System;
using System.Linq;

namespace RusztPalowy.ModelMES
{
    [Serializable]
    public class PrzekrojPreta
    {
        public int ID { get; set; }
        public string Nazwa { get; set; }
        public double A { get; set; }
        public double Ix { get; set; }
        public double Iy { get; set; }
        public double Iz { get; set; }
        public LC_CDM.CDMPunkt SrC { get; set; }
        public double Yg { get; set; }
        public double Yd { get; set; }
        public double Zg { get; set; }
        public double Zd { get; set; }
        public double E { get; set; }
        public double v { get; set; }
        public double G { get; set; }
        public double g { get; set; }
        public double h { get; set; }
        public double b { get; set; }
        public double fi { get; set; }

        public PrzekrojPreta(double E, double G, double g, double v, double A, double Iy, double Iz, double Ix, double Yg, double Yd, double Zg, double Zd)
        {
            this.ID = 0;
            this.Nazwa = "";
            this.E = E * 1000;
            this.G = G * 1000;
            this.g = g;
            this.v = v;
            this.A = A;
            this.Iy = Iy;
            this.Iz = Iz;
            this.Ix = Ix;
            this.Yg = Yg;
            this.Yd = Yd;
            this.Zg = Zg;
            this.Zd = Zd;
        }

        /// <summary>
        /// Example with b=0.3 and h=0.6: A=0.18, Iy=0.0054, Iz=0.00135, Yg/Yd = ±0.3 from h, and
        /// Zg/Zd = ±0.15 from b.
        /// </summary>
        public PrzekrojPreta(string nazwa, double b, double h)
        {
            this.ID = 0;
            this.Nazwa = nazwa;
            this.b = b;
            this.h = h;
            this.A = h * b;
            this.Iy = b * Math.Pow(h, 3.0) / 12.0;
            this.Iz = h * Math.Pow(b, 3.0) / 12.0;
            this.Ix = WyznaczMomBezwlNaSkrecaniePrzekrojuProstok(b, h);
            this.SrC = new LC_CDM.CDMPunkt(0, 0, 0);
            this.Yg = 0.5 * h;
            this.Yd = -0.5 * h;
            this.Zg = 0.5 * b;
            this.Zd = -0.5 * b;
        }

        /// <summary>
        /// For a solid circle, A=πfi²/4, Iy=Iz=πfi⁴/64, and Ix=πfi⁴/32, which is twice Iy.
        /// </summary>
        public PrzekrojPreta(string nazwa, double fi)
        {
            this.ID = 0;
            this.Nazwa = nazwa;
            this.fi = fi;
            this.A = Math.PI * fi * fi * 0.25;
            this.Iy = Math.PI * Math.Pow(fi, 4) / 64.0;
            this.Iz = this.Iy;
            this.Ix = Math.PI * Math.Pow(fi, 4) / 32.0;
            this.SrC = new LC_CDM.CDMPunkt(0, 0, 0);
            this.Yg = 0.5 * fi;
            this.Yd = -0.5 * fi;
            this.Zg = 0.5 * fi;
            this.Zd = -0.5 * fi;
        }

        /// <summary>
        /// G is rounded from the unscaled E and only then multiplied by 1000. Math.Round rounds
        /// halves to even: E=30 and v=0.2 give 12.5, which rounds to 12, so G=12000 while E=30000.
        /// </summary>
        public void DodajParametryMaterialowe(double E, double g, double v)
        {
            this.E = E * 1000;
            this.g = g;
            this.v = v;
            this.G = Math.Round(E / (2.0 * (1 + v))) * 1000;
        }

        /// <summary>
        /// Approximate torsion constant for a rectangle, using the shorter side as thickness;
        /// argument order does not matter. For 0.3×0.6, 1-(1/16)/12 ≈ 0.9948 and the factor
        /// 1-0.63·0.5·0.9948 ≈ 0.6866. Multiplying by 0.3³·0.6/3 = 0.0054 gives about 0.00371.
        /// </summary>
        private double WyznaczMomBezwlNaSkrecaniePrzekrojuProstok(double b, double h)
        {
            double mnb = Math.Min(b, h);
            double mxb = Math.Max(b, h);
            double Ix = (1.0 - 0.63 * mnb * (1.0 - Math.Pow(mnb, 4) / 12.0 / Math.Pow(mxb, 4)) / mxb) * Math.Pow(mnb, 3) * mxb / 3.0;
            return Ix;
        }
    }

}
