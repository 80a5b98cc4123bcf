/*
 * Holds the load input for a pile-grid model: the load application mode, the size and placement of
 * the load area, two soil surcharge bands, partial factors, self-weight switches, and one list of
 * load cases per mode. Each input setter raises PropertyChanged and a redraw event. Outside
 * construction it also brackets the change with InformMWDataChanged(false, …) before and (true, …)
 * after. Selection runs as a chain: assigning activeLoadCases resets indexCurrentCase, which picks
 * activeCase, which resets indexCurrentSetOfForces, which picks activeSetOfForces. For analysis,
 * AddAllLoadsOfActiveLoadCases dispatches by mode and passes computed load polygons to each active
 * case, and the Add…DeadLoad methods add self-weight. DajElemDoNarysowObc builds the drawing and
 * also stores the soil polygons that AddSoilDeadLoadOnFundToLoadCases later loads, so the drawing
 * must be built before soil self-weight can be added.
 */
using LC_CDM;
using LC_Szkicowniki;
using RusztPalowy.ModelMES;
using RusztPalowy.Podpora;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace RusztPalowy
{
    /// <summary>
    /// Marked for binary serialization; every event's backing field carries [field: NonSerialized],
    /// so subscribers are not written out with the data.
    /// </summary>
    [Serializable]
    public class ManagerPrzypObc : INotifyPropertyChanged, IDataErrorInfo
    {
        #region Properties
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        /// <summary>
        /// The pile structure whose plate geometry (fundPlate), pile cross-section and materials
        /// are read by validation, load-area construction and the self-weight methods.
        /// </summary>
        public Podpora.UstrojPalowy UP;

        /// <summary>
        /// True only while CreateNewLoadCasesFromClipBoard fills a list, so
        /// loadCases_CollectionChanged neither renumbers nor renames the added rows nor appends
        /// extra force sets to them.
        /// </summary>
        bool importMode;

        /// <summary>
        /// Raised by setters of values that affect the drawing; the argument's czyWysrodkowac flag
        /// is true only when the load mode changes.
        /// </summary>
        [field:NonSerialized]
        public event EventHandler<KreslarzEventArgs> ElemDoRysPropertyChanged;
        /// <summary>
        /// Stays silent while firstStart is set, so the default values assigned in the constructors
        /// do not trigger redraws.
        /// </summary>
        protected virtual void OnElemDoRysPropertyChanged(bool czyWysrodkowac = false)
        {
            if (ElemDoRysPropertyChanged != null && !firstStart)
            {
                ElemDoRysPropertyChanged(this, new KreslarzEventArgs { czyWysrodkowac = czyWysrodkowac });
            }
        }

        /// <summary>
        /// Setters raise this with false as the first argument before a value is applied and with
        /// true after it, but only once construction has finished; the empty delegate lets it be
        /// invoked without a null check.
        /// </summary>
        [field: NonSerialized]
        public event Action<bool, bool> InformMWDataChanged = delegate { };

        /// <summary>
        /// Raised whenever activeLoadCases is reassigned, after the selection indices have been
        /// reset.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler activeLoadCasesChanged;
        protected virtual void OnActiveLoadCasesChanged()
        {
            if (activeLoadCasesChanged != null) 
            {
                activeLoadCasesChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters call NotifyChange()
        /// without arguments.
        /// </summary>
        private void NotifyChange([CallerMemberName] string propertyChange = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyChange));
        }

        /// <summary>
        /// True only inside the constructors, each of which clears it at the end. It gates
        /// InformMWDataChanged, the redraw event, the switch of activeLoadCases in the mode setter
        /// and the force-set resync in pilarsNr.
        /// </summary>
        private bool firstStart = true;

        /// <summary>
        /// Selects both which list in LoadCases is active and how the load area is built: at the
        /// plate centroid, as a wall strip, or as a row of pier areas.
        /// </summary>
        private SposobObc _wayOfLoadApp;

        /// <summary>
        /// Width of the load area; used both for the rectangles built here and as an argument to
        /// the case-level AddLoads_* methods.
        /// </summary>
        private double _B;
        private double _H;
        /// <summary>
        /// Rotation of the scFund load area. The drawing converts it with CDM.Deg_Rad, so it is in
        /// degrees, and the validator accepts 0 to 45.
        /// </summary>
        private double _angle;
        /// <summary>
        /// B0 and H0 place the korpus and filary areas relative to the plate's sloped edge; see
        /// CalculateLoadPointsCollection.
        /// </summary>
        private double _B0;
        private double _H0;

        /// <summary>
        /// Spacing between successive pier areas in filary mode; area k is a copy of the first one
        /// shifted by k·S.
        /// </summary>
        private double _S;
        /// <summary>
        /// Number of pier areas, and also the number of force sets each case should hold in filary
        /// mode.
        /// </summary>
        private int _pilarsNr;

        /// <summary>
        /// Derived from the mode in the wayOfLoadApp setter: true for filary and korpus, false for
        /// scFund.
        /// </summary>
        private bool _activePilarOrWall;

        /// <summary>
        /// Soil band 1: yd and yg are two y levels bounding the band, in either order because
        /// DrawSoilDeadLoadAreas sorts them. g is the surface load, applied downward and multiplied
        /// by yf_soil. Band 2 below follows the same rule.
        /// </summary>
        private double _soil1yd;
        private double _soil1yg;
        private double _soil1g;
        private double _soil2yd;
        private double _soil2yg;
        private double _soil2g;

        /// <summary>
        /// Soil-load polygons for bands 1 and 2, written as out parameters by DrawSoilDeadLoadAreas
        /// during DajElemDoNarysowObc and read by AddSoilDeadLoadOnFundToLoadCases; null when a
        /// band yields no polygon.
        /// </summary>
        List<CDMKolekcjaPunktow> soilLoadKp_part1;
        List<CDMKolekcjaPunktow> soilLoadKp_part2;

        /// <summary>
        /// Partial factors that multiply the pile, plate and soil self-weights; the validator
        /// accepts 0 to 1.5.
        /// </summary>
        private double _yf_piles;
        private double _yf_fund;
        private double _yf_soil;

        /// <summary>
        /// Switches that decide whether each Add…DeadLoad method adds anything; the fund and soil
        /// switches also change the drawing.
        /// </summary>
        private bool _considerPilesDeadLoad;
        private bool _considerFundDeadLoad;
        private bool _considerSoilDeadLoad;

        /// <summary>
        /// The list from LoadCases that matches the current mode; the UI selection below always
        /// refers to it.
        /// </summary>
        private ObservableCollection<PrzypadekObc> _activeLoadCases;
        private PrzypadekObc _activeCase;
        private int _indexCurrentCase;

        /// <summary>
        /// Force set selected inside activeCase, chosen through indexCurrentSetOfForces.
        /// </summary>
        private ZestawSil _activeSetOfForces;
        private int _indexCurrentSetOfForces;

        private string _unit;
        #endregion

        /// <summary>
        /// Sets defaults for a new model. wayOfLoadApp is assigned before LoadCases exists, which
        /// works only because firstStart keeps the setter from indexing LoadCases. pilarsNr is set
        /// before InitializeLoadCases so the filary seed case gets that count.
        /// </summary>
        public ManagerPrzypObc(Podpora.UstrojPalowy UP)
        {
            this.UP = UP;
            wayOfLoadApp = SposobObc.scFund;

            considerPilesDeadLoad = true;
            considerFundDeadLoad = false;
            considerSoilDeadLoad = false;

            B = 1.0;
            H = 1.0;
            B0 = 0.5;
            H0 = 0.5;
            angle = 0;

            S = 2.0;
            pilarsNr = 2;

            soil1yd = 0;
            soil1yg = 1;
            soil1g = 19;

            soil2yd = 2;
            soil2yg = 4;
            soil2g = 38;

            yf_piles = 1.35;
            yf_fund = 1.35;
            yf_soil = 1.35;

            // Builds the three per-mode lists and selects the scFund one, which cascades down to
            // the first case and its first force set.
            InitializeLoadCases();

            firstStart = false;
        }

        /// <summary>
        /// Builds the manager from imported data. Only the mode and the load cases are set here;
        /// every other input keeps the field defaults of zero and false, since none is assigned.
        /// </summary>
        public ManagerPrzypObc(BestCADdata BCdata, Podpora.UstrojPalowy UP)
        {
            this.UP = UP;
            wayOfLoadApp = SposobObc.scFund;
            InitializeLoadCases(BCdata);
            firstStart = false;
        }

        /// <summary>
        /// Creates one list per mode and seeds each with a case named "P0". The third argument is 1
        /// for the single-area modes and pilarsNr for filary, matching the number of force sets
        /// each mode uses elsewhere.
        /// </summary>
        private void InitializeLoadCases()
        {
            LoadCases = new Dictionary<SposobObc, ObservableCollection<PrzypadekObc>>();
            LoadCases.Add(SposobObc.scFund, new ObservableCollection<PrzypadekObc>());
            LoadCases.Add(SposobObc.filary, new ObservableCollection<PrzypadekObc>());
            LoadCases.Add(SposobObc.korpus, new ObservableCollection<PrzypadekObc>());

            var pcfund = new PrzypadekObc(0, "P0", 1);
            var pcfilary = new PrzypadekObc(0, "P0", pilarsNr);
            var pckorpus = new PrzypadekObc(0, "P0", 1);

            LoadCases[SposobObc.scFund].Add(pcfund);
            LoadCases[SposobObc.filary].Add(pcfilary);
            LoadCases[SposobObc.korpus].Add(pckorpus);

            // Assigning through the property, not the field, resets indexCurrentCase to 0 and
            // raises activeLoadCasesChanged.
            activeLoadCases = LoadCases[wayOfLoadApp];
        }

        /// <summary>
        /// Fills only the scFund list; the filary and korpus lists stay empty. An empty loadsList
        /// leaves the active list empty, so indexCurrentCase becomes -1 and activeCase null.
        /// </summary>
        private void InitializeLoadCases(BestCADdata BCdata)
        {
            //inicjacja przypadków obc z danych importowanych z BC

            LoadCases = new Dictionary<SposobObc, ObservableCollection<PrzypadekObc>>();
            LoadCases.Add(SposobObc.scFund, new ObservableCollection<PrzypadekObc>());
            LoadCases.Add(SposobObc.filary, new ObservableCollection<PrzypadekObc>());
            LoadCases.Add(SposobObc.korpus, new ObservableCollection<PrzypadekObc>());

            for (int i = 0; i < BCdata.loadsList.Count; i++)
            {
                // Each imported row supplies N, Mx and My in its first three slots; the case
                // number is the row index and its name is that index as text, e.g. row 3 becomes
                // case 3 named "3".
                var tab = BCdata.loadsList[i];
                double N = tab[0];
                double Mx = tab[1];
                double My = tab[2];

                var pc = new PrzypadekObc(i, Convert.ToString(i), N, Mx, My);
                LoadCases[SposobObc.scFund].Add(pc);
            }

            activeLoadCases = LoadCases[wayOfLoadApp];
        }

        /// <summary>
        /// Makes every case in the active list hold exactly pilarsNr force sets, by appending empty
        /// sets or removing sets from the end. It works on whichever list is active, whatever the
        /// mode.
        /// </summary>
        private void UpdateLoadSetsInPilarsWayOfLoad()
        {
            foreach (var c in activeLoadCases)
            {
                int loadSetNr = c.Forces.Count;
                int delta = pilarsNr - loadSetNr;

                if (delta > 0)
                {
                    for (int i = 0; i < delta; i++)
                    {
                        var ls = new ZestawSil();
                        c.Forces.Add(ls);
                    }
                }
                if (delta < 0)
                {
                    // Removes from the last index downward. For example, 5 sets and pilarsNr 3
                    // give delta -2, so i runs 4, 3 and sets 0–2 remain.
                    for (int i = loadSetNr - 1; i > loadSetNr + delta - 1; i--)
                    {
                        c.Forces.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Korpus loads are given per metre of wall, so its headers carry /m; the other modes use
        /// plain force and moment units.
        /// </summary>
        private string setUnitText()
        {
            if (wayOfLoadApp == SposobObc.korpus)
            {
                return @"N[kN/m]  M[kNm/m]  H[kN/m]";
            }
            else
            {
                return @"N[kN]  M[kNm]  H[kN]";
            }
                    
        }

        /// <summary>
        /// Collection handler for the active list. On Remove it renumbers every case 0, 1, 2 …
        /// without touching names. On Add, outside import mode, it numbers and names the new case
        /// and gives it pilarsNr force sets in filary mode or one set otherwise.
        /// </summary>
        public void loadCases_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                int i = 0;
                foreach (var pc in activeLoadCases)
                {
                    pc.nr = i;
                    i++;
                }
            }
            
            if (e.Action == NotifyCollectionChangedAction.Add && !importMode)
            {
                // The new number is one more than the case just before the insertion point, or 0
                // when the new case is the only one. Appending after cases 0, 1, 2 gives nr 3 and
                // name "P3".
                int newNr = activeLoadCases.Count > 1 ? activeLoadCases[e.NewStartingIndex - 1].nr + 1 : 0;

                activeLoadCases[e.NewStartingIndex].nr = newNr;
                activeLoadCases[e.NewStartingIndex].name = "P" + Convert.ToString(newNr);

                if (wayOfLoadApp == SposobObc.filary)
                {
                    for (int i = 0; i < pilarsNr; i++)
                    {
                        var ls = new ZestawSil();
                        activeLoadCases[e.NewStartingIndex].Forces.Add(ls);
                    }
                }
                else
                {
                    var ls = new ZestawSil();
                    activeLoadCases[e.NewStartingIndex].Forces.Add(ls);
                }
            }
        }

        #region View properties
        /// <summary>
        /// Whole-object error text is always empty; validation is reported only per property
        /// through the indexer below.
        /// </summary>
        public string Error
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the localized c_Tberror text followed by "min ÷ max" when the named property is
        /// outside its inclusive range, otherwise an empty string. For example, B = 25 yields the
        /// message with "0.1 ÷ 20"; unknown names always pass.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = string.Empty;
                string errorKomunikat = string.Empty;
                string maxValue = string.Empty;
                switch (columnName)
                {
                    case "B":
                        if (B > 20.0 || B < 0.1)
                        {
                            errorKomunikat = "0.1";
                        }
                        maxValue = "20";
                        break;
                    case "H":
                        if (H > 5.0 || H < 0.1)
                        {
                            errorKomunikat = "0.1";
                        }
                        maxValue = "5";
                        break;
                    case "angle":
                        if (angle > 45.0 || angle < 0)
                        {
                            errorKomunikat = "0";
                        }
                        maxValue = "45";
                        break;
                    case "B0":
                        if (B0 > 5.0 || B0 < 0.0)
                        {
                            errorKomunikat = "0";
                        }
                        maxValue = "5";
                        break;
                    case "H0":
                        if (H0 > 5.0 || H0 < 0.0)
                        {
                            errorKomunikat = "0";
                        }
                        maxValue = "5";
                        break;
                    case "S":
                        if (S > 10.0 || S < 0.1)
                        {
                            errorKomunikat = "0.1";
                        }
                        maxValue = "10";
                        break;
                    case "soil1yd":
                        // Soil levels are limited by the plate's extent from GiveMaxFundY,
                        // formatted to one decimal. The upper bound is filled in only when the
                        // check fails, since it is needed only for the message.
                        double fundMaxY1 = GiveMaxFundY();
                        if (soil1yd > fundMaxY1 || soil1yd < 0)
                        {
                            errorKomunikat = "0";
                            maxValue = string.Format("{0:F1}", fundMaxY1);
                        }
                        break;
                    case "soil1yg":
                        double fundMaxY2 = GiveMaxFundY();
                        if (soil1yg > fundMaxY2 || soil1yg < 0)
                        {
                            errorKomunikat = "0";
                            maxValue = string.Format("{0:F1}", fundMaxY2);
                        }
                        break;
                    case "soil1g":
                        if (soil1g > 100.0 || soil1g < 0)
                        {
                            errorKomunikat = "0";
                        }
                        maxValue = "100";
                        break;
                    case "soil2yd":
                        double fundMaxY3 = GiveMaxFundY();
                        if (soil2yd > fundMaxY3 || soil2yd < 0)
                        {
                            errorKomunikat = "0";
                            maxValue = string.Format("{0:F1}", fundMaxY3);
                        }
                        break;
                    case "soil2yg":
                        double fundMaxY4 = GiveMaxFundY();
                        if (soil2yg > fundMaxY4 || soil2yg < 0)
                        {
                            errorKomunikat = "0";
                            maxValue = string.Format("{0:F1}", fundMaxY4);
                        }
                        break;
                    case "soil2g":
                        if (soil2g > 100.0 || soil2g < 0)
                        {
                            errorKomunikat = "0";
                        }
                        maxValue = "100";
                        break;
                    case "yf_piles":
                        if (yf_piles > 1.5 || yf_piles < 0.0)
                        {
                            errorKomunikat = "0.0";
                        }
                        maxValue = "1.5";
                        break;
                    case "yf_fund":
                        if (yf_fund > 1.5 || yf_fund < 0.0)
                        {
                            errorKomunikat = "0.0";
                        }
                        maxValue = "1.5";
                        break;
                    case "yf_soil":
                        if (yf_soil > 1.5 || yf_soil < 0.0)
                        {
                            errorKomunikat = "0.0";
                        }
                        maxValue = "1.5";
                        break;
                    default:
                        break;
                }
                if (errorKomunikat != string.Empty)
                {
                    result = string.Format(TranslationSource.DDD("c_Tberror") + "{0} ÷ {1}", errorKomunikat, maxValue);
                }
                return result;
            }
        }

        /// <summary>
        /// Largest y reached by the plate. A quadrilateral plate gives its B; other types add the
        /// larger of the two side extensions, so B 4, cL_B 1 and cP_B 1.5 give 5.5.
        /// </summary>
        private double GiveMaxFundY()
        {
            if (UP.fundPlate.fundType == TypFund.czworoboczny)
            {
                return UP.fundPlate.B;
            }
            else
            {
                return UP.fundPlate.B + Math.Max(UP.fundPlate.cL_B, UP.fundPlate.cP_B);
            }
        }

        /// <summary>
        /// Changing the mode switches activeLoadCases to that mode's list, toggles
        /// activePilarOrWall, requests a centred redraw and updates the unit header text.
        /// </summary>
        public SposobObc wayOfLoadApp
        {
            get
            {
                return _wayOfLoadApp;
            }
            set
            {
                if (!firstStart) { InformMWDataChanged(false, false); }

                // When FO.allowToChangeProperty is false, the value is dropped and the flag is set
                // back to true, so exactly one assignment is refused. The "before" notification
                // has already been raised at that point, but the "after" one is not. Every gated
                // setter below follows this pattern.
                if (FO.allowToChangeProperty)
                {
                    _wayOfLoadApp = value;

                    if (_wayOfLoadApp == SposobObc.filary || _wayOfLoadApp == SposobObc.korpus)
                    {
                        activePilarOrWall = true;
                    }
                    else
                    {
                        activePilarOrWall = false;
                    }

                    // During construction LoadCases is still null when the mode is first assigned,
                    // so the list switch must wait until firstStart is cleared.
                    if (!firstStart)
                    {
                        activeLoadCases = LoadCases[_wayOfLoadApp];
                    }

                    NotifyChange();
                    // Passes true so listeners can recentre the view; other setters raise the
                    // event without it.
                    OnElemDoRysPropertyChanged(true);

                    unit = setUnitText();

                    if (!firstStart) { InformMWDataChanged(true, false); }
                }
                else
                {
                    FO.allowToChangeProperty = true;
                }
            }
        }
        /// <summary>
        /// Load-area width, validated to 0.1–20. It reshapes the drawn area and is passed on as the
        /// B argument when loads are added.
        /// </summary>
        public double B
        {
            get
            {
                return _B;
            }
            set
            {
                if (!firstStart) { InformMWDataChanged(false, false); }

                if (FO.allowToChangeProperty)
                {
                    _B = value;
                    NotifyChange();
                    OnElemDoRysPropertyChanged();

                    if (!firstStart) { InformMWDataChanged(true, false); }
                }
                else
                {
                    FO.allowToChangeProperty = true;
                }
            }
        }

        /// <summary>
        /// Load-area height, validated to 0.1–5; like B it is passed to the AddLoads_* methods of
        /// each case.
        /// </summary>
        public double H
        {
            get
            {
                return _H;
            }
            set
            {
                if (!firstStart) { InformMWDataChanged(false, false); }

                if (FO.allowToChangeProperty)
                {
                    _H = value;
                    NotifyChange();
                    OnElemDoRysPropertyChanged();

                    if (!firstStart) { InformMWDataChanged(true, false); }
                }
                else
                {
                    FO.allowToChangeProperty = true;
                }
            }
        }

        /// <summary>
        /// Rotation applied only in scFund mode, by GiveLoadArea for analysis and with the opposite
        /// sign in the drawing.
        /// </summary>
        public double angle
        {
            get
            {
                return _angle;
            }
            set
            {
                if (!firstStart) { InformMWDataChanged(false, false); }

                if (FO.allowToChangeProperty)
                {
                    _angle = value;
                    NotifyChange();
                    OnElemDoRysPropertyChanged();

                    if (!firstStart) { InformMWDataChanged(true, false); }
                }
                else
                {
                    FO.allowToChangeProperty = true;
                }
            }
        }

        /// <summary>
        /// Offset along the plate's slope from the plate edge to the korpus or filary area,
        /// validated to 0–5.
        /// </summary>
        public double B0
        {
            get
            {
                return _B0;
            }
            set
            {
                if (!firstStart) { InformMWDataChanged(false, false); }

                if (FO.allowToChangeProperty)
                {
                    _B0 = value;
                    NotifyChange();
                    OnElemDoRysPropertyChanged();

                    if (!firstStart) { InformMWDataChanged(true, false); }
                }
                else
                {
                    FO.allowToChangeProperty = true;
                }
            }
        }

        /// <summary>
        /// Height of the korpus or filary area's lower edge above the plate edge, validated to 0–5.
        /// </summary>
        public double H0
        {
            get
            {
                return _H0;
            }
            set
            {
                if (!firstStart) { InformMWDataChanged(false, false); }

                if (FO.allowToChangeProperty)
                {
                    _H0 = value;
                    NotifyChange();
                    OnElemDoRysPropertyChanged();

                    if (!firstStart) { InformMWDataChanged(true, false); }
                }
                else
                {
                    FO.allowToChangeProperty = true;
                }
            }
        }

        /// <summary>
        /// Pier spacing, validated to 0.1–10; it affects both the analysis areas and the drawn
        /// copies.
        /// </summary>
        public double S
        {
            get
            {
                return _S;
            }
            set
            {
                if (!firstStart) { InformMWDataChanged(false, false); }

                if (FO.allowToChangeProperty)
                {
                    _S = value;
                    NotifyChange();
                    OnElemDoRysPropertyChanged();

                    if (!firstStart) { InformMWDataChanged(true, false); }
                }
                else
                {
                    FO.allowToChangeProperty = true;
                }
            }
        }
        /// <summary>
        /// Number of pier areas. The value is not validated by the indexer, and a count below 2
        /// produces just the first area.
        /// </summary>
        public int pilarsNr
        {
            get
            {
                return _pilarsNr;
            }
            set
            {
                if (!firstStart) { InformMWDataChanged(false, false); }

                if (FO.allowToChangeProperty)
                {
                    _pilarsNr = value;
                    NotifyChange();

                    // Resizes each case's force sets in the active list before the redraw and the
                    // "after" notification, so listeners see the adjusted sets. It is skipped
                    // during construction, when no list exists yet.
                    if (!firstStart) { UpdateLoadSetsInPilarsWayOfLoad(); }
                    OnElemDoRysPropertyChanged();

                    if (!firstStart) { InformMWDataChanged(true, false); }
                }
                else
                {
                    FO.allowToChangeProperty = true;
                }
            }
        }

        /// <summary>
        /// Set only as a side effect of the mode setter, so it bypasses the
        /// FO.allowToChangeProperty gate and the InformMWDataChanged notifications.
        /// </summary>
        public bool activePilarOrWall
        {
            get
            {
                return _activePilarOrWall;
            }
            set
            {
                _activePilarOrWall = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// Lower or upper level of soil band 1. Changing it redraws, and redrawing rebuilds
        /// soilLoadKp_part1.
        /// </summary>
        public double soil1yd
        {
            get
            {
                return _soil1yd;
            }
            set
            {
                if (!firstStart) { InformMWDataChanged(false, false); }

                if (FO.allowToChangeProperty)
                {
                    _soil1yd = value;
                    NotifyChange();
                    OnElemDoRysPropertyChanged();

                    if (!firstStart) { InformMWDataChanged(true, false); }
                }
                else
                {
                    FO.allowToChangeProperty = true;
                }
            }
        }

        public double soil1yg
        {
            get
            {
                return _soil1yg;
            }
            set
            {
                if (!firstStart) { InformMWDataChanged(false, false); }

                if (FO.allowToChangeProperty)
                {
                    _soil1yg = value;
                    NotifyChange();
                    OnElemDoRysPropertyChanged();

                    if (!firstStart) { InformMWDataChanged(true, false); }
                }
                else
                {
                    FO.allowToChangeProperty = true;
                }
            }
        }

        public double soil1g
        {
            get
            {
                return _soil1g;
            }
            set
            {
                if (!firstStart) { InformMWDataChanged(false, false); }

                if (FO.allowToChangeProperty)
                {
                    _soil1g = value;
                    NotifyChange();
                    OnElemDoRysPropertyChanged();

                    if (!firstStart) { InformMWDataChanged(true, false); }
                }
                else
                {
                    FO.allowToChangeProperty = true;
                }
            }
        }

        public double soil2yd
        {
            get
            {
                return _soil2yd;
            }
            set
            {
                if (!firstStart) { InformMWDataChanged(false, false); }

                if (FO.allowToChangeProperty)
                {
                    _soil2yd = value;
                    NotifyChange();
                    OnElemDoRysPropertyChanged();

                    if (!firstStart) { InformMWDataChanged(true, false); }
                }
                else
                {
                    FO.allowToChangeProperty = true;
                }
            }
        }

        public double soil2yg
        {
            get
            {
                return _soil2yg;
            }
            set
            {
                if (!firstStart) { InformMWDataChanged(false, false); }

                if (FO.allowToChangeProperty)
                {
                    _soil2yg = value;
                    NotifyChange();
                    OnElemDoRysPropertyChanged();

                    if (!firstStart) { InformMWDataChanged(true, false); }
                }
                else
                {
                    FO.allowToChangeProperty = true;
                }
            }
        }

        public double soil2g
        {
            get
            {
                return _soil2g;
            }
            set
            {
                if (!firstStart) { InformMWDataChanged(false, false); }

                if (FO.allowToChangeProperty)
                {
                    _soil2g = value;
                    NotifyChange();
                    OnElemDoRysPropertyChanged();

                    if (!firstStart) { InformMWDataChanged(true, false); }
                }
                else
                {
                    FO.allowToChangeProperty = true;
                }
            }
        }

        /// <summary>
        /// Partial factors do not appear in the drawing, so the yf_* setters raise no redraw event.
        /// </summary>
        public double yf_piles
        {
            get
            {
                return _yf_piles;
            }
            set
            {
                if (!firstStart) { InformMWDataChanged(false, false); }

                if (FO.allowToChangeProperty)
                {
                    _yf_piles = value;
                    NotifyChange();

                    if (!firstStart) { InformMWDataChanged(true, false); }
                }
                else
                {
                    FO.allowToChangeProperty = true;
                }
            }
        }

        public double yf_fund
        {
            get
            {
                return _yf_fund;
            }
            set
            {
                if (!firstStart) { InformMWDataChanged(false, false); }

                if (FO.allowToChangeProperty)
                {
                    _yf_fund = value;
                    NotifyChange();

                    if (!firstStart) { InformMWDataChanged(true, false); }
                }
                else
                {
                    FO.allowToChangeProperty = true;
                }
            }
        }
        public double yf_soil
        {
            get
            {
                return _yf_soil;
            }
            set
            {
                if (!firstStart) { InformMWDataChanged(false, false); }

                if (FO.allowToChangeProperty)
                {
                    _yf_soil = value;
                    NotifyChange();

                    if (!firstStart) { InformMWDataChanged(true, false); }
                }
                else
                {
                    FO.allowToChangeProperty = true;
                }
            }
        }

        /// <summary>
        /// Pile self-weight is not drawn, so this switch raises no redraw, unlike the fund and soil
        /// switches.
        /// </summary>
        public bool considerPilesDeadLoad
        {
            get
            {
                return _considerPilesDeadLoad;
            }
            set
            {
                if (!firstStart) { InformMWDataChanged(false, false); }

                if (FO.allowToChangeProperty)
                {
                    _considerPilesDeadLoad = value;
                    NotifyChange();

                    if (!firstStart) { InformMWDataChanged(true, false); }
                }
                else
                {
                    FO.allowToChangeProperty = true;
                }
            }
        }

        /// <summary>
        /// Drawing shows the plate shaded when this is on, so the setter redraws.
        /// </summary>
        public bool considerFundDeadLoad
        {
            get
            {
                return _considerFundDeadLoad;
            }
            set
            {
                if (!firstStart) { InformMWDataChanged(false, false); }

                if (FO.allowToChangeProperty)
                {
                    _considerFundDeadLoad = value;
                    NotifyChange();
                    OnElemDoRysPropertyChanged();

                    if (!firstStart) { InformMWDataChanged(true, false); }
                }
                else
                {
                    FO.allowToChangeProperty = true;
                }
            }
        }

        /// <summary>
        /// When on, the next drawing builds the soil polygons that AddSoilDeadLoadOnFundToLoadCases
        /// loads.
        /// </summary>
        public bool considerSoilDeadLoad
        {
            get
            {
                return _considerSoilDeadLoad;
            }
            set
            {
                if (!firstStart) { InformMWDataChanged(false, false); }

                if (FO.allowToChangeProperty)
                {
                    _considerSoilDeadLoad = value;
                    NotifyChange();
                    OnElemDoRysPropertyChanged();

                    if (!firstStart) { InformMWDataChanged(true, false); }
                }
                else
                {
                    FO.allowToChangeProperty = true;
                }
            }
        }

        /// <summary>
        /// One list per mode, keyed by SposobObc; filled by InitializeLoadCases and read when the
        /// mode changes.
        /// </summary>
        public Dictionary<SposobObc, ObservableCollection<PrzypadekObc>> LoadCases { get; set; }
        /// <summary>
        /// Reassigning resets the selection to the first case, or to -1 for an empty list, and then
        /// raises activeLoadCasesChanged. The value's Count is read, so it must not be null.
        /// </summary>
        public ObservableCollection<PrzypadekObc> activeLoadCases
        {
            get
            {
                return _activeLoadCases;
            }
            set
            {
                _activeLoadCases = value;
                NotifyChange();

                if (_activeLoadCases.Count > 0) 
                {
                    indexCurrentCase = 0; 
                }
                else
                {
                    indexCurrentCase = -1;
                }

                OnActiveLoadCasesChanged();
            }
        }
        /// <summary>
        /// Selecting a case resets the force-set selection to its first set, or to -1 when the case
        /// is null or has no sets.
        /// </summary>
        public PrzypadekObc activeCase
        {
            get
            {
                return _activeCase;
            }
            set
            {
                _activeCase = value;
                NotifyChange();

                if (_activeCase != null && _activeCase.Forces.Count > 0)
                {
                    indexCurrentSetOfForces = 0;
                }
                else
                {
                    indexCurrentSetOfForces = -1;
                }
            }
        }

        /// <summary>
        /// An index of -1, or one at or past the list's count, clears activeCase instead of
        /// throwing.
        /// </summary>
        public int indexCurrentCase
        {
            get
            {
                return _indexCurrentCase;
            }
            set
            {
                _indexCurrentCase = value;
                NotifyChange();

                if (_indexCurrentCase != -1 && activeLoadCases != null && activeLoadCases.Count > _indexCurrentCase)
                {
                    activeCase = activeLoadCases[_indexCurrentCase];
                }
                else
                {
                    activeCase = null;
                }
            }
        }

        public ZestawSil activeSetOfForces
        {
            get
            {
                return _activeSetOfForces;
            }
            set
            {
                _activeSetOfForces = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// Unlike indexCurrentCase, no upper-bound check is made here, so any value other than -1
        /// must be a valid index into activeCase.Forces.
        /// </summary>
        public int indexCurrentSetOfForces
        {
            get
            {
                return _indexCurrentSetOfForces;
            }
            set
            {
                _indexCurrentSetOfForces = value;
                NotifyChange();
        
                if (_indexCurrentSetOfForces != -1 && activeCase != null)
                {
                    activeSetOfForces = activeCase.Forces[_indexCurrentSetOfForces];
                }
                else
                {
                    activeSetOfForces = null;
                }
            }
        }

        public string unit
        {
            get
            {
                return _unit;
            }
            set
            {
                _unit = value;
                NotifyChange();
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Entry point for adding the user loads of the active mode to the model. A null active
        /// list adds nothing, and only cases with isActive set contribute.
        /// </summary>
        public void AddAllLoadsOfActiveLoadCases(KreatorModelu kreator)
        {
            if (activeLoadCases != null)
            {
                switch (wayOfLoadApp)
                {
                    case SposobObc.scFund:

                        AddAllLoads_cog(kreator);

                        break;

                    case SposobObc.korpus:

                        AddAllLoads_korp(kreator);

                        break;

                    case SposobObc.filary:

                        AddAllLoads_pilars(kreator);

                        break;
                    default:
                        break;
                }
            }

        }

        /// <summary>
        /// The area is centred on the plate polygon's centre point and rotated by angle; each
        /// active case also receives the centre, the angle, B and H.
        /// </summary>
        private void AddAllLoads_cog(KreatorModelu kreator)
        {
            CDMPunkt cog = UP.fundPlate.kp.PolygonCentrePoint();
            var load_kp = GiveLoadArea(cog, angle);

            foreach (var pc in activeLoadCases)
            {
                if (pc.isActive)
                {
                    pc.AddLoads_cog(kreator, load_kp, cog, angle, B, H);
                }
            }
        }

        /// <summary>
        /// Korpus mode uses a single wall-strip polygon shared by every active case.
        /// </summary>
        private void AddAllLoads_korp(KreatorModelu kreator)
        {
            var load_kp = CalculateLoadPointsCollection(SposobObc.korpus);

            foreach (var pc in activeLoadCases)
            {
                if (pc.isActive)
                {
                    pc.AddLoads_korp(kreator, load_kp, B, H);
                }
            }
        }
        
        /// <summary>
        /// Builds pilarsNr pier areas: the first from CalculateLoadPointsCollection, then PolarP
        /// copies at distances S, 2S, …. For example, pilarsNr 3 and S 2 give shifts of 0, 2 and 4.
        /// </summary>
        private void AddAllLoads_pilars(KreatorModelu kreator)
        {
            List<CDMKolekcjaPunktow> list_load_kp = new List<CDMKolekcjaPunktow>();
            var load_kp = CalculateLoadPointsCollection(SposobObc.filary);

            list_load_kp.Add(load_kp);

            double dx = S;
            for (int i = 1; i < pilarsNr; i++)
            {
                var newkp = load_kp.PolarP(dx);
                list_load_kp.Add(newkp);
                dx += S;
            }

            foreach (var pc in activeLoadCases)
            {
                if (pc.isActive)
                {
                    pc.AddLoads_pilars(kreator, list_load_kp, B, H);
                }
            }
        }

        private CDMKolekcjaPunktow GiveLoadArea(CDMPunkt p, double angle = 0)
        {
            /// Metoda zwraca obszar działania obciążeń reperezentowanych poprzez 4 punkty środka przekroju obciążenia 
            /// obciążenia z uwzględnieniem kąta obrócenia o współrzędnych x y z
            CDMKolekcjaPunktow loadArea = new CDMKolekcjaPunktow();
            // pnt1 is the corner offset by half of H and half of B from p, and the others follow
            // by full B and H steps. Adding them as 1, 3, 4, 2 lists the corners around the
            // perimeter rather than across a diagonal.
            CDMPunkt pnt1 = p.PolarG(0.5 * H).PolarL(0.5 * B);
            CDMPunkt pnt2 = pnt1.PolarP(B);
            CDMPunkt pnt3 = pnt1.PolarD(H);
            CDMPunkt pnt4 = pnt3.PolarP(B);

            loadArea.Add(pnt1);
            loadArea.Add(pnt3);
            loadArea.Add(pnt4);
            loadArea.Add(pnt2);

            if (angle != 0)
            {
                // Rotation is about the same centre p, so the rectangle stays centred on it.
                loadArea = loadArea.Rotacja(p, angle);
            }

            return loadArea;
        }

        /// <summary>
        /// Returns the first load polygon for the given mode in model coordinates; GiveListOfLoadPC
        /// and the AddAllLoads_* methods build on it. The plate's sloped edge is treated as the
        /// line x = y / tan(fundAngleRad).
        /// </summary>
        public CDMKolekcjaPunktow CalculateLoadPointsCollection(SposobObc sposObc)
        {
            CDMKolekcjaPunktow result;
            double _tan = Math.Tan(UP.fundPlate.fundAngleRad);

            switch (sposObc)
            {
                case SposobObc.scFund:
                    CDMPunkt cog = UP.fundPlate.kp.PolygonCentrePoint();
                    result = GiveLoadArea(cog, angle);
                    break;
                case SposobObc.korpus:
                    result = new CDMKolekcjaPunktow();
                    // Starts on the sloped edge at height H0, shifted by B0. With tan 1, H0 0.5,
                    // B0 0.5 and H 1, pnt1 is (1.0, 0.5) and pnt2, H higher along the slope, is
                    // (2.0, 1.5). At a 90° angle the tangent is very large, so x reduces to about
                    // B0.
                    var pnt1 = new CDMPunkt((H0 / _tan) + B0, H0);
                    var pnt2 = new CDMPunkt(pnt1.X + (H / _tan), pnt1.Y + H);
                    var pnt3 = pnt2.PolarP(B);
                    var pnt4 = pnt1.PolarP(B);
                    result.Add(pnt1);
                    result.Add(pnt2);
                    result.Add(pnt3);
                    result.Add(pnt4);
                    break;
                case SposobObc.filary:
                    _tan = Math.Tan(UP.fundPlate.fundAngleRad);
                    // Centre of the first pier area: y = H0 + H/2 and x = y / tan + B0 + B/2. With
                    // the same numbers this gives (2.0, 1.0); the area is built unrotated.
                    var cog_ = new CDMPunkt((H0 + (0.5 * H)) / _tan + B0 + 0.5 * B, H0 + (0.5 * H));
                    result = GiveLoadArea(cog_);
                    break;
                default:
                    result = null;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Returns the same polygons the analysis uses for the current mode: one for scFund and
        /// korpus, pilarsNr shifted copies for filary.
        /// </summary>
        public List<CDMKolekcjaPunktow> GiveListOfLoadPC()
        {
            List<CDMKolekcjaPunktow> list_load_kp = new List<CDMKolekcjaPunktow>();
            var load_kp = CalculateLoadPointsCollection(wayOfLoadApp);

            list_load_kp.Add(load_kp);

            if (wayOfLoadApp == SposobObc.filary)
            {
                double dx = S;
                for (int i = 1; i < pilarsNr; i++)
                {
                    var newkp = load_kp.PolarP(dx);
                    list_load_kp.Add(newkp);
                    dx += S;
                }
            }

            return list_load_kp;
        }

        /// <summary>
        /// Adds pile self-weight as a downward line load on every bar of every pile, repeated for
        /// each case in the given list. The cross-section size comes from the pile data (UP.fi or
        /// UP.B·UP.H), not from this class's B and H.
        /// </summary>
        public void AddPilesDeadLoadToLoadCases(UkladPali set, ObservableCollection<PrzypadekObc> kolPrzypObc)
        {
            if (considerPilesDeadLoad)
            {
                double ciezPala;
                if (UP.crossSectionType == TypPrzekrPopPala.okragly)
                {
                    // Circular area π·fi²/4 times the concrete weight and yf_piles, rounded to two
                    // decimals. For example, fi 0.6, cw 25 and factor 1.35 give 0.2827·25·1.35 =
                    // 9.54.
                    ciezPala = Math.Round((Math.PI * Math.Pow(UP.fi, 2.0) / 4) * UP.materials.materialPali.beton.cw * yf_piles, 2);
                }
                else
                {
                    ciezPala = Math.Round((UP.B * UP.H * UP.materials.materialPali.beton.cw * yf_piles), 2);
                }

                foreach (var pc in kolPrzypObc)
                {
                    foreach (Pal pl in set.listOfPiles.Values)
                    {
                        foreach (var bar in pl.MESbars.listaPretow3D)
                        {
                            pc.silka.DodajSileRozlozonaLiniowaDoCalegoPreta(ObcUklad.glob, false, 0, 0, -ciezPala, bar.ID);
                        }
                    }
                }
            }
        }

        public void AddFundDeadLoadToLoadCases(ObservableCollection<PrzypadekObc> kolPrzypObc)
        {
            if (considerFundDeadLoad)
            {
                // Plate self-weight per unit area is thickness h1 times concrete weight times
                // yf_fund, e.g. 1.2·25·1.35 = 40.5, applied downward over the quad named by the
                // plate corner IDs LD, LG, PG and PD.
                double ciezOczepu = Math.Round(UP.fundPlate.h1 * UP.materials.materialOczepu.beton.cw * yf_fund, 2);
                CDMPunkt LD = UP.fundPlate.kp.Id("LD");
                CDMPunkt LG = UP.fundPlate.kp.Id("LG");
                CDMPunkt PG = UP.fundPlate.kp.Id("PG");
                CDMPunkt PD = UP.fundPlate.kp.Id("PD");

                foreach (var pc in kolPrzypObc)
                {
                    pc.silka.DodajSilePowierzchniowaPoWspolrzednych(LD, LG, PG, PD, 0, 0, -ciezOczepu); 
                }

                if (UP.fundPlate.fundType == TypFund.ceowy)
                {
                    // C-type plates also load each side extension whose B and L are both nonzero,
                    // using thickness h2. The left one shares corner LG and the right one shares
                    // PG with the main plate.
                    double ciezKruzgan = Math.Round(UP.fundPlate.h2 * UP.materials.materialOczepu.beton.cw * yf_fund, 2);

                    if (UP.fundPlate.cL_B != 0 && UP.fundPlate.cL_L != 0)
                    {
                        CDMPunkt LD2 = LG;
                        CDMPunkt LG2 = UP.fundPlate.kp.Id("LGcL");
                        CDMPunkt PG2 = UP.fundPlate.kp.Id("PGcL");
                        CDMPunkt PD2 = UP.fundPlate.kp.Id("PDcL");

                        foreach (var pc in kolPrzypObc)
                        {
                            pc.silka.DodajSilePowierzchniowaPoWspolrzednych(LD2, LG2, PG2, PD2, 0, 0, -ciezKruzgan);
                        }
                    }

                    if (UP.fundPlate.cP_B != 0 && UP.fundPlate.cP_L != 0)
                    {
                        CDMPunkt LD3 = UP.fundPlate.kp.Id("LDcP");
                        CDMPunkt LG3 = UP.fundPlate.kp.Id("LGcP");
                        CDMPunkt PG3 = UP.fundPlate.kp.Id("PGcP");
                        CDMPunkt PD3 = PG;

                        foreach (var pc in kolPrzypObc)
                        {
                            pc.silka.DodajSilePowierzchniowaPoWspolrzednych(LD3, LG3, PG3, PD3, 0, 0, -ciezKruzgan);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads each stored soil polygon with -g·yf_soil for every case. The polygons come from
        /// the most recent DajElemDoNarysowObc call made with considerSoilDeadLoad on; until such a
        /// call both lists are null and nothing is added.
        /// </summary>
        public void AddSoilDeadLoadOnFundToLoadCases(ObservableCollection<PrzypadekObc> kolPrzypObc)
        {
            if (considerSoilDeadLoad)
            {
                foreach (var pc in kolPrzypObc)
                {
                    if (soilLoadKp_part1 != null)
                    {
                        foreach (var soilKp in soilLoadKp_part1)
                        {
                            // Each polygon is expected to hold exactly four points in the order
                            // built by DrawSoilDeadLoadAreas.
                            pc.silka.DodajSilePowierzchniowaPoWspolrzednych(soilKp.listaPkt[0], soilKp.listaPkt[1], soilKp.listaPkt[2], soilKp.listaPkt[3],
                                                                                                                                          0, 0, -soil1g * yf_soil);
                        }
                    }

                    if (soilLoadKp_part2 != null)
                    {
                        foreach (var soilKp in soilLoadKp_part2)
                        {
                            pc.silka.DodajSilePowierzchniowaPoWspolrzednych(soilKp.listaPkt[0], soilKp.listaPkt[1], soilKp.listaPkt[2], soilKp.listaPkt[3],
                                                                                                                                          0, 0, -soil2g * yf_soil);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the imported loads of each active case, anchored to the given first pile and the
        /// imported data.
        /// </summary>
        public void AddAllLoads_BC(KreatorModelu kreator, Pal firstPile, BestCADdata BCdata)
        {
            foreach (var pc in activeLoadCases)
            {
                if (pc.isActive)
                {
                    pc.AddLoads_BC(kreator, firstPile, BCdata);
                }
            }
        }

        /// <summary>
        /// Builds the load-input drawing for the current mode: the load areas with their
        /// dimensions, optionally the shaded plate and the soil bands. As a side effect it
        /// refreshes soilLoadKp_part1 and soilLoadKp_part2 when soil self-weight is on.
        /// </summary>
        public ElementyDoNarysowania DajElemDoNarysowObc(int canvasH, int canvasW, Jednostki jedn, Skala skala, Nawigator nawi) 
        {  
            ElementyDoNarysowania elem = new ElementyDoNarysowania(canvasH, canvasW, 0.5, 0.5, jedn, skala);

            // Drawing uses the plate outline passed through OdwrocZnakWspY; every load polygon
            // goes through the same conversion, or is built in it, before being drawn.
            CDMKolekcjaPunktow drawKpFund = UP.fundPlate.kp.OdwrocZnakWspY();

            SolidColorBrush colorLoadArea = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#A9B7C0"));
            SolidColorBrush colDim = Opcje.kolorWymiarowFund;
            double minorDim = 0.8;
            double dimWkladki = 0.7;
            double _tan = Math.Tan(UP.fundPlate.fundAngleRad);
            CDMKolekcjaPunktow load_kp = new CDMKolekcjaPunktow();

            if (considerFundDeadLoad)
            {
                elem.DodajPoligon(drawKpFund, Brushes.Salmon, Brushes.DarkSalmon, 0.3, 0.2);
            }

            switch (wayOfLoadApp)
            {
                case SposobObc.scFund:

                    // Rebuilds the scFund rectangle around the drawn plate's centre. It is rotated
                    // by -angle, the opposite sign to GiveLoadArea, because it is built in the
                    // converted drawing coordinates.
                    CDMPunkt pnt1 = drawKpFund.PolygonCentrePoint();
                    CDMPunkt pnt2 = pnt1.PolarL(0.5 * B).PolarD(0.5 * H);
                    load_kp.Add(pnt2);
                    load_kp.Add(pnt2.PolarG(H));
                    load_kp.Add(pnt2.PolarG(H).PolarP(B));
                    load_kp.Add(pnt2.PolarP(B));

                    if (angle != 0)
                    {
                        load_kp = load_kp.Rotacja(pnt1, -angle);
                    }

                    elem.DodajWymiarNormalny(load_kp.listaPkt[1], load_kp.listaPkt[2], dimWkladki, colDim, "B", String.Format("{0:F2}", B));
                    elem.DodajWymiarNormalny(load_kp.listaPkt[0], load_kp.listaPkt[1], dimWkladki, colDim, "H", String.Format("{0:F2}", H));
                    // Arc direction follows the sign of the angle, so the "ɣ" dimension sweeps
                    // toward the rotated side.
                    System.Windows.Media.SweepDirection direction = (angle > 0) ? System.Windows.Media.SweepDirection.Counterclockwise : System.Windows.Media.SweepDirection.Clockwise;
                    elem.DodajWymiarLukowy(pnt1, 1.2 * B, -CDM.Deg_Rad(angle), 0, colDim, "ɣ", String.Format("{0:F1}", angle), true, 2, minorDim, 12, 70, 20, direction);

                    elem.DodajPoligon(load_kp, colorLoadArea, Brushes.Black, 0.5, 1, 2);

                    elem.DodajUkladWsp3(pnt1);
                    break;
                case SposobObc.korpus:
                    var pnt4 = drawKpFund.listaPkt[0];
                    var pnt1_ = new CDMPunkt((H0 / _tan) + B0, H0);
                    var pnt2_ = new CDMPunkt(pnt1_.X + (H / _tan), pnt1_.Y + H);

                    load_kp.Add(pnt1_);
                    load_kp.Add(pnt2_);
                    load_kp.Add(pnt2_.PolarP(B));
                    load_kp.Add(pnt1_.PolarP(B));

                    // Korpus polygon uses the same formulas as CalculateLoadPointsCollection and
                    // is converted afterwards; its dimensions are then measured from the plate's
                    // first outline point.
                    load_kp = load_kp.OdwrocZnakWspY();

                    elem.DodajPoligon(load_kp, colorLoadArea, Brushes.Black, 0.5, 1, 2);
                    elem.DodajWymiar(load_kp.listaPkt[0], load_kp.listaPkt[3], KierOdsuniecia.doPrawej, drawKpFund.listaPkt[0].PolarD(0.8 * dimWkladki), colDim, "B", String.Format("{0:F2}", B));
                    elem.DodajWymiar(drawKpFund.listaPkt[0], load_kp.listaPkt[0], KierOdsuniecia.doPrawej, drawKpFund.listaPkt[0].PolarD(0.8 * dimWkladki), colDim, "B0", String.Format("{0:F2}", B0));
                    elem.DodajWymiar(load_kp.listaPkt[0], load_kp.listaPkt[1], KierOdsuniecia.doLewej, drawKpFund.listaPkt[0].PolarL(0.5 * dimWkladki), colDim, "H", String.Format("{0:F2}", H));
                    elem.DodajWymiar(drawKpFund.listaPkt[0], load_kp.listaPkt[0], KierOdsuniecia.doLewej, drawKpFund.listaPkt[0].PolarL(0.5 * dimWkladki), colDim, "H0", String.Format("{0:F2}", H0));
                    break;
                case SposobObc.filary:
                    // Same centre formula as the filary case of CalculateLoadPointsCollection,
                    // without the B/2 term, because the rectangle is built from its left edge
                    // here.
                    var pc = new CDMPunkt(((H0 + (0.5 * H)) / _tan) + B0, H0 + (0.5 * H));
   
                    var pnt3 = pc.PolarD(0.5 * H);
                    var pnt4_ = pc.PolarG(0.5 * H);

                    load_kp.Add(pnt3);
                    load_kp.Add(pnt4_);
                    load_kp.Add(pnt4_.PolarP(B));
                    load_kp.Add(pnt3.PolarP(B));

                    load_kp = load_kp.OdwrocZnakWspY();

                    elem.DodajPoligon(load_kp, colorLoadArea, Brushes.Black, 0.5, 1, 2);
                    elem.DodajWymiar(load_kp.listaPkt[1].PolarL(B0), load_kp.listaPkt[1], KierOdsuniecia.doPrawej, drawKpFund.listaPkt[0].PolarD(0.8 * dimWkladki), colDim, "B0", String.Format("{0:F2}", B0));
                    elem.DodajWymiar(load_kp.listaPkt[0], load_kp.listaPkt[3], KierOdsuniecia.doDolu, load_kp.listaPkt[0].PolarG(0.8 * dimWkladki), colDim, "B", String.Format("{0:F2}", B));
                    elem.DodajWymiar(drawKpFund.listaPkt[0], load_kp.listaPkt[1], KierOdsuniecia.doLewej, drawKpFund.listaPkt[0].PolarL(0.5 * dimWkladki), colDim, "H0", String.Format("{0:F2}", H0));
                    elem.DodajWymiar(load_kp.listaPkt[1], load_kp.listaPkt[0], KierOdsuniecia.doLewej, drawKpFund.listaPkt[0].PolarL(0.5 * dimWkladki), colDim, "H", String.Format("{0:F2}", H));
                    // Pier axis drawn at height H0 + H/2 on the sloped edge, running the plate
                    // length L.
                    var pntAxl = drawKpFund.listaPkt[0].PolarG((H0 + 0.5 * H)).PolarP((H0 + 0.5 * H) / _tan);
                    elem.DodajLinieOsiowa(pntAxl, pntAxl.PolarP(UP.fundPlate.L));

                    // Each further pier area is drawn shifted by S, 2S, …, each with its own S
                    // dimension back to the previous area.
                    if (pilarsNr > 1)
                    {
                        double ds = S;
                        for (int i = 1; i < pilarsNr; i++)
                        {
                            var newLoad_kp = load_kp.PolarP(ds);
                            elem.DodajPoligon(newLoad_kp, colorLoadArea, Brushes.Black, 0.5, 1, 2);
                            ds += S;
                            elem.DodajWymiar(newLoad_kp.listaPkt[2].PolarL(S + 0.5 * B), newLoad_kp.listaPkt[2].PolarL(0.5 * B), KierOdsuniecia.doPrawej, drawKpFund.listaPkt[0].PolarD(0.8 * dimWkladki), colDim, "S", String.Format("{0:F2}", S));
                        }
                    }

                    break;
                default:
                    break;
            }

            if (considerSoilDeadLoad)
            {
                // Band 1 is drawn dark green and band 2 light green; the out parameters replace
                // the stored soil polygons.
                DrawSoilDeadLoadAreas(elem, Brushes.DarkGreen, _tan, soil1yd, soil1yg, soil1g, 0.3, out soilLoadKp_part1);
                DrawSoilDeadLoadAreas(elem, Brushes.LightGreen, _tan, soil2yd, soil2yg, soil2g, 0.3, out soilLoadKp_part2);

                AddSoilDeadLoadDims(elem, _tan, soil1yd, soil1yg, 0, "yd1", "yg1");
                AddSoilDeadLoadDims(elem, _tan, soil2yd, soil2yg, 2, "yd2", "yg2");
            }

            return elem;
        }

        /// <summary>
        /// Builds and draws up to three soil polygons for one band: on the main plate and on the
        /// left and right extensions of a C-type plate. The list is left null when the band has
        /// zero height, zero load, or misses the plate.
        /// </summary>
        private void DrawSoilDeadLoadAreas(ElementyDoNarysowania elem, SolidColorBrush color, double tan, double yd, double yg, double q, double opacity, out List<CDMKolekcjaPunktow> kpList)
        {
            kpList = null;

            double ym, yv;

            // Sorts the limits so ym ≤ yv; for example, yd 4 and yg 2 become ym 2 and yv 4.
            if (yd < yg)
            {
                ym = yd;
                yv = yg;
            }
            else
            {
                ym = yg;
                yv = yd;
            }

            CDMKolekcjaPunktow soilNpLoad1 = null;
            CDMKolekcjaPunktow soilNpLoad2 = null;
            CDMKolekcjaPunktow soilNpLoad3 = null;

            if (ym != yv && q != 0)
            {
                // Main-plate part exists when the band starts below the plate's B. Its lower edge
                // is the plate's bottom edge at ym 0, otherwise a line of length L starting on the
                // sloped edge at x = ym / tan.
                if (ym < UP.fundPlate.B)
                {
                    soilNpLoad1 = new CDMKolekcjaPunktow();
                    CDMPunkt lewy1;
                    CDMPunkt prawy1;

                    if (ym == 0)
                    {
                        lewy1 = UP.fundPlate.kp.Id("LD");
                        prawy1 = UP.fundPlate.kp.Id("PD");
                    }
                    else
                    {
                        lewy1 = new CDMPunkt(ym / tan, ym);
                        prawy1 = lewy1.PolarP(UP.fundPlate.L);
                    }

                    CDMPunkt lewy2;
                    CDMPunkt prawy2;

                    // Upper edge is a line at yv while it stays inside the plate, otherwise the
                    // plate's top edge LG–PG. With B 4, tan 1 and band 1–6, the part runs from (1,
                    // 1) to the top edge.
                    if (yv < UP.fundPlate.B)
                    {
                        lewy2 = new CDMPunkt(yv / tan, yv);
                        prawy2 = lewy2.PolarP(UP.fundPlate.L);
                    }
                    else
                    {
                        lewy2 = UP.fundPlate.kp.Id("LG");
                        prawy2 = UP.fundPlate.kp.Id("PG");
                    }

                    soilNpLoad1.Add(lewy1);
                    soilNpLoad1.Add(lewy2);
                    soilNpLoad1.Add(prawy2);
                    soilNpLoad1.Add(prawy1);
                }

                if (UP.fundPlate.fundType == TypFund.ceowy)
                {
                    if (UP.fundPlate.cL_B != 0 && UP.fundPlate.cL_L != 0)
                    {
                        // Left-extension part exists only when the band overlaps the range from B
                        // to B + cL_B. Comparing ym with B rounded to three decimals lets a band
                        // starting at the plate's edge use the extension's own corners.
                        if (ym < UP.fundPlate.B + UP.fundPlate.cL_B && yv > UP.fundPlate.B)
                        {
                            soilNpLoad2 = new CDMKolekcjaPunktow();
                            CDMPunkt lewy1;
                            CDMPunkt prawy1;

                            if (ym <= Math.Round(UP.fundPlate.B, 3))
                            {
                                lewy1 = UP.fundPlate.kp.Id("LG");
                                prawy1 = UP.fundPlate.kp.Id("PDcL");
                            }
                            else
                            {
                                lewy1 = new CDMPunkt(ym / tan, ym);
                                prawy1 = lewy1.PolarP(UP.fundPlate.cL_L);
                            }

                            CDMPunkt lewy2;
                            CDMPunkt prawy2;
                            if (yv < UP.fundPlate.B + UP.fundPlate.cL_B)
                            {
                                lewy2 = new CDMPunkt(yv / tan, yv);
                                prawy2 = lewy2.PolarP(UP.fundPlate.cL_L);
                            }
                            else
                            {
                                lewy2 = UP.fundPlate.kp.Id("LGcL");
                                prawy2 = UP.fundPlate.kp.Id("PGcL");
                            }

                            soilNpLoad2.Add(lewy1);
                            soilNpLoad2.Add(lewy2);
                            soilNpLoad2.Add(prawy2);
                            soilNpLoad2.Add(prawy1);
                        }
                    }

                    if (UP.fundPlate.cP_B != 0 && UP.fundPlate.cP_L != 0)
                    {
                        // Right extension mirrors the left, but its lines start at x = y / tan + L
                        // on the right and extend leftward by cP_L.
                        if (ym < UP.fundPlate.B + UP.fundPlate.cP_B && yv > UP.fundPlate.B)
                        {
                            soilNpLoad3 = new CDMKolekcjaPunktow();
                            CDMPunkt lewy1;
                            CDMPunkt prawy1;

                            if (ym <= Math.Round(UP.fundPlate.B, 3))
                            {
                                lewy1 = UP.fundPlate.kp.Id("LDcP");
                                prawy1 = UP.fundPlate.kp.Id("PG");
                            }
                            else
                            {
                                prawy1 = new CDMPunkt((ym / tan) + UP.fundPlate.L, ym);
                                lewy1 = prawy1.PolarL(UP.fundPlate.cP_L);
                            }

                            CDMPunkt lewy2;
                            CDMPunkt prawy2;

                            if (yv < UP.fundPlate.B + UP.fundPlate.cP_B)
                            {
                                prawy2 = new CDMPunkt((yv / tan) + UP.fundPlate.L, yv);
                                lewy2 = prawy2.PolarL(UP.fundPlate.cP_L);
                            }
                            else
                            {
                                lewy2 = UP.fundPlate.kp.Id("LGcP");
                                prawy2 = UP.fundPlate.kp.Id("PGcP");
                            }

                            soilNpLoad3.Add(lewy1);
                            soilNpLoad3.Add(lewy2);
                            soilNpLoad3.Add(prawy2);
                            soilNpLoad3.Add(prawy1);
                        }
                    }
                }

                // Polygons are kept in model coordinates for loading, while the drawn copies go
                // through OdwrocZnakWspY.
                if (soilNpLoad1 != null || soilNpLoad2 != null || soilNpLoad3 != null)
                {
                    kpList = new List<CDMKolekcjaPunktow>();

                    if (soilNpLoad1 != null)
                    {
                        kpList.Add(soilNpLoad1);
                        elem.DodajPoligon(soilNpLoad1.OdwrocZnakWspY(), color, Brushes.Black, 0.5, opacity, 3);
                    }
                    if (soilNpLoad2 != null)
                    {
                        kpList.Add(soilNpLoad2);
                        elem.DodajPoligon(soilNpLoad2.OdwrocZnakWspY(), color, Brushes.Black, 0.5, opacity, 3);
                    }
                    if (soilNpLoad3 != null)
                    {
                        kpList.Add(soilNpLoad3);
                        elem.DodajPoligon(soilNpLoad3.OdwrocZnakWspY(), color, Brushes.Black, 0.5, opacity, 3);
                    }

                }
            }
        }

        /// <summary>
        /// Draws the two level dimensions for a band from the plate's PD corner. Points sit at y =
        /// -yd and -yg, shifted by y / tan along the slope. deltaDim (0 or 2) separates the two
        /// bands, and each band's second dimension sits 0.8 further out.
        /// </summary>
        private void AddSoilDeadLoadDims(ElementyDoNarysowania elem, double tan, double yd, double yg, double deltaDim, string syd, string syg)
        {
            double minorDim = 0.8;
            SolidColorBrush colDim = Opcje.kolorWymiarowFund;
            double x0;
            // Dimensions are offset past the plate's sloped extent. At an angle of 90° or more the
            // offset is 0.5; otherwise it is the slope's horizontal run plus 0.5, counting cP_B
            // for non-quadrilateral plates.
            if (UP.fundPlate.fundAngle >= 90)
            {
                x0 = 0.5;
            }
            else if (UP.fundPlate.fundType == TypFund.czworoboczny)
            {
                x0 = UP.fundPlate.B / tan + 0.5;
            }
            else
            {
                x0 = (UP.fundPlate.B + UP.fundPlate.cP_B) / tan + 0.5;
            }

            double Dxyd = yd / tan;
            double Dxyg = yg / tan;

            CDMPunkt pntZ0 = UP.fundPlate.kp.Id("PD");
            CDMPunkt pntyd = new CDMPunkt(pntZ0.X + Dxyd, -yd);
            CDMPunkt pntyg = new CDMPunkt(pntZ0.X + Dxyg, -yg);

            elem.DodajWymiar(pntZ0, pntyd, KierOdsuniecia.doGory, pntZ0.PolarP(x0 + deltaDim), colDim, syd, String.Format("{0:F1}", yd), true, 1, minorDim, 12, 70, 20);
            elem.DodajWymiar(pntZ0, pntyg, KierOdsuniecia.doGory, pntZ0.PolarP(x0 + deltaDim + 0.8), colDim, syg, String.Format("{0:F1}", yg), true, 1, minorDim, 12, 70, 20);
        }

        /// <summary>
        /// Replaces the scFund cases with rows from the clipboard. It requires exactly six columns:
        /// name, N, Mx, My, Hx, Hy. Anything else, or an empty clipboard, shows an error box
        /// instead.
        /// </summary>
        public void CreateNewLoadCasesFromClipBoard()
        {
            int rows = 0, columns = 0;
            bool isEmpty = false;
            string[,] tab = null;
            FO.GetValuesFromClipboard(ref tab, ref isEmpty, ref columns, ref rows);

            if (tab != null && !isEmpty && columns == 6)
            {
                // Import mode keeps the collection handler from renaming the rows and appending
                // extra force sets while they are added.
                importMode = true;
                wayOfLoadApp = SposobObc.scFund;
                // Clear raises a Reset notification, which loadCases_CollectionChanged does not
                // act on.
                LoadCases[wayOfLoadApp].Clear();

                for (int i = 0; i < rows; i++)
                {
                    // Case number comes from the row index and the name from the first column; the
                    // single force set is then filled from the remaining columns.
                    PrzypadekObc pc = new PrzypadekObc(i, tab[i, 0], 1);

                    for (int j = 1; j < columns; j++)
                    {
                        var val = Math.Round(Convert.ToDouble(tab[i, j]), 2);
                        switch (j)
                        {
                            case 1: pc.Forces[0].N = val; break;
                            case 2: pc.Forces[0].Mx = val; break;
                            case 3: pc.Forces[0].My = val; break;
                            case 4: pc.Forces[0].Hx = val; break;
                            case 5: pc.Forces[0].Hy = val; break;
                            default: break;
                        }
                    }

                    LoadCases[wayOfLoadApp].Add(pc);
                }

                // Selects the first imported case; with zero rows the list is empty, so activeCase
                // becomes null.
                indexCurrentCase = 0;
                importMode = false;
            }
            else
            {
                // Shows the localized fo_importError text when the clipboard has no data or a
                // column count other than six.
                System.Windows.MessageBox.Show(TranslationSource.DDD("fo_importError"), "SolleRelRuszt", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }
        #endregion
    }
}
