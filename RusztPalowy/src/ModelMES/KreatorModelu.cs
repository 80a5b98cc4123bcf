/*
 * Builds a three-dimensional bar model of a pile foundation: a knot grid for the plate or cap at Z
 * = 0, knot chains running down each pile, bar cross sections, supports and local bar axes. The
 * first constructor derives it from the pile layout: it merges rows that share a Y, lays out X
 * stations, creates real and fake knot rows, then cross bars, pile chains, sections, a
 * quadrilateral mesh and corner points. The second constructor reads ready knots and bars from
 * BCdata. Each step appends to the public collections, to UP.fundPlate and to each Pal and
 * RzadPali, and advances shared ID and Nr counters grouped in blocks of 1000. AddSupports and
 * AddSupports_BC need the pile knot lists that a constructor has filled.
 */
using RusztPalowy.Grunt;
using RusztPalowy.Podpora;
using System.Collections.Generic;
using LC_CDM;
using System.Linq;
using LC_Matrix;
using System;
using System.Windows.Media.Media3D;
using System.Windows;
using System.Text;
using System.Collections.ObjectModel;
using Point3D = System.Windows.Media.Media3D.Point3D;

namespace RusztPalowy.ModelMES
{
    [Serializable]
    public class KreatorModelu
    {
        #region Zmienne Lokalne

        /// <summary>
        /// One entry per knot column of the plate, holding only that column's structural cross
        /// bars. Columns whose bars are all fake are skipped, so an index here is not the knot
        /// column index. AddCrossSections and GiveWidthsOfCrossSectionsOfCrossBars walk this list
        /// in the same order, which keeps widths and columns aligned.
        /// </summary>
        public List<KolekcjaPretow3D> KolPretowPoprzecznychKonstr;

        /// <summary>
        /// Centre of the axis-aligned box around every point in _kolPunktowWezlow.
        /// ConvertCDMpktToPoint3D subtracts its X and Y, so it has to be set before
        /// CalculateBars3DVectors runs.
        /// </summary>
        public CDMPunkt pktSrBrylyUN;
        /// <summary>
        /// Filled by CalculateListOfCornerPointsOfFundPlate in the order LD, LG, PG, PD, which
        /// walks round the outline instead of listing the left side and then the right.
        /// </summary>
        public CDMKolekcjaPunktow _kolPunktowSkrajnychPomostu;

        /// <summary>
        /// Only CalculateListOfAllOuterPointsOfFundPlate fills this list; it stays null otherwise.
        /// </summary>
        public List<Wezel3D> ListaWezlowPoObwodziePomostu;

        /// <summary>
        /// In the first constructor the four corners come from
        /// CalculateListOfCornerPointsOfFundPlate. The BC constructor has a single knot row, so it
        /// sets LG equal to LD and PG equal to PD.
        /// </summary>
        public CDMPunkt pktLD; //punkt LEWY DOLNY
        public CDMPunkt pktLG; //punkt LEWY GORNY
        public CDMPunkt pktPD; //punkt PRAWY DOLNY
        public CDMPunkt pktPG; //punkt PRAWY GORNY

        // - Elementy skończone podłużnej części pomostu -
        public KolekcjaES KolES;

        // - zmienne tymczasowe -
        int spodziewanaLiczbaES;
        /// <summary>
        /// Block size for Nr numbering. Every plate knot row starts at a new multiple, and cross
        /// bars, pile knots and pile bars round up to the next multiple before continuing. For
        /// example, a last bar Nr of 5003 gives (5003 / 1000 + 1) * 1000 = 6000 as the next
        /// starting number.
        /// </summary>
        private const int deltaNrPretowPali = 1000;

        //
        // Struktury
        //

        [Serializable]
        public struct wektoryPreta
        {
            /// <summary>
            /// vx is the end-minus-start vector of the bar in the WPF frame, so its length equals
            /// the bar length. vy and vz come from cross products in CalculateBars3DVectors and are
            /// not normalized either.
            /// </summary>
            public Vector3D vx;
            public Vector3D vy;
            public Vector3D vz;
        }

        //
        // Zmienne
        //

        // wykorzystywany w CalculateBars3DVectors
        public Dictionary<int, wektoryPreta> ListaWektorowPreta;

        // sa wykorzystaywane do kreacji plyty fundamentowej w odniesieniu do konstrukcji typu palowego
        private ObservableCollection<RzadPali> rows_mF_tsY;
        /// <summary>
        /// Each of the three lists stays null unless its part has rows sharing a Y. Every reader
        /// then falls back to the matching row list of setOfPiles using the same ?: pattern.
        /// </summary>
        private ObservableCollection<RzadPali> rows_cL_tsY;
        private ObservableCollection<RzadPali> rows_cP_tsY;
        /// <summary>
        /// Maps the name a pile receives in a merged row back to its former name, so
        /// CreateKnotsAndBarsOfPiles can find the pile in setOfPiles.listOfPiles. It is set to null
        /// when no part had rows to merge.
        /// </summary>
        private Dictionary<string, string> pilesNames;

        // kolekcje wezlow
        public KolekcjaWezlow3D KolWezlowAll = new KolekcjaWezlow3D();
        /// <summary>
        /// Structural knots only: every knot of a construction row and of a pile, plus the fake-row
        /// knots whose ID is "k". KolWezlowAll also holds the remaining fake knots.
        /// </summary>
        public KolekcjaWezlow3D KolWezlowKonstr = new KolekcjaWezlow3D();
        /// <summary>
        /// Keyed by pile name, which is the merged name when rows were merged. Each value is the
        /// plate knot where that pile's chain starts; the entries are collected while plate knots
        /// are created and consumed by the pile generators.
        /// </summary>
        public Dictionary<string, Wezel3D> KolWezlowStartowychPali = new Dictionary<string, Wezel3D>();
        /// <summary>
        /// One knot row per Y, sorted by Y once all rows exist. Every mF row takes one knot per X
        /// station, so all rows have equal length and a column index j means the same X station in
        /// each row.
        /// </summary>
        public List<KolekcjaWezlow3D> KolWezlowFundWRzedach = new List<KolekcjaWezlow3D>();
        /// <summary>
        /// Rows of the cL and cP parts, also sorted by Y. They are shorter than mF rows because
        /// each covers only the X stations on its own side of its edge station.
        /// </summary>
        public List<KolekcjaWezlow3D> KolWezlowFundWRzedach_cL = new List<KolekcjaWezlow3D>();
        public List<KolekcjaWezlow3D> KolWezlowFundWRzedach_cP = new List<KolekcjaWezlow3D>();

        // kolekcje pretow
        public KolekcjaPretow3D KolPretowAll = new KolekcjaPretow3D();
        /// <summary>
        /// Structural bars. KolPretowAll minus this collection is the set of fake bars, which
        /// AddCrossSections gives a minimal section.
        /// </summary>
        public KolekcjaPretow3D KolPretowKonstr = new KolekcjaPretow3D();
        /// <summary>
        /// Keyed by the nr of each construction row and holding that row's longitudinal bars. Fake
        /// rows get no entry, so lookups by row nr in AddCrossSections match only real rows.
        /// </summary>
        public Dictionary<int, KolekcjaPretow3D> KolPretowKonstrPodlFundWRzedach = new Dictionary<int, KolekcjaPretow3D>();

        // podpory i przekroje
        public KolekcjaPodpor KolPodpor = new KolekcjaPodpor();
        /// <summary>
        /// Replaced by the result of FO.DeepClone(KolPodpor) at the end of AddSupports and
        /// AddSupports_BC.
        /// </summary>
        public KolekcjaPodpor KolPodpor_kopia = new KolekcjaPodpor();
        public KolekcjaPrzekrojow KolPrzekrojow = new KolekcjaPrzekrojow();

        /// <summary>
        /// Every knot point created, plate and pile alike. SetMidPointOf3DStructure and the
        /// non-mesh branch of CalculateListOfCornerPointsOfFundPlate read it.
        /// </summary>
        public CDMKolekcjaPunktow _kolPunktowWezlow = new CDMKolekcjaPunktow();

        #endregion

        #region Kreator

        /// <summary>
        /// The steps run in a fixed order because each reads what an earlier one wrote. Cross bars
        /// continue numbering from the last longitudinal bar, and pile chains start from the start
        /// knots recorded during plate creation. Row data gathers the pile knots and bars, and the
        /// corner points read the mesh.
        /// </summary>
        public KreatorModelu(UstrojPalowy UP, UkladPali setOfPiles)
        {

            // Must come first: it sets rows_*_tsY and pilesNames, which every later step checks to
            // choose between merged rows and the original rows.
            VerifyIfthereAreRowsWithTheSameYAndInitializeLists(setOfPiles);

            CreateAllKnotsAndBarsOfFundPlate(UP, setOfPiles);

            // Reads the sorted KolWezlowFundWRzedach lists and the last bar in KolPretowAll, and
            // sets spodziewanaLiczbaES for the mesh check.
            CreateAllCrossBarsOfFundPlate(UP, setOfPiles);

            // Continues ID and Nr from the last knot and bar created so far, and needs
            // KolWezlowStartowychPali, which was filled while plate knots were added.
            CreateKnotsAndBarsOfPiles(UP, setOfPiles);

            // Gathers each pile's MESknots and MESbars, so it can only follow pile creation.
            AddMESdataToRows(UP, setOfPiles);

            AddCrossSections(UP, setOfPiles);

            // Must precede CalculateBars3DVectors, which shifts every point by pktSrBrylyUN.
            SetMidPointOf3DStructure();

            SetFiniteElementsMeshOfFundPlate(UP);

            // Reads KolES, so the mesh has to exist before this call.
            CalculateListOfCornerPointsOfFundPlate(byMESmesh: true);
            
            CalculateBars3DVectors();
        }

        /// <summary>
        /// knotID and barID run through both creation steps by reference, so IDs stay unique across
        /// cap and piles. dx from the cap step shifts the pile knots into the same X frame.
        /// </summary>
        public KreatorModelu(BestCADdata BCdata, UstrojPalowy UP, UkladPali setOfPiles)
        {
            int knotID = 0;
            int barID = 0;
            double dx = 0.0;

            CreateKnotsBarsOfCap_BC(BCdata, UP, setOfPiles, ref knotID, ref barID, ref dx);

            CreateKnotsAndBarsOfPiles_BC(BCdata, UP, setOfPiles, dx, ref knotID, ref barID);

            AddMESdataToRows(UP, setOfPiles);

            AddCrossSections_BC(BCdata, UP, setOfPiles);

            SetMidPointOf3DStructure();

            CalculateBars3DVectors();

            // BC data yields one cap row at a single Y, so the left pair of corners coincides, as
            // does the right pair.
            pktLD = KolWezlowFundWRzedach[0].listaWezlow3D[0].pkt;
            pktLG = pktLD;

            pktPG = KolWezlowFundWRzedach[0].listaWezlow3D.Last().pkt;
            pktPD = pktPG;
        }

        #endregion

        #region Preparatory Methods

        /// <summary>
        /// Runs the same-Y check on the mF, cL and cP row lists. Where rows share a Y, it stores
        /// merged rows in the matching rows_*_tsY field; otherwise that field stays null.
        /// pilesNames is created first because CreateNewTempRows adds to it, and it is set back to
        /// null when none of the three parts needed merging.
        /// </summary>
        private void VerifyIfthereAreRowsWithTheSameYAndInitializeLists(UkladPali setOfPiles)
        {
            Dictionary<double, List<RzadPali>> tstRows_mF = null;
            pilesNames = new Dictionary<string, string>();

            bool thereAreRowsWithSameY = setOfPiles.CheckIfThereAreRowsWithTheSameY(setOfPiles.rowsOfPiles_mF, out tstRows_mF);

            if (thereAreRowsWithSameY)
            {
                rows_mF_tsY = CreateNewTempRows(tstRows_mF);
            }

            Dictionary<double, List<RzadPali>> tstRows_cL = null;

            bool thereAreRowsWithSameY_cL = setOfPiles.CheckIfThereAreRowsWithTheSameY(setOfPiles.rowsOfPiles_cL, out tstRows_cL);

            if (thereAreRowsWithSameY_cL)
            {
                rows_cL_tsY = CreateNewTempRows(tstRows_cL);
            }

            Dictionary<double, List<RzadPali>> tstRows_cP = null;

            bool thereAreRowsWithSameY_cP = setOfPiles.CheckIfThereAreRowsWithTheSameY(setOfPiles.rowsOfPiles_cP, out tstRows_cP);

            if (thereAreRowsWithSameY_cP)
            {
                rows_cP_tsY = CreateNewTempRows(tstRows_cP);
            }

            if(!thereAreRowsWithSameY && ! thereAreRowsWithSameY_cL && ! thereAreRowsWithSameY_cP)
            {
                pilesNames = null;
            }
        }

        /// <summary>
        /// Turns groups of rows keyed by Y into one row per key. A group of one is copied as is. A
        /// larger group becomes a copy of its first row plus copies of the other rows' piles, takes
        /// the smallest row nr and renumbers its piles. For example, rows 2 and 5 at one Y with 2
        /// and 3 piles give row 2 with piles "2-1" to "2-5", and pilesNames maps each new name to
        /// the old one.
        /// </summary>
        private ObservableCollection<RzadPali> CreateNewTempRows(Dictionary<double, List<RzadPali>> rows)
        {
            ObservableCollection<RzadPali> temp = new ObservableCollection<RzadPali>();

            foreach (KeyValuePair<double, List<RzadPali>> pair in rows)
            {
                if (pair.Value.Count == 1)
                {
                    RzadPali rr = new RzadPali(pair.Value[0]);

                    temp.Add(rr);
                }
                else
                {
                    // Start value for finding the smallest nr within the group.
                    int tstRowNr = 1000000;
                    RzadPali rr = null;

                    for (int i = 0; i < pair.Value.Count; i++)
                    {
                        if (i == 0)
                        {
                            rr = new RzadPali(pair.Value[0]);
                        }
                        else
                        {
                            foreach (Pal p in pair.Value[i].piles)
                            {
                                // Piles of the second and later rows are copied with new Pal(p,
                                // true) before they join the merged row.
                                Pal pt = new Pal(p, true);

                                rr.piles.Add(pt);
                            }
                        }

                        if (pair.Value[i].nr < tstRowNr)
                        {
                            tstRowNr = pair.Value[i].nr;
                        }
                    }

                    rr.nr = tstRowNr;
                    // Recounted after merging because piles of several rows now sit in one list.
                    rr.nrOfPiles = rr.piles.Count;

                    int counter = 1;

                    foreach (Pal p in rr.piles)
                    {
                        string pOldName = p.name;

                        p.rowNr = tstRowNr;
                        p.nrInRow = counter;
                        // New names follow the "row-position" form that GivePointName matches
                        // through the row prefix.
                        p.name = Convert.ToString(tstRowNr + "-" + counter);

                        // Dictionary.Add throws if the same new name already exists in pilesNames.
                        pilesNames.Add(p.name, pOldName);

                        counter++;
                    }

                    temp.Add(rr);
                }
            }

            return temp;
        }

