/*
 * Code-behind for the main window: it holds the project objects (PG, UP, dane3D, SMWD, the pages)
 * and sends user actions to them through one page frame, a 2D canvas and a 3D canvas. Three state
 * flags form a chain: correctSoilAndGeometry, then currentStaticCalculations, then
 * currentReinforcementCalculations. Each setter clears the flags below it, sets the navigator
 * buttons' activity and mirrors its value into SMWD. Edits elsewhere come back through
 * ObjectDataChanged. It first asks the user for confirmation through FO.allowToChangeProperty,
 * then invalidates results. In BestCADcalc mode the window builds the model, calculates, renders
 * result bitmaps with a BackgroundWorker and closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Bitmap = System.Drawing.Bitmap;
using System.IO;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Shapes;
using System.Windows.Threading;
using RusztPalowy.BAkonektor;
using RusztPalowy.Grunt;
using RusztPalowy.ModelMES;
using static RusztPalowy.ModelMES.WynikiMES;
using RusztPalowy.MainWindowPages;
using RusztPalowy.ObslugaDanych;
using RusztPalowy.Podpora;
using RusztPalowy.RaportWord;
using System.Linq;

namespace RusztPalowy
{
    /// <summary>
    /// Main window in program (inherits from Window class).
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        #region Pola prywatne
        /// <summary>
        /// Starts in 3D. The constructor calls _ustawCanvasa before any page sets drawingMode, so
        /// the 3D canvas is the visible one until the first navigation.
        /// </summary>
        private TrybRysowania _drawingMode = TrybRysowania._3D;
        private string _language;
        /// <summary>
        /// These backing fields should be written only through their properties. The setters
        /// cascade: clearing static results clears reinforcement results, and clearing
        /// soil/geometry correctness clears static results.
        /// </summary>
        private bool _currentStaticCalculations;
        private bool _currentReinforcementCalculations;
        private bool _correctSoilAndGeometry;
        private bool _naviObliczActive;
        private bool _naviObliczZelbetActive;
        private bool _BAsynchroEnabled;
        /// <summary>
        /// NawiObliczStatyke_Click writes this field directly. That skips the setter's confirmation
        /// prompt and its invalidation of results.
        /// </summary>
        private bool _connectedToBA;
        private bool _staticCalculationsInProgress;
        private DateTime _lastUpdateTime;
        /// <summary>
        /// Non-null only in BestCADcalc mode after the input was read without error.
        /// MainWindow_Loaded and NawiObliczStatyke_Click both test it before running the batch
        /// path.
        /// </summary>
        private BestCADdata BCdata;
        /// <summary>
        /// Gates the drag handling in myCanvas_MouseLeftButtonDown and myCanvas_MouseMove.
        /// </summary>
        private bool bt_Move_Pressed = true;
        #endregion

        #region Pola publiczne
        /// <summary>
        /// Wskazuje aktywnątę w nawigatorze
        /// </summary>
        public Nawigator currentNavi { get; set; }

        /// <summary>
        /// Wskazuje, czy jest w aktywnym trybie zaawansowanym, rejestracja po dostępem do funkcjonalności związanych z normami
        /// </summary>
        public bool isRegistered = true;

        /// <summary>
        /// Język GUI - "eng" lub "pl-PL"
        /// </summary>
        public string language 
        { 
            get
            {
                return _language;
            }
            set
            {
                _language = value;
                // SMWD must already exist when language is first assigned, or this line throws
                // NullReferenceException. Both constructor branches create SMWD before setting
                // language.
                SMWD.language = _language;
                // SetLanguage swaps the translation culture and recolours the PL/EN buttons. An
                // empty or null value falls back to "pl-PL" there, but _language keeps what was
                // passed.
                SetLanguage(_language);
            }
        }

        /// <summary>
        /// Starts with an empty delegate, so raising the event works even with no subscriber.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        /// <summary>
        /// Tryb rysowania (2D lub 3D) wraz z podświetleniem odpowiedniego przycisku
        /// </summary>
        public TrybRysowania drawingMode
        {
            get
            {
                return _drawingMode;
            }
            set
            {
                _drawingMode = value;
                // CallerMemberName makes this raise "drawingMode". The setter only recolours the
                // 2D/3D buttons; canvas visibility changes separately, in _ustawCanvasa.
                NotifyChange();
                if (_drawingMode == TrybRysowania._3D)
                {
                    BT_3D.Background = opcje.activeButtonColor;
                    BT_2D.Background = opcje.inactiveButtonColor;
                }
                else
                {
                    BT_3D.Background = opcje.inactiveButtonColor;
                    BT_2D.Background = opcje.activeButtonColor;
                }
            }
        }

        /// <summary>
        /// Wskazuje, czy nie nastąpiła nieaktualizacja obliczeń (innymi słowy czy jest możliwość wyświetlenia wyników)
        /// </summary>
        public bool currentStaticCalculations
        {
            get
            {
                return _currentStaticCalculations;
            }
            private set
            {
                _currentStaticCalculations = value;
                // Mirrored into SMWD so the flag travels with a saved project. Also mirrored into
                // dane3D, which is null until CreateModels or UpdateObjectsAfterLoading builds it.
                SMWD.currentStaticCalculations = _currentStaticCalculations;
                if (dane3D != null) dane3D.wynikiStatykiAktualne = _currentStaticCalculations;
                NotifyChange();

                // The static calculation button is active only when the results are out of date
                // and the input is valid. After a successful calculation (value true) it turns
                // off; after an edit (false) with valid geometry it turns on.
                naviObliczActive = _currentStaticCalculations == false && correctSoilAndGeometry == true;

                // This takes a provisional value here. If the flag is cleared, the cascade below
                // runs the reinforcement setter, which recomputes the value from both flags.
                naviObliczZelbetActive = _currentStaticCalculations;

                // The dictionary is created in the constructor before any flag is assigned. The
                // null check covers a setter run before that point.
                if (tymAktywnNawiButtonow != null)  tymAktywnNawiButtonow[NawiObliczStatyke] = naviObliczActive;

                // Only clearing cascades. Setting static results to true leaves the reinforcement
                // flag as it was.
                if (_currentStaticCalculations == false) currentReinforcementCalculations = false;
            }
        }


        /// <summary>
        /// Wskazuje, czy nie nastąpiła nieaktualizacja obliczeń zbrojenia (innymi słowy czy jest możliwość wyświetlenia wyników zbrojenia)
        /// </summary>
        public bool currentReinforcementCalculations
        {
            get
            {
                return _currentReinforcementCalculations;
            }
            private set
            {
                _currentReinforcementCalculations = value;
                SMWD.currentReinfCalculations = _currentReinforcementCalculations;
                if (dane3D != null) dane3D.wynikiZelbetuAktualne = _currentReinforcementCalculations;
                NotifyChange();

                // Worked cases: static true and reinforcement false makes the reinforcement
                // calculation available; both true disables it and enables the reinforcement
                // results button; static false disables both.
                naviObliczZelbetActive = currentStaticCalculations == true && _currentReinforcementCalculations == false;

                if (tymAktywnNawiButtonow != null)
                {
                    tymAktywnNawiButtonow[NawiObliczZelbet] = naviObliczZelbetActive;
                    tymAktywnNawiButtonow[NawiRezultZelbet] = currentStaticCalculations == true && currentReinforcementCalculations == true;
                }
                
            }
        }

        /// <summary>
        /// Wskazuje, czy aktualnie nie pojawiły się błędy w oknie "Podłoże gruntowe" i "Układ palowy"
        /// </summary>
        public bool correctSoilAndGeometry
        {
            get
            {
                return _correctSoilAndGeometry;
            }
            // The setter is asymmetric. False is always stored. True is stored only if
            // IsSoilAndPilesDataCorrect passes; otherwise the field keeps its old value and the
            // validation messages have already been shown.
            set
            {
                if (value == false)
                {
                    _correctSoilAndGeometry = value;
                    // The static flag is cleared only when it is set, so its cascade and
                    // notifications do not run again for nothing.
                    if(currentStaticCalculations) currentStaticCalculations = false;
                    NotifyChange();
                    naviObliczActive = false;

                    //teraz wywołanie okna 03- Układ pali
                    if (firstAppStart == false && currentNavi >= Nawigator.Obciazenia)
                    {
                        NawiUkladyPali.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    }
                }
                else //gdy wszystko już mniej wiecej jest ok, wywołuj metodę CreateModels
                {
                    if (IsSoilAndPilesDataCorrect() == true)
                    {
                        _correctSoilAndGeometry = value;
                        // loadingMode (set by SetDeserializeData) stops model creation and the
                        // jump to the loads page during loading. UpdateObjectsAfterLoading then
                        // builds the 3D objects from the results already loaded.
                        if(!loadingMode) CreateModels();
                        NotifyChange();

                        //teraz wywołanie okna 04-Obciążenia
                        if(!loadingMode) NawiObciazenia.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

                        naviObliczActive = true;
                    }
                }
                // This uses the stored field rather than value, so a rejected true leaves the
                // buttons enabled or disabled as they were.
                UpdateDicOfNaviActivity(_correctSoilAndGeometry);

                SMWD.correctSoilAndGeometry = _correctSoilAndGeometry;
            }
        }

        /// <summary>
        /// Bound state of the static calculation button; it is driven by the flag setters above.
        /// </summary>
        public bool naviObliczActive
        {
            get
            {
                return _naviObliczActive;
            }
            set
            {
                _naviObliczActive = value;
                NotifyChange();
            }
        }

        public bool naviObliczZelbetActive
        {
            get
            {
                return _naviObliczZelbetActive;
            }
            set
            {
                _naviObliczZelbetActive = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// True only inside SetDeserializeData. It makes correctSoilAndGeometry skip CreateModels
        /// and the page switch.
        /// </summary>
        private bool loadingMode { get; set; } //do wstrzymania przelaczania na okna projektowe

        /// <summary>
        /// Wskazuje na stan dostępności opcji synchronizacji opcji własności.
        /// </summary>
        public bool BAsynchroEnabled 
        { 
            get
            {
                return _BAsynchroEnabled;
            }
            set
            {
                _BAsynchroEnabled = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// Oznacza, że jest połączenie pomiędzy programem BestPalRuszt a pluginem BestAnalysis.
        /// </summary>
        public bool connectedToBA 
        { 
            get
            {
                return _connectedToBA;
            }
            set
            {
                // First phase of the change protocol: if static results are current, the user is
                // asked. The answer lands in FO.allowToChangeProperty.
                if (firstAppStart == false) ObjectDataChanged(false, false);

                // A refusal leaves the value unchanged and resets the permission to true, ready
                // for the next change. The same reset happens during the first start.
                if (FO.allowToChangeProperty == true)
                {
                    _connectedToBA = value;
                    NotifyChange();
                    if (firstAppStart == false)
                    {
                        // Second phase: results are invalidated and the model must be rebuilt.
                        // Then the file watch is started or its token is cancelled, depending on
                        // the new value.
                        ObjectDataChanged(true, true);
                        if (BAcon != null)
                        {
                            if (_connectedToBA == true) StartConnectingToBA();
                        }
                        if (_connectedToBA == false)
                        {
                            if (tokenSource != null)
                            {
                                tokenSource.Cancel(); //rezygnacja z ciągłego sprawdzenia łączności z BA
                            }
                        }
                    }
                    else
                        FO.allowToChangeProperty = true;
                }
                else
                    FO.allowToChangeProperty = true;
            }
        }

        /// <summary>
        /// Informuje o aktualnie prowadzonych obliczeniach statycznych.
        /// </summary>
        public bool staticCalculationsInProgress 
        {
            get
            {
                return _staticCalculationsInProgress;
            }
            set
            {
                _staticCalculationsInProgress = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// Czas ostatniego przkazania danych z programu BestAnalysis.
        /// </summary>
        public DateTime lastUpdateTime 
        {
            get
            {
                return _lastUpdateTime;
            }
            set
            {
                _lastUpdateTime = value;
                NotifyChange();
            }
        }
        
        /// <summary>
        /// Set only by _setPage and then put into frame.Content.
        /// </summary>
        public Page activePage { get; set; }  //konkretny obiekt Page w menu np. Page_UkladyPali
        #endregion

        #region Pola niepubliczne
        /// <summary>
        /// Draws on myCanvas2D in RedrawCanvas2DWspolny. It is a field initialiser, so it exists
        /// before the constructor runs.
        /// </summary>
        private KreslarzWspolny KreslarzWspolny2D = new KreslarzWspolny(); //to strona odpowiedzialna za pole myCanvas2D
        /// <summary>
        /// Replaced by WlaczObslugeTBNaCanvas with the object being edited on the canvas.
        /// </summary>
        private object bindingSource = new object();
        /// <summary>
        /// The same instance is shared by Kreslarz3D and Dane3D, so changes made for rendering show
        /// in both. UpdateObjectsAfterLoading replaces it.
        /// </summary>
        private Ustawienia3D ustawienia3D = new Ustawienia3D();
        private Opcje opcje = new Opcje();

        /// <summary>
        /// A single TextBox is reused for editing on the canvas. The handler is created again each
        /// time the PlytaFund or Obciazenia page opens, and stays null before that, hence the null
        /// guards and try/catch around it.
        /// </summary>
        private TextBox TBNaCanvas = new TextBox(); //jest tu to bo obsługa i metoda WlaczObslugeTBNaCanvas odniesiona jest do głównego MW
        private TBEventHandlers TBNaCanvasHandler;

        /// <summary>
        /// Cleared at the end of the constructor. After that, changes to connectedToBA and
        /// correctSoilAndGeometry prompt the user and navigate.
        /// </summary>
        private bool firstAppStart = true; //oznaczenie pierwszego włączenia programu (a więc np. nie będzie sprawdzania przy pierwsyzm wczytaniu tytułu okna 
                                           //i wykonania niepotrzebnych czynności

        private bool BestCADcalc;
        private bool showCalcAndRenderWindows;
        /// <summary>
        /// True while result images are rendered. It shrinks the fitting margin in
        /// WysrodkujOrazSkalujMyCanvasa from 19/20 to 4/5.
        /// </summary>
        private bool BCrenderingMode;

        private RusztPalowy.ObslugaDanych.BCrenderWindow BCwin;

        private bool errorsOnPage;
        /// <summary>
        /// True while BT_PL_Click or BT_EN_Click refills lists. In that window ObjectDataChanged
        /// does nothing, so a refilled list cannot trigger a confirmation prompt or invalidate
        /// results.
        /// </summary>
        private bool languageChange;
        public bool MouseCapturedOnMyCanvas;

        #region Wartości do obsługi eventów przesuwania widoku na canvasie - wsp. myszy i modelu na Canvasie
        private UIElement source_myCanvas;
        /// <summary>
        /// Drag state. It holds the canvas Left/Top at the press and the last mouse position in
        /// baseCanvas coordinates; each move adds the difference since the previous event.
        /// </summary>
        private double x_myCanvas2D, x_baseCanvas, y_myCanvas2D, y_baseCanvas;
        #endregion

        #region Zmienne do zaznaczania widoku 3D i jego rozmiarów przed klonowaniem
        /// <summary>
        /// Filled in MainWindow_Loaded with the canvas sizes truncated to whole units.
        /// </summary>
        double myCanvas3D_Height;
        double myCanvas3D_Width;
        double myCanvas2D_Height;
        double myCanvas2D_Width;
        #endregion

        #region Station for Bottom expander
        /// <summary>
        /// The bottom row height saved on collapse and restored on expand.
        /// </summary>
        GridLength BottomRowStart;
        #endregion

        #region Dicts of Navigator data
        /// <summary>
        /// Keyed by the six page buttons. It is built before the pages are created, so the values
        /// are null; BT_Navigator_Click only calls ContainsKey, and _setPage reads the page fields
        /// directly.
        /// </summary>
        private Dictionary<Button, Page> _pageDataDict;
        private Dictionary<Button, Nawigator> _nawigatorDataDict;
        /// <summary>
        /// Unlike the other two dictionaries, this one also holds the two calculation buttons,
        /// which have no page.
        /// </summary>
        private Dictionary<Button, bool> tymAktywnNawiButtonow;
        #endregion

        #region Allow DRAW After START
        /// <summary>
        /// Built by CreateModels or UpdateObjectsAfterLoading from RezultatyMES[1].
        /// BT_3D_changeView_Click uses it.
        /// </summary>
        private Kreslarz3D KreslarzNaCanvas3D;
        private PodlozeGruntowe PG;
        /// <summary>
        /// NewCommand_Executed replaces this instance. Every RegisterObjects* subscription then has
        /// to be made again on the new object.
        /// </summary>
        public UstrojPalowy UP;
        private RaportInfo RI;
        #endregion
        #endregion


        #region Pola publiczne wczytywane z plików źródłowych
        //Uwaga - do podpięcia podstron programu - należy zrobic je tu publiczne a nie jako powłączane z plików w kompilacji.
        public Page_Podloze _page_Podloze;
        /// <summary>
        /// The first four pages are recreated in UpdateObjectsAfterLoading. _page_3D and
        /// _page_Zelbet live as long as the window. In BestCADcalc mode _page_PlytaFund and
        /// _page_Zelbet are never created.
        /// </summary>
        public Page_PlytaFund _page_PlytaFund;
        public Page_UkladyPali _page_UkladyPali;
        public Page_Obciazenia _page_Obciazenia;
        public Page_3D _page_3D;
        public Page_Zelbet _page_Zelbet;
        #endregion

        #region Dane3D
        public Dane3D dane3D;
        #endregion

        #region Serializator danych
        public SerializationMWdata SMWD;
        #endregion

        #region Inne zmienne przekazywane
        /// <summary>
        /// Created only in the normal-mode constructor branch. It survives NewCommand_Executed, so
        /// RegisterObjectsChanges unsubscribes before subscribing.
        /// </summary>
        private Konektor BAcon;
        private Task BAconTask;
        /// <summary>
        /// A new source is created on every StartConnectingToBA. It is cancelled when the
        /// connection flag is cleared or a static calculation starts.
        /// </summary>
        private CancellationTokenSource tokenSource;
        #endregion

        #region Do rysowania Canvasa 2D
        private void NotifyChange([CallerMemberName] string propertyChange = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyChange));
            }
        }

        private void Redraw2D(object source, KreslarzEventArgs e)
        {
            // Every drawing-element change recentres the view, whatever the event argument's
            // centring flag says. The redraw itself happens only in 2D mode.
            RedrawCanvas2DWspolny(e.czyWysrodkowac, true);
        }
        #endregion

        #region Metody w trybie BestCAD (trochę się powtarzają, ale nie mam sugestii jak je poprawić)
        private BackgroundWorker BCworker;
        #endregion

        #region -= Statyka - aktualne dla listy App =-
        /// <summary>
        /// Funkcja wywoływana w momencie pojawienia się lub nie pojawienia się w trakcie generowania statyki możliwości wyświetlania 
        /// wyników statyki
        /// </summary>
        /// <param name="blokadaOknaGlownego"></param>
        /// <param name="czyAktualneWynikiStatyki"></param>
        private void StaticCalculationChanged(bool blokadaOknaGlownego, bool czyAktualneWynikiStatyki)
        {
            // Raised by UP through ObliczeniaPropertyChanged. While blocked, the whole window is
            // disabled; the second argument goes through the cascading setter.
            this.IsEnabled = !blokadaOknaGlownego;
            currentStaticCalculations = czyAktualneWynikiStatyki;
        }
        #endregion

        #region Sprawdzenie stanu Expandera z nawigatorem
        /// <summary>
        /// One handler is shared by the pages that report validation errors, so the latest count
        /// from any page decides. Any error disables the right expander.
        /// </summary>
        private void CheckValidationErrors(int errorCount)
        {
            if (errorCount > 0)
            {
                SP_RightExpander.IsEnabled = false;
                errorsOnPage = true;
            }            
            else
            {
                SP_RightExpander.IsEnabled = true;
                errorsOnPage = false;
            }
        }
        #endregion

        #region Messages on object data changes

        /// <summary>
        /// Two-phase protocol. A call with changeCalculationsStatus false only asks and stores the
        /// answer in FO.allowToChangeProperty. A call with true applies the change: it invalidates
        /// results, and with newModelNeeded it also clears correctSoilAndGeometry so the FEM model
        /// is rebuilt. Callers run (false, false), check the permission, and then run (true, true).
        /// </summary>
        private void ObjectDataChanged(bool changeCalculationsStatus, bool newModelNeeded)
        {
            if(languageChange == false)
            {
                if (currentStaticCalculations == true)
                {
                    if (changeCalculationsStatus == false)
                    {
                        // A question appears only when current static results would be lost.
                        // Otherwise the permission keeps whatever value it had.
                        if (MessageBox.Show(RusztPalowy.TranslationSource.DDD("c_changeResults"), RusztPalowy.TranslationSource.DDD("c_changeWarning"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                            FO.allowToChangeProperty = true;
                        else
                            FO.allowToChangeProperty = false;
                    }
                    else
                    {
                        if (newModelNeeded == true)
                        {
                            //model będzie tworzony od nowa jeszcze raz, gdy nastąpi dezaktualizacja obliczeń
                            correctSoilAndGeometry = false;
                        }
                        else
                        {
                            currentStaticCalculations = false;
                        }

                    }
                }

                // This runs even when there are no current results, so a structural edit still
                // forces a model rebuild. After the branch above has cleared the flag, this
                // condition is false.
                if (correctSoilAndGeometry == true & newModelNeeded == true)
                {
                    //model będzie tworzony od nowa jeszcze raz, gdy nastąpi dezaktualizacja obliczeń
                    correctSoilAndGeometry = false;
                }
            }
            
        }

        /// <summary>
        /// Same ask/apply protocol, limited to reinforcement results. The static results stay
        /// valid.
        /// </summary>
        private void ObjectDataForReinforcementChanged(bool changeCalculationsStatus)
        {
            if (currentReinforcementCalculations == true)
            {
                if (changeCalculationsStatus == false)
                {
                    if (MessageBox.Show(RusztPalowy.TranslationSource.DDD("c_changeResultsReinf"), RusztPalowy.TranslationSource.DDD("c_changeWarning"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                        FO.allowToChangeProperty = true;
                    else
                        FO.allowToChangeProperty = false;
                }
                else
                {
                    currentReinforcementCalculations = false;
                }
            }
        }

        /// <summary>
        /// Subscribed to BAcon.UpdateDataFromBA. Imported data replaces the current values without
        /// asking, then invalidates the results and forces a model rebuild.
        /// </summary>
        private void UpdateObjectFromBAfileWhenConnected(ExchangeData data)
        {
            UP.SetImportedDataFromBA(data);
            lastUpdateTime = System.DateTime.Now;
            RedrawCanvas2DWspolny(czyWysrodkowac : true, przerysujCalosc : true);

            ObjectDataChanged(true, true);
        }
        #endregion



        #region Rejestracja zmiany obiektów oraz zmian PropertyChanged
        /// <param name="BestCADcalc">Zmienna używana, gdy włączony jest tryb obliczeń modelu MES do programu BestCAD</param>
        public MainWindow(bool BestCADcalc, bool showCalcAndRenderWindows)
        {
            this.BestCADcalc = BestCADcalc;
            this.showCalcAndRenderWindows = showCalcAndRenderWindows;
            // Setting DataContext to this lets the XAML bind to the notifying properties here,
            // such as naviObliczActive.
            this.DataContext = this;

            //dodanie customowego skrótu do Save As - to musi być tu na górze
            ApplicationCommands.SaveAs.InputGestures.Add(new KeyGesture(Key.S, ModifierKeys.Control | ModifierKeys.Shift));

            //pobranie danych materiałowych z pliku neutralnego
            ParametryMaterialowe.PobierzDaneZewnetrzne();

            //wyłączenie skrótów klawiszowych dla nawigacji
            NavigationCommands.BrowseBack.InputGestures.Clear();
            NavigationCommands.BrowseForward.InputGestures.Clear();

            //pobranie pliku xaml do konstruowania zawartości programu
            InitializeComponent();

            createDictionaryOfPages();
            createNavigatorDictionary();
            createDictionaryOfNavigatorsActivity();

            // Both canvases must have a defined visibility from the start, even though one stays
            // hidden.
            _ustawCanvasa(); //pomimo, że drugi Canvas jest w trybie Hidden, musi byc zdefiniowany w pamięci

            if (!BestCADcalc)
            {
                // The culture is set before UP is built because UP fills its lists in the active
                // window language.
                TranslationSource.Instance.CurrentCulture = new CultureInfo("pl-PL"); //listy w UP wypełniane są w języku okna
                PG = new PodlozeGruntowe();
                UP = new UstrojPalowy(PG);

                SMWD = new SerializationMWdata();

                BAcon = new Konektor(10, UP);

                _page_Podloze = new Page_Podloze();
                _page_PlytaFund = new Page_PlytaFund();

                _page_UkladyPali = new Page_UkladyPali(UP);
                _page_Obciazenia = new Page_Obciazenia(UP.ManPO);
                _page_3D = new Page_3D();
                _page_Zelbet = new Page_Zelbet();

                // Still inside firstAppStart, so no page jump happens. The navigator activity
                // dictionary is set to its "invalid input" state.
                correctSoilAndGeometry = false;
                loadingMode = false;

                RegisterObjectsToRedraw();
                RegisterValidations();
                _page_Zelbet.TBValidationErrorCase += new Action<int>(CheckValidationErrors); //strona nie jest tworzona od nowa po wczytaniu pliku
                RegisterObjectsChanges(); //jest to wyczulenie na zmianę obiektu dotyczącą jego danych ale bezpośrednio rodzącej potrzebę przebudowania 
                //modelu MES (inaczej niż rysowania obiektu).

                UP.ObliczeniaPropertyChanged += this.StaticCalculationChanged; //rejestracja obliczeń statycznych
                // Cleared before the first navigation, so from here on property changes prompt and
                // navigate normally.
                firstAppStart = false;

                NawiPodloze.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));  // przejście do okna podłoża gruntowego

                language = "pl-PL";
                BT_PL.Background = opcje.activeButtonColor;

                BAsynchroEnabled = false;
            }
            else //uruchomiony tryb z BestCAD
            {
                // Batch mode. BCdata reads its input and reports failures through error and
                // message.
                bool error = false;
                string message = "";
                BCdata = new BestCADdata(ref error, ref message); //wczytuje dane z plików wejściowych z BestCAD

                if (!error)
                {
                    PG = new PodlozeGruntowe(BCdata);
                    UP = new UstrojPalowy(PG, BCdata);

                    SMWD = new SerializationMWdata();

                    _page_UkladyPali = new Page_UkladyPali(UP);
                    _page_Obciazenia = new Page_Obciazenia(UP.ManPO);
                    _page_3D = new Page_3D();

                    loadingMode = false;

                    // This branch skips RegisterValidations and RegisterObjectsChanges, so page
                    // edits and data changes do not reach ObjectDataChanged in batch mode.
                    RegisterObjectsToRedraw();
                    UP.ObliczeniaPropertyChanged += this.StaticCalculationChanged; //rejestracja obliczeń statycznych
                    firstAppStart = false;

                    language = "pl-PL";
                    BT_PL.Background = opcje.activeButtonColor;

                    BAsynchroEnabled = false;
                }
                else
                {
                    MessageBox.Show("Błąd odczytu danych z pliku: " + message, "BestPalRuszt", MessageBoxButton.OK, MessageBoxImage.Error);
                    BCdata = null;
                    // BCdata is set to null before shutdown, so MainWindow_Loaded does not start
                    // the batch run.
                    Application.Current.Shutdown();
                }
            }
        }

        /// <summary>
        /// Rejestracja obiektów do przerysowania canvasa 2D w main window
        /// </summary>
        public void RegisterObjectsToRedraw()
        {
            //rejestracja klasy odpowiedzialnej za dane 2D do rysowania w canvasie
            UP.fundPlate.ElemDoRysPropertyChanged += new EventHandler<KreslarzEventArgs>(Redraw2D);
            // The subscriptions are added without removing earlier ones. Call this once per UP
            // instance, as the constructor and NewCommand_Executed do.
            UP.ElemDoRysPropertyChanged += new EventHandler<KreslarzEventArgs>(Redraw2D);
            UP.ManPO.ElemDoRysPropertyChanged += new EventHandler<KreslarzEventArgs>(Redraw2D);
        }

        public void RegisterValidations()
        {
            //rejestracja walidacji statycznej okien wybranych do generowania statyki w celu walidacji
            _page_PlytaFund.TBValidationErrorCase += new Action<int>(CheckValidationErrors);
            // The pages are recreated after loading or for a new project, so this must run again
            // each time to reach the new instances.
            _page_UkladyPali.TBValidationErrorCase += new Action<int>(CheckValidationErrors);
            _page_Obciazenia.TBValidationErrorCase += new Action<int>(CheckValidationErrors);
        }

        public void RegisterObjectsChanges()
        {
            //rejestracja eventu - wyzwalacza informacji o konieczności zmian informacji o bieżącym stanie obliczeń i aktualności obliczeń
            UP.fundPlate.InformMWDataChanged += new Action<bool, bool>(ObjectDataChanged);
            UP.materials.materialOczepu.beton.InformMWDataChanged += new Action<bool, bool>(ObjectDataChanged);
            UP.materials.materialPali.beton.InformMWDataChanged += new Action<bool, bool>(ObjectDataChanged);
            UP.InformMWDataChanged += new Action<bool, bool>(ObjectDataChanged);
            _page_UkladyPali.InformMWDataChanged += new Action<bool, bool>(ObjectDataChanged);
            _page_PlytaFund.InformMWDataChanged += new Action<bool, bool>(ObjectDataChanged);
            UP.ManPO.InformMWDataChanged += new Action<bool, bool>(ObjectDataChanged);
            _page_Obciazenia.InformMWDataChanged += new Action<bool, bool>(ObjectDataChanged);
            UP.InformMWReinfDataChanged += new Action<bool>(ObjectDataForReinforcementChanged);
            _page_UkladyPali.InformMWReinfDataChanged += new Action<bool>(ObjectDataForReinforcementChanged);
            SMWD.SetDeserializeData += new Action<bool, bool, bool, string>(SetDeserializeData);
            // BAcon outlives any single project. Removing the handler first keeps exactly one
            // subscription however often this runs.
            BAcon.UpdateDataFromBA -= UpdateObjectFromBAfileWhenConnected;
            BAcon.UpdateDataFromBA += new Action<ExchangeData>(UpdateObjectFromBAfileWhenConnected);
        }

        /// <summary>
        /// Metoda służąca do przerysowania flow documentu na canvasie 2D. 
        /// Podstawową logiką (i dalej) zajmuje się klasa KreslarzWspolny. 
        /// </summary>
        /// <param name="czyWysrodkowac"></param>
        /// <param name="przerysujCalosc"></param>
        public void RedrawCanvas2DWspolny(bool czyWysrodkowac = true, bool przerysujCalosc = true)
        {
            if (KreslarzWspolny2D != null)
            {
                // In 3D mode nothing is drawn here; the 3D canvas is handled by Kreslarz3D.
                if (drawingMode == TrybRysowania._2D)
                {
                    KreslarzWspolny2D.Rysuj(this, myCanvas2D, currentNavi, UP, TBNaCanvasHandler, opcje, przerysujCalosc);
                    WysrodkujOrazSkalujMyCanvasa(myCanvas2D, czyWysrodkowac);
                }
            }
        }

        /// <summary>
        /// Ustawia widoczność canvasa 2D lub 3D w zależności od trybu rysowania
        /// </summary>
        private void _ustawCanvasa()
        {
            if (drawingMode == TrybRysowania._2D)
            {
                myCanvas3D.Visibility = Visibility.Hidden;
                myCanvas2D.Visibility = Visibility.Visible;
            }
            else
            {
                myCanvas3D.Visibility = Visibility.Visible;
                myCanvas2D.Visibility = Visibility.Hidden;
            }
        }

        #endregion

        #region Konstruktor oraz funkcje obsługujące eventy z file MW_xaml.cs
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The canvas sizes are read only after layout, when ActualHeight and ActualWidth are
            // known.
            myCanvas3D_Height = (int)myCanvas3D.ActualHeight;
            myCanvas3D_Width = (int)myCanvas3D.ActualWidth;
            myCanvas2D_Height = (int)myCanvas2D.ActualHeight;
            myCanvas2D_Width = (int)myCanvas2D.ActualWidth;

            // The BestCADcalc batch run. Setting the flag skips validation and builds the model
            // through CreateModels, then the results page opens. The window hides and the static
            // calculation runs, writing result files and images, and the window closes.
            if (BestCADcalc && BCdata != null)
            {
                correctSoilAndGeometry = true;
                NawiRezultStatyka.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                Hide();
                NawiObliczStatyke.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                Close();
            }
        }
        private void myCanvas_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            Point currentPoint = e.MouseDevice.GetPosition(myCanvas2D);

            Matrix m = myCanvas2D.RenderTransform.Value;

            // ScaleAtPrepend scales about the cursor, so the point under the mouse stays still.
            // 1.1 and 10/11 are reciprocals, so one step in and one step out restore the previous
            // scale.
            if (e.Delta > 0) m.ScaleAtPrepend(1.1, 1.1, currentPoint.X, currentPoint.Y);  //pomnóż bazową przez 1.1
            else m.ScaleAtPrepend(10 / 11.0, 10 / 11.0, currentPoint.X, currentPoint.Y); //pomnóż bazową przez 10/11=0.9090909090909091

            // A lower limit on zoom-out. Starting from the identity, 24 outward steps reach about
            // 0.10, and the 25th (about 0.092) is refused.
            if (m.M11 > 0.1)
            {
                myCanvas2D.RenderTransform = new MatrixTransform(m); //źródło problemu z brakiem Transform
            }

        }

        private void myCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //obsługa przesuwania modelu po Canvasie
            if (bt_Move_Pressed)
            {
                // The mouse is captured so moves outside the canvas still reach myCanvas_MouseMove
                // until the button is released.
                source_myCanvas = sender as UIElement;
                Mouse.Capture(source_myCanvas);
                MouseCapturedOnMyCanvas = true;

                // These are the start values for incremental dragging. The canvas offset and the
                // mouse position in baseCanvas are recorded so moves can be applied as
                // differences.
                x_myCanvas2D = Canvas.GetLeft(source_myCanvas);
                x_baseCanvas = e.GetPosition(baseCanvas).X;
                y_myCanvas2D = Canvas.GetTop(source_myCanvas);
                y_baseCanvas = e.GetPosition(baseCanvas).Y;
            }

            //Wychodzenie z edycji Textbox na Canvas 2D
            if (TBNaCanvas != null && TBNaCanvasHandler != null) TBNaCanvasHandler.WyjscieZEdycjiTBNaCanvas();
        }

        private void myCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A middle-button double-click recentres and refits the 2D drawing.
            if (e.ChangedButton == MouseButton.Middle && e.ClickCount == 2) WysrodkujOrazSkalujMyCanvasa(myCanvas2D, czyWysrodkowac: true);
        }

        private void myCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (bt_Move_Pressed && MouseCapturedOnMyCanvas)
            {
                double baseX = e.GetPosition(baseCanvas).X;
                double baseY = e.GetPosition(baseCanvas).Y;
                // Example: with the press at base X=100 and Left=20, moving to X=130 sets Left to
                // 50 and remembers 130 for the next move event.
                x_myCanvas2D += baseX - x_baseCanvas; //przesuwanie modelu po Canvasie
                Canvas.SetLeft(source_myCanvas, x_myCanvas2D);
                x_baseCanvas = baseX;

                y_myCanvas2D += baseY - y_baseCanvas;
                Canvas.SetTop(source_myCanvas, y_myCanvas2D);
                y_baseCanvas = baseY;
            }
        }

        private void myCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //przesuwanie modelu po Canvasie - zakończenie działania
            Mouse.Capture(null);
            MouseCapturedOnMyCanvas = false;
        }
        #endregion

        #region Metody dot. przekształceń pozycji myCanvas - Scalowanie i wysrodkowywanie z zapamiętaniem transformacji z myszą

        /// <summary>
        /// Metoda pozwala na wysrodkowanie oraz skalowanie w taki sposób, aby complet canvasa był widoczny w polu.
        /// </summary>
        /// <param name="myCanvas"></param>
        /// <param name="czyWysrodkowac"></param>
        public void WysrodkujOrazSkalujMyCanvasa(Canvas myCanvas, bool czyWysrodkowac)
        {
            // How the fit works: reset the transform, then collect the bounding box of the drawn
            // children. The canvas is shifted so the box centre lands on baseCanvas's centre, then
            // scaled about that centre so the box fits. Without czyWysrodkowac nothing happens.
            if (czyWysrodkowac)
            {
                //Cofnięcie transformacji myCanvas 
                myCanvas.RenderTransform = new MatrixTransform();
                // UpdateLayout makes the reset transform and the element sizes take effect before
                // bounds are read.
                this.UpdateLayout();

                //szuaknie elementu z największą wysokością
                double yGoraMax = 10000000;
                double yDolMax = -10000000;
                double xLewoMin = 10000000;
                double xPrawoMax = -10000000;

                if (myCanvas.Children.Count > 0)
                {
                    foreach (FrameworkElement fe in myCanvas.Children)
                    {
                        if (!(fe is TextBox))  //pomijane są TextBoxy
                        {
                            fe.TransformToAncestor(myCanvas);
                            // GetDescendantBounds returns bounds in the element's own coordinates.
                            // Zero-size elements, and elements larger than the canvas, are left
                            // out of the fit.
                            Rect bounds = System.Windows.Media.VisualTreeHelper.GetDescendantBounds(fe as Visual);
                            if (bounds.Size.Height != 0)
                            {
                                if (bounds.Size.Width != 0)
                                {
                                    if (fe.ActualHeight <= myCanvas.ActualHeight && fe.ActualWidth <= myCanvas.ActualWidth)
                                    {
                                        // Labels and ellipses are placed with Canvas.Top/Left and
                                        // have local bounds, so the offsets are added. Such an
                                        // element counts only if it lies wholly inside the canvas.
                                        if (fe is Label || fe is Ellipse || fe is TextBox)
                                        {
                                            double top = (Double)fe.GetValue(Canvas.TopProperty);
                                            double left = (Double)fe.GetValue(Canvas.LeftProperty);
                                            double topPlusHeight = bounds.Size.Height + top;
                                            double leftPlusWidth = bounds.Size.Width + left;

                                            if (top <= myCanvas.ActualHeight && topPlusHeight <= myCanvas.ActualHeight
                                                && left <= myCanvas.ActualWidth && leftPlusWidth <= myCanvas.ActualWidth)
                                            {
                                                if (topPlusHeight > yDolMax) yDolMax = topPlusHeight;
                                                if (top < yGoraMax) yGoraMax = top;
                                                if (leftPlusWidth > xPrawoMax) xPrawoMax = leftPlusWidth;
                                                if (left < xLewoMin) xLewoMin = left;
                                            }
                                        }
                                        else  //Elementy nie będące elipsami i textboxami
                                        {
                                            // Other shapes, such as lines, are taken with their
                                            // bounds as reported, without adding Canvas offsets.
                                            if (!bounds.IsEmpty)
                                            {
                                                if (bounds.Bottom > yDolMax) yDolMax = bounds.Bottom;
                                                if (bounds.Top < yGoraMax) yGoraMax = bounds.Top;
                                                if (bounds.Right > xPrawoMax) xPrawoMax = bounds.Right;
                                                if (bounds.Left < xLewoMin) xLewoMin = bounds.Left;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                //wartości punktu środka baseCanvas, do którego wszystko porównywane będzie
                double srodekBaseX = baseCanvas.ActualWidth / 2;
                double srodekBaseY = baseCanvas.ActualHeight / 2;
                Point baseSrodek = new Point(srodekBaseX, srodekBaseY);

                // The box corners are converted to baseCanvas coordinates so they can be compared
                // with its centre.
                Point top_left = myCanvas.TranslatePoint(new Point(xLewoMin, yGoraMax), baseCanvas);
                Point down_right = myCanvas.TranslatePoint(new Point(xPrawoMax, yDolMax), baseCanvas);

                //Punkt srodkowy długości łączącej punkt górny lewy z dolnym prawym myCanvasa
                Point srodekPrzyw = new Point(top_left.X + (down_right.X - top_left.X) / 2, top_left.Y + (down_right.Y - top_left.Y) / 2);

                //pobranie bieżącej lokalizacji myCanvasa względem baseCanvas do ustawienia pozycji lewa-góra
                double currentCanvasLeft = Canvas.GetLeft(myCanvas);
                double currentCanvasRight = Canvas.GetTop(myCanvas);

                //przemieszczenie punktu srednicowego tak, aby pokrywał się z punktem 
                Point temptrans = new Point(baseSrodek.X - srodekPrzyw.X, baseSrodek.Y - srodekPrzyw.Y);
                Canvas.SetLeft(myCanvas, currentCanvasLeft + temptrans.X);
                Canvas.SetTop(myCanvas, currentCanvasRight + temptrans.Y);

                Matrix m = myCanvas.RenderTransform.Value;
                double punktX = xLewoMin + (xPrawoMax - xLewoMin) / 2;
                double punktY = yGoraMax + (yDolMax - yGoraMax) / 2;

                // These are the ratios of the visible area to the box, per axis. The smaller one
                // wins so both axes fit. For an 800x600 area and a 400x100 box the ratios are 2
                // and 6, giving 2, which the margin below turns into 1.9.
                double fePolowaWysokosci = baseCanvas.ActualWidth / (xPrawoMax - xLewoMin);
                double fePolowaSzerokosci = baseCanvas.ActualHeight / (yDolMax - yGoraMax);
                double scaleWynik = 1;

                if (fePolowaWysokosci > fePolowaSzerokosci)
                {
                    scaleWynik = fePolowaSzerokosci;
                }
                else if (fePolowaWysokosci < fePolowaSzerokosci)
                {
                    scaleWynik = fePolowaWysokosci;
                }
                else if (fePolowaWysokosci == fePolowaSzerokosci)
                {
                    scaleWynik = fePolowaWysokosci;
                }


                // Margin: 19/20 for normal viewing and 4/5 during result rendering, which leaves
                // more white border.
                scaleWynik = BCrenderingMode? scaleWynik * 4/5: scaleWynik * 19 / 20;
                m.ScaleAtPrepend(scaleWynik, scaleWynik, punktX, punktY);

                myCanvas.RenderTransform = new MatrixTransform(m); //źródło problemu z brakiem Transform
            }


        }
        #endregion

        #region Metody służące do kontroli nawigatora

        private void BottomExpander_Collapsed(object sender, RoutedEventArgs e)
        {
            // The current height is stored before the row switches to Auto, so Expanded can
            // restore the height the user had.
            this.BottomRowStart = this.BottomRow.Height;
            BottomRow.Height = new GridLength(1, GridUnitType.Auto);
            MainRow.Height = new GridLength(1, GridUnitType.Star);
            BottomRow.MinHeight = 23;
        }

        private void BottomExpander_Expanded(object sender, RoutedEventArgs e)
        {
            BottomRow.Height = this.BottomRowStart;
            BottomRow.MinHeight = 23;
        }

        #region Reakcje na wyzwolenie przycisku wewnątrz bazowego nawigatora
        private void BT_Navigator_Click(object sender, RoutedEventArgs e)
        {
            //obsluga nawigacji - z przycisków
            Button button = (Button)sender;
            // Every page button is in this dictionary, so the lookup gives the page enum used by
            // _setPage and the switch below.
            currentNavi = _nawigatorDataDict[button];

            if (_pageDataDict.ContainsKey(button))
            {
                SetNaviButtonsColorsAsInactive();
                button.Background = opcje.activeButtonColor;

                //ustawienie właściwego okna w Expanderze
                _setPage();
            }

            // Only the static results page draws in 3D. Every other page, reinforcement results
            // included, uses the 2D canvas.
            switch (currentNavi)
            {
                case Nawigator.PodlozeGruntowe:
                    drawingMode = TrybRysowania._2D;
                    break;

                case Nawigator.PlytaFund:
                    drawingMode = TrybRysowania._2D;
                    break;

                case Nawigator.UkladyPali:
                    drawingMode = TrybRysowania._2D;
                    break;

                case Nawigator.Obciazenia:
                    drawingMode = TrybRysowania._2D;
                    break;

                case Nawigator.RezultatyStatyka:
                    drawingMode = TrybRysowania._3D;
                    break;

                case Nawigator.RezultatyZelbet:
                    drawingMode = TrybRysowania._2D;
                    break;
            }

            //dajemy rezultaty do canvasa 2D
            _ustawCanvasa();
            RedrawCanvas2DWspolny(czyWysrodkowac: true);
        }

        private void NawiObliczStatyke_Click(object sender, RoutedEventArgs e)
        {
            // The load area is checked first. If it fails, a message appears and no flags change.
            if(IsAppliedLoadAreaCorrect())
            {
                // Clearing the flag cascades to reinforcement and makes sure CalculateMES, which
                // runs only on out-of-date results, actually calculates.
                currentStaticCalculations = false;
                staticCalculationsInProgress = true;
                if(connectedToBA)
                {
                    // The connection flag is cleared through its field to avoid the setter's
                    // prompt and invalidation. The notification is raised by hand and the watch
                    // task's token is cancelled.
                    _connectedToBA = false;
                    NotifyChange(nameof(connectedToBA));
                    if (tokenSource != null) tokenSource.Cancel();
                }
                CalculateMES();
                NawiRezultStatyka.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                staticCalculationsInProgress = false;

                if(BestCADcalc && BCdata != null)
                {   
                    //wersja kiedy wszystko działa ok - generowanie plików wynikowych dla programu BestCAD
                    BCdata.SaveResultsToFiles(UP);

                    //zapis do plików bitmapowych
                    if (BCdata.showResultsImages)
                    {
                        // The image rendering is bracketed by SaveEndTxtFile(true) and
                        // SaveEndTxtFile(false).
                        BCdata.SaveEndTxtFile(true);                        
                        SaveImagesBCMode2_BackWorker();
                        BCdata.SaveEndTxtFile(false);
                    }
                }
            }
        }

        private void NawiObliczZelbet_Click(object sender, RoutedEventArgs e)
        {
            // The scan stops only the inner loop on the first non-empty displacement list. The
            // flag stays true, so the outer loop just finishes its remaining iterations.
            bool anyResultsPresent = false;
            //wykonanie sprawdzenia czy wyniki w ogóle istnieją
            foreach (UstrojPalowy.DaneMES ds in UP.RezultatyMES.Values)
            {
                foreach (PretyWyniki prt in ds.wynikiMES.Rezultaty.Values)
                {
                    if(prt.ListaPrzemGlobWezlow.Count > 0)
                    {
                        anyResultsPresent = true;
                        break;
                    }
                }
            }

            if (anyResultsPresent)
            {
                // CalculateReinforcement runs only when static results are current and
                // reinforcement results are not.
                CalculateReinforcement();
                currentReinforcementCalculations = true;
                NawiRezultZelbet.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
            else MessageBox.Show(TranslationSource.DDD("c_anyStaticResLack"), "", MessageBoxButton.OK, MessageBoxImage.Warning);
        }
        #endregion

        #region Obsługa poleceń menu
        private void NewCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void NewCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            //nowy projekt: obiekty jak w konstruktorze, rejestracja jak po wczytaniu pliku, flagi startowe
            UP = new UstrojPalowy(new PodlozeGruntowe());
            UpdateObjectsAfterLoading();
            SMWD = new SerializationMWdata();
            RegisterObjectsToRedraw();
            RegisterValidations();
            RegisterObjectsChanges();
            SetDeserializeData(false, false, false, language);
            Title = TranslationSource.DDD("fo_newProject");
        }

        private void OpenCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Opening, saving and importing are all enabled by isRegistered.
            e.CanExecute = isRegistered;
        }

        private void OpenCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            FilesOperations.OpenFile(this);
        }

        //otwieranie pliku z listy ostatnio otwieranych (LOFManager - ścieżka w nagłówku pozycji menu)
        public void RecentFile_Click(object sender, RoutedEventArgs e)
        {
            if (!isRegistered) return;
            bool wczytano = false;
            // Recent-file menu items carry the full path as their header.
            string sciezka = (string)((MenuItem)sender).Header;
            Funkcje.LoadFromBinaryFile(sciezka, this, ref wczytano);
            if (wczytano) Title = sciezka;
        }

        private void SaveCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = isRegistered;
        }

        private void SaveCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            FilesOperations.SaveFile(this);
        }

        private void SaveAsCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = isRegistered;
        }

        private void SaveAsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            FilesOperations.SaveFileAs(this);
        }

        private void GenerateReportCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The report needs both static and reinforcement results to be current.
            e.CanExecute = currentStaticCalculations && currentReinforcementCalculations;
        }

        private void GenerateReportCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            GenerateReportToDocx();
        }

        private void ImportPilesSetsCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = isRegistered;
        }

        private void ImportPilesSetsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Same ask/apply protocol as the property setters. A refusal skips the import and
            // resets the permission; a successful import invalidates results and returns to the
            // pile layout page.
            ObjectDataChanged(false, false);
            if (FO.allowToChangeProperty)
            {
                bool imported = false;
                FilesOperations.ImportPilesSetsDataBA(this, ref imported);
                if (imported)
                {
                    ObjectDataChanged(true, true);
                    NawiUkladyPali.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                }
            }
            else
                FO.allowToChangeProperty = true;
        }
        #endregion
        #endregion

        #region Metody i zestawy metod dodatkowych (np. aktywacja lub deaktywacja przycisków, rodzaj czy wielkość fontu)
        private void createDictionaryOfPages()
        {
            // Called before the pages are created, so every value stored here is null. Only the
            // keys are used.
            this._pageDataDict = new Dictionary<Button, Page>();
            _pageDataDict.Add(this.NawiPodloze, _page_Podloze);
            _pageDataDict.Add(this.NawiPlytaFund, _page_PlytaFund);
            _pageDataDict.Add(this.NawiUkladyPali, _page_UkladyPali);
            _pageDataDict.Add(this.NawiObciazenia, _page_Obciazenia);
            _pageDataDict.Add(this.NawiRezultStatyka, _page_3D);
            _pageDataDict.Add(this.NawiRezultZelbet, _page_Zelbet);
        }

        private void createNavigatorDictionary()
        {
            this._nawigatorDataDict = new Dictionary<Button, Nawigator>();
            _nawigatorDataDict.Add(this.NawiPodloze, Nawigator.PodlozeGruntowe);
            _nawigatorDataDict.Add(this.NawiPlytaFund, Nawigator.PlytaFund);
            _nawigatorDataDict.Add(this.NawiUkladyPali, Nawigator.UkladyPali);
            _nawigatorDataDict.Add(this.NawiObciazenia, Nawigator.Obciazenia);
            _nawigatorDataDict.Add(this.NawiRezultStatyka, Nawigator.RezultatyStatyka);
            _nawigatorDataDict.Add(this.NawiRezultZelbet, Nawigator.RezultatyZelbet);
        }

        #region Dodatkowe działania na konstruktorze MainWindow - nawigacja
        private void createDictionaryOfNavigatorsActivity()
        {
            // Initial state: the three input pages are open; loads, calculations and results stay
            // closed until correctSoilAndGeometry is set.
            tymAktywnNawiButtonow = new Dictionary<Button, bool>();
            tymAktywnNawiButtonow.Add(NawiPodloze, true);
            tymAktywnNawiButtonow.Add(NawiPlytaFund, true);
            tymAktywnNawiButtonow.Add(NawiUkladyPali, true);
            tymAktywnNawiButtonow.Add(NawiObciazenia, false);
            tymAktywnNawiButtonow.Add(NawiObliczStatyke, false);
            tymAktywnNawiButtonow.Add(NawiRezultStatyka, false);
            tymAktywnNawiButtonow.Add(NawiObliczZelbet, false);
            tymAktywnNawiButtonow.Add(NawiRezultZelbet, false);
        }

        /// <summary>
        /// True opens the loads page, the static calculation and the static results. False closes
        /// those and the reinforcement calculation. The reinforcement results entry is left to
        /// currentReinforcementCalculations.
        /// </summary>
        private void UpdateDicOfNaviActivity(bool correctSoilGeom)
        {
            if (correctSoilGeom == true)
            {
                tymAktywnNawiButtonow[NawiObciazenia] = true;
                tymAktywnNawiButtonow[NawiObliczStatyke] = true;
                tymAktywnNawiButtonow[NawiRezultStatyka] = true;
            }
            else
            {
                tymAktywnNawiButtonow[NawiObciazenia] = false;
                tymAktywnNawiButtonow[NawiObliczStatyke] = false;
                tymAktywnNawiButtonow[NawiRezultStatyka] = false;
                tymAktywnNawiButtonow[NawiObliczZelbet] = false;
            }
        }

        /// <summary>
        /// Metoda do wstawiania odpowiedniej strony do wnętrza nawigacji z tłem (bottom navigator)
        /// </summary>
        private void _setPage()
        {
            // Any open canvas edit is closed first. The handler is null until PlytaFund or
            // Obciazenia has been visited, and the empty catch covers that.
            try { TBNaCanvasHandler.WyjscieZEdycjiTBNaCanvas(); }
            catch { }
            //w zależności od nawigacji wstawienie odpowiedniej strony
            switch (currentNavi)
            {
                case Nawigator.PodlozeGruntowe:
                    activePage = _page_Podloze;
                    break;

                case Nawigator.PlytaFund:
                    activePage = _page_PlytaFund;
                    //rejestracja aktywacji pola textbox zużywanego w handlerze do obsługi właściwości
                    WlaczObslugeTBNaCanvas(UP.fundPlate);
                    break;

                case Nawigator.UkladyPali:
                    activePage = _page_UkladyPali;
                    break;

                case Nawigator.Obciazenia:
                    activePage = _page_Obciazenia;
                    //rejestracja aktywacji pola textbox zużywanego w handlerze do obsługi właściwości
                    WlaczObslugeTBNaCanvas(UP.ManPO);
                    break;

                case Nawigator.RezultatyStatyka:
                    activePage = _page_3D;
                    break;

                case Nawigator.RezultatyZelbet:
                    activePage = _page_Zelbet;
                    break;
            }

            // Setting the frame content triggers frame_LoadCompleted, which gives the page its
            // DataContext.
            frame.Content = activePage;
        }
        #endregion

        #region Zapewnienie relacji pomiędzy obsługą strony na canvasie w oknie Nawigatora i zmiennymi w logice obiektów
        private void frame_LoadCompleted(object sender, NavigationEventArgs e)
        {
            UpdateframeTypKonstrDataContext(sender, e);
        }

        private void UpdateframeTypKonstrDataContext(object sender, NavigationEventArgs e)
        {
            //Działa tylko dla FrameworkElementu
            FrameworkElement fe = frame.Content as FrameworkElement;

            if (fe != null)
            {
                // Each page gets its model object. The static results page gets dane3D, which is
                // null until a model exists.
                switch (currentNavi)
                {
                    case Nawigator.PodlozeGruntowe:
                        fe.DataContext = PG;
                        break;

                    case Nawigator.PlytaFund:
                        fe.DataContext = UP;
                        break;

                    case Nawigator.UkladyPali:
                        fe.DataContext = UP;
                        break;

                    case Nawigator.Obciazenia:
                        fe.DataContext = UP.ManPO;
                        break;

                    case Nawigator.RezultatyStatyka:
                        fe.DataContext = dane3D;
                        break;

                    case Nawigator.RezultatyZelbet:
                        fe.DataContext = UP.Zbroj;
                        break;
                }
            }
        }
        #endregion
        #endregion

        #region Wlaczenie obslugi TB na Canvasie 2-D

        /// <summary>
        /// Metoda staje się aktywowana dopiero w momencie wyboru panelu z wykresem 
        /// </summary>
        /// <param name="obiekt"></param>
        private void WlaczObslugeTBNaCanvas(Object obiekt)
        {
            bindingSource = obiekt;
            // The navigator page is captured at creation, which is why _setPage creates a new
            // handler on every visit.
            TBNaCanvasHandler = new TBEventHandlers(this.TBNaCanvas, this.myCanvas2D, this.currentNavi, bindingSource, this);
        }
        #endregion

        #region Menu Nawigator aktualizacja koloru przycisków i reakcja Canvasa 2D
        private void SetNaviButtonsColorsAsInactive()
        {
            // Only the six page buttons are reset; the calculation buttons keep their own colours.
            NawiPodloze.Background = opcje.inactiveButtonColor;
            NawiPlytaFund.Background = opcje.inactiveButtonColor;
            NawiUkladyPali.Background = opcje.inactiveButtonColor;
            NawiObciazenia.Background = opcje.inactiveButtonColor;
            NawiRezultStatyka.Background = opcje.inactiveButtonColor;
            NawiRezultZelbet.Background = opcje.inactiveButtonColor;
        }
        #endregion

        #region Zmiana ekranów 2D 3D
        private void BT_3D_Click(object sender, RoutedEventArgs e)
        {
            NawiRezultStatyka.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        private void BT_3D_changeView_Click(object sender, RoutedEventArgs e)
        {
            string btName = (sender as Button).Name;

            view3D typ = view3D.reset;
            // Camera buttons work only in 3D mode. An unknown button name leaves the reset view.
            if (drawingMode == TrybRysowania._3D)
            {
                switch (btName)
                {
                    case "BT_3D_top":
                        typ = view3D.top;
                        break;

                    case "BT_3D_front":
                        typ = view3D.front;
                        break;

                    case "BT_3D_side":
                        typ = view3D.side;
                        break;

                    case "BT_3D_reset":
                        typ = view3D.reset;
                        break;
                }

                if (UP.RezultatyMES != null)
                {
                    // The camera changes on the current pile set's model, then the 3D canvas is
                    // refitted.
                    KreslarzNaCanvas3D.ZmienWidokKamery3D(typ, UP.RezultatyMES[UP.currentSet.nr].kreator);
                    WysrodkujOrazSkalujMyCanvasa(myCanvas3D, true);
                }
            }
        }

        private void MyCanvas3D_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (dane3D != null) dane3D.SelectedModel3D(e);
        }
        private void BT_2D_Click(object sender, RoutedEventArgs e)
        {
            NawiUkladyPali.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }
        #endregion

        #region Metody sprawdzające poprawność danych i informację o danych

        /// <summary>
        /// Wersja wstępna dla dwóch rodzajów ław fundamentowych
        /// </summary>
        /// <returns></returns>
        private bool IsSoilAndPilesDataCorrect()
        {
            // In BestCADcalc mode the input is accepted without checks.
            if (BestCADcalc) return true;

            // poziomy z1/z2 warstw wynikają z grubości wpisanych na stronie podłoża
            UP.PG.setLayersZ1Z2();

            bool coords_OK = true;
            bool levels_OK = true;
            bool checking_OK = false; //atrybut na overlapping sprawdzenia
            string message = "";

            // The checks run in order and the first failure shows its own message and returns
            // false: no sets, an empty set, coinciding piles, then overlapping rows.
            if (UP.pilesSets == null || UP.pilesSets.Count == 0)
            {
                message = TranslationSource.DDD("c_noSetsDefined");

                MessageBox.Show(message, TranslationSource.DDD("c_verification1"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            foreach (UkladPali set in UP.pilesSets)
            {
                if (set.listOfPiles == null || set.listOfPiles.Count == 0)
                {
                    message = TranslationSource.DDD("c_pileSetNr") + string.Format("{0}", set.nr) + " " + TranslationSource.DDD("c_noPiles");
                    MessageBox.Show(message, TranslationSource.DDD("c_verification1"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }

                //sprawdzenie czy pale w rzędzie mF zachodzą na siebie
                if (CheckIfPilesAreCovering(set, set.rowsOfPiles_mF) == true) return false;

                // Only this foundation type has the extra cL and cP rows, so only it checks them.
                if (UP.fundPlate.fundType == TypFund.ceowy)
                {
                    //sprawdzenie czy pale w rzędzie cL zachodzą na siebie
                    if (CheckIfPilesAreCovering(set, set.rowsOfPiles_cL) == true) return false;
                    //sprawdzenie czy pale w rzędzie cP zachodzą na siebie
                    if (CheckIfPilesAreCovering(set, set.rowsOfPiles_cP) == true) return false;
                }

                //sprawdzenie czy rzędy z tajkimi samymi współrzędnymi nie nachodzą na siebie
                if (set.CheckIfThereAreRowsWithTheSameY(set.rowsOfPiles_mF, out Dictionary<double, List<RzadPali>> dic1)) checking_OK = CheckIfRowsWithTheSameYAreOverlapping(set, dic1);
                else checking_OK = false;
                if (checking_OK) return false;

                if (UP.fundPlate.fundType == TypFund.ceowy)
                {

                    //sprawdzenie czy rzędy z tajkimi samymi współrzędnymi nie nachodzą na siebie
                    if (set.CheckIfThereAreRowsWithTheSameY(set.rowsOfPiles_cL, out Dictionary<double, List<RzadPali>> dic2)) checking_OK = CheckIfRowsWithTheSameYAreOverlapping(set, dic2);
                    else checking_OK = false;
                    if (checking_OK) return false;

                    //sprawdzenie czy rzędy z tajkimi samymi współrzędnymi nie nachodzą na siebie
                    if (set.CheckIfThereAreRowsWithTheSameY(set.rowsOfPiles_cP, out Dictionary<double, List<RzadPali>> dic3)) checking_OK = CheckIfRowsWithTheSameYAreOverlapping(set, dic3);
                    else checking_OK = false;
                    if (checking_OK) return false;
                }
            }


            //F. PALA POPROWADZONA DO WYMAGANEGO POZIOMU
            Dictionary<string, List<string>> dicWithErrors = UP.IsBottomSoilLayerLevelOK();
            if (dicWithErrors != null)
            {
                coords_OK = false;
                message = TranslationSource.DDD("c_wrongPileLength");
                foreach (KeyValuePair<string, List<string>> item in dicWithErrors)
                {
                    string extMessg = "\n  -" + item.Key + ": ";
                    foreach (string pk in item.Value)
                    {
                        extMessg += pk + ", ";
                    }
                    message += extMessg;
                }
            }

            //G. WCZYTANE DANE WSPÓŁRZĘDNYCH NIE WYSTAJĄ POZA POŁĄCZENIE PUNKTÓW FORMALNYCH PŁYTY FUNDAMENTOWEJ
            Dictionary<string, List<string>> dicWithErrors2 = UP.ArePilesInsideFundArea();
            if (dicWithErrors2 != null)
            {
                levels_OK = false;
                // A blank line separates the two error sections when both are present.
                if (!coords_OK) message += "\n\n";
                message += TranslationSource.DDD("c_wrongArrangement");
                foreach (KeyValuePair<string, List<string>> item in dicWithErrors2)
                {
                    string extMessg = "\n  -" + item.Key + ": ";
                    foreach (string pk in item.Value)
                    {
                        extMessg += pk + ", ";
                    }
                    message += extMessg;
                }
            }

            if (coords_OK == false || levels_OK == false)
            {
                MessageBox.Show(message, TranslationSource.DDD("c_verification2"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            return true;
        }

        private bool CheckIfPilesAreCovering(UkladPali set, System.Collections.ObjectModel.ObservableCollection<RzadPali> rows)
        {
            List<string> pointList = new List<string>();
            foreach (RzadPali rP in rows)
            {
                foreach (Pal pl in rP.piles)
                {
                    // Piles are compared by coordinates rounded to 2 decimals. For example,
                    // (1.004, 2.0) and (1.0, 2.001) both give "1_2" and count as one place. Both
                    // keys use the same culture's formatting, so comparison is consistent.
                    pointList.Add(Convert.ToString(Math.Round(pl.wspX, 2)) + "_" + Convert.ToString(Math.Round(pl.wspY, 2)));
                }
            }

            if (pointList.GroupBy(x => x).Any(g => g.Count() > 1))
            {
                MessageBox.Show(TranslationSource.DDD("c_pileSetNr") + string.Format("{0}", set.nr) + " " + TranslationSource.DDD("c_overlappingPiles"), TranslationSource.DDD("c_verification1"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return true;
            }
            return false;
        }

        private bool CheckIfRowsWithTheSameYAreOverlapping(UkladPali set, Dictionary<double, List<RzadPali>> dic)
        {
            if (dic != null)
            {
                foreach (List<RzadPali> rows in dic.Values)
                {
                    if (rows.Count > 1)
                    {
                        // Rows sharing a Y are sorted by X0, and each one's last pile is compared
                        // with the next row's first pile. Rows with piles up to X=3 and a next row
                        // starting at 2.5 overlap. Each row needs at least one pile: Last() and
                        // [0] throw on an empty row.
                        List<RzadPali> tempRows = rows.OrderBy(a => a.X0).ToList();

                        for (int i = 0, max = tempRows.Count; i < max - 1; i++)
                        {
                            double row1LastCordX = tempRows[i].piles.Last().wspX;
                            double row2FirstCordX = tempRows[i + 1].piles[0].wspX;
                            if (row1LastCordX > row2FirstCordX)
                            {
                                MessageBox.Show(TranslationSource.DDD("c_pileSetNr") + string.Format("{0}", set.nr) + " " + TranslationSource.DDD("c_overlappingRows"), TranslationSource.DDD("c_verification1"), MessageBoxButton.OK, MessageBoxImage.Warning);
                                return true;
                            }
                        }

                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Metoda wywoływana w momencie obliczeń statycznych oraz wyświetlenia rezultatów statyki
        /// </summary>
        /// <returns></returns>
        private bool IsAppliedLoadAreaCorrect()
        {
            // UP decides whether the load area is correct; this method only shows the warning.
            if(UP.IsLoadAreaCorrect()) return true;
            MessageBox.Show(TranslationSource.DDD("c_wrongLoadArea"), TranslationSource.DDD("c_verification3"), MessageBoxButton.OK, MessageBoxImage.Warning);
            return false; 
        }
        #endregion

        #region Tworzy model MES w konstruktorze UP (UstrojPaowy) wykorzystywanej w logice w oknie związanym z Main Window i daje oczywistą informację o tymczasowości obliczeń, gdy istnieją zmiany w oknach początkowych podłoża i układu pali
        private void CreateModels()
        {
            // The normal mode builds the FEM model from the window's data, while batch mode passes
            // BCdata.
            if (!BestCADcalc) UP.CreateModelFEM(true);
            else UP.CreateModelFEM(BCdata);

            // Result key 1 must exist after model creation. The 3D drawer and dane3D both receive
            // the shared ustawienia3D, so the batch-mode bar values set next also apply to the
            // drawer.
            KreslarzNaCanvas3D = new Kreslarz3D(ref myCanvas3D, this, UP.RezultatyMES[1].kreator, drawingMode, ustawienia3D);
            if (BestCADcalc)
            {
                ustawienia3D.Prety_gr = 0.02;
                ustawienia3D.Prety_opacity = 0.7;
            }

            dane3D = new Dane3D(UP, PG, _page_3D, KreslarzNaCanvas3D, ustawienia3D, currentStaticCalculations, BestCADcalc);
        }

        /// <summary>
        /// Metoda wykonuje wszystkie operacje na statyce
        /// </summary>
        private void CalculateMES()
        {
            // This calculates only when the static flag is clear. NawiObliczStatyke_Click clears
            // it first.
            if (!currentStaticCalculations)
            {
                CalcWindow calcWin = new CalcWindow();
                calcWin.WindowStartupLocation = WindowStartupLocation.Manual;
                calcWin.Left = 200;
                calcWin.Top = 200;
                calcWin.Topmost = true;
                // The progress window is created and positioned every time but shown only when
                // showCalcAndRenderWindows is set.
                if(showCalcAndRenderWindows) calcWin.Show();

                UP.UruchomObliczeniaMESwOsobnymWatku(calcWin);
                calcWin.Close();
            }
        }

        /// <summary>
        /// Metoda wykonuje wszystkie operacje na zelbecie
        /// </summary>
        private void CalculateReinforcement()
        {
            if (currentStaticCalculations && !currentReinforcementCalculations)
            {
                if(UP.Zbroj != null) UP.Zbroj.CalculateAllData(UP);
            }
        }
        #endregion

        #region Raport WORD
        private void GenerateReportToDocx()
        {
            // This guard rejects only the case where both flags are false. The menu command itself
            // also requires both to be true.
            if(currentStaticCalculations == false && currentReinforcementCalculations == false)
            {
                MessageBox.Show(TranslationSource.DDD("c_wrongRepGeneration"), TranslationSource.DDD("c_exportError"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            RI = new RaportInfo(PG, UP, this);
        }
        #endregion

        #region Screenshot - robienie obrazków
        /// <summary>
        /// Wykonuje Screenshot dla modeli trójwymiarowych lub dwuwymiarowych na żądanie.
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="if2D"></param>
        public string SaveBitmap(string filename, bool if2D)
        {
            Canvas canvas;
            if (!if2D) canvas = myCanvas3D;
            else canvas = myCanvas2D;

            // For 3D shots the camera is reset through its button before rendering.
            if (!if2D) BT_3D_reset.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

            // Images go to a Textures folder under the user's Personal folder, which is created if
            // missing.
            string texturePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\BestPalRuszt" + @"\Textures\";
            if (!Directory.Exists(texturePath)) Directory.CreateDirectory(texturePath);

            string bmpFullPath = texturePath + filename;

            // baseCanvas is rendered at 150 DPI with white side trimming. The returned path adds
            // the ".bmp" extension that RenderujBitmape appends.
            RenderujBitmape(baseCanvas, bmpFullPath, 150d, true);
            return bmpFullPath + ".bmp";
        }

        /// <summary>
        /// Dopasowanie położenia elementu do rodzica przed renderowaniem
        /// </summary>
        /// <param name="element"></param>
        private void AdjustPositionToParent(FrameworkElement element)
        {
            // The element is measured and arranged at its own size including margins, offset by
            // the margins, so the render starts at its top-left edge.
            var size = new Size
                       {
                           Width = element.ActualWidth + element.Margin.Left + element.Margin.Right,
                           Height = element.ActualHeight + element.Margin.Top + element.Margin.Bottom
                       };

            element.Measure(size);

            element.Arrange
                (
                    new Rect(-element.Margin.Left,
                             -element.Margin.Top,
                             size.Width,
                             size.Height)
                );
        }

        /// <summary>
        /// Przywrócenie położenia elementu po renderowaniu
        /// </summary>
        /// <param name="element"></param>
        private void RevertPosition(FrameworkElement element)
        {
            element.Measure(new Size());
        }

        /// <summary>
        /// Metoda odpowiedzialna za renderowanie do plików typu bitmapowego
        /// </summary>
        /// <param name="canvas"></param>
        /// <param name="path"></param>
        /// <param name="DPI"></param>
        /// <param name="removeWhiteSpaces"></param>
        public void RenderujBitmape(UIElement canvas, string path, double DPI, bool removeWhiteSpaces)
        {
            //jeżeli użyjemy RenderSize - jest możliwość wyeliminownaia problemu z białym dorysowaniem	
            double width = (int)canvas.RenderSize.Width;
            double height = (int)canvas.RenderSize.Height;

            // Example: at 300 DPI the scale is 3.125, so an 800x600 canvas gives a 2503x1878 pixel
            // image, with one extra unit added per axis before scaling.
            double scale = DPI / 96.0;

            path += ".bmp";

            var bitmap = new RenderTargetBitmap((int)(scale * (width + 1)), (int)(scale * (height + 1)), scale * 96, scale * 96, PixelFormats.Default);

            AdjustPositionToParent(canvas as FrameworkElement);

            bitmap.Render(canvas);

            var result = new System.Windows.Controls.Image();
            result.Source = bitmap;
            result.Stretch = Stretch.None;

            RevertPosition(canvas as FrameworkElement);

            // The pixels are PNG-encoded into the file at path, which ends in ".bmp".
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            BitmapFrame frame = BitmapFrame.Create((BitmapSource)result.Source);
            encoder.Frames.Add(frame);

            using (var stream = File.OpenWrite(path))
            {
                encoder.Save(stream);
            }

            if (removeWhiteSpaces)
            {
                Bitmap bmpObj;
                // The file is loaded into a copy and the loader is disposed at once. That releases
                // the file so the trimmed image can be saved to the same path.
                using (Bitmap tempBmpObj = new Bitmap(path) )
                {
                    bmpObj = new Bitmap(tempBmpObj); //zamiast using
                }
                RemoveBMPwhiteSpacesFromLeftRight(bmpObj, path);
            } 
        }

        /// <summary>
        /// Metoda usuwa białe obszary z lewej i z prawej strony obrazka
        /// </summary>
        /// <param name="bitmap"></param>
        private void RemoveBMPwhiteSpacesFromLeftRight(Bitmap bitmap, string path)
        {
            int width = bitmap.Width;
            int height = bitmap.Height;

            //rozmiary na podstawie doświadczenia i obserwacji
            List<double> levels = new List<double>();
            // Only six fixed candidate columns are tested from each side: width/6, /5, /4.5, /4,
            // /3.5 and /3, moving inward. For width 1200 they are 200, 240, 266, 300, 342, 400 on
            // the left and 1000, 960, 934, 900, 858, 800 on the right.
            levels.Add(6); levels.Add(5); levels.Add(4.5); levels.Add(4); levels.Add(3.5); levels.Add(3);

            List<int> leftPoss = new List<int>();
            List<int> rightPoss = new List<int>();

            foreach (double x in levels)
            {
                int leftPos = (int)(width / x);
                leftPoss.Add(leftPos);
                rightPoss.Add(width - leftPos);
            }

            //sprawdzenie czy kolumna jest cała biała
            Func<int, bool> ifColIsAllWhite = col =>
            {
                // A column counts as white when every pixel's red channel is 255. Only red is
                // checked.
                for (int y = 0; y < height; y++)
                    if (bitmap.GetPixel(col, y).R != 255)
                        return false;

                return true;
            };

            //znajdź pierwszą kolumnę od lewej, która nie jest czysto biała
            int bitmapLeft = 0;
            // The crop edge moves inward while the probes stay white and stops at the first probe
            // with content. With 200 and 240 white but 266 not, the left edge becomes 240.
            for (int i = 0; i < leftPoss.Count; i++)
            {
                var col = leftPoss[i];
                if (!ifColIsAllWhite(col))
                    break;
                bitmapLeft = col;
            }

            //teraz od prawej
            int bitmapRight = width - 1;
            for (int i = 0; i < rightPoss.Count; i++)
            {
                var col = rightPoss[i];
                if (!ifColIsAllWhite(col))
                    break;
                bitmapRight = col;
            }

            //zwęż obrazek
            var newWidth = (int)(bitmapRight - bitmapLeft + 1);
            try
            {
                var cloneBitmap = new Bitmap(newWidth, height);
                using (var gr = System.Drawing.Graphics.FromImage(cloneBitmap))
                {
                    gr.DrawImage(
                                       bitmap,
                                       new System.Drawing.RectangleF(0, 0, newWidth, height),
                                       new System.Drawing.RectangleF(bitmapLeft, 0, newWidth, height),
                                       System.Drawing.GraphicsUnit.Pixel
                                    );
                }
                cloneBitmap.Save(path);
            }
            catch (Exception ex)
            {
                throw new Exception($"Values are top={0} bottom={height} left={bitmapLeft} right={bitmapRight}", ex);
            }
        }
        #endregion

        #region Dodatkowe metody załatwiające sprawę z BestCAD - szczególnie chodzi o renderowanie

        public void SetScreenInRenderMode(bool revert = false)
        {
            if (!revert)
            {
                // For rendering, the bottom panel is collapsed and locked and the window
                // maximised, so baseCanvas gets the largest area.
                BottomExpander.IsExpanded = false;
                BottomExpander.IsHitTestVisible = false;
                WindowState = System.Windows.WindowState.Maximized;
            }

            else
            {
                BottomExpander.IsExpanded = true;
                BottomExpander.IsHitTestVisible = true;
            }
        }

        public void SetScreenAfterRenderMode(Nawigator previousNavi)
        {
            BottomExpander.IsExpanded = true;
            BottomExpander.IsHitTestVisible = true; 

            // Keys and Values of one Dictionary enumerate in the same order. The index of the enum
            // value therefore finds its button.
            int index = _nawigatorDataDict.Values.ToList().FindIndex(a => a == previousNavi);
            _nawigatorDataDict.Keys.ToList()[index].RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        private async void SaveImagesBCMode_Tasks()
        {
            BCwin = new BCrenderWindow();
            BCwin.Show();

            // Progress<int> runs its callback on the UI context it was created on, so the window
            // controls can be updated from it.
            var progress = new Progress<int>(value =>
            {
                BCwin.progressBar.Value = value;
                BCwin.TBprogress.Text = value + "%";
            });

            SetScreenInRenderMode();
            BCrenderingMode = true;

            //Ustawienie widoku na 3D side
            BT_3D_side.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

            //Sprawdzenie czy w ogóle są jakieś scenariusze
            string path = App.mainPathBC + "Wyniki\\";
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);

            if (dane3D != null)
            {
                dane3D.SetDataToReport1(UP.pilesSets[0].nr - 1);
                dane3D.SetBasicDataToReport(false, false, false);

            }

            int ifc = 1; //licznik
            foreach (Dane3D.PrzypObc3D cs in dane3D.listaPrzypStatObc)
            {
                // Task.Run only hands the work back to the UI dispatcher at Background priority,
                // so each rendering still runs on the UI thread. The await keeps ifc from changing
                // before its case runs.
                await Task.Run(() =>
                {
                    return Application.Current.Dispatcher.Invoke(DispatcherPriority.Background,
                                                                 new Action(delegate ()
                                                                 {
                                                                     SaveBitmaps_BC(cs, progress, ifc, path);
                                                                 }));
                });
                Thread.Sleep(200);
                ifc++;
            }

            BCrenderingMode = false;
            SetScreenInRenderMode(true);
            BCwin.Close();
        }

        private void SaveBitmaps_BC(Dane3D.PrzypObc3D cs, IProgress<int> progress, int i, string path)
        {
            dane3D.aktywnyPrzypStatObc = cs;
            // Case ids below 10 get a leading zero, so 7 becomes "07" and file names sort in
            // order.
            string nrString = cs.id < 10 ? "0" + Convert.ToString(cs.id) : Convert.ToString(cs.id);

            //Zapis oddzielnie każdego zdjęcia - w uwzględnieniem flagi (nie chcę, żeby na jednym zdjęciu za dużo zostało zawarte.)
            dane3D.czyWarWykr = true;
            dane3D.czyFx = true;
            dane3D.czyFz = true;
            dane3D.czyMy = true;
            Renderuj_BC(path, nrString, "FxFzMy");
            dane3D.czyFx = false;
            dane3D.czyFz = false;
            dane3D.czyMy = false;

            dane3D.czyRea = true;
            Renderuj_BC(path, nrString, "R");
            dane3D.czyRea = false;

            dane3D.czyDef = true;
            dane3D.czyWarDef = true;
            Renderuj_BC(path, nrString, "U");
            dane3D.czyDef = false;

            // Integer percent: case 3 of 8 reports 37.
            int percentValue = i * 100 / dane3D.listaPrzypStatObc.Count;
            progress.Report(percentValue);
        }

        public void SaveImagesBCMode2_BackWorker()
        {           
            BCwin = new BCrenderWindow();
            // Created on the UI thread, so BCwin.Dispatcher is the UI dispatcher that DoWork sends
            // each rendering to.
            if (showCalcAndRenderWindows) BCwin.Show();
               
            BCworker = new BackgroundWorker();
            BCworker.WorkerReportsProgress = true;
            BCworker.WorkerSupportsCancellation = true;
            BCwin.BCworker = BCworker;

            // The 3D look and the chart and deformation scales are set before the worker starts,
            // so every image uses the same settings.
            Set3DforRendering();

            SetScreenInRenderMode();
            BCrenderingMode = true;
           
            //Ustawienie widoku na 3D side
            BT_3D_side.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
          
            //Sprawdzenie czy w ogóle są jakieś scenariusze
            string path = App.mainPathBC + "Wyniki\\";
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
         
            if (dane3D != null)
            {
                dane3D.SetDataToReport1(UP.pilesSets[0].nr - 1);
                dane3D.SetBasicDataToReport(false, false, false);
                SetGaphsScaleForRendering();
                SetDeformScaleForRendering();

            }
            
            BCworker.DoWork += new DoWorkEventHandler(DoWork);

            BCworker.RunWorkerAsync();
            BCworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);

            // The UI thread waits here while pumping its own dispatcher. Each Background-priority
            // Invoke processes pending higher-priority work, including the worker's
            // Normal-priority rendering requests, until the worker finishes.
            while (BCworker.IsBusy)
            {
                // Do processing required to give other threads time to process,
                // this will get around the block by the modal dialog.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
            }

            BCrenderingMode = false;
            SetScreenInRenderMode(true);
            BCwin.Close();
        }

        /// <summary>
        /// This runs on the worker thread but does no drawing itself. Each case is rendered
        /// synchronously through BCwin.Dispatcher, and the worker only tracks cancellation and
        /// progress.
        /// </summary>
        private void DoWork(object sender, DoWorkEventArgs e)
        {
            string path = App.mainPathBC + "Wyniki\\";

            bool canceled = false;
            int i = 1;
            foreach (Dane3D.PrzypObc3D cs in dane3D.listaPrzypStatObc)
            {
                BCwin.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    DoSingleJob(cs, i, path, ref canceled);
                }));

                // DoSingleJob reports a pending cancellation through the ref flag. Setting
                // e.Cancel makes the completion handler show the "rendering stopped" message.
                if (canceled)
                {
                    e.Cancel = true;
                    break;
                }

                int percentValue = i * 100 / dane3D.listaPrzypStatObc.Count;
                AktualizujOknoObliczen(percentValue);

                Thread.Sleep(50);
                i++;
            }
        }

        private void Set3DforRendering()
        {
            //ustawienie właściwego stanu właściwości przezroczystości przedmiotów
            ustawienia3D.Wykr_opacity = 0.7;
            ustawienia3D.wykresy_grubosc = 0.015;
            ustawienia3D.Deform_opacity = 0.7;
        }



        private void DoSingleJob(Dane3D.PrzypObc3D cs, int i, string path, ref bool canceled)
        {
            dane3D.aktywnyPrzypStatObc = cs;
            string nrString = cs.id < 10 ? "0" + Convert.ToString(cs.id) : Convert.ToString(cs.id);

            //Zapis oddzielnie każdego zdjęcia - w uwzględnieniem flagi (nie chcę, żeby na jednym zdjęciu za dużo zostało zawarte.)
            dane3D.czyWarWykr = true;
            dane3D.czyFx = true;
            dane3D.czyFz = true;
            dane3D.czyMy = true;

            Renderuj_BC(path, nrString, "FxFzMy");
            // Cancellation is checked after each of the three images, so a stop takes effect at
            // most one image later.
            if (BCworker.CancellationPending == true)
            {
                canceled = true;
                return;
            }
            dane3D.czyFx = false;
            dane3D.czyFz = false;
            dane3D.czyMy = false;

            dane3D.czyRea = true;
            Renderuj_BC(path, nrString, "R");
            if (BCworker.CancellationPending == true)
            {
                canceled = true;
                return;
            }
            dane3D.czyRea = false;

            dane3D.czyDef = true;
            dane3D.czyWarDef = true;
            Renderuj_BC(path, nrString, "U");
            if (BCworker.CancellationPending == true)
            {
                canceled = true;
                return;
            }
            dane3D.czyDef = false;
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Ok it's done. We should tell the user that we are finished with the long running task
            BCworker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            BCworker.DoWork -= new DoWorkEventHandler(DoWork);
            BCworker.Dispose();
            GC.Collect();

            if (e.Cancelled) MessageBox.Show("Przerwano renderowanie obrazów.", "BestPalRuszt", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// Metoda pozwala na aktualizację okna z aktualnym przebiegiem generowania obrazów w trybie automatycznym
        /// </summary>
        /// <param name="value">Wartość licznika</param>
        public void AktualizujOknoObliczen(int value)
        {
            // Two separate blocking Invokes on the render window's dispatcher: the progress bar
            // first, then the percent text.
            BCwin.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                BCwin.progressBar.Value = value;
            }));

            BCwin.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                BCwin.TBprogress.Text = value + "%";
            }));
        }
        /// <summary>
        /// Metoda renderująca obrazki do plików bmp
        /// </summary>
        /// <param name="path"></param>
        /// <param name="nr"></param>
        /// <param name="forceName"></param>
        private void Renderuj_BC(string path, string nr, string forceName)
        {
            // Labels are scaled down for the files. Example name: case "07" and "FxFzMy" give
            // 07_FxFzMy.bmp in the results folder, rendered at 300 DPI.
            dane3D.mnoznikSkaliLab = 0.8;
            dane3D.SkalujLabele();
            string pathBmp = path + nr + "_" + forceName;
            if (File.Exists(pathBmp)) File.Delete(pathBmp);
            RenderujBitmape(baseCanvas, pathBmp, 300d, true);
        }

        /// <summary>
        /// Skalowanie wykresów do wyświetlania
        /// </summary>
        private void SetGaphsScaleForRendering()
        {
            //ustaw orientacyjną skalę wykresów na podstawie odległości pomiędzy palami

            if (UP.pilesSets[0].listOfPiles.Count > 1)
            {
                //odległość odnosi się do odległości od kolejnych dwóch pali w poziomie. 
                List<double[]> gorizDistBetweenPilesn_nplus1 = GiveListOfPileSpacings();

                // The value 1000 marks a missing spacing or a zero extremum, so such a pile does
                // not limit the scale.
                double brakWartosci = 1000;
                double globalMinYRatio = brakWartosci;
                double globalMinXRatio = brakWartosci;
                int ifc = 0;

                foreach (Pal pal in UP.pilesSets[0].listOfPiles.Values)
                {
                    double minVal = 0, maxVal = 0;
                    double negminZVal = 0, maxZVal = 0;
                    double negminXVal = 0, maxXVal = 0;

                    //zbierz wszystkie dane związane z będącym w pętli palem
                    foreach (PretyWyniki pretyW in UP.RezultatyMES[1].wynikiMES.Rezultaty.Values)
                    {
                        if (pretyW.ListaSilWewn.Count > 0)
                        {
                            foreach (ModelMES.Pret3D pret3D in pal.MESbars.listaPretow3D)
                            {
                                // Internal forces are indexed by bar ID. The pile's bars are
                                // scanned in every result case that has forces, tracking the
                                // minima and maxima of Myi, Fzi and Fxi.
                                SilyWewnetrzne sW2d = pretyW.ListaSilWewn[pret3D.ID];
                                if (sW2d.Myi > maxVal) maxVal = sW2d.Myi;
                                if (sW2d.Myi < minVal) minVal = sW2d.Myi;
                                if (sW2d.Fzi > maxZVal) maxZVal = sW2d.Fzi;
                                if (sW2d.Fzi < negminZVal) negminZVal = sW2d.Fzi;
                                if (sW2d.Fxi > maxXVal) maxXVal = sW2d.Fxi;
                                if (sW2d.Fxi < negminXVal) negminXVal = sW2d.Fxi;
                            }
                        }
                    }

                    //ustal wartości ekstremalne
                    double extremumMoment = Math.Max(maxVal, Math.Abs(negminZVal));
                    double extremumSile = Math.Max(Math.Abs(minVal), maxZVal);
                    double extremumSileX = Math.Abs(negminXVal);
                    double extremumSileXpos = maxXVal;


                    //ustal stosunki odległości do przyjęcia do aplikacji globalnej
                    double ratioYMoment = extremumMoment != 0 ? gorizDistBetweenPilesn_nplus1[ifc][0] / extremumMoment : brakWartosci;
                    double ratioYSile = extremumSile != 0 ? gorizDistBetweenPilesn_nplus1[ifc][1] / extremumSile : brakWartosci;
                    double ratioXSile = extremumSileX != 0 ? gorizDistBetweenPilesn_nplus1[ifc][0] / extremumSileX : brakWartosci;
                    double ratioXSilePos = extremumSileXpos != 0 ? gorizDistBetweenPilesn_nplus1[ifc][1] / extremumSileXpos : brakWartosci;

                    //ustal minimalny stosunek Y i X dla danego pala
                    double ratioY = Math.Min(ratioYMoment, ratioYSile);
                    double ratioX = Math.Min(ratioXSile, ratioXSilePos);
                    //zapamiętaj zmienne do porównań
                    if (ratioY < globalMinYRatio) globalMinYRatio = ratioY;
                    if (ratioX < globalMinXRatio) globalMinXRatio = ratioX;
                    ifc++;
                }

                //dodaj zmienne do zmiennych roboczych

                if (globalMinYRatio != 1000 || globalMinXRatio != 1000)
                {
                    // The scale is the smaller of the two normalised ratios, times 0.9, clamped to
                    // the range 0.01 to 5. A result of 12 becomes 5, and 0.004 becomes 0.01. The
                    // refresh button then applies it.
                    double wynik = 0.9 * Math.Min(globalMinYRatio / ustawienia3D.skalaWykresow2, globalMinXRatio / ustawienia3D.skalaWykresow1);
                    if (wynik > 5) wynik = 5;
                    if (wynik < 0.01) wynik = 0.01;
                    dane3D.mnoznikSkaliWykr = wynik;
                    _page_3D.BT_skalaWykrOdswiez.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                }
            }
        }
        private double GetDistBetweenTwoPiles(Pal p1, Pal p2)
        {
            // Only the X difference between the first nodes of the two piles counts as spacing.
            return (Math.Abs(p2.MESknots.listaWezlow3D[0].pkt.X - p1.MESknots.listaWezlow3D[0].pkt.X));
        }

        private List<double[]> GiveListOfPileSpacings()
        {
            List<double[]> gorizDistBetweenPilesn_nplus1 = new List<double[]>();
            List<Pal> currPilesL = UP.pilesSets[0].listOfPiles.Values.ToList();

            for (int ifc = 0; ifc < currPilesL.Count; ifc++)
            {
                Pal pl = currPilesL[ifc];
                double before;
                double after;
                // Each pile gets {before, after}, with 1000 where there is no neighbour. Piles at
                // X 0, 2 and 5 give [1000,2], [2,3], [3,1000].
                if (ifc == 0)
                {
                    if (UP.pilesSets[0].listOfPiles.Count > 1)
                    {
                        before = 1000; //wartość brakująca w odległości
                        after = GetDistBetweenTwoPiles(pl, currPilesL[ifc + 1]);
                    }
                    else
                    {
                        before = 1000; //wartość brakująca w odległości
                        after = 1000; //wartość brakująca w odległości
                    }
                }
                else if (ifc == currPilesL.Count - 1)
                {
                    before = GetDistBetweenTwoPiles(currPilesL[ifc - 1], pl);
                    after = 1000; //wartość brakująca w odległości
                }
                else
                {
                    before = GetDistBetweenTwoPiles(currPilesL[ifc - 1], pl);
                    after = GetDistBetweenTwoPiles(pl, currPilesL[ifc + 1]);
                }
                gorizDistBetweenPilesn_nplus1.Add(new double[] { before, after });
            }

            return gorizDistBetweenPilesn_nplus1;
        }

        private void SetDeformScaleForRendering()
        {
            double startPercentHeightForBeamBuldge = 0.05;
            //Skalujemy tak aby deformacja zajmowała 5% średniej długości pala.
            double meanPileHeight = GiveAveragePileLenght();
            // The deformation scale makes the largest top-node displacement look like 5% of the
            // mean pile length. A mean of 10 m gives 0.5 m, so a 0.005 m displacement gives 100
            // before division by skalaDeform.
            double maxPilesDeformScaleInMetres = startPercentHeightForBeamBuldge * meanPileHeight;
            double maxPilesDeformInMetres = 0;

            foreach (Pal pl in UP.pilesSets[0].listOfPiles.Values)
            {
                Wezel3D nodeOnTop = pl.MESknots.listaWezlow3D[0];

                foreach (PretyWyniki pw in UP.RezultatyMES[1].wynikiMES.Rezultaty.Values)
                {
                    if (pw.ListaPrzemGlobWezlow.Count > 0)
                    {
                        double Vz = pw.ListaPrzemGlobWezlow[nodeOnTop.ID].Vz;
                        // Only the top node (listaWezlow3D[0]) is used. Its in-plane displacement
                        // combines Vx and Vz as the square root of the sum of squares.
                        double currentDisp = Math.Sqrt(Math.Pow(pw.ListaPrzemGlobWezlow[nodeOnTop.ID].Vx, 2) + Math.Pow(Vz, 2));

                        if (currentDisp > maxPilesDeformInMetres) maxPilesDeformInMetres = currentDisp;
                    }
                }
            }

            // With zero displacement everywhere, a fixed multiplier of 50 is used.
            double wynik = maxPilesDeformInMetres != 0 ? maxPilesDeformScaleInMetres / maxPilesDeformInMetres : 50;
            dane3D.mnoznikSkaliDef = wynik / ustawienia3D.skalaDeform;
            _page_3D.BT_skalaDefOdswiez.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        private double deformUnitsScale()
        {
            // Converts metres to the chosen display unit: 1 for m, 100 for cm, and 1000 for any
            // other unit.
            if (ustawienia3D.jednostkiDeform == JednostkaDeform.m) return 1;
            else if (ustawienia3D.jednostkiDeform == JednostkaDeform.cm) return 100;
            else return 1000;
        }

        private double GiveAveragePileLenght()
        {
            double avR = 0;
            foreach (Pal pl in UP.pilesSets[0].listOfPiles.Values)
            {
                avR += pl.L;
            }
            // An empty pile set returns 0 instead of dividing by zero.
            if (UP.pilesSets[0].listOfPiles.Count > 0) avR /= UP.pilesSets[0].listOfPiles.Count;
            return avR;
        }

        public void ScreenShot(string path, string nr, string forceName)
        {
            double left = SystemParameters.VirtualScreenLeft;
            double top = SystemParameters.VirtualScreenTop;
            double width = SystemParameters.VirtualScreenWidth;
            double height = SystemParameters.VirtualScreenHeight;

            using (System.Drawing.Bitmap fullScreenshot = new System.Drawing.Bitmap((int)width, (int)height))
            {
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(fullScreenshot))
                {
                    string pathBmp = path + nr + "_" + forceName + ".bmp";
                    // The window is made fully transparent during the capture, so the screenshot
                    // shows what is behind it; opacity is restored after saving.
                    this.Opacity = 0;
                    g.CopyFromScreen((int)left, (int)top, 0, 0, fullScreenshot.Size);
                    fullScreenshot.Save(pathBmp);
                    this.Opacity = 1;
                }
            }
        }
        #endregion

        #region Serializacja - dodatkowe czynności
        private void SetDeserializeData(bool correctGeom, bool currentStatic, bool currentReinf, string language)
        {
            // loadingMode stops correctSoilAndGeometry from creating models or opening the loads
            // page. The flags are set top-down, because each setter clears the ones below it.
            // Setting reinforcement first would be undone by the static setter.
            loadingMode = true;
            // A true value still runs the validation, which may show messages. If it fails, the
            // flag stays as it was.
            correctSoilAndGeometry = correctGeom;
            currentStaticCalculations = currentStatic;
            currentReinforcementCalculations = currentReinf;
            this.language = language;
            loadingMode = false;
            // Always ends on the soil page, whatever page the flag setters opened.
            NawiPodloze.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));  // przejście do okna podłoża gruntowego
        }

        /// <summary>
        /// Metoda ustawia stan obiektów po wczytaniu danych deserializatorem.
        /// </summary>
        public void UpdateObjectsAfterLoading()
        {
            // Nowe strony (świeży DataContext i subskrypcje kolekcji), by handlery stron nie mnożyły się przy kolejnych wczytaniach.
            PG = UP.PG;
            // The four input pages are rebuilt for the new UP. CheckValidationErrors(0) then
            // re-enables the navigator, because errors reported by the discarded pages no longer
            // apply.
            _page_Podloze = new Page_Podloze();
            _page_PlytaFund = new Page_PlytaFund();
            _page_UkladyPali = new Page_UkladyPali(UP);
            _page_Obciazenia = new Page_Obciazenia(UP.ManPO);
            CheckValidationErrors(0); //błędy zostały na usuniętych stronach

            ustawienia3D = new Ustawienia3D();
            drawingMode = TrybRysowania._2D;

            // The 3D objects are rebuilt only when results were loaded. dane3D starts with results
            // marked out of date until SetDeserializeData sets the flags.
            if (UP.RezultatyMES != null)
            {
                KreslarzNaCanvas3D = new Kreslarz3D(ref myCanvas3D, this, UP.RezultatyMES[1].kreator, drawingMode, ustawienia3D);
                dane3D = new Dane3D(UP, PG, _page_3D, KreslarzNaCanvas3D, ustawienia3D, false, BestCADcalc); //flagę wyników ustawi SetDeserializeData (tu jest jeszcze z poprzedniego projektu)
            }

            // Removing before adding leaves one subscription, even when UP is the same instance as
            // before.
            UP.ObliczeniaPropertyChanged -= this.StaticCalculationChanged;
            UP.ObliczeniaPropertyChanged += this.StaticCalculationChanged; //rejestracja obliczeń statycznych
        }
        #endregion

        #region Dodatkowe instrukcje przy zmianie wersji językowych - PL oraz ENG

        private void BT_PL_Click(object sender, RoutedEventArgs e)
        {
            language = "pl-PL";
            if (UP != null)
            {
                // languageChange makes ObjectDataChanged ignore changes while the pile type and
                // aggregate lists are refilled in the new language.
                languageChange = true;
                UP.FillPileTypeList();
                if (UP.materials != null) UP.materials.materialOczepu.beton.FillAggregateList();
                if (UP.materials != null) UP.materials.materialPali.beton.FillAggregateList();
                languageChange = false;
            }
        }

        private void BT_EN_Click(object sender, RoutedEventArgs e)
        {
            language = "en";
            if (UP != null)
            {
                languageChange = true;
                UP.FillPileTypeList();
                if (UP.materials != null) UP.materials.materialOczepu.beton.FillAggregateList();
                if (UP.materials != null) UP.materials.materialPali.beton.FillAggregateList();
                languageChange = false;
            }
        }

        private void SetLanguage(string locale)
        {
            // Only "pl-PL" and "en" recolour the buttons; any other locale changes the culture
            // alone.
            if (String.IsNullOrEmpty(locale)) locale = "pl-PL";

            // Set new language
            TranslationSource.Instance.CurrentCulture = new CultureInfo(locale);

            switch (locale)
            {
                case "pl-PL":
                    BT_PL.Background = opcje.activeButtonColor;
                    BT_EN.Background = opcje.mainBackground;
                    break;

                case "en":
                    BT_EN.Background = opcje.activeButtonColor;
                    BT_PL.Background = opcje.mainBackground;
                    break;
            }
        }

        private void StartConnectingToBA()
        {
            // Each call creates a new token source, so a later cancel stops only the newest watch
            // task.
            tokenSource = new CancellationTokenSource();
            BAconTask = BAcon.CheckIfConnectionFileHasChanged(tokenSource);
        }
        #endregion


    }
}
