/*
 * Loads a pile-grid model from CSV files in the "Dane" folder under App.mainPathBC, and writes
 * finite-element results back as CSV files in a "Wyniki" folder. The constructor runs six readers
 * in a fixed order: main data, cap nodes, cap bars, per-pile nodes, per-pile bars, then loads.
 * Each reader after the first runs only while error is still false, and the per-pile readers
 * depend on n, which the main data sets. Each reader sets error on a missing file, a wrong row
 * count or a conversion exception, and then writes its own name, or an empty string, into
 * errorFolder. SaveResultsToFiles takes the current set of a UstrojPalowy, its first row of piles
 * and that set's results, and writes forces, reactions and displacements. SaveEndTxtFile creates
 * or removes an empty end.txt marker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using LC_CDM;

namespace RusztPalowy
{
    /// <summary>
    /// Holds the input model read once in the constructor, and uses pileConnection from that input
    /// again when it writes results.
    /// </summary>
    public class BestCADdata
    {
        #region Zmienne
        //Wczytane dane
        //--------------
        public struct pileKnots
        {
            public int knotNr { get; set; } //Nr węzła
            public double x { get; set; } //wspólrzędna x węzła
            public double z { get; set; } //wspólrzędna z węzła
            public double Kx { get; set; } //Współczynnik podłoża poziomy
            public double Kz { get; set; } //Współczynnik podłoża pionowy
            public double beta { get; set; } //Współczynnik korekty efektu grupy
            public double Ddop { get; set; } //Bezpieczny współczynnik wyboczeniowy
        }

        public double B { get; set; }
        public double H { get; set; }
        /// <summary>
        /// Read from row 3 of Dane.csv, this sets how many numbered pile files (01W/01P, 02W/02P,
        /// …) the pile readers open.
        /// </summary>
        public int n { get; set; }
        public TypPrzekrPopPala  pileCS { get; set; }
        public double D1 { get; set; }
        public double D2 { get; set; }
        public ConcreteClassBC concretePile { get; set; }
        public ConcreteClassBC concreteCap { get; set; }
        public PolaczeniePala pileConnection { get; set; }
        public Analiza analysisType { get; set; }
        public double loadWidth { get; set; }
        public double lastPileLoadLenght { get; set; }
        public double lastPileLoadValue { get; set; }
        public bool capRotationBlocked { get; set; }
        public bool showResultsImages { get; set; }
        /// <summary>
        /// Cap nodes keyed by the node number from column 0 of OczepW.csv.
        /// </summary>
        public Dictionary<int, CDMPunkt> capKnots { get; set; }
        /// <summary>
        /// Cap bars keyed by bar index, each holding the two node numbers it joins.
        /// </summary>
        public Dictionary<int, int[]> capBars { get; set; }
        /// <summary>
        /// One inner list per pile found, in file order 01, 02, …; each inner list keeps that
        /// file's data rows in order.
        /// </summary>
        public List<List<pileKnots>> pilesKnotsData { get; set; }
        public List<Dictionary<int, int[]>> pilesBars { get; set; }
        /// <summary>
        /// Each entry is {px, pz, pos} taken from the first three columns of one Obc.csv data row.
        /// </summary>
        public List<double[]> loadsList { get; set; }
        /// <summary>
        /// Lookup from concrete class to a fixed value; only six classes have entries, so an
        /// indexer lookup with any other class throws KeyNotFoundException.
        /// </summary>
        public Dictionary<ConcreteClassBC, double> Ecm_forBC = new Dictionary<ConcreteClassBC, double>()
        { {ConcreteClassBC.B30, 31000},{ConcreteClassBC.B37, 32000},{ConcreteClassBC.B45, 34000},{ConcreteClassBC.B50, 35000},{ConcreteClassBC.B55, 36000},{ConcreteClassBC.B60, 37000}};
        #endregion

        #region Operacje na danych
        /// <summary>
        /// Both parameters are ref so the caller learns whether loading failed and, if so, which
        /// reader failed. Since readers are skipped once error is true, errorFolder ends up naming
        /// the first failing reader.
        /// </summary>
        public BestCADdata(ref bool error, ref string errorFolder)
        {
            string mainPatr_read = App.mainPathBC + @"\Dane\";
            ReadMainData(mainPatr_read, ref error, ref errorFolder);
            if (error == false) ReadCapKnots(mainPatr_read, ref error, ref errorFolder);
            if (error == false) ReadCapBars(mainPatr_read, ref error, ref errorFolder);
            if (error == false) ReadPilesKnotsData(mainPatr_read, ref error, ref errorFolder);
            if (error == false) ReadPilesBarsData(mainPatr_read, ref error, ref errorFolder);
            if (error == false) ReadLoads(mainPatr_read, ref error, ref errorFolder);
        }

        /// <summary>
        /// Expects exactly 16 rows. Row 0 is not read, and each value comes from column 1 of rows 1
        /// to 15 in a fixed order, so inserting or reordering rows shifts every field. Any other
        /// row count sets error without showing a message.
        /// </summary>
        private void ReadMainData(string mainPatr_read, ref bool error, ref string errorFolder)
        {
            string filePath = mainPatr_read + @"Dane.csv";
            try
            {
                if (File.Exists(filePath))
                {
                    var vs = Funkcje.ReadCSVfile(filePath);
                    if(vs.Count ==  16)
                    {
                        B = Convert.ToDouble(vs[1][1]);
                        H = Convert.ToDouble(vs[2][1]);
                        n = Convert.ToInt32(vs[3][1]);
                        // The comparison is exact and case-sensitive: only the text "false" gives
                        // okragly, and any other text, including "False", gives prostokatny.
                        pileCS = ((vs[4][1] == "false") ? TypPrzekrPopPala.okragly : TypPrzekrPopPala.prostokatny); 
                        D1 = Convert.ToDouble(vs[5][1]);
                        D2 = Convert.ToDouble(vs[6][1]);
                        // Enum.Parse is case-sensitive here and throws on a name that is not a
                        // ConcreteClassBC member; the catch then reports it.
                        concretePile = (ConcreteClassBC)Enum.Parse(typeof(ConcreteClassBC), vs[7][1]);
                        concreteCap = (ConcreteClassBC)Enum.Parse(typeof(ConcreteClassBC), vs[8][1]);
                        // Only the exact text "true" gives utwierdzenie; every other value falls
                        // back to przegub. The analysis type below follows the same rule in
                        // reverse, with only "false" giving liniowa.
                        pileConnection = (vs[9][1] == "true") ? PolaczeniePala.utwierdzenie : PolaczeniePala.przegub;
                        analysisType = (vs[10][1] == "false") ? Analiza.liniowa : Analiza.nieliniowa;
                        loadWidth = Convert.ToDouble(vs[11][1]);
                        lastPileLoadLenght = Convert.ToDouble(vs[12][1]);
                        lastPileLoadValue = Convert.ToDouble(vs[13][1]);
                        // Unlike the text comparisons above, Convert.ToBoolean accepts "True" or
                        // "true" in any letter case and throws on anything else.
                        capRotationBlocked = Convert.ToBoolean(vs[14][1]);
                        showResultsImages = Convert.ToBoolean(vs[15][1]);
                    }
                    else
                    {
                        error = true;
                    }
                }
                else
                {
                    error = true;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Błąd konwersji danych z pliku 'Dane'. \n\n" + e);
                error = true;
            }
            // On success this clears errorFolder. That is only correct because the constructor
            // calls the readers only while error is still false.
            errorFolder = error ? "Dane" : "";
        }
        /// <summary>
        /// Skips the header row and builds one CDMPunkt per data row. Column 2 is passed in as a
        /// string and column 1 as the width.
        /// </summary>
        private void ReadCapKnots(string mainPatr_read, ref bool error, ref string errorFolder)
        {
            string filePath = mainPatr_read + @"OczepW.csv";
            try
            {
                if (File.Exists(filePath))
                {
                    // The dictionary is created before any row is read, so a row that fails
                    // partway leaves capKnots holding the rows read up to that point.
                    capKnots = new Dictionary<int, CDMPunkt>();
                    var vs = Funkcje.ReadCSVfile(filePath);
                    for (int i = 1; i < vs.Count; i++) //pomijam nagłówek kolumn
                    {
                        int knotNr = Convert.ToInt32(vs[i][0]);
                        double width = Convert.ToDouble(vs[i][1]);
                        CDMPunkt knot = new CDMPunkt(vs[i][2], width, 0, 0);
                        // Add throws ArgumentException on a repeated node number; the catch turns
                        // that into an error with a message box.
                        capKnots.Add(knotNr, knot);
                    }
                }
                else
                {
                    error = true;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Błąd konwersji danych z pliku 'OczepW'. \n\n" + e);
                error = true;
            }
            errorFolder = error ? "OczepW" : "";
        }
        /// <summary>
        /// Reads bar index and its two end-node numbers from each data row of OczepP.csv. A
        /// repeated bar index throws on Add and is reported by the catch.
        /// </summary>
        private void ReadCapBars(string mainPatr_read, ref bool error, ref string errorFolder)
        {
            string filePath = mainPatr_read + @"OczepP.csv";
            try
            {
                if (File.Exists(filePath))
                {
                    capBars = new Dictionary<int, int[]>();
                    var vs = Funkcje.ReadCSVfile(filePath);
                    for (int i = 1; i < vs.Count; i++) //pomijam nagłówek kolumn
                    {
                        int barIndex = Convert.ToInt32(vs[i][0]);
                        int barNr1 = Convert.ToInt32(vs[i][1]); //w bestCAD iteruję się od 1
                        int barNr2 = Convert.ToInt32(vs[i][2]);
                        int[] bar = new int[2] { barNr1, barNr2 };
                        capBars.Add(barIndex, bar);
                    }
                }
                else
                {
                    error = true;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Błąd konwersji danych z pliku 'OczepP'. \n\n" + e);
                error = true;
            }
            errorFolder = error ? "OczepP" : "";
        }
        /// <summary>
        /// Opens one "&lt;NN&gt;W.csv" file per pile for i from 0 to n-1. If n is zero or negative,
        /// no file is read and the result is an empty list with no error.
        /// </summary>
        private void ReadPilesKnotsData(string mainPatr_read, ref bool error, ref string errorFolder)
        {
            try
            {
                pilesKnotsData = new List<List<pileKnots>>();
                for (int i = 0; i < n; i++)
                {
                    // Pads pile numbers to two digits: i = 0 gives "01", i = 8 gives "09", i = 9
                    // gives "10", and i = 99 gives "100".
                    string pileNr = (i < 9) ? ("0" + Convert.ToString(i + 1)) : (Convert.ToString(i + 1));
                    string filePath = mainPatr_read + pileNr + "W" + @".csv";
                    if (File.Exists(filePath))
                    {
                        var knots = new List<pileKnots>();
                        var vs = Funkcje.ReadCSVfile(filePath);
                        // Each data row needs seven columns in the order number, x, z, Kx, Kz,
                        // beta, Ddop; a shorter row throws into the catch.
                        for (int j = 1; j < vs.Count; j++) //pomijam nagłówek kolumn
                        {
                            int knotNr = Convert.ToInt32(vs[j][0]);  //w bestCAD iteruję się od 1
                            double x = Convert.ToDouble(vs[j][1]);
                            double z = Convert.ToDouble(vs[j][2]);
                            double kx = Convert.ToDouble(vs[j][3]);
                            double kz = Convert.ToDouble(vs[j][4]);
                            double beta = Convert.ToDouble(vs[j][5]);
                            double ddop = Convert.ToDouble(vs[j][6]);
                            var knot = new pileKnots()
                            {
                                knotNr = knotNr,
                                x = x,
                                z = z,
                                Kx = kx,
                                Kz = kz,
                                beta = beta,
                                Ddop = ddop
                            };
                            knots.Add(knot);
                        }
                        pilesKnotsData.Add(knots);
                    }
                    else
                    {
                        // A missing file marks the error but the loop goes on to later piles.
                        // pilesKnotsData then holds fewer lists than n, and the lists after the
                        // gap sit at lower indices than their pile numbers.
                        error = true;
                    }

                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Błąd konwersji danych z plików pali. \n\n" + e);
                error = true;
            }
            errorFolder = error ? "PalW" : "";
        }
        /// <summary>
        /// Mirrors ReadPilesKnotsData for "&lt;NN&gt;P.csv" files. Each pile gets a dictionary from
        /// bar index to its two node numbers, and the naming, gap and error rules are the same.
        /// </summary>
        private void ReadPilesBarsData(string mainPatr_read, ref bool error, ref string errorFolder)
        {
            try
            {
                pilesBars = new List<Dictionary<int, int[]>>();
                for (int i = 0; i < n; i++)
                {
                    string pileNr = (i < 9) ? ("0" + Convert.ToString(i + 1)) : (Convert.ToString(i + 1));
                    string filePath = mainPatr_read + pileNr + "P" + @".csv";
                    if (File.Exists(filePath))
                    {
                        var pileBars = new Dictionary<int, int[]>();
                        var vs = Funkcje.ReadCSVfile(filePath);
                        for (int j = 1; j < vs.Count; j++) //pomijam nagłówek kolumn
                        {
                            int barIndex = Convert.ToInt32(vs[j][0]);  //w bestCAD iteruję się od 1
                            int barNr1 = Convert.ToInt32(vs[j][1]);
                            int barNr2 = Convert.ToInt32(vs[j][2]);
                            var bar = new int[2] { barNr1, barNr2 };
                            pileBars.Add(barIndex, bar);
                        }
                        pilesBars.Add(pileBars);
                    }
                    else
                    {
                        error = true;
                    }

                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Błąd konwersji danych z plików pali. \n\n" + e);
                error = true;
            }
            errorFolder = error ? "PalP" : "";
        }
        /// <summary>
        /// Reads one load per data row of Obc.csv. Rows with fewer than three columns throw into
        /// the catch.
        /// </summary>
        private void ReadLoads(string mainPath, ref bool error, ref string errorFolder)
        {
            string filePath = mainPath + @"Obc.csv";
            try
            {
                if (File.Exists(filePath))
                {
                    loadsList = new List<double[]>();
                    var vs = Funkcje.ReadCSVfile(filePath);
                    for (int i = 1; i < vs.Count; i++) //pomijam nagłówek kolumn
                    {
                        var px = Convert.ToDouble(vs[i][0]);
                        var pz = Convert.ToDouble(vs[i][1]);
                        var pos = Convert.ToDouble(vs[i][2]);
                        double[] load = new double[3] { px, pz, pos};
                        loadsList.Add(load);
                    }
                }
                else
                {
                    error = true;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Błąd konwersji danych z pliku 'Obc'. \n\n" + e);
                error = true;
            }
            errorFolder = error ? "Obc" : "";
        }
        #endregion

        #region Zapis wyników
        /// <summary>
        /// Uses only the first row of piles of the current set, together with that set's entry in
        /// RezultatyMES. The output folder is created first so that SaveForces and SaveEndTxtFile
        /// can write into it.
        /// </summary>
        public void SaveResultsToFiles(RusztPalowy.Podpora.UstrojPalowy UP)
        {
            string mainPath_write = App.mainPathBC + @"Wyniki";
            if (!Directory.Exists(mainPath_write))
            {
                Directory.CreateDirectory(mainPath_write);
            }
            var set = UP.currentSet;
            var row = set.rowsOfPiles_mF[0];
            var results = UP.RezultatyMES[set.nr].wynikiMES;
            SaveForces(mainPath_write, results, row, set.nr);
        }
        /// <summary>
        /// Builds three tables in memory, each starting with a header row, and writes them at the
        /// end. Existing files are deleted first so no old rows survive. For each pile, rows come
        /// in this order: displacements of the first bar's start node, then forces and end-node
        /// displacements bar by bar, then support reactions, each repeated for every result stage.
        /// </summary>
        private void SaveForces(string mainPathToSave, RusztPalowy.ModelMES.WynikiMES results, 
            RusztPalowy.Podpora.RzadPali row, int setNr)
        {
            string filePath = mainPathToSave + @"\Sily.csv";
            string filePath2 = mainPathToSave + @"\Reakcje.csv";
            string filePath3 = mainPathToSave + @"\Przemieszczenia.csv";
            if (File.Exists(filePath))
            { File.Delete(filePath); }
            if (File.Exists(filePath2))
            { File.Delete(filePath2); }
            if (File.Exists(filePath3))
            { File.Delete(filePath3); }
            
            var lstlstStr = new List<List<string>>();
            var lstlstStr2 = new List<List<string>>();
            var lstlstStr3 = new List<List<string>>();
            var list0 = new List<string>() {"Nr","Przy","FX","FZ","MY"};
            lstlstStr.Add(list0);
            var list0_3 = new List<string>() { "Nr", "Przy", "UX", "UZ" };
            lstlstStr3.Add(list0_3);
            var list00 = new List<string>() { "Nr", "Przy", "FX", "FZ" };
            lstlstStr2.Add(list00);
            
            foreach (var pile in row.piles)
            {
                // The bar loop below writes displacements only for each bar's end node (Wj). This
                // block adds the start node (Wi) of the first bar so the pile's top node also
                // appears in the displacement table.
                var firstBar = pile.MESbars.listaPretow3D[0];
                foreach (var result in results.Rezultaty)
                {
                    // Result keys count from 0 and the files count stages from 1, so key 0 is
                    // written as stage "1".
                    int stageNr = result.Key + 1;

                    var list1 = new List<string>();
                    list1.Add(Convert.ToString(firstBar.Wi.Nr));
                    list1.Add(Convert.ToString(stageNr));
                    // When a stage has no node displacements, "0" is written for both components
                    // so every row keeps four columns.
                    if (result.Value.ListaPrzemGlobWezlow.Count > 0)
                    {
                        var preswezla = result.Value.ListaPrzemGlobWezlow[firstBar.Wi.ID];
                        list1.Add(Convert.ToString(preswezla.Vx));
                        list1.Add(Convert.ToString(preswezla.Vz));
                    }
                    else
                    {
                        list1.Add("0");
                        list1.Add("0");
                    }
                    lstlstStr3.Add(list1);
                }
                
                // k counts bars. With a przegub connection the first bar is skipped entirely, so
                // no forces and no end-node displacements are written for it.
                int k = 0;
                foreach (var bar in pile.MESbars.listaPretow3D)
                {
                    if(pileConnection == PolaczeniePala.przegub && k == 0)
                    { k += 1; continue; }
                    foreach (var result in results.Rezultaty)
                    {
                        int stageNr = result.Key+1;

                        var list1 = new List<string>();
                        list1.Add(Convert.ToString(bar.Nr));
                        list1.Add(Convert.ToString(stageNr));
                        if (result.Value.ListaSilWewn.Count > 0)
                        {
                            // Internal forces are looked up by the bar's ID, while the first
                            // column of the row shows its Nr.
                            var sileprzekroju = result.Value.ListaSilWewn[bar.ID];
                            list1.Add(Convert.ToString(sileprzekroju.Fxi));
                            list1.Add(Convert.ToString(sileprzekroju.Fzi));
                            list1.Add(Convert.ToString(sileprzekroju.Myi));
                        }
                        else
                        {
                            list1.Add("0");
                            list1.Add("0");
                            list1.Add("0");
                        }
                            
                        lstlstStr.Add(list1);

                        var list2 = new List<string>();
                        list2.Add(Convert.ToString(bar.Wj.Nr));
                        list2.Add(Convert.ToString(stageNr));
                        if (result.Value.ListaPrzemGlobWezlow.Count > 0)
                        {
                            var preswezla = result.Value.ListaPrzemGlobWezlow[bar.Wj.ID];
                            list2.Add(Convert.ToString(preswezla.Vx));
                            list2.Add(Convert.ToString(preswezla.Vz));
                        }
                        else
                        {
                            list2.Add("0");
                            list2.Add("0");
                        }
                        
                        lstlstStr3.Add(list2);
                    }
                    k += 1;
                }
                // p counts supports. With a przegub connection the support at position 1 is left
                // out of the reaction table.
                int p = 0;
                foreach (var supp in pile.MESsupports.listaPodpor)
                {
                    if(pileConnection == PolaczeniePala.przegub && p == 1)
                    {p += 1; continue;}
                    foreach (var result in results.Rezultaty)
                    {
                        int stageNr0 = result.Key;                            
                        int stageNr = stageNr0 + 1;
                        // Checks whether this support still exists in the row's final support set
                        // for the same stage index. If it does, the computed reaction is written;
                        // otherwise the code falls through to the limit-value branch below.
                        var kkkk = row.FinalMESsupports[stageNr0].listaPodpor.Find(podpora => podpora.ID == supp.ID);
                        if ( kkkk != null)
                        {
                            var list1 = new List<string>();
                            list1.Add(Convert.ToString(supp.wezel.Nr));
                            list1.Add(Convert.ToString(stageNr));

                            if (result.Value.ListaReakcji.Count > 0)
                            {
                                // Reactions are looked up by support ID. Both FX and FZ come from
                                // the result, not from the node's stored data.
                                var reakcja = result.Value.ListaReakcji[supp.ID];
                                var lokalny_kryterium = pile.knotsKxyzRgrData[supp.wezel.Nr];
                                list1.Add(Convert.ToString(reakcja.Fx));
                                list1.Add(Convert.ToString(reakcja.Fz));
                            }
                            else
                            {
                                list1.Add("0");
                                list1.Add("0");
                            }

                            
                            lstlstStr2.Add(list1);
                        }
                        else
                        {
                            // For a support absent from that stage's final set, the row holds the
                            // node's Rgrx value from knotsKxyzRgrData as FX and "0" as FZ. A node
                            // number missing from that dictionary throws, and this method has no
                            // catch.
                            RusztPalowy.Podpora.Pal.kxyzRgrData podporagraniczna
                                = pile.knotsKxyzRgrData[supp.wezel.Nr];
                            var list1 = new List<string>();
                            list1.Add(Convert.ToString(supp.wezel.Nr));
                            list1.Add(Convert.ToString(stageNr));
                            list1.Add(Convert.ToString(podporagraniczna.Rgrx));
                            list1.Add("0");
                            

                            lstlstStr2.Add(list1);
                        }
                        
                    }
                    p += 1;
                }
            }

            // Writes the files in the order forces, displacements, reactions. The reaction table
            // goes to Reakcje.csv even though it is built third.
            Funkcje.SaveToCSVfile(filePath, lstlstStr);
            Funkcje.SaveToCSVfile(filePath3, lstlstStr3);
            Funkcje.SaveToCSVfile(filePath2, lstlstStr2);
        }
        /// <summary>
        /// With true, deletes end.txt if it exists; with false, creates an empty end.txt, replacing
        /// any existing one. Creating the file needs the Wyniki folder to exist, which
        /// SaveResultsToFiles ensures.
        /// </summary>
        public void SaveEndTxtFile(bool onlyRemoveEndFile)
        {
            string mainPathToSave = App.mainPathBC + @"Wyniki\end.txt";
            if (onlyRemoveEndFile)
            {
                if (File.Exists(mainPathToSave)) { File.Delete(mainPathToSave); return; }
            }
            else
            {
                // The using block disposes the StreamWriter at once, so the file is closed with
                // zero length and only its presence carries meaning.
                using (File.CreateText(mainPathToSave)) { }
            }
        }
        #endregion
    }
}
