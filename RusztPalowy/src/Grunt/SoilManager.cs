/*
 * Models a borehole for pile design: a table of soils, an ordered list of layers whose depths run
 * downward from the terrain (first Z1 is 0, Z2 values are negative), and the terrain, foundation
 * and water levels, all exposed to WPF binding through change notification and IDataErrorInfo
 * validation. The level and option setters tell the main window before and after a change, and
 * FO.allowToChangeProperty can block a single change. Before calculation the borehole is
 * validated, cloned and split at the water level into soilLayersCalculations. The Kxy/qxy/Kt and
 * Kz methods then store per-layer results keyed by pile-set number, and DrawSoilLayers draws the
 * layers and graphs those results for currentPileSet.
 */
using LC_CDM;
using LC_Soils;
using LC_Szkicowniki;
using LC_Szkicownik;
using RusztPalowy.Grunt;
using RusztPalowy.Podpora;
using RusztPalowy.Projektowanie;
using RusztPalowy.UsefullWindows;
using RusztPalowy.Widgets;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;

namespace RusztPalowy.Grunt
{
    [Serializable]
    public class SoilManager : System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.IDataErrorInfo
    {
        /// <summary>
        /// Raises PropertyChanged with the caller's member name unless a name is passed explicitly;
        /// every setter here passes its name explicitly.
        /// </summary>
        private void NotifyChange([System.Runtime.CompilerServices.CallerMemberNameAttribute] string propertyChange = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyChange));
            }
        }

        /// <summary>
        /// Soil table the layers draw their Soil from; ST.CurrentSoil is the soil that
        /// AddSoilLayerFromTable copies into a new layer.
        /// </summary>
        private LC_Soils.SoilsTable _ST;
        /// <summary>
        /// Layers as the user edits them, in top-to-bottom order; nr, Z1, Z2 and Thickness are kept
        /// consistent by the Renumerate and Recalculate methods.
        /// </summary>
        private ObservableCollection<MySoilLayer> _soilLayers;
        /// <summary>
        /// Deep copy of _soilLayers, with any layer that crosses the water level split in two;
        /// every calculation and graph method reads this list, never _soilLayers.
        /// </summary>
        private ObservableCollection<MySoilLayer> _soilLayersCalculations;
        private int _indexCurrentLayer;
        private MySoilLayer _currentLayer;
        private Analiza _analysisType;
        private double _fundLevel;
        private double _terrainLevel;
        private double _waterLevel;
        private KqKcDesignateWay _KcKqDesWay;
        private int _frictionRatioNr;
        private double _frictionRatio;
        private bool _frictionRatioVisible;
        private ObservableCollection<PileSet> _pileSets;
        private PileSet _currentPileSet;
        /// <summary>
        /// Set from the errorsInAnyParameters flag of the soils after nomogram calculation.
        /// </summary>
        private bool _errorsInSoilTable;

        /// <summary>
        /// NonSerialized on the backing field, so subscribers are not written out with the manager;
        /// raised to request a redraw.
        /// </summary>
        [field: NonSerializedAttribute()] public event EventHandler<KreslarzEventArgs> ElemDoRysPropertyChanged;
        /// <summary>
        /// Suppressed while firstStart is true, so the default constructor's level assignments do
        /// not trigger drawing before the object is complete.
        /// </summary>
        public virtual void OnElemDoRysPropertyChanged()
        {
            if (ElemDoRysPropertyChanged != null && firstStart == false)
            {
                ElemDoRysPropertyChanged(this, new KreslarzEventArgs());
            }
        }

        [field: System.NonSerializedAttribute()] public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged = delegate { };
        /// <summary>
        /// Invoked with (false, false) before and (true, true) after an accepted change in the
        /// level and option setters; the meaning of the two flags is decided by the subscriber.
        /// </summary>
        [field: System.NonSerializedAttribute()] public event System.Action<bool, bool> InformMWDataChanged = delegate { };

        /// <summary>
        /// True only while the default constructor runs; during that time the setters raise no
        /// InformMWDataChanged or redraw events, and CalculateParametersFromNomogramsOfEverySoil
        /// skips its confirmation dialog.
        /// </summary>
        private bool firstStart = true;

        /// <summary>
        /// Renumbers nr from 1 after a Remove, so the remaining layers keep consecutive numbers;
        /// other collection actions leave the numbers untouched.
        /// </summary>
        public void layers_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                int nrL = 1;
                foreach (MySoilLayer l in soilLayers)
                {
                    l.nr = nrL; nrL++;
                }
            }
        }

        /// <summary>
        /// Object-level error is always null; validation is reported per property through the
        /// indexer below.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        /// <summary>
        /// IDataErrorInfo validation: an empty string means valid, otherwise a translated prefix
        /// followed by "min ÷ max". The message is built only when min has been set, so max on its
        /// own never produces an error.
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
                    // Accepted range is -100 to 2000; for example a terrainLevel of 2500 sets min
                    // and gives the message suffix "-100 ÷ 2000".
                    case "terrainLevel":
                        {
                            if (terrainLevel < -100 || terrainLevel > 2000)
                            {
                                min = "-100";
                            }
                            max = "2000";
                        }
                        break;
                    // The foundation must lie above the bottom of the borehole in absolute terms.
                    // With terrainLevel 202 and a last Z2 of -15, zTopOfBorehole is 187, so a
                    // fundLevel of 187 or less yields the message "187.1 ÷ 2000".
                    case "fundLevel":
                        {
                            double zTopOfBorehole = 0; 
                            if (soilLayers != null && soilLayers.Count > 0)  {zTopOfBorehole = Math.Round(terrainLevel + soilLayers.Last().Z2, 2);}
                            else { zTopOfBorehole = Math.Round(terrainLevel, 2); }
                            if (fundLevel <= zTopOfBorehole)
                            {
                                min = string.Format("{0}", zTopOfBorehole + 0.1);
                            }
                            max= "2000";
                        }
                        break;
                    // Water is given relative to the terrain, so it must lie between 0 and the
                    // last layer's Z2; with a last Z2 of -15, a waterLevel of 1 or -16 gives "-15
                    // ÷ 0". With no layers the bound is 0, so only 0 is accepted.
                    case "waterLevel":
                        {
                            double z2OfLastLayer = 0 ;
                            if (soilLayers != null && soilLayers.Count > 0)  
                            {
                                z2OfLastLayer = Math.Round(soilLayers.Last().Z2, 2);
                            } 

                            if (waterLevel > 0 || waterLevel < z2OfLastLayer)
                            {
                                min = string.Format("{0}", z2OfLastLayer);
                            }
                            max = "0";
                        }
                        break;
                    default:
                        break;                                     
                }
                if(min!=string.Empty)
                { result = string.Format(RusztPalowy.TranslationSource.DDD("c_Tberror") + "{0} ÷ {1}", min, max); }
                
                return result;
            }
        }


        public SoilsTable ST
        {
            get { return _ST; }
            set { _ST = value; }
        }

        /// <summary>
        /// Replacing the collection does not renumber the layers or recompute their levels; callers
        /// must do that themselves.
        /// </summary>
        public ObservableCollection<MySoilLayer> soilLayers
        {
            get { return _soilLayers; }
            set
            {
                _soilLayers = value;
                NotifyChange("soilLayers");
            }
        }

        public ObservableCollection<MySoilLayer> soilLayersCalculations
        {
            get { return _soilLayersCalculations; }
            set
            {
                _soilLayersCalculations = value;
            }
        }

        /// <summary>
        /// Setting this also selects currentLayer; -1 or an index past the end clears it to null.
        /// soilLayers must exist unless the value is -1, because -1 skips the Count check.
        /// </summary>
        public int indexCurrentLayer
        {
            get { return _indexCurrentLayer; }
            set
            {
                _indexCurrentLayer = value;
                if (_indexCurrentLayer != -1 && soilLayers.Count > _indexCurrentLayer)
                {
                    currentLayer = soilLayers[_indexCurrentLayer];
                }
                else { currentLayer = null; }

                NotifyChange("indexCurrentLayer");
            }
        }
        public MySoilLayer currentLayer
        {
            get { return _currentLayer; }
            set
            {
                _currentLayer = value;
                NotifyChange("currentLayer");
            }
        }

        /// <summary>
        /// Same pattern as the other guarded setters: the pre-change notice is sent even when
        /// FO.allowToChangeProperty is false, in which case the value is kept and the flag is reset
        /// to true, so the veto lasts for exactly one assignment.
        /// </summary>
        public Analiza analysisType
        {
            get { return _analysisType; }
            set
            {
                if (firstStart == false)
                {
                    InformMWDataChanged(false, false);
                }

                if (FO.allowToChangeProperty == true)
                {
                    _analysisType = value;
                    NotifyChange("analysisType");

                    if (firstStart == false) { InformMWDataChanged(true, true); }
                }
                else
                {
                    FO.allowToChangeProperty = true;
                }

            }
        }

        /// <summary>
        /// Guarded like analysisType and also requests a redraw, because the foundation level is
        /// marked on the drawing.
        /// </summary>
        public double fundLevel
        {
            get { return _fundLevel; }
            set
            {
                if (firstStart == false)
                {
                    InformMWDataChanged(false, false);
                }

                if (FO.allowToChangeProperty == true)
                {
                    _fundLevel = value;
                    NotifyChange("fundLevel");
                    OnElemDoRysPropertyChanged();
                    if (firstStart == false) { InformMWDataChanged(true, true); }
                }
                else
                {
                    FO.allowToChangeProperty = true;
                }
            }
        }
        public double terrainLevel
        {
            get { return _terrainLevel; }
            set
            {
                if (firstStart == false)
                {
                    InformMWDataChanged(false, false);
                }

                if (FO.allowToChangeProperty == true)
                {
                    _terrainLevel = value;

                    NotifyChange("terrainLevel");

                    // Each layer's Z2r is terrainLevel + Z2, so changing the terrain shifts every
                    // absolute layer bottom; e.g. terrain 202 with Z2 -5 gives 197.
                    UpdateZ2rLevelsWhenTerrainLevelChanged();

                    OnElemDoRysPropertyChanged();

                    if (firstStart == false) { InformMWDataChanged(true, true); }
                }
                else
                {
                    FO.allowToChangeProperty = true;
                }
            }
        }
        public double waterLevel
        {
            get { return _waterLevel; }
            set
            {
                if (firstStart == false)
                {
                    InformMWDataChanged(false, false);
                }

                if (FO.allowToChangeProperty == true)
                {
                    _waterLevel = value;
                    NotifyChange("waterLevel");

                    OnElemDoRysPropertyChanged();

                    if (firstStart == false) { InformMWDataChanged(true, true); }
                }
                else
                {
                    FO.allowToChangeProperty = true;
                }
            }
        }

        /// <summary>
        /// Selects the method used for the Kq and Kc coefficients in
        /// Calculate_Kxy_qxy_Kt_forEverySoilLayer.
        /// </summary>
        public KqKcDesignateWay KcKqDesWay
        {
            get { return _KcKqDesWay; }
            set
            {
                if (firstStart == false)
                {
                    InformMWDataChanged(false, false);
                }
                if (FO.allowToChangeProperty == true)
                {
                    _KcKqDesWay = value;
                    NotifyChange("KcKqDesWay");
                    // The friction ratio is hidden only for BrinchHansen, because that branch of
                    // the coefficient calculation uses depth and width instead of frictionRatio or
                    // frictionRatioNr.
                    frictionRatioVisible = (_KcKqDesWay == KqKcDesignateWay.BrinchHansen) ? false : true;
                    if (firstStart == false) { InformMWDataChanged(true, true); }
                }
                else
                {
                    FO.allowToChangeProperty = true;
                }
            }
        }

        /// <summary>
        /// Index of the friction ratio: Coulomb reads the derived frictionRatio value, while
        /// CaquotKerisel passes this index directly to its lookup.
        /// </summary>
        public int frictionRatioNr
        {
            get { return _frictionRatioNr; }
            set
            {
                if (firstStart == false)
                {
                    InformMWDataChanged(false, false);
                }
                if (FO.allowToChangeProperty == true)
                {
                    _frictionRatioNr = value;
                    NotifyChange("frictionRatioNr");
                    UpdateFrictionRatio();
                    if (firstStart == false) { InformMWDataChanged(true, true); }
                }
                else
                {
                    FO.allowToChangeProperty = true;
                }
            }
        }

        /// <summary>
        /// Derived from frictionRatioNr by UpdateFrictionRatio; this setter is not guarded and does
        /// not notify the main window.
        /// </summary>
        public double frictionRatio
        {
            get { return _frictionRatio; }
            set
            {
                _frictionRatio = value;
                NotifyChange("frictionRatio");
            }
        }

        public bool frictionRatioVisible
        {
            get { return _frictionRatioVisible; }
            set
            {
                _frictionRatioVisible = value;
                NotifyChange("frictionRatioVisible");
            }
        }

        public ObservableCollection<PileSet> pileSets
        {
            get { return _pileSets; }
            set
            {
                _pileSets = value;
                NotifyChange("pileSets");
            }
        }

        /// <summary>
        /// PileSet is a struct, so this holds a copy; setting it requests a redraw so the graphs
        /// follow the chosen set.
        /// </summary>
        public PileSet currentPileSet
        {
            get { return _currentPileSet; }
            set
            {
                _currentPileSet = value;
                NotifyChange("currentPileSet");
                OnElemDoRysPropertyChanged();
            }
        }
        public bool errorsInSoilTable
        {
            get { return _errorsInSoilTable; }
            set
            {
                _errorsInSoilTable = value;
                NotifyChange("errorsInSoilTable");
            }
        }

        /// <summary>
        /// Builds a sample project: four soils, nomogram-derived parameters, a five-layer borehole,
        /// and default options. firstStart stays true until the last line, so none of these
        /// assignments raises change events.
        /// </summary>
        public SoilManager()
        {
            // Assigned while soilLayers is still null; UpdateZ2rLevelsWhenTerrainLevelChanged
            // tolerates that by checking for null.
            terrainLevel = 202;
            fundLevel = 200;
            waterLevel = -4;

            ST = new SoilsTable();
            ST.AddSingleSoilToTable("I", "G(B)", -1, 0.30, 15, 20.50, 16.4, 28, 38667, 29000, 22040, 1290, 39, 0.9, true, -1);
            ST.AddSingleSoilToTable("II", "Gpi(B)", -1, 0.70, 15, 19.00, 8.9, 16, 18223, 13667, 10387, 530, 17, 0.9, true, -1);
            ST.AddSingleSoilToTable("III", "Ps", 0.50, -1, 1, 18.50, 32.9, 0, 108889, 98000, 81340, 2875, 61, 0.9, true, -1);
            ST.AddSingleSoilToTable("IV", "Ż", 0.80, -1, 1, 20.00, 40.6, 0, 220000, 220000, 198000, 6144, 132, 0.9, true, -1);
            ST.CurrentSoilId = 0;

            // Runs without the confirmation dialog because firstStart is still true, and sets
            // errorsInSoilTable from the results.
            CalculateParametersFromNomogramsOfEverySoil();

            soilLayers = new ObservableCollection<MySoilLayer>();
            CreateTestBorehole();
            // Must follow CreateTestBorehole so that index 0 resolves to an existing layer.
            indexCurrentLayer = 0;
            analysisType = Analiza.nieliniowa;
            KcKqDesWay = KqKcDesignateWay.CaquotKerisel;
            // Through its setter this also sets frictionRatio to 0.667.
            frictionRatioNr = 2;
            errorsInSoilTable = false;
            firstStart = false;
        }

        /// <summary>
        /// Creates an empty borehole and takes only analysisType from BCdata. firstStart is cleared
        /// first, so that assignment already notifies the main window; ST and the other fields
        /// remain at their defaults.
        /// </summary>
        public SoilManager(BestCADdata BCdata)
        {
            firstStart = false;
            soilLayers = new ObservableCollection<MySoilLayer>();
            analysisType = BCdata.analysisType;
        }

        /// <summary>
        /// Maps 1, 2 and 3 to 0.333, 0.667 and 1; any other number leaves frictionRatio unchanged.
        /// </summary>
        private void UpdateFrictionRatio()
        {
            if (frictionRatioNr == 1) { frictionRatio = 0.333; }
            if (frictionRatioNr == 2) { frictionRatio = 0.667; }
            if (frictionRatioNr == 3) { frictionRatio = 1; }
        }

        /// <summary>
        /// Five contiguous layers from 0 to -15 using table soils 1, 0, 2, 1, 2; the fourth
        /// argument equals the default terrain 202 plus each Z2.
        /// </summary>
        private void CreateTestBorehole()
        {
            MySoilLayer l1 = new MySoilLayer(ST.Table[1], 0, -5.00, 197.00, 1);
            MySoilLayer l2 = new MySoilLayer(ST.Table[0], -5.00, -6.00, 196.00, 2);
            MySoilLayer l3 = new MySoilLayer(ST.Table[2], -6.00, -8.00, 194.00, 3);
            MySoilLayer l4 = new MySoilLayer(ST.Table[1], -8.00, -10.00, 192.00, 4);
            MySoilLayer l5 = new MySoilLayer(ST.Table[2], -10.00, -15.00, 187.00, 5);

            soilLayers.Add(l1);
            soilLayers.Add(l2);
            soilLayers.Add(l3);
            soilLayers.Add(l4);
            soilLayers.Add(l5);
        }

        /// <summary>
        /// Rebuilds pileSets from the given piles sets, clearing any existing entries, and selects
        /// the first. An empty input leaves currentPileSet at its previous value.
        /// </summary>
        public void FillPileSetsNames(ObservableCollection<UkladPali> pilesSets)
        {
            if (pileSets == null)
            {
                pileSets = new ObservableCollection<PileSet>();
            }
            else
            {
                pileSets.Clear();
            }

            foreach (UkladPali set in pilesSets)
            {
                // Display name combines number and name, e.g. nr 3 and name "A" give "3_A".
                string setNameForBoreholes = string.Format("{0}_{1}", set.nr, set.name);
                PileSet pSet = new PileSet();
                pSet.name = setNameForBoreholes;
                pSet.nr = set.nr;
                pileSets.Add(pSet);
            }
            if (pileSets.Count > 0) { currentPileSet = pileSets[0]; }
        }

        /// <summary>
        /// Adds a copy of ST.CurrentSoil after the current layer and renumbers. Depths are not
        /// recomputed here, so RecalculateSoilLayersLevels must run afterwards to place the new
        /// layer.
        /// </summary>
        public void AddSoilLayerFromTable()
        {
            if (ST.CurrentSoilId != -1)
            {
                MySoilLayer soilToAdd = new MySoilLayer(ST.CurrentSoil);
                int layerCount = soilLayers.Count;
                // Appends when the list has 0 or 1 layers or the last layer is current; otherwise
                // inserts just below the current one, e.g. 4 layers with index 1 inserts at
                // position 2.
                if (layerCount == 0 || layerCount == 1 || indexCurrentLayer == (layerCount - 1))
                {
                    soilLayers.Add(soilToAdd);
                }
                else
                {
                    soilLayers.Insert(indexCurrentLayer + 1, soilToAdd);
                }
                RenumerateSoilLayers();
            }
        }

        /// <summary>
        /// Swaps the current layer with its neighbour and renumbers; indexCurrentLayer and the
        /// depths are not changed here.
        /// </summary>
        public void MoveLayerUpOrDown(bool up)
        {
            if (up == true)
            {
                if (indexCurrentLayer > 0)
                {
                    soilLayers.Move(indexCurrentLayer, indexCurrentLayer - 1);
                }
            }
            else
            {
                if (indexCurrentLayer != -1 && indexCurrentLayer < soilLayers.Count - 1)
                {
                    soilLayers.Move(indexCurrentLayer, indexCurrentLayer + 1);
                }
            }
            RenumerateSoilLayers();
        }

        /// <summary>
        /// Makes depths consistent in one of two ways: from thicknesses (true), stacking down from
        /// 0, or from the Z2 values (false), sorting by them and deriving Z1 and thickness. Invalid
        /// input shows a warning and returns with nothing changed. Both paths then update Z2r and
        /// request a redraw.
        /// </summary>
        public void RecalculateSoilLayersLevels(bool thicknessChanged)
        {
            if (thicknessChanged)
            {
                // A zero thickness would give two layers the same floor, so the whole update is
                // refused.
                if (soilLayers.Any(a => a.Thickness == 0))
                {
                    System.Windows.MessageBox.Show(RusztPalowy.TranslationSource.DDD("so_err_thickZero"), RusztPalowy.TranslationSource.DDD("so_err_BPR"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    return;
                }
                double zTemp = 0; //Z1 of first layer should be 0
                foreach (MySoilLayer l in soilLayers)
                {
                    l.Z1 = zTemp;
                    // E.g. thicknesses 5, 1, 2 give Z1/Z2 of 0/-5, -5/-6 and -6/-8. This path
                    // keeps the existing list order and nr values.
                    l.Z2 = zTemp - l.Thickness;
                    zTemp = l.Z2;
                }
            }
            else
            {
                // Duplicate floors and a floor at 0 would each produce a zero-thickness layer, so
                // both cases are refused before sorting.
                List<double> ListOfZ2 = GetListOfZ2(soilLayers);
                IEnumerable<double> distinctZ2 = ListOfZ2.Distinct();

                if (ListOfZ2.Count != distinctZ2.Count())
                {
                    System.Windows.MessageBox.Show(RusztPalowy.TranslationSource.DDD("so_err_floorTheSame"), RusztPalowy.TranslationSource.DDD("so_err_BPR"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    return;
                }
                if (soilLayers.Any(a => a.Z2 == 0))
                {
                    System.Windows.MessageBox.Show(RusztPalowy.TranslationSource.DDD("so_err_floorZero"), RusztPalowy.TranslationSource.DDD("so_err_BPR"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    return;
                }

                // After sorting, each layer's Z1 is the previous layer's Z2 (0 for the first),
                // Thickness is |Z2 - Z1|, and nr is reassigned in the new order; e.g. floors -5,
                // -6, -8 give thicknesses 5, 1, 2.
                Extensions.SortObsCol(soilLayers, a => a.Z2, true);
                double zTemp = 0;
                int nr = 1;
                foreach (MySoilLayer l in soilLayers)
                {
                    l.Z1 = zTemp;
                    l.Thickness = Math.Abs(l.Z2 - l.Z1);
                    zTemp = l.Z2;
                    l.nr = nr; nr++;
                }
            }
            UpdateZ2rLevelsWhenTerrainLevelChanged();
            OnElemDoRysPropertyChanged();
        }

        private List<double> GetListOfZ2(ObservableCollection<MySoilLayer> list)
        {
            List<double> ListOfZ2 = new List<double>();
            foreach (MySoilLayer l in list)
            {
                ListOfZ2.Add(l.Z2);
            }
            return ListOfZ2;
        }

        public void RenumerateSoilLayers()
        {
            int nr = 1;
            foreach (MySoilLayer l in soilLayers)
            {
                l.nr = nr; nr++;
            }
        }

        private void UpdateZ2rLevelsWhenTerrainLevelChanged()
        {
            if (soilLayers != null)
            {
                foreach (MySoilLayer l in soilLayers)
                {
                    l.Z2r = terrainLevel + l.Z2;
                }
            }
        }

        /// <summary>
        /// Removes every layer that uses the deleted soil, matched by SoilID, then re-derives Z1
        /// and thicknesses from the remaining floors so that no gap is left.
        /// </summary>
        public void RemoveSoilLayersWhileSoilRemovedFromSoilsTable(Soil soilToRemove)
        {
            // Iterating backwards lets RemoveAt run without shifting the indices still to be
            // visited.
            for (int i = soilLayers.Count - 1; i > -1; i--)
            {
                if (soilLayers[i].Soil.SoilID == soilToRemove.SoilID)
                {
                    soilLayers.RemoveAt(i);
                }
            }
            RecalculateSoilLayersLevels(false);
        }

        /// <summary>
        /// Recalculates only the current soil, after a Yes to the confirmation; errorsInSoilTable
        /// then reflects this soil alone, not the whole table.
        /// </summary>
        public void CalculateParametersFromNomogramsOfCurrentSoil()
        {
            if (ST.CurrentSoil != null)
            {
                if (System.Windows.MessageBox.Show(RusztPalowy.TranslationSource.DDD("so_calc_SingleSoilInfo"), RusztPalowy.TranslationSource.DDD("so_calc_ChangeTitle"), System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning) == System.Windows.MessageBoxResult.Yes)
                {
                    ST.CurrentSoil.Calculate();
                    errorsInSoilTable = ST.CurrentSoil.errorsInAnyParameters;
                }
            }

        }

        /// <summary>
        /// Recalculates every soil in the table; errorsInSoilTable becomes true if any soil reports
        /// errors. Outside the constructor the user must confirm first, and a No changes nothing.
        /// </summary>
        public void CalculateParametersFromNomogramsOfEverySoil()
        {
            if (firstStart == false)
            {
                if (System.Windows.MessageBox.Show(RusztPalowy.TranslationSource.DDD("so_calc_AllSoilsInfo"), RusztPalowy.TranslationSource.DDD("so_calc_ChangeTitle"), System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning) == System.Windows.MessageBoxResult.Yes)
                {
                    foreach (Soil s in ST.Table)
                    {
                        s.Calculate();
                    }
                    errorsInSoilTable = ST.Table.ToList().Any(a => a.errorsInAnyParameters) == true ? true : false;
                }
            }
            else
            {
                foreach (Soil s in ST.Table)
                {
                    s.Calculate();
                }
                errorsInSoilTable = ST.Table.ToList().Any(a => a.errorsInAnyParameters) == true ? true : false;
            }
        }

        /// <summary>
        /// Checks, in order, for: layers exist, no zero thickness, no soil with parameter errors,
        /// distinct nonzero floors, and floors strictly descending in list order. It returns false
        /// at the first failure. On success it also rewrites Z1 and Z2 from the thicknesses as a
        /// side effect.
        /// </summary>
        public bool BoreholeIsCorrectlyDefined()
        {
            bool itIs = true;
            if (soilLayers == null || soilLayers.Count == 0)
            {
                itIs = false;
                return itIs;
            }
            if (soilLayers.Any(a => a.Thickness == 0))
            {
                itIs = false;
                return itIs;
            }
            if (soilLayers.Any(a => a.Soil.errorsInAnyParameters))
            {
                itIs = false;
                return itIs;
            }

            List<double> ListOfZ2 = GetListOfZ2(soilLayers);
            IEnumerable<double> distinctZ2 = ListOfZ2.Distinct();

            if (ListOfZ2.Count != distinctZ2.Count())
            {
                itIs = false;
                return itIs;
            }
            if (soilLayers.Any(a => a.Z2 == 0))
            {
                itIs = false;
                return itIs;
            }
            // E.g. floors -5, -6, -8 pass; -5, -8, -6 fail at the third layer because -6 >= -8.
            if (soilLayers.Count > 1)
            {
                double lastZ2 = soilLayers[0].Z2;
                for (int i = 1; i < soilLayers.Count; i++)
                {
                    if (soilLayers[i].Z2 >= lastZ2)
                    {
                        itIs = false;
                        return itIs;
                    }
                    lastZ2 = soilLayers[i].Z2;
                }
            }

            RecalculateSoilLayersLevels(true);
            return itIs;
        }

        /// <summary>
        /// Fills soilLayersCalculations from a deep clone, so splitting at the water table never
        /// alters the edited layers. With water at -4, a layer from 0 to -5 becomes a dry layer
        /// 0..-4 and an underwater layer -4..-5, and the layers below are renumbered.
        /// </summary>
        public void CreateAndFillSoilLayersUsedForCalculations()
        {
            soilLayersCalculations = (ObservableCollection<MySoilLayer>)FO.DeepClone(soilLayers);
            MySoilLayer l_border = null;
            foreach (MySoilLayer l in soilLayersCalculations)
            {
                // Comparisons are rounded to 2 decimals. A layer whose top is at or below the
                // water is wholly under water; with water at exactly -5, the layer 0..-5 is not
                // split and the layer starting at -5 is flagged.
                if (Math.Round(l.Z1, 2) <= Math.Round(waterLevel, 2))
                {
                    l.IsUnderWater = true;
                }
                // Only a layer whose top is above the water and whose floor is below it is split;
                // l_border keeps just the last such layer, so at most one extra layer is added.
                if (Math.Round(l.Z1, 2) > Math.Round(waterLevel, 2) && Math.Round(l.Z2,2) < Math.Round(waterLevel ,2))
                {
                    l_border = new MySoilLayer(l.Soil, waterLevel, l.Z2, 0, 0);
                    l_border.IsUnderWater = true;
                    l.Z2 = waterLevel;
                }
            }

            // Thickness, Z2r and nr are recomputed only when a split happened; otherwise the
            // cloned values are kept as they are.
            if (l_border != null)
            {
                soilLayersCalculations.Add(l_border);
                Extensions.SortObsCol(soilLayersCalculations, a => a.Z2, true);
                int nr = 1;
                foreach (MySoilLayer l in soilLayersCalculations)
                {
                    l.Thickness = Math.Abs(l.Z2 - l.Z1);
                    l.Z2r = terrainLevel + l.Z2;
                    l.nr = nr; nr++;
                }
            }
        }

        /// <summary>
        /// For one pile set, computes per-layer Kx, Ky, Kt and qx, qy at the layer top (z1) and
        /// bottom (z2), storing them in Kxy_qxy_Kt_data under set.nr.
        /// CreateAndFillSoilLayersUsedForCalculations must run first. Non-bearing layers receive a
        /// default, empty entry.
        /// </summary>
        public void Calculate_Kxy_qxy_Kt_forEverySoilLayer(UkladPali set, PlytaFund fundPlate, double fi, double B, double H, TypPrzekrPopPala crossSectionType, double Sn_IL, double Sn_ID, double Ss)
        {
            double b, h;
            // For kolowy sections both widths are fi; otherwise B and H are used as the two
            // widths.
            if (crossSectionType == TypPrzekrPopPala.kolowy) { b = fi; h = fi; }
            else { b = B; h = H; }

            double n0 = set.Return_n0(crossSectionType, fi, B, H);
            double kappa = Give_Kappa_coef(set, fundPlate, crossSectionType, fi,B);
            List<double> n1_n2_ = set.Return_average_n1_n2_forThePileSet(fundPlate, b, h);
            double n1 = n1_n2_[0];
            double n2 = n1_n2_[1];

            double m1 = n1_n2_[2];
            double m2 = n1_n2_[3];

            // This ksi applies only to Px and Py below; inside the loop ksi is reassigned to 0.7
            // or 0.8, and those values are the ones used for the q values.
            double ksi = crossSectionType == TypPrzekrPopPala.kolowy ? 0.85 : 1;

            double D0x = Give_diameter_D0(crossSectionType, false, fi, B, H);
            double D0y = Give_diameter_D0(crossSectionType, true, fi, B, H);
            // Px pairs n2, m2 with D0x (built from H for rectangles), and Py pairs n1, m1 with D0y
            // (built from B).
            double Px = n2*m2*ksi*D0x;
            double Py = n1*m1*ksi*D0y;


            foreach (MySoilLayer l in soilLayersCalculations)
            {
                // Replacing an existing entry lets the method be rerun for the same set without a
                // duplicate-key error from Add.
                if (l.Kxy_qxy_Kt_data.ContainsKey(set.nr)) { l.Kxy_qxy_Kt_data.Remove(set.nr); }
                if (l.Soil.IsBearing == true)
                {
                    double zc = l.Give_crit_depth_zc();
                    double hz = l.Give_interpol_level_hz(soilLayersCalculations, false);

                    // Strength parameters are scaled by 0.9 and 0.4, and the effective stress
                    // below uses a factor of 0.9.
                    double fi_obl = l.Soil.Fi * 0.9;
                    double coh_obl = l.Soil.Coh * 0.4;
                    double sigma_z1 = GiveEffectiveStress(l, soilLayersCalculations, 0.9, hz, true);
                    double sigma_z2 = GiveEffectiveStress(l, soilLayersCalculations, 0.9, hz, false);
                    double Kq_z1_b = 0.0, Kq_z2_b = 0.0, Kq_z1_h = 0.0, Kq_z2_h = 0.0;
                    double Kc_z1_b = 0.0, Kc_z2_b = 0.0, Kc_z1_h = 0.0, Kc_z2_h = 0.0;

                    // Only BrinchHansen varies with depth (hz and hz + Thickness) and width (b or
                    // h); Coulomb and CaquotKerisel give one Kq and one Kc for the whole layer. If
                    // the method is none of the three, all coefficients stay 0.
                    switch (KcKqDesWay)
                    {
                        case KqKcDesignateWay.BrinchHansen:
                            {
                                Kq_z1_b = BrinchHansenKqKc.GetKq(hz, b, fi_obl);
                                Kq_z2_b = BrinchHansenKqKc.GetKq(hz + l.Thickness, b, fi_obl);
                                Kq_z1_h = BrinchHansenKqKc.GetKq(hz, h, fi_obl);
                                Kq_z2_h = BrinchHansenKqKc.GetKq(hz + l.Thickness, h, fi_obl);
                                Kc_z1_b = BrinchHansenKqKc.GetKc(hz, b, fi_obl);
                                Kc_z2_b = BrinchHansenKqKc.GetKc(hz + l.Thickness, b, fi_obl);
                                Kc_z1_h = BrinchHansenKqKc.GetKc(hz, h, fi_obl);
                                Kc_z2_h = BrinchHansenKqKc.GetKc(hz + l.Thickness, h, fi_obl);
                            }
                            break;
                        case KqKcDesignateWay.Coulomb:
                            {
                                Kq_z1_b = CoulombKp.GetKp(fi_obl, frictionRatio);
                                Kq_z2_b = Kq_z1_b;
                                Kq_z1_h = Kq_z1_b;
                                Kq_z2_h = Kq_z1_b;
                                Kc_z1_b = CoulombKp.GetKc(fi_obl, frictionRatio);
                                Kc_z2_b = Kc_z1_b;
                                Kc_z1_h = Kc_z1_b;
                                Kc_z2_h = Kc_z1_b;
                            }
                            break;
                        case KqKcDesignateWay.CaquotKerisel:
                            {
                                Kq_z1_b = CaquotKeriselKp.GetKp(fi_obl, frictionRatioNr);
                                Kq_z2_b = Kq_z1_b;
                                Kq_z1_h = Kq_z1_b;
                                Kq_z2_h = Kq_z1_b;
                                Kc_z1_b = CaquotKeriselKp.GetKc(fi_obl, frictionRatioNr);
                                Kc_z2_b = Kc_z1_b;
                                Kc_z1_h = Kc_z1_b;
                                Kc_z2_h = Kc_z1_b;
                            }
                            break;
                    }

                    // Cohesive soils use Sn_IL and IL; the others use Sn_ID and ID. The choice
                    // selects both the fi coefficient and ksi.
                    double S_koef; double IL_ID; double konsWtorKoefFi;
                    if (l.Soil.isCohesive)
                    {
                        S_koef = Sn_IL;
                        IL_ID = l.Soil.IL;
                        konsWtorKoefFi = Give_fi_coeff(true, IL_ID);
                        ksi = 0.7;
                    }
                    else
                    {
                        S_koef = Sn_ID;
                        IL_ID = l.Soil.ID;
                        konsWtorKoefFi = Give_fi_coeff(false, IL_ID);
                        ksi = 0.8;
                    }


                    // The full Kx and Ky values; the branches below scale them linearly with depth
                    // until the critical depth zc is reached.
                    double Kt_value_z1_b_ = n0 * n2 * m2 * S_koef * kappa * konsWtorKoefFi * l.Soil.E0;
                    double Kt_value_z1_h_ = n0 * n1 * m1 * S_koef * kappa * konsWtorKoefFi * l.Soil.E0;

                    MySoilLayer.Kxy_qxy_Kt values = new MySoilLayer.Kxy_qxy_Kt();
                    // E.g. ksi 0.8, S_koef 1, Px 2, sigma 50, Kq 3 and a zero cohesion term give
                    // round(0.8·2·150) = 240.
                    values.qx_z1 = Math.Round(ksi * S_koef * Px * (sigma_z1 * Kq_z1_b + coh_obl * Kc_z1_b));
                    values.qx_z2 = Math.Round(ksi * S_koef * Px * (sigma_z2 * Kq_z2_b + coh_obl * Kc_z2_b));
                    values.qy_z1 = Math.Round(ksi * S_koef * Py * (sigma_z1 * Kq_z1_h + coh_obl * Kc_z1_h));
                    values.qy_z2 = Math.Round(ksi * S_koef * Py * (sigma_z2 * Kq_z2_h + coh_obl * Kc_z2_h));
                    double Kt_value = Give_Kt_value_forSingleLayer(set, l, konsWtorKoefFi, Ss);

                    // The top layer starts from 0 at its Z1. If it is thinner than zc its bottom
                    // value is scaled by Thickness/zc, e.g. zc 3, thickness 2 and Kt 900 give
                    // Kt_z2 600; otherwise the full value is reached at zs = Z1 - zc.
                    if (l.nr == 1)
                    {
                        if (l.Soil.IsBearing == true)
                        {
                            values.Kx_z1 = 0;
                            values.Ky_z1 = 0;
                            values.Kt_z1 = 0;
                            if (l.Thickness < zc && zc > 0)
                            {
                                values.Kx_z2 = Math.Round(Kt_value_z1_b_ * l.Thickness / zc);
                                values.Ky_z2 = Math.Round(Kt_value_z1_h_ * l.Thickness / zc);
                                values.Kt_z2 = Math.Round(Kt_value * l.Thickness / zc);
                                // zs = 1000 means no break point inside the layer; DrawSingleGraph
                                // then draws a straight line from the top value to the bottom
                                // value.
                                l.zs = 1000;
                            }
                            else
                            {
                                values.Kx_z2 = Math.Round(Kt_value_z1_b_);
                                values.Ky_z2 = Math.Round(Kt_value_z1_h_);
                                values.Kt_z2 = Math.Round(Kt_value);
                                l.zs = Math.Round(l.Z1 - zc, 2);
                            }
                        }
                    }
                    else
                    {
                        // Deeper layers start at depth hz: at or beyond zc the values are
                        // constant, otherwise the top value is scaled by hz/zc. E.g. zc 4, hz 1
                        // and thickness 5 give a top value of K/4 and reach the full K 3 below Z1.
                        if (hz >= zc)
                        {
                            values.Kx_z1 = Math.Round(Kt_value_z1_b_);
                            values.Kx_z2 = Math.Round(Kt_value_z1_b_);
                            values.Ky_z1 = Math.Round(Kt_value_z1_h_);
                            values.Ky_z2 = Math.Round(Kt_value_z1_h_);
                            values.Kt_z1 = Math.Round(Kt_value);
                            values.Kt_z2 = Math.Round(Kt_value);
                            l.zs = 1000;
                        }
                        else
                        {
                            values.Kx_z1 = Math.Round(Kt_value_z1_b_ * hz / zc);
                            values.Ky_z1 = Math.Round(Kt_value_z1_h_ * hz / zc);
                            values.Kt_z1 = Math.Round(Kt_value * hz / zc);
                            if (l.Thickness > (zc - hz))
                            {
                                values.Kx_z2 = Math.Round(Kt_value_z1_b_);
                                values.Ky_z2 = Math.Round(Kt_value_z1_h_);
                                values.Kt_z2 = Math.Round(Kt_value);
                                l.zs = Math.Round(l.Z1 - (zc - hz), 2);
                            }
                            else
                            {
                                values.Kx_z2 = Math.Round(Kt_value_z1_b_ * (hz + l.Thickness) / zc);
                                values.Ky_z2 = Math.Round(Kt_value_z1_h_ * (hz + l.Thickness) / zc);
                                values.Kt_z2 = Math.Round(Kt_value * (hz + l.Thickness) / zc);
                                l.zs = 1000;
                            }

                        }
                    }
                    l.Kxy_qxy_Kt_data.Add(set.nr, values);
                }
                else
                {
                    // Non-bearing layers still get an all-default entry, so lookups by set.nr in
                    // the drawing code find a key for every layer.
                    l.Kxy_qxy_Kt_data.Add(set.nr, new MySoilLayer.Kxy_qxy_Kt());
                }
            }
        }

        /// <summary>
        /// Kz = round(Sp·q·Pp/DKz) for bearing layers and 0 otherwise. Rectangles use the
        /// equivalent diameter sqrt(4BH/π) and area B·H; e.g. a kolowy pile with fi 0.5 has Pp
        /// 0.19635 and DKz 0.005, so q 1000 and Sp 1 give 39270.
        /// </summary>
        public void Calculate_Kz_forEverySoilLayer(TypPrzekrPopPala crossSectionType, double fi, double B, double H, double Sp)
        {
            double d, Pp;
            if (crossSectionType == TypPrzekrPopPala.kolowy) { d = fi; Pp = Math.PI * d * d * 0.25; }
            else { d = Math.Sqrt(4 * B * H / Math.PI); Pp = B * H; }

            // 1% of the diameter with a floor of 0.005; e.g. d 0.4 gives 0.005 and d 0.8 gives
            // 0.008.
            double DKz = Math.Max(0.005, 0.01 * d);            

            foreach (MySoilLayer l in soilLayersCalculations)
            {
                l.Kz = l.Soil.IsBearing == true ? Math.Round(Sp * l.Soil.q * Pp / DKz) : 0;
            }
        }

        /// <summary>
        /// Computes Kt as m1·Ss·fi_coeff·Gu, where Gu = E0/(2(1+ν)) and ν comes from
        /// KalkulatorParametrowPN using the soil name and its consistency symbol; e.g. E0 22040 and
        /// ν 0.3 give Gu 8477.
        /// </summary>
        private double Give_Kt_value_forSingleLayer(UkladPali set, MySoilLayer lay, double fi_coeff, double Ss)
        {
            string symb = KalkulatorParametrowPN.DAJ_SYMBOL_KONSOLIDACJI_SPOISTEGO(lay.Soil.Name);
            List<string> li = KalkulatorParametrowPN.PODZIEL_SYMBOLE_GRUNTU(lay.Soil.Name);

            double? ID = null;
            double? IL = null;

            // An ID or IL of -1 is passed on as null, which is how soils without that parameter
            // are defined in the constructor's table.
            if (lay.Soil.ID != -1) { ID = lay.Soil.ID; }
            if (lay.Soil.IL != -1) { IL = lay.Soil.IL; }

            double wsp_nu = KalkulatorParametrowPN.DAJ_param_wPoissona(ID, IL, lay.Soil.Name, symb, li);
            double Gu = (lay.Soil.E0 / (2 * (1 + wsp_nu)));
            double Kt_value = set.GiveGroupWorkCoeff_m1() * 1 * 1 * Ss * fi_coeff * Gu;

            // A result that rounds to 9999 is returned as 0.
            if (Math.Round(Kt_value) == 9999)
            {
                return 0;
            }
            return Kt_value;
        }

        /// <summary>
        /// Returns 1 for a blok foundation with exactly one row whose dX equals the pile width at 2
        /// decimals (fi for kolowy, B for prostokatny), e.g. fi 0.6 and dX 0.60. Otherwise it
        /// returns 1.2 for kolowy and 1.4 for other sections.
        /// </summary>
        private double Give_Kappa_coef(UkladPali set, PlytaFund fundPlate, TypPrzekrPopPala crossSectionType, double fi, double B)
        {
            if (fundPlate.fundType == FundType.blok && set.rowsOfPiles_mF.Count == 1)
            {
                double dX = Math.Round(set.rowsOfPiles_mF[0].dX, 2);
                if(crossSectionType == TypPrzekrPopPala.kolowy && dX == Math.Round(fi,2)){ return 1; }
                if(crossSectionType == TypPrzekrPopPala.prostokatny && dX == Math.Round(B,2)){ return 1; }
            }

            if (crossSectionType == TypPrzekrPopPala.kolowy) { return 1.2; }
            else { return 1.4; }
        }

        /// <summary>
        /// Step lookup: cohesive soils by IL (≤0 gives 0.65, ≤0.25 gives 0.45, ≤0.5 gives 0.35,
        /// above that 0.30), other soils by ID (&gt;0.67 gives 0.65, &gt;0.33 gives 0.45, ≥0.20
        /// gives 0.35, below that 0.30). E.g. IL 0.3 gives 0.35 and ID 0.5 gives 0.45.
        /// </summary>
        private double Give_fi_coeff(bool cohesive, double IDL)
        {
            if (cohesive)
            {
                if (IDL <= 0) { return 0.65; }
                else if (IDL <= 0.25) { return 0.45; }
                else if (IDL <= 0.50) { return 0.35; }
                else { return 0.30; }
            }
            else
            {
                if (IDL > 0.67) { return 0.65; }
                else if (IDL > 0.33) { return 0.45; }
                else if (IDL >= 0.20) { return 0.35; }
                else { return 0.30; }
            }
        }

        /// <summary>
        /// Below 1 the width x maps to 1.5x + 0.5, otherwise to x + 1; both formulas give 2 at x =
        /// 1, e.g. 0.6 gives 1.4 and 1.2 gives 2.2. The y direction uses B and the x direction uses
        /// H for non-kolowy sections.
        /// </summary>
        private double Give_diameter_D0(TypPrzekrPopPala crossSectionType, bool dirY, double fi, double B, double H)
        {
            if (crossSectionType == TypPrzekrPopPala.kolowy)
            {
                if (fi < 1) { return 1.5 * fi + 0.5; }
                else { return fi + 1; }
            }
            else
            {
                if (dirY)
                {
                    if (B < 1) { return 1.5 * B + 0.5; }
                    else { return B + 1; }
                }
                else
                {
                    if (H < 1) { return 1.5 * H + 0.5; }
                    else { return H + 1; }
                }
            }
        }

        /// <summary>
        /// Sums unit weight times height for the band of overlying soil between level Z1 + hz and
        /// the layer's top, adding the layer itself for its bottom (forZ1 false), then multiplies
        /// by gamma_m. E.g. hz 2, Z1 -5 and an upper layer with Gamma 19 give 38·0.9 = 34.2 at z1;
        /// a 1 m own layer with Gamma 20.5 gives 58.5·0.9 = 52.65 at z2.
        /// </summary>
        private double GiveEffectiveStress(MySoilLayer layer, ObservableCollection<MySoilLayer> soilLayerss, double gamma_m, double hz, bool forZ1)
        {
            if (soilLayerss == null || soilLayerss.Count == 0)
            {
                return 0.0;
            }
            // The top of the first layer in the list has no overburden, so its z1 stress is 0.
            if (layer.nr == soilLayerss[0].nr & forZ1 == true) 
            {
                return 0.0;
            }

            double wysokoscWarstwy = 0;
            // For layer 1 the level is 0, so no layer contributes; otherwise the band starts hz
            // above Z1 and is capped by the layers that actually exist above.
            double wysZasWarPonWarKryt = (layer.nr == 1) ? 0.0 : layer.Z1 + hz;
            double sigma_n = 0.0;
            foreach (MySoilLayer l in soilLayerss)
            {
                if (l.nr < layer.nr && wysZasWarPonWarKryt > l.Z2)
                {
                    // A layer lying wholly below the level counts with its full thickness; the
                    // layer containing the level counts only from the level down to its floor.
                    wysokoscWarstwy = (wysZasWarPonWarKryt > l.Z1) ? l.Thickness : wysZasWarPonWarKryt - l.Z2;
                    // Layers flagged IsUnderWater use Gamma - 10.
                    double gamma_w = (l.IsUnderWater) ? l.Soil.Gamma - 10 : l.Soil.Gamma;
                    sigma_n += wysokoscWarstwy * gamma_w;
                }
                if (l.nr == layer.nr && forZ1 == false)
                {
                    wysokoscWarstwy = l.Thickness;
                    double gamma_w = (l.IsUnderWater) ? l.Soil.Gamma - 10 : l.Soil.Gamma;
                    sigma_n += wysokoscWarstwy * gamma_w;
                }
                // Relies on the list being ordered by nr, so the loop can stop once it passes the
                // target layer.
                if (l.nr > layer.nr) { break; }
            }
            return gamma_m * sigma_n;
        }

        /// <summary>
        /// Builds the drawing: the terrain line and level mark, one coloured band per layer with
        /// labels, the foundation mark and water line, and, when correctSoilAndGeometry is true,
        /// the K and q graphs for currentPileSet placed side by side to the right. Vertical
        /// positions grow downward, so each layer band starts where the previous one ended.
        /// </summary>
        public ElementyDoNarysowania DrawSoilLayers(int canvasH, int canvasW, Jednostki jedn, Skala skala, LC_CDM.CDMPunkt middleFund, double fundL, bool correctSoilAndGeometry, bool considerFriction)
        {
            ElementyDoNarysowania doRys = new ElementyDoNarysowania(canvasH, canvasW, 0.5, 0.5, jedn, skala);
            // Height of the terrain above the foundation, e.g. 202 - 200 = 2, so the terrain line
            // is drawn 2 units above middleFund.
            double teriLev = terrainLevel - fundLevel;

            double sLx = 5.00; double sLy = 1.0;
            double posX = middleFund.Y - teriLev;
            double fundX = middleFund.X - 0.5 * (sLx - sLy);
            CDMPunkt p0 = new CDMPunkt(middleFund.X - 0.5 * fundL - sLx, posX);
            doRys.DodajLinie(p0, p0.PolarP(fundL + sLx + sLy, false, ""), Brushes.Black, 2, 1, 2);

            double znakPoziomu = 0.5 * sLx;
            doRys.DodajZnakKoty(p0.PolarP(znakPoziomu, false, ""), terrainLevel, 0.5, 0.5, 12, 16, Brushes.Black, Opcje.lightColor, Brushes.Black, false, true, 4, 50);
            foreach (MySoilLayer lay in soilLayers)
            {
                CDMPunkt pL = new CDMPunkt(fundX, posX);
                doRys.RysujProstokat(pL, true, fundL + sLx + sLy, lay.Thickness, 0.20, lay.layerColor, 0.8, 1);

                CDMPunkt pTxt = new CDMPunkt(p0.X, posX);
                string consVal = (lay.Soil.isCohesive) ? "IL = " + Convert.ToString(lay.Soil.IL) : "ID = " + Convert.ToString(lay.Soil.ID);
                string txt = "  " + lay.Soil.LayerSymbol + ", " + lay.Soil.Name2 + ", " + consVal;
                doRys.DodajTekst(pTxt, Brushes.Black, Brushes.Transparent, Brushes.Transparent, 0.9, 12, txt, 200, 20, 0, 0, HorizontalAlignment.Left, VerticalAlignment.Center, 2);

                doRys.DodajTekst(pTxt.PolarD(0.5 * lay.Thickness, false, "").PolarL(2, false, ""), Brushes.Black, Brushes.Transparent, Opcje.distinctColor, 1, 16, Convert.ToString(lay.nr), 35, 22, 1, 0, HorizontalAlignment.Center, VerticalAlignment.Center, 2);

                double zHeight = 18;
                doRys.DodajTekst1(pTxt.PolarD(lay.Thickness - zHeight / doRys.Mnoznik, false, "").PolarL(0.6, false, ""), Brushes.Black, Brushes.Transparent, Brushes.Transparent, 1, 14, string.Format("{0:F2}", lay.Z2), 50, zHeight, 0, 0, HorizontalAlignment.Center, VerticalAlignment.Center, 2);
                if (lay.nr == 1) { doRys.DodajTekst1(pTxt.PolarL(0.6, false, "").PolarG(zHeight / doRys.Mnoznik, false, ""), Brushes.Black, Brushes.Transparent, Brushes.Transparent, 1, 14, "0.00", 50, zHeight, 0, 0, HorizontalAlignment.Center, VerticalAlignment.Center, 2); }

                posX += lay.Thickness;
            }
            doRys.DodajZnakKoty(middleFund, fundLevel, 0.5, 0.5, 12, 16, Brushes.Black, Opcje.lightColor, Brushes.Black, false, true, 4, 50);

            // The water line is drawn only when the water level is between 0 and the last floor
            // (compared at 2 decimals); its mark shows the absolute level terrainLevel +
            // waterLevel.
            if (soilLayers != null && soilLayers.Count > 0 && waterLevel <= 0 && Math.Round(waterLevel, 2) >= Math.Round(soilLayers.Last().Z2, 2))
            {
                CDMPunkt pW = p0.PolarG(waterLevel, false, "");
                doRys.DodajLiniePrzerywana(pW, pW.PolarP(fundL + sLx + sLy, false, ""), Brushes.Blue, 2.5, 0.2, 0.1, 1, 2);

                double znakPW = Math.Round(terrainLevel + waterLevel, 2);
                doRys.DodajZnakKoty(pW.PolarP(0.7 * sLx, false, ""), znakPW, 0.5, 0.5, 12, 16, Brushes.Blue, Brushes.Blue, Brushes.Black, false, true, 4, 50);
            }

            if (correctSoilAndGeometry)
            {
                double maxX;
                double pX = middleFund.X + 0.5 * fundL + sLy + 2;
                // Scales the graphs so that the largest Kx or Ky bottom value is 5 units wide,
                // e.g. a maximum of 3000 gives 600 per unit; the q graphs use a tenth of that
                // scale, so q 120 is 2 units wide.
                double Xscale = GiveMaxValueFromGraphs(currentPileSet.nr) / 5;
                double XscaleQ = 0.1 * Xscale;

                CDMPunkt pRd = new CDMPunkt(pX, middleFund.Y - teriLev);
                DrawSingleGraph(doRys, GraphType.Kxy, true, false, pRd, Opcje.mainBackgroundColor, Xscale, out maxX);
                // Each graph starts 2 units to the right of the widest point of the previous one,
                // taken from the maxX it returns.
                pRd = pRd.PolarP((maxX / Xscale) + 2, false, "");
                DrawSingleGraph(doRys, GraphType.Kxy, false, false, pRd, Opcje.mainBackgroundColor, Xscale, out maxX);

                if (considerFriction == true)
                {
                    pRd = pRd.PolarP((maxX / Xscale) + 2, false, "");
                    DrawSingleGraph(doRys, GraphType.Kt, false, false, pRd, Opcje.lightColor, Xscale, out maxX);
                }

                pRd = pRd.PolarP((maxX / Xscale) + 2, false, "");
                DrawSingleGraph(doRys, GraphType.qxy, false, true, pRd, Opcje.distinctColor, XscaleQ, out maxX);
                pRd = pRd.PolarP((maxX / XscaleQ) + 2, false, "");
                DrawSingleGraph(doRys, GraphType.qxy, false, false, pRd, Opcje.distinctColor, XscaleQ, out maxX);
            }
            return doRys;
        }

        /// <summary>
        /// Largest Kx_z2 or Ky_z2 for the set; top values and Kt are not considered, and layers
        /// without data are skipped.
        /// </summary>
        private double GiveMaxValueFromGraphs(int setNr)
        {
            double maxVal = 0;
            foreach (MySoilLayer l in soilLayersCalculations)
            {
                if (l.Kxy_qxy_Kt_data.Count > 0)
                {
                    MySoilLayer.Kxy_qxy_Kt kxy = l.Kxy_qxy_Kt_data[setNr];
                    if (kxy.Kx_z2 > maxVal) { maxVal = kxy.Kx_z2; }
                    if (kxy.Ky_z2 > maxVal) { maxVal = kxy.Ky_z2; }
                }
            }

            return maxVal;
        }

        /// <summary>
        /// Draws one column of polygons, one per layer, running downward from p0. Values are
        /// divided by Xscale to give widths, and maxX returns the largest bottom value so that the
        /// caller can place the next graph.
        /// </summary>
        private void DrawSingleGraph(ElementyDoNarysowania elem, GraphType grType, bool Kx, bool qx, CDMPunkt p0, SolidColorBrush color, double Xscale, out double maxX)
        {
            double Ystart = p0.Y;
            maxX = 0;
            string symb = "";
            double zHeight = 18;

            foreach (MySoilLayer l in soilLayersCalculations)
            {
                if (l.Kxy_qxy_Kt_data.Count > 0 && pileSets.Count > 0)
                {
                    double z1 = 0, z2 = 0;
                    switch (grType)
                    {
                        case GraphType.Kxy:
                            if (Kx) { z1 = l.Kxy_qxy_Kt_data[currentPileSet.nr].Kx_z1; z2 = l.Kxy_qxy_Kt_data[currentPileSet.nr].Kx_z2; symb = "Kx [kPa]"; }
                            else { z1 = l.Kxy_qxy_Kt_data[currentPileSet.nr].Ky_z1; z2 = l.Kxy_qxy_Kt_data[currentPileSet.nr].Ky_z2; symb = "Ky [kPa]"; }
                            break;
                        case GraphType.qxy:
                            if (qx) { z1 = l.Kxy_qxy_Kt_data[currentPileSet.nr].qx_z1; z2 = l.Kxy_qxy_Kt_data[currentPileSet.nr].qx_z2; symb = "qx.gr [kPa]"; }
                            else { z1 = l.Kxy_qxy_Kt_data[currentPileSet.nr].qy_z1; z2 = l.Kxy_qxy_Kt_data[currentPileSet.nr].qy_z2; symb = "qy.gr [kPa]"; }
                            break;
                        case GraphType.Kt:
                            z1 = l.Kxy_qxy_Kt_data[currentPileSet.nr].Kt_z1; z2 = l.Kxy_qxy_Kt_data[currentPileSet.nr].Kt_z2; symb = "Kt [kPa]";
                            break;
                    }

                    if (z2 > maxX) { maxX = z2; }

                    CDMPunkt p1 = new CDMPunkt(p0.X, Ystart);
                    CDMPunkt p2 = p1.PolarP(z1 / Xscale, false, "");
                    CDMPunkt p3 = new CDMPunkt(p0.X, Ystart + l.Thickness);
                    CDMPunkt p4 = p3.PolarP(z2 / Xscale, false, "");
                    // The break point p5 is at the depth Z1 - zs below the layer top with the
                    // bottom value's width; it is used only when zs is not the 1000 marker and
                    // never for q graphs.
                    CDMPunkt p5 = l.zs != 1000 ? new CDMPunkt(p4.X, Ystart + l.Z1 - l.zs) : null;

                    CDMKolekcjaPunktow punkty = new CDMKolekcjaPunktow();
                    punkty.Add(p1);
                    if (z1 != 0) { punkty.Add(p2); }
                    if (grType != GraphType.qxy && l.zs != 1000) { punkty.Add(p5); }
                    punkty.Add(p4);
                    punkty.Add(p3);

                    elem.DodajPoligon(punkty, color, Brushes.Black, 0.4, 1, 3, false, false);

                    // When the top and bottom values round to the same number, one label is placed
                    // mid-layer; otherwise the top value is shown at the top and the bottom value
                    // at the bottom.
                    if (Math.Round(z1) == Math.Round(z2))
                    {
                        CDMPunkt pt = p2.PolarD(0.5 * l.Thickness - 0.5 * zHeight / elem.Mnoznik, false, "").PolarP(0.1, false, "");
                        elem.DodajTekst(pt, Brushes.Black, Brushes.Transparent, Brushes.Transparent, 1, 14, string.Format("{0:F0}", z1), 80, zHeight, 0, 0, HorizontalAlignment.Left, VerticalAlignment.Center, 3);
                    }
                    else
                    {
                        elem.DodajTekst(p2.PolarP(0.1, false, ""), Brushes.Black, Brushes.Transparent, Brushes.Transparent, 1, 14, string.Format("{0:F0}", z1), 80, zHeight, 0, 0, HorizontalAlignment.Left, VerticalAlignment.Center, 3);
                        elem.DodajTekst(p4.PolarG(zHeight / elem.Mnoznik, false, "").PolarP(0.1, false, ""), Brushes.Black, Brushes.Transparent, Brushes.Transparent, 1, 14, string.Format("{0:F0}", z2), 80, zHeight, 0, 0, HorizontalAlignment.Left, VerticalAlignment.Center, 3);
                    }
                    // The heading is redrawn for every layer at the same point above the graph.
                    elem.DodajTekst(p0.PolarG(1, false, "").PolarP(0.5, false, ""), Brushes.Black, Brushes.Transparent, Opcje.distinctColor, 1, 16, symb, 80, 28, 1, 0, HorizontalAlignment.Center, VerticalAlignment.Center, 2);

                    Ystart += l.Thickness;
                }
            }
        }

        /// <summary>
        /// setId is a position in pileSets, not a PileSet.nr.
        /// </summary>
        public void SetPileSetToRender(int setId)
        {
            currentPileSet = pileSets[setId];
        }

        [System.Runtime.Serialization.OnDeserializing]
        void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
        {
        }

        /// <summary>
        /// Recomputes every layer's colour through SetColor once the object has been deserialized.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            SetColorsToAllLayersAfterDeserialization();
        }
        public void SetColorsToAllLayersAfterDeserialization()
        {
            foreach (MySoilLayer l in soilLayers)
            {
                l.layerColor = l.SetColor();
            }
        }

        /// <summary>
        /// Value type, so copies held in currentPileSet and pileSets change independently; nr is
        /// the key used in Kxy_qxy_Kt_data.
        /// </summary>
        [Serializable]
        public struct PileSet
        {
            public int nr { get; set; }
            public string name { get; set; }
        }
    }
}
