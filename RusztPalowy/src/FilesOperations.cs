/*
 * Runs the main window's file dialogs: it opens and saves .bpr project files and imports .xabut
 * data that rebuilds the foundation plate and every pile set. Each public method first checks
 * MainWindow.isRegistered, and when that is false it only shows a notice. Opening and Save As
 * share a one-line DirectoryInfo.txt under Documents that stores the last project folder. They
 * read it to set where the dialog starts and rewrite it after a load or save that succeeds. The
 * window title holds the current file path, which SaveFile reads back. Import reads the foundation
 * type first, then its dimensions, then rebuilds the pile sets, and SerializationMWdata passes
 * stored window flags and the language on through an event.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace RusztPalowy
{
    /// <summary>
    /// The class holds only static state, so the load/save flags and remembered folders are shared
    /// by every caller for the life of the process.
    /// </summary>
    [Serializable]
    public static class FilesOperations
    {
        //statyczne atrybuty dla odczytywania i zapisywania plików
        private static string _loadFilePath;
        /// <summary>
        /// Folder of the last file saved through Save As; it is written to DirectoryInfo.txt right
        /// after being set.
        /// </summary>
        private static string _saveFilePath;
        /// <summary>
        /// Filled by reference from Funkcje.SaveAsBinaryFile; SaveFileAs stops before touching the
        /// title or the remembered folder when it is false.
        /// </summary>
        private static bool _savedCorrectly;
        /// <summary>
        /// Filled by reference from Funkcje.LoadFromBinaryFile; OpenFile returns early when it is
        /// false.
        /// </summary>
        private static bool _loadedCorrectly;
        /// <summary>
        /// When true, a successful Save As shows the new-project caption as the window title
        /// instead of the saved path.
        /// </summary>
        private static bool _newFileOpening;

        //metoda otwierania pliku
        public static void OpenFile(MainWindow _mw)
        {
            // For an unregistered user no dialog opens and no folder is created; only the notice
            // appears.
            if (_mw.isRegistered)
            {
                OpenFileDialog openDlg = new OpenFileDialog();
                openDlg.Filter = "txt Files (*.bpr)|*.bpr";

                string initialDir = string.Empty;
                // The default start folder is Save under the user's Documents folder, created on
                // demand so the dialog can start in a folder that exists.
                string mainDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                    + @"\BestPalRuszt\Save";
                if (!Directory.Exists(mainDir))
                {
                    Directory.CreateDirectory(mainDir);
                }
                initialDir = mainDir;

                string dataDiretory = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                    + @"\BestPalRuszt\Data";
                if (!Directory.Exists(dataDiretory))
                {
                    Directory.CreateDirectory(dataDiretory);
                }
                // The text file holds a single line: the folder of the last opened or saved
                // project.
                string dataFilePath = dataDiretory + @"\DirectoryInfo.txt";
                //sprawdzanie czy istnieje plik w którym mogą być zapisane inormacje, gdzie ostatio była otwierana inna
                //dłubanka, w takim przypadku inicjalnie otwiraj w tej lokalizacji
                if (File.Exists(dataFilePath))
                {
                    StreamReader reader = null;
                    try
                    {
                        reader = new StreamReader(dataFilePath);
                        // Only the first line is read; an empty file gives null, which the
                        // existence check below turns back into the Save folder.
                        initialDir = reader.ReadLine();
                        reader.Close();
                    }
                    catch (Exception ex)
                    {
                        // A read failure is reported but does not stop the dialog; initialDir
                        // keeps its earlier value, and the check below may still reset it.
                        System.Windows.MessageBox.Show(TranslationSource.DDD("fo_readingFileError") + ex, "BestPalRuszt",
                            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                    }
                    finally
                    {
                        if (reader != null)
                        {
                            reader.Close();
                        }
                    }

                    // This handles a remembered folder that was deleted, moved or unreadable by
                    // going back to the default Save folder.
                    if (!Directory.Exists(initialDir))
                    {
                        initialDir = mainDir;
                    }
                }

                openDlg.InitialDirectory = initialDir;
                openDlg.Title = TranslationSource.DDD("fo_fileOpening");
                openDlg.FileName = TranslationSource.DDD("fo_showFile");

                // ShowDialog returns a nullable bool, and only an explicit true (the user
                // confirmed a file) goes on to load.
                bool? result = openDlg.ShowDialog();
                if (result == true)
                {
                    //otwieranie pliku
                    Funkcje.LoadFromBinaryFile(openDlg.FileName, _mw, ref _loadedCorrectly);
                    if (_loadedCorrectly == false)
                    {
                        // After a failed load the title and the remembered folder stay as they
                        // were.
                        return;
                    }
                    // The title stores the full path, which SaveFile later uses as the target
                    // file.
                    _mw.Title = openDlg.FileName;

                    StreamWriter writer = null;
                    try
                    {   //zapisywanie katalogu dłubanki w pliku info.
                        // Only the folder is kept, e.g. C:\Work\a.bpr gives C:\Work, and it
                        // replaces the previous line in the info file.
                        _loadFilePath = Path.GetDirectoryName(openDlg.FileName);
                        writer = new StreamWriter(dataFilePath);
                        writer.WriteLine(_loadFilePath);
                        writer.Close();
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show(TranslationSource.DDD("fo_savingFileError") + ex, "BestPalRuszt",
                            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                    }
                    finally
                    {
                        if (writer != null)
                        {
                            writer.Close();
                        }
                    }
                }
            }
            else
            {
                UnregisteredInfoMessage();
            }
        }
        //metoda zapisywania pliku bez otwierania okna dialogowego
        public static void SaveFile(MainWindow _mw)
        {
            // Same registration gate as opening; unregistered users only see the notice.
            if (_mw.isRegistered)
            {
                // The title is treated as a file path. If no such file exists, for example while
                // the title is a new-project caption, saving goes through the Save As dialog
                // instead.
                string fileToSavePath = _mw.Title;
                if (File.Exists(fileToSavePath))
                {   //jeżeli ścieżka istnieje
                    // The existing file is overwritten in place, and the remembered folder is not
                    // updated on this path.
                    Funkcje.SaveAsBinaryFile(_mw, fileToSavePath, ref _savedCorrectly);
                    return;
                }
                else
                {   //jeżeli nie - otwórz okno zapisywania
                    SaveFileAs(_mw);
                }
            }
            else
            {
                UnregisteredInfoMessage();
            }
        }

        //metoda zapisywania pliku z przypisem "save as..."
        public static void SaveFileAs(MainWindow _mw)
        {
            if (_mw.isRegistered)
            {
                //okno dialogowe zapisu pliku
                SaveFileDialog saveDlg = new SaveFileDialog();
                saveDlg.Filter = "txt Files (*.bpr)|*.bpr";

                string initialDir = string.Empty;
                // The start folder is resolved the same way as in OpenFile: default Save folder,
                // then the remembered folder if it still exists.
                string mainDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                    + @"\BestPalRuszt\Save";
                if (!Directory.Exists(mainDir))
                {
                    Directory.CreateDirectory(mainDir);
                }
                initialDir = mainDir;

                string dataDiretory = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                    + @"\BestPalRuszt\Data";
                if (!Directory.Exists(dataDiretory))
                {
                    Directory.CreateDirectory(dataDiretory);
                }
                string dataFilePath = dataDiretory + @"\DirectoryInfo.txt";
                //sprawdzanie czy istnieje plik w którym mogą być zapisane inormacje, gdzie ostatio była otwierana inna
                //dłubanka, w takim przypadku inicjalnie otwiraj w tej lokalizacji
                if (File.Exists(dataFilePath))
                {
                    StreamReader reader = null;
                    try
                    {
                        reader = new StreamReader(dataFilePath);
                        initialDir = reader.ReadLine();
                        reader.Close();
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show(TranslationSource.DDD("fo_readingFileError") + ex, "BestPalRuszt",
                            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                    }
                    finally
                    {
                        if (reader != null)
                        {
                            reader.Close();
                        }
                    }

                    // A missing or null remembered folder goes back to the default Save folder
                    // before the file-name search below uses it.
                    if (!Directory.Exists(initialDir))
                    {
                        initialDir = mainDir;
                    }
                }

                saveDlg.InitialDirectory = initialDir;
                //jeżeli plik o nazwie BPRoblX nie istnieje, przypisz taką nazwę
                int analiza = Funkcje.analizeCatalogue(new DirectoryInfo(initialDir)) + 1;
                for (int i = analiza; i >= 0; i++)
                {
                    saveDlg.FileName = "BPRobl_" + i;
                    // The dialog's FileName has no extension here, so .bpr is added for the
                    // existence check.
                    if (!File.Exists(initialDir + @"\" + saveDlg.FileName + ".bpr"))
                    {
                        saveDlg.FileName = "BPRobl_" + i;
                        break;
                    }
                }
                saveDlg.Title = TranslationSource.DDD("fo_fileSaving");

                // Only an explicit true from the dialog leads to writing; cancelling leaves the
                // title and info file unchanged.
                bool? result = saveDlg.ShowDialog();
                if (result == true)
                {   //zapis pliku
                    // After the dialog closes, FileName holds the full chosen path, including the
                    // extension the filter supplies.
                    Funkcje.SaveAsBinaryFile(_mw, saveDlg.FileName, ref _savedCorrectly);
                    if (_savedCorrectly == false)
                    {
                        return;
                    }
                    //potwierdzenie zapisu
                    if (!_newFileOpening)
                    {
                        _mw.Title = saveDlg.FileName;
                    }
                    else
                    {
                        _mw.Title = TranslationSource.DDD("fo_newProject");
                    }
                    // The saved file's folder becomes the remembered start folder for both opening
                    // and saving.
                    _saveFilePath = Path.GetDirectoryName(saveDlg.FileName);
                    StreamWriter writer = null;
                    try
                    {   //zapisywanie katalogu dłubanki w pliku info.
                        writer = new StreamWriter(dataFilePath);
                        writer.WriteLine(_saveFilePath);
                        writer.Close();
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show(TranslationSource.DDD("fo_savingFileError") + ex, "BestPalRuszt",
                            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                    }
                    finally
                    {
                        if (writer != null)
                        {
                            writer.Close();
                        }
                    }
                }
            }
            else
            {
                UnregisteredInfoMessage();
            }
        }

        //metoda importu danych z BA
        public static void ImportPilesSetsDataBA(MainWindow mw, ref bool importOK)
        {
            // Unregistered callers get the notice and importOK is set false.
            if (mw.isRegistered)
            {
                OpenFileDialog importDlg = new OpenFileDialog();
                importDlg.Filter = "txt Files (*.xabut)|*.xabut";

                string initialDir = string.Empty;
                // The import uses its own Save and Data folders under Documents, so its start
                // folder is remembered apart from project files; this method only reads that info
                // file and never writes it.
                string mainDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                    + @"\BestAbut\Save";
                if (!Directory.Exists(mainDir))
                {
                    Directory.CreateDirectory(mainDir);
                }
                initialDir = mainDir;

                string dataDiretory = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                    + @"\BestAbut\Data";
                if (!Directory.Exists(dataDiretory))
                {
                    Directory.CreateDirectory(dataDiretory);
                }
                string dataFilePath = dataDiretory + @"\DirectoryInfo.txt";
                //sprawdzanie czy istnieje plik w którym mogą być zapisane inormacje, gdzie ostatio była otwierana inna
                //dłubanka, w takim przypadku inicjalnie otwiraj w tej lokalizacji
                if (File.Exists(dataFilePath))
                {
                    StreamReader reader = null;
                    try
                    {
                        reader = new StreamReader(dataFilePath);
                        initialDir = reader.ReadLine();
                        reader.Close();
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show(TranslationSource.DDD("fo_importError") + ex, "BestPalRuszt",
                            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                    }
                    finally
                    {
                        if (reader != null)
                        {
                            reader.Close();
                        }
                    }

                    if (!Directory.Exists(initialDir))
                    {
                        initialDir = mainDir;
                    }
                }

                // The start folder falls back to the import Save folder when the remembered one is
                // missing.
                importDlg.InitialDirectory = initialDir;
                importDlg.Title = TranslationSource.DDD("fo_dataImport");
                importDlg.FileName = TranslationSource.DDD("fo_showImportFile1");

                bool? result = importDlg.ShowDialog();
                if (result == true)
                {   //wczytanie pliku
                    bool deserializeOK = false;
                    // The chosen file is deserialized from XML into BAdane, and success is
                    // reported through deserializeOK.
                    BAdane deseredData = Funkcje.LoadFromXMLFile<BAdane>(importDlg.FileName, ref deserializeOK);

                    if (deserializeOK)
                    {   //wyzerowanie wszystkich zmiennych danych metody wchytującej dane
                        // The body type letter decides which body's fields (A, B or C) are read
                        // for the foundation.
                        string korpType = deseredData.Geometria.Korp.TypKorpusu;
                        // These zero defaults matter: any dimension the reader does not set, such
                        // as the channel sizes for body C, reaches the plate as 0.
                        double fundH1 = 0.0;
                        double fundH2 = 0.0;
                        double fundB = 0.0;
                        double fundL = 0.0;
                        double cLB = 0.0;
                        double cLL = 0.0;
                        double cPB = 0.0;
                        double cPL = 0.0;
                        double fundAngle = 0.0;

                        //wczytanie danych wpływających na wymiary fundamentu
                        TypFund ft = GetFundType(deseredData, korpType);
                        ReadFundDimensions(korpType, ft, deseredData, ref fundH1, ref fundH2, ref fundB, ref fundL,
                            ref cLB, ref cLL, ref cPB, ref cPL, ref fundAngle);
                        //edycja szablonu fundamentu danymi z BA
                        mw.UP.fundPlate.SetImportedFromBAdata(ft, fundH1, fundH2, fundB, fundL, cLB, cLL, cPB, cPL, fundAngle);
                        //stworzenie kolekcji układów pali
                        CreateNewPilesSetsFromBAdata(mw, deseredData, ft);

                        //potwierdzenie importu danych
                        importOK = true;
                    }
                }
                else
                {
                    // A cancelled dialog reports failure and leaves the current plate and pile
                    // sets untouched.
                    importOK = false;
                    return;
                }

            }
            else
            {
                UnregisteredInfoMessage();
                importOK = false;
            }
        }
        #region methods supporting ImportPilesSetsDataBa
        /// <summary>
        /// Reads the typFund flag of the body matching korpType. A value of 0 gives czworoboczny
        /// and any other value gives ceowy; a type letter other than A, B or C falls back to
        /// czworoboczny.
        /// </summary>
        private static TypFund GetFundType(BAdane data, string korpType)
        {
            switch (korpType)
            {
                case "A":
                    return (data.Geometria.Rzut.RzutKorpA.typFundA == 0) ? TypFund.czworoboczny : TypFund.ceowy;
                case "B":
                    return (data.Geometria.Rzut.RzutKorpB.typFundB == 0) ? TypFund.czworoboczny : TypFund.ceowy;
                case "C":
                    return (data.Geometria.Rzut.RzutKorpC.typFundC == 0) ? TypFund.czworoboczny : TypFund.ceowy; // dla korpusu C najgorzej jest z zakwalifikowaniem!
                default:
                    return TypFund.czworoboczny;
            }
        }

        /// <summary>
        /// Writes the overall dimensions into the ref outputs: h1 is f3, h2 is f3 minus f5, and B
        /// is f2. For example, f3 = 2.0 and f5 = 0.5 give h1 = 2.0 and h2 = 1.5. An unknown body
        /// letter leaves h1, h2, B, L and the angle at the caller's values.
        /// </summary>
        private static void ReadFundDimensions(string korpType, TypFund ft, BAdane data,
            ref double h1, ref double h2, ref double B, ref double L, ref double cLB, ref double cLL, ref double cPB, ref double cPL, ref double fundAngle)
        {   //określenie wymiarów gabarytowych w odniesieniu do wybranego korpusu utraktywniającego geometrię fundamentu
            switch (korpType)
            {
                case "A":
                    h1 = data.Geometria.Korp.KorpA.TB_kA_f3;
                    h2 = data.Geometria.Korp.KorpA.TB_kA_f3 - data.Geometria.Korp.KorpA.TB_kA_f5;
                    B = data.Geometria.Korp.KorpA.TB_kA_f2;
                    // Length is the body length plus the left and right offsets, e.g. 10.0 + 0.5 +
                    // 0.5 = 11.0.
                    L = data.Geometria.Rzut.RzutKorpA.TB_rzA_Lk + data.Geometria.Rzut.RzutKorpA.TB_rzA_odsL + data.Geometria.Rzut.RzutKorpA.TB_rzA_odsP;
                    // Channel shelf widths and lengths are read only for a ceowy foundation.
                    if (ft == TypFund.ceowy)
                    {
                        cLB = data.Geometria.Rzut.RzutKorpA.TB_rzA_fcL;
                        cLL = data.Geometria.Rzut.RzutKorpA.TB_rzA_LcL;
                        cPB = data.Geometria.Rzut.RzutKorpA.TB_rzA_fcP;
                        cPL = data.Geometria.Rzut.RzutKorpA.TB_rzA_LcP;
                    }
                    fundAngle = data.Geometria.Rzut.RzutKorpA.TB_rzA_alfa;
                    break;
                case "B":
                    h1 = data.Geometria.Korp.KorpB.TB_kB_f3;
                    h2 = data.Geometria.Korp.KorpB.TB_kB_f3 - data.Geometria.Korp.KorpB.TB_kB_f5;
                    B = data.Geometria.Korp.KorpB.TB_kB_f2;
                    L = data.Geometria.Rzut.RzutKorpB.TB_rzB_Lk + data.Geometria.Rzut.RzutKorpB.TB_rzB_odsL + data.Geometria.Rzut.RzutKorpB.TB_rzB_odsP;
                    if (ft == TypFund.ceowy)
                    {
                        cLB = data.Geometria.Rzut.RzutKorpB.TB_rzB_fcL;
                        cLL = data.Geometria.Rzut.RzutKorpB.TB_rzB_LcL;
                        cPB = data.Geometria.Rzut.RzutKorpB.TB_rzB_fcP;
                        cPL = data.Geometria.Rzut.RzutKorpB.TB_rzB_LcP;
                    }
                    fundAngle = data.Geometria.Rzut.RzutKorpB.TB_rzB_alfa;
                    break;
                case "C":
                    h1 = data.Geometria.Korp.KorpC.TB_kC_f3;
                    h2 = data.Geometria.Korp.KorpC.TB_kC_f3 - data.Geometria.Korp.KorpC.TB_kC_f5;
                    B = data.Geometria.Korp.KorpC.TB_kC_f2;
                    // Body C takes the foundation length directly and reads no channel dimensions,
                    // so those keep the caller's values even when the type is ceowy.
                    L = data.Geometria.Rzut.RzutKorpC.TB_rzC_Lf;
                    // Body C gets no angle from the data; it is always set to 90 degrees.
                    fundAngle = 90.0;
                    break;
            }
            //dla fundamentów CZWOROBOCZNYCH wyzeruj ewentualne pozostałości po fundamencie typu C
            if (ft == TypFund.czworoboczny)
            {
                // For a four-sided foundation the channel values are zeroed whatever case ran
                // above, so no channel size from the caller's inputs survives.
                cLB = 0.0;
                cLL = 0.0;
                cPB = 0.0;
                cPL = 0.0;
            }
        }

        /// <summary>
        /// Replaces all existing pile sets with ones built from the imported rows. It must run
        /// after the plate is updated, because it reads fundPlate.B, L, cL_L, cP_L and fundAngle.
        /// </summary>
        private static void CreateNewPilesSetsFromBAdata(MainWindow mw, BAdane data, TypFund ft)
        {
            //ustawienia domyślne
            mw.UP.pilesSets.Clear();
            mw.UP.crossSectionType = TypPrzekrPopPala.okragly;
            // The diameter is rounded to two decimals, e.g. 0.6049 becomes 0.6.
            mw.UP.fi = Math.Round(data.RusztPalowy.SrednicaPali, 2);

            // Imported rows give A from one side of the plate, and the row position is converted
            // to a distance from the other edge as B minus A.
            double distToTheEdge = mw.UP.fundPlate.B;
            // A fixed 6.0 spacing between rows is passed to every created row.
            double distBetweenRows = 6.0;
            double fundAngle = mw.UP.fundPlate.fundAngle;

            // Sets are numbered from 1 in the order they appear in the imported list.
            int indexSet = 1;

            foreach (var item in data.RusztPalowy.zapisaneUkladyPali)
            {   //tworzenie pojedynczych układów pali
                Podpora.UkladPali newUP = new Podpora.UkladPali(indexSet, ft);
                int indexRow = 1;

                // Rows are walked from last to first, so the last stored row gets row number 1.
                for (int i = item.zapisaneRzedyPali.Count - 1; i > -1; i--)
                {   //tworzenie rzędów pali typu 1  i typu 2
                    RzadPali_Dane currentRowA = item.zapisaneRzedyPali[i];
                    
                    // A non-negative A puts the row on the main foundation body; a negative A
                    // means a channel-shelf row.
                    if (currentRowA.A >= 0.0)
                    {   //rząd typu 1 dodaj do metody różnej w przypadku rodzaju fundamentu trapezowego
                        // For example, B = 8.0 and A = 2.5 give 5.5. A row with A larger than B
                        // gives a negative distance and is skipped without using up a row number.
                        double distanceFromFundEdge = distToTheEdge - currentRowA.A;
                        if (distanceFromFundEdge >= 0.0)
                        {
                            Podpora.RzadPali newRow = new Podpora.RzadPali(indexRow, currentRowA.BL, distanceFromFundEdge, currentRowA.S, currentRowA.liczba,
                            distBetweenRows, fundAngle);
                            newUP.rowsOfPiles_mF.Add(newRow);
                            indexRow++;
                        }                      
                    }
                    else
                    {   //rząd typu 2 trzeba podzielić w przypadku rodzaju fundamentu ceowego
                        // With a four-sided foundation, negative-A rows have no shelf to go to and
                        // are dropped.
                        if (ft == TypFund.ceowy)
                        {
                            // A two-pile row is split when its first pile lies within the left
                            // shelf length and its second pile (BL + S) reaches the right shelf,
                            // which starts at L - cP_L. For example, L = 12, cL_L = 3 and cP_L = 3
                            // put the right shelf at 9, so BL = 2 and S = 8 give 10 ≥ 9 and the
                            // row is split.
                            if (currentRowA.liczba == 2 && currentRowA.BL <= mw.UP.fundPlate.cL_L && (currentRowA.BL + currentRowA.S) >= (mw.UP.fundPlate.L - mw.UP.fundPlate.cP_L))
                            {   //dwa rzędy pojedyncze
                                //pierwa linia jest na półce lewej
                                Podpora.RzadPali newRowL = new Podpora.RzadPali(indexRow, currentRowA.BL, 
                                    -currentRowA.A, 1, 1, distBetweenRows, fundAngle);
                                // Each half becomes a single-pile row; the negated A gives a
                                // positive distance from the edge.
                                newUP.rowsOfPiles_cL.Add(newRowL);
                                indexRow++;
                                //druga na półce prawej
                                double distanceOnRightPlate = (currentRowA.BL + currentRowA.S) - (mw.UP.fundPlate.L - mw.UP.fundPlate.cP_L);
                                Podpora.RzadPali newRowR = new Podpora.RzadPali(indexRow, distanceOnRightPlate,
                                    -currentRowA.A, 1, 1, distBetweenRows, fundAngle);
                                newUP.rowsOfPiles_cP.Add(newRowR);
                                indexRow++;
                            }
                            else if (currentRowA.BL <= mw.UP.fundPlate.cL_L)
                            {
                                Podpora.RzadPali newRow = new Podpora.RzadPali(indexRow, currentRowA.BL,
                                    -currentRowA.A, currentRowA.S, currentRowA.liczba, distBetweenRows, fundAngle);
                                newUP.rowsOfPiles_cL.Add(newRow);
                                indexRow++;
                            }
                            else
                            {
                                // Any other row goes to the right shelf, with its start shifted by
                                // the shelf start, e.g. BL = 10 with the shelf at 9 gives 1.
                                double distanceOnPlate = currentRowA.BL - (mw.UP.fundPlate.L - mw.UP.fundPlate.cP_L);
                                Podpora.RzadPali newRow = new Podpora.RzadPali(indexRow, distanceOnPlate,
                                    -currentRowA.A, currentRowA.S, currentRowA.liczba, distBetweenRows, fundAngle);
                                newUP.rowsOfPiles_cP.Add(newRow);
                                indexRow++;
                            }
                        }                       
                    }

                }
                // Numbering and pile collection run only after every row of the set is added, so
                // they see the final rows.
                newUP.setPileNumbers();                         //nadanie numerów kolejnych do włączonych rzędów
                newUP.populateListOfPiles();                    //przypisanie pali z włączonych rzędów do kolekcji
                mw.UP.pilesSets.Add(newUP);
                indexSet++;
            }
            // The first rebuilt set becomes the current one.
            mw.UP.indexCurrentSet = 0;
        }
        #endregion
        #region auxiliary methods for registered/unregistered user    
        //metoda wyświetlająca wiadomość dla nieautoryzowanego użykwnika
        private static void UnregisteredInfoMessage()
        {
            // The same notice is used by every public method when the user is not registered.
            System.Windows.MessageBox.Show(TranslationSource.DDD("fo_infoDemoVersion"), "BestPalRuszt",
                            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
        }
        #endregion

    }
    //klasa zawierająca serializowane dane
    [Serializable()] public class SerializationMWdata
    {
        /// <summary>
        /// These backing fields are the serialized state; the properties below only wrap them.
        /// </summary>
        private bool _correctSoilAndGeometry;
        private bool _currentStaticCalculations;
        private bool _currentReinfCalculations;
        private string _language;

        public bool correctSoilAndGeometry { get => _correctSoilAndGeometry; set => _correctSoilAndGeometry = value; }
        public bool currentStaticCalculations { get => _currentStaticCalculations; set => _currentStaticCalculations = value; }
        public bool currentReinfCalculations { get => _currentReinfCalculations; set => _currentReinfCalculations = value; }
        public string language { get => _language; set => _language = value; }

        // Methods
        public void PassDeserializeDataToMW()
        {   //metoda wysyłające zdeserializowane dane
            // Raises the event with the four stored values in field order. The event starts with
            // an empty delegate, so Invoke does not fail without subscribers, and its backing
            // field is marked NonSerialized, so handlers are not serialized along with the data.
            SetDeserializeData.Invoke(correctSoilAndGeometry, currentStaticCalculations, 
                currentReinfCalculations, language);
        }
        // Events
        [field: NonSerialized]
        public event Action<bool, bool, bool, string> SetDeserializeData = delegate { };
    }
}