        #endregion

        #region Creating Points of Knots of Fund Plate

        /// <summary>
        /// Computes the X stations once, then creates knot rows that all reuse them. Construction
        /// rows go at each pile row's Y; fake rows go at Y = 0, at Y = fundPlate.B and wherever
        /// rows are further apart than maxES. Each row also gets longitudinal bars. knotId, barId
        /// and nrOfTheRow pass through every call by reference, so IDs stay unique and each row
        /// starts a new Nr block. Finally each row list is sorted by Y, so real and fake rows
        /// interleave.
        /// </summary>
        private void CreateAllKnotsAndBarsOfFundPlate(UstrojPalowy UP, UkladPali setOfPiles)
        {
            #region Wyznaczenie punktów rod. LC_CDM wszystkich wezlow pomostu

            // wyznaczenie współrzędnych (X,Y) wszystkich węzłów tworzących pomost fundamentowy
            CDMKolekcjaPunktow kp = CalculatePointsOfKnotsOfFundPlate(UP, setOfPiles);

            #endregion

            #region Create all knots and longitudinal bars of plate

            // tworzenie wezlow oraz pretow przeważnie na kierunku X (wzdłuż pomostu)
            int knotId = 0;
            int barId = 0;
            // The first row's knots get Nr 1000, 1001 and so on. Each later row, real or fake,
            // starts 1000 higher in creation order, which differs from the final Y order.
            int nrOfTheRow = deltaNrPretowPali;

            // Merged rows replace the original ones only when
            // VerifyIfthereAreRowsWithTheSameYAndInitializeLists built them.
            ObservableCollection<RzadPali> usedRows = rows_mF_tsY != null ? rows_mF_tsY : setOfPiles.rowsOfPiles_mF;
            ObservableCollection<RzadPali> usedRows_cL = rows_cL_tsY != null ? rows_cL_tsY : setOfPiles.rowsOfPiles_cL;
            ObservableCollection<RzadPali> usedRows_cP = rows_cP_tsY != null ? rows_cP_tsY : setOfPiles.rowsOfPiles_cP;

            AddConstructionRowsOfKnotsAndBars(usedRows, UP, setOfPiles, kp, ref knotId, ref barId, ref nrOfTheRow, CzescFund.mF);

            if (UP.fundPlate.fundType == TypFund.ceowy)
            {
                if (setOfPiles.rowsOfPiles_cL != null)
                {
                    // cL and cP rows receive fundPlate.B as a Y offset, so their knots lie beyond
                    // the mF rows.
                    AddConstructionRowsOfKnotsAndBars(usedRows_cL, UP, setOfPiles, kp, ref knotId, ref barId, ref nrOfTheRow, CzescFund.cL, UP.fundPlate.B);
                }

                if (setOfPiles.rowsOfPiles_cP != null)
                {
                    AddConstructionRowsOfKnotsAndBars(usedRows_cP, UP, setOfPiles, kp, ref knotId, ref barId, ref nrOfTheRow, CzescFund.cP, UP.fundPlate.B);
                }
            }

            // Y list for the mF part: "f" points at Y = 0 and Y = fundPlate.B, with a "k" point at
            // each row's Y between them.
            CDMKolekcjaPunktow kpTemp = GiveYofRows(usedRows, UP.fundPlate.B);

            // Adds "f" Y values between neighbours further apart than maxES.
            // AddFakeRowsOfKnotsAndBars then builds rows only at the "f" Y values, including the
            // two edge values.
            InsertFakeMidPoints(kpTemp, UP.fundPlate.maxES, false, false);

            AddFakeRowsOfKnotsAndBars(kpTemp, UP, setOfPiles, kp, ref knotId, ref barId, ref nrOfTheRow, CzescFund.mF);

            if (UP.fundPlate.fundType == TypFund.ceowy)
            {
                if (setOfPiles.rowsOfPiles_cL != null)
                {
                    // Here the Y values run from fundPlate.B to fundPlate.B plus cL_B. The first
                    // one, equal to fundPlate.B, is removed inside InsertFakeMidPoints because the
                    // last mF row already sits at that Y.
                    kpTemp = GiveYofRows(usedRows_cL, UP.fundPlate.cL_B, UP.fundPlate.B);

                    InsertFakeMidPoints(kpTemp, UP.fundPlate.maxES, false, true);

                    AddFakeRowsOfKnotsAndBars(kpTemp, UP, setOfPiles, kp, ref knotId, ref barId, ref nrOfTheRow, CzescFund.cL);
                }

                if (setOfPiles.rowsOfPiles_cP != null)
                {
                    kpTemp = GiveYofRows(usedRows_cP, UP.fundPlate.cP_B, UP.fundPlate.B);

                    InsertFakeMidPoints(kpTemp, UP.fundPlate.maxES, false, true);

                    AddFakeRowsOfKnotsAndBars(kpTemp, UP, setOfPiles, kp, ref knotId, ref barId, ref nrOfTheRow, CzescFund.cP);
                }
            }

            // Sorting by the first knot's Y puts the fake edge and in-between rows into their
            // places among the construction rows; Nr values keep their creation order.
            KolWezlowFundWRzedach = KolWezlowFundWRzedach.OrderBy(a => a.listaWezlow3D[0].pkt.Y).ToList();

            if (UP.fundPlate.fundType == TypFund.ceowy)
            {
                KolWezlowFundWRzedach_cL = KolWezlowFundWRzedach_cL.OrderBy(a => a.listaWezlow3D[0].pkt.Y).ToList();
                KolWezlowFundWRzedach_cP = KolWezlowFundWRzedach_cP.OrderBy(a => a.listaWezlow3D[0].pkt.Y).ToList();
            }

            #endregion

        }

        /// <summary>
        /// Creates one knot row per pile row at that row's Y, shifted in X by Y /
        /// tan(fundAngleRad), then bars between neighbouring knots. mF rows take every X station.
        /// cL rows take stations from the start up to the first one tagged "cL", and cP rows take
        /// stations from the first one tagged "cP" to the end. Each row uses its own Nr block
        /// starting at nrOfTheRow.
        /// </summary>
        private void AddConstructionRowsOfKnotsAndBars(ObservableCollection<RzadPali> rows, UstrojPalowy UP, UkladPali setOfPiles, CDMKolekcjaPunktow kp,
            ref int knotId, ref int barId, ref int nrOfTheRow, CzescFund fundPart, double dYcPart = 0.0)
        {
            // dla wspolrzednej Y ~ jest zawsze taka sama dla wszystkich wezlow podstawy (dla fundamentu reprezentowanego za pomoca prostokata)
            int nrOfTheRowLocal;

            // knot holds a RzadPali row here, and its Y and nr drive the knot positions and the
            // bar dictionary key.
            foreach (RzadPali knot in rows) // pętla określająca jakie są współrzędne Y (jak gęsto ułożone są kolumny prętów)
            {
                nrOfTheRowLocal = nrOfTheRow;

                // definicja nowej KolWezlowstr
                KolekcjaWezlow3D KolWezTym = new KolekcjaWezlow3D();

                double dX;

                if (fundPart == CzescFund.mF)
                {
                    // Example: a fundAngleRad of 60 degrees and a row Y of 3 give dX = 3 / 1.732 ≈
                    // 1.732, so every knot of that row moves 1.732 in X and the columns stay
                    // parallel to the skewed edge.
                    dX = knot.Y / Math.Tan(UP.fundPlate.fundAngleRad);

                    foreach (CDMPunkt d in kp.listaPkt) // pętla wyliczająca przeniesienia każdego węzła (przesunięcie co do X)
                    {
                        AddSingleKnot(false, d, knot, dX, UP, setOfPiles, KolWezTym, ref knotId, ref nrOfTheRowLocal);
                    }

                    KolWezlowFundWRzedach.Add(KolWezTym);
                }
                else
                {
                    // c-part row Y values get fundPlate.B added both here and in the knot Y
                    // through dYcPart, so the shift matches the position beyond the mF rows.
                    dX = (knot.Y + UP.fundPlate.B) / Math.Tan(UP.fundPlate.fundAngleRad);

                    if (fundPart == CzescFund.cL)
                    {
                        string edgeId = "cL";

                        foreach (CDMPunkt d in kp.listaPkt) // pętla wyliczająca przeniesienia każdego węzła (przesunięcie co do X)
                        {
                            // The station carrying "cL" becomes the last knot of the row, named
                            // "cL", and the loop stops there.
                            string t = PointContainsID(d, edgeId) ? edgeId : null;

                            AddSingleKnot(false, d, knot, dX, UP, setOfPiles, KolWezTym, ref knotId, ref nrOfTheRowLocal, 0.0, dYcPart, t);

                            if (t != null)
                            {
                                break;
                            }
                        }


                        KolWezlowFundWRzedach_cL.Add(KolWezTym);
                    }
                    else
                    {
                        string edgeId = "cP";
                        string t;
                        bool found = false;

                        // The first station tagged "cP" gets that name. It and every station after
                        // it become knots, with t set to null after the first.
                        foreach (CDMPunkt d in kp.listaPkt)
                        {
                            if (!found)
                            {
                                if (PointContainsID(d, edgeId))
                                {
                                    t = edgeId;
                                    found = true;
                                }
                                else
                                {
                                    t = null;
                                }
                            }
                            else
                            {
                                t = null;
                            }

                            if (found)
                            {
                                AddSingleKnot(false, d, knot, dX, UP, setOfPiles, KolWezTym, ref knotId, ref nrOfTheRowLocal, 0.0, dYcPart, t);
                            }
                        }

                        KolWezlowFundWRzedach_cP.Add(KolWezTym);
                    }
                }

                // - TWORZENIG PRETOW GLUWNYCH -
                // - LONGITUDINAL BARS CREATING -

                nrOfTheRow += deltaNrPretowPali;

                // Dictionary.Add throws if two construction rows share a nr. This applies across
                // mF, cL and cP rows, since all go into the same dictionary.
                KolPretowKonstrPodlFundWRzedach.Add(knot.nr, new KolekcjaPretow3D());

                // n knots give n − 1 bars, each joining knot i to knot i + 1.
                for (int i = 0; i < KolWezTym.Count - 1; i++)
                {
                    AddSingleLongitudinalBar(false, KolWezTym, i, UP, setOfPiles, knot, ref barId);
                }
            }
        }

        /// <summary>
        /// Builds knot rows only for the "f" Y values in kpPom, using the same X stations and skew
        /// shift as the construction rows. Knots at stations whose ID is not "f" become "k" knots
        /// and count as structural; those at "f" stations remain fake. All bars of these rows are
        /// fake bars.
        /// </summary>
        private void AddFakeRowsOfKnotsAndBars(CDMKolekcjaPunktow kpPom, UstrojPalowy UP, UkladPali setOfPiles, CDMKolekcjaPunktow kp,
            ref int knotId, ref int barId, ref int nrOfTheRow, CzescFund fundPart)
        {

            // dodawanie 'fikcyjnych wezlow' tam gdzie są odległości pomiędzy węzłami większe niż jYmax

            foreach (CDMPunkt node in kpPom)
            {
                if (node.ID == "f")
                {
                    KolekcjaWezlow3D KolWezTym = new KolekcjaWezlow3D();

                    int nrOfTheRowLocal = nrOfTheRow;

                    // Unlike construction cL and cP rows, node.Y already includes the fundPlate.B
                    // offset from GiveYofRows, so no further offset is passed.
                    double dX = node.Y / Math.Tan(UP.fundPlate.fundAngleRad);

                    if (fundPart == CzescFund.mF)
                    {
                        foreach (CDMPunkt d in kp.listaPkt)
                        {
                            AddSingleKnot(true, d, null, dX, UP, setOfPiles, KolWezTym, ref knotId, ref nrOfTheRowLocal, node.Y);
                        }

                        KolWezlowFundWRzedach.Add(KolWezTym);
                    }
                    else
                    {
                        if (fundPart == CzescFund.cL)
                        {
                            string edgeId = "cL";

                            foreach (CDMPunkt d in kp.listaPkt) // pętla wyliczająca przeniesienia każdego węzła (przesunięcie co do X)
                            {
                                string t = PointContainsID(d, edgeId) ? edgeId : null;

                                AddSingleKnot(true, d, null, dX, UP, setOfPiles, KolWezTym, ref knotId, ref nrOfTheRowLocal, node.Y, 0.0, t);

                                if (t != null)
                                {
                                    break;
                                }
                            }


                            KolWezlowFundWRzedach_cL.Add(KolWezTym);
                        }
                        else
                        {
                            string edgeId = "cP";
                            string t;
                            bool found = false;

                            foreach (CDMPunkt d in kp.listaPkt)
                            {
                                if (!found)
                                {
                                    if (PointContainsID(d, edgeId))
                                    {
                                        t = edgeId;
                                        found = true;
                                    }
                                    else
                                    {
                                        t = null;
                                    }
                                }
                                else
                                {
                                    t = null;
                                }

                                if (found)
                                {
                                    AddSingleKnot(true, d, null, dX, UP, setOfPiles, KolWezTym, ref knotId, ref nrOfTheRowLocal, node.Y, 0.0, t);
                                }
                            }

                            KolWezlowFundWRzedach_cP.Add(KolWezTym);
                        }
                    }


                    // Fake rows also consume a full Nr block.
                    nrOfTheRow += deltaNrPretowPali;

                    for (int i = 0; i < KolWezTym.Count - 1; i++)
                    {
                        AddSingleLongitudinalBar(true, KolWezTym, i, UP, setOfPiles, null, ref barId);
                    }
                }
            }
        }

