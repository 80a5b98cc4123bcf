/*
 * Serializable record for one numbered, named pile set, holding its load cases and its totals for
 * concrete, reinforcement, pile length and prices. Only the totals raise PropertyChanged. nr, name
 * and loadCases change without notice, so bound views refresh only when a total changes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RusztPalowy.Zbrojenie
{
    [Serializable]
    public class PileSet : INotifyPropertyChanged
    {
        private int _nr;
        private string _name;
        private ObservableCollection<LoadCase> _loadCases;

        #region Wielkości zbrojenia na dany zestaw
        private double _concreteConsumption;
        private double _reinfIndividualConsumption;
        private double _reinfMaxConsumption;
        private double _totalPilesLength;
        private int _totalPrice_reinfIndividual;
        private int _totalPrice_reinfMax;
        #endregion

        private void NotifyChange([CallerMemberName] string propertyChange = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyChange));
            }
        }

        public int nr { get => _nr; set => _nr = value; }
        public string name { get => _name; set => _name = value; }
        public ObservableCollection<LoadCase> loadCases { get => _loadCases; set => _loadCases = value; }
        /// <summary>
        /// Keeps the given loadCases collection object itself rather than a copy.
        /// </summary>
        public PileSet(string name, int nr, ObservableCollection<LoadCase> loadCases)
        {
            this.name = name;
            this.nr = nr;
            this.loadCases = loadCases;
        }
        public double concreteConsumption { get => _concreteConsumption; set { _concreteConsumption = value; NotifyChange(); } }
        public double reinfIndividualConsumption { get => _reinfIndividualConsumption; set { _reinfIndividualConsumption = value; NotifyChange(); } }
        public double reinfMaxConsumption { get => _reinfMaxConsumption; set { _reinfMaxConsumption = value; NotifyChange(); } }
        public double totalPilesLength { get => _totalPilesLength; set { _totalPilesLength = value; NotifyChange(); } }
        /// <summary>
        /// Prices are whole numbers, unlike the consumption and length values.
        /// </summary>
        public int totalPrice_reinfIndividual { get => _totalPrice_reinfIndividual; set { _totalPrice_reinfIndividual = value; NotifyChange(); } }
        public int totalPrice_reinfMax { get => _totalPrice_reinfMax; set { _totalPrice_reinfMax = value; NotifyChange(); } }
        /// <summary>
        /// Handlers are left out of serialization. Field initializers do not run under formatter
        /// deserialization, so the event can be null afterwards, which NotifyChange checks for.
        /// </summary>
        [field:NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged = (sender, e) => { };
    }
}
