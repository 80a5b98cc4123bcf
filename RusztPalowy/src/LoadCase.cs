/*
 * Holds one named load case with a numeric id, a flag for whether static results exist, and a
 * ReinfData collection for piles that starts empty.
 */
using RusztPalowy.Zbrojenie;
using System;
using System.Xml.Serialization;

namespace RusztPalowy
{
    [Serializable]
    public class LoadCase
    {
        private string _name;
        public string name
        {
            get { return _name; }
            set { _name = value; }
        }
        private int _id;
        public int id
        {
            get { return _id; }
            set { _id = value; }
        }
        private string _name2;
        public string name2
        {
            get { return _name2; }
            set { _name2 = value; }
        }

        private bool _hasStaticResults = true;
        public bool hasStaticResults
        {
            get { return _hasStaticResults; }
            set { _hasStaticResults = value; }
        }
        private System.Collections.ObjectModel.ObservableCollection<ReinfData> _pilesReinfData;
        public System.Collections.ObjectModel.ObservableCollection<ReinfData> pilesReinfData
        {
            get { return _pilesReinfData; }
            set { _pilesReinfData = value; }
        }

        public LoadCase(string name, int id = -1, bool hasResults=true)
        {
            this.name = name;
            this.id = id;
            this.hasStaticResults = hasResults;
            // name2 is fixed at construction as the id, an underscore and the name. For example,
            // name "G" with id 3 gives "3_G", and with the default id it gives "-1_G". Changing
            // name or id later does not update it.
            this.name2 = Convert.ToString(id) + "_" + name;
            this.pilesReinfData = new System.Collections.ObjectModel.ObservableCollection<ReinfData>();
        }

    }
}