        /// <summary>
        /// Creates one plate knot and files it into the collections that match its role. For
        /// construction rows the ID is cName, or a pile name, "f" or "k" from GivePointName, and Y
        /// is row.Y plus dYcPart. For fake rows the ID is cName, "f" or "k", and Y is Yfake.
        /// </summary>
        private void AddSingleKnot(bool fakeKnots, CDMPunkt pkt, RzadPali row, double dX, UstrojPalowy UP, UkladPali setOfPiles, KolekcjaWezlow3D kolWezTym,
            ref int knotId, ref int knotNr, double Yfake = 0.0, double dYcPart = 0.0, string cName = null)
        {
            string ID;
            bool isKnot;

            CDMPunkt newKnot;

            if (!fakeKnots)
            {
                if (cName != null)
                {
                    ID = cName;
                }
                else
                {
                    ID = GivePointName(pkt, row.nr);
                }

                isKnot = true;

                newKnot = new CDMPunkt(ID, pkt.X + dX, row.Y + dYcPart, 0);
            }
            else
            {
                if (cName != null)
                {
                    ID = cName;
                }
                else
                {
                    ID = pkt.ID == "f" ? "f" : "k";
                }

                // Only "k" knots of fake rows are flagged as knots; "f", "cL" and "cP" ones are
                // not.
                isKnot = ID == "k" ? true : false;

                newKnot = new CDMPunkt(ID, pkt.X + dX, Yfake);
            }

            Wezel3D tmpKnt = new Wezel3D(knotId, knotNr, newKnot, ID, isKnot);

            KolWezlowAll.Add(tmpKnt);

            // Construction-row knots are structural whatever their ID, including "f" ones, while
            // fake-row knots count only when their ID is "k".
            if (!fakeKnots || ID == "k")
            {
                KolWezlowKonstr.Add(tmpKnt);

                UP.fundPlate.MESknots[setOfPiles.nr].Add(tmpKnt);
            }

            if (fakeKnots)
            {
                if (ID == "f" || ID == cName)
                {
                    UP.fundPlate.MESknots_fake[setOfPiles.nr].Add(tmpKnt);
                }
            }

            if (!fakeKnots)
            {
                // Any other ID was taken by GivePointName from a station's pile names, so the knot
                // becomes that pile's start. Dictionary.Add throws if the same name arrives twice.
                if (ID != "k" && ID != "f" && ID != cName)
                {
                    KolWezlowStartowychPali.Add(ID, tmpKnt);
                }
            }

            kolWezTym.Add(tmpKnt);

            _kolPunktowWezlow.Add(newKnot);

            // knotId runs across the whole model, while knotNr is the caller's row-local counter
            // passed by reference.
            knotId++;
            knotNr++;
        }

        /// <summary>
        /// Joins knot i and knot i + 1 of one row. The bar's Nr is the start knot's Nr, so
        /// longitudinal bar numbers follow their row's Nr block. Fake bars go only to KolPretowAll
        /// and MESbars_fake. Real ones are also filed under their row nr, which is why a null row
        /// is passed only for fake bars.
        /// </summary>
        private void AddSingleLongitudinalBar(bool fakeBar, KolekcjaWezlow3D kolWezTym, int i, UstrojPalowy UP, UkladPali setOfPiles, RzadPali row, ref int barId)
        {
            Wezel3D nr1 = kolWezTym.listaWezlow3D[i];
            Wezel3D nr2 = kolWezTym.listaWezlow3D[i + 1];

            TypPreta typ = fakeBar ? TypPreta.fake : TypPreta.oczep_podl;

            Pret3D nrPret = new Pret3D(barId, nr1.Nr, nr1, nr2, typ, false);

            KolPretowAll.Add(nrPret);

            if (!fakeBar)
            {
                KolPretowKonstr.Add(nrPret);

                KolPretowKonstrPodlFundWRzedach[row.nr].Add(nrPret);

                UP.fundPlate.MESbars[setOfPiles.nr].Add(nrPret);
            }
            else
            {
                UP.fundPlate.MESbars_fake[setOfPiles.nr].Add(nrPret);
            }

            barId++;
        }

        /// <summary>
        /// Creates one chain of cross bars per X column, joining knot j of each sorted mF row to
        /// knot j of the next. The chain then continues into the cL rows for the first columns and
        /// into the cP rows for the last ones. Bar IDs continue after the last longitudinal bar,
        /// and Nr starts at the next block. It also records spodziewanaLiczbaES, the element count
        /// the mesh step checks against.
        /// </summary>
        private void CreateAllCrossBarsOfFundPlate(UstrojPalowy UP, UkladPali setOfPiles)
        {
            KolPretowPoprzecznychKonstr = new List<KolekcjaPretow3D>();

            // All mF rows have the same length, so the first row gives the column count. After
            // sorting, that row lies at the lowest Y, and the Opis of its knots decides each
            // column's bar type.
            int numberOfCols = KolWezlowFundWRzedach[0].listaWezlow3D.Count;
            KolekcjaWezlow3D usedRow = KolWezlowFundWRzedach[0];

            Pret3D lastBar = KolPretowAll.listaPretow3D.Last();
            int nrPrID = lastBar.ID + 1;
            int nrPret = (lastBar.Nr / deltaNrPretowPali + 1) * deltaNrPretowPali;

            // only for cP
            int index2 = 0;

            for (int j = 0; j < numberOfCols; j++)
            {

                KolekcjaPretow3D cols = new KolekcjaPretow3D();
                Wezel3D Win = usedRow.listaWezlow3D[j];
                // A column is fake when its knot in that first row has Opis "f".
                TypPreta typ = Win.Opis == "f" ? TypPreta.fake : TypPreta.oczep_pop;

                for (int i = 0; i < KolWezlowFundWRzedach.Count - 1; i++)
                {
                    // The arguments go as (j, i) into parameters named (i, j), so inside
                    // AddSingleBarInColumn i is the column and j is the row.
                    AddSingleBarInColumn(UP, setOfPiles, KolWezlowFundWRzedach, cols, Win, typ, j, i, ref nrPrID, ref nrPret);
                }

                if (UP.fundPlate.fundType == TypFund.ceowy)
                {
                    // cL rows start at column 0 and hold index11 knots, so only columns below
                    // index11 continue into them.
                    int index11 = KolWezlowFundWRzedach_cL[0].listaWezlow3D.Count;

                    if (j < index11)
                    {
                        string cName;
                        TypPreta cTyp;

                        // The last cL column ends at the station named "cL", and its bars are made
                        // fake.
                        if (j == index11 - 1)
                        {
                            cName = "f";
                            cTyp = TypPreta.fake;
                        }
                        else
                        {
                            cName = Win.Opis;
                            cTyp = typ;
                        }

                        for (int i = 0; i < KolWezlowFundWRzedach_cL.Count; i++)
                        {
                            Wezel3D Wi, Wj;

                            if (i == 0)
                            {
                                // The first bar of each c-part chain starts at the last mF row,
                                // which after sorting is the row at the greatest mF Y.
                                Wi = KolWezlowFundWRzedach.Last().listaWezlow3D[j];
                                Wj = KolWezlowFundWRzedach_cL[i].listaWezlow3D[j];
                            }
                            else
                            {
                                Wi = KolWezlowFundWRzedach_cL[i - 1].listaWezlow3D[j];
                                Wj = KolWezlowFundWRzedach_cL[i].listaWezlow3D[j];
                            }

                            AddSingleBarInColumnInCpart(UP, setOfPiles, cols, Wi, Wj, cName, cTyp,  ref nrPrID, ref nrPret);
                        }

                    }

                    // cP rows hold the last columns of the mF rows. Example: 10 knots per mF row
                    // and 4 per cP row give index22 = 6, so columns 6 to 9 continue into the cP
                    // rows, and column 6, at the "cP" station, is fake.
                    int index22 = KolWezlowFundWRzedach[0].listaWezlow3D.Count - KolWezlowFundWRzedach_cP[0].listaWezlow3D.Count;

                    if (j >= index22)
                    {
                        string cName;
                        TypPreta cTyp;

                        if (j == index22)
                        {
                            cName = "f";
                            cTyp = TypPreta.fake;
                        }
                        else
                        {
                            cName = Win.Opis;
                            cTyp = typ;
                        }

                        for (int i = 0; i < KolWezlowFundWRzedach_cP.Count; i++)
                        {
                            Wezel3D Wi, Wj;

                            if (i == 0)
                            {
                                Wi = KolWezlowFundWRzedach.Last().listaWezlow3D[j];
                                // index2 counts columns from the start of the cP rows, translating
                                // mF column j into the cP row position j − index22.
                                Wj = KolWezlowFundWRzedach_cP[i].listaWezlow3D[index2];
                            }
                            else
                            {
                                Wi = KolWezlowFundWRzedach_cP[i - 1].listaWezlow3D[index2];
                                Wj = KolWezlowFundWRzedach_cP[i].listaWezlow3D[index2];
                            }

                            AddSingleBarInColumnInCpart(UP, setOfPiles, cols, Wi, Wj, cName, cTyp, ref nrPrID, ref nrPret);
                        }

                        index2++;
                    }
                }

                // Columns without any structural bar are not kept, so KolPretowPoprzecznychKonstr
                // can have fewer entries than numberOfCols.
                if (cols.listaPretow3D.Count > 0)
                {
                    KolPretowPoprzecznychKonstr.Add(cols);
                }
            }

            // Expected element count for TypFund.czworoboczny: (columns − 1) × (rows − 1); for
            // example, 5 columns and 4 rows give 12. Otherwise, c-part columns minus one are
            // multiplied by their full row count, not one less, because their first strip pairs
            // with the last mF row.
            if (UP.fundPlate.fundType == TypFund.czworoboczny)
            {
                spodziewanaLiczbaES = (numberOfCols - 1) * (KolWezlowFundWRzedach.Count - 1);
            }
            else
            {
                int esMf = (numberOfCols - 1) * (KolWezlowFundWRzedach.Count - 1);
                int esCl = (KolWezlowFundWRzedach_cL[0].listaWezlow3D.Count - 1) * KolWezlowFundWRzedach_cL.Count;
                int esCp = (KolWezlowFundWRzedach_cP[0].listaWezlow3D.Count - 1) * KolWezlowFundWRzedach_cP.Count;

                spodziewanaLiczbaES = esMf + esCl + esCp;
            }

        }

        /// <summary>
        /// Joins row j to row j + 1 at column i. A fake column's bars go to KolPretowAll and
        /// MESbars_fake only; other bars also go to KolPretowKonstr, the column collection and
        /// MESbars.
        /// </summary>
        private void AddSingleBarInColumn(UstrojPalowy UP, UkladPali setOfPiles, List<KolekcjaWezlow3D> KolWezWRzedach, KolekcjaPretow3D kolTym, Wezel3D wez, TypPreta typ, int i, int j,
            ref int barId, ref int barNr)
        {
            Wezel3D nr1 = KolWezWRzedach[j].listaWezlow3D[i];
            Wezel3D nr2 = KolWezWRzedach[j + 1].listaWezlow3D[i];

            Pret3D nPret = new Pret3D(barId, barNr, nr1, nr2, typ);

            KolPretowAll.Add(nPret);

            if (wez.Opis != "f")
            {
                KolPretowKonstr.Add(nPret);
                kolTym.Add(nPret);
                UP.fundPlate.MESbars[setOfPiles.nr].Add(nPret);
            }
            else
            {
                UP.fundPlate.MESbars_fake[setOfPiles.nr].Add(nPret);
            }

            barId++;
            barNr++;
        }

        /// <summary>
        /// Uses the same filing rule as AddSingleBarInColumn, but both knots are given directly and
        /// the fake test is made on the passed opis instead of a knot's Opis.
        /// </summary>
        private void AddSingleBarInColumnInCpart(UstrojPalowy UP, UkladPali setOfPiles, KolekcjaPretow3D kolTym, Wezel3D wez1, Wezel3D wez2, string opis, TypPreta typ,
            ref int barId, ref int barNr)
        {
            Pret3D nPret = new Pret3D(barId, barNr, wez1, wez2, typ);

            KolPretowAll.Add(nPret);

            if (opis != "f")
            {
                KolPretowKonstr.Add(nPret);

                kolTym.Add(nPret);

                UP.fundPlate.MESbars[setOfPiles.nr].Add(nPret);
            }
            else
            {
                UP.fundPlate.MESbars_fake[setOfPiles.nr].Add(nPret);
            }

            barId++;
            barNr++;
        }

        #endregion

        #region Methods Concerning Structure of Fund Plate

        // dla fundamentu poigonalnego - wszystkie 'fikcyjne' punkty węzłowe również są wyliczane
        private CDMKolekcjaPunktow CalculatePointsOfKnotsOfFundPlate(UstrojPalowy UP, UkladPali setOfPiles)
        {
            // Builds the sorted X stations shared by all knot rows, all at Y = 0. These are "f" at
            // X = 0 and X = fundPlate.L, one station per pile X projected back to Y = 0 along the
            // skew, the "cL" and "cP" edge stations, and fake stations from InsertFakeMidPoints.
            // Piles of later rows within dXtoler of an existing station join it through
            // ListaInnychID instead of adding a new one.
            CDMKolekcjaPunktow kp = new CDMKolekcjaPunktow();

            // After projection, two pile X values closer than this share one station.
            double dXtoler = 0.05;

            int num = 0;

            foreach (RzadPali rr in rows_mF_tsY != null ? rows_mF_tsY : setOfPiles.rowsOfPiles_mF)
            {
                // Subtracting Y / tan(fundAngleRad) moves each pile back to Y = 0 along the skewed
                // direction, so piles of different rows on one skewed line land on the same
                // station.
                double dX = rr.Y / Math.Tan(UP.fundPlate.fundAngleRad);

                // pierwszy rząd: punkt na początku pomostu oraz punkty pali tego rzędu
                if (num == 0)
                {
                    CDMPunkt pnta = new CDMPunkt("f", 0, 0);

                    kp.Add(pnta);

                    // dodawanie istniejących 'naturalnych' punktów
                    foreach (Pal p in rr.piles)
                    {
                        // First-row piles are added without the tolerance check and get an empty
                        // ListaInnychID, ready to take the names of matching piles in later rows.
                        CDMPunkt pnt = new CDMPunkt(p.name, Math.Round(p.wspX - dX, 3), 0)
                        {
                            ListaInnychID = new List<string>()
                        };

                        kp.Add(pnt);
                    }
                }
                else
                {
                    foreach (Pal p in rr.piles)
                    {
                        AddPointsOfKnotsInArow(kp, p, dX, dXtoler);
                    }
                }

                num++;
            }

            // Closing station; InsertFakeMidPoints later fills the gap between it and the last
            // pile station.
            CDMPunkt laspnt = new CDMPunkt("f", UP.fundPlate.L, 0);

            kp.Add(laspnt);


            if (UP.fundPlate.fundType == TypFund.ceowy)
            {
                // A c part is added only when its rows exist and both its _B and _L values are
                // non-zero.
                if (setOfPiles.rowsOfPiles_cL != null && UP.fundPlate.cL_B != 0 && UP.fundPlate.cL_L != 0)
                {
                    foreach (RzadPali rr in rows_cL_tsY != null ? rows_cL_tsY : setOfPiles.rowsOfPiles_cL)
                    {
                        double dX = rr.Y / Math.Tan(UP.fundPlate.fundAngleRad);

                        foreach (Pal p in rr.piles)
                        {
                            AddPointsOfKnotsInArow(kp, p, dX, dXtoler);
                        }
                    }

                    AddPointOfCpartOfFund(kp, UP.fundPlate.cL_L, "cL", dXtoler);
                    
                }

                if (setOfPiles.rowsOfPiles_cP != null && UP.fundPlate.cP_B != 0 && UP.fundPlate.cP_L != 0)
                {
                    // The cP edge station lies cP_L before fundPlate.L. xOfCp is added to the cP
                    // pile X values, placing them relative to that station.
                    double xOfCp = UP.fundPlate.L - UP.fundPlate.cP_L;

                    AddPointOfCpartOfFund(kp, xOfCp, "cP", dXtoler);

                    foreach (RzadPali rr in rows_cP_tsY != null ? rows_cP_tsY : setOfPiles.rowsOfPiles_cP)
                    {
                        double dX = rr.Y / Math.Tan(UP.fundPlate.fundAngleRad);

                        foreach (Pal p in rr.piles)
                        {
                            AddPointsOfKnotsInArow(kp, p, dX, dXtoler, xOfCp);
                        }
                    }
                }
            }

            // Sorted by X so InsertFakeMidPoints can treat neighbours in the list as neighbours
            // along the plate.
            kp.listaPkt = kp.listaPkt.OrderBy(a => a.X).ToList();

            // dodawanie 'sztucznych' punktów węzłowych
            InsertFakeMidPoints(kp, UP.fundPlate.maxES, true, false);

            return kp;
            
        }

