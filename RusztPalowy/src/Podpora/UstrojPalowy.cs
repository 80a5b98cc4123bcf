/*
 * Holds the whole pile-foundation model behind the editing window: the footing plate, one or more
 * pile sets made of rows in the main part and, for a C-shaped plate, in its left and right arms,
 * plus section data, materials, load cases and per-set FEM results. Property setters keep a chain
 * of selections (set, row, pile) consistent and raise change and redraw notifications, which are
 * muted while firstStart is true during construction or import. Layout methods rebuild rows and
 * piles from spacing or from pile counts. CreateModelFEM then builds one model per set and
 * computes soil springs and resistances at pile knots. ObliczRusztPalowy, run on a
 * BackgroundWorker, adds loads, solves each active set and combines the results; a second
 * construction path fills the model from a BCdata object and uses its own spring and load
 * routines.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using LC_CDM;
using LC_Matrix;
using LC_Szkicowniki;
using RusztPalowy.BAkonektor;
using RusztPalowy.Grunt;
using RusztPalowy.ModelMES;
using RusztPalowy.RaportWord;
using RusztPalowy.Zbrojenie;

namespace RusztPalowy.Podpora
{
    /// <summary>
    /// Marked for binary serialization. Events, the worker and the calculation window are excluded,
    /// and OnDeserialized restores the links that are not stored.
    /// </summary>
    [Serializable]
    public class UstrojPalowy : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Soil profile, set only by a constructor. Its soilLayers feed the spring calculation and
        /// the tip-depth check, and its analysisType goes to the solver.
        /// </summary>
        public readonly PodlozeGruntowe PG;
        /// <summary>
        /// Non-null only after the BCdata constructor. ObliczRusztPalowy uses it to choose between
        /// the ordinary load assembly and AddAllLoads_BC.
        /// </summary>
        readonly BestCADdata BCdata;

        PlytaFund _fundPlate;
        ObservableCollection<UkladPali> _pilesSets;
        MaterialyNormowe _materials;
        ManagerPrzypObc _ManPO;
        ZbrojeniePali _Zbroj;
        CombRes _combRes;

        TypPrzekrPopPala _crossSectionType;
        RodzajPala _pileType;
        int _pileTypeIndex;
        ObservableCollection<string> _pileTypeList;
        double _Sn_IL, _Sn_ID;
        bool _isRound;
        double _fi, _B, _H, _depthWithoutSup, _barLength;
        PolaczeniePala _pileConnection;
        int _indexCurrentSet;
        UkladPali _currentSet;
        /// <summary>
        /// At most one of these three indices is other than -1 at a time. Each setter clears the
        /// other two, so currentRow always comes from a single part of the plate.
        /// </summary>
        int _indexCurrentRow_mF, _indexCurrentRow_cL, _indexCurrentRow_cP;
        RzadPali _currentRow;
        int _indexCurrentPile;
        Pal _currentPile;

        double _newSpacing, _newX0, _newdY, _newdX;
        int _c_reinf;
        int _fi_reinf;

        Dictionary<int, bool> UpToDateResults;
        int lastSetNr;

        /// <summary>
        /// Raises PropertyChanged with the calling member's name when no name is passed explicitly.
        /// </summary>
        void NotifyChange([CallerMemberName] string propertyChange = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyChange));
        }

        [field: NonSerialized]
        public event EventHandler<KreslarzEventArgs> ElemDoRysPropertyChanged;
        /// <summary>
        /// Asks listeners to redraw. It is suppressed while firstStart is true, so the many setter
        /// calls during construction or import don't each trigger a drawing.
        /// </summary>
        public virtual void OnElemDoRysPropertyChanged()
        {
            if (ElemDoRysPropertyChanged != null && !firstStart)
                ElemDoRysPropertyChanged(this, new KreslarzEventArgs());
        }
        /// <summary>
        /// Handler hooked onto every row's RowDataToDrawChanged by applyDrawingActionsToRows. It
        /// forwards row edits as a redraw request.
        /// </summary>
        void RowsDataToDrawChanged()
        {
            OnElemDoRysPropertyChanged();
        }

        /// <summary>
        /// Subscribed to the plate's FundTypeOrAngleChanged. A type change resets each set's type
        /// and its arm starting rows for the current angle, then rebuilds its pile list. An
        /// angle-only change just pushes the new angle to all rows and leaves the row layout
        /// intact.
        /// </summary>
        void InformPileSetsThatFundTypeOrAngleChanged(TypFund fundType, bool angleChanged)
        {
            if (!angleChanged)
            {
                foreach (UkladPali set in pilesSets)
                {
                    set.fundType = fundType;
                    set.InitializeStartRowsInCfundParts(fundPlate.fundAngle);
                    set.populateListOfPiles();
                }
            }
            else
            {
                foreach (UkladPali set in pilesSets)
                    set.passFundAngleToAllRows(fundPlate.fundAngle);
            }
        }

        /// <summary>
        /// No object-level error is reported; validation is done per property through the indexer.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        /// <summary>
        /// IDataErrorInfo check for the editable dimensions. Each case always fills max, but fills
        /// min only when the value is outside the range, and a message is built only when min is
        /// set. Example: fi = 2.5 gives the translated prefix followed by "0.2 ÷ 2.0", while fi =
        /// 0.6 gives an empty string. Unlisted columns also return empty.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = string.Empty;
                string min = string.Empty;
                string max = string.Empty;
                switch (columnName)
                {
                    case "fi":
                        if (fi > 2 || fi < 0.2) min = "0.2";
                        max = "2.0";
                        break;
                    case "B":
                        if (B > 2 || B < 0.2) min = "0.2";
                        max = "2.0";
                        break;
                    case "H":
                        if (H > 2 || H < 0.2) min = "0.2";
                        max = "2.0";
                        break;
                    case "depthWithoutSup":
                        if (depthWithoutSup > 10 || depthWithoutSup < 0) min = "0.0";
                        max = "10.0";
                        break;
                    case "barLength":
                        if (barLength > 5 || barLength < 0.25) min = "0.25";
                        max = "5.0";
                        break;
                    case "c_reinf":
                        if (c_reinf > 150 || c_reinf < 20) min = "20";
                        max = "150";
                        break;
                    default:
                        return result;
                }
                if (min != string.Empty)
                    result = string.Format(TranslationSource.DDD("c_Tberror") + "{0} ÷ {1}", min, max);
                return result;
            }
        }

        public PlytaFund fundPlate
        {
            get { return _fundPlate; }
            set { _fundPlate = value; }
        }
        public ObservableCollection<UkladPali> pilesSets
        {
            get { return _pilesSets; }
            set { _pilesSets = value; }
        }
        public MaterialyNormowe materials
        {
            get { return _materials; }
            set { _materials = value; }
        }
        public ManagerPrzypObc ManPO
        {
            get
            {
                return _ManPO;
            }

            set
            {
                _ManPO = value;
            }
        }
        public ZbrojeniePali Zbroj
        {
            get { return _Zbroj; }
            set { _Zbroj = value; }
        }
        public CombRes combRes
        {
            get { return _combRes; }
            set { _combRes = value; }
        }


        /// <summary>
        /// The model-data setters share one pattern. Unless firstStart is true,
        /// InformMWDataChanged(false, false) is raised first. If FO.allowToChangeProperty then
        /// reads false, the new value is dropped and the flag is set back to true for the next
        /// edit. Otherwise the value is stored and InformMWDataChanged(true, true) follows. In this
        /// setter isRound is also kept in step with the section type.
        /// </summary>
        public TypPrzekrPopPala crossSectionType
        {
            get { return _crossSectionType; }
            set
            {
                if (!firstStart)
                    InformMWDataChanged(false, false);
                if (FO.allowToChangeProperty)
                {
                    _crossSectionType = value;
                    isRound = (crossSectionType == TypPrzekrPopPala.okragly) ? true : false;
                    NotifyChange("crossSectionType");
                    OnElemDoRysPropertyChanged();
                    if (!firstStart)
                        InformMWDataChanged(true, true);
                }
                else FO.allowToChangeProperty = true;
            }
        }
        /// <summary>
        /// Every assignment also refreshes Sn_ID and Sn_IL through Set_Sn_coefficients.
        /// </summary>
        public RodzajPala pileType
        {
            get { return _pileType; }
            set
            {
                _pileType = value; NotifyChange("pileType");
                Set_Sn_coefficients();
            }
        }
        /// <summary>
        /// Last index other than -1. FillPileTypeList uses it to restore the choice after
        /// rebuilding the list.
        /// </summary>
        int pileTypeIndexBeforeLangChange { get; set; }
        /// <summary>
        /// The index is cast straight to RodzajPala, so the order of pileTypeList must match the
        /// enum's order. An index of -1 is stored but not remembered; its cast matches no case in
        /// Set_Sn_coefficients, so the Sn values stay as they were.
        /// </summary>
        public int pileTypeIndex
        {
            get { return _pileTypeIndex; }
            set
            {
                if (!firstStart)
                    InformMWDataChanged(false, false);
                if (FO.allowToChangeProperty)
                {
                    _pileTypeIndex = value;
                    NotifyChange("pileTypeIndex");
                    if (_pileTypeIndex != -1)
                        pileTypeIndexBeforeLangChange = _pileTypeIndex;
                    pileType = (RodzajPala)_pileTypeIndex;
                    if (!firstStart)
                        InformMWDataChanged(true, true);
                }
                else FO.allowToChangeProperty = true;
            }
        }
        public ObservableCollection<string> pileTypeList
        {
            get { return _pileTypeList; }
            set { _pileTypeList = value; }
        }
        public double Sn_IL
        {
            get { return _Sn_IL; }
            set { _Sn_IL = value; NotifyChange("Sn_IL"); }
        }
        public double Sn_ID
        {
            get { return _Sn_ID; }
            set { _Sn_ID = value; NotifyChange("Sn_ID"); }
        }
        public bool isRound
        {
            get { return _isRound; }
            set { _isRound = value; NotifyChange("isRound"); }
        }
        /// <summary>
        /// Diameter of a round section. Round piles also use it as both plan dimensions in spacing,
        /// drawing and spring code.
        /// </summary>
        public double fi
        {
            get { return _fi; }
            set
            {
                if (!firstStart)
                    InformMWDataChanged(false, false);
                if (FO.allowToChangeProperty)
                {
                    _fi = value;
                    NotifyChange("fi");
                    OnElemDoRysPropertyChanged();
                    if (!firstStart)
                        InformMWDataChanged(true, true);
                }
                else FO.allowToChangeProperty = true;
            }
        }
        /// <summary>
        /// Rectangular side drawn along Y. allocatePilesInNewOrder uses it as the minimum row
        /// spacing.
        /// </summary>
        public double B
        {
            get { return _B; }
            set
            {
                if (!firstStart)
                    InformMWDataChanged(false, false);
                if (FO.allowToChangeProperty)
                {
                    _B = value;
                    NotifyChange("B");
                    OnElemDoRysPropertyChanged();
                    if (!firstStart)
                        InformMWDataChanged(true, true);
                }
                else FO.allowToChangeProperty = true;
            }
        }
        /// <summary>
        /// Rectangular side along X. Together with fi it sets the half-width cleared at the row
        /// ends and the minimum spacing along a row.
        /// </summary>
        public double H
        {
            get { return _H; }
            set
            {
                if (!firstStart)
                    InformMWDataChanged(false, false);
                if (FO.allowToChangeProperty)
                {
                    _H = value;
                    NotifyChange("H");
                    OnElemDoRysPropertyChanged();
                    if (!firstStart)
                        InformMWDataChanged(true, true);
                }
                else FO.allowToChangeProperty = true;
            }
        }
        /// <summary>
        /// Depth below the pile head with no lateral soil support. Knots whose rounded Z is at or
        /// above -depthWithoutSup get no spring data.
        /// </summary>
        public double depthWithoutSup
        {
            get { return _depthWithoutSup; }
            set
            {
                if (!firstStart)
                    InformMWDataChanged(false, false);
                if (FO.allowToChangeProperty)
                {
                    _depthWithoutSup = value;
                    NotifyChange("depthWithoutSup");
                    if (!firstStart)
                        InformMWDataChanged(true, true);
                }
                else FO.allowToChangeProperty = true;
            }
        }
        public double barLength
        {
            get { return _barLength; }
            set
            {
                if (!firstStart)
                    InformMWDataChanged(false, false);
                if (FO.allowToChangeProperty)
                {
                    _barLength = value;
                    NotifyChange("barLength");
                    if (!firstStart)
                        InformMWDataChanged(true, true);
                }
                else FO.allowToChangeProperty = true;
            }
        }
        public PolaczeniePala pileConnection
        {
            get { return _pileConnection; }
            set
            {
                if (!firstStart)
                    InformMWDataChanged(false, false);
                if (FO.allowToChangeProperty)
                {
                    _pileConnection = value;
                    NotifyChange("pileConnection");
                    if (!firstStart)
                        InformMWDataChanged(true, true);
                }
                else FO.allowToChangeProperty = true;
            }
        }
        /// <summary>
        /// An index of -1 or past the end clears currentSet. Otherwise that set is selected and its
        /// first main-part row becomes current, and the selection then cascades down to that row's
        /// first pile.
        /// </summary>
        public int indexCurrentSet
        {
            get { return _indexCurrentSet; }
            set
            {
                _indexCurrentSet = value;
                if (_indexCurrentSet != -1 && pilesSets.Count > _indexCurrentSet)
                {
                    currentSet = pilesSets[_indexCurrentSet];
                    indexCurrentRow_mF = 0;
                }
                else currentSet = null;
                NotifyChange("indexCurrentSet");
            }
        }
        [field: NonSerialized]
        public event EventHandler CurrentSetOfPilesChanged;
        protected virtual void OnCurrentSetOfPilesChanged()
        {
            if (CurrentSetOfPilesChanged != null) CurrentSetOfPilesChanged(this, EventArgs.Empty);
        }
        /// <summary>
        /// Selecting a set always moves the row selection to main-part row 0. With a null set, that
        /// step ends with currentRow null.
        /// </summary>
        public UkladPali currentSet
        {
            get { return _currentSet; }
            set
            {
                _currentSet = value;
                NotifyChange("currentSet");
                OnCurrentSetOfPilesChanged();
                indexCurrentRow_mF = 0;
            }
        }
		/// <summary>
		/// Order matters here. The other two indices are set to -1 first, which makes their setters
		/// clear currentRow; only then is currentRow taken from rowsOfPiles_mF, so the final
		/// selection is the main-part row. An index of -1 or out of range leaves currentRow null.
		/// </summary>
		public int indexCurrentRow_mF
        {
            get { return _indexCurrentRow_mF; }
            set
            {
                _indexCurrentRow_mF = value;
                NotifyChange("indexCurrentRow_mF");
                if (_indexCurrentRow_mF != -1) { indexCurrentRow_cL = -1; indexCurrentRow_cP = -1; }
                if (currentSet != null && _indexCurrentRow_mF != -1 && currentSet.rowsOfPiles_mF != null && currentSet.rowsOfPiles_mF.Count > _indexCurrentRow_mF)
                    currentRow = currentSet.rowsOfPiles_mF[_indexCurrentRow_mF];
                else currentRow = null;
            }
        }
        /// <summary>
        /// Same scheme as indexCurrentRow_mF, for the left-arm rows.
        /// </summary>
        public int indexCurrentRow_cL
        {
            get { return _indexCurrentRow_cL; }
            set
            {
                _indexCurrentRow_cL = value;
                NotifyChange("indexCurrentRow_cL");
                if (_indexCurrentRow_cL != -1) { indexCurrentRow_mF = -1; indexCurrentRow_cP = -1; }
                if (currentSet != null && _indexCurrentRow_cL != -1 && currentSet.rowsOfPiles_cL != null && currentSet.rowsOfPiles_cL.Count > _indexCurrentRow_cL)
                    currentRow = currentSet.rowsOfPiles_cL[_indexCurrentRow_cL];
                else currentRow = null;
            }
        }
        /// <summary>
        /// Same scheme as indexCurrentRow_mF, for the right-arm rows.
        /// </summary>
        public int indexCurrentRow_cP
        {
            get { return _indexCurrentRow_cP; }
            set
            {
                _indexCurrentRow_cP = value;
                NotifyChange("indexCurrentRow_cP");
                if (_indexCurrentRow_cP != -1) { indexCurrentRow_mF = -1; indexCurrentRow_cL = -1; }
                if (currentSet != null && _indexCurrentRow_cP != -1 && currentSet.rowsOfPiles_cP != null && currentSet.rowsOfPiles_cP.Count > _indexCurrentRow_cP)
                    currentRow = currentSet.rowsOfPiles_cP[_indexCurrentRow_cP];
                else currentRow = null;
            }
        }
        /// <summary>
        /// A non-null row moves the pile selection to its first pile. Setting null leaves
        /// currentPile as it was.
        /// </summary>
        public RzadPali currentRow
        {
            get { return _currentRow; }
            set
            {
                _currentRow = value;
                NotifyChange("currentRow");
                if (_currentRow != null) indexCurrentPile = 0;
            }
        }
        /// <summary>
        /// Looks the pile up in whichever part has a row index other than -1. Because the row
        /// setters keep only one such index, at most one branch assigns. An index past the row's
        /// pile count leaves currentPile unchanged.
        /// </summary>
        public int indexCurrentPile
        {
            get { return _indexCurrentPile; }
            set
            {
                _indexCurrentPile = value;
                NotifyChange("indexCurrentPile");
                if (_indexCurrentPile != -1 && currentSet != null)
                {
                    if (_indexCurrentRow_mF != -1 && indexCurrentRow_mF < currentSet.rowsOfPiles_mF.Count && currentSet.rowsOfPiles_mF[indexCurrentRow_mF].piles.Count > _indexCurrentPile)
                        currentPile = currentSet.rowsOfPiles_mF[_indexCurrentRow_mF].piles[_indexCurrentPile];
                    if (_indexCurrentRow_cL != -1 && indexCurrentRow_cL < currentSet.rowsOfPiles_cL.Count && currentSet.rowsOfPiles_cL[indexCurrentRow_cL].piles.Count > _indexCurrentPile)
                        currentPile = currentSet.rowsOfPiles_cL[_indexCurrentRow_cL].piles[_indexCurrentPile];
                    if (_indexCurrentRow_cP != -1 && indexCurrentRow_cP < currentSet.rowsOfPiles_cP.Count && currentSet.rowsOfPiles_cP[indexCurrentRow_cP].piles.Count > _indexCurrentPile)
                        currentPile = currentSet.rowsOfPiles_cP[_indexCurrentRow_cP].piles[_indexCurrentPile];
                }
            }
        }
        /// <summary>
        /// Every selection change triggers a redraw, so the active-pile colour from GivePileColor
        /// follows the selection.
        /// </summary>
        public Pal currentPile
        {
            get { return _currentPile; }
            set { _currentPile = value; NotifyChange("currentPile"); OnElemDoRysPropertyChanged(); }
        }
        /// <summary>
        /// Inputs for the layout commands. newSpacing feeds allocatePilesByDeterminedSpaces, and
        /// newX0, newdX and newdY feed allocatePilesInNewOrder.
        /// </summary>
        public double newSpacing
        {
            get { return _newSpacing; }
            set { _newSpacing = value; NotifyChange("newSpacing"); }
        }
        public double newX0
        {
            get { return _newX0; }
            set { _newX0 = value; NotifyChange("newX0"); }
        }

        public double newdY
        {
            get { return _newdY; }
            set { _newdY = value; NotifyChange("newdY"); }
        }
        public double newdX
        {
            get { return _newdX; }
            set { _newdX = value; NotifyChange("newdX"); }
        }

        /// <summary>
        /// Uses the same guarded pattern as the geometry setters, but goes through
        /// InformMWReinfDataChanged, which carries only the calculation-status flag.
        /// </summary>
        public int c_reinf
        {
            get { return _c_reinf; }
            set
            {
                if (!firstStart)
                    InformMWReinfDataChanged(false);
                if (FO.allowToChangeProperty)
                {
                    _c_reinf = value;
                    NotifyChange("c_reinf");
                    if (!firstStart)
                        InformMWReinfDataChanged(true);
                }
                else FO.allowToChangeProperty = true;
            }
        }
        /// <summary>
        /// Chosen from fi_bars_list. It is set without the change guard and without notifying the
        /// main window.
        /// </summary>
        public int fi_reinf
        {
            get { return _fi_reinf; }
            set
            {
                _fi_reinf = value;
                NotifyChange("fi_reinf");
            }
        }
        ///<summary>
        /// Lista wyników obliczeń - przechowuje informację o wynikach MES dla ukladów palowych;
        /// W kluczu podaje się konkretny numer układu palowego (UkladPali.nr), a w wartości jego wyniki MES
        /// </summary>
        public Dictionary<int, DaneMES> RezultatyMES
        {
            get { return _RezultatyMES; }
            set { _RezultatyMES = value; }
        }

        /// <summary>
        /// Raised with (blokadaOknaGlownego, czyAktualneWynikiStatyki) around a calculation run:
        /// (true, false) at the start, (false, true) on success, and (false, false) on cancel or
        /// error. These events start with empty handlers so they can be raised without a null
        /// check.
        /// </summary>
        [field: NonSerialized]
        public event Action<bool, bool> ObliczeniaPropertyChanged = (blokadaOknaGlownego, czyAktualneWynikiStatyki) => { };

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged = (sender, e) => { };
        /// <summary>
        /// Raised around guarded edits: (false, false) before the change and (true, true) once it
        /// is applied, matching the parameter names changeCalculationsStatus and newModelNeeded.
        /// </summary>
        [field: NonSerialized]
        public event Action<bool, bool> InformMWDataChanged = (changeCalculationsStatus, newModelNeeded) => { };
        [field: NonSerialized]
        public event Action<bool> InformMWReinfDataChanged = (changeCalculationsStatus) => { };
        /// <summary>
        /// Values offered for fi_reinf. The constructor picks index 7, which is 20.
        /// </summary>
        public ObservableCollection<int> fi_bars_list { get; set; } = new ObservableCollection<int>() { 6, 8, 10, 12, 14, 16, 18, 20, 25, 32, 40 };

        /// <summary>
        /// Progress window of the running calculation. UruchomObliczeniaMESwOsobnymWatku sets it,
        /// and AktualizujOknoObliczen writes to it.
        /// </summary>
        [NonSerialized]
        CalcWindow calcWin;

        /// <summary>
        /// Keyed by UkladPali.nr. CreateModelFEM rebuilds it, and ObliczRusztPalowy and the
        /// inclined-spring code read it, so those need CreateModelFEM to have run for the same set
        /// numbers.
        /// </summary>
        private Dictionary<int, DaneMES> _RezultatyMES;

        [NonSerialized]
        private BackgroundWorker worker;

        /// <summary>
        /// True from construction until the end of a constructor, and again during
        /// SetImportedDataFromBA. While true, setters skip InformMWDataChanged and redraw requests.
        /// </summary>
        bool firstStart = true;


        /// <summary>
        /// Builds the default model. The plate is built first because the first set needs its angle
        /// and type. indexCurrentSet is set only after that set is added, so it can be selected.
        /// Since firstStart is true, the setters below raise no main-window notifications, and a
        /// single redraw is requested at the end.
        /// </summary>
        public UstrojPalowy(PodlozeGruntowe PG)
        {
            this.PG = PG;

            fundPlate = new PlytaFund();
            fundPlate.FundTypeOrAngleChanged += InformPileSetsThatFundTypeOrAngleChanged;

            pilesSets = new ObservableCollection<UkladPali>();
            materials = new MaterialyNormowe();
            ManPO = new ManagerPrzypObc(this);
            Zbroj = new ZbrojeniePali();

            UkladPali set1 = new UkladPali();
            set1.passFundAngleToAllRows(fundPlate.fundAngle);
            // For a C-shaped default plate, the first set also gets starting rows in both arms.
            if (fundPlate.fundType == TypFund.ceowy) set1.InitializeStartRowsInCfundParts(fundPlate.fundAngle);
            pilesSets.Add(set1);

            //výchozí hodnoty
            crossSectionType = TypPrzekrPopPala.okragly;
            fi = 0.6;
            H = 0.6;
            B = 0.4;

            indexCurrentSet = 0;
            depthWithoutSup = 0;
            barLength = 0.5;
            pileConnection = PolaczeniePala.utwierdzenie;

            c_reinf = 70;
            fi_reinf = fi_bars_list[7];

            newSpacing = 1;
            newX0 = 1;
            newdX = 1;
            newdY = 1;

            // The list must exist before pileTypeIndex is set, because the index refers into it.
            FillPileTypeList();
            pileTypeIndex = 0;


            // Hooks the redraw handler onto all rows of the default set before firstStart is
            // cleared.
            applyDrawingActionsToRows();
            firstStart = false;
            OnElemDoRysPropertyChanged();
        }
        /// <summary>
        /// Builds the model from BCdata. With a null BCdata nothing is initialized, PG included.
        /// The plate width is the X distance between the last and first cap knots; for example,
        /// knots at 0 and 6 give 6. materials stays null, and Zbroj is not created on this path.
        /// </summary>
        public UstrojPalowy(PodlozeGruntowe PG, BestCADdata BCdata)
        {
            if (BCdata != null)
            {
                this.PG = PG;
                this.BCdata = BCdata;

                double X1 = BCdata.capKnots.Last().Value.X;
                double X2 = BCdata.capKnots.First().Value.X;
                double B = X1 - X2;
                fundPlate = new PlytaFund(B, BCdata);

                pilesSets = new ObservableCollection<UkladPali>();
                materials = null;
                ManPO = new ManagerPrzypObc(BCdata, this);
                UkladPali set1 = new UkladPali(BCdata);
                pilesSets.Add(set1);

                // Section, connection and sizes come from BCdata. fi and H both take D1, and
                // this.B takes D2, because a local B already holds the plate width.
                crossSectionType = BCdata.pileCS;
                pileConnection = BCdata.pileConnection;
                fi = BCdata.D1;
                H = BCdata.D1;
                this.B = BCdata.D2;

                indexCurrentSet = 0;

                FillPileTypeList();
                pileTypeIndex = 0;
                applyDrawingActionsToRows();
                firstStart = false;
            }

        }


        /// <summary>
        /// Rebuilds the translated names in RodzajPala order. An existing list is cleared rather
        /// than replaced, so the same collection instance is kept. It then reselects the remembered
        /// index, which restores the last real choice even if the index passed through -1
        /// meanwhile.
        /// </summary>
        public void FillPileTypeList()
        {
            if (pileTypeList == null)
                pileTypeList = new ObservableCollection<string>();
            else pileTypeList.Clear();

            pileTypeList.Add(TranslationSource.DDD("ps_precastHam"));//"Prekastowy wbijany
            pileTypeList.Add(TranslationSource.DDD("ps_precastVib"));//"Prekastowy wciskany
            pileTypeList.Add(TranslationSource.DDD("ps_precast"));//"Prekastowy wpłukiwany
            pileTypeList.Add(TranslationSource.DDD("ps_steelCased"));//"Monolityczny rura obsadowa
            pileTypeList.Add(TranslationSource.DDD("ps_otherDisp"));//"Monolityczny przemieszczeniowy
            pileTypeList.Add(TranslationSource.DDD("ps_drilled"));//"Monolityczny wiercony
            pileTypeList.Add(TranslationSource.DDD("ps_another"));//"Inny

            pileTypeIndex = pileTypeIndexBeforeLangChange;
        }

		/// <summary>
		/// Copies the length and both inclinations of currentPile to every pile of currentRow, the
		/// selected pile included; gammaX is not copied. Both selections must be set. Unlike the
		/// whole-set variant, the set's pile list is not rebuilt.
		/// </summary>
		public void ApplyPileParamsToOtherPilesInCurrentRow()
        {
            if (!firstStart)
                InformMWDataChanged(false, false);
            if (FO.allowToChangeProperty)
            {
                foreach (Pal pile in currentRow.piles)
                {
                    pile.L = currentPile.L;
                    pile.alfaY = currentPile.alfaY;
                    pile.alfaX = currentPile.alfaX;
                }
                if (!firstStart)
                    InformMWDataChanged(true, true);
            }
            else FO.allowToChangeProperty = true;
        }
        /// <summary>
        /// Unguarded helper for the whole-set variant. A null collection, as for the arms of a
        /// non-C plate, is skipped.
        /// </summary>
        void ApplyPileParamsToOtherPilesInSingleRow(ObservableCollection<RzadPali> rows)
        {
            if (rows != null)
                foreach (RzadPali row in rows)
                {
                    foreach (Pal pile in row.piles)
                    {
                        pile.L = currentPile.L;
                        pile.alfaY = currentPile.alfaY;
                        pile.alfaX = currentPile.alfaX;
                    }
                }
        }
        /// <summary>
        /// Applies currentPile's L and angles to every row in all three parts of currentSet, then
        /// rebuilds the set's pile list, all inside the usual change guard.
        /// </summary>
        public void ApplyPileParamsToOtherPilesInWholeSetOfPiles()
        {
            if (!firstStart)
                InformMWDataChanged(false, false);
            if (FO.allowToChangeProperty)
            {
                ApplyPileParamsToOtherPilesInSingleRow(currentSet.rowsOfPiles_mF);
                ApplyPileParamsToOtherPilesInSingleRow(currentSet.rowsOfPiles_cL);
                ApplyPileParamsToOtherPilesInSingleRow(currentSet.rowsOfPiles_cP);
                currentSet.populateListOfPiles();
                if (!firstStart)
                    InformMWDataChanged(true, true);
            }
            else FO.allowToChangeProperty = true;
        }

        /// <summary>
        /// Appends a copy of currentSet, not of the last set. The name is the last set's name plus
        /// "_1", with "1" appended until it is unique: if "A_1" exists, "A_11" is tried. The name
        /// is assigned again after Add because pilesSets_CollectionChanged, when attached, replaces
        /// it with a numbered default and reassigns nr.
        /// </summary>
        public void CopyTheWholeSet()
        {
            if (currentSet != null)
            {
                UkladPali lastSet = pilesSets.Last();
                int newNrUkladu = lastSet.nr;

                string newName = lastSet.name + "_1";
                List<UkladPali> sets = pilesSets.ToList();
                while (sets.Find(px => px.name == newName) != null)
                    newName += "1";

                UkladPali pilesSet = new UkladPali(newNrUkladu, newName, currentSet);
                pilesSets.Add(pilesSet);
                pilesSet.name = newName;
            }
        }
        /// <summary>
        /// The bool parameter hides the newSpacing property. True lays every row out with the
        /// newSpacing property and stores it as the row's dX; false reuses each row's own dX. Pile
        /// and row numbering and the pile list are refreshed afterwards.
        /// </summary>
        public void allocatePilesByDeterminedSpaces(bool newSpacing)
        {
            if (currentSet != null)
            {
                if (!firstStart)
                    InformMWDataChanged(false, false);
                if (FO.allowToChangeProperty)
                {
                    if (currentSet.rowsOfPiles_mF != null)
                    {
                        foreach (RzadPali row in currentSet.rowsOfPiles_mF)
                            setPilesInARowByDeterminedSpacing(row, CzescFund.mF, newSpacing);
                    }
                    if (currentSet.rowsOfPiles_cL != null)
                    {
                        foreach (RzadPali row in currentSet.rowsOfPiles_cL)
                            setPilesInARowByDeterminedSpacing(row, CzescFund.cL, newSpacing);
                    }
                    if (currentSet.rowsOfPiles_cP != null)
                    {
                        foreach (RzadPali row in currentSet.rowsOfPiles_cP)
                            setPilesInARowByDeterminedSpacing(row, CzescFund.cP, newSpacing);
                    }
                    currentSet.setPileNumbers();
                    currentSet.populateListOfPiles();
                    OnElemDoRysPropertyChanged();

                    if (!firstStart)
                        InformMWDataChanged(true, true);
                }
                else FO.allowToChangeProperty = true;
            }

        }

        /// <summary>
        /// Refills a row from its start X0 along the length of its plate part. row.piles[0] serves
        /// as the template for L, angles and gammaX, so the row must already have a pile. The
        /// usable length is the part length minus X0 and half the section along X. Piles are placed
        /// while the remaining distance stays non-negative, and the spacing must be positive for
        /// the loop to end.
        /// </summary>
        void setPilesInARowByDeterminedSpacing(RzadPali row, CzescFund czesc, bool newSpace)
        {
            double fundL = 0;
            switch (czesc)
            {
                case CzescFund.mF: fundL = fundPlate.L; break;
                case CzescFund.cL: fundL = fundPlate.cL_L; break;
                case CzescFund.cP: fundL = fundPlate.cP_L; break;
            }

            if (crossSectionType == TypPrzekrPopPala.okragly) fundL -= row.X0 + 0.5 * fi;
            else fundL -= row.X0 + 0.5 * H;

            // Example: L = 10, X0 = 1, fi = 0.6 gives fundL = 8.7, and 8.7 - 1 > 0 passes. With dX
            // = 2, the remaining distance runs 8.7, 6.7, 4.7, 2.7, 0.7, giving 5 piles. A row too
            // short for this test is left unchanged.
            if (fundL - row.X0 > 0)
            {
                Pal p0 = row.piles[0];
                row.piles.Clear();

                double odl = fundL;
                // Piles start at X0 shifted by Y / tan(fundAngle), so rows follow a skewed plate
                // edge. At 90° the shift is practically zero.
                double X0Fundament = row.X0 + row.Y / Math.Tan(fundPlate.fundAngleRad);
                while (odl >= 0)
                {
                    Pal pal = new Pal(row.nr, p0.L, X0Fundament, row.Y, p0.alfaY, p0.alfaX, p0.gammaX);
                    row.piles.Add(pal);
                    if (!newSpace)
                    {
                        X0Fundament += row.dX;
                        odl -= row.dX;
                    }
                    else
                    {
                        X0Fundament += newSpacing;
                        odl -= newSpacing;
                    }
                }
                if (newSpace) row.dX = newSpacing;
                row.nrOfPiles = row.piles.Count;
            }
        }

        /// <summary>
        /// Spreads each row's existing pile count evenly between both row margins, in all parts of
        /// currentSet, then renumbers and redraws.
        /// </summary>
        public void allocatePilesByItsNumber()
        {
            if (currentSet != null)
            {
                if (!firstStart)
                    InformMWDataChanged(false, false);
                if (FO.allowToChangeProperty)
                {
                    if (currentSet.rowsOfPiles_mF != null)
                    {
                        foreach (RzadPali row in currentSet.rowsOfPiles_mF)
                            allocatePilesByItsNumberInSingleRow(row, CzescFund.mF);
                    }
                    if (currentSet.rowsOfPiles_cL != null)
                    {
                        foreach (RzadPali row in currentSet.rowsOfPiles_cL)
                            allocatePilesByItsNumberInSingleRow(row, CzescFund.cL);
                    }
                    if (currentSet.rowsOfPiles_cP != null)
                    {
                        foreach (RzadPali row in currentSet.rowsOfPiles_cP)
                            allocatePilesByItsNumberInSingleRow(row, CzescFund.cP);
                    }
                    currentSet.setPileNumbers();
                    currentSet.populateListOfPiles();
                    OnElemDoRysPropertyChanged();

                    if (!firstStart)
                        InformMWDataChanged(true, true);
                }
                else FO.allowToChangeProperty = true;
            }

        }
        /// <summary>
        /// Unlike the spacing variant, X0 is cleared at both ends: span = part length - 2·X0 - half
        /// the section. Example: L = 10, X0 = 1, fi = 0.6 and four piles give a span of 7.7 and a
        /// spacing of 7.7 / 3 ≈ 2.567. testSum then takes 0, 2.567, 5.133 and 7.7, and the 0.001
        /// tolerance keeps the fourth pile despite rounding. Rows with one pile or none are left as
        /// they are.
        /// </summary>
        void allocatePilesByItsNumberInSingleRow(RzadPali row, CzescFund czesc)
        {
            double fundL = 0;
            switch (czesc)
            {
                case CzescFund.mF: fundL = fundPlate.L; break;
                case CzescFund.cL: fundL = fundPlate.cL_L; break;
                case CzescFund.cP: fundL = fundPlate.cP_L; break;
            }

            if (crossSectionType == TypPrzekrPopPala.okragly) fundL -= (2 * row.X0 + 0.5 * fi);
            else fundL -= (2 * row.X0 + 0.5 * H);

            if (row.nrOfPiles > 1)
            {
                Pal p0 = row.piles[0];
                row.piles.Clear();

                double spacing = fundL / (row.nrOfPiles-1);
                double minD = (crossSectionType == TypPrzekrPopPala.okragly) ? fi : H;
                // Side effect: raises the newdX input to at least the section size along X,
                // although the spacing used here comes from the span.
                if (newdX < minD) newdX = minD;

                double X0Fundament = row.X0 + row.Y / Math.Tan(fundPlate.fundAngleRad);
                double testSum = 0;
                double tol = 0.001;
                while (testSum <= (fundL + tol))
                {
                    Pal pal = new Pal(row.nr, p0.L, X0Fundament, row.Y, p0.alfaY, p0.alfaX, p0.gammaX);
                    row.piles.Add(pal);
                    // Positions are rounded to 3 decimals, while testSum tracks the unrounded
                    // total for the stop test.
                    X0Fundament = Math.Round(X0Fundament + spacing, 3);
                    testSum += spacing;
                }
                row.nrOfPiles = row.piles.Count;
                row.complexChange = true;
                row.dX = spacing;
                row.complexChange = false;
            }
        }


        /// <summary>
        /// Discards all rows of currentSet and lays out a fresh grid from newX0, newdX and newdY.
        /// The first pile of the set's list is the template for L and angles; if the list is empty,
        /// default piles are used. The inputs are checked first: newdY must be at least fi or B,
        /// newdX at least fi or H, and newX0 at least half of that X size. A failed check shows a
        /// message and leaves the set untouched.
        /// </summary>
        public void allocatePilesInNewOrder()
        {
            if (currentSet != null)
            {
                if (!firstStart)
                    InformMWDataChanged(false, false);
                if (FO.allowToChangeProperty)
                {
                    Pal pile;
                    if (currentSet != null && currentSet.listOfPiles.Count > 0)
                        pile = currentSet.listOfPiles.Values.ToList()[0];
                    else pile = null;

                    double minDx = (crossSectionType == TypPrzekrPopPala.okragly) ? fi : H;
                    double minDy = (crossSectionType == TypPrzekrPopPala.okragly) ? fi : B;

                    if (newdY < minDy) { MessageBox.Show(TranslationSource.DDD("c_allocateErrorDy")); return; }
                    if (newdX < minDx) { MessageBox.Show(TranslationSource.DDD("c_allocateErrorDx")); return; }
                    if (newX0 < 0.5 * minDx) { MessageBox.Show(TranslationSource.DDD("c_allocateErrorX0")); return; }

                    currentSet.listOfPiles.Clear();
                    // Ytym carries the Y of the next row across parts, and the main part starts at
                    // newdY. fundCPY keeps where the main part ended, so the right arm starts from
                    // the same Y as the left arm rather than from where the left arm finished.
                    // Without a main part, fundCPY stays 0.
                    double Ytym = newdY;
                    double fundCPY = 0;
                    if (currentSet.rowsOfPiles_mF != null)
                    {
                        currentSet.rowsOfPiles_mF.Clear();
                        createRowsAndSetPilesInRowsByDeterminedSpacing(pile, CzescFund.mF, ref Ytym, fundPlate.B);
                        fundCPY = Ytym;
                    }

                    if (currentSet.rowsOfPiles_cL != null)
                    {
                        currentSet.rowsOfPiles_cL.Clear();
                        createRowsAndSetPilesInRowsByDeterminedSpacing(pile, CzescFund.cL, ref Ytym, fundPlate.cL_B);
                    }

                    if (currentSet.rowsOfPiles_cP != null)
                    {
                        currentSet.rowsOfPiles_cP.Clear();
                        createRowsAndSetPilesInRowsByDeterminedSpacing(pile, CzescFund.cP, ref fundCPY, fundPlate.cP_B);
                    }

                    // Rows are created without numbers, so rows and piles are renumbered here
                    // before the pile list is rebuilt.
                    currentSet.ResetRowsNumbers();
                    currentSet.setPileNumbers();
                    currentSet.populateListOfPiles();
                    if (!firstStart)
                        InformMWDataChanged(true, true);
                }
                else FO.allowToChangeProperty = true;
            }
        }
        /// <summary>
        /// Adds rows from Ytym upward while the Y left below EndY, minus half the section, stays
        /// non-negative. Each row is filled with piles every row.dX along the part. For the arms,
        /// Ytym is first turned into a Y local to the arm by subtracting the plate width B, with
        /// 0.1 as the floor when that gives zero or less.
        /// </summary>
        void createRowsAndSetPilesInRowsByDeterminedSpacing(Pal pile, CzescFund czesc, ref double Ytym, double EndY)
        {
            double fundL = 0;
            double Fy = 0;
            switch (czesc)
            {
                case CzescFund.mF:
                    fundL = fundPlate.L;
                    break;
                case CzescFund.cL:
                    fundL = fundPlate.cL_L;
                    Ytym -= fundPlate.B;
                    if (Ytym <= 0) Ytym = 0.1;
                    break;
                case CzescFund.cP:
                    fundL = fundPlate.cP_L;
                    Ytym -= fundPlate.B;
                    if (Ytym <= 0) Ytym = 0.1;
                    break;
            }

            // Example for the main part with B = 3, newdY = 1 and fi = 0.6: Fy = 3 - 1 - 0.3 =
            // 1.7, giving rows at Y = 1 and Y = 2. The remainder of -0.3 then stops the loop with
            // Ytym = 3. For a left arm, that 3 becomes 3 - 3 = 0, which is raised to 0.1.
            Fy = (crossSectionType == TypPrzekrPopPala.okragly) ? EndY - Ytym - 0.5 * fi : EndY - Ytym - 0.5 * B;
            fundL = (crossSectionType == TypPrzekrPopPala.okragly) ? fundL - newX0 - 0.5 * fi : fundL - newX0 - 0.5 * H;

            if (Fy > 0)
            {
                double odlY = Fy;

                while (odlY >= 0)
                {
                    RzadPali row = new RzadPali(newX0, Ytym, newdX, true);
                    // A part too short for newX0 still gets the row, but with no piles.
                    if (fundL > 0)
                    {
                        double odl = fundL;
                        double X0Fundament = newX0 + row.Y / Math.Tan(fundPlate.fundAngleRad);
                        while (odl >= 0)
                        {
                            Pal pal;
                            if (pile != null)
                                pal = new Pal(row.nr, pile.L, X0Fundament, row.Y, pile.alfaY, pile.alfaX, pile.gammaX);
                            else pal = new Pal();
                            row.piles.Add(pal);
                            X0Fundament += row.dX;
                            odl -= row.dX;
                        }
                    }
                    row.nrOfPiles = row.piles.Count;
                    switch (czesc)
                    {
                        case CzescFund.mF: currentSet.rowsOfPiles_mF.Add(row); break;
                        case CzescFund.cL: currentSet.rowsOfPiles_cL.Add(row); break;
                        case CzescFund.cP: currentSet.rowsOfPiles_cP.Add(row); break;
                    }
                    Ytym += newdY;
                    odlY -= newdY;
                    row.complexChange = false;
                }
            }
        }
        /// <summary>
        /// Fills knotsKxyzRgrData for every pile of a set: main-part rows always, arm rows only for
        /// a C-shaped plate. It must run after the set's entry in RezultatyMES exists, because
        /// inclined piles read that model's bar vectors.
        /// </summary>
        public void calculate_kxy_kz_Rxygr_inPilesSupports(UkladPali set)
        {
            List<WarstwaGruntu> layers = PG.soilLayers.ToList();
            bool pilesAreTheSame;
            bool considerKzInclined = true;
            foreach (RzadPali row in set.rowsOfPiles_mF)
            {
                pilesAreTheSame = ifPilesInARowAreTheSame(row);
                set_kxy_kz_Rxygr_inSingleRow(row, layers, pilesAreTheSame, set.nr, considerKzInclined);
            }

            if (fundPlate.fundType == TypFund.ceowy)
            {
                if (set.rowsOfPiles_cL != null)
                {
                    foreach (RzadPali row in set.rowsOfPiles_cL)
                    {
                        pilesAreTheSame = ifPilesInARowAreTheSame(row);
                        set_kxy_kz_Rxygr_inSingleRow(row, layers, pilesAreTheSame, set.nr, considerKzInclined);
                    }
                }
                if (set.rowsOfPiles_cP != null)
                {
                    foreach (RzadPali row in set.rowsOfPiles_cP)
                    {
                        pilesAreTheSame = ifPilesInARowAreTheSame(row);
                        set_kxy_kz_Rxygr_inSingleRow(row, layers, pilesAreTheSame, set.nr, considerKzInclined);
                    }
                }
            }
        }
        /// <summary>
        /// For each pile, gives every FEM knot either null (no soil spring) or spring and
        /// resistance values gathered over the knot's tributary length. Null goes to the head knot,
        /// to the second knot of a hinged connection, and to knots at or above -depthWithoutSup.
        /// The tip knot also gets the layer's Kz, which is then tilted by
        /// changePileKnotKxyzDataIfKzIsInclinedLikePile.
        /// </summary>
        void set_kxy_kz_Rxygr_inSingleRow(RzadPali row, List<WarstwaGruntu> layers, bool pilesAreTheSame, 
            int setNr, bool considerKzInclined = false)
        {
            foreach (Pal pile in row.piles)
            {
                pile.knotsKxyzRgrData = new Dictionary<int, Pal.kxyzRgrData>();
                int i = 0;
                foreach (Wezel3D knot in pile.MESknots.listaWezlow3D)
                {
                    double Z = Math.Round(knot.pkt.Z, 2);
                    if (i == 0 || (i == 1 && pileConnection == PolaczeniePala.przegub) || Z >= -depthWithoutSup)
                    {
                        pile.knotsKxyzRgrData.Add(knot.Nr, null);
                    }
                    else
                    {
                        // Layers run downward, with z1 at the top and z2 at the bottom, both
                        // negative below the head. A knot belongs to the layer with z1 ≥ Z > z2.
                        WarstwaGruntu soilLayer = layers.Find(x => x.z1 >= Z && x.z2 < Z);
                        double kyg1, kyg2, rxgr, rygr;
                        bool lastKnot = i == pile.MESknots.listaWezlow3D.Count - 1 ? true : false;

                        // The tributary length runs from halfway to the previous knot (Zg) to
                        // halfway to the next knot (Zd), or to the knot itself for the tip.
                        // Example: knots at -1, -2 and -3 give the knot at -2 the span -1.5 to
                        // -2.5, and the tip the span -2.5 to -3.
                        double Zg = Math.Round(0.5 * (knot.pkt.Z + pile.MESknots.listaWezlow3D[i - 1].pkt.Z), 2);
                        double Zd = lastKnot ? Z : Math.Round(0.5 * (knot.pkt.Z + pile.MESknots.listaWezlow3D[i + 1].pkt.Z), 2);
                        // When the span lies within one layer, one integration is enough. ky and
                        // Rgry use the layer's Y values. kx and Rgrx reuse them when the layer's X
                        // values match at both ends; otherwise they are integrated from the X
                        // values.
                        if (Zg <= soilLayer.z1 && Zd >= soilLayer.z2)
                        {
                            kyg2 = getKxyRxyInsideOneLayer(soilLayer, knot, true, false, Zg, Zd);
                            kyg1 = soilLayer.Ky_z1 == soilLayer.Kx_z1 && soilLayer.Ky_z2 == soilLayer.Kx_z2 ? kyg2 : getKxyRxyInsideOneLayer(soilLayer, knot, true, true, Zg, Zd);

                            rygr = getKxyRxyInsideOneLayer(soilLayer, knot, false, false, Zg, Zd);
                            rxgr = soilLayer.qy_z1 == soilLayer.qx_z1 && soilLayer.qy_z2 == soilLayer.qx_z2 ? rygr : getKxyRxyInsideOneLayer(soilLayer, knot, false, true, Zg, Zd);
                        }
                        else
                        {
                            // When the span crosses layers, every layer overlapping it
                            // contributes. The first counts from Zg down to its bottom, the last
                            // from its top to Zd, and the rest over their full thickness. The four
                            // sums are rounded to 2 decimals.
                            List<WarstwaGruntu> midLayers = layers.FindAll(x => x.z2 < Zg && x.z1 > Zd);
                            if (midLayers != null)
                            {
                                double kyg1tym = 0, kyg2tym = 0, rxgrtym = 0, rygrtym = 0;
                                int i1 = 0, ii1 = midLayers.Count;
                                foreach (WarstwaGruntu midLayer in midLayers)
                                {

                                    if (i1 == 0)
                                    {
                                        kyg2 = getKxyRxyInsideOneLayer(midLayer, knot, true, false, Zg, midLayer.z2, true);
                                        kyg1 = midLayer.Ky_z1 == midLayer.Kx_z1 && midLayer.Ky_z2 == midLayer.Kx_z2 ? kyg2 : getKxyRxyInsideOneLayer(midLayer, knot, true, true, Zg, midLayer.z2, true);

                                        rygr = getKxyRxyInsideOneLayer(midLayer, knot, false, false, Zg, midLayer.z2, true);
                                        rxgr = midLayer.qy_z1 == midLayer.qx_z1 && midLayer.qy_z2 == midLayer.qx_z2 ? rygr : getKxyRxyInsideOneLayer(midLayer, knot, false, true, Zg, midLayer.z2, true);
                                        kyg2tym += kyg2;
                                        kyg1tym += kyg1;
                                        rxgrtym += rxgr;
                                        rygrtym += rygr;
                                    }
                                    else if (i1 == ii1 - 1)
                                    {
                                        kyg2 = getKxyRxyInsideOneLayer(midLayer, knot, true, false, midLayer.z1, Zd, true);
                                        kyg1 = midLayer.Ky_z1 == midLayer.Kx_z1 && midLayer.Ky_z2 == midLayer.Kx_z2 ? kyg2 : getKxyRxyInsideOneLayer(midLayer, knot, true, true, midLayer.z1, Zd, true);

                                        rygr = getKxyRxyInsideOneLayer(midLayer, knot, false, false, midLayer.z1, Zd, true);
                                        rxgr = midLayer.qy_z1 == midLayer.qx_z1 && midLayer.qy_z2 == midLayer.qx_z2 ? rygr : getKxyRxyInsideOneLayer(midLayer, knot, false, true, midLayer.z1, Zd, true);
                                        kyg2tym += kyg2;
                                        kyg1tym += kyg1;
                                        rxgrtym += rxgr;
                                        rygrtym += rygr;
                                    }
                                    else
                                    {
                                        kyg2 = getKxyRxyInsideOneLayer(midLayer, knot, true, false, midLayer.z1, midLayer.z2, true);
                                        kyg1 = midLayer.Ky_z1 == midLayer.Kx_z1 && midLayer.Ky_z2 == midLayer.Kx_z2 ? kyg2 : getKxyRxyInsideOneLayer(midLayer, knot, true, true, midLayer.z1, midLayer.z2, true);

                                        rygr = getKxyRxyInsideOneLayer(midLayer, knot, false, false, midLayer.z1, midLayer.z2, true);
                                        rxgr = midLayer.qy_z1 == midLayer.qx_z1 && midLayer.qy_z2 == midLayer.qx_z2 ? rygr : getKxyRxyInsideOneLayer(midLayer, knot, false, true, midLayer.z1, midLayer.z2, true);
                                        kyg2tym += kyg2;
                                        kyg1tym += kyg1;
                                        rxgrtym += rxgr;
                                        rygrtym += rygr;
                                    }
                                    i1++;
                                }
                                kyg2 = Math.Round(kyg2tym, 2);
                                kyg1 = Math.Round(kyg1tym, 2);
                                rygr = Math.Round(rygrtym, 2);
                                rxgr = Math.Round(rxgrtym, 2);
                            }
                            else
                            {
                                kyg1 = 0; kyg2 = 0; rxgr = 0; rygr = 0;
                            }
                        }
                        // Argument order is (ky, kx, Rgry, Rgrx, kz); kz stays 0 except at the
                        // tip.
                        pile.knotsKxyzRgrData.Add(knot.Nr, new Pal.kxyzRgrData(kyg2, kyg1, rygr, rxgr, 0));
                    }
                    i++;

                }
                Wezel3D lastKnottt = pile.MESknots.listaWezlow3D.Last();
                WarstwaGruntu sL = PG.soilLayers.ToList()
                    .Find(x => x.z1 >= lastKnottt.pkt.Z && x.z2 < lastKnottt.pkt.Z);
                // Only the tip knot gets the vertical spring, taken from the layer that holds it.
                pile.knotsKxyzRgrData[pile.MESknots.listaWezlow3D.Last().Nr].kz = sL.Kz;
                if(considerKzInclined) changePileKnotKxyzDataIfKzIsInclinedLikePile(pile, 
                    setNr, lastKnottt.Nr);
                // The return sits inside the pile loop. With identical piles, only the first pile
                // is computed, and the copy covers the others.
                if (pilesAreTheSame)
                {
                    copy_kxyzRxyData_ifPilesAreTheSame(row);
                    return;
                }
            }

        }

        /// <summary>
        /// Integrates one layer property over the span Zg..Zd, with h = Zg - Zd &gt; 0. k_xy picks
        /// the K values (otherwise the q values) and if_x picks X (otherwise Y), each taken at the
        /// layer top z1 and bottom z2. Equal end values give k·h. Otherwise the property varies
        /// linearly over the layer, except around zs: below zs the bottom value is used, and a span
        /// crossing zs is split into an interpolated upper part and a constant lower part.
        /// </summary>
        double getKxyRxyInsideOneLayer(WarstwaGruntu layer, Wezel3D knot, bool k_xy, bool if_x, double Zg, double Zd, bool moreLayers = false)
        {
            double value = 0;
            double h = Zg - Zd;
            double k_1, k_2;
            if (k_xy)
            {
                if (if_x)
                {
                    k_1 = layer.Kx_z1;
                    k_2 = layer.Kx_z2;
                }
                else
                {
                    k_1 = layer.Ky_z1;
                    k_2 = layer.Ky_z2;
                }
            }
            else
            {
                if (if_x)
                {
                    k_1 = layer.qx_z1;
                    k_2 = layer.qx_z2;
                }
                else
                {
                    k_1 = layer.qy_z1;
                    k_2 = layer.qy_z2;
                }
            }

            if (k_1 == k_2)
            {
                value = Math.Round(k_1 * (h), 2);
            }
            else
            {
                // Linear case, used when zs is 1000 or the span ends at or above zs. The distance
                // below the top is measured to the knot, or to the span's midpoint when several
                // layers share the span. Example: z1 = 0, thickness 10, k_1 = 10, k_2 = 30, knot
                // at -2 and h = 1 give 10 + 20·0.2 = 14.
                if (layer.zs == 1000 || (layer.zs != 1000 && Zd >= layer.zs))
                {
                    double odl = !moreLayers ? layer.z1 - knot.pkt.Z : layer.z1 - 0.5*(Zg+Zd);
                    value = Math.Round((k_1 + (k_2 - k_1) * (odl / layer.thickness)) * h, 2);
                }
                else if (Zg <= layer.zs)
                {
                    value = Math.Round(k_2 * h, 2);
                }
                else
                {
                    // Example: z1 = 0, zs = -4, k_1 = 10, k_2 = 30 and a span from -3 to -5 give
                    // h1 = h2 = 1. The upper part's midpoint is 3.5 below the top, so kt = 10 +
                    // 20·3.5/4 = 27.5, and the value is 27.5 + 30 = 57.5.
                    double h1 = Zg - layer.zs;
                    double h2 = layer.zs - Zd;
                    double kt = k_1 + (k_2 - k_1) * (layer.z1 - Zg + 0.5*h1) / (layer.z1 - layer.zs);
                    double kt1 = k_2;
                    value = Math.Round(kt * h1 + kt1 * h2, 2);
                }
            }
            return value;
        }

        /// <summary>
        /// Copies the first pile's knot data to the other piles by knot position, as new objects so
        /// piles don't share entries. It relies on every pile having as many knots as the first,
        /// which holds when ifPilesInARowAreTheSame has matched lengths and angles. The copy
        /// includes the first pile's tip adjustments for inclination.
        /// </summary>
        void copy_kxyzRxyData_ifPilesAreTheSame(RzadPali row)
        {
            List<Pal.kxyzRgrData> kxyPrzValues = row.piles[0].knotsKxyzRgrData.Values.ToList();
            int i = 0;
            foreach (Pal pile in row.piles)
            {
                if (i != 0)
                {
                    pile.knotsKxyzRgrData = new Dictionary<int, Pal.kxyzRgrData>();
                    for (int i2 = 0; i2 < pile.MESknots.listaWezlow3D.Count; i2++)
                    {
                        if (kxyPrzValues[i2] != null)
                            pile.knotsKxyzRgrData.Add(pile.MESknots.listaWezlow3D[i2].Nr,
                                new Pal.kxyzRgrData(kxyPrzValues[i2].ky, kxyPrzValues[i2].kx,
                                kxyPrzValues[i2].Rgry, kxyPrzValues[i2].Rgrx,
                                kxyPrzValues[i2].kz));
                        else pile.knotsKxyzRgrData.Add(pile.MESknots.listaWezlow3D[i2].Nr, null);
                    }
                }
                i++;
            }
        }

        /// <summary>
        /// True when every pile's L, alfaX and alfaY equal the first pile's values to 2 decimals. A
        /// single pile counts as uniform.
        /// </summary>
        bool ifPilesInARowAreTheSame(RzadPali row)
        {
            if (row.piles.Count == 1) return true;
            Pal pile1 = row.piles[0];
            int i = 0;
            foreach (Pal pile2 in row.piles)
            {
                if (i != 0)
                {
                    if (Math.Round(pile1.L, 2) != Math.Round(pile2.L, 2)) return false;
                    if (Math.Round(pile1.alfaX, 2) != Math.Round(pile2.alfaX, 2)) return false;
                    if (Math.Round(pile1.alfaY, 2) != Math.Round(pile2.alfaY, 2)) return false;

                }
                i++;
            }

            return true;
        }

        /// <summary>
        /// Splits the tip's vertical spring kz between axes for an inclined pile, rounding to whole
        /// numbers. A tilt about one axis uses that angle: alfaX alone adds kz·sin to ky and keeps
        /// kz·cos. For example, alfaX = 30° and kz = 1000 give ky += 500 and kz = 866. alfaY alone
        /// does the same with kx. Vertical piles are left alone.
        /// </summary>
        void changePileKnotKxyzDataIfKzIsInclinedLikePile(Pal pile, int setNr, int knotNr)
        {
            if (pile.alfaY != 0 || pile.alfaX != 0)
            {
                double cos, sin;
                double kz = pile.knotsKxyzRgrData[knotNr].kz;
                    if (pile.alfaX != 0 && pile.alfaY == 0)
                    {
                        sin = Math.Abs(Math.Sin(pile.alfaX * Math.PI / 180));
                        cos = Math.Abs(Math.Cos(pile.alfaX * Math.PI / 180));
                        pile.knotsKxyzRgrData[knotNr].ky += Math.Round(kz * sin);
                        pile.knotsKxyzRgrData[knotNr].kz = Math.Round(kz * cos);
                    }
                    if (pile.alfaY != 0 && pile.alfaX == 0)
                    {
                        sin = Math.Abs(Math.Sin(pile.alfaY * Math.PI / 180));
                        cos = Math.Abs(Math.Cos(pile.alfaY * Math.PI / 180));
                        pile.knotsKxyzRgrData[knotNr].kx += Math.Round(kz * sin);
                        pile.knotsKxyzRgrData[knotNr].kz = Math.Round(kz * cos);
                    }
                    if (pile.alfaY != 0 && pile.alfaX != 0)
                    {
                        // For a tilt about both axes, the angle comes from the first bar's local x
                        // vector in this set's FEM model, measured from (0, -1, 0). The horizontal
                        // share kz·sin is then split between ky and kx by the angle between that
                        // vector's XZ projection and (0, 0, 1).
                        Vector3D w = RezultatyMES[setNr].kreator.ListaWektorowPreta[pile.MESbars.listaPretow3D[0].ID].vx;
                        Vector3D k = new Vector3D(0, -1, 0);
                        double angX2 = Vector3D.AngleBetween(k, w);
                        cos = Math.Abs(Math.Cos(angX2 * Math.PI / 180));
                        sin = Math.Abs(Math.Sin(angX2 * Math.PI / 180));
                        pile.knotsKxyzRgrData[knotNr].kz = Math.Round(kz * cos);

                        Vector3D kLocX = new Vector3D(w.X, 0, w.Z);
                        Vector3D gGX = new Vector3D(0, 0, 1);
                        double angX1 = Vector3D.AngleBetween(kLocX, gGX);
                        double ky = kz * sin;
                        double sinx = Math.Abs(Math.Cos(angX1 * Math.PI / 180));
                        double sinz = Math.Abs(Math.Sin(angX1 * Math.PI / 180));
                        pile.knotsKxyzRgrData[knotNr].ky += Math.Round(ky * sinx);
                        pile.knotsKxyzRgrData[knotNr].kx += Math.Round(ky * sinz);
                    }
            }
        }
        /// <summary>
        /// Returns 1 for a quadrilateral plate with a single main row whose spacing equals the
        /// section width (fi, or B when rectangular) to 2 decimals. Otherwise it returns 1.2 for
        /// round and 1.4 for rectangular sections.
        /// </summary>
        double Give_Kappa_coef(UkladPali set)
        {
            if (fundPlate.fundType == TypFund.czworoboczny && set.rowsOfPiles_mF.Count == 1)
            {
                double odleglosc = Math.Round(set.rowsOfPiles_mF[0].dX, 2);
                if ((crossSectionType == TypPrzekrPopPala.okragly && odleglosc == Math.Round(fi, 2)) ||
                    (crossSectionType == TypPrzekrPopPala.prostokatny && odleglosc == Math.Round(B, 2))) return 1;

            }
            return (crossSectionType == TypPrzekrPopPala.okragly) ? 1.2 : 1.4;
        }
        /// <summary>
        /// Piecewise table on IDL. For cohesive soil: 0.65 at or below 0, 0.45 up to 0.25, 0.35 up
        /// to 0.5, and 0.30 above that. For non-cohesive soil the bounds run the other way: above
        /// 0.67 gives 0.65, above 0.33 gives 0.45, from 0.20 gives 0.35, and below 0.20 gives 0.30.
        /// For example, 0.5 gives 0.45.
        /// </summary>
        double Give_fi_coeff(bool cohesive, double IDL)
        {
            if (cohesive)
            {
                if (IDL <= 0) return 0.65;
                else if (IDL <= 0.25) return 0.45;
                else if (IDL <= 0.5) return 0.35;
                else return 0.30;
            }
            else
            {
                if (IDL > 0.67) return 0.65;
                else if (IDL > 0.33) return 0.45;
                else if (IDL >= 0.20) return 0.35;
                else return 0.30;
            }
        }
        /// <summary>
        /// Maps each RodzajPala value to a fixed Sn_ID and Sn_IL pair; for example, prefWwibro
        /// gives 1.1 and 0. A value outside these cases leaves the pair unchanged.
        /// </summary>
        void Set_Sn_coefficients()
        {
            switch (pileType)
            {
                case RodzajPala.prefWbijany: Sn_ID = 1.1; Sn_IL = 1.1; break;
                case RodzajPala.prefWwibro: Sn_ID = 1.1; Sn_IL = 0; break;
                case RodzajPala.prefWpluk: Sn_ID = 0.8; Sn_IL = 0; break;
                case RodzajPala.monolitRuraObs: Sn_ID = 1.15; Sn_IL = 1.15; break;
                case RodzajPala.monolitPrzem: Sn_ID = 1.1; Sn_IL = 1.1; break;
                case RodzajPala.monolitWierc: Sn_ID = 0.9; Sn_IL = 0.9; break;
                case RodzajPala.inne: Sn_ID = 1; Sn_IL = 1; break;
            }
        }
        /// <summary>
        /// Computes n0 and kappa once for the set, then groups rows by Y so that each pile is
        /// evaluated with the rows that share its Y. The lookup key is Y rounded to 2 decimals,
        /// which has to match how CheckIfThereAreRowsWithTheSameY keys its dictionary.
        /// </summary>
        void Calculate_Kxy_forEveryPile(UkladPali set)
        {
            double n0 = set.Return_n0(crossSectionType, fi, B, H);
            double kappa = Give_Kappa_coef(set);

            bool foundRowsWithTheSameY;
            List<RzadPali> RowsWithTheSameY;
            Dictionary<double, List<RzadPali>> rowsOfPilesWithTheSameY;

            foundRowsWithTheSameY = set.CheckIfThereAreRowsWithTheSameY(set.rowsOfPiles_mF, out rowsOfPilesWithTheSameY);
            foreach (RzadPali row in set.rowsOfPiles_mF)
            {
                RowsWithTheSameY = foundRowsWithTheSameY ? rowsOfPilesWithTheSameY[Math.Round(row.Y, 2)] : null;
                foreach (Pal pile in row.piles)
                {
                    Calculate_Kxy_inSinglePile(set, row, pile, CzescFund.mF, n0, kappa, RowsWithTheSameY);
                } //pile
            }//row
            if (fundPlate.fundType == TypFund.ceowy)
            {
                if (set.rowsOfPiles_cL != null)
                {
                    foundRowsWithTheSameY = set.CheckIfThereAreRowsWithTheSameY(set.rowsOfPiles_cL, out rowsOfPilesWithTheSameY);
                    foreach (RzadPali row in set.rowsOfPiles_cL)
                    {
                        RowsWithTheSameY = foundRowsWithTheSameY ? rowsOfPilesWithTheSameY[Math.Round(row.Y, 2)] : null;
                        foreach (Pal pile in row.piles)
                        {
                        } //pile
                    }//row
                }
                if (set.rowsOfPiles_cP != null)
                {
                    foundRowsWithTheSameY = set.CheckIfThereAreRowsWithTheSameY(set.rowsOfPiles_cP, out rowsOfPilesWithTheSameY);
                    foreach (RzadPali row in set.rowsOfPiles_cP)
                    {
                        RowsWithTheSameY = foundRowsWithTheSameY ? rowsOfPilesWithTheSameY[Math.Round(row.Y, 2)] : null;
                        foreach (Pal pile in row.piles)
                        {
                        } //pile
                    }//row
                }
            }//if
        }

        /// <summary>
        /// Bs and Hs are the plan sizes, both equal to fi for a round section. Return_n1 is
        /// evaluated with Bs, then Hs, and Return_n2 with Hs, then Bs, each for the direction
        /// chosen by the bool.
        /// </summary>
        void Calculate_Kxy_inSinglePile(UkladPali set, RzadPali row, Pal pile, CzescFund fpart, double n0, double kappa, List<RzadPali> rowsYs)
        {
            double n1, n2, Bs, Hs;
            if (crossSectionType == TypPrzekrPopPala.okragly)
            {
                Bs = fi;
                Hs = fi;
            }
            else
            {
                Bs = B;
                Hs = H;
            }


            n1 = set.Return_n1(pile, row, fundPlate, fpart, true, Bs, rowsYs);

            n2 = set.Return_n1(pile, row, fundPlate, fpart, false, Hs, rowsYs);

            n1 = set.Return_n2(pile, row, fundPlate, fpart, true, Hs, rowsYs);

            n2 = set.Return_n2(pile, row, fundPlate, fpart, false, Bs, rowsYs);
        }

        /// <summary>
        /// Fills knot springs for main-part piles from BCdata instead of the soil profile.
        /// pilesKnotsData is indexed by the pile's position within its row, and by a data index
        /// that skips the extra hinge knot: with a hinged connection, knot 1 gets zeros and ii is
        /// set back so that knot 2 reads entry 1. Each knot gets kx, its resistance kx·Ddop and kz,
        /// all to 1 decimal, with the Y values set to 0.
        /// </summary>
        void set_kx_kz_Rx_BC(BestCADdata BCdata, UkladPali set)
        {
            bool considerKzInclined = true;
            {
                foreach (RzadPali row in set.rowsOfPiles_mF)
                {
                    int i = 0;
                    foreach (Pal pile in row.piles)
                    {
                        pile.knotsKxyzRgrData = new Dictionary<int, Pal.kxyzRgrData>();
                        int j = 0;
                        int ii = 0;
                        foreach (Wezel3D knot in pile.MESknots.listaWezlow3D)
                        {
                            if (BCdata.pileConnection == PolaczeniePala.przegub && j == 1)
                            {
                                pile.knotsKxyzRgrData.Add(knot.Nr, new Pal.kxyzRgrData(0, 0, 0, 0, 0));
                                ii = j - 1;
                            }
                            else
                            {
                                BestCADdata.pileKnots pk = BCdata.pilesKnotsData[i][ii];
                                double kx = Math.Round(pk.Kx, 1);
                                double rx = Math.Round(kx * pk.Ddop, 1);
                                double kz = Math.Round(pk.Kz, 1);
                                pile.knotsKxyzRgrData.Add(knot.Nr, new Pal.kxyzRgrData(0, kx, 0, rx, kz));
                            }
                            ii++;

                            j++;
                        }

                        i++;
                        if(considerKzInclined) 
                            modifyKxKzToGCS_ifPileInclined(pile, pile.MESknots.listaWezlow3D.Last().Nr);
                    }
                }
            }

        }

        /// <summary>
        /// Only alfaY is considered. The tip's kz becomes kz·cos, to 1 decimal. kz·sin is added to
        /// kx, but only when kx is already nonzero. kz is then kept at or above -1. Example: alfaY
        /// = 20° and kz = 100 give kz = 94.0 and, with a nonzero kx, kx += 34.2.
        /// </summary>
        void modifyKxKzToGCS_ifPileInclined(Pal pile, int knotNr)
        {
            if (pile.alfaY != 0)
            {
                double alfaY = pile.alfaY * Math.PI / 180;
                double sina = Math.Abs(Math.Sin(alfaY));
                double cosa = Math.Abs(Math.Cos(alfaY));
                double kxlok = 0;
                double kzkoniec = pile.knotsKxyzRgrData[knotNr].kz;



                if (kzkoniec != 0)
                {
                    pile.knotsKxyzRgrData[knotNr].kz = Math.Round(kzkoniec * cosa, 1);
                    kxlok = kzkoniec * sina;
                }
                if (pile.knotsKxyzRgrData[knotNr].kx != 0)
                {
                    pile.knotsKxyzRgrData[knotNr].kx += Math.Round(kxlok, 1);
                }


                if (pile.knotsKxyzRgrData[knotNr].kz < -1)
                    pile.knotsKxyzRgrData[knotNr].kz = -1;


            }
        }
        /// <summary>
        /// Returns the Z of the pile tip, with the head at 0. A vertical pile gives -L, and a
        /// single tilt gives -L·cos; for example, L = 10 and alfaX = 30° give -8.66. With both
        /// angles, the unit vector (0, 0, -1) is rotated by alfaX about X and then by alfaY about Z
        /// (the right-most matrix acts first), scaled by L, and its Z is taken.
        /// </summary>
        double GetPileBottomZ(Pal pal)
        {
            if (pal.alfaY == 0 && pal.alfaX == 0)
                return -pal.L;
            else if (pal.alfaX != 0 && pal.alfaY == 0)
            {
                double cos = Math.Cos(pal.alfaX * Math.PI / 180);
                return -pal.L * cos;
            }
            else if (pal.alfaY != 0 && pal.alfaX == 0)
            {
                double cos = Math.Cos(pal.alfaY * Math.PI / 180);
                return -pal.L * cos;
            }
            else if (pal.alfaY != 0 && pal.alfaX != 0)
            {
                CDMWektor3D z = new CDMWektor3D(0, 0, -1);
                LC_Matrix.Matrix mz = new LC_Matrix.Matrix(new double[,] { { z.X }, { z.Y }, { z.Z }, { 1 } });
                LC_Matrix.Matrix mobrx = FO.MacierzObrotuXglob(pal.alfaX * Math.PI / 180);
                LC_Matrix.Matrix mobry = FO.MacierzObrotuZglob(pal.alfaY * Math.PI / 180);
                //Obracamy wektor z o kat alfaX
                LC_Matrix.Matrix P2 = mobry *mobrx* mz;

                CDMWektor3D P3 = new CDMWektor3D(P2.Data[0, 0], P2.Data[1, 0], P2.Data[2, 0]);
                CDMPunkt pkt = new CDMPunkt() + P3 * pal.L;
                return pkt.Z;
            }
            return 0;
        }

        /// <summary>
        /// Returns, per set name, the piles whose tip reaches or passes the bottom z2 of the last
        /// soil layer, or null when none does. It reads each set's listOfPiles, so those lists must
        /// be populated.
        /// </summary>
        public Dictionary<string, List<string>> IsBottomSoilLayerLevelOK()
        {
            Dictionary<string, List<string>> piles = new Dictionary<string, List<string>>();
            double Zbottom = PG.soilLayers.ToList().Last().z2;

            foreach (UkladPali set in pilesSets)
            {
                List<string> pilesWithproblems = new List<string>();
                foreach (Pal pal in set.listOfPiles.Values)
                {
                    double Zsoil = GetPileBottomZ(pal);
                    if (Zsoil <= Zbottom) pilesWithproblems.Add(pal.name);
                }
                if (pilesWithproblems.Count > 0) piles.Add(set.name, pilesWithproblems);
            }
            if (piles.Count > 0) return piles;
            else return null;
        }
        /// <summary>
        /// Returns, per set name, the piles whose centre lies outside the plate outline
        /// fundPlate.kp, or null when all are inside; points on the outline count as inside. Arm
        /// piles are held in arm-local coordinates, so they are shifted into plate coordinates
        /// first.
        /// </summary>
        public Dictionary<string, List<string>> ArePilesInsideFundArea()
        {
            Dictionary<string, List<string>> namesAndPiles = new Dictionary<string, List<string>>();
            {
                CDMKolekcjaPunktow kp_fund = fundPlate.kp;

                foreach (UkladPali set in pilesSets)
                {
                    List<String> pilesNames = new List<String>();
                    {
                        foreach (RzadPali rowPil in set.rowsOfPiles_mF)
                        {
                            foreach (Pal pal in rowPil.piles)
                            {
                                CDMPunkt x = new CDMPunkt(pal.wspX, pal.wspY);
                                bool lezyNaGranicy = false;
                                bool lezyWewnatrz = CDM.CzyPunktLezyWewnatrzPoligonu(kp_fund, x, 3, ref lezyNaGranicy);

                                if (lezyWewnatrz || (!lezyWewnatrz && lezyNaGranicy))
                                {
                                }
                                else
                                {
                                    pilesNames.Add(pal.name);
                                }
                            }
                        }//end foreach

                        if (fundPlate.fundType == TypFund.ceowy)
                        {
                            // The left-arm origin sits at (B / tan(angle), B), and the right arm
                            // is shifted further along X by L - cP_L. DrawPiles uses the same
                            // offsets.
                            double Ytranslation = fundPlate.B;
                            double twCzVsX_translation = fundPlate.B / Math.Tan(fundPlate.fundAngleRad);

                            foreach (RzadPali rowPil in set.rowsOfPiles_cL)
                            {
                                foreach (Pal pal in rowPil.piles)
                                {
                                    CDMPunkt x = new CDMPunkt(pal.wspX + twCzVsX_translation, pal.wspY + Ytranslation);
                                    bool lezyNaGranicy = false;
                                    bool lezyWewnatrz = CDM.CzyPunktLezyWewnatrzPoligonu(kp_fund, x, 3, ref lezyNaGranicy);

                                    if (lezyWewnatrz || (!lezyWewnatrz && lezyNaGranicy))
                                    {
                                    }
                                    else { pilesNames.Add(pal.name); }
                                }	// end  foreach  Pal pal
                            }

                            twCzVsX_translation += fundPlate.L - fundPlate.cP_L;
                            foreach (RzadPali rowPil in set.rowsOfPiles_cP)
                            {
                                foreach (Pal pal in rowPil.piles)
                                {
                                    CDMPunkt x = new CDMPunkt(pal.wspX + twCzVsX_translation, pal.wspY + Ytranslation);
                                    bool lezyNaGranicy = false;
                                    bool lezyWewnatrz = CDM.CzyPunktLezyWewnatrzPoligonu(kp_fund, x, 3, ref lezyNaGranicy);

                                    if (lezyWewnatrz || (!lezyWewnatrz && lezyNaGranicy))
                                    {
                                    }
                                    else { pilesNames.Add(pal.name); }
                                }	// end  foreach  Pal pal
                            }

                        }
                    }

                    if (pilesNames.Count > 0)
                        namesAndPiles.Add(set.name, pilesNames);
                }//end foreach
            }

            if (namesAndPiles.Count > 0) return namesAndPiles;

            return null;
        }

        /// <summary>
        /// True when every load outline from ManPO lies wholly inside the plate outline. With no
        /// load outlines, it is true.
        /// </summary>
        public bool IsLoadAreaCorrect()
        {
            List<CDMKolekcjaPunktow> obwoduOb = ManPO.GiveListOfLoadPC();
            CDMKolekcjaPunktow kp_fund = fundPlate.kp;

            foreach (CDMKolekcjaPunktow kpObciazenia in obwoduOb)
            {
                if (!CDM.CzyPoligonAwCalosciLezyWewnatrzPoligonuB(kpObciazenia, kp_fund, 3))
                return false;
            }
            return true;//wszystkie poligony sa w poligonie
        }

        /// <summary>
        /// Rebuilds RezultatyMES with one model per set; with allNew false, nothing happens. Each
        /// entry is added before the support springs are calculated, because inclined piles read
        /// that set's model. It also totals each set's pile lengths from listOfPiles.
        /// </summary>
        public void CreateModelFEM(bool allNew = true)
        {
            if (allNew)
            {
                RezultatyMES = new Dictionary<int, DaneMES>();
                foreach (UkladPali pS in pilesSets)
                {

                    fundPlate.PopulateMESdictionaries(pS.nr);
                    KreatorModelu kreator = new KreatorModelu(this, pS);

                    RezultatyMES.Add(pS.nr, new DaneMES { kreator = kreator });

                    calculate_kxy_kz_Rxygr_inPilesSupports(pS);
                    kreator.AddSupports(pS, PG);
                    pS.totalPilesLenght = 0;
                    foreach (KeyValuePair<string, Pal> pair in pS.listOfPiles)
                    {
                        pS.totalPilesLenght += pair.Value.L;
                    }
                }
            }
        }

        /// <summary>
        /// BCdata path: only the first set is modelled, with springs from set_kx_kz_Rx_BC.
        /// </summary>
        public void CreateModelFEM(BestCADdata BCdata)
        {
            RezultatyMES = new Dictionary<int, DaneMES>();
            UkladPali pS = pilesSets[0];


            fundPlate.PopulateMESdictionaries(pS.nr);
            KreatorModelu kreator = new KreatorModelu(BCdata, this, pS);

            RezultatyMES.Add(pS.nr, new DaneMES { kreator = kreator });

            set_kx_kz_Rx_BC(BCdata, pS);
            kreator.AddSupports_BC(pS, PG, BCdata);
        }

        /// <summary>
        /// Runs on the worker thread. For each active set it uses the model built by CreateModelFEM
        /// and clears final supports left by a previous run. It adds loads: ordinary dead and
        /// applied loads, or the BCdata variant based on the first pile. When more than one load
        /// case is active, it prepares final supports per load case. It then solves through
        /// ManagerMES, which receives the flag by ref and can set it to stop. Combined results are
        /// rebuilt only when nothing was interrupted.
        /// </summary>
        void ObliczRusztPalowy(ref bool czyPrzerwanoObl)
        {
            foreach (UkladPali pS in pilesSets)
            {
                if (pS.isActive)
                {
                    KreatorModelu kreator = RezultatyMES[pS.nr].kreator;

                    if (RezultatyMES[pS.nr].wynikiMES != null)
                        pS.ResetMESfinalSupports();

                    if (BCdata == null)
                    {
                        ManPO.AddAllLoadsOfActiveLoadCases(kreator);
                        ManPO.AddPilesDeadLoadToLoadCases(pS, ManPO.activeLoadCases);
                        ManPO.AddFundDeadLoadToLoadCases(ManPO.activeLoadCases);
                        ManPO.AddSoilDeadLoadOnFundToLoadCases(ManPO.activeLoadCases);
                    }
                    else
                    {
                        ManPO.AddAllLoads_BC(kreator, pS.listOfPiles.Values.ToList()[0], BCdata);
                    }

                    if (ManPO.activeLoadCases.Count > 1)
                    {
                        pS.populateMESfinalSupportsForAllLoadCases(ManPO.activeLoadCases);
                    }

                    RezultatyMES[pS.nr].kolPrzypObc = ManPO.activeLoadCases;
                    bool podBezposrednio = (BCdata == null) ? false : true;
                    ManagerMES managerMES = new ManagerMES(pS.nr, PG.analysisType, kreator, ManPO.activeLoadCases, this, worker, podBezposrednio, ref czyPrzerwanoObl);

                    RezultatyMES[pS.nr].wynikiMES = managerMES.Wyniki_MES;
                    RezultatyMES[pS.nr].kolSilowniDlaPrzypObc = managerMES.KolSilowniDlaPrzypObc;
                }
            }
            if (!czyPrzerwanoObl)
                combRes = new CombRes(this);
        }

        /// <summary>
        /// Per-set FEM bundle: the model builder, the load cases used, the solution and the
        /// per-load-case structure results.
        /// </summary>
        [Serializable]
        public class DaneMES
        {
            public KreatorModelu kreator { get; set; }

            public ObservableCollection<PrzypadekObc> kolPrzypObc { get; set; }
            public WynikiMES wynikiMES { get; set; }
            public Dictionary<int, Silownia> kolSilowniDlaPrzypObc { get; set; }
        }

        /// <summary>
        /// Unsubscribing before subscribing keeps exactly one handler per row however often this
        /// runs, so it can be called after every row addition and after deserialization. Main-part
        /// row lists must exist; arm lists may be null.
        /// </summary>
        private void applyDrawingActionsToRows()
        {
            foreach (UkladPali uklad in pilesSets)
            {
                foreach (RzadPali rp in uklad.rowsOfPiles_mF)
                {
                    rp.RowDataToDrawChanged -= RowsDataToDrawChanged;
                    rp.RowDataToDrawChanged += RowsDataToDrawChanged;
                }
                if (uklad.rowsOfPiles_cL != null)
                    foreach (RzadPali rp in uklad.rowsOfPiles_cL)
                    {
                        rp.RowDataToDrawChanged -= RowsDataToDrawChanged;
                        rp.RowDataToDrawChanged += RowsDataToDrawChanged;
                    }
                if (uklad.rowsOfPiles_cP != null)
                    foreach (RzadPali rp in uklad.rowsOfPiles_cP)
                    {
                        rp.RowDataToDrawChanged -= RowsDataToDrawChanged;
                        rp.RowDataToDrawChanged += RowsDataToDrawChanged;
                    }
            }
        }
        /// <summary>
        /// Keeps currentSet consistent when its main-part row list changes; it works on currentSet,
        /// not on sender. A removal renumbers rows and piles and rebuilds the pile list. An
        /// addition also gives the new row the plate angle and its starting data and hooks its
        /// redraw event. Any other action only triggers the redraw.
        /// </summary>
        public void rows_mF_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                currentSet.ResetRowsNumbers();
                currentSet.setPileNumbers();
                currentSet.populateListOfPiles();
            }
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                currentSet.ResetRowsNumbers();
                currentSet.passFundAngleToSingleRow(CzescFund.mF, e.NewStartingIndex, fundPlate.fundAngle);
                currentSet.setNewAddedRowData(CzescFund.mF, e.NewStartingIndex);
                currentSet.setPileNumbers();
                currentSet.populateListOfPiles();
                applyDrawingActionsToRows();
            }
            OnElemDoRysPropertyChanged();
        }
        /// <summary>
        /// Same as rows_mF_CollectionChanged, for left-arm rows.
        /// </summary>
        public void rows_cL_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                currentSet.ResetRowsNumbers();
                currentSet.setPileNumbers();
                currentSet.populateListOfPiles();
            }
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                currentSet.ResetRowsNumbers();
                currentSet.passFundAngleToSingleRow(CzescFund.cL, e.NewStartingIndex, fundPlate.fundAngle);
                currentSet.setNewAddedRowData(CzescFund.cL, e.NewStartingIndex);
                currentSet.setPileNumbers();
                currentSet.populateListOfPiles();
                applyDrawingActionsToRows();
            }
            OnElemDoRysPropertyChanged();
        }
        /// <summary>
        /// Same as rows_mF_CollectionChanged, for right-arm rows.
        /// </summary>
        public void rows_cP_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                currentSet.ResetRowsNumbers();
                currentSet.setPileNumbers();
                currentSet.populateListOfPiles();
            }
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                currentSet.ResetRowsNumbers();
                currentSet.passFundAngleToSingleRow(CzescFund.cP, e.NewStartingIndex, fundPlate.fundAngle);
                currentSet.setNewAddedRowData(CzescFund.cP, e.NewStartingIndex);
                currentSet.setPileNumbers();
                currentSet.populateListOfPiles();
                applyDrawingActionsToRows();
            }
            OnElemDoRysPropertyChanged();
        }

        /// <summary>
        /// A removal renumbers the sets 1, 2, 3 and onward in list order. An added set gets the
        /// previous set's nr plus one (1 when it is alone) and a translated numbered name. If its
        /// type differs from the plate's, it is switched to the plate's type with fresh arm rows.
        /// It then receives the plate angle and the redraw hook.
        /// </summary>
        public void pilesSets_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                int tym = 1;
                foreach (UkladPali uklad in pilesSets)
                {
                    uklad.nr = tym;
                    tym++;
                }
            }
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                int newNr = pilesSets.Count > 1 ? pilesSets[e.NewStartingIndex - 1].nr + 1 : 1;
                pilesSets[e.NewStartingIndex].nr = newNr;
                pilesSets[e.NewStartingIndex].name = TranslationSource.DDD("c_addPileSet") + Convert.ToString(newNr);
                if (pilesSets[e.NewStartingIndex].fundType != fundPlate.fundType)
                {
                    pilesSets[e.NewStartingIndex].fundType = fundPlate.fundType;
                    pilesSets[e.NewStartingIndex].InitializeStartRowsInCfundParts(fundPlate.fundAngle);
                }
                pilesSets[e.NewStartingIndex].passFundAngleToAllRows(fundPlate.fundAngle);
                applyDrawingActionsToRows();
            }
        }


        /// <summary>
        /// Plan view of currentSet: main-part piles always, arm piles only for a C-shaped plate.
        /// </summary>
        public ElementyDoNarysowania DrawPiles(int canvasH, int canvasW, Jednostki jedn, Skala skala, Nawigator nawi)
        {
            ElementyDoNarysowania elem = new ElementyDoNarysowania(canvasH, canvasW, 0.5, 0.5, jedn, skala);
            if (currentSet != null)
            {
                DrawPiles(elem, currentSet.rowsOfPiles_mF, true, false);
                if (fundPlate.fundType == TypFund.ceowy)
                {
                    if (currentSet.rowsOfPiles_cL != null)
                    {
                        DrawPiles(elem, currentSet.rowsOfPiles_cL, false, true);
                    }

                    if (currentSet.rowsOfPiles_cP != null)
                    {
                        DrawPiles(elem, currentSet.rowsOfPiles_cP, false, false);
                    }
                }
            }
            return elem;
        }

        /// <summary>
        /// Y is negated for drawing. Arm rows are moved further by -B in Y and by the same X
        /// offsets as in ArePilesInsideFundArea. Round piles are drawn as circles of radius fi/2,
        /// and rectangular ones as H along X by B along Y; each is labelled with its name.
        /// </summary>
        void DrawPiles(ElementyDoNarysowania elem, ObservableCollection<RzadPali> rowPilesList,
            bool mainFund, bool leftCfundPart)
        {
            SolidColorBrush brush;
            double Y, X0;
            double odlOrobek = 50;
            double odlNazwa = 20;
            foreach (RzadPali row in rowPilesList)
            {
                Y = mainFund ? -row.Y : -fundPlate.B - row.Y;
                if (mainFund) X0 = 0;
                else
                {
                    double twCzVsX_translation = fundPlate.B / Math.Tan(fundPlate.fundAngleRad);
                    X0 = leftCfundPart ? twCzVsX_translation : twCzVsX_translation + fundPlate.L - fundPlate.cP_L;
                }
                foreach (Pal pile in row.piles)
                {
                    double X = pile.wspX + X0;
                    brush = GivePileColor(row, pile);
                    CDMPunkt cDMPunkt = new CDMPunkt(X, Y);
                    if (crossSectionType == TypPrzekrPopPala.okragly)
                    {
                        elem.DodajCircle(cDMPunkt, 0.5 * fi, brush, Brushes.Black, 1, 1, 2, "");
                    }
                    else
                    {
                        CDMKolekcjaPunktow kp = DajKpProstokat(cDMPunkt, H, B);
                        elem.DodajPoligon(kp, brush, Brushes.Black, 1, 1, 2, false, false);
                    }
                    elem.DodajTekst1(cDMPunkt.PolarG(0.5 * odlNazwa / elem.Mnoznik, false, ""), Brushes.Gray,
                      Brushes.Transparent, Brushes.Transparent, 1, 14, pile.name, odlOrobek, odlNazwa, 0, 0, System.Windows.HorizontalAlignment.Center, System.Windows.VerticalAlignment.Center, 2);
                }
            }
        }
        /// <summary>
        /// Compares by number. A pile matching currentPile.nr gets the active colour, and other
        /// piles in a row numbered like currentRow get the row colour. Everything else gets the
        /// inactive colour, which is also used when nothing is selected.
        /// </summary>
        SolidColorBrush GivePileColor(RzadPali row, Pal pile)
        {
            if (currentRow != null && currentPile != null)
            {
                if (pile.nr == currentPile.nr) return Opcje.kolorAktywnegoPala;
                else
                {
                    if (row.nr == currentRow.nr) return Opcje.kolorAktywnegoRzedu;
                    else return Opcje.kolorNieaktywnychPali;
                }
            }
            return Opcje.kolorNieaktywnychPali;
        }

        /// <summary>
        /// Corners are listed top-left, bottom-left, bottom-right, top-right around srodek. b is
        /// the width along X and h the height along Y.
        /// </summary>
        CDMKolekcjaPunktow DajKpProstokat(CDMPunkt srodek, double b, double h)
        {
            CDMKolekcjaPunktow kp = new CDMKolekcjaPunktow();
            CDMPunkt P1 = new CDMPunkt(srodek.X - 0.5 * b, srodek.Y + 0.5 * h);
            CDMPunkt P2 = new CDMPunkt(srodek.X - 0.5 * b, srodek.Y - 0.5 * h);
            CDMPunkt P3 = new CDMPunkt(srodek.X + 0.5 * b, srodek.Y - 0.5 * h);
            CDMPunkt P4 = new CDMPunkt(srodek.X + 0.5 * b, srodek.Y + 0.5 * h);
            kp.Add(P1);
            kp.Add(P2);
            kp.Add(P3);
            kp.Add(P4);
            return kp;
        }
        /// <summary>
        /// Starts DoWork on a BackgroundWorker and blocks the caller until it finishes. Meanwhile
        /// it keeps running an empty background-priority dispatcher operation, so queued UI work,
        /// such as the label updates from AktualizujOknoObliczen, is still processed. Listeners are
        /// told the main window is locked before the start.
        /// </summary>
        public void UruchomObliczeniaMESwOsobnymWatku(CalcWindow calcWin)
        {
            this.calcWin = calcWin;
            worker = new BackgroundWorker();
            calcWin.bw = worker;
            worker.WorkerSupportsCancellation = true;
            worker.WorkerReportsProgress = true;
            worker.DoWork += DoWork;
            ObliczeniaPropertyChanged(true, false);
            this.worker.RunWorkerAsync();
            worker.RunWorkerCompleted += worker_RunWorkerCompleted;
            while (this.worker.IsBusy)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { })); // refresh gui stuff
            }
        }

        /// <summary>
        /// The flag is still false at the first check. An interruption reported by
        /// ObliczRusztPalowy marks the run as cancelled.
        /// </summary>
        void DoWork(object sender, DoWorkEventArgs e)
        {
            bool czyPrzerwanoObl = false;

            AktualizujOknoObliczen(1, TranslationSource.DDD("c_fundCalc"));
            if (czyPrzerwanoObl)
            {
                e.Cancel = true;
                return;
            }
            AktualizujOknoObliczen(1, TranslationSource.DDD("c_fundCalc"));

            ObliczRusztPalowy(ref czyPrzerwanoObl);

            if (czyPrzerwanoObl)
            {
                e.Cancel = true;
                return;
            }
        }
        /// <summary>
        /// Detaches both handlers and disposes the worker, then reports the outcome. Cancel and
        /// error show a message and report results as not current; only success passes true as the
        /// second argument.
        /// </summary>
        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            worker.RunWorkerCompleted -= worker_RunWorkerCompleted;
            worker.DoWork -= DoWork;
            worker.Dispose();
            GC.Collect();

            if (e.Cancelled)
            {
                MessageBox.Show(TranslationSource.DDD("c_fundCalcCanceled"));
                ObliczeniaPropertyChanged(false, false);
            }
            else if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message);
                ObliczeniaPropertyChanged(false, false);
            }
            else
                ObliczeniaPropertyChanged(false, true);
        }
        /// <summary>
        /// Sets one of three labels on calcWin through its Dispatcher, so it can be called from the
        /// worker thread; other nrInfo values do nothing. Invoke waits until the label has been
        /// updated.
        /// </summary>
        public void AktualizujOknoObliczen(int nrInfo, string tekst)
        {
            switch (nrInfo)
            {
                case 1:
                    calcWin.Dispatcher.Invoke(DispatcherPriority.Normal,
                (Action)(() =>
                {
                    calcWin.LabelInfo1.Content = tekst;
                }));
                    break;
                case 2:
                    calcWin.Dispatcher.Invoke(DispatcherPriority.Normal,
(Action)(() =>
{
    calcWin.LabelInfo2.Content = tekst;
}));
                    break;
                case 3:
                    calcWin.Dispatcher.Invoke(DispatcherPriority.Normal,
(Action)(() =>
{
    calcWin.LabelInfo3.Content = tekst;
}));
                    break;
            }
        }


        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
        }

        /// <summary>
        /// Restores what serialization does not keep: ManPO's back reference to this object, the
        /// plate event subscription (removed first so it is never doubled), and the row redraw
        /// hooks.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            ManPO.UP = this;
            fundPlate.FundTypeOrAngleChanged -= InformPileSetsThatFundTypeOrAngleChanged;
            fundPlate.FundTypeOrAngleChanged += InformPileSetsThatFundTypeOrAngleChanged;
            applyDrawingActionsToRows();
        }

        /// <summary>
        /// Replaces all sets with those from ExchangeData. firstStart is raised for the import so
        /// setters don't notify, and the section becomes round with fi rounded to 2 decimals. Rows
        /// with 0 ≤ Y ≤ B go to the main part. For a C-shaped plate the others go to the arms with
        /// Y negated; for any other plate they are dropped. Rows get consecutive numbers across all
        /// parts of a set, together with the value defH.
        /// </summary>
        public void SetImportedDataFromBA(ExchangeData data)
        {
            fundPlate.SetImportedFromBAdata(data);
            firstStart = true;
            pilesSets.Clear();
            crossSectionType = TypPrzekrPopPala.okragly;
            fi = Math.Round(data.pilesData.fi, 2);
            TypFund fundType = fundPlate.fundType;
            double B = data.fundData.B;
            double defH = 6;
            double angle = data.fundData.angle;
            int i = 1;
            foreach (PilesSetData psd in data.pilesData.listOfSets)
            {
                UkladPali us = new UkladPali(i, fundType);
                int j = 1;
                for (int ii = 0; ii < psd.listOfRows.Count; ii++)
                {
                    PilesRowData prd = psd.listOfRows[ii];

                    if (prd.Y <= B && prd.Y >= 0)
                    {
                        RzadPali rzadPali = new RzadPali(j, prd.X0, prd.Y, prd.dX, prd.nrOfPiles, defH, angle);
                        us.rowsOfPiles_mF.Add(rzadPali);
                        j++;
                    }
                    else if (fundType == TypFund.ceowy)
                    {
                        // A two-pile row reaching from the left arm to the right arm is split into
                        // one pile per arm. Example: L = 10, cP_L = 3, cL_L = 3, X0 = 1 and dX = 8
                        // satisfy 1 ≤ 3 and 9 ≥ 7. The left arm then gets a pile at 1, and the
                        // right arm one at 9 - 7 = 2.
                        if (prd.nrOfPiles == 2 && prd.X0 <= fundPlate.cL_L &&
                            (prd.X0 + prd.dX) >= (fundPlate.L - fundPlate.cP_L))
                        {
                            RzadPali rzadPali = new RzadPali(j, prd.X0, -prd.Y, 1, 1, defH, angle);
                            us.rowsOfPiles_cL.Add(rzadPali);
                            j++;
                            double x0_cP = (prd.X0 + prd.dX) - (fundPlate.L - fundPlate.cP_L);
                            RzadPali rzadPali2 = new RzadPali(j, x0_cP, -prd.Y, 1, 1, defH, angle);
                            us.rowsOfPiles_cP.Add(rzadPali2);
                            j++;
                        }
                        else if (prd.X0 <= fundPlate.cL_L)
                        {
                            RzadPali rzadPali = new RzadPali(j, prd.X0, -prd.Y, prd.dX, prd.nrOfPiles, defH, angle);
                            us.rowsOfPiles_cL.Add(rzadPali);
                            j++;
                        }
                        else
                        {
                            // Right-arm X is measured from the arm's start at L - cP_L; for
                            // example, L = 10, cP_L = 3 and X0 = 8 give 1.
                            double x0_cP = prd.X0 - (fundPlate.L - fundPlate.cP_L);
                            RzadPali rzadPali = new RzadPali(j, x0_cP, -prd.Y, prd.dX, prd.nrOfPiles, defH, angle);
                            us.rowsOfPiles_cP.Add(rzadPali);
                            j++;
                        }
                    }




                }
                us.setPileNumbers();
                us.populateListOfPiles();
                pilesSets.Add(us);
                i++;
            }
            // Selects the first imported set, which cascades to its first row and pile.
            indexCurrentSet = 0;
            firstStart = false;
        }
    }
}
