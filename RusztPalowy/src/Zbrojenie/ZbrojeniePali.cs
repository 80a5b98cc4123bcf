/*
 * Estimates concrete, reinforcement and cost for each pile set of a pile foundation and exposes
 * the results as bindable properties. CalculateAllData runs the steps in a fixed order. It builds
 * one PileSet per UkladPali, holding a LoadCase per MES load case plus a closing MAX case, and
 * computes concrete volume and total length. It then fills per-pile bar counts with random values,
 * copies the per-pile maximum into the MAX case, derives steel consumption from that MAX case and
 * prices every set. Sets are matched to UP.pilesSets by position, so both lists must keep the same
 * order, and changing a unit price later reprices all sets.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Windows;

namespace RusztPalowy.Zbrojenie
{
    [Serializable()]
    public class ZbrojeniePali : INotifyPropertyChanged
    {
        /// <summary>
        /// CallerMemberName supplies the calling property's name when no argument is given; the
        /// setters here pass the name explicitly.
        /// </summary>
        private void NotifyChange([CallerMemberName] string propertyChange = "") //zastapienie nazwy wlasciwosci przez string - "purePropertyChange"
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyChange));
        }

        /// <summary>
        /// NonSerialized on the backing field keeps subscribers out of binary serialization; after
        /// deserialization the field is null rather than the empty delegate, which is why
        /// NotifyChange invokes it with ?.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged = delegate { };


        [field: NonSerialized]
        public event EventHandler<KreslarzEventArgs> ElemDoRysPropertyChanged;

        /// <summary>
        /// Raised only when there is a subscriber and the constructor has finished.
        /// </summary>
        protected virtual void OnElemDoRysPropertyChanged()
        {
            if (ElemDoRysPropertyChanged != null && firstStart == false)
            {
                ElemDoRysPropertyChanged(this, new KreslarzEventArgs());
            }
        }


        private int _concreteUnitPrice;
        public int concreteUnitPrice
        {
            get { return _concreteUnitPrice; }
            set
            {
                _concreteUnitPrice = value;
                NotifyChange("concreteUnitPrice");
                // While the constructor runs, firstStart is true, so setting the default prices
                // does not reprice; CalculatePrices needs pileSets and totalPilesLenghtInSets,
                // which only CalculateAllData fills.
                if (firstStart == false)
                {
                    CalculatePrices();
                }
            }
        }

        private int _reinfUnitPrice;
        public int reinfUnitPrice
        {
            get { return _reinfUnitPrice; }
            set
            {
                _reinfUnitPrice = value;
                NotifyChange("reinfUnitPrice");
                if (firstStart == false)
                {
                    CalculatePrices();
                }
            }
        }

        private int _boreholeUnitPrice;
        public int boreholeUnitPrice
        {
            get { return _boreholeUnitPrice; }
            set
            {
                _boreholeUnitPrice = value;
                NotifyChange("boreholeUnitPrice");
                if (firstStart == false)
                {
                    CalculatePrices();
                }
            }
        }

        private int _mobilizationPrice;
        public int mobilizationPrice
        {
            get { return _mobilizationPrice; }
            set
            {
                _mobilizationPrice = value;
                NotifyChange("mobilizationPrice");
                if (firstStart == false)
                {
                    CalculatePrices();
                }
            }
        }

        /// <summary>
        /// Lowest total over all sets, with each pile reinforced by its own bar count.
        /// </summary>
        private int _totalLowestPrice_reinfIndividual;
        public int totalLowestPrice_reinfIndividual
        {
            get { return _totalLowestPrice_reinfIndividual; }
            set
            {
                _totalLowestPrice_reinfIndividual = value;
                NotifyChange("totalLowestPrice_reinfIndividual");
            }
        }

        /// <summary>
        /// Total of the set that gives totalLowestPrice_reinfIndividual, priced with every pile
        /// reinforced like the most heavily reinforced one; it is not a separate minimum over the
        /// sets.
        /// </summary>
        private int _totalLowestPrice_reinfMax;
        public int totalLowestPrice_reinfMax
        {
            get { return _totalLowestPrice_reinfMax; }
            set
            {
                _totalLowestPrice_reinfMax = value;
                NotifyChange("totalLowestPrice_reinfMax");
            }
        }

        private string _lowestPriceSetName;
        public string lowestPriceSetName
        {
            get { return _lowestPriceSetName; }
            set
            {
                _lowestPriceSetName = value;
                NotifyChange("lowestPriceSetName");
            }
        }

        private ObservableCollection<PileSet> _pileSets;
        public ObservableCollection<PileSet> pileSets
        {
            get { return _pileSets; }
            set
            {
                _pileSets = value;
                NotifyChange("pileSets");
            }
        }

        private PileSet _activePileSet;
        public PileSet activePileSet
        {
            get { return _activePileSet; }
            set
            {
                _activePileSet = value;
                NotifyChange("activePileSet");
                if (activePileSet != null)
                {
                    // LoadCaseID is used as a position in loadCases, so the new set shows the case
                    // at the same position as before; a set without results gets no active case.
                    activeLoadCase = (activePileSet.loadCases != null) ? activePileSet.loadCases[LoadCaseID] : null;
                    //aktywny przypadek obc. jest pozniej zmieniany przy wybraniu nowego zestawu
                    //i wybiera sie taki sam przypadek obc. jaki byl wybrany w aktywnym zestawie
                    //(np. wybrano LoadCase o nr id=3, to taki LoadCase sie pokazuje w nowym zestawie

                }
            }
        }

        private LoadCase _activeLoadCase;
        public LoadCase activeLoadCase
        {
            get { return _activeLoadCase; }
            set
            {
                _activeLoadCase = value;
                NotifyChange("activeLoadCase");
                // A null assignment keeps the previous LoadCaseID, so the next set switch still
                // reuses the last chosen position.
                if (_activeLoadCase != null)
                {
                    LoadCaseID = _activeLoadCase.id;
                }
            }
        }

        public int LoadCaseID { get; set; }

        /// <summary>
        /// Unrounded total pile length per set, index-aligned with pileSets and read by
        /// CalculatePrices.
        /// </summary>
        List<double> totalPilesLenghtInSets;

        /// <summary>
        /// True only while the constructor runs; it stops the price setters from repricing before
        /// any sets exist.
        /// </summary>
        bool firstStart = true;
        public ZbrojeniePali()
        {
            concreteUnitPrice = 800;
            reinfUnitPrice = 5000;
            boreholeUnitPrice = 200;
            mobilizationPrice = 10000;

            LoadCaseID = 0;

            firstStart = false;
        }


        /// <summary>
        /// Resets LoadCaseID so the first case of the first set is selected. Each step needs the
        /// one before it: reinforcement consumption reads the MAX case filled by FillFakeReinfData,
        /// and pricing reads the consumptions and the length list.
        /// </summary>
        public void CalculateAllData(Podpora.UstrojPalowy UP)
        {
            LoadCaseID = 0;
            CreatePilesSetsAndLoadCasesList(UP);
            CalculateConcreteConsumptionAndTotalLength(UP);

            FillFakeReinfData(UP); //ten modul tworzy FakeData i nie uwzglednia rozkladu prz obc

            CalculateReinfConsumption(UP);

            totalPilesLenghtInSets = GiveListOftotalLenghts(UP);

            CalculatePrices();

            // Selects the first set again once prices are known, which raises the activePileSet
            // change again.
            activePileSet = (pileSets.Count > 0) ? pileSets[0] : null;

        }


        /// <summary>
        /// When UP.RezultatyMES is null, each set gets a null loadCases collection; the later steps
        /// call loadCases.Last() and need it to be non-null.
        /// </summary>
        private void CreatePilesSetsAndLoadCasesList(Podpora.UstrojPalowy UP)
        {

            pileSets = new ObservableCollection<PileSet>();
            
            foreach (Podpora.UkladPali zestaw in UP.pilesSets)
            {
                ObservableCollection<LoadCase> loadCases = null;
                if(UP.RezultatyMES !=null)
                {
                    loadCases = new ObservableCollection<LoadCase>();
                    ObservableCollection<PrzypadekObc> kolPrzyp = UP.RezultatyMES[zestaw.nr].kolPrzypObc;
                    ModelMES.WynikiMES wyniki = UP.RezultatyMES[zestaw.nr].wynikiMES;
                    foreach (PrzypadekObc przyp in kolPrzyp) //zakladajac, ze liczba przypadków obc. (ObC) jest taka sama
                                                             //w kazdym zestawie pali i dla każdego zestawu mamy ten sam przyp. ObC
                    {

                        // A case counts as having results when its list of global nodal
                        // displacements is not empty.
                        bool hasresults = (wyniki.Rezultaty[przyp.nr].ListaPrzemGlobWezlow.Count > 0) ? true : false;
                        LoadCase ObC = new LoadCase(przyp.name, przyp.nr, hasresults); //numerujemy przyp ObC tak samo, jak w UstrojeniuPalowym
                        loadCases.Add(ObC);
                    }
                    // The MAX case gets the id after the last real case, e.g. cases 0, 1, 2 give
                    // MAX id 3, and it keeps the default hasResults = true. Last() needs at least
                    // one case in kolPrzyp.
                    LoadCase maxPrzyp = new LoadCase("MAX", loadCases.Last().id + 1);
                    loadCases.Add(maxPrzyp);
                }
                PileSet pileSet = new PileSet(zestaw.name, zestaw.nr, loadCases);
                pileSets.Add(pileSet);
            }
            activePileSet = (pileSets.Count > 0) ? pileSets[0] : null;
        }

        private void CalculateConcreteConsumptionAndTotalLength(Podpora.UstrojPalowy UP)
        {
            int count = 0;
            // Circular section uses π·fi²/4, e.g. fi = 0.8 gives 0.503; any other section type
            // uses B·H.
            double Ap = (UP.crossSectionType == TypPrzekrPopPala.okragly) ? (Math.PI * Math.Pow(UP.fi, 2) * 0.25) : UP.B * UP.H;
            foreach (Podpora.UkladPali zestaw in UP.pilesSets)
            {
                // e.g. a total length of 100 × 0.503 gives 50.27, stored rounded to 50.3; the
                // length is also stored rounded to one decimal.
                double concreteConsumption = zestaw.totalPilesLenght * Ap; //objetosc betonu w danym zestawie 

                pileSets[count].concreteConsumption = Math.Round(concreteConsumption, 1);
                pileSets[count].totalPilesLength = Math.Round(zestaw.totalPilesLenght, 1);
                count++;
            }
        }

        /// <summary>
        /// Reads only the MAX case of each set, which holds the largest bar count per pile found
        /// over the load cases.
        /// </summary>
        private void CalculateReinfConsumption(Podpora.UstrojPalowy UP)
        {
            double steelDensity = 7.85; //stal 
            double reinfDiameter = UP.fi_reinf * 0.001;
            // e.g. fi_reinf = 20 gives a diameter of 0.02 and a bar area of 0.000314.
            double Ap = Math.PI * reinfDiameter * reinfDiameter * 0.25; //przekrój poprzeczny jednego pręta zbrojeniowego


            int count = 0;
            foreach (Podpora.UkladPali zestaw in UP.pilesSets)
            {
                PileSet set = pileSets[count];
                LoadCase lastLoadCase = set.loadCases.Last();
                if (lastLoadCase != null)
                {
                    if (lastLoadCase.hasResults == true)
                    {


                        double lenghtOfBarsInSet = 0.0;
                        int maxNrOfBarsInSet = 0;
                        int numOfPile = 0;
                        foreach (Podpora.Pal pal in zestaw.listOfPiles.Values)
                        {
                            // Bar counts are read by position, so listOfPiles.Values must
                            // enumerate in the same order as when FillFakeReinfData added the
                            // entries; a null entry counts as zero bars.
                            int maxNrOfBarsInPile = (lastLoadCase.pilesReinfData[numOfPile] != null) ? lastLoadCase.pilesReinfData[numOfPile].nrOfBars : 0;
                            // Accumulates bar area × bar count × pile length, e.g. 0.000314 × 12 ×
                            // 10 = 0.0377 for a pile of length 10 with 12 bars.
                            lenghtOfBarsInSet += Ap * maxNrOfBarsInPile * pal.L;

                            if (maxNrOfBarsInPile > maxNrOfBarsInSet)
                            {
                                maxNrOfBarsInSet = maxNrOfBarsInPile;
                            }
                            numOfPile++;
                        }
                        // e.g. 0.0377 × 7.85 = 0.296, then rounded to three decimals.
                        double reinfIndividualConsumption = lenghtOfBarsInSet * steelDensity; //zuzycie stali w calym zestawie zestawu (każdy pal zbrojony wg zbr. indyw)
                        set.reinfIndividualConsumption = Math.Round(reinfIndividualConsumption, 3);

                        // Applies the set's largest per-pile bar count along the whole pile length
                        // of the set.
                        double reinfMaxConsumption = Ap * zestaw.totalPilesLenght * maxNrOfBarsInSet * steelDensity; //zuzycie stali w calym zestawie (każdy pal zbrojony wg zbr. NAJWIEKSZEGO PALA)
                        set.reinfMaxConsumption = Math.Round(reinfMaxConsumption, 3);
                    }
                }
                count++;
            }
        }

        /// <summary>
        /// Each lowest total starts from a large value, so the first set priced below it becomes
        /// the lowest; the strict &lt; keeps the earlier set on a tie. Example: 50.3 × 800 + 100 ×
        /// 200 + 10000 + 0.296 × 5000 = 40240 + 20000 + 10000 + 1480 = 71720.
        /// </summary>
        private void CalculatePrices()
        {
            totalLowestPrice_reinfIndividual = 100000000;
            totalLowestPrice_reinfMax = 1000000000;
            int count = 0;
            foreach (PileSet set in pileSets)
            {
                double totalPilesLenght = totalPilesLenghtInSets[count];

                double concPrice = set.concreteConsumption * concreteUnitPrice;
                double boreholePrice = totalPilesLenght * boreholeUnitPrice;

                double reinfPrice_Individual = set.reinfIndividualConsumption * reinfUnitPrice;
                double reinfPrice_Max = set.reinfMaxConsumption * reinfUnitPrice;

                // The cast to int drops the fraction, e.g. 71720.9 becomes 71720.
                set.totalPrice_reinfIndividual = (int)(concPrice + boreholePrice + mobilizationPrice + reinfPrice_Individual); 
                set.totalPrice_reinfMax = (int)(concPrice + boreholePrice + mobilizationPrice + reinfPrice_Max);

                if (set.totalPrice_reinfIndividual < totalLowestPrice_reinfIndividual)
                {
                    totalLowestPrice_reinfIndividual = set.totalPrice_reinfIndividual;
                    totalLowestPrice_reinfMax = set.totalPrice_reinfMax;
                    lowestPriceSetName = set.name;
                }
                count++;
            }
        }

        /// <summary>
        /// Values are unrounded, unlike PileSet.totalPilesLength.
        /// </summary>
        private List<double> GiveListOftotalLenghts(Podpora.UstrojPalowy UP)
        {
            List<double> totalLenghts = new List<double>();
            foreach (Podpora.UkladPali zestaw in UP.pilesSets)
            {
                totalLenghts.Add(zestaw.totalPilesLenght);
            }
            return totalLenghts;
        }


        /// <summary>
        /// Every case except the last (MAX) gets a new pilesReinfData. Cases with results get one
        /// entry per pile, and cases without results stay empty. A new Random is created on each
        /// call, so the counts change every time CalculateAllData runs.
        /// </summary>
        private void FillFakeReinfData(Podpora.UstrojPalowy UP)
        {
            int count = 0;
            Random r = new Random();
            //w kolejnych zestawach palowych dla wszystkich przyp. obc. z wynikami dopisuje sie losowa liczbe pretow (6-19)
            //W przyp. obc ma sie listę palow (z nazwa palu i z liczba pretow)

            foreach (Podpora.UkladPali zestaw in UP.pilesSets)
            {
                PileSet set = pileSets[count];
                int nLoadCases = set.loadCases.Count;

                for (int i = 0; i<nLoadCases - 1; i++)
                {
                    LoadCase loadCase = set.loadCases[i];
                    loadCase.pilesReinfData = new ObservableCollection<ReinfData>();
                    if (loadCase.hasResults == true)
                    {

                        foreach (Podpora.Pal pal in zestaw.listOfPiles.Values)
                        {
 
                            // The node is taken at half the pile's node count, truncated: 7 nodes
                            // give 3.
                            int knotNr = (int)(0.5 * pal.MESknots.Count);
                            // The upper bound of Next is exclusive, so counts fall between 6 and
                            // 19.
                            int nrOfBars = r.Next(6, 20);

                            ReinfData rd = new ReinfData(pal.name, knotNr, nrOfBars);
                            loadCase.pilesReinfData.Add(rd);
                        }

                    }
                }

                LoadCase lastLoadCase = set.loadCases.Last(); //kombinacja MAX (zawiera listę palow, z lista pilesReinfData)

                lastLoadCase.pilesReinfData = new ObservableCollection<ReinfData>();
                // MAX entries are added by pile position k, in the same order in which the
                // per-case entries were added.
                for (int k = 0; k < zestaw.listOfPiles.Count; k++)
                {
                    ReinfData reinfData_max = GiveMaxReinfData(set, nLoadCases, k); //gdzie k to numer palu w liście

                    lastLoadCase.pilesReinfData.Add(reinfData_max);
                }


                count++;
            }
        }


        /// <summary>
        /// Scans every case except the last (MAX) and, for pile position k, picks the first case
        /// with the highest bar count; because of the strict &gt;, counts 8, 15, 15 choose the
        /// second case. If no case has results, the index stays 0, and an empty collection there
        /// yields null, which CalculateReinfConsumption counts as zero bars. The result is a new
        /// ReinfData, so the MAX entry is a separate object from the source case's entry.
        /// </summary>
        private ReinfData GiveMaxReinfData(PileSet set, int nrOfLoadCases, int k)
        {

            int numOfMaxLoadCase = 0;
            int maxNrOfReinfBars = 0;
            for (int i = 0; i < nrOfLoadCases - 1; i++)
            {
                LoadCase loadCase = set.loadCases[i];
                if (loadCase.hasResults == true && loadCase.pilesReinfData[k].nrOfBars > maxNrOfReinfBars)
                {
                    maxNrOfReinfBars = loadCase.pilesReinfData[k].nrOfBars;
                    numOfMaxLoadCase = i;
                }
            }

            LoadCase maxloadCase = set.loadCases[numOfMaxLoadCase];
            if (maxloadCase.pilesReinfData.Count > 0)
            {
                ReinfData maxReinfData = maxloadCase.pilesReinfData[k];
                return new ReinfData(maxReinfData.pileName, maxReinfData.knotNr, maxReinfData.nrOfBars);
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// View model for one pile set: nr, name and loadCases are plain properties without change
        /// notification, while the computed quantities and prices raise PropertyChanged.
        /// </summary>
        [Serializable()]
        public class PileSet : INotifyPropertyChanged
        {
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged = delegate { };
            private void NotifyChange([CallerMemberName] string propertyChange = "") //zastapienie nazwy wlasciwosci przez string - "purePropertyChange"
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyChange));
            }

            private int _nr;
            public int nr
            {
                get { return _nr; }
                set { _nr = value; }
            }

            private string _name;
            public string name
            {
                get { return _name; }
                set { _name = value; }
            }

            /// <summary>
            /// Holds the MES load cases in order, followed by the MAX case as the last element;
            /// null when no MES results were present.
            /// </summary>
            private ObservableCollection<LoadCase> _loadCases;
            public ObservableCollection<LoadCase> loadCases
            {
                get { return _loadCases; }
                set { _loadCases = value; }
            }

            private double _concreteConsumption;
            public double concreteConsumption
            {
                get { return _concreteConsumption; }
                set
                {
                    _concreteConsumption = value;
                    NotifyChange("concreteConsumption");
                }
            }

            private double _reinfIndividualConsumption;
            public double reinfIndividualConsumption
            {
                get { return _reinfIndividualConsumption; }
                set
                {
                    _reinfIndividualConsumption = value;
                    NotifyChange("reinfIndividualConsumption");
                }
            }


            private double _reinfMaxConsumption;
            public double reinfMaxConsumption
            {
                get { return _reinfMaxConsumption; }
                set
                {
                    _reinfMaxConsumption = value;
                    NotifyChange("reinfMaxConsumption");
                }
            }

            private double _totalPilesLength;
            public double totalPilesLength
            {
                get { return _totalPilesLength; }
                set
                {
                    _totalPilesLength = value;
                    NotifyChange("totalPilesLength");
                }
            }

            private int _totalPrice_reinfIndividual;
            public int totalPrice_reinfIndividual
            {
                get { return _totalPrice_reinfIndividual; }
                set
                {
                    _totalPrice_reinfIndividual = value;
                    NotifyChange("totalPrice_reinfIndividual");
                }
            }


            private int _totalPrice_reinfMax;
            public int totalPrice_reinfMax
            {
                get { return _totalPrice_reinfMax; }
                set
                {
                    _totalPrice_reinfMax = value;
                    NotifyChange("totalPrice_reinfMax");
                }
            }

            public PileSet(string name, int nr, ObservableCollection<LoadCase> loadCases)
            {
                this.name = name;
                this.nr = nr;
                this.loadCases = loadCases;
            }
        }

        [Serializable()]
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

            private bool _hasResults;
            public bool hasResults
            {
                get { return _hasResults; }
                set { _hasResults = value; }
            }

            private ObservableCollection<ReinfData> _pilesReinfData;
            public ObservableCollection<ReinfData> pilesReinfData
            {
                get { return _pilesReinfData; }
                set { _pilesReinfData = value; }
            }

            /// <summary>
            /// name2 joins id and name, e.g. id 3 and "MAX" give "3_MAX"; id defaults to -1 when
            /// omitted.
            /// </summary>
            public LoadCase(string name, int id = -1, bool hasResults = true)
            {
                this.name = name;
                this.id = id;
                this.hasResults = hasResults;
                name2 = Convert.ToString(id) + "_" + name;

            }
        }

        /// <summary>
        /// Bar count for one pile in one load case, together with the node number it refers to.
        /// </summary>
        [Serializable()]
        public class ReinfData
        {
            private string _pileName;
            public string pileName
            {
                get { return _pileName; }
                set { _pileName = value; }
            }

            private int _knotNr;
            public int knotNr
            {
                get { return _knotNr; }
                set { _knotNr = value; }
            }

            private int _nrOfBars;
            public int nrOfBars
            {
                get { return _nrOfBars; }
                set { _nrOfBars = value; }
            }

            public ReinfData(string pileName, int knotNr, int nrOfBars)
            {
                this.pileName = pileName;
                this.knotNr = knotNr;
                this.nrOfBars = nrOfBars;
            }
        }

    }
}
