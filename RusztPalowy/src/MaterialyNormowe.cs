/*
 * Holds two MaterialyEC sets, materialPali and materialOczepu, and raises PropertyChanged when
 * either one is replaced; changes inside them do not raise this class's event.
 */
using RusztPalowy;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace RusztPalowy
{
    [Serializable]
    public class MaterialyNormowe : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged = (sender, e) => { };
        private void NotifyChange([CallerMemberName] String propertyChange = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyChange));
            }
        }

        private MaterialyEC _materialPali;
        public MaterialyEC materialPali
        {
            get
            {
                return _materialPali;
            }
            set
            {
                _materialPali = value;
                NotifyChange();
            }
        }

        private MaterialyEC _materialOczepu;
        public MaterialyEC materialOczepu
        {
            get
            {
                return _materialOczepu;
            }
            set
            {
                _materialOczepu = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// Each set gets its own EC_Beton, whose constructor reads ParametryMaterialowe.EC_Beton,
        /// so that table must be loaded first. Only materialPali gets an EC_StalZbroj;
        /// materialOczepu.stalZbroj is null, so code reading it must check for null.
        /// </summary>
        public MaterialyNormowe()
        {
            materialPali = new MaterialyEC() { beton = new EC_Beton(), stalZbroj = new EC_StalZbroj() };
            materialOczepu = new MaterialyEC() { beton = new EC_Beton(), stalZbroj = null };
        }
    }
}
