/*
 * Describes a model node by its point in space, an ID, a number, a description and a
 * constructional flag. Both constructors set the same fields, one building the point from X, Y and
 * Z, the other taking a ready CDMPunkt.
 */
using LC_CDM;
using LC_Matrix;
using System;

namespace RusztPalowy.ModelMES
{
    [Serializable]
    public class Wezel3D
    {
        public CDMPunkt pkt { get; set; }
        public int ID { get; set; }
        public int Nr { get; set; }
        public string Opis { get; set; }
        public bool Konstrukcyjny { get; set; }

        /// <summary>
        /// Konstrukcyjny defaults to true, so a node counts as constructional unless the caller
        /// says otherwise.
        /// </summary>
        public Wezel3D(int Id, int nr, double X, double Y, double Z, string Opis = "", bool Konstrukcyjny=true)
        {
            this.ID = Id;
            this.Nr = nr;
            this.pkt = new CDMPunkt(X, Y, Z);
            this.Opis = Opis;
            this.Konstrukcyjny = Konstrukcyjny;
        }

        public Wezel3D(int Id, int nr, CDMPunkt pkt, string Opis = "", bool Konstrukcyjny = true)
        {
            this.ID = Id;
            this.Nr = nr;
            this.pkt = pkt;
            this.Opis = Opis;
            this.Konstrukcyjny = Konstrukcyjny;
        }
    }
}
