/*
 * Keeps the model's finite elements in a list and gives each one the next sequential ID on Add, so
 * Id can find it later. Removing an element does not lower the counter.
 */
using System;
using System.Collections.Generic;

namespace RusztPalowy.ModelMES
{
    [Serializable]
    public class KolekcjaES
    {
        private List<ES> _listaES = new List<ES>();

        public List<ES> listaES
        {
            get { return _listaES; }
            set  { _listaES = value; }
        }
        public int Count
        {
            get { return listaES.Count; }
        }
        /// <summary>
        /// Starts at -1, so the first element gets ID 0, then 1, 2 and so on. Replacing the list
        /// through the setter does not reset it.
        /// </summary>
        private int last_ID=-1;

        public void Add(ES el)
        {
            this.last_ID++;
            el.ID = last_ID;
            listaES.Add(el);
        }

        public void Remove(ES el)
        {
            listaES.Remove(el);
        }

        public ES Id(int Id)
        {
            ES el = listaES.Find(delegate (ES x)
            {
                return x.ID == Id;
            });
            return el;
        }
    }
}
