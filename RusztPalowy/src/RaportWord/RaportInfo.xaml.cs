/*
 * Builds a Word (.docx) report from the soil model, the pile structure and the main window with
 * the Open XML SDK. The generate button collects one action per section in a fixed order, chosen
 * by the checkboxes. If geometry is chosen, it first renders 2D and 3D pictures by switching pages
 * in the main window. It then creates the document and runs the actions one by one, yielding to
 * the dispatcher before each one so the progress bar and the Stop button stay live. The helpers
 * Akapit, Naglowek, Tabela and Obrazek all append to the shared doc/body, so they work only
 * between UtworzDokument and the reset in the finally block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Win32;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using PIC = DocumentFormat.OpenXml.Drawing.Pictures;
using RusztPalowy.Grunt;
using RusztPalowy.Podpora;

namespace RusztPalowy.RaportWord
{
    /// <summary>
    /// Okno raportu Word (.docx): wybór rodzaju raportu, nazw i części raportu, generowanie krokami
    /// z paskiem postępu. Konstruktor sam pokazuje okno (modalnie).
    /// </summary>
    public partial class RaportInfo : Window
    {
        #region Pola
        /// <summary>
        /// UP feeds every section except the soil table, which reads PG. MW is used only to render
        /// pictures and to restore the page that was open.
        /// </summary>
        private PodlozeGruntowe PG;
        private UstrojPalowy UP;
        private MainWindow MW;

        /// <summary>
        /// Chosen anew on each generation from the radio buttons. Every section that has a detailed
        /// part returns early when this is uproszczone.
        /// </summary>
        private RaportStat stat;
        /// <summary>
        /// Set by Stop or by closing the window. It is checked only between steps, so a section
        /// that has started always finishes first.
        /// </summary>
        private bool przerwij;
        private bool trwaGenerowanie;

        /// <summary>
        /// doc and body are non-null only while a report is being written, because the finally
        /// block clears them. Any helper called outside that window fails on the null body.
        /// </summary>
        private WordprocessingDocument doc;
        private W.Body body;
        /// <summary>
        /// Picture counter used for the unique drawing Id. UtworzDokument resets it, so pictures in
        /// each new document are numbered from 1.
        /// </summary>
        private uint nrObrazka;

        //obrazki renderowane przez MainWindow.SaveBitmap (pliki .bmp z danymi PNG)
        private string obraz2D, obraz3D;
        /// <summary>
        /// Set by RenderujObrazy and read by SekcjaGeometria. Both run only when CB_geometria is
        /// checked, so the name is available whenever the geometry section needs it.
        /// </summary>
        private UkladPali zestawObrazow;
        #endregion

        /// <summary>
        /// The fields are assigned before InitializeComponent, and ShowDialog runs inside the
        /// constructor. The caller's new RaportInfo(...) therefore returns only after the window is
        /// closed.
        /// </summary>
        public RaportInfo(PodlozeGruntowe PG, UstrojPalowy UP, MainWindow mw)
        {
            this.PG = PG;
            this.UP = UP;
            this.MW = mw;
            InitializeComponent();

            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Topmost keeps the dialog above the main window, whose pages change while pictures
            // are rendered.
            this.Topmost = true;

            this.ShowDialog();
        }

        #region Obsługa okna
        /// <summary>
        /// Builds a new array on each read. It holds the seven part checkboxes driven by
        /// CB_wszystko, without CB_wszystko itself.
        /// </summary>
        private CheckBox[] czesciRaportu
        {
            get { return new CheckBox[] { CB_grunt, CB_geometria, CB_zestawy, CB_oczep, CB_pale, CB_kosztorys, CB_zrodla }; }
        }

        private void CB_wszystko_Changed(object sender, RoutedEventArgs e)
        {
            // Zdarzenie przychodzi już w InitializeComponent, zanim powstaną pozostałe pola wyboru.
            if (CB_zrodla == null) return;
            // An indeterminate (null) state of CB_wszystko counts as unchecked and clears every
            // part.
            foreach (CheckBox cb in czesciRaportu)
                cb.IsChecked = CB_wszystko.IsChecked == true;
        }

        private void BT_stop_Click(object sender, RoutedEventArgs e)
        {
            // Only raises the flag; the generate loop acts on it before its next step.
            przerwij = true;
        }

        private void BT_anuluj_Click(object sender, RoutedEventArgs e)
        {
            // Closing goes through Window_Closing, which also stops a running generation.
            this.Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            //zamknięcie w trakcie generowania przerywa je przy najbliższym kroku
            if (trwaGenerowanie) przerwij = true;
        }

        /// <summary>
        /// Keeps the flag and both buttons in step: Generate is disabled while Stop is enabled, and
        /// the reverse.
        /// </summary>
        private void UstawPrzyciski(bool generowanie)
        {
            trwaGenerowanie = generowanie;
            BT_generuj.IsEnabled = !generowanie;
            BT_stop.IsEnabled = generowanie;
        }

        /// <summary>
        /// Generowanie raportu: wybór pliku, obrazki 2D/3D, a potem kolejne sekcje. Między krokami
        /// okno oddaje sterowanie dyspozytorowi, więc pasek postępu i przycisk Stop działają.
        /// </summary>
        private async void BT_generuj_Click(object sender, RoutedEventArgs e)
        {

            SaveFileDialog saveDlg = new SaveFileDialog();
            saveDlg.Filter = "Word (*.docx)|*.docx";
            // The object name becomes the default file name; a blank name falls back to "Raport".
            saveDlg.FileName = TB_nazwaObiektu.Text.Trim() != "" ? TB_nazwaObiektu.Text.Trim() : "Raport";
            // ShowDialog returns bool?; cancelling returns before any state or button is touched.
            if (saveDlg.ShowDialog(this) != true) return;
            string plik = saveDlg.FileName;

            stat = RB_uproszczony.IsChecked == true ? RaportStat.uproszczone : RaportStat.szczegolowe;

            //kolejne sekcje dokumentu; obciążenia i wyniki statyki są zawsze
            List<Action> kroki = new List<Action>();
            // The order here is the order of sections in the document: cap before piles before
            // pile sets, which differs from the checkbox array order. The title is always added.
            kroki.Add(SekcjaTytulowa);
            if (CB_grunt.IsChecked == true) kroki.Add(SekcjaGrunt);
            if (CB_geometria.IsChecked == true) kroki.Add(SekcjaGeometria);
            if (CB_oczep.IsChecked == true) kroki.Add(SekcjaOczep);
            if (CB_pale.IsChecked == true) kroki.Add(SekcjaPale);
            if (CB_zestawy.IsChecked == true) kroki.Add(SekcjaZestawy);
            kroki.Add(SekcjaObciazenia);
            kroki.Add(SekcjaStatyka);
            if (CB_kosztorys.IsChecked == true) kroki.Add(SekcjaKosztorys);
            if (CB_zrodla.IsChecked == true) kroki.Add(SekcjaZrodla);

            przerwij = false;
            UstawPrzyciski(true);
            PB_postep.Value = 0;
            // One progress unit per section plus one for rendering. With every part checked this
            // is 10 + 1 = 11; with none it is the 3 fixed sections.
            PB_postep.Maximum = kroki.Count + (CB_geometria.IsChecked == true ? 1 : 0);

            try
            {
                // Rendering happens before the document is created, because it switches the main
                // window's pages and must finish before the geometry section reads the files.
                if (CB_geometria.IsChecked == true)
                {
                    await RenderujObrazy();
                    PB_postep.Value++;
                }

                // Leaving the using block disposes the package, which writes the file even after
                // an abort. That is why deletion happens only afterwards.
                using (doc = WordprocessingDocument.Create(plik, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                {
                    // Must run first, because it creates the body that every section appends to.
                    UtworzDokument();
                    foreach (Action krok in kroki)
                    {
                        // Background priority lets pending input and rendering run first, so a
                        // Stop click made during the previous step is seen on the next line.
                        await Dispatcher.Yield(DispatcherPriority.Background);
                        // After a break the remaining sections are skipped, but the page settings
                        // below are still appended before the file is closed.
                        if (przerwij) break;
                        krok();
                        PB_postep.Value++;
                    }
                    // Page size is in twips: 11906 × 16838 is A4 (210 × 297 mm). Margins of 1134
                    // twips are 2 cm each.
                    body.Append(new W.SectionProperties(
                        new W.PageSize { Width = 11906U, Height = 16838U },
                        new W.PageMargin { Top = 1134, Bottom = 1134, Left = 1134U, Right = 1134U }));
                }

                // The file is closed by now, so an aborted report can be removed from disk.
                if (przerwij)
                    File.Delete(plik);
                else
                    MessageBox.Show(T("fo_savingInfo1") + "\n" + plik, T("generateReport"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                // Catches failures from rendering, file creation or any section, and reports them
                // in one message box.
                MessageBox.Show(T("fo_savingFileError") + " " + ex.Message, T("c_exportError"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Clears the shared document state on success, abort and error alike, and
                // re-enables Generate.
                doc = null;
                body = null;
                UstawPrzyciski(false);
            }
        }
        #endregion

        #region Obrazki z MainWindow
        /// <summary>
        /// Renderuje rzut 2D (strona układów pali) i widok 3D (strona wyników statyki) aktualnego
        /// zestawu, a potem wraca do strony, która była otwarta.
        /// </summary>
        private async Task RenderujObrazy()
        {
            // Saved so the user's page can be reopened after the pictures are taken.
            Nawigator poprzedniaNawi = MW.currentNavi;
            // With no current set, the first set is pictured.
            zestawObrazow = UP.currentSet ?? UP.pilesSets[0];

            // Raising the Click event switches the main window the same way a user click would.
            // The Yield gives the new page time to lay out and render before the bitmap is saved.
            MW.BT_2D.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            await Dispatcher.Yield(DispatcherPriority.Background);
            // The returned path is kept for SekcjaGeometria, which skips the picture if no file
            // exists there.
            obraz2D = MW.SaveBitmap("Raport_2D", true);

            MW.BT_3D.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            // The 3D view takes a zero-based set index, so set nr 1 becomes index 0. Without
            // dane3D the view is saved as it stands.
            if (MW.dane3D != null)
            {
                MW.dane3D.SetDataToReport1(zestawObrazow.nr - 1);
                MW.dane3D.SetBasicDataToReport(false, false, true);
            }
            await Dispatcher.Yield(DispatcherPriority.Background);
            obraz3D = MW.SaveBitmap("Raport_3D", false);

            // Maps the remembered page to its navigation button. Any other value leaves przycisk
            // null, so no page is reopened.
            Button przycisk = null;
            switch (poprzedniaNawi)
            {
                case Nawigator.PodlozeGruntowe: przycisk = MW.NawiPodloze; break;
                case Nawigator.PlytaFund: przycisk = MW.NawiPlytaFund; break;
                case Nawigator.UkladyPali: przycisk = MW.NawiUkladyPali; break;
                case Nawigator.Obciazenia: przycisk = MW.NawiObciazenia; break;
                case Nawigator.RezultatyStatyka: przycisk = MW.NawiRezultStatyka; break;
                case Nawigator.RezultatyZelbet: przycisk = MW.NawiRezultZelbet; break;
            }
            if (przycisk != null) przycisk.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        #endregion

        #region Sekcje raportu
        /// <summary>
        /// Font sizes are in half-points: 36 gives 18 pt and 28 gives 14 pt. The date uses the
        /// current culture's short format.
        /// </summary>
        private void SekcjaTytulowa()
        {
            if (TB_nazwaObiektu.Text.Trim() != "") Akapit(TB_nazwaObiektu.Text.Trim(), true, 36);
            if (TB_nazwaPodpory.Text.Trim() != "") Akapit(TB_nazwaPodpory.Text.Trim(), true, 28);
            Akapit(T(stat == RaportStat.szczegolowe ? "rg_detailed" : "rg_simplified") + ", " + DateTime.Now.ToShortDateString());
        }

        /// <summary>
        /// One row per soil layer under a header row. Stiffnesses are printed with F0 (no
        /// decimals); thicknesses, depths and resistances use F (two decimals).
        /// </summary>
        private void SekcjaGrunt()
        {
            Naglowek(T("rg_soil"), 0);
            List<string[]> w = new List<string[]>();
            //sztywności K i graniczne odpory q na stropie (1) i spągu (2) warstwy
            w.Add(new[] { "Nr", "h [m]", "z1 [m]", "z2 [m]", "Kx,1", "Kx,2", "Ky,1", "Ky,2", "Kz", "qx,1", "qx,2", "qy,1", "qy,2" });
            foreach (WarstwaGruntu wg in PG.soilLayers)
                w.Add(new[] { wg.nr.ToString(), F(wg.thickness), F(wg.z1), F(wg.z2), F0(wg.Kx_z1), F0(wg.Kx_z2), F0(wg.Ky_z1), F0(wg.Ky_z2),
                              F0(wg.Kz), F(wg.qx_z1), F(wg.qx_z2), F(wg.qy_z1), F(wg.qy_z2) });
            Tabela(w);
        }

        /// <summary>
        /// Both pictures share the caption of the set that RenderujObrazy pictured. A missing
        /// picture file is silently left out.
        /// </summary>
        private void SekcjaGeometria()
        {
            Naglowek(T("rg_geometry"), 0);
            string podpis = T("ps_pileSet") + ": " + zestawObrazow.name;
            Obrazek(obraz2D, podpis + " (2D)");
            Obrazek(obraz3D, podpis + " (3D)");
        }

        private void SekcjaOczep()
        {
            PlytaFund pf = UP.fundPlate;
            Naglowek(T("rg_geomAndMaterialOfCap"), 0);
            List<string[]> w = new List<string[]>();
            // Only czworoboczny is tested, so every other foundation type is labelled C-shaped.
            w.Add(new[] { T("fp_fundType"), T(pf.fundType == TypFund.czworoboczny ? "fp_quadrate" : "fp_cshaped") });
            w.Add(new[] { T("fp_length"), "L = " + F(pf.L) + " m" });
            w.Add(new[] { T("fp_width"), "B = " + F(pf.B) + " m" });
            w.Add(new[] { T("fp_height"), "h1 = " + F(pf.h1) + " m, h2 = " + F(pf.h2) + " m" });
            w.Add(new[] { T("fp_fundAngle"), F(pf.fundAngle) + "°" });
            // A C-shaped cap adds four rows for its left and right arms.
            if (pf.fundType == TypFund.ceowy)
            {
                w.Add(new[] { T("fp_lengthCshapedPartLeft"), F(pf.cL_L) + " m" });
                w.Add(new[] { T("fp_widthCshapedPartLeft"), F(pf.cL_B) + " m" });
                w.Add(new[] { T("fp_lengthCshapedPartRight"), F(pf.cP_L) + " m" });
                w.Add(new[] { T("fp_widthCshapedPartRight"), F(pf.cP_B) + " m" });
            }
            Tabela(w);

            Akapit(T("materials"), true);
            Tabela(WierszeBetonu(UP.materials.materialOczepu.beton));
        }

        private void SekcjaPale()
        {
            Naglowek(T("rg_geomAndMaterialOfPiles"), 0);
            List<string[]> w = new List<string[]>();
            // Any cross-section other than okragly is printed as rectangular with B and H.
            w.Add(new[] { T("ps_crossSection"), UP.crossSectionType == TypPrzekrPopPala.okragly ?
                          T("ps_round") + ", φ = " + F(UP.fi) + " m" :
                          T("ps_rectangular") + ", B = " + F(UP.B) + " m, H = " + F(UP.H) + " m" });
            // The pile type row appears only when the index points inside the list.
            if (UP.pileTypeList != null && UP.pileTypeIndex >= 0 && UP.pileTypeIndex < UP.pileTypeList.Count)
                w.Add(new[] { T("ps_pileType"), UP.pileTypeList[UP.pileTypeIndex] });
            w.Add(new[] { T("ps_SnID"), F(UP.Sn_ID) });
            w.Add(new[] { T("ps_SnIL"), F(UP.Sn_IL) });
            w.Add(new[] { T("ps_pileConnection"), T(UP.pileConnection == PolaczeniePala.utwierdzenie ? "ps_pileFixed" : "ps_pilePined") });
            w.Add(new[] { T("ps_depthOfZeroSup"), F(UP.depthWithoutSup) + " m" });
            w.Add(new[] { T("ps_FEMbarLength"), F(UP.barLength) + " m" });
            // Cover and bar diameter are printed with their default ToString, not rounded by F.
            w.Add(new[] { T("ps_concreteCoverage"), UP.c_reinf + " mm" });
            w.Add(new[] { T("ps_barsDiameter"), UP.fi_reinf + " mm" });
            Tabela(w);

            Akapit(T("materials"), true);
            // WierszeBetonu returns a fresh list, so the steel rows are appended below the
            // concrete rows in the same table.
            List<string[]> m = WierszeBetonu(UP.materials.materialPali.beton);
            EC_StalZbroj s = UP.materials.materialPali.stalZbroj;
            if (s != null)
            {
                m.Add(new[] { T("reinforcement"), s.gatunekStali });
                m.Add(new[] { "fyk", F(s.fyk) + " MPa" });
                m.Add(new[] { "fyd", F(s.fyd_sytTrwPrzej) + " MPa" });
                m.Add(new[] { "Es", F(s.Es) + " MPa" });
            }
            Tabela(m);
        }

        private List<string[]> WierszeBetonu(EC_Beton b)
        {
            // Indexed by the numeric value of aktualneKruszywo. The order must match that enum,
            // since a value outside 0–3 would throw IndexOutOfRangeException.
            string[] kruszywa = { "quartzite", "limestone", "sandstone", "basalt" };
            List<string[]> w = new List<string[]>();
            w.Add(new[] { T("concreteClass"), b.klasaBetonu });
            w.Add(new[] { T("aggregate"), T(kruszywa[(int)b.aktualneKruszywo]) });
            w.Add(new[] { T("ps_cement"), b.aktualnaKlasaCementu });
            w.Add(new[] { "fck", F(b.fck) + " MPa" });
            w.Add(new[] { "fcd", F(b.fcd_sytTrwPrzej) + " MPa" });
            w.Add(new[] { "fctm", F(b.fctm) + " MPa" });
            w.Add(new[] { "Ecm", F(b.Ecm) + " MPa" });
            return w;
        }

        private void SekcjaZestawy()
        {
            Naglowek(T("rg_pilesSetsData"), 0);
            List<string[]> w = new List<string[]>();
            w.Add(new[] { T("ps_pileSet"), T("rg_rowsNr"), T("rg_pilesNr"), T("rr_totalLength") + " [m]" });
            foreach (UkladPali zestaw in UP.pilesSets)
            {
                // Counts main rows plus the optional left and right C-shaped rows, with a null
                // list counting as zero. For example, 3 main, 2 left and a null right list give 5.
                int rzedy = zestaw.rowsOfPiles_mF.Count + (zestaw.rowsOfPiles_cL != null ? zestaw.rowsOfPiles_cL.Count : 0)
                            + (zestaw.rowsOfPiles_cP != null ? zestaw.rowsOfPiles_cP.Count : 0);
                w.Add(new[] { zestaw.name, rzedy.ToString(), zestaw.listOfPiles.Count.ToString(), F(zestaw.totalPilesLenght) });
            }
            Tabela(w);

            // The simplified report stops after the summary table.
            if (stat == RaportStat.uproszczone) return;

            //szczegółowo: położenie i długość każdego pala
            foreach (UkladPali zestaw in UP.pilesSets)
            {
                Naglowek(T("ps_pileSet") + ": " + zestaw.name, 1);
                List<string[]> p = new List<string[]>();
                p.Add(new[] { T("rr_pile"), "X [m]", "Y [m]", "L [m]", "αX [°]", "αY [°]" });
                // Coordinates get three decimals (millimetre precision), length two, and angles
                // none.
                foreach (Pal pal in zestaw.listOfPiles.Values)
                    p.Add(new[] { pal.name, string.Format("{0:F3}", pal.wspX), string.Format("{0:F3}", pal.wspY), F(pal.L),
                                  F0(pal.alfaX), F0(pal.alfaY) });
                Tabela(p);
            }
        }

        private void SekcjaObciazenia()
        {
            ManagerPrzypObc man = UP.ManPO;
            Naglowek(T("l_loadCases"), 0);
            Akapit(T("l_units") + ": " + man.unit);
            if (man.considerPilesDeadLoad) Akapit(T("l_deadLoad") + ": γf = " + F(man.yf_piles));
            if (man.considerFundDeadLoad) Akapit(T("l_deadLoadFundPlate") + ": γf = " + F(man.yf_fund));
            if (man.considerSoilDeadLoad) Akapit(T("l_deadLoadSoil") + ": γf = " + F(man.yf_soil));
            // With no case list, only the unit and dead-load lines are written.
            if (man.activeLoadCases == null) return;

            // Only cases marked active are listed.
            List<PrzypadekObc> przypadki = man.activeLoadCases.Where(p => p.isActive).ToList();
            if (stat == RaportStat.uproszczone)
            {
                Akapit(string.Join(", ", przypadki.Select(p => p.nr_name)));
                return;
            }

            //szczegółowo: każdy zestaw sił każdego przypadku
            List<string[]> w = new List<string[]>();
            w.Add(new[] { T("rr_loadCase"), T("l_setOfForces"), "N", "Mx", "My", "Hx", "Hy" });
            foreach (PrzypadekObc p in przypadki)
            {
                // Force sets are numbered from 1 again within each load case.
                int i = 1;
                foreach (ZestawSil z in p.Forces)
                    w.Add(new[] { p.nr_name, (i++).ToString(), F(z.N), F(z.Mx), F(z.My), F(z.Hx), F(z.Hy) });
            }
            Tabela(w);
        }

        private void SekcjaStatyka()
        {
            Naglowek(T("sr_internalForces"), 0);
            // Without combination results the section is just a heading and one note.
            if (UP.combRes == null)
            {
                Akapit(T("sr_noResults"));
                return;
            }
            Akapit("Fx [kN], My [kNm], Mz [kNm]");

            // Labels in the same order as the array in Ekstremum, so index k means the same
            // extreme in both places.
            string[] ekstrema = { "Fx,max", "Fx,min", "My,max", "My,min", "Mz,max", "Mz,min" };
            foreach (UkladPali zestaw in UP.pilesSets)
            {
                // Sets with no combination results get no heading and no table.
                if (!UP.combRes.forces.ContainsKey(zestaw.nr)) continue;
                Dictionary<string, PileCombRes> sily = UP.combRes.forces[zestaw.nr];
                Naglowek(T("ps_pileSet") + ": " + zestaw.name, 1);

                //obwiednia zestawu: dla każdego ekstremum pal, w którym wystąpiło
                Akapit(T("sr_generalResults"), true);
                List<string[]> w = new List<string[]>();
                w.Add(new[] { "", "Fx", "My", "Mz", T("rr_pile"), T("rr_knotNr"), T("rr_loadCase") });
                // For each of the six extremes, every pile is scanned and the most extreme pile is
                // kept.
                for (int k = 0; k < 6; k++)
                {
                    string palNaj = null;
                    SingleCombRes naj = null;
                    foreach (KeyValuePair<string, PileCombRes> p in sily)
                    {
                        SingleCombRes s = Ekstremum(p.Value, k);
                        // The candidate's max flag decides whether a larger or a smaller value
                        // wins. For example, pile A with Fx = 120 and pile B with Fx = 150 give B
                        // for Fx,max. Ties keep the pile met first.
                        if (naj == null || (s.max ? Skladowa(s, k) > Skladowa(naj, k) : Skladowa(s, k) < Skladowa(naj, k)))
                        {
                            naj = s;
                            palNaj = p.Key;
                        }
                    }
                    // An empty pile dictionary leaves naj null, and that row is skipped.
                    if (naj != null)
                        w.Add(new[] { ekstrema[k], F(naj.Fx), F(naj.My), F(naj.Mz), palNaj, naj.knotNr.ToString(), NazwaPrzypadku(zestaw.nr, naj.loadCaseNr) });
                }
                Tabela(w);

                if (stat == RaportStat.uproszczone) continue;

                //szczegółowo: ekstrema w każdym palu
                Akapit(T("sr_detailedPileResults"), true);
                List<string[]> p2 = new List<string[]>();
                // Header: a pile column followed by the six extreme labels.
                p2.Add(new[] { T("rr_pile") }.Concat(ekstrema).ToArray());
                foreach (KeyValuePair<string, PileCombRes> p in sily)
                    p2.Add(new[] { p.Key }.Concat(Enumerable.Range(0, 6).Select(k => F(Skladowa(Ekstremum(p.Value, k), k)))).ToArray());
                Tabela(p2);
            }
        }

        private static SingleCombRes Ekstremum(PileCombRes p, int k)
        {
            // Builds the six-item array on each call, so k must be 0–5.
            return new[] { p.Fx_max, p.Fx_min, p.My_max, p.My_min, p.Mz_max, p.Mz_min }[k];
        }

        /// <summary>
        /// Wartość, która decyduje o ekstremum k (Fx dla k = 0,1, My dla 2,3, Mz dla 4,5).
        /// </summary>
        private static double Skladowa(SingleCombRes s, int k)
        {
            return k < 2 ? s.Fx : (k < 4 ? s.My : s.Mz);
        }

        private string NazwaPrzypadku(int nrZestawu, int nrPrzyp)
        {
            // Looks up the case name among the FEM results of that set. If the set or its case
            // list is missing, the bare number is used instead.
            if (UP.RezultatyMES != null && UP.RezultatyMES.ContainsKey(nrZestawu) && UP.RezultatyMES[nrZestawu].kolPrzypObc != null)
            {
                PrzypadekObc p = UP.RezultatyMES[nrZestawu].kolPrzypObc.FirstOrDefault(x => x.nr == nrPrzyp);
                if (p != null) return p.nr_name;
            }
            return nrPrzyp.ToString();
        }

        private void SekcjaKosztorys()
        {
            Zbrojenie.ZbrojeniePali zb = UP.Zbroj;
            Naglowek(T("rg_estimates"), 0);
            // Without reinforcement results the section shows one note.
            if (zb == null || zb.pileSets == null)
            {
                Akapit(T("sr_noResults"));
                return;
            }

            Akapit(T("rr_unitPrice"), true);
            List<string[]> c = new List<string[]>();
            // Unit prices and totals are printed with their default ToString, not rounded by F.
            c.Add(new[] { T("concrete"), zb.concreteUnitPrice + " " + T("rr_unit1") });
            c.Add(new[] { T("reinforcement"), zb.reinfUnitPrice + " " + T("rr_unit2") });
            c.Add(new[] { T("rr_borehole"), zb.boreholeUnitPrice + " " + T("rr_unit3") });
            c.Add(new[] { T("rr_mobilizationCost"), zb.mobilizationPrice + " " + T("rr_unit4") });
            Tabela(c);

            Akapit(T("rr_useOfMaterialsBySet"), true);
            List<string[]> w = new List<string[]>();
            w.Add(new[] { T("ps_pileSet"), T("rr_totalLength") + " [m]", T("concrete") + " [m³]", T("rr_indivReinf") + " [t]", T("rr_maxReinf") + " [t]",
                          T("rr_totalCosts") + " (" + T("rr_indivReinf") + ") [" + T("rr_unit4") + "]",
                          T("rr_totalCosts") + " (" + T("rr_maxReinf") + ") [" + T("rr_unit4") + "]" });
            foreach (var ps in zb.pileSets)
                w.Add(new[] { ps.name, F(ps.totalPilesLength), F(ps.concreteConsumption), string.Format("{0:F3}", ps.reinfIndividualConsumption),
                              string.Format("{0:F3}", ps.reinfMaxConsumption), ps.totalPrice_reinfIndividual.ToString(), ps.totalPrice_reinfMax.ToString() });
            Tabela(w);
            // Bold summary line with the cheapest set and its two total costs.
            Akapit(T("rr_cheapestSet") + ": " + zb.lowestPriceSetName + ", " + T("rr_totalCosts") + ": "
                   + zb.totalLowestPrice_reinfIndividual + " " + T("rr_unit4") + " (" + T("rr_indivReinf") + "), "
                   + zb.totalLowestPrice_reinfMax + " " + T("rr_unit4") + " (" + T("rr_maxReinf") + ")", true);

            if (stat == RaportStat.uproszczone) return;

            //szczegółowo: liczba prętów w palach dla każdego przypadku (zestawy w tej samej kolejności co UP.pilesSets)
            for (int i = 0; i < zb.pileSets.Count && i < UP.pilesSets.Count; i++)
            {
                var ps = zb.pileSets[i];
                if (ps.loadCases == null) continue;
                // Only cases that have results and per-pile data become columns.
                var przypadki = ps.loadCases.Where(lc => lc.hasResults && lc.pilesReinfData != null).ToList();
                Akapit(T("ps_pileSet") + ": " + ps.name + " – " + T("rr_rodsNr"), true);
                List<string[]> p = new List<string[]>();
                p.Add(new[] { T("rr_pile") }.Concat(przypadki.Select(lc => lc.name2)).ToArray());
                // k pairs the pile's position in dictionary order with the same index in
                // pilesReinfData. A shorter list or a null entry shows "-".
                int k = 0;
                foreach (Pal pal in UP.pilesSets[i].listOfPiles.Values)
                {
                    p.Add(new[] { pal.name }.Concat(przypadki.Select(lc =>
                        lc.pilesReinfData.Count > k && lc.pilesReinfData[k] != null ? lc.pilesReinfData[k].nrOfBars.ToString() : "-")).ToArray());
                    k++;
                }
                Tabela(p);
            }
        }

        private void SekcjaZrodla()
        {
            Naglowek(T("rg_sources"), 0);
            // Fixed single line citing the standard for concrete and reinforcement.
            Akapit("PN-EN 1992-1-1 (Eurokod 2): " + T("concrete") + ", " + T("reinforcement"));
        }
        #endregion

        #region Zapis dokumentu (OpenXml)
        private static string T(string klucz)
        {
            // Every label in the report goes through TranslationSource.DDD with its key.
            return TranslationSource.DDD(klucz);
        }

        private static string F(double wartosc)
        {
            // Two decimals with the current culture's separator, e.g. 1.5 becomes 1.50 (or 1,50).
            return string.Format("{0:F2}", wartosc);
        }

        private static string F0(double wartosc)
        {
            // Rounds to a whole number with no decimals.
            return string.Format("{0:F0}", wartosc);
        }

        /// <summary>
        /// Część główna dokumentu i domyślna czcionka (Arial 10 pt).
        /// </summary>
        private void UtworzDokument()
        {
            // Creates the main part and the shared body, and resets the picture counter. It must
            // be called once per new document, before any section.
            MainDocumentPart mainPart = doc.AddMainDocumentPart();
            body = new W.Body();
            mainPart.Document = new W.Document(body);
            nrObrazka = 0;

            StyleDefinitionsPart style = mainPart.AddNewPart<StyleDefinitionsPart>();
            // Default run size 20 half-points gives 10 pt. Default spacing after each paragraph is
            // 80 twentieths of a point, i.e. 4 pt.
            style.Styles = new W.Styles(new W.DocDefaults(
                new W.RunPropertiesDefault(new W.RunPropertiesBaseStyle(
                    new W.RunFonts { Ascii = "Arial", HighAnsi = "Arial", ComplexScript = "Arial" }, new W.FontSize { Val = "20" })),
                new W.ParagraphPropertiesDefault(new W.ParagraphPropertiesBaseStyle(new W.SpacingBetweenLines { After = "80" }))));
        }

        /// <summary>
        /// rozmiar is in half-points, and 0 keeps the default size. A null text becomes empty, and
        /// Preserve keeps leading and trailing spaces.
        /// </summary>
        private static W.Run Tekst(string tekst, bool pogrubiony, int rozmiar)
        {
            W.RunProperties rp = new W.RunProperties();
            if (pogrubiony) rp.Append(new W.Bold());
            if (rozmiar > 0) rp.Append(new W.FontSize { Val = rozmiar.ToString() });
            return new W.Run(rp, new W.Text(tekst ?? "") { Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve });
        }

        /// <summary>
        /// Nagłówek z poziomem konspektu (widoczny w okienku nawigacji Worda); poziom 0 lub 1.
        /// </summary>
        private void Naglowek(string tekst, int poziom)
        {
            // KeepNext keeps a heading on the same page as what follows. Level 0 gets 18 pt above
            // and 14 pt text; level 1 gets 10 pt above and 12 pt text.
            body.Append(new W.Paragraph(
                new W.ParagraphProperties(new W.KeepNext(), new W.SpacingBetweenLines { Before = poziom == 0 ? "360" : "200", After = "120" },
                                          new W.OutlineLevel { Val = poziom }),
                Tekst(tekst, true, poziom == 0 ? 28 : 24)));
        }

        private void Akapit(string tekst, bool pogrubiony = false, int rozmiar = 0)
        {
            // Optional bold and size; by default the run uses the document's 10 pt.
            body.Append(new W.Paragraph(Tekst(tekst, pogrubiony, rozmiar)));
        }

        private static TB Ramka<TB>() where TB : W.BorderType, new()
        {
            // One generic builder serves every border type. Size 4 is in eighths of a point,
            // giving a 0.5 pt single line.
            return new TB { Val = W.BorderValues.Single, Size = 4U };
        }

        /// <summary>
        /// Tabela z obramowaniem na całą szerokość strony; pierwszy wiersz to nagłówek (pogrubiony,
        /// szare tło, powtarzany na kolejnych stronach).
        /// </summary>
        private void Tabela(List<string[]> wiersze)
        {
            // Pct width is in fiftieths of a percent, so 5000 means the full text width.
            W.Table tabela = new W.Table(new W.TableProperties(
                new W.TableWidth { Width = "5000", Type = W.TableWidthUnitValues.Pct },
                new W.TableBorders(Ramka<W.TopBorder>(), Ramka<W.LeftBorder>(), Ramka<W.BottomBorder>(), Ramka<W.RightBorder>(),
                                   Ramka<W.InsideHorizontalBorder>(), Ramka<W.InsideVerticalBorder>())));
            // Callers always add a header row first, so the list is never empty; Max on an empty
            // list would throw. Shorter rows simply get fewer cells.
            int kolumny = wiersze.Max(r => r.Length);
            // 9638 twips is the A4 width 11906 minus two 1134 margins. With 7 columns, each gets
            // 9638 / 7 = 1376 twips (integer division).
            tabela.Append(new W.TableGrid(Enumerable.Range(0, kolumny).Select(i => new W.GridColumn { Width = (9638 / kolumny).ToString() })));
            bool naglowek = true;
            foreach (string[] wiersz in wiersze)
            {
                W.TableRow tr = new W.TableRow();
                // TableHeader repeats this row at the top of each page the table spans.
                if (naglowek) tr.Append(new W.TableRowProperties(new W.TableHeader()));
                foreach (string komorka in wiersz)
                {
                    W.TableCell tc = new W.TableCell();
                    if (naglowek) tc.Append(new W.TableCellProperties(new W.Shading { Val = W.ShadingPatternValues.Clear, Fill = "D9D9D9" }));
                    // Cell text is 16 half-points (8 pt), bold only in the header row.
                    tc.Append(new W.Paragraph(Tekst(komorka, naglowek, 16)));
                    tr.Append(tc);
                }
                tabela.Append(tr);
                naglowek = false;
            }
            body.Append(tabela);
            // The empty paragraph keeps the next table or heading from sitting directly against
            // this table.
            body.Append(new W.Paragraph());
        }

        /// <summary>
        /// Wstawia obrazek PNG (plik .bmp z MainWindow.SaveBitmap) w tekście, o szerokości 16 cm, z podpisem.
        /// Brak pliku pomija obrazek.
        /// </summary>
        private void Obrazek(string sciezka, string podpis)
        {
            // A missing file (for example, rendering failed) is skipped without a caption.
            if (!File.Exists(sciezka)) return;
            byte[] bajty = File.ReadAllBytes(sciezka);
            // 16 cm is 5 760 000 EMU.
            long szer = 16L * 360000L; //EMU: 360000 na 1 cm
            long wys;
            // Height keeps the aspect ratio and is multiplied before dividing in long arithmetic.
            // A 1200 × 800 picture gives 5 760 000 × 800 / 1200 = 3 840 000 EMU (about 10.7 cm).
            using (MemoryStream ms = new MemoryStream(bajty))
            using (System.Drawing.Image img = System.Drawing.Image.FromStream(ms))
                wys = szer * img.Height / img.Width;

            MainDocumentPart mainPart = doc.MainDocumentPart;
            // Stored as a PNG part, matching the PNG data inside the .bmp file.
            ImagePart imagePart = mainPart.AddImagePart(ImagePartType.Png);
            using (MemoryStream ms = new MemoryStream(bajty))
                imagePart.FeedData(ms);
            // The relationship Id links the Blip below to this image part.
            string relId = mainPart.GetIdOfPart(imagePart);
            // Gives each drawing in the document its own Id and name.
            nrObrazka++;

            W.Drawing rysunek = new W.Drawing(
                new DW.Inline(
                    new DW.Extent { Cx = szer, Cy = wys },
                    new DW.EffectExtent { LeftEdge = 0L, TopEdge = 0L, RightEdge = 0L, BottomEdge = 0L },
                    new DW.DocProperties { Id = nrObrazka, Name = "Obraz " + nrObrazka },
                    new DW.NonVisualGraphicFrameDrawingProperties(new A.GraphicFrameLocks { NoChangeAspect = true }),
                    new A.Graphic(new A.GraphicData(
                        new PIC.Picture(
                            new PIC.NonVisualPictureProperties(
                                new PIC.NonVisualDrawingProperties { Id = 0U, Name = "Obraz" + nrObrazka + ".png" },
                                new PIC.NonVisualPictureDrawingProperties()),
                            new PIC.BlipFill(new A.Blip { Embed = relId }, new A.Stretch(new A.FillRectangle())),
                            new PIC.ShapeProperties(
                                new A.Transform2D(new A.Offset { X = 0L, Y = 0L }, new A.Extents { Cx = szer, Cy = wys }),
                                new A.PresetGeometry(new A.AdjustValueList()) { Preset = A.ShapeTypeValues.Rectangle })))
                    { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" }))
                { DistanceFromTop = 0U, DistanceFromBottom = 0U, DistanceFromLeft = 0U, DistanceFromRight = 0U });

            // KeepNext keeps the picture on the same page as its caption. The caption below is
            // centred and 9 pt (18 half-points).
            body.Append(new W.Paragraph(new W.ParagraphProperties(new W.KeepNext(), new W.Justification { Val = W.JustificationValues.Center }),
                                        new W.Run(rysunek)));
            body.Append(new W.Paragraph(new W.ParagraphProperties(new W.Justification { Val = W.JustificationValues.Center }),
                                        Tekst(podpis, false, 18)));
        }
        #endregion
    }
}
