/*
 * Keeps the material list and numbers each material as it is added. Materials are found later by
 * that number or by exact name.
 */
using System;
using System.Collections.Generic;

namespace RusztPalowy.ModelMES
{
    [Serializable]
    public class KolekcjaMaterialow
    {
        private List<Materialy> _listaMaterialow = new List<Materialy>();

        public List<Materialy> listaMaterialow
        {
            get { return _listaMaterialow; }
            set { _listaMaterialow = value; }
        }
        public int Count
        {
            get { return listaMaterialow.Count; }
        }
        /// <summary>
        /// Last ID handed out. At -1 the first Add gives 0. Removing a material does not lower it,
        /// so IDs are not reused, and assigning a new list through the setter does not reset it.
        /// </summary>
        private int last_ID = -1;

        public void Add(Materialy m)
        {
            this.last_ID++;
            m.ID = last_ID;
            listaMaterialow.Add(m);
        }

        public void Remove(Materialy m)
        {
            listaMaterialow.Remove(m);
        }

        public Materialy Id(int Id)
        {
            Materialy m = listaMaterialow.Find(delegate (Materialy x)
            {
                return x.ID == Id;
            });
            return m;
        }

        /// <summary>
        /// Uses an exact, case-sensitive string match. The first material with that name is
        /// returned, and null comes back when none matches.
        /// </summary>
        public Materialy Nazwa(string Nazwa)
        {
            Materialy m = listaMaterialow.Find(delegate (Materialy x)
            {
                return x.Nazwa == Nazwa;
            });
            return m;
        }
    }
}
