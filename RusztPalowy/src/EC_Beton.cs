
/*
 * Holds the material parameters of one concrete strength class. Assigning klasaBetonu copies that
 * class's row from ParametryMaterialowe.EC_Beton into param and the properties. It then sets Ecm
 * and G for the current aggregate, computes design strengths from gammaC and alpha_cc or alpha_ct,
 * and refreshes s and alpha_c from the cement class. Changing the aggregate, the cement class or
 * an alpha factor reruns only its own part. PrzeliczParametryZUwagiNaCzas rescales values for a
 * given concrete age. Most setters raise PropertyChanged, so bound views follow each step, and the
 * table must be loaded before construction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Speech.Synthesis;
using System.Windows;
using System.Windows.Controls;

namespace RusztPalowy
{
    [Serializable]
    public class EC_Beton : INotifyPropertyChanged
    {
        /// <summary>
        /// Table row for the current klasaBetonu, kept as the unscaled base. The aggregate and age
        /// recalculations always start from it rather than from the properties, so repeated calls
        /// do not compound. It is all zeros until klasaBetonu is first assigned.
        /// </summary>
        private ParametryMaterialowe.Param_EC_Beton param;

        /// <summary>
        /// Handlers are not serialized. After binary deserialization neither the constructor nor
        /// the field initializers run, so this field is null, which is why NotifyChange checks it.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged = (sender, e) => { };

        [field: NonSerialized]
        public event Action<bool, bool> InformMWDataChanged = delegate { };

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so setters call this without
        /// arguments; aggregateIndex passes its name explicitly.
        /// </summary>
        private void NotifyChange([CallerMemberName] String propertyChange = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyChange));
            }
        }
        public EC_Beton()
        {
            // These setters already recompute the design strengths, but fck and gammaC are still
            // zero here, so the results are provisional (0/0 gives NaN) until klasaBetonu is
            // assigned below.
            alpha_cc = 0.85;
            alpha_ct = 1;
            RH = 80;
            _listaDoComboBox = new ObservableCollection<string>();
            // Reads the shared table, so ParametryMaterialowe.PobierzDaneZewnetrzne must already
            // have run. With an empty table the list stays empty and the klasaBetonu assignment
            // below throws KeyNotFoundException.
            foreach (KeyValuePair<string, ParametryMaterialowe.Param_EC_Beton> keyValuePair in ParametryMaterialowe.EC_Beton)
            {
                // These five keys are left out of the ComboBox list only; they stay in the
                // dictionary, so klasaBetonu still accepts them when set in code.
                if (keyValuePair.Key != "C55/67" && keyValuePair.Key != "C60/75" && keyValuePair.Key != "C70/85" && keyValuePair.Key != "C80/95" && keyValuePair.Key != "C90/105")
                    listaDoComboBox.Add(keyValuePair.Key);
            }

            // aggregateIndexBeforeLangChange is still 0 here, so the first selection is index 0,
            // and Ecm is computed from the all-zero param.
            FillAggregateList();//ustawia tez pole aggregateIndex

            // Index 3 replaces that selection and also becomes the remembered index; Ecm gets real
            // values only once klasaBetonu loads the table row.
            aggregateIndex = 3;//ustawiony bazalt jako domyślny   
            aktualnaKlasaCementu = "N";
            // The table row is loaded last, so Ecm, G and the design strengths use the aggregate,
            // cement class and alpha factors already set.
            klasaBetonu = "C40/50";
            firstStart = false;
        }

        private List<string> _listaKlasCementu = new List<string> { "S", "N", "R" };

        private bool firstStart = true;
        private string _klasaBetonu;
        /// <summary>
        /// Reloads every table-based value and recomputes the derived ones before notifying. The
        /// name must be a key of ParametryMaterialowe.EC_Beton; otherwise the lookup throws
        /// KeyNotFoundException, or ArgumentNullException for null. wiekBetonu and fctd_naciag are
        /// not reset.
        /// </summary>
        public string klasaBetonu
        {
            get
            {
                return _klasaBetonu;
            }
            set
            {
                _klasaBetonu = value;
                PobierzWartosciZeSlownikaIPrzelicz();
                NotifyChange();
            }
        }

        private RodzajMaterialu _rodzajMaterialu;
        public RodzajMaterialu rodzajMaterialu
        {
            get
            {
                return _rodzajMaterialu;
            }
            set
            {
                _rodzajMaterialu = value;
                NotifyChange();
            }
        }

        private double _fck;//char. wytr. na ściskanie
        /// <summary>
        /// Derived, not read from the table: fck divided by the matching gammaC, times alpha_cc.
        /// </summary>
        private double _fcd_sytTrwPrzej;
        private double _fcd_sytWyj;
        private double _fck_cube;//fck, cube
        //właściwości ściskania i rozciągania  EC2:3.1.2 
        private double _fcm;
        private double _fctm;

        /// <summary>
        /// Charakterystyczna, pr0 to 5%
        /// </summary>
        private double _fctk0_05;
        private double _fctd_sytTrwPrzej;
        private double _fctd_sytWyj;
        /// <summary>
        /// Written only by PrzeliczParametryZUwagiNaCzas; the class load and the alpha
        /// recalculation leave it unchanged.
        /// </summary>
        private double _fctd_naciag;

        private double _fctk0_95;
        //sprężystość
        private double _Ecm;
        //ścianka wykresu do określania stanu granicznego przy ściskaniu EC2 fig 3.2 i 3.5
        private double _eps_c1;
        private double _eps_cu1;
        private double _eps_c2;
        private double _eps_cu2;
        private double _n;
        private double _eps_c3;
        private double _eps_cu3;
        private double _cw;
        private double _gammaC_sytTrwPrzej;
        private double _gammaC_sytWyj;
        private double _alphaT;
        //inne parametry materiałowe
        private double _v;
        private double _G;
        private double _alpha_cc;
        private double _alpha_ct;
        //wilgotność względna
        private int _RH;
        private double _alpha_c;
        private double _s;

        private string _aktualnaKlasaCementu;
        private Kruszywo _aktualneKruszywo;

        /// <summary>
        /// Last aggregate index other than -1. FillAggregateList restores it after clearing the
        /// list, so a temporary -1 written through aggregateIndex does not lose the selection.
        /// </summary>
        private int aggregateIndexBeforeLangChange { get; set; } = 0;

        private int _aggregateIndex;
        /// <summary>
        /// Notifies first, remembers the index unless it is -1, then casts it to Kruszywo, whose
        /// setter recomputes Ecm and G; the cast runs for -1 as well.
        /// </summary>
        public int aggregateIndex
        {
            get { return _aggregateIndex; }
            set
            {
                _aggregateIndex = value;
                NotifyChange("aggregateIndex");
                if (_aggregateIndex != -1)
                    aggregateIndexBeforeLangChange = _aggregateIndex;
                aktualneKruszywo = (Kruszywo)_aggregateIndex;
            }
        }

        private ObservableCollection<string> _listaDoComboBox;
        public ObservableCollection<string> listaDoComboBox
        {
            get
            {
                return _listaDoComboBox;
            }
            set
            {
                _listaDoComboBox = value;
            }
        }

        /// <summary>
        /// Refreshes s and alpha_c before notifying; a value other than "S", "N" or "R" leaves both
        /// as they were.
        /// </summary>
        public string aktualnaKlasaCementu
        {
            get
            {
                return _aktualnaKlasaCementu;
            }
            set
            {
                _aktualnaKlasaCementu = value;
                WyznaczWspolczynnikiZUwagiNaKlaseCementu();
                NotifyChange();
            }
        }
        public List<string> listaKlasCementu
        {
            get
            {
                return _listaKlasCementu;
            }
            set
            {
                _listaKlasCementu = value;
                NotifyChange();
            }
        }
        private ObservableCollection<string> _listaKruszyw;
        public ObservableCollection<string> listaKruszyw
        {
            get
            {
                return _listaKruszyw;
            }
            set
            {
                _listaKruszyw = value;
                NotifyChange();
            }
        }
        public double fck
        {
            get
            {
                return _fck;
            }
            set
            {
                _fck = value;
                NotifyChange();
                NotifyChange();
            }
        }
        public double fcd_sytTrwPrzej
        {
            get
            {
                return _fcd_sytTrwPrzej;
            }
            set
            {
                _fcd_sytTrwPrzej = value;
                NotifyChange();
            }
        }
        public double fcd_sytWyj
        {
            get
            {
                return _fcd_sytWyj;
            }
            set
            {
                _fcd_sytWyj = value;
                NotifyChange();
            }
        }
        public double fck_cube
        {
            get
            {
                return _fck_cube;
            }
            set
            {
                _fck_cube = value;
                NotifyChange();
            }
        }
        public double fcm
        {
            get
            {
                return _fcm;
            }
            set
            {
                _fcm = value;
                NotifyChange();
                NotifyChange();
            }
        }
        public double fctm
        {
            get
            {
                return _fctm;
            }
            set
            {
                _fctm = value;
                NotifyChange();
                NotifyChange();
            }
        }
        public double fctk0_05
        {
            get
            {
                return _fctk0_05;
            }
            set
            {
                _fctk0_05 = value;
                NotifyChange();
            }
        }
        public double fctk0_95
        {
            get
            {
                return _fctk0_95;
            }
            set
            {
                _fctk0_95 = value;
                NotifyChange();
            }
        }
        public double fctd_sytTrwPrzej
        {
            get
            {
                return _fctd_sytTrwPrzej;
            }
            set
            {
                _fctd_sytTrwPrzej = value;
                NotifyChange();
            }
        }
        public double fctd_sytWyj
        {
            get
            {
                return _fctd_sytWyj;
            }
            set
            {
                _fctd_sytWyj = value;
                NotifyChange();
            }
        }
        public double fctd_naciag
        {
            get
            {
                return _fctd_naciag;
            }
            set
            {
                _fctd_naciag = value;
                NotifyChange();
            }
        }
        public double Ecm
        {
            get
            {
                return _Ecm;
            }
            set
            {
                _Ecm = value;
                NotifyChange();
            }
        }
        public double eps_c1
        {
            get
            {
                return _eps_c1;
            }
            set
            {
                _eps_c1 = value;
                NotifyChange();
            }
        }
        public double eps_cu1
        {
            get
            {
                return _eps_cu1;
            }
            set
            {
                _eps_cu1 = value;
                NotifyChange();
            }
        }
        public double eps_c2
        {
            get
            {
                return _eps_c2;
            }
            set
            {
                _eps_c2 = value;
                NotifyChange();
            }
        }
        public double eps_cu2
        {
            get
            {
                return _eps_cu2;
            }
            set
            {
                _eps_cu2 = value;
                NotifyChange();
            }
        }
        public double n
        {
            get
            {
                return _n;
            }
            set
            {
                _n = value;
                NotifyChange();
            }
        }
        public double eps_c3
        {
            get
            {
                return _eps_c3;
            }
            set
            {
                _eps_c3 = value;
                NotifyChange();
            }
        }
        public double eps_cu3
        {
            get
            {
                return _eps_cu3;
            }
            set
            {
                _eps_cu3 = value;
                NotifyChange();
            }
        }
        public double cw
        {
            get
            {
                return _cw;
            }
            set
            {
                _cw = value;
                NotifyChange();
            }
        }
        public double gammaC_sytTrwPrzej
        {
            get
            {
                return _gammaC_sytTrwPrzej;
            }
            set
            {
                _gammaC_sytTrwPrzej = value;
                NotifyChange();
            }
        }
        public double gammaC_sytWyj
        {
            get
            {
                return _gammaC_sytWyj;
            }
            set
            {
                _gammaC_sytWyj = value;
                NotifyChange();
            }
        }
        public double alphaT
        {
            get
            {
                return _alphaT;
            }
            set
            {
                _alphaT = value;
                NotifyChange();
            }
        }
        public double v
        {
            get
            {
                return _v;
            }
            set
            {
                _v = value;
                NotifyChange();
            }
        }
        public double G
        {
            get
            {
                return _G;
            }
            set
            {
                _G = value;
                NotifyChange();
            }
        }
        public int RH
        {
            get
            {
                return _RH;
            }
            set
            {
                _RH = value;
                NotifyChange();
            }
        }
        /// <summary>
        /// Reruns PrzeliczParametryPoZmianieAlpha, so both compressive and both tensile design
        /// strengths are current before the notification.
        /// </summary>
        public double alpha_cc
        {
            get
            {
                return _alpha_cc;
            }
            set
            {
                _alpha_cc = value;
                PrzeliczParametryPoZmianieAlpha();
                NotifyChange(); ;
            }
        }
        public double alpha_ct
        {
            get
            {
                return _alpha_ct;
            }
            set
            {
                _alpha_ct = value;
                PrzeliczParametryPoZmianieAlpha();
                NotifyChange();
            }
        }

        /// <summary>
        /// Works from the current property values, not from param, so after an age recalculation it
        /// uses the age-adjusted fck and the zeroed fctk0_05. Example: fck 40, gammaC_sytTrwPrzej
        /// 1.4 and alpha_cc 0.85 give 40 / 1.4 × 0.85 ≈ 24.29. A zero gammaC yields infinity or
        /// NaN, not an exception.
        /// </summary>
        private void PrzeliczParametryPoZmianieAlpha() 
        {
            fcd_sytTrwPrzej = fck / gammaC_sytTrwPrzej * alpha_cc;
            fcd_sytWyj = fck / gammaC_sytWyj * alpha_cc;
            fctd_sytTrwPrzej = fctk0_05 / gammaC_sytTrwPrzej * alpha_ct;
            fctd_sytWyj = fctk0_05 / gammaC_sytWyj * alpha_ct;
        }

        public Kruszywo aktualneKruszywo
        {
            get
            {
                return _aktualneKruszywo;
            }
            set
            {
                _aktualneKruszywo = value;
                WyznaczEcmOrazGWZaleznosciOdKruszywa();
                NotifyChange();
            }
        }
        public double alpha_c
        {
            get
            {
                return _alpha_c;
            }
            set
            {
                _alpha_c = value;
                NotifyChange();
            }
        }
        public double s
        {
            get
            {
                return _s;
            }
            set
            {
                _s = value;
                NotifyChange();
            }
        }
        private int _wiekBetonu;
        public int wiekBetonu
        {
            get
            {
                return _wiekBetonu;
            }
            set
            {
                _wiekBetonu = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// Clears and refills the existing collection rather than replacing it, so views bound to
        /// it keep the same instance. aggregateIndex casts a list position to Kruszywo, so the
        /// order of the four names must match those enum values.
        /// </summary>
        public void FillAggregateList()
        {
            if (listaKruszyw == null)
                listaKruszyw = new ObservableCollection<string>();
            else listaKruszyw.Clear();
            listaKruszyw.Add(TranslationSource.DDD("quartzite"));
            listaKruszyw.Add(TranslationSource.DDD("limestone"));
            listaKruszyw.Add(TranslationSource.DDD("sandstone"));
            listaKruszyw.Add(TranslationSource.DDD("basalt"));
            // Restoring the remembered index also reruns the Ecm and G calculation for that
            // aggregate.
            aggregateIndex = aggregateIndexBeforeLangChange;
        }

        /// <summary>
        /// Copying the table row here undoes any earlier age adjustment. v is set before the
        /// aggregate step so G uses the new v, and the gammas are set before the design strengths,
        /// which read the backing fields just written.
        /// </summary>
        private void PobierzWartosciZeSlownikaIPrzelicz()
        {
            param = ParametryMaterialowe.EC_Beton[_klasaBetonu];
            fck = param.fck;
            fck_cube = param.fck_cube;
            fcm = param.fcm;
            fctm = param.fctm;
            fctk0_05 = param.fctk0_05;
            fctk0_95 = param.fctk0_95;
            v = param.v;
            WyznaczEcmOrazGWZaleznosciOdKruszywa();
            eps_c1 = param.eps_c1;
            eps_cu1 = param.eps_cu1;
            eps_c2 = param.eps_c2;
            eps_cu2 = param.eps_cu2;
            n = param.n;
            eps_c3 = param.eps_c3;
            eps_cu3 = param.eps_cu3;
            cw = param.cw;
            gammaC_sytTrwPrzej = param.gammaC_sytTrwPrzej;
            gammaC_sytWyj = param.gammaC_sytWyj;
            fcd_sytTrwPrzej = _fck / _gammaC_sytTrwPrzej * _alpha_cc;
            fcd_sytWyj = _fck / _gammaC_sytWyj * _alpha_cc;
            fctd_sytTrwPrzej = _fctk0_05 / _gammaC_sytTrwPrzej * alpha_ct;
            fctd_sytWyj = _fctk0_05 / _gammaC_sytWyj * alpha_ct;
            alphaT = param.alphaT;
            // s must stay current here, because a later age recalculation depends on it.
            WyznaczWspolczynnikiZUwagiNaKlaseCementu();
        }

        /// <summary>
        /// Takes Ecm from param and adjusts it by aggregate. With param.Ecm = 35000, kwarcyt keeps
        /// 35000, wapien gives 31500 (−10%), piaskowiec 24500 (−30%) and bazalt 42000 (+20%). A
        /// Kruszywo value matching no case leaves Ecm as it was.
        /// </summary>
        private void WyznaczEcmOrazGWZaleznosciOdKruszywa()
        {
            switch (aktualneKruszywo)
            {
                case Kruszywo.kwarcyt:
                    Ecm = param.Ecm;
                    break;
                case Kruszywo.wapien:
                    Ecm = param.Ecm - 0.1 * param.Ecm;
                    break;
                case Kruszywo.piaskowiec:
                    Ecm = param.Ecm - 0.3 * param.Ecm;
                    break;
                case Kruszywo.bazalt:
                    Ecm = param.Ecm + 0.2 * param.Ecm;
                    break;
            }
            // G is recomputed in every case, even when no aggregate case matched.
            G = FO.DajModulKirchoffa(Ecm, v);
        }

        /// <summary>
        /// A class matching no case, including null, leaves s and alpha_c unchanged.
        /// </summary>
        private void WyznaczWspolczynnikiZUwagiNaKlaseCementu()
        {
            switch (_aktualnaKlasaCementu)
            {
                case "S":
                    s = 0.38;
                    alpha_c = -1; //EC2: 3.1.2.9(1) Table 3.2
                    break;
                case "N":
                    s = 0.25;
                    alpha_c = 0; //EC2: 3.1.2.9(2) Table 3.2
                    break;
                case "R":
                    s = 0.2;
                    alpha_c = 1; //EC2: 3.1.2.9(3) Table 3.2
                    break;
            }

        }

        /// <summary>
        /// Rescales strength and stiffness to the given age in days, always starting from param.
        /// Example with class N (s = 0.25) at 7 days: betaCc = exp(0.25 × (1 − √4)) ≈ 0.779. So fcm
        /// = 0.779 × param.fcm, fck = fcm − 8, fctm = 0.779 × param.fctm, and Ecm is scaled by
        /// 0.779^0.3 ≈ 0.928. From 28 days on, betaCc is 1 and the table values return.
        /// </summary>
        public void PrzeliczParametryZUwagiNaCzas(int wiekBetonu)
        {
            this.wiekBetonu = wiekBetonu;
            double betaCc;
            betaCc = OkreslWspolczynnikZaleznyOdWiekuBetonu(this.wiekBetonu);
            fcm = param.fcm * betaCc;
            // Below 28 days fck follows fcm. From 28 days on, fck is the table value.
            if (this.wiekBetonu < 28)  //EC2: 3.1.2.8(3): fck = fcm - 8MPa
                fck = fcm - 8;
            else
                fck = param.fck;

            // Exponent 1 below 28 days and 0 from then on, so the later fctm is exactly the table
            // value (betaCc^0 = 1).
            double fctm_exponent;
            fctm_exponent = this.wiekBetonu < 28 ? 1 : 0;
            v = param.v; //bez zmian
            fctm = Math.Pow(betaCc, fctm_exponent) * param.fctm;
            // fctd_naciag = 0.7 × alpha_ct × fctm / gammaC_sytTrwPrzej; with alpha_ct 1, fctm 3.0
            // and gamma 1.4 it is 1.5. It reads the gamma already held, before that property is
            // reset from param below.
            fctd_naciag = 0.7 * alpha_ct * fctm / gammaC_sytTrwPrzej;
            // Recomputes the aggregate-adjusted Ecm from param first, so the age factor applies to
            // the base value, not to an already scaled one.
            WyznaczEcmOrazGWZaleznosciOdKruszywa();
            // fcm / param.fcm equals betaCc, so this factor is betaCc^0.3.
            Ecm = Math.Pow(fcm / param.fcm, 0.3) * Ecm; //EC2: 5.1.1 (4) fcm <52MPa

            // Needed again because the call above computed G from the unscaled Ecm.
            G = FO.DajModulKirchoffa(Ecm, v);

            // Values with no age rule stay 0 until klasaBetonu is assigned again; fctk0_05 = 0
            // makes both tensile design strengths below 0.
            fck_cube = 0;
            fctk0_05 = 0;
            fctk0_95 = 0;
            eps_c1 = 0;
            eps_cu1 = 0;
            eps_c2 = 0;
            eps_cu2 = 0;
            n = 0;
            eps_c3 = 0;
            eps_cu3 = 0;
            cw = param.cw;
            gammaC_sytTrwPrzej = param.gammaC_sytTrwPrzej;
            gammaC_sytWyj = param.gammaC_sytWyj;
            fcd_sytTrwPrzej = _fck / _gammaC_sytTrwPrzej * alpha_cc;
            fcd_sytWyj = _fck / _gammaC_sytWyj * alpha_cc;
            fctd_sytTrwPrzej = _fctk0_05 / _gammaC_sytTrwPrzej * alpha_ct;
            fctd_sytWyj = _fctk0_05 / _gammaC_sytWyj * alpha_ct;
            alphaT = param.alphaT;
        }
        /// <summary>
        /// exp(s × (1 − √(28 / t))) capped at 1, which every age of 28 days or more reaches. At t =
        /// 0 the division gives infinity, so for s &gt; 0 betaCc is 0, fcm becomes 0 and fck −8.
        /// </summary>
        private double OkreslWspolczynnikZaleznyOdWiekuBetonu(double zmodyfikowanyWiekBetonu)
        {
            double betaCc;
            betaCc = Math.Exp(s * (1 - Math.Pow(28.0 / (double)zmodyfikowanyWiekBetonu, 0.5)));
            betaCc = betaCc > 1 ? 1 : betaCc; //EC2: 3.1.2.8(1): (betaCc(28) = 1.0)
            return betaCc;
        }
    }
}
