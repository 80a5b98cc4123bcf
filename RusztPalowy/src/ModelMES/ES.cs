/*
 * Models one finite element with four corner nodes. The constructor keeps the nodes in w1–w4
 * order, both as a point collection and as a node list, and stores row and col as given. From the
 * corners it then derives a centre point and an area A.
 */
using LC_CDM;
using System;
using System.Collections.Generic;
using System.Windows.Controls;



namespace RusztPalowy.ModelMES
{
    [Serializable()]
    public class ES // Element Skończony MES 
    {
        public int ID { get; set; }
        public Wezel3D w1 { get; set; }
        public Wezel3D w2 { get; set; }
        public Wezel3D w3 { get; set; }
        public Wezel3D w4 { get; set; }

        public CDMKolekcjaPunktow punkty { get; set; }
        public List<Wezel3D> listaWezlow { get; set; }
        public CDMPunkt srodek { get; set; }

        public int row { get; set; }
        public int col { get; set; }

        public double A { get; set; }

        /// <summary>
        /// Leaves the nodes, both collections, srodek and A unset.
        /// </summary>
        public ES()
        {
        }

        public ES(Wezel3D w1, Wezel3D w2, Wezel3D w3, Wezel3D w4,int row, int col)
        {
            this.w1 = w1;
            this.w2 = w2;
            this.w3 = w3;
            this.w4 = w4;

            this.row = row;
            this.col = col;

            punkty = new CDMKolekcjaPunktow();
            punkty.Add(w1.pkt);
            punkty.Add(w2.pkt);
            punkty.Add(w3.pkt);
            punkty.Add(w4.pkt);

            listaWezlow = new List<Wezel3D>() { w1, w2, w3, w4 };

            srodek = DajSrodekES();

            // Uses only w1, w2 and w4, so it is the area of an axis-aligned rectangle. For
            // example, w1 (0,0), w2 (0,2) and w4 (3,0) give |2·3| = 6.
            A = Math.Abs((w2.pkt.Y - w1.pkt.Y) * (w4.pkt.X - w1.pkt.X));
        }

        /// <summary>
        /// Applies CDM.Symetria to the diagonal pairs w1–w3 and w2–w4, then to those two results.
        /// It relies on w1–w4 already being set.
        /// </summary>
        private CDMPunkt DajSrodekES()
        {
            CDMPunkt db = CDM.Symetria(w1.pkt, w3.pkt);
            CDMPunkt ac = CDM.Symetria(w2.pkt, w4.pkt);
            return CDM.Symetria(db, ac);
        }
    }
}