        /// <summary>
        /// Projects one pile to Y = 0, rounded to three decimals, and adds its name to the first
        /// station within ±dX_toler; when none matches, it creates a new station. Example: a pile
        /// at 2.43 next to a station at 2.40 is within 0.05 and becomes an extra ID of that
        /// station. dXcP shifts cP piles by the cP edge X.
        /// </summary>
        private void AddPointsOfKnotsInArow(CDMKolekcjaPunktow kp, Pal pile, double dX, double dX_toler, double dXcP = 0)
        {
            double XofPoint = Math.Round(pile.wspX + dXcP - dX, 3);
            double value1 = XofPoint - dX_toler;
            double value2 = XofPoint + dX_toler;

            CDMPunkt pp = kp.listaPkt.Find(a => a.X >= value1 && a.X <= value2);

            if (pp != null)
            {
                pp.ListaInnychID.Add(pile.name);
            }
            else
            {
                CDMPunkt pnt = new CDMPunkt(pile.name, XofPoint, 0)
                {
                    ListaInnychID = new List<string>()
                };

                kp.Add(pnt);
            }
        }

        /// <summary>
        /// Uses the same matching as AddPointsOfKnotsInArow for an edge station. An existing
        /// station within the tolerance takes the name as an extra ID, which PointContainsID later
        /// finds.
        /// </summary>
        private void AddPointOfCpartOfFund(CDMKolekcjaPunktow kp, double X, string name, double dX_toler)
        {
            double value1 = X - dX_toler;
            double value2 = X + dX_toler;

            CDMPunkt pp = kp.listaPkt.Find(a => a.X >= value1 && a.X <= value2);

            if (pp != null)
            {
                pp.ListaInnychID.Add(name);
            }
            else
            {
                CDMPunkt newPnt = new CDMPunkt(name, X, 0)
                {
                    ListaInnychID = new List<string>()
                };

                kp.Add(newPnt);
            }
        }

        #endregion

        #region Methods Concerning Knots and Bars of Piles

        // Definicja wezlow KolWezlowAll i prętów KolPretowAll dla układu palowego
        // setOfPiles - obiekt reprezentujący pojedyncze pozycja w zastawie z pojedynczą palą
        private void CreateKnotsAndBarsOfPiles(UstrojPalowy UP, UkladPali setOfPiles)
        {
            // pobranie ostatniego wezla z KolWezlowAll i wygenerowanie jego numeru
            Wezel3D z = KolWezlowAll.listaWezlow3D.Last();
            // Pile knot IDs continue after the last plate knot. Nr values for pile knots and pile
            // bars each start at the next 1000 block above the last one used.
            Pret3D pr = KolPretowAll.listaPretow3D.Last();

            int pileKnotID = z.ID + 1;
            int pileKnotNr = (z.Nr / deltaNrPretowPali + 1) * deltaNrPretowPali;

            int prId = pr.ID + 1;
            int prNr = (pr.Nr / deltaNrPretowPali + 1) * deltaNrPretowPali;


            // dL1 is the step over the upper length dL3, and dL2 = UP.barLength is the step below
            // it. tolerL, passed on as pinConL, is the length of the short first segment when
            // UP.pileConnection is przegub.
            double dL1 = 0.25;
            double dL2 = UP.barLength;
            double dL3 = 1.5;
            double tolerL = 0.001;

            foreach (KeyValuePair<string, Wezel3D> pair in KolWezlowStartowychPali)
            {
                string p;

                // Start knots are keyed by the merged name, but listOfPiles keeps the original
                // names, so pilesNames translates back when rows were merged.
                if (pilesNames != null)
                {
                    if (pilesNames.ContainsKey(pair.Key))
                    {
                        p = pilesNames[pair.Key];
                    }
                    else
                    {
                        p = pair.Key;
                    }
                }
                else
                {
                    p = pair.Key;
                }

                Wezel3D wKnt = pair.Value;

                Pal pl = setOfPiles.listOfPiles[p];

                // inicjalizacja pól dla palika
                pl.MESknots = new KolekcjaWezlow3D();
                pl.MESbars = new KolekcjaPretow3D();
                pl.MESsupports = new KolekcjaPodpor();

                // The pile's first knot is the plate knot itself, so the pile chain and the plate
                // share that knot.
                pl.MESknots.Add(wKnt);

                // *** tu tworze już same węzły i pręty od góry do dołu ***

                // do tej procedury wchodzi jako argument tylko PUNKT a nie cały wezel 3D
                // dlatego potem jeszcze zmieniam wartości wezlow i numerów ID i Nr

                if (pl.alfaY == 0.0 && pl.alfaX == 0.0)
                {
                    // The four conditions cover every combination of zero and non-zero alfaX and
                    // alfaY, so exactly one generator runs per pile.
                    AddStraightPileKnots(pl, wKnt.pkt, dL3, dL1, dL2, tolerL, UP.pileConnection, ref pileKnotID, ref pileKnotNr);
                }

                if (pl.alfaX != 0.0 && pl.alfaY == 0.0)
                {
                    AddPileKnotsWithAlfaX(pl, wKnt.pkt, dL3, dL1, dL2, tolerL, UP.pileConnection, ref pileKnotID, ref pileKnotNr);
                }

                if (pl.alfaY != 0.0 && pl.alfaX == 0.0)
                {
                    AddPileKnotsWithAlfaY(pl, wKnt.pkt, dL3, dL1, dL2, tolerL, UP.pileConnection, ref pileKnotID, ref pileKnotNr);
                }

                if (pl.alfaY != 0.0 && pl.alfaX != 0.0)
                {
                    AddPileKnotsWithAlfaXandY(pl, wKnt.pkt, dL3, dL1, dL2, tolerL, UP.pileConnection, ref pileKnotID, ref pileKnotNr);
                }

                // numerowanie od jednej "setnej" tylko ze względu na pierwszy wezel ze wspolrzedna Z=0...
                pileKnotNr = (pileKnotNr / deltaNrPretowPali + 1) * deltaNrPretowPali;
            }

            // tworzenie prętów (na tym etapie już mam zdefiniowane węzły oraz przypisane do pali)
            foreach (Pal p in setOfPiles.listOfPiles.Values)
            {
                // Bars are made for every pile in listOfPiles, joining consecutive chain knots,
                // and prNr rounds up to a new block after each pile.
                for (int i = 0; i < p.MESknots.listaWezlow3D.Count - 1; i++)
                {
                    Wezel3D Wi = p.MESknots.listaWezlow3D[i];
                    Wezel3D Wj = p.MESknots.listaWezlow3D[i + 1];

                    TypPreta typ = TypPreta.pal;

                    Pret3D nPret = new Pret3D(prId, prNr, Wi, Wj, typ, false);
                    // nrElementu ties each bar to its pile's nr, and a katGamma of 0 skips the
                    // axis rotation in CalculateBars3DVectors.
                    nPret.nrElementu = p.nr;
                    nPret.katGamma = 0;

                    KolPretowAll.Add(nPret);
                    KolPretowKonstr.Add(nPret);

                    p.MESbars.Add(nPret);

                    prId++;
                    prNr++;
                }

                // numerowanie od setnej
                prNr = (prNr / deltaNrPretowPali + 1) * deltaNrPretowPali;
            }
        }

        /// <summary>
        /// Adds knots straight down from pktPoprz, changing only Z. It takes dL1 steps over the
        /// upper zone up to Lgr, then dL2 steps towards pal.L, then one closing knot for a
        /// remainder over 0.05. L holds the length reached after the next planned step, and each
        /// loop continues only while that stays within its limit. With przegub, the first step is
        /// the short pinConL segment, and Lgr grows by pinConL to make room for it.
        /// </summary>
        private void AddStraightPileKnots(Pal pal, CDMPunkt pktPoprz, double Lgr, double dL1, double dL2, double pinConL, PolaczeniePala pileCon, ref int knotId, ref int knotNr)
        {
            double z = 0;

            // With przegub, L starts one dL1 ahead; otherwise it starts at pinConL.
            double L = pileCon == PolaczeniePala.przegub ? dL1 : pinConL;

            if (pileCon == PolaczeniePala.przegub)
            {
                Lgr += pinConL;
            }

            int cntr = 0;

            while (L <= Lgr)
            {
                // Example with przegub and the values from CreateKnotsAndBarsOfPiles: the first
                // knot lands at z = −0.001, and the following knots come every 0.25 further down.
                if (pileCon == PolaczeniePala.przegub && cntr == 0)
                {
                    z = z - pinConL;
                    L += pinConL;
                }
                else
                {
                    z -= dL1;
                    L += dL1;
                }

                CDMPunkt pktLGR = new CDMPunkt(pktPoprz.X, pktPoprz.Y, z);

                AddPileKnot(pktLGR, pal, ref pktPoprz, ref knotId, ref knotNr);

                cntr++;
            }

            // Swaps the look-ahead of one dL1 step for one dL2 step before the lower loop.
            L = L - dL1 + dL2;

            while (L <= pal.L)
            {
                z -= dL2;
                L += dL2;

                CDMPunkt pktLGR = new CDMPunkt(pktPoprz.X, pktPoprz.Y, z);

                AddPileKnot(pktLGR, pal, ref pktPoprz, ref knotId, ref knotNr);
            }

            // Removes the last look-ahead. Example: with dL2 = 1, pal.L = 4.3 and L at 2 when the
            // lower loop starts, L goes 2, 3, 4, 5 and drops back to 4. The gap of 0.3 exceeds
            // 0.05, so one more knot is placed 0.3 lower.
            L -= dL2;

            if (L < pal.L)
            {
                // No closing knot is added for remainders of 0.05 or less.
                if (Math.Abs(pal.L - L) > 0.05)
                {
                    double lst = pal.L - L;
                    z -= lst;

                    CDMPunkt pktLGR = new CDMPunkt(pktPoprz.X, pktPoprz.Y, z);

                    AddPileKnot(pktLGR, pal, ref pktPoprz, ref knotId, ref knotNr);
                }
            }
        }

        /// <summary>
        /// Uses the same stepping as AddStraightPileKnots, but each step of length s moves the
        /// point by +s·sin(alfaX) in Y and −s·cos(alfaX) in Z, keeping X. Example: alfaX = 10° and
        /// s = 0.25 move the point 0.043 in Y and 0.246 down.
        /// </summary>
        private void AddPileKnotsWithAlfaX(Pal pal, CDMPunkt pktPoprz, double Lgr, double dL1, double dL2, double pinConL, PolaczeniePala pileCon, ref int knotId, ref int knotNr)
        {
            double sin = Math.Sin(pal.alfaX * Math.PI / 180.0);
            double cos = Math.Cos(pal.alfaX * Math.PI / 180.0);

            double y, z;

            double L = pileCon == PolaczeniePala.przegub ? dL1 : pinConL;

            if (pileCon == PolaczeniePala.przegub)
            {
                Lgr += pinConL;
            }

            int cntr = 0;

            while (L <= Lgr)
            {
                double x = pktPoprz.X;

                if (pileCon == PolaczeniePala.przegub && cntr == 0)
                {
                    y = pktPoprz.Y + pinConL * sin;
                    z = pktPoprz.Z - pinConL * cos;

                    L += pinConL;
                }
                else
                {
                    y = pktPoprz.Y + dL1 * sin;
                    z = pktPoprz.Z - dL1 * cos;

                    L += dL1;
                }

                CDMPunkt pktLGR = new CDMPunkt(x, y, z);

                AddPileKnot(pktLGR, pal, ref pktPoprz, ref knotId, ref knotNr);

                cntr++;
            }

            L = L - dL1 + dL2;

            while (L <= pal.L)
            {
                double x = pktPoprz.X;
                y = pktPoprz.Y + dL2 * sin;
                z = pktPoprz.Z - dL2 * cos;

                L += dL2;

                CDMPunkt pktLGR = new CDMPunkt(x, y, z);

                AddPileKnot(pktLGR, pal, ref pktPoprz, ref knotId, ref knotNr);
            }

            L -= dL2;

            if (L < pal.L)
            {
                if (Math.Abs(pal.L - L) > 0.05)
                {
                    double lst = pal.L - L;

                    double x = pktPoprz.X;
                    y = pktPoprz.Y + lst * sin;
                    z = pktPoprz.Z - lst * cos;

                    CDMPunkt pktLGR = new CDMPunkt(x, y, z);

                    AddPileKnot(pktLGR, pal, ref pktPoprz, ref knotId, ref knotNr);
                }
            }

        }

