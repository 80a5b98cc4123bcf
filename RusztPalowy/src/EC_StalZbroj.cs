/*
 * Holds one reinforcing steel grade's properties for binding. Setting gatunekStali copies the base
 * values from the ParametryMaterialowe.EC_StalZbroj table and then derives the fyd, eps_yd and
 * eps_ud values and G from them. Every setter raises PropertyChanged, and a grade change also
 * raises DaneStaliZbrojChanged once all values are in place. The constructor fills the combo list
 * with the table's keys and selects "(A) RB500", so a new instance is already populated. Both
 * events are excluded from binary serialization, so a restored instance starts with no
 * subscribers.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RusztPalowy
{
    /// <summary>
    /// Model danych stali zbrojeniowej wg PN-EN.
    /// </summary>
    [Serializable]
    public class EC_StalZbroj : INotifyPropertyChanged
    {
        #region -- WŁASNOŚCI --

        #region BINDING PROPERTIES

        private string _gatunekStali;
        private double _fyk;
        private double _ft;
        private double _fyd_sytTrwPrzej;
        private double _fyd_sytWyj;
        private double _eps_uk;
        private double _Es;
        private double _alphaT;
        private double _cw;
        private double _gammaS_sytTrwPrzej;
        private double _gammaS_sytWyj;
        private double _eps_yd_sytTrwPrzej;
        private double _eps_yd_sytWyj;
        private double _eps_ud;
        private double _v;
        private double _G;

        #endregion

        #region UŻYTE

        private ObservableCollection<string> _listaDoComboBox;

        #endregion

        #region NOTIFY

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so each setter simply calls
        /// NotifyChange().
        /// </summary>
        private void NotifyChange([CallerMemberName] string propertyChange = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyChange));
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        [field: NonSerialized]
        public event EventHandler DaneStaliZbrojChanged;

        /// <summary>
        /// Metoda wołająca zdarzenie gdy zmieniona zostanie wartość pojedynczej właściwości tzn. tej odnoszącej się do gatunku stali.
        /// </summary>
        protected virtual void OnDaneStaliZbrojChanged()
        {
            DaneStaliZbrojChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #endregion

        #region -- WŁASNOŚCI zgodnie z PN-EN --

        #region PODSTAWOWE PARAMETRY

        /// <summary>
        /// Filled only by the constructor. The setter replaces the collection without notifying, so
        /// a bound combo box keeps showing the old list.
        /// </summary>
        public ObservableCollection<string> listaDoComboBox
        {
            get { return _listaDoComboBox; }
            set { _listaDoComboBox = value; }
        }

        // gatunek stali - WŁASNOŚĆ WYBORU
        public string gatunekStali
        {
            get => _gatunekStali;
            // Order matters. The field is stored first because the recalculation looks up the
            // grade through _gatunekStali. DaneStaliZbrojChanged fires last so listeners see the
            // recalculated values. One change raises 15 PropertyChanged notifications from the
            // recalculation, then one for gatunekStali.
            set
            {
                _gatunekStali = value;
                PobierzWartosciZeSlownikaIPrzelicz();
                NotifyChange();
                OnDaneStaliZbrojChanged();
            }
        }

        /// <summary>
        /// Defaults to StalZbroj; a grade change leaves it unchanged.
        /// </summary>
        private RodzajMaterialu _rodzajMaterialu = RodzajMaterialu.StalZbroj;

        public RodzajMaterialu rodzajMaterialu
        {
            get => _rodzajMaterialu;
            set
            {
                _rodzajMaterialu = value;
                NotifyChange();
            }
        }

        #endregion

        /// <summary>
        /// Setting fyk or any other base value directly only stores it and notifies. The fyd_*,
        /// eps_yd_*, eps_ud and G values keep their old results until gatunekStali is set again.
        /// </summary>
        public double fyk
        {
            get => _fyk;
            set
            {
                _fyk = value;
                NotifyChange();
            }
        }

        public double ft
        {
            get => _ft;
            set
            {
                _ft = value;
                NotifyChange();
            }
        }

        public double fyd_sytTrwPrzej
        {
            get => _fyd_sytTrwPrzej;
            set
            {
                _fyd_sytTrwPrzej = value;
                NotifyChange();
            }
        }

        public double fyd_sytWyj
        {
            get => _fyd_sytWyj;
            set
            {
                _fyd_sytWyj = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// epsilon uk
        /// </summary>
        public double eps_uk
        {
            get => _eps_uk;
            set
            {
                _eps_uk = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// moduł sprężystości stali zbrojeniowej
        /// </summary>
        public double Es
        {
            get => _Es;
            set
            {
                _Es = value;
                NotifyChange();
            }
        }

        public double alphaT
        {
            get => _alphaT;
            set
            {
                _alphaT = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// Współczynnik wsp. spawania
        /// </summary>
        public double cw
        {
            get => _cw;
            set
            {
                _cw = value;
                NotifyChange();
            }
        }

        public double gammaS_sytTrwPrzej
        {
            get => _gammaS_sytTrwPrzej;
            set
            {
                _gammaS_sytTrwPrzej = value;
                NotifyChange();
            }
        }

        public double gammaS_sytWyj
        {
            get => _gammaS_sytWyj;
            set
            {
                _gammaS_sytWyj = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// Współczynnik Poissona
        /// </summary>
        public double v
        {
            get => _v;
            set
            {
                _v = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// epsilon yd do sytuacji trwałej i przejściowej
        /// </summary>
        public double eps_yd_sytTrwPrzej
        {
            get => _eps_yd_sytTrwPrzej;
            set
            {
                _eps_yd_sytTrwPrzej = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// epsilon yd do sytuacji wyjątkowej
        /// </summary>
        public double eps_yd_sytWyj
        {
            get => _eps_yd_sytWyj;
            set
            {
                _eps_yd_sytWyj = value;
                NotifyChange();
            }
        }

        public double G
        {
            get => _G;
            set
            {
                _G = value;
                NotifyChange();
            }
        }

        public double eps_ud
        {
            get => _eps_ud;
            set
            {
                _eps_ud = value;
                NotifyChange();
            }
        }

        #endregion

        #region -- KONSTRUKTOR --

        /// <summary>
        /// The list is filled in the table's enumeration order before the grade is set. "(A) RB500"
        /// has to be one of those keys, because setting it runs the lookup.
        /// </summary>
        public EC_StalZbroj()
        {
            _listaDoComboBox = new ObservableCollection<string>();
            foreach (var wartosc in ParametryMaterialowe.EC_StalZbroj)
            {
                listaDoComboBox.Add(wartosc.Key);
            }
            gatunekStali = "(A) RB500";
        }

        #endregion

        #region -- METODY --

        /// <summary>
        /// Base values must be assigned before the derived ones, which read the backing fields.
        /// Example: fyk 500, gammaS_sytTrwPrzej 1.15, Es 200000 and eps_uk 0.05 give
        /// fyd_sytTrwPrzej ≈ 434.78, eps_yd_sytTrwPrzej ≈ 0.00217 and eps_ud 0.045. A zero gamma or
        /// Es yields infinity or NaN rather than an exception, since all values are double.
        /// </summary>
        private void PobierzWartosciZeSlownikaIPrzelicz()
        {
            var stalZbroj = ParametryMaterialowe.EC_StalZbroj[_gatunekStali];

            fyk = stalZbroj.fyk;
            ft = stalZbroj.ft;
            eps_uk = stalZbroj.eps_uk;
            Es = stalZbroj.Es;
            alphaT = stalZbroj.alphaT;
            cw = stalZbroj.cw;
            gammaS_sytTrwPrzej = stalZbroj.gammaS_sytTrwPrzej;
            gammaS_sytWyj = stalZbroj.gammaS_sytWyj;
            v = stalZbroj.v;

            fyd_sytTrwPrzej = _fyk / _gammaS_sytTrwPrzej;
            fyd_sytWyj = _fyk / _gammaS_sytWyj;
            eps_yd_sytTrwPrzej = _fyd_sytTrwPrzej / _Es;
            eps_yd_sytWyj = _fyd_sytWyj / _Es;
            eps_ud = _eps_uk * 0.9;

            // Computed last, so it uses the Es and v values just loaded.
            G = FO.DajModulKirchoffa(Es, v);
        }

        #endregion
    }
}
