/*
 * Backs the 3D view of the pile foundation model as a bound view-model. The constructor builds
 * per-set drawing data once from UP.pilesSets and attaches support data. It then clears
 * pierwszeUruchomienie and selects the first element, since the drawing methods return early while
 * that flag is true. Display toggles, element choice and load-case choice become calls on the
 * Kreslarz3D drawer in KreslarzNaCanvas3D, and result layers (internal-force diagrams,
 * deformations, loads, reactions) are recomputed from UP.RezultatyMES for aktywnyElem and
 * aktywnyPrzypStatObc. The flags zmianaElementu, kliknietoWszystieZadneElem and
 * kliknietoWszystkieObc batch groups of changes into one redraw, and right-clicking a pile model
 * fills PileKnotsResults for that pile.
 */
using LC_CDM;
using RusztPalowy.Grunt;
using RusztPalowy.MainWindowPages;
using RusztPalowy.ModelMES;
using RusztPalowy.Podpora;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace RusztPalowy
{
    public class Dane3D : INotifyPropertyChanged
    {
        /// <summary>
        /// Raises PropertyChanged for the given property name; with no argument CallerMemberName
        /// supplies the caller's name, though every setter here passes its name explicitly.
        /// </summary>
        private void NotifyChange([CallerMemberName] string propertyChange = "")
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyChange));
            }
        }

        /// <summary>
        /// The field-targeted NonSerialized applies to the event's backing delegate field, so
        /// subscribed handlers are not carried along when the object is serialized by a formatter
        /// that honours the attribute.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        public UstrojPalowy UP;
        private readonly PodlozeGruntowe PG;
        private readonly Page_3D page3D;
        private Kreslarz3D KreslarzNaCanvas3D;
        public Ustawienia3D ust3D;
        /// <summary>
        /// Read by DodajLUWglobalny: when true the global axes are not drawn. Set once in the
        /// constructor.
        /// </summary>
        private bool BestCADcalc;

        /// <summary>
        /// One entry of the element picker, created per pile set. nr is the set's number and is
        /// used as the index into UP.RezultatyMES and the fundPlate MES collections; listaPojElem
        /// holds the cap entry at index 0 followed by one entry per pile row.
        /// </summary>
        public class Element3D
        {
            public int nr { get; set; }
            public string nazwa { get; set; }
            public ObservableCollection<PojElemDGV> listaPojElem { get; set; }
            public Element3D(string nazwa, int nr, ObservableCollection<PojElemDGV> listaPojElem)
            {
                this.nazwa = nazwa;
                this.nr = nr;
                this.listaPojElem = listaPojElem;
            }
        }
        /// <summary>
        /// One part of an element that can be switched on or off: the cap (grupa oczep) or one pile
        /// row (grupa pale). ListaDanych3DElem holds its prebuilt drawing data under Dane3Delem
        /// keys, and DaneLUWlok holds its three local-axis models.
        /// </summary>
        public class PojElemDGV
        {
            private bool _aktywny;
            public string nazwa { get; set; }
            public GrupaEl3D grupa { get; set; }
            public int nr { get; set; }
            public bool aktywny
            {
                get => _aktywny;
                // Changing aktywny redraws the whole scene unless the owner is batching through
                // kliknietoWszystieZadneElem. The constructor assigns aktywny before dane3D, so at
                // construction dane3D is still null and no redraw is attempted.
                set
                {
                    _aktywny = value;
                    if (dane3D != null)
                    {
                        if (!dane3D.kliknietoWszystieZadneElem)
                        {
                            dane3D.RysujWszystko(_aktywny);
                        }
                    }
                }
            }
            public Dictionary<Dane3Delem, DaneElem> ListaDanych3DElem { get; set; }
            public DaneLUWy DaneLUWlok { get; set; }
            private Dane3D dane3D;
            public PojElemDGV(string nazwa, int nr, GrupaEl3D grupa, bool aktywny, Dane3D dane3D)
            {
                this.nazwa = nazwa;
                this.nr = nr;
                this.grupa = grupa;
                this.aktywny = aktywny;
                ListaDanych3DElem = new Dictionary<Dane3Delem, DaneElem>();
                DaneLUWlok = new DaneLUWy();
                this.dane3D = dane3D;
            }
        }
        /// <summary>
        /// Load case shown in the case picker. id indexes the per-case results in UP.RezultatyMES,
        /// and maWyniki records whether that case produced node displacements.
        /// </summary>
        public class PrzypObc3D
        {
            public string nazwa { get; set; }
            public int id { get; set; }
            public bool maWyniki { get; set; }
            public PrzypObc3D(string nazwa, int id = -1, bool maWyniki = true)
            {
                this.nazwa = nazwa;
                this.id = id;
                this.maWyniki = maWyniki;
            }
        }
        /// <summary>
        /// Prebuilt model and number labels for one layer of a PojElemDGV. Labels1 and
        /// Labels_PointLocations1 are concatenated in step by the label methods, so index i of one
        /// belongs to index i of the other.
        /// </summary>
        public class DaneElem
        {
            public GeometryModel3D geomModel3D;
            public Point3D[] Labels_PointLocations1;
            public Label[] Labels1;
            public DaneElem()
            {

            }
        }
        /// <summary>
        /// Label set currently placed, or ready to place, on the canvas, as parallel arrays. The
        /// aktualLab_* fields keep these so the same Label objects can be removed from the canvas
        /// later.
        /// </summary>
        public class DaneLab
        {
            public Point3D[] Labels_PointLocations;
            public Label[] Labels;
            public DaneLab()
            {

            }
        }
        /// <summary>
        /// Value and 3D point that Aktualizuj overwrites together. The diagram and deformation
        /// builders create these empty, keyed by pile number and a position tag, and hand them to
        /// the drawer.
        /// </summary>
        public class LabDaneTym
        {
            public double war { get; set; }
            public Point3D pkt { get; set; }
            public void Aktualizuj(double war, Point3D pkt)
            {
                this.war = war;
                this.pkt = pkt;
            }
        }
        /// <summary>
        /// The three local-axis models of one PojElemDGV, added to the canvas together by
        /// RysujLUWyLokPoZmianieElem.
        /// </summary>
        public class DaneLUWy
        {
            public GeometryModel3D geomMod3d_LUW_x;
            public GeometryModel3D geomMod3d_LUW_y;
            public GeometryModel3D geomMod3d_LUW_z;
            public DaneLUWy()
            {

            }
        }

        /// <summary>
        /// Diagram model and its value labels for one pile row and one internal-force component.
        /// </summary>
        public class DaneWykresow
        {
            public GeometryModel3D geomModel3D;
            public Point3D[] Labels_PointLocations;
            public Label[] Labels;
            public DaneWykresow()
            {

            }
        }

        /// <summary>
        /// Deformed-shape model and its labels for one active entry of the element; _daneDef maps
        /// an int key to a point and its value.
        /// </summary>
        public class DaneDeform
        {
            public GeometryModel3D geomModel3D;
            public Point3D[] Labels_PointLocations;
            public Label[] Labels;
            public Dictionary<int, daneDef> _daneDef = new Dictionary<int, daneDef>();
            public DaneDeform()
            {

            }
            public struct daneDef
            {
                public Point3D pkt;
                public double wartosc; // wyrażona w mm
            }
        }

        /// <summary>
        /// Model and labels used both for one load type of the active case and for the boundary
        /// reaction drawing of one pile row.
        /// </summary>
        public class DaneObc
        {
            public GeometryModel3D geomModel3D;
            public Point3D[] Labels_PointLocations;
            public Label[] Labels;
            public DaneObc()
            {

            }
        }
        /// <summary>
        /// Labels currently in use per label layer. The Dodaj* methods remove the previous set from
        /// the canvas before replacing the field, so only the newest labels stay shown.
        /// </summary>
        public DaneLab aktualLab_NrWezlow = null;
        public DaneLab aktualLab_NrPretow = null;
        public DaneLab aktualLab_KodyPodpor = null;
        public DaneLab aktualLab_Obc = null;
        public DaneLab aktualLab_Reakcje = null;
        public DaneLab aktualLab_ReakcjeGraniczne = null;
        public DaneLab aktualLab_WykrSilWewn = null;
        public DaneLab aktualLab_Deform = null;
        /// <summary>
        /// True only during the first phase of the aktywnyElem setter. While set, the result
        /// methods skip recomputation, RysujObciazenia and the rebuild path of DodajLabeleReakcji
        /// do nothing, and the case setter does not refill the pile table.
        /// </summary>
        private bool zmianaElementu = false;
        /// <summary>
        /// Per-component diagram data for the active case. Keys are inserted in Enum.GetValues
        /// order and read back by position against listaAktywnosciWykresow.
        /// </summary>
        private Dictionary<SilaWewn, List<DaneWykresow>> ListaDanychWykresow;
        /// <summary>
        /// One deformation entry per active part of the element, rebuilt for each case.
        /// </summary>
        private List<DaneDeform> DaneDeformacji;
        /// <summary>
        /// Per-load-type models for the active case. Keys are read back by position against
        /// listaAktywnosciObc.
        /// </summary>
        private Dictionary<Obc3D, List<DaneObc>> ListaDanychObciazen;
        /// <summary>
        /// Boundary reaction models, one per active pile row, from the last reaction rebuild.
        /// </summary>
        private List<DaneObc> DaneReakcjiGranicznych;

        /// <summary>
        /// Pile models keyed by pile number. SelectedModel3D searches the values to map a clicked
        /// model back to its pile.
        /// </summary>
        private Dictionary<int, GeometryModel3D> slownik_wizualizacjaPali;
        /// <summary>
        /// Soil layer models from the last rebuild in RysujWizualizacjePodloza, reused when only
        /// czyPodloze changes.
        /// </summary>
        private List<GeometryModel3D> warstwyPodloza;
        /// <summary>
        /// Set while ZaznaczWszystkieElemWObrebieGrupy changes many aktywny flags, so that each
        /// setter skips its own redraw.
        /// </summary>
        private bool kliknietoWszystieZadneElem = false;
        /// <summary>
        /// True until the constructor has built its data. The drawing methods that check it do
        /// nothing while it is true.
        /// </summary>
        private bool pierwszeUruchomienie = true;
        /// <summary>
        /// One row of the pile results table. knotNr and dist place the knot along the pile, F and
        /// M hold internal forces, U holds the displacement magnitude, and Rx, Ry, Rz stay 0 until
        /// FillPileResultsData assigns reactions.
        /// </summary>
        public class PileResults
        {
            public int knotNr { get; set; }
            public double dist { get; set; } = 0;
            public double Rx { get; set; } = 0;
            public double Ry { get; set; } = 0;
            public double Rz { get; set; } = 0;
            public double Fx { get; set; } = 0;
            public double Fy { get; set; } = 0;
            public double Fz { get; set; } = 0;
            public double Mx { get; set; } = 0;
            public double My { get; set; } = 0;
            public double Mz { get; set; } = 0;
            public double U { get; set; } = 0;
            public PileResults(int knotNr, double dist, double Fx, double Fy, double Fz, double Mx, double My, double Mz, double U)
            {
                this.knotNr = knotNr;
                this.dist = dist;
                this.Fx = Fx;
                this.Fy = Fy;
                this.Fz = Fz;
                this.Mx = Mx;
                this.My = My;
                this.Mz = Mz;
                this.U = U;
            }
        }
        /// <summary>
        /// Bound to the pile results table. It is cleared on element switch, on deselection and at
        /// the start of each refill.
        /// </summary>
        public ObservableCollection<PileResults> PileKnotsResults { get; set; } = new ObservableCollection<PileResults>();

        //prawa strona
        private int _indexCurrentKnot = 0;
        /// <summary>
        /// Selected row of the pile results table. Setting it redraws the marker on the knot at the
        /// same index in the active pile's node list, so the row order must follow that list.
        /// </summary>
        public int indexCurrentKnot
        {
            get { return _indexCurrentKnot; }
            set
            {
                _indexCurrentKnot = value;
                RysujWizualizacjeOznWezlaPala();
                NotifyChange("indexCurrentKnot");
            }
        }
        private bool _wynikiStatykiAktualne;
        /// <summary>
        /// Setting true rebuilds the case list for the active element, which selects its first case
        /// and so redraws results. Setting false leaves the list and the canvas unchanged. A true
        /// value requires aktywnyElem to be set.
        /// </summary>
        public bool wynikiStatykiAktualne
        {
            get => _wynikiStatykiAktualne;
            set
            {
                this._wynikiStatykiAktualne = value;
                if (_wynikiStatykiAktualne)
                { AktualizujListePrzypadkowStatObc(); }
                NotifyChange("wynikiStatykiAktualne");
            }
        }

        private bool _wynikiZelbetuAktualne;
        /// <summary>
        /// Only stored and announced; nothing in this class redraws on it.
        /// </summary>
        public bool wynikiZelbetuAktualne
        {
            get => _wynikiZelbetuAktualne;
            set
            {
                this._wynikiZelbetuAktualne = value;
                NotifyChange("wynikiZelbetuAktualne");
            }
        }

        //prawa strona
        private Element3D _aktywnyElem;
        public Element3D aktywnyElem
        {
            get => _aktywnyElem;
            // Order matters here. Geometry and number labels are redrawn first with zmianaElementu
            // set, so the case list rebuilt inside it, which sets aktywnyPrzypStatObc, does not
            // recompute results. Fresh diagrams, deformations, loads, reactions and their labels
            // are then computed once, after the flag is cleared.
            set
            {
                _aktywnyElem = value;
                zmianaElementu = true;
                RysujWezlyPoZmianieElem();
                RysujPretyPoZmianieElem();
                RysujLUWyLokPoZmianieElem();
                RysujSiatkeRusztuPoZmianieElem();
                DodajLUWglobalny();
                DodajLabeleNrWezlowPoZmianieEl();
                DodajLabeleNrPretowPoZmianieEl();
                RysujPodporyPoZmianieElem();
                DodajLabeleKodowPodporPoZmianieEl();
                AktualizujListePrzypadkowStatObc();
                DodajLabeleReakcji();
                zmianaElementu = false;
                RysujWykresy();
                RysujDeformacje();
                RysujObciazenia();
                DodajLabeleWartosciObc();
                DodajLabeleReakcji();
                DodajLabeleWykresowSilWewn();
                DodajLabeleDeformacji();

                //if wizuazlicaja pali
                RysujWizualizacjePali();
                RysujWizualizacjePodloza();
                this.PileKnotsResults.Clear();

                NotifyChange("aktywnyElem");
            }
        }

        //prawa strona
        private ObservableCollection<Element3D> _listaElem;
        public ObservableCollection<Element3D> listaElem
        {
            get => _listaElem;
            set
            {
                _listaElem = value;
                NotifyChange("listaElem");
            }
        }

        //prawa strona
        private bool _czyWezly;
        /// <summary>
        /// Toggles like this one show or hide a layer already on the canvas without rebuilding it;
        /// the matching Rysuj* method re-applies the off state after each rebuild.
        /// </summary>
        public bool czyWezly
        {
            get => _czyWezly;
            set
            {
                this._czyWezly = value;
                PokazUkryjWezly(_czyWezly);
                NotifyChange("czyWezly");
            }
        }

        //prawa strona
        private bool _czyNrWezlow;
        /// <summary>
        /// Adds or removes the node-number labels gathered by the last
        /// DodajLabeleNrWezlowPoZmianieEl call.
        /// </summary>
        public bool czyNrWezlow
        {
            get => _czyNrWezlow;
            set
            {
                this._czyNrWezlow = value;
                PokazUkryjLabele(_czyNrWezlow, aktualLab_NrWezlow);
                NotifyChange("czyNrWezlow");
            }
        }

        //prawa strona
        private bool _czyPrety;
        public bool czyPrety
        {
            get => _czyPrety;
            set
            {
                this._czyPrety = value;
                PokazUkryjPrety(_czyPrety);
                NotifyChange("czyPrety");
            }
        }

        //prawa strona
        private bool _czyNrPretow;
        public bool czyNrPretow
        {
            get => _czyNrPretow;
            set
            {
                _czyNrPretow = value;
                PokazUkryjLabele(_czyNrPretow, aktualLab_NrPretow);
                NotifyChange("czyNrPretow");
            }
        }

        //prawa strona
        private bool _czyPrzekrPretow;
        /// <summary>
        /// Only stored and announced; no drawing method in this class reads it.
        /// </summary>
        public bool czyPrzekrPretow
        {
            get => _czyPrzekrPretow;
            set
            {
                this._czyPrzekrPretow = value;
                NotifyChange("czyPrzekrPretow");
            }
        }

        //prawa strona
        private bool _czyPodpory;
        public bool czyPodpory
        {
            get => _czyPodpory;
            set
            {
                this._czyPodpory = value;
                PokazUkryjPodpory(_czyPodpory);
                NotifyChange("czyPodpory");
            }
        }

        //prawa strona
        private bool _czyKodyPodpor;
        public bool czyKodyPodpor
        {
            get => _czyKodyPodpor;
            set
            {
                this._czyKodyPodpor = value;
                PokazUkryjLabele(_czyKodyPodpor, aktualLab_KodyPodpor);
                NotifyChange("czyKodyPodpor");
            }
        }

        //prawa strona
        private bool _dostepnoscPodpor;
        /// <summary>
        /// Only stored and announced; no drawing method in this class reads it.
        /// </summary>
        public bool dostepnoscPodpor
        {
            get => _dostepnoscPodpor;
            set
            {
                this._dostepnoscPodpor = value;
                NotifyChange("dostepnoscPodpor");
            }
        }

        //prawa strona
        private bool _czyLUWy;
        public bool czyLUWy
        {
            get => _czyLUWy;
            set
            {
                this._czyLUWy = value;
                PokazUkryjLUWy(_czyLUWy);
                NotifyChange("czyLUWy");
            }
        }


        //prawa strona
        private bool _czySiatka;
        public bool czySiatka
        {
            get => _czySiatka;
            set
            {
                this._czySiatka = value;
                PokazUkryjSiatke(_czySiatka);
                NotifyChange("czySiatka");
            }
        }
        //prawa strona
        private bool _czyWizualizacjaPali;
        /// <summary>
        /// Passes false so the existing pile models are only shown or hidden and the current pile
        /// selection survives; the knot marker is then drawn or hidden to match.
        /// </summary>
        public bool czyWizualizacjaPali
        {
            get => _czyWizualizacjaPali;
            set
            {
                this._czyWizualizacjaPali = value;
                RysujWizualizacjePali(false);
                RysujWizualizacjeOznWezlaPala();
                NotifyChange("czyWizualizacjaPali");
            }
        }
        //prawa strona
        private bool _czyPodloze;
        /// <summary>
        /// Passes false so the stored soil layers are only shown or hidden, not rebuilt.
        /// </summary>
        public bool czyPodloze
        {
            get => _czyPodloze;
            set
            {
                this._czyPodloze = value;
                RysujWizualizacjePodloza(false);
                NotifyChange("czyPodloze");
            }
        }
        private PrzypObc3D _aktywnyPrzypStatObc;
        public PrzypObc3D aktywnyPrzypStatObc
        {
            get => _aktywnyPrzypStatObc;
            // A non-null case recomputes diagrams, deformations, loads and reactions and their
            // labels. A null case changes nothing on the canvas.
            set
            {
                _aktywnyPrzypStatObc = value;
                if (_aktywnyPrzypStatObc != null)
                {
                    RysujWykresy();
                    RysujDeformacje();
                    RysujObciazenia();
                    DodajLabeleWykresowSilWewn();
                    DodajLabeleReakcji();
                    DodajLabeleDeformacji();
                    DodajLabeleWartosciObc();

                    //jeżeli jest wizualizacja i kliknięto,
                    if (czyWizualizacjaPali && activePileNr != -1 && SelectedModel != null && zmianaElementu == false)
                    {
                        FillPileResultsData(activePileNr);
                    }
                }

                NotifyChange("aktywnyPrzypStatObc");
            }
        }

        private ObservableCollection<PrzypObc3D> _listaPrzypStatObc;
        public ObservableCollection<PrzypObc3D> listaPrzypStatObc
        {
            get => _listaPrzypStatObc;
            set
            {
                _listaPrzypStatObc = value;
                NotifyChange("listaPrzypStatObc");
            }
        }

        /// <summary>
        /// Initial view: bars and nodes on, local axes and supports off. Selecting the first
        /// element then triggers the full redraw. With no pile sets listaElem is empty and
        /// listaElem[0] throws.
        /// </summary>
        protected void UstawWidokStartowy()
        {
            czyPrety = true;
            czyWezly = true;
            czyLUWy = false;
            czyPodpory = false;
            aktywnyElem = listaElem[0];
        }

        List<bool> listaAktywnosciObc;
        private bool _czyWszystkieObc;
        public bool czyWszystkieObc
        {
            get => _czyWszystkieObc;
            // Sets all six load-type flags as one batch. While kliknietoWszystkieObc is true their
            // setters neither rebuild the visibility list nor draw; afterwards the list is rebuilt
            // once and the stored load models are redrawn once.
            set
            {
                _czyWszystkieObc = value;
                kliknietoWszystkieObc = true;
                if (_czyWszystkieObc == true)
                {
                    czyObcSkup = true;
                    czyObcMomentem = true;
                    czyObcLiniowe = true;
                    czyObcPow = true;
                    czyObcTemp = true;
                    czyObcOsiad = true;
                }
                else
                {
                    czyObcSkup = false;
                    czyObcMomentem = false;
                    czyObcLiniowe = false;
                    czyObcPow = false;
                    czyObcTemp = false;
                    czyObcOsiad = false;
                }
                kliknietoWszystkieObc = false;
                aktualizujListeAktywnosciObc();
                RysujObciazenia(false);
                NotifyChange("czyWszystkieObc");
            }
        }
        /// <summary>
        /// Batch flag for czyWszystkieObc. It also makes RysujObciazenia and
        /// aktualizujListeAktywnosciObc return at once.
        /// </summary>
        private bool kliknietoWszystkieObc { get; set; } = false;
        private bool _czyObcSkup;
        public bool czyObcSkup
        {
            get => _czyObcSkup;
            // Each load-type flag rebuilds the visibility list and redraws the load models of the
            // current case without recomputing them.
            set
            {
                this._czyObcSkup = value;
                aktualizujListeAktywnosciObc();
                RysujObciazenia(false);
                NotifyChange("czyObcSkup");
            }
        }
        private bool _czyObcMomentem;
        public bool czyObcMomentem
        {
            get => _czyObcMomentem;
            set
            {
                this._czyObcMomentem = value;
                aktualizujListeAktywnosciObc();
                RysujObciazenia(false);
                NotifyChange("czyObcMomentem");
            }
        }
        private bool _czyObcLiniowe;
        public bool czyObcLiniowe
        {
            get => _czyObcLiniowe;
            set
            {
                this._czyObcLiniowe = value;
                aktualizujListeAktywnosciObc();
                RysujObciazenia(false);
                NotifyChange("czyObcLiniowe");
            }
        }
        private bool _czyObcPow;
        public bool czyObcPow
        {
            get => _czyObcPow;
            set
            {
                this._czyObcPow = value;
                aktualizujListeAktywnosciObc();
                RysujObciazenia(false);
                NotifyChange("czyObcPow");
            }
        }
        private bool _czyObcTemp;
        public bool czyObcTemp
        {
            get => _czyObcTemp;
            set
            {
                this._czyObcTemp = value;
                aktualizujListeAktywnosciObc();
                RysujObciazenia(false);
                NotifyChange("czyObcTemp");
            }
        }
        private bool _czyObcOsiad;
        public bool czyObcOsiad
        {
            get => _czyObcOsiad;
            set
            {
                this._czyObcOsiad = value;
                aktualizujListeAktywnosciObc();
                RysujObciazenia(false);
                NotifyChange("czyObcOsiad");
            }
        }
        private bool _czyWarObc;
        /// <summary>
        /// Only the value labels of the loads are rebuilt or removed; the load models stay as they
        /// are.
        /// </summary>
        public bool czyWarObc
        {
            get => _czyWarObc;
            set
            {
                this._czyWarObc = value;
                NotifyChange("czyWarObc");
                DodajLabeleWartosciObc();
            }
        }
        /// <summary>
        /// Visibility of Fx, Fy, Fz, Mx, My, Mz in that order. Position i is matched to the i-th
        /// key of ListaDanychWykresow.
        /// </summary>
        List<bool> listaAktywnosciWykresow;
        private bool _czyFx;
        public bool czyFx
        {
            get => _czyFx;
            // Each component flag redraws the diagrams already computed; the scale they were built
            // with is kept.
            set
            {
                this._czyFx = value;
                aktualizujListeAktywnosciWykresow();
                RysujWykresy(false);
                NotifyChange("czyFx");
            }
        }
        private bool _czyFy;
        public bool czyFy
        {
            get => _czyFy;
            set
            {
                this._czyFy = value;
                aktualizujListeAktywnosciWykresow();
                RysujWykresy(false);
                NotifyChange("czyFy");
            }
        }
        private bool _czyFz;
        public bool czyFz
        {
            get => _czyFz;
            set
            {
                this._czyFz = value;
                aktualizujListeAktywnosciWykresow();
                RysujWykresy(false);
                NotifyChange("czyFz");
            }
        }
        private bool _czyMx;
        public bool czyMx
        {
            get => _czyMx;
            set
            {
                this._czyMx = value;
                aktualizujListeAktywnosciWykresow();
                RysujWykresy(false);
                NotifyChange("czyMx");
            }
        }
        private bool _czyMy;
        public bool czyMy
        {
            get => _czyMy;
            set
            {
                this._czyMy = value;
                aktualizujListeAktywnosciWykresow();
                RysujWykresy(false);
                NotifyChange("czyMy");
            }
        }
        private bool _czyMz;
        public bool czyMz
        {
            get => _czyMz;
            set
            {
                this._czyMz = value;
                aktualizujListeAktywnosciWykresow();
                RysujWykresy(false);
                NotifyChange("czyMz");
            }
        }
        private bool _czyWarWykr;
        public bool czyWarWykr
        {
            get => _czyWarWykr;
            set
            {
                this._czyWarWykr = value;
                NotifyChange("czyWarWykr");
                DodajLabeleWykresowSilWewn();
            }
        }
        /// <summary>
        /// Only stored. The multiplier enters the diagram scales on the next RysujWykresy call that
        /// recomputes data, for example after a case or element change.
        /// </summary>
        private double _mnoznikSkaliWykr;
        public double mnoznikSkaliWykr
        {
            get => _mnoznikSkaliWykr;
            set
            {
                this._mnoznikSkaliWykr = value;
                NotifyChange("mnoznikSkaliWykr");
            }
        }
        private bool _czyRea;
        public bool czyRea
        {
            get => _czyRea;
            // Passes true so existing reaction labels and boundary models are only shown or
            // hidden. Before the first reaction rebuild, the call falls through to the full
            // rebuild instead.
            set
            {
                this._czyRea = value;
                NotifyChange("czyRea");
                DodajLabeleReakcji(true);
            }
        }
        private bool _czyDef;
        public bool czyDef
        {
            get => _czyDef;
            // Redraws the stored deformations, or an empty list when switched off, and then
            // updates their labels.
            set
            {
                this._czyDef = value;
                RysujDeformacje(false);
                NotifyChange("czyDef");
                DodajLabeleDeformacji();
            }
        }
        private bool _czyWarDef;
        public bool czyWarDef
        {
            get => _czyWarDef;
            set
            {
                this._czyWarDef = value;
                NotifyChange("czyWarDef");
                DodajLabeleDeformacji();
            }
        }
        /// <summary>
        /// Only stored. It takes effect on the next RysujDeformacje call that recomputes data.
        /// </summary>
        private double _mnoznikSkaliDef;
        public double mnoznikSkaliDef
        {
            get => _mnoznikSkaliDef;
            set
            {
                this._mnoznikSkaliDef = value;
                NotifyChange("mnoznikSkaliDef");
            }
        }

        private int _activePileNr = -1;
        public int activePileNr
        {
            get { return _activePileNr; }
            // -1 means no pile is selected. Setting -1 hides the knot marker and empties the
            // table, so KreslarzNaCanvas3D must already be assigned; other values are only stored
            // and the caller fills the table.
            set
            {
                _activePileNr = value;
                if (_activePileNr == -1)
                {
                    KreslarzNaCanvas3D.PokazUkryjWizualizacjeOznWezlaAktywnegoPala(false);
                    this.PileKnotsResults.Clear();
                }
            }
        }

        private double _mnoznikSkaliLab;
        /// <summary>
        /// Read by SkalujLabele; the setter does not rescale the labels itself.
        /// </summary>
        public double mnoznikSkaliLab
        {
            get => _mnoznikSkaliLab;
            set
            {
                this._mnoznikSkaliLab = value;
                NotifyChange("mnoznikSkaliLab");
            }
        }
        public Dane3D(UstrojPalowy UP, PodlozeGruntowe PG,
            Page_3D page3D, Kreslarz3D KreslarzNaCanvas3D, Ustawienia3D ust3D, bool wynikiStatykiAktualne, bool BestCADcalc)
        {
            this.UP = UP;
            this.PG = PG;
            this.page3D = page3D;
            this.KreslarzNaCanvas3D = KreslarzNaCanvas3D;
            this.ust3D = ust3D;
            this._wynikiStatykiAktualne = wynikiStatykiAktualne;
            this.BestCADcalc = BestCADcalc;
            // The page gets its back-reference before any data is built.
            page3D.dane3D = this;

            // Support data is added after all elements exist, because UtworzDanePodpor3D walks
            // listaElem.
            WypelnijListeElem_UtworzDane3D();
            UtworzDanePodpor3D();

            this.mnoznikSkaliWykr = 1;
            this.mnoznikSkaliDef = 1;
            this.mnoznikSkaliLab = 1;
            // Runs the -1 branch of the setter, which needs KreslarzNaCanvas3D assigned above.
            this.activePileNr = -1;

            // From here on the drawing methods run. The two visibility lists are first filled from
            // the flags' default of false, before UstawWidokStartowy switches some layers on.
            pierwszeUruchomienie = false;
            aktualizujListeAktywnosciObc();
            aktualizujListeAktywnosciWykresow();
            KreslarzNaCanvas3D.dane3D = this;
            UstawWidokStartowy();
        }

        /// <summary>
        /// Builds one Element3D per pile set, in UP.pilesSets order. Entry 0 is the cap, with
        /// nodes, bars with local axes, and the grid built from the fake knot and bar lists. Pile
        /// rows follow; for the ceowy foundation type the cL and cP rows are appended after the mF
        /// rows. With two mF rows and one cL row the entries are cap 0 and rows 1, 2, 3.
        /// </summary>
        protected void WypelnijListeElem_UtworzDane3D()
        {
            listaElem = new ObservableCollection<Element3D>();
            foreach (var ukladPali in this.UP.pilesSets)
            {
                // Restarts at 1 for each set, because index 0 is taken by the cap entry.
                int licznikNrGrupy = 1;
                var listaPojElem = new ObservableCollection<PojElemDGV>();
                listaPojElem.Add(new PojElemDGV("oczep", 0, GrupaEl3D.oczep, true, this));
                //Oczep
                var refWez = UP.fundPlate.MESknots[ukladPali.nr].listaWezlow3D;
                KreslarzNaCanvas3D.UtworzDane3DElementow_Wezly(refWez, listaPojElem[0].ListaDanych3DElem, this.UP.RezultatyMES[ukladPali.nr].kreator);

                var refPret = UP.fundPlate.MESbars[ukladPali.nr].listaPretow3D;
                KreslarzNaCanvas3D.UtworzDane3DElementow_Prety_LUWy(refPret, listaPojElem[0].ListaDanych3DElem, listaPojElem[0].DaneLUWlok, this.UP.RezultatyMES[ukladPali.nr].kreator);

                var refWezSiat = UP.fundPlate.MESknots_fake[ukladPali.nr].listaWezlow3D;
                var refPretSiat = UP.fundPlate.MESbars_fake[ukladPali.nr].listaPretow3D;
                KreslarzNaCanvas3D.UtworzDane3DElementow_Siatka(refPretSiat, refWezSiat, listaPojElem[0].ListaDanych3DElem, this.UP.RezultatyMES[ukladPali.nr].kreator);

                UtworzWezlyPretyPaliWRzedach(listaPojElem, ukladPali.rowsOfPiles_mF, ref licznikNrGrupy, ukladPali.nr);
                if (this.UP.fundPlate.fundType == TypFund.ceowy)
                {
                    UtworzWezlyPretyPaliWRzedach(listaPojElem, ukladPali.rowsOfPiles_cL, ref licznikNrGrupy, ukladPali.nr);
                    UtworzWezlyPretyPaliWRzedach(listaPojElem, ukladPali.rowsOfPiles_cP, ref licznikNrGrupy, ukladPali.nr);
                }
                listaElem.Add(new Element3D(ukladPali.name, ukladPali.nr, listaPojElem));
            }
        }

        /// <summary>
        /// Adds one pale entry per row and fills its node, bar and local-axis data by indexing
        /// listaPojElem with licznik. licznik must equal the index at which the new entry lands,
        /// and it advances per row so the next call continues from there. A null row list adds
        /// nothing.
        /// </summary>
        private void UtworzWezlyPretyPaliWRzedach(ObservableCollection<PojElemDGV> listaPojElem, ObservableCollection<RzadPali> rows, ref int licznik, int setNr)
        {
            if (rows != null) //bo moze byc pusty
            {
                foreach (var rzad in rows)
                {
                    listaPojElem.Add(new PojElemDGV("rzad" + Convert.ToString(rzad.nr), rzad.nr, GrupaEl3D.pale, true, this));
                    var refWez = rzad.MESknots.listaWezlow3D;
                    var refPret = rzad.MESbars.listaPretow3D;
                    KreslarzNaCanvas3D.UtworzDane3DElementow_Wezly(refWez, listaPojElem[licznik].ListaDanych3DElem, this.UP.RezultatyMES[setNr].kreator);
                    KreslarzNaCanvas3D.UtworzDane3DElementow_Prety_LUWy(refPret, listaPojElem[licznik].ListaDanych3DElem, listaPojElem[licznik].DaneLUWlok, this.UP.RezultatyMES[setNr].kreator);
                    licznik++;
                }
            }
        }

        /// <summary>
        /// Sets every entry of the active element with per-entry redraws suppressed, then redraws
        /// once. Without the flag, an element with n entries would redraw n times. It does nothing
        /// when no element is active.
        /// </summary>
        public void ZaznaczWszystkieElemWObrebieGrupy(bool zaznacz)
        {
            if (aktywnyElem != null)
            {
                this.kliknietoWszystieZadneElem = true;
                foreach (var elem in aktywnyElem.listaPojElem)
                {
                    elem.aktywny = zaznacz;
                }
                this.kliknietoWszystieZadneElem = false;
                this.RysujWszystko(zaznacz);
            }
        }

        /// <summary>
        /// Adds support data under Dane3Delem.podpory for every entry. licznik is the element's
        /// position in listaElem and indexes UP.pilesSets, which lines up because listaElem was
        /// filled in pilesSets order. Dictionary.Add throws if this runs twice for the same
        /// entries.
        /// </summary>
        protected void UtworzDanePodpor3D()
        {
            int licznik = 0;
            DaneElem daneWybuch = null;
            foreach (var elem in listaElem)
            {
                foreach (var grAk in elem.listaPojElem)
                {
                    if (grAk.grupa == GrupaEl3D.oczep)
                    {
                        daneWybuch = KreslarzNaCanvas3D.DajDane3DElementow_Podpory(UP.fundPlate.MESsupports[elem.nr],
                            UP.fundPlate.MESknots[elem.nr], UP.RezultatyMES[elem.nr].kreator);
                    }
                    if (grAk.grupa == GrupaEl3D.pale)
                    {
                        var rzad = UP.pilesSets[licznik].ReturnRowByNr(grAk.nr);
                        daneWybuch = KreslarzNaCanvas3D.DajDane3DElementow_Podpory(rzad.MESsupports, rzad.MESknots,
                            UP.RezultatyMES[elem.nr].kreator);
                    }
                    grAk.ListaDanych3DElem.Add(Dane3Delem.podpory, daneWybuch);
                }
                licznik++;
            }
        }
        /// <summary>
        /// Rebuilds the case picker for aktywnyElem only while static results are current, and it
        /// needs aktywnyElem set. When RezultatyMES is null the picker is left empty and the
        /// selected case is untouched. Otherwise the first case is selected, or null if there are
        /// none, and that assignment drives the result redraw.
        /// </summary>
        private void AktualizujListePrzypadkowStatObc()
        {
            if (this.wynikiStatykiAktualne)
            {
                listaPrzypStatObc = new ObservableCollection<PrzypObc3D>();

                if (UP.RezultatyMES != null) //bo moze byc nieobliczone
                {
                    var listaPrzypadkow = UP.RezultatyMES[aktywnyElem.nr].kolPrzypObc;
                    PrzypObc3D pom;
                    foreach (var przyp in listaPrzypadkow)
                    {
                        // A case counts as having results when its global node displacement list
                        // is non-empty.
                        bool czyMaWyniki = UP.RezultatyMES[aktywnyElem.nr].wynikiMES.Rezultaty[przyp.nr].ListaPrzemGlobWezlow.Count > 0;
                        pom = new PrzypObc3D(przyp.nr_name, przyp.nr, czyMaWyniki);
                        listaPrzypStatObc.Add(pom);
                    }
                    aktywnyPrzypStatObc = listaPrzypStatObc.Count > 0 ? listaPrzypStatObc[0] : null;
                }
            }
        }

        #region  Wykresy
        /// <summary>
        /// Recreates ListaDanychWykresow for the active case. Without a case the dictionary stays
        /// empty, and RysujWykresy turns that into hiding all diagrams. With a case, each SilaWewn
        /// value gets one DaneWykresow per active pile row; the cap is skipped, so three active
        /// rows give three models per component.
        /// </summary>
        private void TworzDynamiczneDaneWykresow(double skala1, double skala2)
        {
            this.ListaDanychWykresow = new Dictionary<SilaWewn, List<DaneWykresow>>();
            DaneWykresow daneWyk;
            List<Pret3D> listaPretow = null;
            WynikiMES.PretyWyniki wynikiPretowAktywnegoPrzyp = default;

            if (aktywnyPrzypStatObc != null)
            {
                wynikiPretowAktywnegoPrzyp = UP.RezultatyMES[aktywnyElem.nr].wynikiMES.Rezultaty[aktywnyPrzypStatObc.id];

                foreach (SilaWewn silaWewn in Enum.GetValues(typeof(SilaWewn)))
                {
                    List<DaneWykresow> listaDanych = new List<DaneWykresow>();
                    // The Fx diagram uses its own scale, and all other force components share the
                    // second scale.
                    double skala = silaWewn == SilaWewn.Fx ? skala1 : skala2;
                    var listaPojElemActive = aktywnyElem.listaPojElem.Where(a => a.aktywny == true);
                    foreach (var pojElem in listaPojElemActive)
                    {
                        if (pojElem.grupa != GrupaEl3D.oczep)
                        {
                            RzadPali rzad = null;//do labeli wykresow na palach wybijanych

                            if (pojElem.grupa == GrupaEl3D.oczep) { listaPretow = UP.fundPlate.MESbars[aktywnyElem.nr].listaPretow3D; }
                            else
                            {
                                // The row is found by the element's set number and the entry's row
                                // number. pktyLab then holds empty max and min slots per pile for
                                // the drawer to fill.
                                rzad = UP.pilesSets.ToList().Find(a => a.nr == aktywnyElem.nr).ReturnRowByNr(pojElem.nr);
                                listaPretow = rzad.MESbars.listaPretow3D;
                            }

                            Dictionary<Tuple<int, string>, LabDaneTym> pktyLab = DajPunktyLabeliWykresow(listaPretow, rzad);
                            daneWyk = KreslarzNaCanvas3D.DajDane3D_Wykresu(listaPretow, silaWewn, skala,
                            UP.RezultatyMES[aktywnyElem.nr].kreator, wynikiPretowAktywnegoPrzyp, pktyLab);
                            listaDanych.Add(daneWyk);
                        }
                    }
                    ListaDanychWykresow.Add(silaWewn, listaDanych);
                }
            }
        }

        /// <summary>
        /// Returns null when no row is given. Otherwise it returns two keys per pile, (nr, "max")
        /// and (nr, "min"); two piles with the same nr would make Add throw.
        /// </summary>
        private Dictionary<Tuple<int, string>, LabDaneTym> DajPunktyLabeliWykresow(List<Pret3D> listaPretow, RzadPali row)
        {
            Dictionary<Tuple<int, string>, LabDaneTym> pktyLab = null;
            if (row != null)
            {
                pktyLab = new Dictionary<Tuple<int, string>, LabDaneTym>();
                foreach (var pal in row.piles)
                {
                    pktyLab.Add(Tuple.Create(pal.nr, "max"), new LabDaneTym());
                    pktyLab.Add(Tuple.Create(pal.nr, "min"), new LabDaneTym());
                }
            }
            return pktyLab;
        }
        #endregion

        #region Deformacje
        /// <summary>
        /// Recreates DaneDeformacji with one entry per active part, the cap included. For the cap
        /// rzad stays null, so no label slots are passed and only pile rows get per-pile labels.
        /// Without an active case the list stays empty.
        /// </summary>
        private void TworzDynamiczneDaneDeform(double skala, JednostkaDeform jedn)
        {
            DaneDeformacji = new List<DaneDeform>();
            DaneDeform daneDef;
            List<Pret3D> listaPretow = null;
            List<Wezel3D> listaWezl = null;
            WynikiMES.PretyWyniki wynikiPretowAktywnegoPrzyp = default;

            if (aktywnyPrzypStatObc != null)
            {
                wynikiPretowAktywnegoPrzyp = UP.RezultatyMES[aktywnyElem.nr].wynikiMES.Rezultaty[aktywnyPrzypStatObc.id];

                var listaPojElemActive = aktywnyElem.listaPojElem.Where(a => a.aktywny == true);
                foreach (var pojElem in listaPojElemActive)
                {
                    RzadPali rzad = null;//potrzebne wyłącznie do określenia pali co dostały deformacje  i podpisania  wyników deformacji dla pali wybijanych

                    if (pojElem.grupa == GrupaEl3D.oczep) { listaPretow = UP.fundPlate.MESbars[aktywnyElem.nr].listaPretow3D; listaWezl = UP.fundPlate.MESknots[aktywnyElem.nr].listaWezlow3D; }
                    else
                    {
                        rzad = UP.pilesSets.ToList().Find(a => a.nr == aktywnyElem.nr).ReturnRowByNr(pojElem.nr);
                        listaPretow = rzad.MESbars.listaPretow3D;
                        listaWezl = rzad.MESknots.listaWezlow3D;
                    }

                    Dictionary<Tuple<int, string>, LabDaneTym> pktyLab = DajPunktyLabeliDeform(rzad);
                    daneDef = KreslarzNaCanvas3D.DajDane3D_Deformacji(listaWezl, listaPretow, skala, jedn,
                        UP.RezultatyMES[aktywnyElem.nr].kreator, wynikiPretowAktywnegoPrzyp, pktyLab);
                    DaneDeformacji.Add(daneDef);
                }
            }
        }
        /// <summary>
        /// Returns null when no row is given. Otherwise it returns keys (nr, "max") and (nr,
        /// "bottom") per pile.
        /// </summary>
        private Dictionary<Tuple<int, string>, LabDaneTym> DajPunktyLabeliDeform(RzadPali row)
        {
            Dictionary<Tuple<int, string>, LabDaneTym> pktyLab = null;
            if (row != null)
            {
                pktyLab = new Dictionary<Tuple<int, string>, LabDaneTym>();
                foreach (var pal in row.piles)
                {
                    pktyLab.Add(Tuple.Create(pal.nr, "max"), new LabDaneTym());
                    pktyLab.Add(Tuple.Create(pal.nr, "bottom"), new LabDaneTym());
                }
            }
            return pktyLab;
        }
        #endregion

        #region Obciazenia
        /// <summary>
        /// Makes one DaneObc per Obc3D value, all from the Silownia of the active case. Key order
        /// follows Enum.GetValues and must match the six flags of listaAktywnosciObc. Without a
        /// case the dictionary is left empty.
        /// </summary>
        private void TworzDynamiczneDaneObciazen()
        {
            this.ListaDanychObciazen = new Dictionary<Obc3D, List<DaneObc>>();
            if (aktywnyPrzypStatObc == null) { return; }
            DaneObc daneObc;
            Silownia silownia = null;
            foreach (Obc3D obciazenie in Enum.GetValues(typeof(Obc3D)))
            {
                List<DaneObc> listaDanych = new List<DaneObc>();
                silownia = UP.RezultatyMES[aktywnyElem.nr].kolSilowniDlaPrzypObc[aktywnyPrzypStatObc.id];

                daneObc = KreslarzNaCanvas3D.DajDane3D_Obc(silownia, obciazenie,
                UP.RezultatyMES[aktywnyElem.nr].kreator);
                listaDanych.Add(daneObc);
                ListaDanychObciazen.Add(obciazenie, listaDanych);
            }
        }
        #endregion

        #region Reakcje gruntu
        /// <summary>
        /// Starts from empty label arrays, so that concatenation works and a missing case leaves no
        /// reaction labels. For each active pile row, the drawer's reaction labels are appended in
        /// step with their points, and a separate boundary reaction model goes into
        /// DaneReakcjiGranicznych.
        /// </summary>
        private void TworzDynamiczneDaneReakcji()
        {
            aktualLab_Reakcje = new DaneLab();
            aktualLab_Reakcje.Labels = new Label[0];
            aktualLab_Reakcje.Labels_PointLocations = new Point3D[0];

            this.DaneReakcjiGranicznych = new List<DaneObc>();
            KreatorModelu kreat = null;
            Silownia silownia = null;
            WynikiMES.PretyWyniki wynikiPretowAktywnegoPrzyp = default;
            if (aktywnyPrzypStatObc != null)
            {
                wynikiPretowAktywnegoPrzyp = UP.RezultatyMES[aktywnyElem.nr].wynikiMES.Rezultaty[aktywnyPrzypStatObc.id];
                kreat = UP.RezultatyMES[aktywnyElem.nr].kreator;
                DaneLab daneGran;
                DaneObc daneObc;
                var ustrojPaliRef = this.UP.pilesSets.ToList().Find(a => a.nr == aktywnyElem.nr);
                silownia = UP.RezultatyMES[aktywnyElem.nr].kolSilowniDlaPrzypObc[aktywnyPrzypStatObc.id];
                var listaPojElemActive = aktywnyElem.listaPojElem.Where(a => a.aktywny == true);
                foreach (var pojElem in listaPojElemActive)
                {
                    if (pojElem.grupa != GrupaEl3D.oczep)
                    {
                        var rzadPaliRef = ustrojPaliRef.ReturnRowByNr(pojElem.nr);
                        daneGran = KreslarzNaCanvas3D.DajDaneLab_Reakcji_pojElementu(kreat, rzadPaliRef, wynikiPretowAktywnegoPrzyp, aktywnyPrzypStatObc.id);
                        if (daneGran != null)
                        {
                            aktualLab_Reakcje.Labels = aktualLab_Reakcje.Labels.Concat(daneGran.Labels).ToArray();
                            aktualLab_Reakcje.Labels_PointLocations = aktualLab_Reakcje.Labels_PointLocations.Concat(daneGran.Labels_PointLocations).ToArray();
                        }

                        daneObc = KreslarzNaCanvas3D.DajDane3D_ReakcjeGruntu(silownia, kreat, rzadPaliRef);
                        DaneReakcjiGranicznych.Add(daneObc);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Redraws every layer of the active element in the order of the second half of the
        /// aktywnyElem setter, recomputing results for the current case, then rebuilds the pile and
        /// soil models.
        /// </summary>
        public void RysujWszystko(bool aktywny)
        {
            RysujWezlyPoZmianieElem();
            RysujPretyPoZmianieElem();
            RysujLUWyLokPoZmianieElem();
            RysujSiatkeRusztuPoZmianieElem();
            RysujPodporyPoZmianieElem();
            DodajLabeleNrWezlowPoZmianieEl();
            DodajLabeleNrPretowPoZmianieEl();
            DodajLabeleKodowPodporPoZmianieEl();
            RysujWykresy();
            RysujDeformacje();
            RysujObciazenia();
            DodajLabeleWartosciObc();
            DodajLabeleReakcji();
            DodajLabeleWykresowSilWewn();
            DodajLabeleDeformacji();
            //if wizuazlicaja pali
            RysujWizualizacjePali();
            RysujWizualizacjePodloza();
        }

        /// <summary>
        /// Before construction ends this does nothing; afterwards it adds the given label set to
        /// the canvas or removes it.
        /// </summary>
        private void PokazUkryjLabele(bool pokaz, DaneLab daneLab)
        {
            if (this.pierwszeUruchomienie == false)
            {
                if (pokaz == true)
                {
                    KreslarzNaCanvas3D.DodajIstniejaceLabeleDoCanvasa(daneLab);
                }
                else
                {
                    KreslarzNaCanvas3D.CzyscWybraneLabeleCanvasa(daneLab.Labels);
                }
            }
        }

        #region Wezly
        /// <summary>
        /// Collects the node models of active entries and hands them to the drawer, then re-hides
        /// the layer if nodes are switched off, so the toggle state holds after the rebuild.
        /// </summary>
        public void RysujWezlyPoZmianieElem()
        {
            if (this.pierwszeUruchomienie == false)
            {
                List<GeometryModel3D> listaWezlow = new List<GeometryModel3D>();
                foreach (var poj in aktywnyElem.listaPojElem)
                {
                    if (poj.aktywny == true)
                    {
                        listaWezlow.Add(poj.ListaDanych3DElem[Dane3Delem.wezly].geomModel3D);
                    }
                }
                KreslarzNaCanvas3D.RysujWezlyPoZmianieElem(listaWezlow);

                if (_czyWezly == false)
                {
                    PokazUkryjWezly(false);
                }
            }
        }

        private void PokazUkryjWezly(bool pokaz)
        {
            if (this.pierwszeUruchomienie == false)
            {
                KreslarzNaCanvas3D.PokazUkryjWezly(pokaz);
            }
        }

        /// <summary>
        /// The previous labels are removed before aktualLab_NrWezlow is replaced; otherwise no
        /// field would still reference them for later removal. Labels from active entries are
        /// gathered in step with their points and shown only if czyNrWezlow is on.
        /// </summary>
        private void DodajLabeleNrWezlowPoZmianieEl()
        {
            if (this.pierwszeUruchomienie == false)
            {
                if (aktualLab_NrWezlow != null)
                {
                    KreslarzNaCanvas3D.CzyscWybraneLabeleCanvasa(aktualLab_NrWezlow.Labels);
                }

                aktualLab_NrWezlow = new DaneLab();

                List<Label> pom2 = new List<Label>();
                List<Point3D> pom3 = new List<Point3D>();
                foreach (var poj in aktywnyElem.listaPojElem)
                {
                    if (poj.aktywny == true)
                    {
                        pom2 = pom2.Concat(poj.ListaDanych3DElem[Dane3Delem.wezly].Labels1).ToList();
                        pom3 = pom3.Concat(poj.ListaDanych3DElem[Dane3Delem.wezly].Labels_PointLocations1).ToList();

                    }
                }
                this.aktualLab_NrWezlow.Labels = pom2.ToArray();
                this.aktualLab_NrWezlow.Labels_PointLocations = pom3.ToArray();
                if (czyNrWezlow == true)
                {
                    KreslarzNaCanvas3D.DodajIstniejaceLabeleDoCanvasa(aktualLab_NrWezlow);
                }
            }
        }
        #endregion

        #region Prety
        /// <summary>
        /// Same pattern as the nodes: bar models of active entries go to the drawer, and the layer
        /// is re-hidden when czyPrety is off.
        /// </summary>
        public void RysujPretyPoZmianieElem()
        {
            if (this.pierwszeUruchomienie == false)
            {
                List<GeometryModel3D> listaPretow = new List<GeometryModel3D>();
                foreach (var poj in aktywnyElem.listaPojElem)
                {
                    if (poj.aktywny == true)
                    {
                        listaPretow.Add(poj.ListaDanych3DElem[Dane3Delem.prety].geomModel3D);
                    }
                }
                KreslarzNaCanvas3D.RysujPretyPoZmianieElem(listaPretow);
                if (_czyPrety == false)
                {
                    PokazUkryjPrety(false);
                }
            }
        }

        private void PokazUkryjPrety(bool pokaz)
        {
            if (this.pierwszeUruchomienie == false)
            {
                KreslarzNaCanvas3D.PokazUkryjPrety(pokaz);
            }
        }

        /// <summary>
        /// Rebuilds the bar-number labels from active entries, after removing the previous set from
        /// the canvas.
        /// </summary>
        private void DodajLabeleNrPretowPoZmianieEl()
        {
            if (this.pierwszeUruchomienie == false)
            {
                if (aktualLab_NrPretow != null)
                {
                    KreslarzNaCanvas3D.CzyscWybraneLabeleCanvasa(aktualLab_NrPretow.Labels);
                }

                aktualLab_NrPretow = new DaneLab();

                List<Label> pom2 = new List<Label>();
                List<Point3D> pom3 = new List<Point3D>();
                foreach (var poj in aktywnyElem.listaPojElem)
                {
                    if (poj.aktywny == true)
                    {
                        pom2 = pom2.Concat(poj.ListaDanych3DElem[Dane3Delem.prety].Labels1).ToList();
                        pom3 = pom3.Concat(poj.ListaDanych3DElem[Dane3Delem.prety].Labels_PointLocations1).ToList();

                    }
                }
                this.aktualLab_NrPretow.Labels = pom2.ToArray();
                this.aktualLab_NrPretow.Labels_PointLocations = pom3.ToArray();
                if (czyNrPretow == true)
                {
                    KreslarzNaCanvas3D.DodajIstniejaceLabeleDoCanvasa(aktualLab_NrPretow);
                }
            }
        }
        #endregion

        #region LUW
        /// <summary>
        /// Draws the global axes from the active element's kreator unless BestCADcalc is set.
        /// </summary>
        protected void DodajLUWglobalny()
        {
            if (this.BestCADcalc == false)
            {
                    KreslarzNaCanvas3D.DodajGlobalnyUkladWsp(UP.RezultatyMES[aktywnyElem.nr].kreator);
            }
        }
        /// <summary>
        /// Each active entry contributes its three local-axis models, so two active entries give
        /// six models.
        /// </summary>
        private void RysujLUWyLokPoZmianieElem()
        {
            if (pierwszeUruchomienie == false)
            {
                List<GeometryModel3D> listaLUW = new List<GeometryModel3D>();
                foreach (var grAk in aktywnyElem.listaPojElem)
                {
                    if (grAk.aktywny == true)
                    {
                        listaLUW.Add(grAk.DaneLUWlok.geomMod3d_LUW_x);
                        listaLUW.Add(grAk.DaneLUWlok.geomMod3d_LUW_y);
                        listaLUW.Add(grAk.DaneLUWlok.geomMod3d_LUW_z);
                    }
                }
                KreslarzNaCanvas3D.RysujLUWyPoZmianieElem(listaLUW);

                if (_czyLUWy == false)
                {
                    PokazUkryjLUWy(false);
                }
            }
        }
        private void PokazUkryjLUWy(bool pokaz)
        {
            if (this.pierwszeUruchomienie == false)
            {
                KreslarzNaCanvas3D.PokazUkryjLUWy(pokaz);
            }
        }
        #endregion

        #region Siatka
        /// <summary>
        /// The grid belongs only to the cap entry at index 0. When the cap is inactive the grid is
        /// hidden instead of redrawn.
        /// </summary>
        private void RysujSiatkeRusztuPoZmianieElem()
        {
            if (this.pierwszeUruchomienie == false)
            {
                if (aktywnyElem.listaPojElem[0].aktywny == true)
                {
                    var fake_geomod = this.aktywnyElem.listaPojElem[0].ListaDanych3DElem[Dane3Delem.siatka].geomModel3D;
                    KreslarzNaCanvas3D.RysujSiatkeRusztuPoZmianieElem(fake_geomod);
                }
                else
                {
                    PokazUkryjSiatke(false);
                }
            }
            // Checked outside the construction guard; PokazUkryjSiatke applies that guard itself.
            if (_czySiatka == false)
            {
                PokazUkryjSiatke(false);
            }
        }
        private void PokazUkryjSiatke(bool pokaz)
        {
            if (this.pierwszeUruchomienie == false)
            {
                KreslarzNaCanvas3D.PokazUkryjSiatke(pokaz);
            }
        }
        #endregion 

        #region Podpory
        /// <summary>
        /// Entries whose support data is null are skipped, so they add no model.
        /// </summary>
        public void RysujPodporyPoZmianieElem()
        {
            if (this.pierwszeUruchomienie == false)
            {
                List<GeometryModel3D> listaPodpor = new List<GeometryModel3D>();
                foreach (var poj in aktywnyElem.listaPojElem)
                {
                    if (poj.aktywny == true)
                    {
                        if (poj.ListaDanych3DElem[Dane3Delem.podpory] != null)
                        {
                            listaPodpor.Add(poj.ListaDanych3DElem[Dane3Delem.podpory].geomModel3D);
                        }
                    }
                }
                KreslarzNaCanvas3D.RysujPodporyPoZmianieElemLubFazy(listaPodpor);
                if (_czyPodpory == false)
                {
                    PokazUkryjPodpory(false);
                }
            }
        }
        private void PokazUkryjPodpory(bool pokaz)
        {
            if (this.pierwszeUruchomienie == false)
            {
                KreslarzNaCanvas3D.PokazUkryjPodpory(pokaz);
            }
        }
        /// <summary>
        /// Rebuilds the support code labels from active entries after removing the previous set;
        /// they are shown only if czyKodyPodpor is on.
        /// </summary>
        private void DodajLabeleKodowPodporPoZmianieEl()
        {
            if (this.pierwszeUruchomienie == false)
            {
                if (aktualLab_KodyPodpor != null)
                {
                    KreslarzNaCanvas3D.CzyscWybraneLabeleCanvasa(aktualLab_KodyPodpor.Labels);
                }

                aktualLab_KodyPodpor = new DaneLab();

                List<Label> pom2 = new List<Label>();
                List<Point3D> pom3 = new List<Point3D>();
                foreach (var poj in aktywnyElem.listaPojElem)
                {
                    if (poj.aktywny == true)
                    {
                        pom2 = pom2.Concat(poj.ListaDanych3DElem[Dane3Delem.podpory].Labels1).ToList();
                        pom3 = pom3.Concat(poj.ListaDanych3DElem[Dane3Delem.podpory].Labels_PointLocations1).ToList();

                    }
                }
                this.aktualLab_KodyPodpor.Labels = pom2.ToArray();
                this.aktualLab_KodyPodpor.Labels_PointLocations = pom3.ToArray();

                if (czyKodyPodpor == true)
                {
                    KreslarzNaCanvas3D.DodajIstniejaceLabeleDoCanvasa(aktualLab_KodyPodpor);
                }
            }
        }
        #endregion
        #region Wykresy
        /// <summary>
        /// Recomputes only after construction, with current results, outside an element switch and
        /// with wyznaczDane true; toggles pass false to redraw stored data. An empty dictionary
        /// hides all diagrams. Visible components are chosen by position: with only czyFx and czyMz
        /// on, positions 0 and 5 are true and the models under the first and sixth keys are drawn.
        /// </summary>
        public void RysujWykresy(bool wyznaczDane = true)
        {
            if (this.pierwszeUruchomienie == false && this.wynikiStatykiAktualne == true && this.zmianaElementu == false && wyznaczDane == true)
            {
                TworzDynamiczneDaneWykresow(this.mnoznikSkaliWykr * this.ust3D.skalaWykresow1, this.mnoznikSkaliWykr * this.ust3D.skalaWykresow2);
            }
            if (pierwszeUruchomienie == false && ListaDanychWykresow != null)
            {
                if (ListaDanychWykresow.Count > 0)
                {
                    List<GeometryModel3D> listaWykresow = new List<GeometryModel3D>();
                    int licznik = 0;
                    foreach (var wykr in listaAktywnosciWykresow)
                    {
                        if (wykr == true)
                        {
                            var sila = ListaDanychWykresow.Keys.ToList()[licznik];
                            foreach (var daneWyk in ListaDanychWykresow[sila])
                            {
                                listaWykresow.Add(daneWyk.geomModel3D);
                            }
                        }
                        licznik++;
                    }
                    KreslarzNaCanvas3D.RysujWykresy(listaWykresow);
                }
                else
                {
                    KreslarzNaCanvas3D.PokazUkryjWykresyAll(false);
                }
            }
        }
        /// <summary>
        /// Rebuilds the value labels from the visible components when czyWarWykr is on, otherwise
        /// removes the current ones. It does nothing while ListaDanychWykresow is null or empty.
        /// </summary>
        public void DodajLabeleWykresowSilWewn()
        {
            if (pierwszeUruchomienie == false && ListaDanychWykresow != null)
            {
                if (ListaDanychWykresow.Count > 0)
                {
                    if (czyWarWykr == true)
                    {
                        if (aktualLab_WykrSilWewn != null)
                        {
                            KreslarzNaCanvas3D.CzyscWybraneLabeleCanvasa(aktualLab_WykrSilWewn.Labels);
                        }

                        aktualLab_WykrSilWewn = new DaneLab();

                        List<Label> pomLab = new List<Label>();
                        List<Point3D> pomPoint3D = new List<Point3D>();
                        int licznik = 0;
                        foreach (var wykr in listaAktywnosciWykresow)
                        {
                            if (wykr == true)
                            {
                                var sila = ListaDanychWykresow.Keys.ToList()[licznik];

                                foreach (var daneWyk in ListaDanychWykresow[sila])
                                {
                                    if (daneWyk.Labels != null)
                                    {
                                        pomLab = pomLab.Concat(daneWyk.Labels).ToList();
                                        pomPoint3D = pomPoint3D.Concat(daneWyk.Labels_PointLocations).ToList();
                                    }
                                }
                            }
                            licznik++;
                        }
                        aktualLab_WykrSilWewn.Labels = pomLab.ToArray();
                        aktualLab_WykrSilWewn.Labels_PointLocations = pomPoint3D.ToArray();
                        KreslarzNaCanvas3D.DodajIstniejaceLabeleDoCanvasa(aktualLab_WykrSilWewn);
                    }
                    else
                    {
                        if (aktualLab_WykrSilWewn != null)
                        {
                            KreslarzNaCanvas3D.CzyscWybraneLabeleCanvasa(aktualLab_WykrSilWewn.Labels);
                        }
                    }
                }
            }
        }
        #endregion
        #region REakcje
        /// <summary>
        /// Two paths. With zmianaAktywnosci true and labels already built, it only shows or hides
        /// the stored reaction labels and boundary models. Otherwise, after construction, with
        /// current results and outside an element switch, it removes the old labels, recomputes the
        /// reaction data and gathers the boundary labels.
        /// </summary>
        public void DodajLabeleReakcji(bool zmianaAktywnosci = false)
        {
            if (zmianaAktywnosci == true && aktualLab_Reakcje != null)//ponieważ zbiór takie wyniki nam aktualizuje a tutaj wystarczy jedynie tyle, aby to zrobić tak jak dla reszty obciążeń
            {
                if (czyRea == true)
                {
                    KreslarzNaCanvas3D.DodajIstniejaceLabeleDoCanvasa(aktualLab_Reakcje);
                    KreslarzNaCanvas3D.DodajIstniejaceLabeleDoCanvasa(aktualLab_ReakcjeGraniczne);
                    // When showing, the boundary models are drawn only if there are some; nothing
                    // is hidden when the list is empty.
                    if (DaneReakcjiGranicznych.Count > 0)
                    {
                        List<GeometryModel3D> listaDef = new List<GeometryModel3D>();
                        foreach (var danDef in DaneReakcjiGranicznych)
                        {
                            listaDef.Add(danDef.geomModel3D);
                        }
                        KreslarzNaCanvas3D.RysujReakcjeGraniczne(listaDef);
                    }
                }
                else
                {
                    KreslarzNaCanvas3D.CzyscWybraneLabeleCanvasa(aktualLab_Reakcje.Labels);
                    KreslarzNaCanvas3D.CzyscWybraneLabeleCanvasa(aktualLab_ReakcjeGraniczne.Labels);
                    KreslarzNaCanvas3D.PokazUkryjReakcjeGraniczneAll(false);
                }
            }
            else if (this.pierwszeUruchomienie == false && this.wynikiStatykiAktualne == true && this.zmianaElementu == false)
            {
                // Old labels leave the canvas before TworzDynamiczneDaneReakcji replaces
                // aktualLab_Reakcje.
                if (aktualLab_Reakcje != null)
                {
                    KreslarzNaCanvas3D.CzyscWybraneLabeleCanvasa(aktualLab_Reakcje.Labels);
                }
                if (aktualLab_ReakcjeGraniczne != null)
                {
                    KreslarzNaCanvas3D.CzyscWybraneLabeleCanvasa(aktualLab_ReakcjeGraniczne.Labels);
                }

                TworzDynamiczneDaneReakcji();

                // Assigned right after TworzDynamiczneDaneReakcji sets aktualLab_Reakcje, so once
                // aktualLab_Reakcje is non-null this field is too, which the toggle path above
                // relies on.
                aktualLab_ReakcjeGraniczne = new DaneLab();

                List<Label> pom2 = new List<Label>();
                List<Point3D> pom3 = new List<Point3D>();
                foreach (var danDef in DaneReakcjiGranicznych)
                {
                    if (danDef.Labels != null)
                    {
                        pom2 = pom2.Concat(danDef.Labels).ToList();
                        pom3 = pom3.Concat(danDef.Labels_PointLocations).ToList();
                    }
                }
                this.aktualLab_ReakcjeGraniczne.Labels = pom2.ToArray();
                this.aktualLab_ReakcjeGraniczne.Labels_PointLocations = pom3.ToArray();

                if (czyRea == true)
                {
                    KreslarzNaCanvas3D.DodajIstniejaceLabeleDoCanvasa(aktualLab_Reakcje);
                    // Boundary labels are added only when there are some, while the reaction
                    // labels are added even when empty.
                    if (pom2.Count > 0)
                    {
                        KreslarzNaCanvas3D.DodajIstniejaceLabeleDoCanvasa(aktualLab_ReakcjeGraniczne);
                    }
                    if (DaneReakcjiGranicznych.Count > 0)
                    {
                        List<GeometryModel3D> listaDef = new List<GeometryModel3D>();
                        foreach (var danDef in DaneReakcjiGranicznych)
                        {
                            listaDef.Add(danDef.geomModel3D);
                        }
                        KreslarzNaCanvas3D.RysujReakcjeGraniczne(listaDef);
                    }
                    else
                    {
                        KreslarzNaCanvas3D.PokazUkryjReakcjeGraniczneAll(false);
                    }
                }
            }
        }
        #endregion
        #region Deforamcje
        /// <summary>
        /// Deformation scale is mnoznikSkaliDef times ust3D.skalaDeform; for example 2 × 50 gives
        /// 100. The drawer receives the stored models when czyDef is on and an empty list
        /// otherwise, and the labels are updated after.
        /// </summary>
        public void RysujDeformacje(bool wyznaczDane = true)
        {
            if (this.pierwszeUruchomienie == false && this.wynikiStatykiAktualne == true && this.zmianaElementu == false && wyznaczDane == true)
            {
                TworzDynamiczneDaneDeform(this.mnoznikSkaliDef * this.ust3D.skalaDeform, this.ust3D.jednostkiDeform);
            }
            List<GeometryModel3D> listaDef = new List<GeometryModel3D>();
            if (pierwszeUruchomienie == false && DaneDeformacji != null && czyDef == true)
            {
                foreach (var danDef in DaneDeformacji)
                {
                    listaDef.Add(danDef.geomModel3D);
                }
            }
            KreslarzNaCanvas3D.RysujDeformacje(listaDef);
            DodajLabeleDeformacji();
        }
        /// <summary>
        /// Labels need both czyWarDef and czyDef; if either is off, the current deformation labels
        /// are removed. It does nothing while DaneDeformacji is null.
        /// </summary>
        public void DodajLabeleDeformacji()
        {
            if (this.pierwszeUruchomienie == false && DaneDeformacji != null)
            {
                if (czyWarDef == true && czyDef == true)
                {
                    if (aktualLab_Deform != null)
                    {
                        KreslarzNaCanvas3D.CzyscWybraneLabeleCanvasa(aktualLab_Deform.Labels);
                    }

                    aktualLab_Deform = new DaneLab();

                    List<Label> pom2 = new List<Label>();
                    List<Point3D> pom3 = new List<Point3D>();
                    foreach (var danDef in DaneDeformacji)
                    {
                        if (danDef.Labels != null)
                        {
                            pom2 = pom2.Concat(danDef.Labels).ToList();
                            pom3 = pom3.Concat(danDef.Labels_PointLocations).ToList();
                        }
                    }
                    this.aktualLab_Deform.Labels = pom2.ToArray();
                    this.aktualLab_Deform.Labels_PointLocations = pom3.ToArray();

                    KreslarzNaCanvas3D.DodajIstniejaceLabeleDoCanvasa(aktualLab_Deform);
                }
                else
                {
                    if (aktualLab_Deform != null)
                    {
                        KreslarzNaCanvas3D.CzyscWybraneLabeleCanvasa(aktualLab_Deform.Labels);
                    }
                }
            }
        }
        #endregion
        #region Obciazenia
        /// <summary>
        /// Skipped entirely during a czyWszystkieObc batch. Recomputation follows the same rules as
        /// RysujWykresy, and drawing is also skipped during an element switch. Visible load types
        /// are picked by position in listaAktywnosciObc, and an empty dictionary hides all loads.
        /// </summary>
        public void RysujObciazenia(bool wyznaczDane = true)
        {
            if (kliknietoWszystkieObc == false)
            {
                if (this.pierwszeUruchomienie == false && this.wynikiStatykiAktualne == true && this.zmianaElementu == false && wyznaczDane == true)
                {
                    TworzDynamiczneDaneObciazen();
                }
                if (pierwszeUruchomienie == false && ListaDanychObciazen != null && this.zmianaElementu == false)
                {
                    if (ListaDanychObciazen.Count > 0)
                    {
                        List<GeometryModel3D> listaObc = new List<GeometryModel3D>();
                        int licznik = 0;
                        foreach (var obc in listaAktywnosciObc)
                        {
                            if (obc == true)
                            {
                                var obc3d = ListaDanychObciazen.Keys.ToList()[licznik];
                                foreach (var danObc in ListaDanychObciazen[obc3d])
                                {
                                    listaObc.Add(danObc.geomModel3D);
                                }
                            }
                            licznik++;
                        }
                        KreslarzNaCanvas3D.RysujObciazenia(listaObc);
                    }
                    else
                    {
                        PokazUkryjObciazeniaAll(false);
                    }
                }
            }
        }
        private void PokazUkryjObciazeniaAll(bool pokaz)
        {
            if (this.pierwszeUruchomienie == false)
            {
                KreslarzNaCanvas3D.PokazUkryjObciazeniaAll(pokaz);
            }
        }
        /// <summary>
        /// Rebuilds the load value labels from the visible load types when czyWarObc is on,
        /// otherwise removes the current ones. It needs non-empty ListaDanychObciazen.
        /// </summary>
        private void DodajLabeleWartosciObc()
        {
            if (pierwszeUruchomienie == false && ListaDanychObciazen != null && ListaDanychObciazen.Count > 0)
            {
                if (czyWarObc == true)
                {
                    if (aktualLab_Obc != null)
                    {
                        KreslarzNaCanvas3D.CzyscWybraneLabeleCanvasa(aktualLab_Obc.Labels);
                    }

                    aktualLab_Obc = new DaneLab();

                    List<Label> pomLab = new List<Label>();
                    List<Point3D> pomPoint3D = new List<Point3D>();
                    int licznik = 0;
                    foreach (var obc in listaAktywnosciObc)
                    {
                        if (obc == true)
                        {
                            var sila = ListaDanychObciazen.Keys.ToList()[licznik];

                            foreach (var daneObc in ListaDanychObciazen[sila])
                            {
                                if (daneObc.Labels != null)
                                {
                                    pomLab = pomLab.Concat(daneObc.Labels).ToList();
                                    pomPoint3D = pomPoint3D.Concat(daneObc.Labels_PointLocations).ToList();
                                }
                            }
                        }
                        licznik++;
                    }
                    aktualLab_Obc.Labels = pomLab.ToArray();
                    aktualLab_Obc.Labels_PointLocations = pomPoint3D.ToArray();
                    KreslarzNaCanvas3D.DodajIstniejaceLabeleDoCanvasa(aktualLab_Obc);
                }
                else
                {
                    if (aktualLab_Obc != null)
                    {
                        KreslarzNaCanvas3D.CzyscWybraneLabeleCanvasa(aktualLab_Obc.Labels);
                    }
                }
            }
        }
        #endregion

        #region wizualizacjaPali
        /// <summary>
        /// With wyznaczDane true the pile models are rebuilt for the active element and the pile
        /// selection is reset to -1. With false the dictionary from an earlier rebuild is reused;
        /// the aktywnyElem setter in the constructor provides that first rebuild.
        /// </summary>
        public void RysujWizualizacjePali(bool wyznaczDane = true)
        {
            if (pierwszeUruchomienie == false && wyznaczDane == true)
            {
                int iD = aktywnyElem.nr;
                this.slownik_wizualizacjaPali = KreslarzNaCanvas3D.DajSlownikGeomModelWizualizacjiPali(this.UP, aktywnyElem.listaPojElem.ToList(), iD);
                this.activePileNr = -1;
            }

            if (czyWizualizacjaPali == true)
            {
                List<GeometryModel3D> lista = this.slownik_wizualizacjaPali.Values.ToList();
                KreslarzNaCanvas3D.RysujWizualizacjePali2(lista);
            }
            else
            {
                KreslarzNaCanvas3D.PokazUkryjWizualizacjePali(false);
            }
        }

        /// <summary>
        /// The marker is drawn only when a pile is selected, a row index is set and pile display is
        /// on. The pile is found by activePileNr in the active set's listOfPiles, and the knot by
        /// indexCurrentKnot in its node list. Switching pile display off hides the marker.
        /// </summary>
        public void RysujWizualizacjeOznWezlaPala()
        {
            if (pierwszeUruchomienie == false && this.indexCurrentKnot != -1 && czyWizualizacjaPali == true && activePileNr != -1 && SelectedModel != null)
            {
                var currentSet = UP.pilesSets.ToList().Find(a => a.nr == aktywnyElem.nr);
                KreatorModelu kreator = UP.RezultatyMES[currentSet.nr].kreator;
                var fundRow = currentSet.listOfPiles.Values.ToList().Find(a => a.nr == activePileNr);
                var knot = fundRow.MESknots.listaWezlow3D[indexCurrentKnot];

                KreslarzNaCanvas3D.RysujWizualizacjeOznWezlaAktywnegoPala(fundRow, knot, this.UP, kreator, ust3D.PaleWizual3D_brush_selectedKnot, 0.1);
            }
            if (this.pierwszeUruchomienie == false && this.czyWizualizacjaPali == false)
            {
                KreslarzNaCanvas3D.PokazUkryjWizualizacjeOznWezlaAktywnegoPala(false);
            }
        }

        /// <summary>
        /// The soil block is the cap plan plus a margin of 2 on every side, from a reference point
        /// shifted by 2 in both directions. For L 10 the length is 14; for a non-czworoboczny type
        /// with B 6, cL_B 1.5 and cP_B 2 the width is 6 + 2 + 4 = 12. It uses UP.currentSet for the
        /// kreator, not aktywnyElem.
        /// </summary>
        public void RysujWizualizacjePodloza(bool wyznaczDane = true)
        {
            if (pierwszeUruchomienie == false && wyznaczDane == true)
            {
                var kreator = UP.RezultatyMES[UP.currentSet.nr].kreator;
                double dylatacja = 2;
                CDMPunkt refP = kreator.pktLG.PolarL(dylatacja, false, "").PolarD(dylatacja, false, "");
                double L = (UP.fundPlate.L) + 2 * dylatacja;
                double B = UP.fundPlate.fundType == TypFund.czworoboczny ? (UP.fundPlate.B) + 2 * dylatacja : (UP.fundPlate.B + Math.Max(UP.fundPlate.cL_B, UP.fundPlate.cP_B)) + 2 * dylatacja;
                this.warstwyPodloza = KreslarzNaCanvas3D.DajListeGeomModelWizualizacjiPodloza(this.PG, kreator, refP, B, L);
            }
            if (czyPodloze == true)
            {
                KreslarzNaCanvas3D.RysujWizualizacjePodloza(warstwyPodloza);
            }
            else
            {
                KreslarzNaCanvas3D.PokazUkryjWizualizacjePodloza(false);
            }
        }

        /// <summary>
        /// Reacts only to a pressed right button with pile display on. The hit test takes the model
        /// under the cursor in mainViewport. A hit on a pile model selects it, stores its number
        /// and fills its table.
        /// </summary>
        public void SelectedModel3D(System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.RightButton == System.Windows.Input.MouseButtonState.Released) { return; }//jezeli prawy  myszy nie jest wcisniety
            if (czyWizualizacjaPali == false) { return; }

            GeometryModel3D result = null;
            Point mousePos = e.GetPosition(KreslarzNaCanvas3D.mainViewport);

            RayMeshGeometry3DHitTestResult rayMeshResult =
            VisualTreeHelper.HitTest(KreslarzNaCanvas3D.mainViewport, mousePos) as RayMeshGeometry3DHitTestResult;

            //poniżej sprawdzamy czy dokonano trafienia w dany obiekt należący do słownika
            if (rayMeshResult != null)
            {
                if (rayMeshResult.ModelHit is GeometryModel3D)
                {
                    result = rayMeshResult.ModelHit as GeometryModel3D;
                }
            }
            foreach (var pair in this.slownik_wizualizacjaPali)
            {
                if(pair.Value == result)
                {
                    SelectModel(result);
                    this.activePileNr = pair.Key;
                    this.FillPileResultsData(this.activePileNr);
                    break;
                }
            } if(result == null)
            {
                // Clicking empty space clears the highlight and the selection. A hit on a model
                // that is not a pile leaves both unchanged.
                SelectModel(result);
                this.activePileNr = -1;
            }
        }

        /// <summary>
        /// Restores the normal brush on the previous model, then gives the new one the selected
        /// brush, so at most one pile is highlighted; passing null only clears the highlight.
        /// </summary>
        private void SelectModel(GeometryModel3D model)
        {
            if (SelectedModel != null)
            {
                SelectedModel.Material = new DiffuseMaterial(ust3D.PaleWizual3D_brush);
            }
            SelectedModel = model;
            if (model != null)
            {
                model.Material = new DiffuseMaterial(ust3D.PaleWizual3D_brush_selected);
            }
        }

        /// <summary>
        /// Highlighted pile model, or null. The marker drawing and the case setter require it
        /// non-null.
        /// </summary>
        private GeometryModel3D SelectedModel;
        /// <summary>
        /// Rebuilds the table for one pile of the active set and the active case. It needs the case
        /// list, the MES results and an active case, and it leaves the table empty when the case
        /// has no internal forces. Rows come from the pile's bars in list order, then reactions are
        /// matched to knots, and the first row is selected.
        /// </summary>
        private void FillPileResultsData(int pileNr)
        {
            this.PileKnotsResults.Clear();
            var pile = this.UP.pilesSets.ToList().Find(a=>a.nr == aktywnyElem.nr).listOfPiles.Values.ToList().Find(a=> a.nr == pileNr);
            if (this.UP.RezultatyMES[aktywnyElem.nr].kolPrzypObc != null && this.UP.RezultatyMES[aktywnyElem.nr].wynikiMES != null && aktywnyPrzypStatObc != null)
            {
                Silownia silownia = this.UP.RezultatyMES[aktywnyElem.nr].kolSilowniDlaPrzypObc[aktywnyPrzypStatObc.id];//deklaracja kontekstu dla system elementu skonczonego
                var wynikiMES = this.UP.RezultatyMES[aktywnyElem.nr].wynikiMES.Rezultaty[aktywnyPrzypStatObc.id];///deklaracja wyników dla systemu elementu skonczonego
            
                if (wynikiMES.ListaSilWewn.Count > 0)
                {
                    int count = pile.MESbars.listaPretow3D.Count;
                    // licznik counts bars from 1 so the last bar can be recognised and given a
                    // second row for its end knot.
                    int licznik = 1;
                    double dist = 0;
                    foreach (var pretItem in pile.MESbars.listaPretow3D)
                    {
                        WynikiMES.SilyWewnetrzne tempWes = wynikiMES.ListaSilWewn[pretItem.ID];
                        WynikiMES.WektorPrzemGlobWezla vi1 = wynikiMES.ListaPrzemGlobWezlow[pretItem.Wi.ID];
                        // Displacement magnitude of the start knot, scaled by 1000 and rounded to
                        // three places; Vx 0.003, Vy 0, Vz 0.004 give 0.005, so U is 5.000.
                        double ui = Math.Round(Math.Sqrt(Math.Pow(vi1.Vx, 2) + Math.Pow(vi1.Vy, 2) + Math.Pow(vi1.Vz, 2)) * 1000.0,3);  
                        PileResults pr1 = new PileResults(pretItem.Wi.Nr, dist, tempWes.Fxi, tempWes.Fyi, tempWes.Fzi, tempWes.Mxi, tempWes.Myi, tempWes.Mzi,ui);
                        this.PileKnotsResults.Add(pr1);
                        if (licznik == count)
                        {
                            // For the last bar an extra row is added at its far end, with the
                            // j-end forces negated. Three bars of length 2 give rows at 0, 2, 4
                            // and 6.
                            dist += pretItem.DL;
                            WynikiMES.WektorPrzemGlobWezla vi2 = wynikiMES.ListaPrzemGlobWezlow[pretItem.Wj.ID];
                            double uj = Math.Round(Math.Sqrt(Math.Pow(vi2.Vx, 2) + Math.Pow(vi2.Vy, 2) + Math.Pow(vi2.Vz, 2)) * 1000.0,3);
                            PileResults pr2 = new PileResults(pretItem.Wj.Nr, dist, -1 * tempWes.Fxj, -1 * tempWes.Fyj, -1 * tempWes.Fzj, -1 * tempWes.Mxj, -1 * tempWes.Myj, -1 * tempWes.Mzj, uj);
                            this.PileKnotsResults.Add(pr2);
                        }
                        licznik++;
                        dist += pretItem.DL;
                    }

                    //kontrola czy wybrano wynik reakcji z odpwoedniego ukladowego systemu odniesienia
                    Dictionary<int, double> tempRx = new Dictionary<int, double>();
                    Dictionary<int, double> tempRy = new Dictionary<int, double>();
                    Dictionary<int, double> tempRz = new Dictionary<int, double>();
                    // Concentrated loads flagged as ground reactions are collected per component
                    // and keyed by node number, skipping zero components; two such loads on one
                    // node with the same non-zero component would make Add throw.
                    foreach (var skupSila in silownia.ZadaneObc.listaSilSkupionych)
                    {
                        if (skupSila.czyReakcjaGruntu == true)
                        {
                            if (skupSila.X !=0) {tempRx.Add(skupSila.NRwezla, skupSila.X); }
                            if (skupSila.Y !=0) {tempRy.Add(skupSila.NRwezla, skupSila.Y); }
                            if (skupSila.Z !=0) {tempRz.Add(skupSila.NRwezla, skupSila.Z); }
                        }
                    }
                    // Empty dictionaries become null, so the lookups below fall through to
                    // ListaReakcji.
                    if(tempRx.Count == 0) { tempRx = null; }
                    if(tempRy.Count == 0) { tempRy = null; }
                    if(tempRz.Count == 0) { tempRz = null; }

                    // j walks listaPodpor in step with the rows: a row gets reactions only when
                    // its knot is the next support's node. For that component, a ground-reaction
                    // load wins, then the support's solved reaction, else 0; rows without a
                    // support get zeros.
                    int j = 0;
                    foreach (var nyr in this.PileKnotsResults)
                    {
                        if (nyr.knotNr == pile.MESsupports.listaPodpor[j].wezel.Nr)
                        {
                            ModelMES.Podpora podp = pile.MESsupports.listaPodpor[j];
                            //Fx
                            if (tempRx != null && tempRx.ContainsKey(nyr.knotNr) == true) { nyr.Rx = tempRx[nyr.knotNr]; }
                            else { if (wynikiMES.ListaReakcji.ContainsKey(podp.ID) == true) { nyr.Rx = wynikiMES.ListaReakcji[podp.ID].Fx; } else { nyr.Rx = 0; } }
                            //Fy
                            if (tempRy != null && tempRy.ContainsKey(nyr.knotNr) == true) { nyr.Ry = tempRy[nyr.knotNr]; }
                            else { if (wynikiMES.ListaReakcji.ContainsKey(podp.ID) == true) { nyr.Ry = wynikiMES.ListaReakcji[podp.ID].Fy; } else { nyr.Ry = 0; } }
                            //Fz
                            if (tempRz != null && tempRz.ContainsKey(nyr.knotNr) == true) { nyr.Rz = tempRz[nyr.knotNr]; }
                            else { if (wynikiMES.ListaReakcji.ContainsKey(podp.ID) == true) { nyr.Rz = wynikiMES.ListaReakcji[podp.ID].Fz; } else { nyr.Rz = 0; } }
                           j++;
                        }
                        else
                        {
                            nyr.Rx = 0;
                            nyr.Ry = 0;
                            nyr.Rz = 0;
                            continue;
                        }
                    }
                    // Selecting the first row draws the marker on the pile's first knot.
                    this.indexCurrentKnot = 0;
                }
            }
        }
        #endregion

        /// <summary>
        /// Sets label font sizes to the base size times mnoznikSkaliLab, truncated to int; 12 × 1.3
        /// = 15.6 gives 15. Node, bar and support labels of every element are rescaled, not only
        /// the active one. Deformation labels use the diagram font size, and both reaction label
        /// sets use the reaction size.
        /// </summary>
        public void SkalujLabele()
        {
            foreach (var elem in listaElem)
            {
                foreach (var elemItem in elem.listaPojElem)
                {
                    foreach (var wez in elemItem.ListaDanych3DElem[Dane3Delem.wezly].Labels1)
                    {
                        wez.FontSize = (int)(ust3D.Wezly_fontSize * mnoznikSkaliLab);
                    }
                    foreach (var wez in elemItem.ListaDanych3DElem[Dane3Delem.prety].Labels1)
                    {
                        wez.FontSize = (int)(ust3D.Prety_fontSize * mnoznikSkaliLab);
                    }
                    foreach (var wez in elemItem.ListaDanych3DElem[Dane3Delem.podpory].Labels1)
                    {
                        wez.FontSize = (int)(ust3D.Podpory_fontSize * mnoznikSkaliLab);
                    }
                }
            }
            if (DaneDeformacji != null)
            {
                foreach (var oznDef in DaneDeformacji)
                {
                    if(oznDef.Labels != null)
                    {
                        foreach (var oz in oznDef.Labels)
                        {
                            oz.FontSize = (int)(ust3D.Wykr_fontSize * mnoznikSkaliLab);
                        }
                    }
                }
            }
            if (ListaDanychObciazen != null)
            {
                foreach (var dObc in ListaDanychObciazen.Values)
                {
                    foreach (var d in dObc)
                    {
                        if (d.Labels != null)
                        {
                            foreach (var l in d.Labels)
                            {
                                l.FontSize = (int)(ust3D.Obc_fontSize * mnoznikSkaliLab);
                            }
                        }
                    }
                }
            }
            if (ListaDanychWykresow != null)
            {
                foreach (var dWyk in ListaDanychWykresow.Values)
                {
                    foreach (var d in dWyk)
                    {
                        if (d.Labels != null)
                        {
                            foreach (var l in d.Labels)
                            {
                                l.FontSize = (int)(ust3D.Wykr_fontSize * mnoznikSkaliLab);
                            }
                        }
                    }
                }
            }
            if (this.DaneReakcjiGranicznych != null)
            {
                foreach (var d in DaneReakcjiGranicznych)
                {
                    if (d.Labels != null)
                    {
                        foreach (var l in d.Labels)
                        {
                            l.FontSize = (int)(ust3D.Reakcje_fontSize * mnoznikSkaliLab);
                        }
                    }
                }
            }
            if (this.aktualLab_Reakcje != null)
            {
                foreach (var l in aktualLab_Reakcje.Labels)
                {
                    l.FontSize = (int)(ust3D.Reakcje_fontSize * mnoznikSkaliLab);
                }
            }
        }

        private void RysujES()
        {

        }

        /// <summary>
        /// Rebuilds the diagram visibility list in the fixed Fx, Fy, Fz, Mx, My, Mz order and
        /// refreshes the value labels. It does nothing during construction.
        /// </summary>
        protected void aktualizujListeAktywnosciWykresow()
        {
            if (!pierwszeUruchomienie)
            {
                listaAktywnosciWykresow = new List<bool>();
                listaAktywnosciWykresow.Add(czyFx);
                listaAktywnosciWykresow.Add(czyFy);
                listaAktywnosciWykresow.Add(czyFz);
                listaAktywnosciWykresow.Add(czyMx);
                listaAktywnosciWykresow.Add(czyMy);
                listaAktywnosciWykresow.Add(czyMz);
                DodajLabeleWykresowSilWewn();
            }
        }
        /// <summary>
        /// Rebuilds the load visibility list in the fixed order Skup, Momentem, Liniowe, Pow, Temp,
        /// Osiad and refreshes the value labels. It does nothing during construction or a
        /// czyWszystkieObc batch.
        /// </summary>
        protected void aktualizujListeAktywnosciObc()
        {
            if (!kliknietoWszystkieObc && !pierwszeUruchomienie)
            {
                listaAktywnosciObc = new List<bool>();
                listaAktywnosciObc.Add(czyObcSkup);
                listaAktywnosciObc.Add(czyObcMomentem);
                listaAktywnosciObc.Add(czyObcLiniowe);
                listaAktywnosciObc.Add(czyObcPow);
                listaAktywnosciObc.Add(czyObcTemp);
                listaAktywnosciObc.Add(czyObcOsiad);
                DodajLabeleWartosciObc();
            }
        }

        #region Report
        /// <summary>
        /// Sets the view for a report: bars and nodes on; supports, grid and pile display as
        /// requested; every other layer and label off. Each flag is set only when it differs, so
        /// the setters with their redraws run only for real changes.
        /// </summary>
        public void SetBasicDataToReport(bool czyPodp, bool czySiatkaaa, bool czyWizualPali)
        {
            if(czyPrety == false)
            {
                czyPrety = true;
            }
            if (czyWezly == false)
            {
                czyWezly = true;
            } 
            if(czyPodp == true)
            {
                if(czyPodpory == false)
                {
                    czyPodpory = czyPodp;
                }
            }
            else
            {
                if(czyPodpory == true)
                {
                    czyPodpory = czyPodp;
                }
            }
            if(czySiatkaaa == true)
            {
                if(czySiatka == false)
                {
                    czySiatka = czySiatkaaa;
                }
            }
            else
            {
                if(czySiatka == true)
                {
                    czySiatka = czySiatkaaa;
                }
            }
            if(czyLUWy == true)
            {
                czyLUWy = false;
            }
            if(czyNrPretow == true)
            {
                czyNrPretow = false;
            }
            if(czyNrWezlow == true)
            {
                czyNrWezlow = false;
            }
            if(czyKodyPodpor == true)
            {
                czyKodyPodpor = false;
            }
            if(czyWizualPali == true)
            {
                if(czyWizualizacjaPali == false)
                {
                    czyWizualizacjaPali = czyWizualPali;
                }
            }
            else
            {
                if(czyWizualizacjaPali == true)
                {
                    czyWizualizacjaPali = czyWizualPali;
                }
            }
            if(czyPodloze == true)
            {
                czyPodloze = false;
            }
            // Clearing czyWszystkieObc switches all six load flags off in one batch. Otherwise
            // each flag and the load value labels are cleared one by one.
            if (czyWszystkieObc == true)
            {
                czyWszystkieObc = false;
            }
            else
            {
                if (czyObcLiniowe == true)
                {
                    czyObcLiniowe = false;
                }
                if (czyObcMomentem == true)
                {
                    czyObcMomentem = false;
                }
                if (czyObcOsiad == true)
                {
                    czyObcOsiad = false;
                }
                if (czyObcPow == true)
                {
                    czyObcPow = false;
                }
                if (czyObcSkup == true)
                {
                    czyObcSkup = false;
                }
                if (czyObcTemp == true)
                {
                    czyObcTemp = false;
                }
                if (czyWarObc == true)
                {
                    czyWarObc = false;
                }
            }
            if(czyFx == true)
            {
                czyFx = false;
            }
            if(czyFy == true)
            {
                czyFy = false;
            }
            if(czyFz == true)
            {
                czyFz = false;
            }
            if(czyMx == true)
            {
                czyMx = false;
            }
            if(czyMy == true)
            {
                czyMy = false;
            }
            if(czyMz == true)
            {
                czyMz = false;
            }
            if(czyRea == true)
            {
                czyRea = false;
            }
            if(czyDef == true)
            {
                czyDef = false;
            }
        }
        /// <summary>
        /// Switches to the element at elemID and turns all its parts on with one redraw. An elemID
        /// at or above the element count is ignored.
        /// </summary>
        public void SetDataToReport1(int elemID)
        {
            if (elemID < listaElem.Count)
            {
                this.aktywnyElem = listaElem[elemID];
                ZaznaczWszystkieElemWObrebieGrupy(true);
            }
        }
        #endregion 
    }
}
