/*
 * Stores the model's nodes and finds them by ID or by number, keeping the ID and number each node
 * already has. Lookups return the first match, or null when none exists.
 */
using LC_CDM;
using System;
using System.Collections.Generic;

namespace RusztPalowy.ModelMES
{
    [Serializable]
    public class KolekcjaWezlow3D
    {
        private List<Wezel3D> _listaWezlow3D = new List<Wezel3D>();
        public List<Wezel3D> listaWezlow3D
        {
            get { return _listaWezlow3D; }
            set  { _listaWezlow3D = value; }
        }
        public int Count
        {
            get { return listaWezlow3D.Count; }
        }

        public void Add(Wezel3D w)
        {
            listaWezlow3D.Add(w);
        }

        public void Remove(Wezel3D w)
        {
            listaWezlow3D.Remove(w);
        }

        public Wezel3D Id(int Id)
        {
            Wezel3D w = listaWezlow3D.Find(delegate (Wezel3D x)
            {
                return x.ID == Id;
            });
            return w;
        }
        public Wezel3D Nr(int Nr)
        {
            Wezel3D w = listaWezlow3D.Find(delegate (Wezel3D x)
            {
                return x.Nr == Nr;
            });
            return w;
        }
        /// <summary>
        /// With nr left at -1, the check is by ID. Any other nr checks by Nr only, and the id
        /// argument is not used. As a result, a node numbered -1 cannot be checked through nr.
        /// </summary>
        public bool CzyIstnieje(int id, int nr = -1)
        {
            if (nr == -1)
                return listaWezlow3D.Exists(delegate (Wezel3D a)
                {
                    return a.ID == id;
                });
            else return listaWezlow3D.Exists(delegate (Wezel3D a)
            {
                return a.Nr == nr;
            });
        }

    }
}