        /// <summary>
        /// Uses the same stepping as AddPileKnotsWithAlfaX, with the tilt in X instead. Each step s
        /// moves −s·sin(alfaY) in X and −s·cos(alfaY) in Z, keeping Y, so a positive alfaY leans
        /// the pile towards smaller X.
        /// </summary>
        private void AddPileKnotsWithAlfaY(Pal pal, CDMPunkt pktPoprz, double Lgr, double dL1, double dL2, double pinConL, PolaczeniePala pileCon, ref int knotId, ref int knotNr)
        {
            double sin = Math.Sin(pal.alfaY * Math.PI / 180.0);
            double cos = Math.Cos(pal.alfaY * Math.PI / 180.0);

            double x, z;

            double L = pileCon == PolaczeniePala.przegub ? dL1 : pinConL;

            if (pileCon == PolaczeniePala.przegub)
            {
                Lgr += pinConL;
            }

            int cntr = 0;

            while (L <= Lgr)
            {
                double y = pktPoprz.Y;

                if (pileCon == PolaczeniePala.przegub && cntr == 0)
                {
                    x = pktPoprz.X - pinConL * sin;
                    z = pktPoprz.Z - pinConL * cos;

                    L += pinConL;
                }
                else
                {
                    x = pktPoprz.X - dL1 * sin;
                    z = pktPoprz.Z - dL1 * cos;

                    L += dL1;
                }

                CDMPunkt pktLGR = new CDMPunkt(x, y, z);

                AddPileKnot(pktLGR, pal, ref pktPoprz, ref knotId, ref knotNr);

                cntr++;
            }

            L = L - dL1 + dL2;

            while (L <= pal.L)
            {
                double y = pktPoprz.Y;
                x = pktPoprz.X - dL2 * sin;
                z = pktPoprz.Z - dL2 * cos;

                L += dL2;

                CDMPunkt pktLGR = new CDMPunkt(x, y, z);

                AddPileKnot(pktLGR, pal, ref pktPoprz, ref knotId, ref knotNr);
            }

            L -= dL2;

            if (L < pal.L)
            {
                if (Math.Abs(pal.L - L) > 0.05)
                {
                    double lst = pal.L - L;

                    double y = pktPoprz.Y;
                    x = pktPoprz.X - lst * sin;
                    z = pktPoprz.Z - lst * cos;

                    CDMPunkt pktLGR = new CDMPunkt(x, y, z);

                    AddPileKnot(pktLGR, pal, ref pktPoprz, ref knotId, ref knotNr);
                }
            }
        }

        /// <summary>
        /// Handles piles tilted about both axes. It multiplies the vector (0, 0, −1) by the two
        /// matrices FO builds from alfaX and alfaY and steps along the result, vs. Step lengths and
        /// limits follow AddStraightPileKnots.
        /// </summary>
        private void AddPileKnotsWithAlfaXandY(Pal pal, CDMPunkt pktPoprz, double Lgr, double dL1, double dL2, double pinConL, PolaczeniePala pileCon, ref int knotId, ref int knotNr)
        {
            double L = pileCon == PolaczeniePala.przegub ? dL1 : pinConL;

            if (pileCon == PolaczeniePala.przegub)
            {
                Lgr += pinConL;
            }

            CDMWektor3D v1 = new CDMWektor3D(0, 0, -1);
            // A column of four values with 1 last, for the product Rz * Rx * WsVector; only the
            // first three results form vs.
            Matrix WsVector = new Matrix(new double[,]
            {
                { v1.X },
                { v1.Y },
                { v1.Z },
                { 1 }
            });

            Matrix Rx = FO.MacierzObrotuXglob(pal.alfaX * Math.PI / 180.0);
            Matrix Rz = FO.MacierzObrotuZglob(pal.alfaY * Math.PI / 180.0);
            Matrix mults = Rz * Rx * WsVector;

            CDMWektor3D vs = new CDMWektor3D(mults.Data[0, 0], mults.Data[1, 0], mults.Data[2, 0]);

            int numOfLoop = 0;

            while (L <= Lgr)
            {
                CDMPunkt pktLGR;

                if (pileCon == PolaczeniePala.przegub && numOfLoop == 0)
                {
                    pktLGR = pktPoprz + vs * pinConL;

                    L += pinConL;
                }
                else
                {
                    pktLGR = pktPoprz + vs * dL1;

                    L += dL1;
                }

                AddPileKnot(pktLGR, pal, ref pktPoprz, ref knotId, ref knotNr);

                numOfLoop++;
            }

            L = L - dL1 + dL2;

            while (L <= pal.L)
            {
                CDMPunkt pktLGR = pktPoprz + vs * dL2;

                L += dL2;

                AddPileKnot(pktLGR, pal, ref pktPoprz, ref knotId, ref knotNr);
            }

            L -= dL2;

            if (L < pal.L)
            {
                if (Math.Abs(pal.L - L) > 0.05)
                {
                    double lst = pal.L - L;

                    CDMPunkt pktLGR = pktPoprz + vs * lst;

                    AddPileKnot(pktLGR, pal, ref pktPoprz, ref knotId, ref knotNr);
                }
            }
        }


        /// <summary>
        /// Registers a pile knot in KolWezlowAll, KolWezlowKonstr and the pile's MESknots, with an
        /// empty string where plate knots carry their ID. It then moves pktPoprz to a copy of the
        /// new point so the next step starts from there.
        /// </summary>
        private void AddPileKnot(CDMPunkt pkt, Pal pal, ref CDMPunkt pktPoprz, ref int knotId, ref int knotNr)
        {
            Wezel3D knt = new Wezel3D(knotId, knotNr, pkt, "", true);

            KolWezlowAll.Add(knt);

            KolWezlowKonstr.Add(knt);

            pal.MESknots.Add(knt);

            pktPoprz = new CDMPunkt(pkt.X, pkt.Y, pkt.Z);

            _kolPunktowWezlow.Add(pkt);

            knotId++;
            knotNr++;
        }

        #endregion

        #region Adding MES Data to Rows

