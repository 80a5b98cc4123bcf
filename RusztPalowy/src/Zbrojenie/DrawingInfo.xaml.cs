using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using RusztPalowy.Podpora;
using System.Runtime.CompilerServices;

namespace RusztPalowy.Zbrojenie
{
    /// <summary>
    /// Interaction logic for DrawingInfo.xaml
    /// </summary>
          
    public partial class DrawingInfo : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// The empty delegate means the event is never null, so the null check in NotifyChange
        /// always passes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate (object sender, PropertyChangedEventArgs e) { };
        private void NotifyChange([CallerMemberName] string propertyChange = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyChange));
        }
        /// <summary>
        /// Attached to every validated TextBox. Each Added error disables Generate and each Removed
        /// re-enables it, with no count kept: with two invalid fields, fixing one enables the
        /// button while the other is still wrong.
        /// </summary>
        private void Validation_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
                BT_generate.IsEnabled = false;

            if (e.Action == ValidationErrorEventAction.Removed)
                BT_generate.IsEnabled = true;
        }

        #region Properties

        UstrojPalowy UP;
        private string filePath;
        private ObservableCollection<UkladPali> _pilesSets;
        public ObservableCollection<UkladPali> pilesSets
        {
            get { return _pilesSets; }
            set
            {
                _pilesSets = value;
                NotifyChange("pilesSets");
            }
        }

        private UkladPali _currentSet;
        public UkladPali currentSet
        {
            get
            {
                return _currentSet;
            }

            // Changing the set rebuilds the pile list, which in turn selects the first pile and
            // recomputes the info text and bar count.
            set
            {
                _currentSet = value;

                NotifyChange("currentSet");

                FillPilesInPileSets();
            }
        }

        private ObservableCollection<Pal> _piles;
        public ObservableCollection<Pal> piles
        {
            get
            {
                return _piles;
            }

            set
            {
                _piles = value;

                NotifyChange("piles");
            }
        }

        private Pal _currentPile;
        public Pal currentPile
        {
            get
            {
                return _currentPile;
            }

            // The info text and bar count are recomputed on every pile change, including the null
            // assigned when a set has no piles.
            set
            {
                _currentPile = value;

                NotifyChange("currentPile");

                SetCurrentPileInfoText();
                SetNrOfBars();
            }
        }

        private string _pileInfoText;
        public string pileInfoText
        {
            get
            {
                return _pileInfoText;
            }

            set
            {
                _pileInfoText = value;

                NotifyChange("pileInfoText");
            }
        }

        private bool _reinfMaxPile;
        public bool reinfMaxPile
        {
            get
            {
                return _reinfMaxPile;
            }

            // Switching between the selected pile and the most loaded pile recomputes the bar
            // count at once.
            set
            {
                _reinfMaxPile = value;

                NotifyChange("reinfMaxPile");

                SetNrOfBars();

            }
        }

        private string _nrOfBarsString;
        public string nrOfBarsString
        {
            get
            {
                return _nrOfBarsString;
            }

            set
            {
                _nrOfBarsString = value;

                NotifyChange("nrOfBarsString");
            }
        }

        private int _nrOfBars;
        public int nrOfBars
        {
            get
            {
                return _nrOfBars;
            }

            // The display string is rebuilt from the stored count, so it shows "-1x" when no
            // results exist. UP must be set before this setter first runs.
            set
            {
                _nrOfBars = value;

                NotifyChange("nrOfBars");

                nrOfBarsString =
                    string.Format("{0}x φ{1} mm", nrOfBars, UP.fi_reinf);
            }
        }
        
        private string _reinfCover;
        public string reinfCover
        {
            get
            {
                return _reinfCover;
            }

            set
            {
                _reinfCover = value;

                NotifyChange("reinfCover");
            }
        }

        private int _anchorL;
        public int anchorL
        {
            get
            {
                return _anchorL;
            }

            set
            {
                _anchorL = value;

                NotifyChange("anchorL");
            }
        }

        private DrawingLateralReinfType _lateralReinfType;
        public DrawingLateralReinfType lateralReinfType
        {
            get
            {
                return _lateralReinfType;
            }

            set
            {
                _lateralReinfType = value;

                NotifyChange("lateralReinfType");
            }
        }
        
        private int _strz_delta;
        public int strz_delta
        {
            get
            {
                return _strz_delta;
            }

            set
            {
                _strz_delta = value;

                NotifyChange("strz_delta");
            }
        }

        private int _spir_delta;
        public int spir_delta
        {
            get
            {
                return _spir_delta;
            }

            set
            {
                _spir_delta = value;

                NotifyChange("spir_delta");
            }
        }

        private ObservableCollection<string> _lateralReinfFis;
        public ObservableCollection<string> lateralReinfFis
        {
            get
            {
                return _lateralReinfFis;
            }

            set
            {
                _lateralReinfFis = value;

                NotifyChange("lateralReinfFis");
            }
        }

        private string _currLatReinfFi;
        public string currLatReinfFi
        {
            get
            {
                return _currLatReinfFi;
            }

            set
            {
                _currLatReinfFi = value;

                NotifyChange("currLatReinfFi");
            }
        }

        private bool _mainBarsOnTotalPileL;
        public bool mainBarsOnTotalPileL
        {
            get
            {
                return _mainBarsOnTotalPileL;
            }

            set
            {
                _mainBarsOnTotalPileL = value;

                NotifyChange("mainBarsOnTotalPileL");
            }
        }
        
        private int _mainBarsEndPileDistans;
        public int mainBarsEndPileDistans
        {
            get
            {
                return _mainBarsEndPileDistans;
            }

            set
            {
                _mainBarsEndPileDistans = value;

                NotifyChange("mainBarsEndPileDistans");
            }
        }

        private bool _ifSepBars;
        public bool ifSepBars
        {
            get
            {
                return _ifSepBars;
            }

            set
            {
                _ifSepBars = value;

                NotifyChange("ifSepBars");
            }
        }

        private int _sepBars_delta;
        public int sepBars_delta
        {
            get
            {
                return _sepBars_delta;
            }

            set
            {
                _sepBars_delta = value;

                NotifyChange("sepBars_delta");
            }
        }

        private ObservableCollection<string> _sepBarsReinfFis;
        public ObservableCollection<string> sepBarsReinfFis
        {
            get
            {
                return _sepBarsReinfFis;
            }

            set
            {
                _sepBarsReinfFis = value;

                NotifyChange("sepBarsReinfFis");
            }
        }

        private string _currSepBarReinfFi;
        public string currSepBarReinfFi
        {
            get
            {
                return _currSepBarReinfFi;
            }

            set
            {
                _currSepBarReinfFi = value;

                NotifyChange("currSepBarReinfFi");
            }
        }

        #endregion

        /// <summary>
        /// DataContext and UP are assigned before InitializeComponent and before any property is
        /// set, because the bindings and the setter chain read UP. ShowDialog in the constructor
        /// blocks until the window closes.
        /// </summary>
        public DrawingInfo(UstrojPalowy UP, string filePath)
        {
            this.DataContext = this;
            this.UP = UP;
            this.filePath = filePath;
            InitializeComponent();

            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            this.Topmost = true;

            // FillPileSets runs before SetInitialAdditionalData, so the first pile's data is shown
            // before the reinforcement defaults exist.
            FillPileSets();

            this.reinfMaxPile = false;

            reinfCover = string.Format("{0} {1} mm", TranslationSource.DDD("cd_barsCov"), UP.c_reinf);

            SetInitialAdditionalData();

            this.ShowDialog();
        }

        #region Methods

        /// <summary>
        /// Indexing element 0 throws if UP.pilesSets is empty. The collection instance is reused
        /// after the first call, so the ComboBox binding keeps pointing at the same object.
        /// </summary>
        private void FillPileSets()
        {
            if (pilesSets == null)
                pilesSets = new ObservableCollection<UkladPali>();
            else
                pilesSets.Clear();

            foreach (UkladPali pSet in UP.pilesSets)
                pilesSets.Add(pSet);

            // Assigning currentSet triggers FillPilesInPileSets through its setter.
            currentSet = pilesSets[0];
        }

        private void FillPilesInPileSets()
        {
            if (piles == null)
                piles = new ObservableCollection<Pal>();
            else
                piles.Clear();

            if (currentSet != null && currentSet.listOfPiles != null)
            {
                foreach (Pal pile in currentSet.listOfPiles.Values)
                    piles.Add(pile);
            }

            // A null pile leaves the info text empty and sets the bar count to -1.
            currentPile = piles.Count > 0 ? piles[0] : null;
        }

        private void SetCurrentPileInfoText()
        {
            if (currentPile != null)
            {
                string csString =
                    UP.crossSectionType == TypPrzekrPopPala.okragly ?
                    string.Format("{0}, φ = {1} m", TranslationSource.DDD("cd_round"), UP.fi)
                    : TranslationSource.DDD("cd_rect") +
                    ", B = " + string.Format("{0:F2}", UP.B) +
                    " m, H = " + string.Format("{0:F2}", UP.H) + " m";

                this.pileInfoText =
                    string.Format("{0}: {1}, X = {2} m, Y = {3} m,\n", TranslationSource.DDD("cd_rowNr"),
                    currentPile.rowNr,
                    string.Format("{0:F3}", currentPile.wspX),
                    string.Format("{0:F3}", currentPile.wspY))
                +
                    string.Format("L = {0} m, αX = {1}˚, αY = {2}˚, \n", string.Format("{0:F2}", currentPile.L),
                    Math.Round(this.currentPile.alfaX, 0), Math.Round(this.currentPile.alfaY, 0))
                    +
                    TranslationSource.DDD("cd_cs") + " " + csString + ",\n"
                    +
                    TranslationSource.DDD("cd_concClass") + " " + UP.materials.materialPali.beton.klasaBetonu +
                    ", " + TranslationSource.DDD("cd_steel") + " " + UP.materials.materialPali.stalZbroj.gatunekStali;
            }
            else
                this.pileInfoText = "";
        }

        /// <summary>
        /// Uses the last load case of the matching set. In "most loaded pile" mode, Max throws when
        /// pilesReinfData is empty and ignores hasResults. Otherwise -1 marks a missing pile record
        /// or missing results.
        /// </summary>
        private void SetNrOfBars()
        {
            if (currentPile != null)
            {
                ZbrojeniePali.PileSet pSet = UP.Zbroj.pileSets.FirstOrDefault(a => a.nr == this.currentSet.nr);

                if (pSet != null)
                {
                    ZbrojeniePali.LoadCase loadCase = pSet.loadCases.LastOrDefault();

                    if (loadCase != null)
                    {
                        if (reinfMaxPile)
                        {
                            int maxRes = loadCase.pilesReinfData.Max(a => a.nrOfBars);
                            nrOfBars = maxRes;
                        }
                        else
                        {
                            ZbrojeniePali.ReinfData rData = loadCase.pilesReinfData.FirstOrDefault(a => a.pileName == currentPile.name);

                            if (rData != null && loadCase.hasResults == true)
                                this.nrOfBars = rData.nrOfBars;
                            else
                                this.nrOfBars = -1;
                        }
                    }
                    else
                        this.nrOfBars = -1;
                }
                else
                    this.nrOfBars = -1;
            }
            else
                this.nrOfBars = -1;
        }

        /// <summary>
        /// Defaults: 12 mm lateral bars (index 3), 32 mm spacer bars (index 9) and anchorage
        /// 40·fi_reinf, for example 40·20 = 800 mm.
        /// </summary>
        private void SetInitialAdditionalData()
        {
            lateralReinfFis = new ObservableCollection<string>() {
                "6", "8", "10", "12", "14", "16", "18", "20", "25", "32" };
            currLatReinfFi = lateralReinfFis[3];

            lateralReinfType = DrawingLateralReinfType.spirala;
            strz_delta = 200;
            spir_delta = 200;

            anchorL = 40 * UP.fi_reinf;

            ifSepBars = true;
            sepBars_delta = 2000;
            sepBarsReinfFis = new ObservableCollection<string>() {
                "6", "8", "10", "12", "14", "16", "18", "20", "25", "32" };
            currSepBarReinfFi = sepBarsReinfFis[9];

            mainBarsOnTotalPileL = true;
            mainBarsEndPileDistans = 3000;
        }

        /// <summary>
        /// Writes rows of name, value, unit and description. The round section adds Fi and the
        /// rectangular one adds B and H, so the row count differs between them (2 against 3 section
        /// rows before L).
        /// </summary>
        public void GenerateDrawingFileData(ref bool exported, ref string exportedFilePath)
        {
            // A set with no piles has no pile to export.
            if (currentPile == null) { exported = false; return; }
            string drawingFilePath = this.GiveExportedFilePath();

            exportedFilePath = drawingFilePath;

            List<List<string>> content = new List<List<string>>();

            if (UP.crossSectionType == TypPrzekrPopPala.okragly)
            {
                List<string> rowCS = new List<string>()
                {
                    "typ pala",
                    "okragly",
                    "-",
                    "okragly lub prostokatny"
                };
                List<string> rowB = new List<string>()
                {
                    "Fi",
                    string.Format("{0}", UP.fi),
                    "m",
                    "srednica pala"
                };

                content.Add(rowCS);
                content.Add(rowB);
            }
            else
            {
                List<string> rowCS = new List<string>()
                {
                    "typ pala",
                    "prostokatny",
                    "-",
                    "okragly lub prostokatny"
                };
                List<string> rowB = new List<string>()
                {
                    "B",
                    string.Format("{0}", UP.B),
                    "m",
                    "wymiar przekroju pala na kierunku poprzecznym B płyty fund."
                };
                List<string> rowH = new List<string>()
                {
                    "H",
                    string.Format("{0}", UP.H),
                    "m",
                    "wymiar przekroju pala na kierunku podluznym L płyty fund."
                };

                content.Add(rowCS);
                content.Add(rowB);
                content.Add(rowH);
            }

            List<string> rowL = new List<string>()
            {
                "L",
                string.Format("{0}", currentPile.L),
                "m",
                "dlugosc pala"
            };
            List<string> rowBeton = new List<string>()
            {
                "beton",
                UP.materials.materialPali.beton.klasaBetonu ?? "",
                "-",
                "klasa betonu"
            };
            List<string> rowStal = new List<string>()
            {
                "stal",
                UP.materials.materialPali.stalZbroj.gatunekStali ?? "",
                "-",
                "gatunek stali"
            };
            // Written as -1 when no reinforcement results were found.
            List<string> rown = new List<string>()
            {
                "n",
                string.Format("{0}", this.nrOfBars),
                "szt.",
                "liczba pretow zbrojenia glownego"
            };
            List<string> rowFi1 = new List<string>()
            {
                "fi1",
                string.Format("{0}", UP.fi_reinf),
                "mm",
                "srednica pretow zbrojenia glownego"
            };
            List<string> rowC = new List<string>()
            {
                "c",
                string.Format("{0}", UP.c_reinf),
                "mm",
                "otulina pretow zbrojenia glownego"
            };
            string latReinType = this.lateralReinfType == DrawingLateralReinfType.spirala ? "spirala" : "strzemiona";
            List<string> rowType = new List<string>()
            {
                "poprzeczne",
                latReinType,
                "-",
                "typ zbrojenia poprzecznego"
            };
            List<string> rowFi2 = new List<string>()
            {
                "fi2",
                this.currLatReinfFi,
                "mm",
                "srednica pretow zbrojenia poprzecznego"
            };
            // Only the spacing of the chosen lateral type is written; the other field is ignored.
            string latReinDelta = this.lateralReinfType == DrawingLateralReinfType.spirala ?
                string.Format("{0:F0}", this.spir_delta) :
                string.Format("{0:F0}", this.strz_delta);
            List<string> rowD = new List<string>()
            {
                "d",
                latReinDelta,
                "mm",
                "rozstaw lub skok zbrojenia poprzecznego"
            };
            List<string> rowlbd = new List<string>()
            {
                "lbd",
                string.Format("{0}", this.anchorL),
                "mm",
                "dlugosc zakotwienia pretow w plycie fund."
            };
            List<string> rowLongBarsTotal = new List<string>()
            {
                "pelna",
                this.mainBarsOnTotalPileL == true ? "tak" : "nie",
                "-",
                "prety zbroj. glownego na calej dl. pala (tak lub nie)"
            };
            // When the bars run the full pile length the distance is written as 0, whatever value
            // the field holds.
            List<string> rowsBarEndDist = new List<string>()
            {
                "odleglosc",
                this.mainBarsOnTotalPileL == true ? "0" : string.Format("{0}", this.mainBarsEndPileDistans),
                "mm",
                "odleglosc pretow zbroj. gł. od podstawy pala"
            };
            List<string> rowsBarsSeps = new List<string>()
            {
                "dystanse",
                this.ifSepBars == true ? "tak" : "nie",
                "-",
                "prety dystansowe (wewnatrz kosza), plus ew. haki dla zawiesi"
            };
            List<string> rowsBarsSepsDelta = new List<string>()
            {
                "s",
                this.ifSepBars == true ? string.Format("{0}", this.sepBars_delta) : "0",
                "mm",
                "rozstaw pretow dystansowych"
            };
            List<string> rowFi3 = new List<string>()
            {
                "fi3",
                this.ifSepBars == false ? "0" : this.currSepBarReinfFi ?? "",
                "mm",
                "srednica pretow dystansowych"
            };

            content.Add(rowL);
            content.Add(rowBeton);
            content.Add(rowStal);
            content.Add(rown);
            content.Add(rowFi1);
            content.Add(rowC);
            content.Add(rowType);
            content.Add(rowFi2);
            content.Add(rowD);
            content.Add(rowlbd);
            content.Add(rowLongBarsTotal);
            content.Add(rowsBarEndDist);
            content.Add(rowsBarsSeps);
            content.Add(rowsBarsSepsDelta);
            content.Add(rowFi3);

            // Any failure to save is reported only through the exported flag; the exception itself
            // is discarded.
            try
            {
                Funkcje.SaveToCSVfile(drawingFilePath, content);
                exported = true;
            }
            catch
            {
                exported = false;
            }
        }

        /// <summary>
        /// Names the file "&lt;project&gt;_&lt;set&gt;_pal_&lt;pile&gt;.csv" next to the project
        /// file. If the project has never been saved, it uses
        /// "UnsavedFile_&lt;set&gt;_pal_&lt;pile&gt;.csv" in Documents\BestPalRuszt\Drawings and
        /// creates that folder on demand.
        /// </summary>
        private string GiveExportedFilePath()
        {
            string path = "";

            string pileSetName = currentSet.name + "_pal_" + currentPile.name + ".csv";
            string fileName = "";

            if (!System.IO.File.Exists(filePath))
            {
                string localFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                    + @"\BestPalRuszt\Drawings";
                if (!System.IO.Directory.Exists(localFolderPath))
                    System.IO.Directory.CreateDirectory(localFolderPath);

                fileName = "UnsavedFile_" + pileSetName;
                path = System.IO.Path.Combine(localFolderPath, fileName);
            }
            else
            {
                string folderPath = System.IO.Path.GetDirectoryName(filePath);
                fileName = System.IO.Path.GetFileNameWithoutExtension(filePath) + "_" + pileSetName;
                path = System.IO.Path.Combine(folderPath, fileName);
            }

            return path;
        }


        #endregion

        private void BT_generate_Click(object sender, RoutedEventArgs e)
        {
            string filePath = "";
            bool exporetedBool = false;
            this.GenerateDrawingFileData(ref exporetedBool, ref filePath);

            if (exporetedBool)
            {
                MessageBox.Show(TranslationSource.DDD("cd_exp1") + " \n" + filePath,
                    TranslationSource.DDD("cd_exp2"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show(TranslationSource.DDD("cd_exp3") + " *.csv.\n" +
                    TranslationSource.DDD("cd_exp4"),
                                   TranslationSource.DDD("cd_exp5"), MessageBoxButton.OK, MessageBoxImage.Stop);
            }
            
        }

        /// <summary>
        /// Clicking the panel takes focus from the TextBoxes, so their PropertyChanged bindings
        /// validate and commit.
        /// </summary>
        private void SPmain_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SPmain.Focus();
        }
    }
}
