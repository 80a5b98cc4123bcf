/*
 * Groups the loads applied to the model into six separate lists: point forces, line loads, surface
 * loads, point moments, settlements and temperature changes. The Add and Remove overloads pick the
 * list from the argument's type, and unlike the numbered collections no ID is assigned on Add.
 * Each Count_ property gives the number of load objects in one list. Each _doWrysowania method
 * counts the nonzero components across that list, up to three per load object, so the two counts
 * usually differ.
 */
using System;
using System.Collections.Generic;

namespace RusztPalowy.ModelMES
{
    [Serializable]
    public class KolekcjaObciazen
    {
        /// <summary>
        /// Each list is exposed through a settable property, so callers can swap a whole list. The
        /// counting methods always read whichever list is current.
        /// </summary>
        private List<SilaSkupiona> _listaSilSkupionych = new List<SilaSkupiona>();
        private List<SilaRozlozona> _listaSilRozlozonych = new List<SilaRozlozona>();
        private List<SilaPowierzchniowa> _listaSilPowierzchniowych = new List<SilaPowierzchniowa>();
        private List<MomentSkupiony> _listaMomentowSkupionych = new List<MomentSkupiony>();
        private List<Osiadanie> _listaOsiadan = new List<Osiadanie>();
        private List<Temperatura> _listaTemperatur = new List<Temperatura>();

        public List<SilaSkupiona> listaSilSkupionych
        {
            get { return _listaSilSkupionych; }
            set { _listaSilSkupionych = value; }
        }
        public List<SilaRozlozona> listaSilRozlozonych
        {
            get { return _listaSilRozlozonych; }
            set { _listaSilRozlozonych = value; }
        }
        public List<SilaPowierzchniowa> listaSilPowierzchniowych
        {
            get { return _listaSilPowierzchniowych; }
            set { _listaSilPowierzchniowych = value; }
        }
        public List<MomentSkupiony> listaMomentowSkupionych
        {
            get { return _listaMomentowSkupionych; }
            set { _listaMomentowSkupionych = value; }
        }

        public List<Osiadanie> listaOsiadan
        {
            get { return _listaOsiadan; }
            set { _listaOsiadan = value; }
        }

        public List<Temperatura> listaTemperatur
        {
            get { return _listaTemperatur; }
            set { _listaTemperatur = value; }
        }
        public int Count_S
        {
            get { return listaSilSkupionych.Count; }
        }
        /// <summary>
        /// Counts components rather than forces: a force with X=0, Y=5, Z=-3 adds 2, and one with
        /// all three at zero adds nothing. Every point force is included, whatever its flags say.
        /// </summary>
        public int Count_S_doWrysowania()
        {
            int licz = 0;
            foreach (SilaSkupiona s in listaSilSkupionych)
            {
                if (s.X != 0) licz++;
                if (s.Y != 0) licz++;
                if (s.Z != 0) licz++;
            }
            return licz;
        }
        /// <summary>
        /// Gives the same component count, but only for forces with both czyReakcjaGruntu and
        /// zRozkladuMomentu false. Forces flagged as a ground reaction or as coming from a moment
        /// split are left out.
        /// </summary>
        public int Count_S_doWrysowania_bezReakcjiGruntu()
        {
            int licz = 0;
            List<SilaSkupiona> listaSil = listaSilSkupionych.FindAll(delegate (SilaSkupiona a)
            {
                return (a.czyReakcjaGruntu == false & a.zRozkladuMomentu == false);
            });
            foreach (SilaSkupiona s in listaSil)
            {
                if (s.X != 0) licz++;
                if (s.Y != 0) licz++;
                if (s.Z != 0) licz++;
            }
            return licz;
        }
        /// <summary>
        /// Looks only at forces with zRozkladuMomentu set and counts just their nonzero Z
        /// components. Their X and Y are ignored, so each such force adds at most 1.
        /// </summary>
        public int Count_S_doWrysowania_zZamianyMomentu()
        {
            int licz = 0;
            List<SilaSkupiona> listaSil = listaSilSkupionych.FindAll(delegate (SilaSkupiona a)
            {
                return (a.zRozkladuMomentu == true);
            });
            foreach (SilaSkupiona s in listaSil)
            {
                if (s.Z != 0) licz++;
            }
            return licz;
        }
        public int Count_R
        {
            get { return listaSilRozlozonych.Count; }
        }
        /// <summary>
        /// Counts nonzero qx, qy and qz over all line loads. For example, a load with only qz set
        /// adds 1.
        /// </summary>
        public int Count_R_doWrysowania()
        {
            int licz = 0;
            foreach (SilaRozlozona r in listaSilRozlozonych)
            {
                if (r.qx != 0) licz++;
                if (r.qy != 0) licz++;
                if (r.qz != 0) licz++;
            }
            return licz;
        }
        public int Count_P
        {
            get { return listaSilPowierzchniowych.Count; }
        }
        public int Count_P_doWrysowania()
        {
            int licz = 0;
            foreach (SilaPowierzchniowa p in listaSilPowierzchniowych)
            {
                if (p.qx != 0) licz++;
                if (p.qy != 0) licz++;
                if (p.qz != 0) licz++;
            }
            return licz;
        }
        public int Count_M
        {
            get { return listaMomentowSkupionych.Count; }
        }
        /// <summary>
        /// Counts moments per nonzero Mx, My and Mz component, in the same way as the force counts.
        /// </summary>
        public int Count_M_doWrysowania()
        {
            int licz = 0;
            foreach (MomentSkupiony m in listaMomentowSkupionych)
            {
                if (m.Mx != 0) licz++;
                if (m.My != 0) licz++;
                if (m.Mz != 0) licz++;
            }
            return licz;
        }

