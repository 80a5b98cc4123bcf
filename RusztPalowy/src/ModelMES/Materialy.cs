/*
 * Describes a material by name, E, v, G and g, and derives G from E and v when built from
 * parameters.
 */
using System;

namespace RusztPalowy.ModelMES
{
    [Serializable]
    public class Materialy
    {
        public int ID { get; set; }
        public string Nazwa { get; set; }
        public double E { get; set; }
        public double v { get; set; }
        public double G { get; set; }
        public double g { get; set; }


        public Materialy()
        {
            ID = 0;
            Nazwa = "B20";
            E = 5;
            v = 0.3;
            G = 1.92;
            g = 25;
        }

        /// <summary>
        /// E is multiplied by 1000, and G = E / (2(1+v)) is rounded to a whole number. For example,
        /// E=30 and v=0.2 give E=30000 and G=12500. g and v are stored as given.
        /// </summary>
        public Materialy(string nazwa, double E, double g, double v)
        {
            ID = 0;
            Nazwa = nazwa;
            this.E = E * 1000.0;
            this.v = v;
            this.g = g;
            this.G = this.E / (2.0 * (1.0 + v));
            this.G = Math.Round(this.G, 0);
        }

    }
}
