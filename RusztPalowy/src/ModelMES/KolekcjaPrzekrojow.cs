/*
 * Keeps cross-sections in a list, gives each one a sequential ID on Add, and finds them by that ID
 * or by exact name.
 */
using System;
using System.Collections.Generic;

namespace RusztPalowy.ModelMES
{
    [Serializable]
    public class KolekcjaPrzekrojow
    {
        private List<PrzekrojPreta> _listaPrzekrojow = new List<PrzekrojPreta>();

        public List<PrzekrojPreta> listaPrzekrojow
        {
            get { return _listaPrzekrojow; }
            set { _listaPrzekrojow = value; }
        }
        public int Count
        {
            get { return listaPrzekrojow.Count; }
        }
        /// <summary>
        /// Starts at -1, so the first section gets ID 0. The counter only grows, so IDs of removed
        /// sections are not handed out again. Add overwrites whatever ID the section carried,
        /// including the 0 its constructors set.
        /// </summary>
        private int last_ID = -1;

        public void Add(PrzekrojPreta p)
        {
            this.last_ID++;
            p.ID = last_ID;
            listaPrzekrojow.Add(p);
        }

        public void Remove(PrzekrojPreta p)
        {
            listaPrzekrojow.Remove(p);
        }

        public PrzekrojPreta Id(int Id)
        {
            PrzekrojPreta p = listaPrzekrojow.Find(delegate (PrzekrojPreta x)
            {
                return x.ID == Id;
            });
            return p;
        }

        /// <summary>
        /// Returns the first section whose name is exactly equal, or null if there is none.
        /// </summary>
        public PrzekrojPreta Nazwa(string Nazwa)
        {
            PrzekrojPreta p = listaPrzekrojow.Find(delegate (PrzekrojPreta x)
            {
                return x.Nazwa == Nazwa;
            });
            return p;
        }
    }
}