        /// <summary>
        /// Uses setOfPiles' own row lists, not merged rows, so each original row gets the knots and
        /// bars of its own piles.
        /// </summary>
        private void AddMESdataToRows(UstrojPalowy UP, UkladPali setOfPiles)
        {
            foreach (RzadPali rr in setOfPiles.rowsOfPiles_mF)
            {
                AddMESdataToSingleRow(UP, setOfPiles, rr);
            }

            if (UP.fundPlate.fundType == TypFund.ceowy)
            {
                if (setOfPiles.rowsOfPiles_cL != null)
                {
                    foreach (RzadPali rr in setOfPiles.rowsOfPiles_cL)
                    {
                        AddMESdataToSingleRow(UP, setOfPiles, rr);
                    }
                }

                if (setOfPiles.rowsOfPiles_cP != null)
                {
                    foreach (RzadPali rr in setOfPiles.rowsOfPiles_cP)
                    {
                        AddMESdataToSingleRow(UP, setOfPiles, rr);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the row's collections, so calling it again discards earlier content.
        /// FinalMESsupports starts with an empty entry under key 0, which the AddSupports methods
        /// fill.
        /// </summary>
        private void AddMESdataToSingleRow(UstrojPalowy UP, UkladPali setOfPiles, RzadPali row)
        {
            row.MESknots = new KolekcjaWezlow3D();
            row.MESbars = new KolekcjaPretow3D();
            row.MESsupports = new KolekcjaPodpor();
            row.FinalMESsupports = new Dictionary<int, KolekcjaPodpor>();
            row.FinalMESsupports.Add(0, new KolekcjaPodpor());

            foreach (Pal p in row.piles)
            {
                // Concat with ToList builds new lists, adding the piles' knots and bars in the
                // order of row.piles.
                row.MESknots.listaWezlow3D = row.MESknots.listaWezlow3D.Concat(p.MESknots.listaWezlow3D).ToList();
                row.MESbars.listaPretow3D = row.MESbars.listaPretow3D.Concat(p.MESbars.listaPretow3D).ToList();
            }
        }

        #endregion

        #region Adding Supports to ConstructionKnots

        /// <summary>
        /// Creates a support at each pile knot that has a non-null knotsKxyzRgrData entry for its
        /// Nr, with IDs counted from 0. Each pile's supports are also appended to its row's
        /// MESsupports and FinalMESsupports[0], and a deep copy of the whole set is stored at the
        /// end.
        /// </summary>
        public void AddSupports(UkladPali setOfPiles, PodlozeGruntowe PG)
        {
            int supportID = 0;

            foreach (Pal p in setOfPiles.listOfPiles.Values)
            {
                foreach (Wezel3D knt in p.MESknots.listaWezlow3D)
                {
                    var data = p.knotsKxyzRgrData[knt.Nr];

                    if (data == null)
                    {
                        continue;
                    }

                    // A kz of zero is passed on as −1.
                    double tstKz = data.kz == 0 ? -1 : data.kz;

                    Podpora pdpr = new Podpora(supportID, knt, false, false, false, false, false, false, false, data.kx, data.ky, tstKz);

                    KolPodpor.Add(pdpr);
                    p.MESsupports.Add(pdpr);
                    supportID++;
                }

                // The pile's row comes from ReturnRowByNr with p.rowNr, and its support
                // collections must already exist from AddMESdataToSingleRow.
                RzadPali rr = setOfPiles.ReturnRowByNr(p.rowNr);

                rr.MESsupports.listaPodpor = rr.MESsupports.listaPodpor.Concat(p.MESsupports.listaPodpor).ToList();
                rr.FinalMESsupports[0].listaPodpor = rr.FinalMESsupports[0].listaPodpor.Concat(p.MESsupports.listaPodpor).ToList();
            }

            KolPodpor_kopia = (KolekcjaPodpor)FO.DeepClone(KolPodpor);
        }

        // wersja CAD
        public void AddSupports_BC(UkladPali setOfPiles, PodlozeGruntowe PG, BestCADdata BCdata)
        {
            // BC variant of AddSupports. kx also becomes −1 when kz is zero, ky is always −1, and
            // one cap knot receives extra blocking flags afterwards.
            int supportID = 0;

            foreach (Pal p in setOfPiles.listOfPiles.Values)
            {
                foreach (Wezel3D knt in p.MESknots.listaWezlow3D)
                {
                    var data = p.knotsKxyzRgrData[knt.Nr];

                    if (data == null)
                    {
                        continue;
                    }

                    double tstKz = data.kz == 0 ? -1 : data.kz;
                    double tstKx = data.kz == 0 ? -1 : data.kx;
                    double tstKy = -1;

                    Podpora pdpr = new Podpora(supportID, knt, false, false, false, false, false, false, false, tstKx, tstKy, tstKz);

                    KolPodpor.Add(pdpr);
                    p.MESsupports.Add(pdpr);
                    supportID++;
                }

                RzadPali rr = setOfPiles.ReturnRowByNr(p.rowNr);

                rr.MESsupports.listaPodpor = rr.MESsupports.listaPodpor.Concat(p.MESsupports.listaPodpor).ToList();
                rr.FinalMESsupports[0].listaPodpor = rr.FinalMESsupports[0].listaPodpor.Concat(p.MESsupports.listaPodpor).ToList();
            }


            // dodaj blokade w węźle, środkowym na pomoście

            int knotNr = GiveMidKnotInFund_BC();

            // The knot is searched in the single cap row by the Nr that GiveMidKnotInFund_BC
            // returns.
            Wezel3D knot1 = KolWezlowFundWRzedach[0].listaWezlow3D.Find(a => a.Nr == knotNr);
            Podpora zeroPodpora = KolPodpor.listaPodpor.Find(a => a.wezel.ID == knot1.ID);

            // If a support already exists at that knot, its flags are set in place. Otherwise a
            // new support is created there, with capRotationBlocked among its flags and −1 for all
            // three stiffness values; its ID follows the last one used in the loop.
            if (zeroPodpora != null)
            {
                zeroPodpora.Blokada_Uy = true;
                zeroPodpora.Blokada_Ry = BCdata.capRotationBlocked;
                zeroPodpora.Blokada_Rx = true;
                zeroPodpora.Blokada_Rz = true;
            }
            else
            {
                Podpora pdpr = new Podpora(supportID, knot1, false, true, false, true, BCdata.capRotationBlocked, true, false, -1, -1, -1);

                KolPodpor.Add(pdpr);
            }

            KolPodpor_kopia = (KolekcjaPodpor)FO.DeepClone(KolPodpor);

        }

        /// <summary>
        /// Przy założeniu, że w pomoście jest parzysta liczba kolumn pali
        /// </summary>
        /// <returns>Nr węzła w środku pomostu/płyty</returns>
        public int GiveMidKnotInFund_BC()
        {
            // Reads the cap row with key 1, the key CreateKnotsBarsOfCap_BC uses. It first tries
            // the start knot Nr of the first bar plus two. If no knot in the first row has that
            // Nr, it takes the point CDM.Symetria gives for the first and last knots and returns
            // the start knot Nr of the bar whose start X matches it to two decimals. Failing both,
            // it returns 2001.
            KolekcjaPretow3D row = KolPretowKonstrPodlFundWRzedach[1];

            int knotNr = row.listaPretow3D[0].Wi.Nr + 2;

            if (KolWezlowFundWRzedach[0].listaWezlow3D.Exists(a => a.Nr == knotNr))
            {
                return knotNr;
            }
            else
            {
                Wezel3D knot1 = row.listaPretow3D[0].Wi;
                Wezel3D knot2 = row.listaPretow3D.Last().Wj;

                CDMPunkt midKnotPkt = CDM.Symetria(knot1.pkt, knot2.pkt);

                Pret3D prSrodkowy = row.listaPretow3D.Find(a => Math.Round(a.Wi.pkt.X, 2) == Math.Round(midKnotPkt.X, 2));

                if (prSrodkowy != null)
                {
                    return prSrodkowy.Wi.Nr;
                }

            }

            return 2001;
        }

        #endregion

        #region Setting Cross-Sections of Bars

        /// <summary>
        /// Assigns sections in four groups. Each construction plate row gets its own section from
        /// the width of the strip it covers, and each kept cross-bar column gets a section per
        /// part. Piles share one section, and fake bars get a tiny one. With przegub, the first bar
        /// of every pile gets a reduced section instead.
        /// </summary>
        private void AddCrossSections(UstrojPalowy UP, UkladPali setOfPiles)
        {
            Dictionary<int, double> lookSecWidth = CalculateWidthOfCrossSectionsForBarsInRows(UP, setOfPiles);

            foreach (var row in KolPretowKonstrPodlFundWRzedach)
            {
                // lookSecWidth and KolPretowKonstrPodlFundWRzedach are both keyed by the nr of the
                // same row lists, so every entry finds its width.
                double W = lookSecWidth[row.Key];

                // h1 applies to rows whose nr appears among setOfPiles.rowsOfPiles_mF, and h2
                // applies to all others.
                double H = setOfPiles.rowsOfPiles_mF.ToList().Find(a => a.nr == row.Key) != null ? UP.fundPlate.h1 : UP.fundPlate.h2;

                PrzekrojPreta prT = new PrzekrojPreta("fund_row_" + Convert.ToString(row.Key), W, H);
                prT.DodajParametryMaterialowe(UP.materials.materialOczepu.beton.Ecm, UP.materials.materialOczepu.beton.cw, UP.materials.materialOczepu.beton.v);

                KolPrzekrojow.Add(prT);

                foreach (Pret3D p in row.Value.listaPretow3D)
                {
                    p.przekroj = prT;
                }
            }

            // POPRZECZNE
            // wyznaczenie szerokości pasa [bx] prostowadłego do elementu w kierunku X i odpowiadającego pojedynczemu prętowi popr. wzdłuż kierunku Y 

            int counter = 0;

            int counter2 = 0;
            bool cPartNotFirst = false;
            TypFund fType = UP.fundPlate.fundType;
            // Multiplying by this sine turns X distances along the rows into distances square to
            // the skewed columns. Example: columns 2 apart in X at 60 degrees are 1.732 apart.
            double sin = Math.Sin(UP.fundPlate.fundAngleRad);

            List<double> widths = null;
            List<double> widths_cL = null;
            List<double> widths_cP = null;

            widths = GiveWidthsOfCrossSectionsOfCrossBars(UP, sin, CzescFund.mF);

            if (fType == TypFund.ceowy)
            {
                widths_cL = GiveWidthsOfCrossSectionsOfCrossBars(UP, sin, CzescFund.cL);
                widths_cP = GiveWidthsOfCrossSectionsOfCrossBars(UP, sin, CzescFund.cP);
            }


            foreach (KolekcjaPretow3D kol in KolPretowPoprzecznychKonstr)
            {
                Wezel3D wez = kol.listaPretow3D[0].Wi;

                string name_add = "";

                foreach (Pret3D p in kol.listaPretow3D)
                {
                    double W;
                    double H; 

                    // A bar ending at or below Y = fundPlate.B, rounded to three decimals, belongs
                    // to the mF part. Beyond that Y, the column's first knot X decides between cL
                    // and cP.
                    if (Math.Round(p.Wj.pkt.Y, 3) <= UP.fundPlate.B)
                    {
                        W = widths[counter];
                        H = UP.fundPlate.h1;
                        name_add = "_mf";
                    }
                    else
                    {
                        // widths_cL was built from the start of KolPretowPoprzecznychKonstr, so
                        // counter indexes it as well.
                        if (wez.pkt.X <= UP.fundPlate.cL_L)
                        {
                            W = widths_cL[counter];

                            name_add = "_cL";
                        }
                        else
                        {
                            // Once a cP bar is seen, counter2 advances after every later column,
                            // so it counts cP columns from zero. Example: with cP on kept columns
                            // 4 and 5, column 4 reads widths_cP[0] and column 5 reads
                            // widths_cP[1].
                            cPartNotFirst = true;

                            W = widths_cP[counter2];

                            name_add = "_cP";
                        }

                        H = UP.fundPlate.h2;
                    }

                    

                    // Section names combine the column index and the part suffix, so bars of one
                    // column in the same part share the section found by name.
                    string name = "fund_col" + Convert.ToString(counter) + name_add;

                    PrzekrojPreta prtE = KolPrzekrojow.listaPrzekrojow.Find(a => a.Nazwa == name);

                    if (prtE != null)
                    {
                        p.przekroj = prtE;
                    }
                    else
                    {
                        PrzekrojPreta prT = new PrzekrojPreta(name, W, H);
                        prT.DodajParametryMaterialowe(UP.materials.materialOczepu.beton.Ecm, UP.materials.materialOczepu.beton.cw, UP.materials.materialOczepu.beton.v);

                        KolPrzekrojow.Add(prT);

                        p.przekroj = prT;
                    }
                }

                counter++;

                if (cPartNotFirst)
                {
                    counter2++;
                }
            }


            // PALE
            PrzekrojPreta prtP;

            if (UP.crossSectionType == TypPrzekrPopPala.prostokatny)
            {
                prtP = new PrzekrojPreta("pal", UP.B, UP.H);
            }
            else //krulowy
            {
                prtP = new PrzekrojPreta("pal", UP.fi);
            }

            prtP.DodajParametryMaterialowe(UP.materials.materialPali.beton.Ecm, UP.materials.materialPali.beton.cw, UP.materials.materialPali.beton.v);
            KolPrzekrojow.Add(prtP);

            foreach (Pal p in setOfPiles.listOfPiles.Values)
            {
                foreach (Pret3D pr in p.MESbars.listaPretow3D)
                {
                    pr.przekroj = prtP;
                }
            }


            // PRĘTY FIKCYJNE - minimalne pole przekroju
            List<Pret3D> fakeBars = KolPretowAll.listaPretow3D.Except(KolPretowKonstr.listaPretow3D).ToList();

            // Fake bars get a section with each of the twelve values set to 0.001.
            PrzekrojPreta psf = new PrzekrojPreta(0.001, 0.001, 0.001, 0.001, 0.001, 0.001, 0.001, 0.001, 0.001, 0.001, 0.001, 0.001);
            KolPrzekrojow.Add(psf);

            foreach (Pret3D p in fakeBars)
            {
                p.przekroj = psf;
            }

            // PRĘTY PRZEGUBOWE na dole pali
            double coeff = 0.01;
            PrzekrojPreta prtE2;

            if (UP.crossSectionType == TypPrzekrPopPala.prostokatny)
            {
                prtE2 = new PrzekrojPreta("pal", coeff * UP.B, coeff * UP.H);
            }
            else //krulowy
            {
                prtE2 = new PrzekrojPreta("pal", coeff * UP.fi);
            }

            prtE2.DodajParametryMaterialowe(UP.materials.materialPali.beton.Ecm, UP.materials.materialPali.beton.cw, UP.materials.materialPali.beton.v);
            KolPrzekrojow.Add(prtE2);

            // The first bar of each pile is the short pinConL segment created for przegub, and it
            // gets the section scaled by coeff.
            if (UP.pileConnection == PolaczeniePala.przegub)
            {
                foreach (Pal p in setOfPiles.listOfPiles.Values)
                {
                    p.MESbars.listaPretow3D[0].przekroj = prtE2;
                }
            }

        }

        // odnośnie przekroju prostokątnego pala - jego kat obrotu /wokół własnej osi/ nie ma znaczenia bo jest on obrócony o 0* lub 90*

        private List<double> GiveWidthsOfCrossSectionsOfCrossBars(UstrojPalowy UP, double sin, CzescFund fpart)
        {
            // Returns one width per kept cross-bar column of the requested part, in the order of
            // KolPretowPoprzecznychKonstr. For mF every column counts. cL takes columns with X
            // below cL_L, and cP takes those with X above fundPlate.L − cP_L. The first and last
            // column of each run are flagged so GiveWidthOfCrossSectionOfCrossBar knows where the
            // ends are.
            List<double> retval = new List<double>();
            int nrOfCols = KolPretowPoprzecznychKonstr.Count;
            double bx;
            bool firstCpartAssigned = false;

            for (int j = 0; j < nrOfCols; j++)
            {
                Wezel3D wez = KolPretowPoprzecznychKonstr[j].listaPretow3D[0].Wi;

                // With a single column, the width is fundPlate.L, cL_L or cP_L times sin,
                // depending on the part.
                if (nrOfCols == 1)
                {
                    if (fpart == CzescFund.mF)
                    {
                        bx = UP.fundPlate.L * sin;
                    }
                    else if (fpart == CzescFund.cL)
                    {
                        bx = UP.fundPlate.cL_L * sin;
                    }
                    else
                    {
                        bx = UP.fundPlate.cP_L * sin;
                    }

                    retval.Add(bx);

                    return retval;
                }

                switch (fpart)
                {
                    case CzescFund.mF:
                        bx = GiveWidthOfCrossSectionOfCrossBar(j, nrOfCols, sin, wez, UP, fpart);
                        retval.Add(bx);
                        break;

                    case CzescFund.cL:
                        if (wez.pkt.X < UP.fundPlate.cL_L)
                        {
                            Wezel3D wez2 = KolPretowPoprzecznychKonstr[j + 1].listaPretow3D[0].Wi;

                            bool first_1 = j == 0 ? true : false;
                            // The cL run ends at the column whose next neighbour lies beyond cL_L.
                            bool last_1 = wez2.pkt.X > UP.fundPlate.cL_L ? true : false;

                            bx = GiveWidthOfCrossSectionOfCrossBar(j, nrOfCols, sin, wez, UP, fpart, first: first_1, last: last_1);
                            retval.Add(bx);
                        }

                        break;

                    case CzescFund.cP:
                        if(wez.pkt.X > (UP.fundPlate.L - UP.fundPlate.cP_L))
                        {
                            bool first_2 = firstCpartAssigned ? false : true;
                            bool last_2 = j == nrOfCols - 1 ? true : false;

                            bx = GiveWidthOfCrossSectionOfCrossBar(j, nrOfCols, sin, wez, UP, fpart, first: first_2, last: last_2);
                            retval.Add(bx);

                            firstCpartAssigned = true;
                        }
                        break;
                }
                
            }

            return retval;
        }

        /// <summary>
        /// Computes the width of the strip a cross-bar column carries, measured square to the
        /// skewed columns by multiplying X distances by sin and rounding to two decimals. Example
        /// with sin = 1, columns at X 0.5, 2.5 and 4.5 and endX 5: the first gets 0.5 × 3.0 = 1.5,
        /// the middle 0.5 × 4.0 = 2.0 and the last 5 − 3.5 = 1.5, adding up to 5.
        /// </summary>
        private double GiveWidthOfCrossSectionOfCrossBar(int j, int nrOfCols, double sin, Wezel3D Wi, UstrojPalowy UP, CzescFund fpart, bool first = false, bool last = false)
        {
            double bx;

            // A c part with one column takes its whole _L value.
            if(fpart != CzescFund.mF && (first && last))
            {
                if (fpart == CzescFund.cL)
                {
                    bx = Math.Round(UP.fundPlate.cL_L * sin, 2);
                }
                else
                {
                    bx = Math.Round(UP.fundPlate.cP_L * sin, 2);
                }
            }
            else
            {
                if (j == 0 | first)
                {
                    Wezel3D Wjj = KolPretowPoprzecznychKonstr[j + 1].listaPretow3D[0].Wi;
                    // Measured from X = 0 to the midpoint with the next column; the | operators
                    // evaluate both sides.
                    bx = Math.Round(0.5 * (Wi.pkt.X + Wjj.pkt.X) * sin, 2);
                }
                else if (j == nrOfCols - 1 | last)
                {
                    Wezel3D Wii = KolPretowPoprzecznychKonstr[j - 1].listaPretow3D[0].Wi;
                    double endX;

                    if (fpart == CzescFund.mF || fpart == CzescFund.cP)
                    {
                        endX = UP.fundPlate.L;
                    }
                    else
                    {
                        endX = UP.fundPlate.cL_L;
                    }

                    // Measured from the midpoint with the previous column to endX, which is cL_L
                    // for cL and fundPlate.L otherwise.
                    bx = Math.Round((endX - 0.5 * (Wi.pkt.X + Wii.pkt.X)) * sin, 2);
                }
                else
                {
                    Wezel3D Wii = KolPretowPoprzecznychKonstr[j - 1].listaPretow3D[0].Wi;
                    Wezel3D Wjj = KolPretowPoprzecznychKonstr[j + 1].listaPretow3D[0].Wi;
                    // Half the distance between the two neighbouring columns.
                    bx = Math.Round(0.5 * (Wjj.pkt.X - Wii.pkt.X) * sin, 2);
                }
            }
            

            return bx;
        }

        /// <summary>
        /// Collects the row widths of all three parts into one dictionary keyed by row nr, using
        /// merged rows where they exist. A nr used in two parts makes Dictionary.Add throw.
        /// </summary>
        private Dictionary<int, double> CalculateWidthOfCrossSectionsForBarsInRows(UstrojPalowy UP, UkladPali setOfPiles)
        {
            Dictionary<int, double> retval = new Dictionary<int, double>();

            ObservableCollection<RzadPali> usedRows = rows_mF_tsY != null ? rows_mF_tsY : setOfPiles.rowsOfPiles_mF;
            ObservableCollection<RzadPali> usedRows_cL = rows_cL_tsY != null ? rows_cL_tsY : setOfPiles.rowsOfPiles_cL;
            ObservableCollection<RzadPali> usedRows_cP = rows_cP_tsY != null ? rows_cP_tsY : setOfPiles.rowsOfPiles_cP;

            CalculateWidthOfCrossSectionOfRowsInPartOfFund(ref retval, usedRows, UP, CzescFund.mF);
            CalculateWidthOfCrossSectionOfRowsInPartOfFund(ref retval, usedRows_cL, UP, CzescFund.cL);
            CalculateWidthOfCrossSectionOfRowsInPartOfFund(ref retval, usedRows_cP, UP, CzescFund.cP);

            return retval;
        }

        // krawędzie tych prostokątów są bliżej węzłów /punktów/, więc luzy przy krawędziach
        private void CalculateWidthOfCrossSectionOfRowsInPartOfFund(ref Dictionary<int, double> dic, ObservableCollection<RzadPali> rowsOfPiles, UstrojPalowy UP, CzescFund czescFund)
        {
            // Each row covers from the midpoint with the previous row, or 0, to the midpoint with
            // the next row, or the part's B value. Example: rows at Y 0.5, 2.0 and 3.5 with B = 4
            // give 1.25, 1.5 and 1.25, which sum to 4. Row Y values are used as stored.
            if (rowsOfPiles != null)
            {
                if (rowsOfPiles.Count > 0)
                {
                    double B;

                    switch (czescFund)
                    {
                        case CzescFund.mF:
                            B = UP.fundPlate.B;

                            break;
                        case CzescFund.cL:
                            B = UP.fundPlate.cL_B;

                            break;
                        default:
                            B = UP.fundPlate.cP_B;

                            break;
                    }

                    int nrOfRows = rowsOfPiles.Count;

                    for (int i = 0; i < nrOfRows; i++)
                    {
                        double bx_1;
                        double bx_2;

                        // A single row takes the whole span from 0 to B.
                        if (nrOfRows == 1)
                        {
                            bx_1 = 0;
                            bx_2 = B;
                        }
                        else
                        {
                            if (i == 0)
                            {
                                bx_1 = 0;
                            }
                            else
                            {
                                bx_1 = 0.5 * (rowsOfPiles[i - 1].Y + rowsOfPiles[i].Y);
                            }

                            if (i == nrOfRows - 1)
                            {
                                bx_2 = B;
                            }
                            else
                            {
                                bx_2 = 0.5 * (rowsOfPiles[i].Y + rowsOfPiles[i + 1].Y);
                            }
                        }

                        double tstB = Math.Round(bx_2 - bx_1, 2);

                        dic.Add(rowsOfPiles[i].nr, tstB);
                    }
                }
            }
        }

        #endregion

        #region Creating Finite Elements Mesh

        /// <summary>
        /// Builds one ES from four knots for every cell between neighbouring knots of neighbouring
        /// rows, passing the row and column indices. The c parts continue the row index from the
        /// last mF row, and for cP the column index is offset to match the mF columns. The
        /// resulting count is compared with spodziewanaLiczbaES from CreateAllCrossBarsOfFundPlate.
        /// </summary>
        private void SetFiniteElementsMeshOfFundPlate(UstrojPalowy UP)
        {

            KolES = new KolekcjaES();

            int nrOfForLoop;
            int nrOfIntLoop;

            List<Wezel3D> knots_1;
            List<Wezel3D> knots_2;

            // FUND MID
            if (KolWezlowFundWRzedach != null)
            {
                nrOfForLoop = KolWezlowFundWRzedach.Count;
                nrOfIntLoop = KolWezlowFundWRzedach[0].listaWezlow3D.Count;

                for (int i = 0; i < nrOfForLoop - 1; i++)
                {
                    knots_1 = KolWezlowFundWRzedach[i].listaWezlow3D;
                    knots_2 = KolWezlowFundWRzedach[i + 1].listaWezlow3D;

                    for (int j = 0; j < nrOfIntLoop - 1; j++)
                    {
                        // Knots are passed in the order row i col j, row i+1 col j, row i+1 col
                        // j+1, row i col j+1, going round the cell.
                        ES newES = new ES(knots_1[j], knots_2[j], knots_2[j + 1], knots_1[j + 1], i, j);

                        KolES.Add(newES);
                    }
                }
            }

            // FUND C

            if (UP.fundPlate.fundType == TypFund.ceowy)
            {
                if (KolWezlowFundWRzedach_cL != null)
                {
                    // cL cells start at the row index of the last mF row because their first strip
                    // shares that row. cL columns coincide with mF columns from 0, so j needs no
                    // offset.
                    int rowNr = KolWezlowFundWRzedach.Count - 1;

                    nrOfForLoop = KolWezlowFundWRzedach_cL.Count;
                    nrOfIntLoop = KolWezlowFundWRzedach_cL[0].listaWezlow3D.Count;

                    for (int i = 0; i < nrOfForLoop; i++)
                    {

                        if(i == 0)
                        {
                            knots_1 = KolWezlowFundWRzedach.Last().listaWezlow3D;
                            knots_2 = KolWezlowFundWRzedach_cL[i].listaWezlow3D;
                        }
                        else
                        {
                            knots_1 = KolWezlowFundWRzedach_cL[i - 1].listaWezlow3D;
                            knots_2 = KolWezlowFundWRzedach_cL[i].listaWezlow3D;
                        }

                        for (int j = 0; j < nrOfIntLoop - 1; j++)
                        {
                            ES newES = new ES(knots_1[j], knots_2[j], knots_2[j + 1], knots_1[j + 1], rowNr, j);

                            KolES.Add(newES);
                        }

                        rowNr++;
                    }

                }

                if (KolWezlowFundWRzedach_cP != null)
                {
                    int rowNr = KolWezlowFundWRzedach.Count - 1;

                    nrOfForLoop = KolWezlowFundWRzedach_cP.Count;
                    nrOfIntLoop = KolWezlowFundWRzedach_cP[0].listaWezlow3D.Count;

                    // index is the mF column where the cP rows begin. In the first strip it
                    // selects knots of the last mF row; in later strips it only sets the column
                    // index.
                    int index = KolWezlowFundWRzedach[0].listaWezlow3D.Count - KolWezlowFundWRzedach_cP[0].listaWezlow3D.Count;

                    for (int i = 0; i < nrOfForLoop; i++)
                    {
                        if (i == 0)
                        {
                            knots_1 = KolWezlowFundWRzedach.Last().listaWezlow3D;
                            knots_2 = KolWezlowFundWRzedach_cP[i].listaWezlow3D;

                            for (int j = 0; j < nrOfIntLoop - 1; j++)
                            {
                                ES newES = new ES(knots_1[index], knots_2[j], knots_2[j + 1], knots_1[index + 1], rowNr, index);

                                KolES.Add(newES);

                                index++;
                            }
                        }
                        else
                        {
                            knots_1 = KolWezlowFundWRzedach_cP[i - 1].listaWezlow3D;
                            knots_2 = KolWezlowFundWRzedach_cP[i].listaWezlow3D;

                            index = KolWezlowFundWRzedach[0].listaWezlow3D.Count - KolWezlowFundWRzedach_cP[0].listaWezlow3D.Count;

                            for (int j = 0; j < nrOfIntLoop - 1; j++)
                            {
                                ES newES = new ES(knots_1[j], knots_2[j], knots_2[j + 1], knots_1[j + 1], rowNr, index);

                                KolES.Add(newES);

                                index++;
                            }
                        }

                        rowNr++;
                    }
                }
            }

            // A mismatch only shows a message box; KolES stays as built and construction
            // continues.
            if (KolES.Count != spodziewanaLiczbaES)
            {
                MessageBox.Show("niepoprawna liczba utworzonych elementów skończonych. Ten komunikat zawrzyj ostatecznie w try-catch.");
            }
        }

        #endregion

        #region Calculation of External Points

        /// <summary>
        /// Wyznacza wspolrzedne poszczegolnych wezlow ktore wskazuja tzw krawedzie pomostu:
        /// lewa dolna (pntLD), lewa gorna (pntLG), prawa dolna (pntPD) i prawa gorna (pntPG).
        /// Zmienione dane "laduja" w zmiennej przechowujacej dane kolekcji wezlow.
        /// </summary>
        /// <param name="byMESmesh"></param>
        private void CalculateListOfCornerPointsOfFundPlate(bool byMESmesh = false)
        {
            // With byMESmesh, the corners come from the lowest and highest elements of column 0
            // and of the largest column index. Otherwise they come from knot points at Z = 0,
            // taking the least and greatest X on the lowest and highest Y.
            _kolPunktowSkrajnychPomostu = new CDMKolekcjaPunktow();

            if (!byMESmesh)
            {
                // wyznaczam wezly z wartoscia Z=0
                List<CDMPunkt> tmpPoints = _kolPunktowWezlow.listaPkt.FindAll(a => a.Z == 0);

                // wyznaczam minimalna i maksymalna wspolrzedna Y
                double minY = tmpPoints.Min(a => a.Y);
                double maxY = tmpPoints.Max(a => a.Y);

                // At equal Y, the least X gives the left corner and the greatest X the right one;
                // Y values are compared exactly.
                double lessOneValueX_LD = tmpPoints.Where(a => a.Y == minY).Min(b => b.X);
                double lessOneValueX_LG = tmpPoints.Where(a => a.Y == maxY).Min(b => b.X);

                double maxOneValueX_PD = tmpPoints.Where(a => a.Y == minY).Max(b => b.X);
                double maxOneValueX_PG = tmpPoints.Where(a => a.Y == maxY).Max(b => b.X);

                pktLD = new CDMPunkt(lessOneValueX_LD, minY);
                pktLG = new CDMPunkt(lessOneValueX_LG, maxY);

                pktPD = new CDMPunkt(maxOneValueX_PD, minY);
                pktPG = new CDMPunkt(maxOneValueX_PG, maxY);
            }
            else
            {
                // Ordered by row, so the first element sits at the lowest row and the last at the
                // highest.
                List<ES> leftES = KolES.listaES.FindAll(a => a.col == 0).OrderBy(a => a.row).ToList();

                int esMaxPrawa = KolES.listaES.Max(a => a.col);

                List<ES> rightES = KolES.listaES.FindAll(a => a.col == esMaxPrawa).OrderBy(a => a.row).ToList();

                pktLD = leftES[0].w1.pkt;
                pktLG = leftES.Last().w2.pkt;

                pktPD = rightES[0].w4.pkt;
                pktPG = rightES.Last().w3.pkt;

            }

            _kolPunktowSkrajnychPomostu.Add(pktLD);
            _kolPunktowSkrajnychPomostu.Add(pktLG);
            _kolPunktowSkrajnychPomostu.Add(pktPG);
            _kolPunktowSkrajnychPomostu.Add(pktPD);
        }

        /// <summary>
        /// wyznaczanie współrzędnych prostopadłościanu w którym zamknięte są WSZYSTKIE WĘZŁY globalne 
        /// Zmiennej pktSrBrylyUN przypisuje się środek tego prostopadłościanu.
        /// </summary>
        private void SetMidPointOf3DStructure()
        {
            // Despite their names, xMin and xMax hold Y, yMin and yMax hold Z, and zMin and zMax
            // hold X. The point below is assembled back in X, Y, Z order, giving the box centre.
            // Example: X from 0 to 10, Y from 0 to 4 and Z from −12 to 0 give (5, 2, −6).
            double xMin = _kolPunktowWezlow.listaPkt.Min(a => a.Y);
            double xMax = _kolPunktowWezlow.listaPkt.Max(a => a.Y);

            double yMin = _kolPunktowWezlow.listaPkt.Min(a => a.Z);
            double yMax = _kolPunktowWezlow.listaPkt.Max(a => a.Z);

            double zMin = _kolPunktowWezlow.listaPkt.Min(a => a.X);
            double zMax = _kolPunktowWezlow.listaPkt.Max(a => a.X);

            pktSrBrylyUN = new CDMPunkt(0.5 * (zMin + zMax), 0.5 * (xMin + xMax), 0.5 * (yMin + yMax));
        }

        /// <summary>
        /// Collects the knots at Z = 0 lying exactly on the Y of pktLD or pktLG. It then adds w2 of
        /// the left-column elements and w3 of the right-column elements for every row but the last.
        /// </summary>
        private void CalculateListOfAllOuterPointsOfFundPlate()
        {
            ListaWezlowPoObwodziePomostu = new List<Wezel3D>();

            List<Wezel3D> listaLD = KolWezlowAll.listaWezlow3D.FindAll(a => a.pkt.Y == pktLD.Y && a.pkt.Z == 0);
            List<Wezel3D> listaLG = KolWezlowAll.listaWezlow3D.FindAll(a => a.pkt.Y == pktLG.Y && a.pkt.Z == 0);

            ListaWezlowPoObwodziePomostu = listaLD.Concat(listaLG).ToList();

            List<ES> leftES = KolES.listaES.FindAll(a => a.col == 0).OrderBy(a => a.row).ToList();

            int esMaxPrawa = KolES.listaES.Max(a => a.col);

            List<ES> rightES = KolES.listaES.FindAll(a => a.col == esMaxPrawa).OrderBy(a => a.row).ToList();

            for (int i = 0; i < leftES.Count - 1; i++)
            {
                ListaWezlowPoObwodziePomostu.Add(leftES[i].w2);
                ListaWezlowPoObwodziePomostu.Add(rightES[i].w3);
            }
        }

        #endregion

        #region Creating 3D Vectors of Bars

        /// <summary>
        /// Builds local axes for every bar in the WPF frame: vx along the bar, vy as vx ×
        /// D3.YVector() and vz as vx × vy. Pile bars parallel to D3.YVector() switch to
        /// D3.ZVector(), because the cross product with a parallel vector is zero. A non-zero
        /// katGamma then turns vy and vz about vx. Results are keyed by bar ID, which counters keep
        /// unique.
        /// </summary>
        private void CalculateBars3DVectors()
        {
            ListaWektorowPreta = new Dictionary<int, wektoryPreta>();

            foreach (Pret3D p in KolPretowAll.listaPretow3D)
            {
                // transformacja do przestrzeni WPF
                Point3D Wi = ConvertCDMpktToPoint3D(p.Wi.pkt);
                Point3D Wj = ConvertCDMpktToPoint3D(p.Wj.pkt);

                wektoryPreta bar3D = new wektoryPreta();

                Vector3D v1 = Wj - Wi;
                Vector3D v2, v3;

                // kąt pomiędzy wektorami
                double ang1 = Math.Round(Vector3D.AngleBetween(v1, D3.YVector()), 2);
                // Vector3D.AngleBetween returns degrees, rounded here to two decimals, so the
                // tests below compare rounded values.
                double ang2 = Math.Round(Vector3D.AngleBetween(v1, D3.XVector()), 2);

                v2 = Vector3D.CrossProduct(v1, D3.YVector());
                v3 = Vector3D.CrossProduct(v1, v2);

                if (p.typPreta == TypPreta.pal) //pionowy
                {
                    if (ang1 == 0.0 || ang1 == 180.0)
                    {
                        v2 = Vector3D.CrossProduct(v1, D3.ZVector());
                        v3 = Vector3D.CrossProduct(v1, v2);
                    }

                    // For pile bars at 90° to D3.XVector(), vy and vz trade places with a sign
                    // change: the new vz is the old vy, and the new vy is the negated old vz.
                    if (ang2 == 90.0)
                    {
                        (v3, v2) = (v2, -v3);
                    }
                }

                // jesli katGammaElementu jest rozna od zera
                if (p.katGamma != 0.0)
                {
                    // konwersja stopnie -> radiany.
                    double fi = p.katGamma * Math.PI / 180;
                    // v1 is divided by its length to give the unit axis passed to FO.MacierzObrotu
                    // together with the angle in radians; v1 itself keeps its length.
                    double lengthV1 = v1.Length;
                    // normalizacja wektora v1
                    Vector3D normV1 = v1 / lengthV1;

                    // wykorzystywanie metody CDM statycznej klasy FO
                    Matrix obrotFi = FO.MacierzObrotu(new Matrix(new double[,]
                    {
                        { normV1.X },
                        { normV1.Y },
                        { normV1.Z }
                    }), fi);

                    Matrix matI = new Matrix(new double[,]
                    {
                        { v2.X },
                        { v2.Y },
                        { v2.Z }
                    });

                    Matrix matJ = new Matrix(new double[,]
                    {
                        { v3.X },
                        { v3.Y },
                        { v3.Z }
                    });

                    Matrix wynikI = obrotFi * matI;
                    Matrix wynikJ = obrotFi * matJ;

                    v2.X = wynikI.Data[0, 0]; v2.Y = wynikI.Data[1, 0]; v2.Z = wynikI.Data[2, 0];
                    v3.X = wynikJ.Data[0, 0]; v3.Y = wynikJ.Data[1, 0]; v3.Z = wynikJ.Data[2, 0];
                }

                bar3D.vx = v1; //lokalny kierunek X
                bar3D.vy = v2; //lokalny kierunek Y
                bar3D.vz = v3; //lokalny kierunek Z

                ListaWektorowPreta.Add(p.ID, bar3D);
            }
        }

        #endregion

        #region Tools

        /// <summary>
        /// Domyślny kształt obrysu pomostu to prostokat
        /// </summary>
        /// <param name="kp"></param>
        /// <param name="maxES"></param>
        /// <param name="wspX"></param>
        private void InsertFakeMidPoints(CDMKolekcjaPunktow kp, double maxES, bool wspX, bool cPart)
        {
            // Inserts evenly spaced "f" points between each pair of list neighbours whose gap
            // exceeds maxES, working on X when wspX is true and on Y otherwise. The loop bound is
            // the count taken before inserting, so only original pairs are split, and the list is
            // sorted afterwards. Example: a gap of 5 with maxES 2 gives (int)(5 / 2) = 2 points at
            // steps of 5 / 3 ≈ 1.667, leaving three spaces no longer than maxES.
            int nr = kp.listaPkt.Count;

            double x_knP;
            double x_kn;

            int lwFkWz; //liczba wezlow fikcyjnych miedzy

            for (int i = 0; i < nr - 1; i++)
            {
                x_knP = wspX ? kp.listaPkt[i].X : kp.listaPkt[i].Y;
                x_kn = wspX ? kp.listaPkt[i + 1].X : kp.listaPkt[i + 1].Y;

                lwFkWz = (int)((x_kn - x_knP) / maxES);

                // When lwFkWz is 0, k3 is 0 and the inner loop does not run.
                double k3 = (lwFkWz > 0) ? (x_kn - x_knP) / (lwFkWz + 1) : 0;

                double xy = x_knP;

                for (int j = 0; j < lwFkWz; j++)
                {
                    xy += k3;

                    CDMPunkt pnt = wspX ? new CDMPunkt("f", xy, 0) : new CDMPunkt("f", 0, xy);

                    kp.Add(pnt);
                }
            }

            kp.listaPkt = wspX ? kp.listaPkt.OrderBy(a => a.X).ToList() : kp.listaPkt.OrderBy(a => a.Y).ToList();

            // For c parts in Y, the lowest point equals the last mF row's Y and is dropped so that
            // row is not built twice.
            if(cPart && ! wspX)
            {
                kp.listaPkt.RemoveAt(0);
            }
        }

        /// <summary>
        /// Picks the ID for a station in a given row. Fake and edge stations get "f". Otherwise it
        /// returns the station's own ID or its first extra ID starting with "nr-", or "k" when none
        /// belongs to this row. Example: for row 2, a station "1-3" with extra IDs ["2-1"] returns
        /// "2-1". The ordinal prefix test keeps "11-2" from matching row 1.
        /// </summary>
        private string GivePointName(CDMPunkt pkt, int rowNr)
        {
            if (pkt.ID == "f" || pkt.ID == "cL" || pkt.ID == "cP")
            {
                return "f";
            }
            else
            {
                // Looks for a name that starts with the "row-" prefix.
                string rowPrefix = rowNr + "-";

                if (pkt.ID.StartsWith(rowPrefix, StringComparison.Ordinal))
                {
                    return pkt.ID;
                }
                else
                {
                    if (pkt.ListaInnychID != null)
                    {
                        foreach (string s in pkt.ListaInnychID)
                        {
                            if (s.StartsWith(rowPrefix, StringComparison.Ordinal))
                            {
                                return s;
                            }
                        }
                    }
                }

                return "k";
            }
        }

        /// <summary>
        /// True when id is the point's ID or appears in ListaInnychID; a null ListaInnychID counts
        /// as having no extra IDs.
        /// </summary>
        private bool PointContainsID(CDMPunkt pkt, string id)
        {
            if (pkt.ID == id)
            {
                return true;
            }
            else
            {
                if (pkt.ListaInnychID != null)
                {
                    foreach (string s in pkt.ListaInnychID)
                    {
                        if (s == id)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns points with X = 0 and Y values shifted by dY: "f" at 0 and at Bfund, with "k" at
        /// each row's Y in row order. InsertFakeMidPoints pairs them in this order and sorts only
        /// after inserting.
        /// </summary>
        private CDMKolekcjaPunktow GiveYofRows(ObservableCollection<RzadPali> Rows, double Bfund, double dY = 0)
        {

            CDMKolekcjaPunktow kp = new CDMKolekcjaPunktow();

            CDMPunkt pnta = new CDMPunkt("f", 0, 0 + dY);

            kp.Add(pnta);

            foreach (RzadPali rp in Rows)
            {
                CDMPunkt pnt = new CDMPunkt("k", 0, rp.Y + dY);
                kp.Add(pnt);
            }

            CDMPunkt pnto = new CDMPunkt("f", 0, Bfund + dY);
            kp.Add(pnto);

            return kp;
        }

        /// <summary>
        /// Shifts the point so pktSrBrylyUN lies at the origin in X and Y, leaving Z unshifted,
        /// then maps CDM (X, Y, Z) to WPF (X, Z, −Y). Example: point (3, 2, −1) with centre (1, 1,
        /// −5) becomes (2, −1, −1).
        /// </summary>
        private Point3D ConvertCDMpktToPoint3D(CDMPunkt pkt)
        {
            CDMPunkt pw = new CDMPunkt(pkt.X - pktSrBrylyUN.X, pkt.Y - pktSrBrylyUN.Y, pkt.Z);
            return new Point3D(pw.X, pw.Z, -pw.Y);
        }

        /// <summary>
        /// Writes one line per bar, with its ID and DL joined by "_" and ended by a tab, and puts
        /// the text on the clipboard.
        /// </summary>
        private void WklejDaneDoSchowka()
        {
            StringBuilder nbud = new StringBuilder();

            foreach (var pret in KolPretowAll.listaPretow3D)
            {
                string h = Convert.ToString(pret.DL);
                string tetxt = pret.ID.ToString() + "_" + h + "\t";

                nbud.AppendLine(tetxt);
            }

            Clipboard.SetText(nbud.ToString());
        }

        #endregion

        #region Create Model From BC Source

        /// <summary>
        /// Reads the cap as one knot row from BCdata.capKnots in dictionary order, shifting X so
        /// the first knot sits at 0. Neighbours are joined by bars whose Nr values are taken by
        /// position from BCdata.capBars. Knots flagged "true" or "True" are pile heads; they are
        /// named "1-1", "1-2" and so on and recorded as pile start knots. Example: X values 12.0,
        /// 13.5 and 15.0 give dx = −12 and knots at 0, 1.5 and 3.0.
        /// </summary>
        private void CreateKnotsBarsOfCap_BC(BestCADdata BCdata, UstrojPalowy UP, UkladPali setOfPiles, ref int knotID, ref int barID, ref double dx)
        {
            int counter = 1;
            KolekcjaWezlow3D knots = new KolekcjaWezlow3D();

            dx = -BCdata.capKnots.Values.ToList()[0].X;

            foreach (var p in BCdata.capKnots)
            {
                int knotNr = p.Key;
                CDMPunkt cp = p.Value;

                string ID;

                if (cp.ID == "true" || cp.ID == "True")
                {
                    ID = "1-" + Convert.ToString(counter);
                    counter++;
                }
                else
                {
                    ID = "k";
                }

                // The knot Nr comes from the capKnots key rather than a running counter, so the BC
                // numbering is kept.
                CDMPunkt tmpPnt = new CDMPunkt(ID, Math.Round(cp.X + dx, 3), 0);

                Wezel3D tmpKnot = new Wezel3D(knotID, knotNr, tmpPnt, ID, true);

                if (cp.ID == "true" || cp.ID == "True")
                {
                    KolWezlowStartowychPali.Add(ID, tmpKnot);
                }

                KolWezlowAll.Add(tmpKnot);
                KolWezlowKonstr.Add(tmpKnot);
                knots.Add(tmpKnot);

                UP.fundPlate.MESknots[setOfPiles.nr].Add(tmpKnot);

                _kolPunktowWezlow.Add(tmpPnt);

                knotID++;
            }

            KolWezlowFundWRzedach.Add(knots);
            // The single row uses key 1, which GiveMidKnotInFund_BC reads back.
            KolPretowKonstrPodlFundWRzedach.Add(1, new KolekcjaPretow3D());

            for (int i = 0; i < knots.Count - 1; i++)
            {
                int barNr = BCdata.capBars.Keys.ElementAt(i);

                Wezel3D nr1 = knots.listaWezlow3D[i];
                Wezel3D nr2 = knots.listaWezlow3D[i + 1];

                Pret3D nrPret = new Pret3D(barID, barNr, nr1, nr2, TypPreta.oczep_podl, false);

                KolPretowAll.Add(nrPret);
                KolPretowKonstr.Add(nrPret);

                KolPretowKonstrPodlFundWRzedach[1].Add(nrPret);

                UP.fundPlate.MESbars[setOfPiles.nr].Add(nrPret);

                barID++;
            }
        }

        /// <summary>
        /// Builds each pile's knot chain from BCdata.pilesKnotsData. The first data point is
        /// replaced by the cap knot, and the other points are shifted by dx. Bars join consecutive
        /// knots, with Nr values taken by position from BCdata.pilesBars.
        /// </summary>
        private void CreateKnotsAndBarsOfPiles_BC(BestCADdata BCdata, UstrojPalowy UP, UkladPali setOfPiles, double dx, ref int knotID, ref int barID)
        {
            int j = 0;
            var setOfPilesList = setOfPiles.listOfPiles.Values.ToList();
            // Start knots are taken by their position in the dictionary's enumeration, so the n-th
            // pile data set, the n-th pile and the n-th start knot are treated as one pile.
            var pileCapConn = KolWezlowStartowychPali.Values.ToList();

            foreach (var pileKnots in BCdata.pilesKnotsData)
            {
                Pal p = setOfPilesList[j];

                // zerowanie kolekcji p
                p.MESknots = new KolekcjaWezlow3D();
                p.MESbars = new KolekcjaPretow3D();
                p.MESsupports = new KolekcjaPodpor();

                for (int i = 0; i < pileKnots.Count; i++)
                {
                    var tmpCP = pileKnots[i];

                    if (i == 0)
                    {
                        p.MESknots.Add(pileCapConn[j]);

                        // With przegub, an extra knot is placed just off the dx-shifted first data
                        // point: by −0.001·sin(fi) in X and −0.001·cos(fi) in Z, with fi from
                        // CDM.Deg_Rad(p.alfaY). Its Nr is the data Nr times 100, so 57 becomes
                        // 5700.
                        if (UP.pileConnection == PolaczeniePala.przegub)
                        {
                            double coeff = 0.001;
                            double fi = LC_CDM.CDM.Deg_Rad(p.alfaY);
                            double tstX = coeff * Math.Cos(fi);
                            double tstZ = coeff * Math.Sin(fi);

                            CDMPunkt pnt = new CDMPunkt(tmpCP.x + dx - tstZ, 0, tmpCP.z - tstX);

                            Wezel3D knt = new Wezel3D(knotID, tmpCP.knotNr * 100, pnt, "", true);

                            KolWezlowAll.Add(knt);
                            KolWezlowKonstr.Add(knt);
                            p.MESknots.Add(knt);

                            _kolPunktowWezlow.Add(pnt);

                            knotID++;
                        }
                    }
                    else
                    {
                        CDMPunkt pnt = new CDMPunkt(tmpCP.x + dx, 0, tmpCP.z);

                        Wezel3D knt = new Wezel3D(knotID, tmpCP.knotNr, pnt, "", true);

                        KolWezlowAll.Add(knt);
                        KolWezlowKonstr.Add(knt);
                        p.MESknots.Add(knt);

                        _kolPunktowWezlow.Add(pnt);

                        knotID++;
                    }
                }

                j++;
            }

            int counter = 0;
             
            foreach (Pal p in setOfPiles.listOfPiles.Values)
            {
                List<int> barNrs = BCdata.pilesBars[counter].Keys.ToList();

                if (UP.pileConnection == PolaczeniePala.przegub)
                {
                    // The extra hinge knot adds one bar, so a Nr equal to the first bar Nr times
                    // 100 is put in front to keep numbers and bars aligned.
                    barNrs.Insert(0, barNrs[0] * 100);
                }

                for (int i = 0; i < p.MESknots.listaWezlow3D.Count - 1; i++)
                {
                    Wezel3D Wi = p.MESknots.listaWezlow3D[i];
                    Wezel3D Wj = p.MESknots.listaWezlow3D[i + 1];

                    Pret3D nPret = new Pret3D(barID, barNrs[i], Wi, Wj, TypPreta.pal, false);
                    nPret.nrElementu = p.nr;
                    nPret.katGamma = 0;

                    KolPretowAll.Add(nPret);
                    KolPretowKonstr.Add(nPret);

                    p.MESbars.Add(nPret);

                    barID++;
                }

                counter++;
            }
        }

        /// <summary>
        /// Gives every cap bar one section sized from BCdata.B and BCdata.H, and every pile bar a
        /// pile section. Ecm values come from BCdata.Ecm_forBC through the cap and pile concrete
        /// keys, and the other two material values are fixed.
        /// </summary>
        private void AddCrossSections_BC(BestCADdata BCdata, UstrojPalowy UP, UkladPali setOfPiles)
        {
            PrzekrojPreta prT = new PrzekrojPreta("fund_row_" + Convert.ToString(KolPretowKonstrPodlFundWRzedach.Keys.ToList()[0]), BCdata.B, BCdata.H);

            double Ecm = BCdata.Ecm_forBC[BCdata.concreteCap];

            prT.DodajParametryMaterialowe(Ecm, 25, 0.166);

            KolPrzekrojow.Add(prT);

            foreach (var row in KolPretowKonstrPodlFundWRzedach)
            {
                foreach (Pret3D p in row.Value.listaPretow3D)
                {
                    p.przekroj = prT;
                }
            }
            
            PrzekrojPreta prtP;

            if (UP.crossSectionType == TypPrzekrPopPala.prostokatny)
            {
                prtP = new PrzekrojPreta("pal", UP.B, UP.H);
            }
            else //krulowy
            {
                prtP = new PrzekrojPreta("pal", UP.fi);
            }

            double ecmP= BCdata.Ecm_forBC[BCdata.concretePile];

            prtP.DodajParametryMaterialowe(ecmP, 25, 0.166);

            KolPrzekrojow.Add(prtP);

            PrzekrojPreta prtE2 = new PrzekrojPreta("przegub", 0.01, 0.01);

            prtE2.DodajParametryMaterialowe(ecmP, 25, 0.166);

            KolPrzekrojow.Add(prtE2);
            
            foreach (Pal p in setOfPiles.listOfPiles.Values)
            {
                int counter = 0;

                foreach (Pret3D pr in p.MESbars.listaPretow3D)
                {
                    // The reduced "przegub" section goes only to the first bar of a pile, the one
                    // ending at the extra hinge knot, and only when there is more than one pile.
                    if (UP.pileConnection == PolaczeniePala.przegub && counter == 0 && setOfPiles.listOfPiles.Count > 1)
                    {
                        pr.przekroj = prtE2;
                    }
                    else
                    {
                        pr.przekroj = prtP;
                    }

                    counter++;
                }
            }
        }

        #endregion

    }
}
