using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows;
using Microsoft.Win32;
using RusztPalowy.MainWindowPages;

namespace RusztPalowy
{
    public static class FO
    {
        /// <summary>
        /// Otwiera plik z dysku komputera używając okienka OpenFileDialog (formatu tekstowego)
        /// </summary>
        /// <returns> Lokalizację pliku </returns>
        public static string OpenFileDialog_Txt(string tekstOkienka)
        {
            // Returned unchanged when the dialog is cancelled, so callers get an empty path rather
            // than null.
            string tmp = "";
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = tekstOkienka;
            openFileDialog.Filter = "txt files (*.txt) | *.txt";
            // Filter holds a single entry, so an index of 2 is out of range and the dialog falls
            // back to the first filter.
            openFileDialog.FilterIndex = 2;
            openFileDialog.RestoreDirectory = true;

            if (openFileDialog.ShowDialog() == true)
            {
                tmp = openFileDialog.FileName;
            }
            return tmp;
        }
        /// <summary>
        /// Pobiera folder obecności programu wraz ze wskazanym, w razie potrzeby, podfolderem
        /// </summary>
        public static string DajSciezkeDoPodfolderuAplikacji(string folder = null)
        {
            // Uses the folder of the running assembly, not the working directory, so results do
            // not depend on how the program was started.
            string myPathString = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // The result always ends with a backslash, so callers append a file name directly,
            // e.g. "C:\App\" + "data.txt" or "C:\App\Sub\" + "data.txt".
            if (folder == null) myPathString += @"\";
            else myPathString = myPathString + @"\" + folder + @"\";
            return myPathString;
        }
        /// <summary>
        /// Dla klasy wskazanej jako serializowalnej, zwraca głęboka kopię obiektu
        /// </summary>
        public static object DeepClone(Object obj)
        {
            Object newObj = null;

            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter BF = new BinaryFormatter();
                BF.Serialize(ms, obj);
                // The stream is rewound after writing, because Deserialize reads from the current
                // position and would otherwise find nothing.
                ms.Position = 0;
                newObj = BF.Deserialize(ms);
            }
            return newObj;
        }
        /// <summary>
        /// Zwraca WEKTOR, ktòry jest wynikiem dodawania 2 tablic <b>tej samej długości</b>.<br/>
        /// Jak tablice różnych długości, lub jedna z nich jest null, zwraca null
        /// <para>Uwaga, zwraca tylko wektory dające się dodać ze sobą</para>
        /// </summary>
        /// <returns>Tablicę będącą wynikiem dodania</returns>
        public static double[] dodajTabliceOtejSamejDl(double[] lewa, double[] prawa)
        {
            double[] wynik;
            // A null argument or a length mismatch yields null rather than an exception, so
            // callers must check the result. Two empty arrays give an empty array.
            if (lewa != null && prawa != null && lewa.Length == prawa.Length)
            {
                int L = lewa.Length;
                wynik = new double[L];
                for (int i = 0; i < L; i++)
                {
                    wynik[i] = lewa[i] + prawa[i];
                }
            }
            else wynik = null;
            return wynik;
        }
        /// <summary>
        /// Zwraca WEKTOR, ktòry jest wynikiem odejmowania 2 tablic <b>tej samej długości</b> <b>np odjetna - odjemnik = roznica</b>.<br/>
        /// Jak tablice różnych długości lub są nullem, zwraca null.
        /// <para>Uwaga, zwraca tylko wektory dające się odjąć</para>
        /// </summary>
        /// <returns>Tablicę będącą wynikiem odejmowania</returns>
        public static double[] odejmijTabliceOtejSamejDl(double[] odjemna, double[] odjemnik)
        {
            double[] wynik;
            // Same null rule as the addition: mismatched or null input returns null, and the order
            // matters, e.g. {5,3} - {1,1} = {4,2}.
            if (odjemna != null && odjemnik != null && odjemna.Length == odjemnik.Length)
            {
                int L = odjemna.Length;
                wynik = new double[L];
                for (int i = 0; i < L; i++)
                {
                    wynik[i] = odjemna[i] - odjemnik[i];
                }
            }
            else wynik = null;
            return wynik;
        }
        /// <summary>
        /// Zwraca Y(x) przy założeniach: dane punkty wykreslone na wykresie a dla X między nimi wykreslenie prostej Y.
        /// Wartość X (z poza obszaru wykresu) traktowana jest liniowo
        /// </summary>
        /// <param name="wartosc">wartosc argumentu X</param>
        /// <param name="xd">X dolnej granicy obszaru</param>
        /// <param name="xg">X górnej granicy obszaru</param>
        /// <param name="yd">Y dolnej granicy obszaru</param>
        /// <param name="yg">Y górnej granicy obszaru</param>
        /// <returns>Y(x)</returns>
        public static double Interpoluj(double wartosc, double xd, double xg, double yd, double yg)
        {
            //Interpolacja
            return yd + (wartosc - xd) * (yg - yd) / (xg - xd);
        }
        /// <summary>
        /// Przybliza przebieg Y(x) w przedziale na lewo od pali (x=0) (y=0 cały czas).
        /// Wzór przybliżenia: <b>y = x * yg/deltaX</b>
        /// </summary>
        /// <param name="wartosc">wartosc argumentu X</param>
        /// <param name="x_dist">X górnej granicy obszaru, licząc od x=0. Jest to np odl. od osi pierwszego szeregu pali 
        /// do krawędzi najbliżej położonej osi.</param>
        /// <param name="yd">Y dolnej granicy obszaru</param>
        /// <param name="yg">Y górnej granicy obszaru</param>
        /// <returns>Y(x)</returns>
        public static double Interpoluj(double wartosc, double x_dist, double yd, double yg)
        {
            //Interpolacja
            return yd + wartosc * (yg - yd) / x_dist;
        }
        /// <summary>
        /// Zwraca typ obiektu <b>RodzajCementu</b> na podstawie cnstringa, oznaczającego rodzaj cementu
        /// według normy żelbetowej
        /// </summary>
        /// <param name="aktualnaKlasaCem">Oznaczenie litersą klasy cementu according to norm, N, R, S</param>
        public static RodzajCementu DajRodzajCem(string aktualnaKlasaCem)
        {
            // Only an exact, case-sensitive "S" or "N" is matched; any other text, including null
            // or lowercase, falls through to R.
            if (aktualnaKlasaCem == "S") return RodzajCementu.S;
            else if (aktualnaKlasaCem == "N") return RodzajCementu.N;
            else return RodzajCementu.R;
        }
        /// <summary>
        /// Pozwala skopiować listę o prostym typie (powiedzmy stringów lub int)
        /// do schowka, tak aby Excel umieścił te dane w kolumnie w czytelny dla użytkownika sposób
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="lista">Lista, gdzie typ T jest newralgiczny, bo nie wszystko da się skonwertować na string</param>
        public static void WklejDoSchowkaWkolumnie<T>(List<T> lista)
        {
            
            // Each element goes on its own CRLF-terminated line, which a spreadsheet pastes as one
            // column. A null element becomes an empty line.
            var s = new StringBuilder();
            foreach (var el in lista)
            {
                var l = Convert.ToString(el);
                s.AppendLine(l);
            }
            // Clipboard access must run on an STA thread, which the WPF UI thread is.
            System.Windows.Clipboard.SetText(s.ToString());
        }
        /// <summary>
        /// Pozwala uzyskać obrót współrzędnych globalnych [3x1] np zmiennej F(x,y,z), o kąt w radianach, względem <b>dowolnej osi</b>
        /// </summary>
        /// <param name="osObrotu">Wektor współrzędnych osi obrotu [3x1]</param>
        /// <param name="katObrRad">Kąt obrotu w radianach</param>
        /// <returns>Macierz obrotu, która zwraca współrzędne obróconego wektora, gdy wymnoży się ją z wektorem
        /// współrzędnych globalnych x,y,z</returns>
        public static LC_Matrix.Matrix MacierzObrotu(LC_Matrix.Matrix osObrotu, double katObrRad)
        {
            // Rodrigues rotation matrix. It is a pure rotation only when the axis (nx,ny,nz) has
            // unit length; a longer axis also scales the result.
            double cosPhi = Math.Cos(katObrRad);
            double sinPhi = Math.Sin(katObrRad);
            double nx = osObrotu.Data[0, 0];
            double ny = osObrotu.Data[1, 0];
            double nz = osObrotu.Data[2, 0];
            return new LC_Matrix.Matrix(new double[3, 3] {
            {nx * nx * (1 - cosPhi) + cosPhi, nx * ny * (1 - cosPhi) - nz * sinPhi, nx * nz * (1 - cosPhi) + ny * sinPhi},
            {nx * ny * (1 - cosPhi) + nz * sinPhi, ny * ny * (1 - cosPhi) + cosPhi, ny * nz * (1 - cosPhi) - nx * sinPhi},
            {nx * nz * (1 - cosPhi) - ny * sinPhi, ny * nz * (1 - cosPhi) + nx * sinPhi, nz * nz * (1 - cosPhi) + cosPhi} });
        }
        /// <summary>
        /// Macierz obrotu względem osi X użyteczna do sił przekrojowych
        /// </summary>
        public static LC_Matrix.Matrix MacierzObrotuXglob(double katObrRad)
        {
            double cosPhi = Math.Cos(katObrRad);
            double sinPhi = Math.Sin(katObrRad);
            // A 4x4 matrix with the last row and column of the identity, so the fourth component
            // passes through unchanged. Example: angle pi/2 maps (0,1,0,0) to (0,0,1,0).
            return new LC_Matrix.Matrix(new double[4, 4] {
            {   1,      0,       0,      0 },
            {   0,      cosPhi, -sinPhi, 0 },
            {   0,      sinPhi,  cosPhi, 0 },
            {   0,      0,       0,      1 }
            });
        }
        /// <summary>
        /// Macierz obrotu względem osi Y użyteczna do sił przekrojowych
        /// </summary>
        public static LC_Matrix.Matrix MacierzObrotuYglob(double katObrRad)
        {
            // The sin terms sit in the first two rows and columns, so this turns the first two
            // components despite the Y name.
            double cosPhi = Math.Cos(katObrRad);
            double sinPhi = Math.Sin(katObrRad);
            return new LC_Matrix.Matrix(new double[4, 4] {
            {  cosPhi,  -sinPhi,  0,  0 },
            {  sinPhi,   cosPhi,  0,  0 },
            {  0,        0,       1,  0 },
            {  0,        0,       0,  1 }
            });
        }
        /// <summary>
        /// Macierz obrotu względem osi Z użyteczna do sił przekrojowych
        /// </summary>
        public static LC_Matrix.Matrix MacierzObrotuZglob(double katObrRad)
        {
            double cosPhi = Math.Cos(katObrRad);
            double sinPhi = Math.Sin(katObrRad);
            // The sin terms sit in the first and third rows and columns; the sign pattern is the
            // transpose of the other two matrices.
            return new LC_Matrix.Matrix(new double[4, 4] {
            {   cosPhi, 0,  sinPhi, 0 },
            {   0,      1,  0,      0 },
            {  -sinPhi, 0,  cosPhi, 0 },
            {   0,      0,  0,      1 }
            });
        }
        /// <summary>
        /// Dla podanych wartości Modułu Younga i współczynnika Poissona zwraca<br/>
        /// Moduł sprężystości postaciowej (moduł Kirchoffa)
        /// </summary>
        public static double DajModulKirchoffa(double E, double v)
        {
            // G = E / (2(1+v)). Example: E=30000, v=0.2 gives 12500. v = -1 divides by zero.
            return E / (2 * (1 + v));
        }
        /// <summary>
        /// Pobiera wartości ze schowka, o ile prawidłowo je skopiowano i wklejono do programu
        /// </summary>
        /// <param name="Results">Tabela zawiera wyniki, wiersze i kolumny nie transponowane</param>
        /// <param name="CzyPrzerwanoImport">flaga informuje, czy import danych ze schowka został wykonany prawidłowo, to znaczy
        /// czy wklejane wiersze i kolumny zawierały tylko i wyłącznie liczby</param>
        /// <param name="ColumnsNum">ilość kolumn dodanych</param>
        /// <param name="RowsNum">ilość wierszy dodanych</param>
        public static void GetValuesFromClipboard(ref string[,] Results, ref bool CzyPrzerwanoImport, 
            ref int ColumnsNum, ref int RowsNum)
        {
            CzyPrzerwanoImport = false;
            string clipboardString = null;

            // zwykle pierwszy element jest ID, to lepiej zacząc od 2 miejsca
            int StartColumnWithOutput;

            // Column 0 is skipped by the numeric check below but is still copied into Results, so
            // it may hold text such as an ID.
            StartColumnWithOutput = 1; //indexing starts with 0
            if (Clipboard.ContainsText())
            {
                try
                {
                    // The clipboard can be locked by another process, so reading it may throw.
                    clipboardString = Clipboard.GetText();
                }
                catch (Exception e)
                {
                    MessageBox.Show(TranslationSource.DDD("c_importError") + "\n" + e,
                        "BestPalRuszt", MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    // Here the out values keep what the caller passed in, unlike the failure
                    // branches, which reset them at the end.
                    return;
                }

                // break lines into tuples and count them
                string[] clipboardLines = clipboardString.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                RowsNum = clipboardLines.Length;

                // if lines not empty, break them into .. and count them
                if (RowsNum != 0)
                {
                    // The width of the first line sets the column count. A later line that is
                    // wider overflows the array and throws.
                    string[] grupOfValues = clipboardLines[0].Split(new string[] { "\t" }, StringSplitOptions.None);
                    Results = new string[clipboardLines.Length, grupOfValues.Length];
                    ColumnsNum = grupOfValues.Length;

                    if (ColumnsNum != 0)
                    {
                        //Read number by number 
                        for (int m = 0; m < clipboardLines.Length; m++)
                        {
                            // A line narrower than the first leaves null cells, which then fail
                            // TryParse and cancel the import.
                            grupOfValues = clipboardLines[m].Split(new string[] { "\t" }, StringSplitOptions.None);
                            for (int i = 0; i < grupOfValues.Length; i++)
                                Results[m, i] = grupOfValues[i];
                        }
                        //Check for letters
                        for (int m = 0; m < clipboardLines.Length; m++)
                        {
                            // The bound is the width of the first line, which is the full
                            // row of Results.
                            for (int i = StartColumnWithOutput; i < ColumnsNum; i++)
                            {
                                double dbl;
                                bool ans;
                                // TryParse follows the current culture, so the decimal separator
                                // must match the system settings.
                                ans = double.TryParse(Results[m, i], out dbl);
                                if (ans) CzyPrzerwanoImport = false;
                                else
                                {
                                    // The first non-number stops both loops, and the whole import
                                    // is discarded below.
                                    CzyPrzerwanoImport = true;
                                    break;
                                }
                            }
                            if (CzyPrzerwanoImport) break;
                        }
                    }
                    else CzyPrzerwanoImport = true;
                }
                else CzyPrzerwanoImport = true;
            }
            else CzyPrzerwanoImport = true;
            // On any failure all out values are reset, so callers see zero counts and a null
            // table.
            if (CzyPrzerwanoImport)
            {
                ColumnsNum = 0;
                RowsNum = 0;
                Results = null;
            }
        }

        public static bool allowToChangeProperty = true;
    }
}