        public int Count_O
        {
            get { return listaOsiadan.Count; }
        }

        /// <summary>
        /// Counts settlements once per nonzero x, y and z component.
        /// </summary>
        public int Count_O_doWrysowania()
        {
            int licz = 0;
            foreach (Osiadanie o in listaOsiadan)
            {
                if (o.x != 0) licz++;
                if (o.y != 0) licz++;
                if (o.z != 0) licz++;
            }
            return licz;
        }

        public int Count_T
        {
            get { return listaTemperatur.Count; }
        }
        /// <summary>
        /// Counts temperature loads once per nonzero dTX, dTY and dTZ.
        /// </summary>
        public int Count_T_doWrysowania()
        {
            int licz = 0;
            foreach (Temperatura t in listaTemperatur)
            {
                if (t.dTX != 0) licz++;
                if (t.dTY != 0) licz++;
                if (t.dTZ != 0) licz++;
            }
            return licz;
        }


        /// <summary>
        /// Appends without checks, so the same object can be added twice and is then counted twice
        /// by the matching Count_ and _doWrysowania members.
        /// </summary>
        public void Add(SilaSkupiona s)
        {
            listaSilSkupionych.Add(s);
        }

        public void Add(SilaRozlozona r)
        {
            listaSilRozlozonych.Add(r);
        }
        public void Add(SilaPowierzchniowa p)
        {
            listaSilPowierzchniowych.Add(p);
        }
        public void Add(MomentSkupiony m)
        {
            listaMomentowSkupionych.Add(m);
        }
        public void Add(Osiadanie o)
        {
            listaOsiadan.Add(o);
        }
        public void Add(Temperatura t)
        {
            listaTemperatur.Add(t);
        }

        /// <summary>
        /// List.Remove drops only the first matching occurrence and does nothing when the object is
        /// not in the list.
        /// </summary>
        public void Remove(SilaSkupiona s)
        {
            listaSilSkupionych.Remove(s);
        }
        public void Remove(SilaRozlozona r)
        {
            listaSilRozlozonych.Remove(r);
        }
        public void Remove(SilaPowierzchniowa p)
        {
            listaSilPowierzchniowych.Remove(p);
        }

        public void Remove(MomentSkupiony m)
        {
            listaMomentowSkupionych.Remove(m);
        }
        public void Remove(Osiadanie o)
        {
            listaOsiadan.Remove(o);
        }
        public void Remove(Temperatura t)
        {
            listaTemperatur.Remove(t);
        }

    }
}
