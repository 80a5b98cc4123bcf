/*
 * Keeps the model's supports in one list. A support can be found by its own ID or by the ID of the
 * node it sits on. Add keeps whatever ID the support already carries.
 */
using System;
using System.Collections.Generic;

namespace RusztPalowy.ModelMES
{
    [Serializable]
    public class KolekcjaPodpor
    {
        private List<Podpora> _listaPodpor = new List<Podpora>();

        public List<Podpora> listaPodpor
        {
            get { return _listaPodpor; }
            set { _listaPodpor = value; }
        }
        public int Count
        {
            get { return listaPodpor.Count; }
        }

        public void Add(Podpora p)
        {
            listaPodpor.Add(p);
        }

        public void Remove(Podpora p)
        {
            listaPodpor.Remove(p);
        }
        public Podpora Id(int Id)
        {
            Podpora p = listaPodpor.Find(delegate (Podpora x)
            {
                return x.ID == Id;
            });
            return p;
        }
        /// <summary>
        /// Returns the first support whose node has the given ID, or null when no support sits on
        /// that node.
        /// </summary>
        public Podpora Idwezla(int Id)
        {
            Podpora p = listaPodpor.Find(delegate (Podpora x)
            {
                return x.wezel.ID == Id;
            });
            return p;
        }
    }
}
