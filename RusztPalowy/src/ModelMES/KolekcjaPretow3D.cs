/*
 * Stores the model's bars and looks them up by ID, by number, by the pair of end nodes, or by
 * stepping along a straight line in the XY plane. Bars keep the ID and number given to them before
 * Add. Each lookup returns the first match in list order, or null when nothing matches.
 */
using LC_CDM;
using System;
using System.Collections.Generic;

namespace RusztPalowy.ModelMES
{
    [Serializable]
    public class KolekcjaPretow3D
    {
        private List<Pret3D> _listaPretow3D = new List<Pret3D>();
        public List<Pret3D> listaPretow3D
        {
            get { return _listaPretow3D; }
            set { _listaPretow3D = value; }
        }
        public int Count
        {
            get { return listaPretow3D.Count; }
        }

        public void Add(Pret3D p)
        {
            listaPretow3D.Add(p);
        }

        public void Remove(Pret3D p)
        {
            listaPretow3D.Remove(p);
        }
        public Pret3D Id(int Id)
        {
            Pret3D p = listaPretow3D.Find(delegate (Pret3D x)
            {
                return x.ID == Id;
            });
            return p;
        }
        public Pret3D Nr(int Nr)
        {
            Pret3D p = listaPretow3D.Find(delegate (Pret3D x)
            {
                return x.Nr == Nr;
            });
            return p;
        }
        /// <summary>
        /// Node order does not matter: a bar from node 3 to node 7 is found for (3, 7) and also for
        /// (7, 3).
        /// </summary>
        public Pret3D IdWezlow(int wi_ID, int wj_ID)
        {
            Pret3D p = listaPretow3D.Find(delegate (Pret3D x)
            {
                return ((x.Wi.ID == wi_ID && x.Wj.ID == wj_ID) || (x.Wi.ID == wj_ID && x.Wj.ID == wi_ID));
            });
            return p;
        }
        public Pret3D Wezly(Wezel3D wi, Wezel3D wj)
        {
            Pret3D p = listaPretow3D.Find(delegate (Pret3D x)
            {
                return ((x.Wi.ID == wi.ID && x.Wj.ID == wj.ID) || (x.Wi.ID == wj.ID && x.Wj.ID == wi.ID));
            });
            return p;
        }
        /// <summary>
        /// An nr of -1 means search by ID. Any other nr searches by Nr alone and ignores id.
        /// </summary>
        public bool CzyIstnieje(int id, int nr=-1)
        {
            if (nr == -1)
                return listaPretow3D.Exists(delegate (Pret3D a)
                {
                    return a.ID == id;
                });
            else return listaPretow3D.Exists(delegate (Pret3D a) { return a.Nr == nr; });
        }

        /// <summary>
        /// Finds the bar that starts at the end node of poprz and has the same katXY, which is the
        /// next bar in the same direction. The angles are compared exactly, so this relies on both
        /// having been rounded the same way when the bars were built.
        /// </summary>
        public Pret3D DajKolejnyPretNaXYPoKierunku(Pret3D poprz)
        {
            int iID = poprz.Wj.ID;
            return listaPretow3D.Find(delegate (Pret3D a) { return a.Wi.ID == iID && a.katXY == poprz.katXY; });
        }

        /// <summary>
        /// Runs the same search starting from a bar number. It returns null when no bar has that
        /// number or when no bar continues it.
        /// </summary>
        public Pret3D DajKolejnyPretNaXYPoKierunku(int nrPreta)
        {
            Pret3D poprz = this.Nr(nrPreta);
            if(poprz != null)
            {
                int iID = poprz.Wj.ID;
                return listaPretow3D.Find(delegate (Pret3D a) { return a.Wi.ID == iID && a.katXY == poprz.katXY; });
            }
            return null;
        }
    }
}
