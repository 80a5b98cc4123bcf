/*
 * Keeps one pile layout as three lists of pile rows, the main part mF and the side parts cL and
 * cP, numbers its rows and piles, and indexes the piles by name in listOfPiles. cL and cP count in
 * the dictionary and in the support methods only when fundType is ceowy. Numbering must run in the
 * order InitializeStartRowsInCfundParts uses (ResetRowsNumbers, setPileNumbers,
 * populateListOfPiles), because pile names come from row numbers and the dictionary rejects a
 * repeated name. ResetMESfinalSupports fills each row's support entry 0, which
 * populateMESfinalSupportsForAllLoadCases copies to later load cases. The rest derives pile and
 * row distances and turns them into the coefficients n0, n1 and n2.
 */
using RusztPalowy.ModelMES;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace RusztPalowy.Podpora
{
    /// <summary>
    /// Serializable; of the setters only nr, name and isActive raise PropertyChanged, the others
    /// assign without any notification.
    /// </summary>
    [Serializable()]
    public class UkladPali : INotifyPropertyChanged
    {
        private int _nr;
        public int nr { get { return _nr; } set { _nr = value; NotifyChange(); } }

        private string _name;
        public string name { get { return _name; } set { _name = value; NotifyChange(); } }

        private bool _isActive;
        public bool isActive { get { return _isActive; } set { _isActive = value; NotifyChange(); } }

        /// <summary>
        /// Decides whether cL and cP count in populateListOfPiles,
        /// populateMESfinalSupportsForAllLoadCases and ResetMESfinalSupports, while Return_R and
        /// GiveNrOfPilesInDirection read the fundType of their PlytaFund argument instead.
        /// </summary>
        private TypFund _fundType;
        public TypFund fundType { get { return _fundType; } set { _fundType = value; } }

        private double _totalPilesLenght;
        public double totalPilesLenght { get { return _totalPilesLenght; } set { _totalPilesLenght = value; } }

        private ObservableCollection<RzadPali> _rowsOfPiles_mF;
        public ObservableCollection<RzadPali> rowsOfPiles_mF { get => _rowsOfPiles_mF; set => _rowsOfPiles_mF = value; }

        private ObservableCollection<RzadPali> _rowsOfPiles_cL;
        public ObservableCollection<RzadPali> rowsOfPiles_cL { get => _rowsOfPiles_cL; set => _rowsOfPiles_cL = value; }

        private ObservableCollection<RzadPali> _rowsOfPiles_cP;
        public ObservableCollection<RzadPali> rowsOfPiles_cP//część prawa
        {
            get => _rowsOfPiles_cP;
            set => _rowsOfPiles_cP = value;
        }

        /// <summary>
        /// Maps each pile name, such as "2-3" for pile 3 of row 2, to its pile; populateListOfPiles
        /// rebuilds it from scratch, and Return_R tests its Count for sets with fewer than two
        /// piles.
        /// </summary>
        private Dictionary<string, Pal> _listOfPiles;
        public Dictionary<string, Pal> listOfPiles { get => _listOfPiles; set => _listOfPiles = value; }

        /// <summary>
        /// Running pile number carried from mF into cL and cP while setPileNumbers walks them; it
        /// only has meaning during that call.
        /// </summary>
        private int lastPileNr;
        /// <summary>
        /// Excluded from serialization, so handlers are not stored with the layout.
        /// </summary>
        [field:NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        /// <summary>
        /// The null test matters because the empty-delegate initializer does not run when an
        /// instance is deserialized, which leaves the excluded event field null; CallerMemberName
        /// supplies the property name, e.g. "nr".
        /// </summary>
        private void NotifyChange([CallerMemberName] string propertyChange = "")
        {
            if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(propertyChange)); }
        }
        /// <summary>
        /// Builds a ready layout: three mF rows numbered 1 to 3, empty side parts, numbered piles
        /// and a filled dictionary; nr is set first, so the name comes out as "Uklad_1".
        /// </summary>
        public UkladPali()
        {
            nr = 1;
            name = "Uklad_" + Convert.ToString(nr);
            isActive = true;
            rowsOfPiles_mF = new ObservableCollection<RzadPali>();
            listOfPiles = new Dictionary<string, Pal>();
            RzadPali r1 = new RzadPali(1, 1.0, 1.0, 2.0, default(bool));
            RzadPali r2 = new RzadPali(2, 1.0, 2.0, 2.0, default(bool));
            RzadPali r3 = new RzadPali(3, 1.0, 3.0, 2.0, default(bool));
            rowsOfPiles_mF.Add(r1);
            rowsOfPiles_mF.Add(r2);
            rowsOfPiles_mF.Add(r3);
            // Side parts exist but are empty, so InitializeStartRowsInCfundParts can add to them
            // directly.
            rowsOfPiles_cL = new ObservableCollection<RzadPali>();
            rowsOfPiles_cP = new ObservableCollection<RzadPali>();
            // Numbering runs before the dictionary is filled because listOfPiles is keyed by the
            // names setPileNumbers assigns.
            setPileNumbers();
            populateListOfPiles();
        }

        
        /// <summary>
        /// Copies rows through the RzadPali copy constructor. A part that is null in setToCopy
        /// stays null here. fundType is copied, so populateListOfPiles takes cL and cP of a ceowy
        /// set too. Pile names are not renumbered, so the copied names must already be unique for
        /// the dictionary.
        /// </summary>
        public UkladPali(int nr, string name, UkladPali setToCopy)
        {
            this.nr = nr;
            this.name = name;
            this.isActive = setToCopy.isActive;
            this.fundType = setToCopy.fundType;
            // The dictionary starts empty and lists only piles of the copied rows; parts left null
            // are skipped by the null checks in populateListOfPiles.
            listOfPiles = new Dictionary<string, Pal>();
            if (setToCopy.rowsOfPiles_mF != null)
            {
                rowsOfPiles_mF = new ObservableCollection<RzadPali>();
                foreach (RzadPali r in setToCopy.rowsOfPiles_mF)
                {
                    RzadPali rowCopy = new RzadPali(r);
                    rowsOfPiles_mF.Add(rowCopy);
                }
            }
            if (setToCopy.rowsOfPiles_cL != null)
            {
                rowsOfPiles_cL = new ObservableCollection<RzadPali>();
                foreach (RzadPali r in setToCopy.rowsOfPiles_cL)
                {
                    RzadPali rowCopy = new RzadPali(r);
                    rowsOfPiles_cL.Add(rowCopy);
                }
            }
            if (setToCopy.rowsOfPiles_cP != null)
            {
                rowsOfPiles_cP = new ObservableCollection<RzadPali>();
                foreach (RzadPali r in setToCopy.rowsOfPiles_cP)
                {
                    RzadPali rowCopy = new RzadPali(r);
                    rowsOfPiles_cP.Add(rowCopy);
                }
            }
            // No ResetRowsNumbers or setPileNumbers call precedes this, so rows also keep the
            // numbers they had in setToCopy.
            populateListOfPiles();
        }

        /// <summary>
        /// Creates an empty layout of the given fund type: all three parts exist with no rows and
        /// listOfPiles stays empty until rows are added and the numbering sequence is run; the name
        /// is the translated c_addPileSet text followed by nr.
        /// </summary>
        public UkladPali(int nr, TypFund fundType)
        {
            this.nr = nr;
            this.fundType = fundType;
            name = TranslationSource.DDD("c_addPileSet") + Convert.ToString(nr);
            isActive = true;
            rowsOfPiles_mF = new ObservableCollection<RzadPali>();
            rowsOfPiles_cL = new ObservableCollection<RzadPali>();
            rowsOfPiles_cP = new ObservableCollection<RzadPali>();
            listOfPiles = new Dictionary<string, Pal>();
        }

        /// <summary>
        /// Like the default constructor, except that mF starts with a single row built from BCdata
        /// before piles are numbered and listed.
        /// </summary>
        public UkladPali(BestCADdata BCdata)
        {
            nr = 1;
            name = "Uklad_" + Convert.ToString(nr);
            isActive = true;
            rowsOfPiles_mF = new ObservableCollection<RzadPali>();
            listOfPiles = new Dictionary<string, Pal>();
            RzadPali r1 = new RzadPali(BCdata);
            rowsOfPiles_mF.Add(r1);
            rowsOfPiles_cL = new ObservableCollection<RzadPali>();
            rowsOfPiles_cP = new ObservableCollection<RzadPali>();
            setPileNumbers();
            populateListOfPiles();
        }

        /// <summary>
        /// For a ceowy fund, appends one start row to each of cL and cP, keeping any rows already
        /// there; for other types, empties both side parts. Either way it then renumbers rows,
        /// passes fundAngle to every row and rebuilds pile numbers and the dictionary.
        /// </summary>
        public void InitializeStartRowsInCfundParts(double fundAngle)
        {
            if (fundType == TypFund.ceowy)
            {
                RzadPali r1 = new RzadPali(0, 0.5, 0.5, 1, true);
                rowsOfPiles_cL.Add(r1);
                RzadPali r2 = new RzadPali(0, 0.5, 0.5, 1, true);
                rowsOfPiles_cP.Add(r2);
            }
            else
            {
                rowsOfPiles_cL.Clear();
                rowsOfPiles_cP.Clear();
            }
            // Both new rows are created with number 0; without renumbering their piles would share
            // names such as "0-1" and populateListOfPiles would throw on the second Add. Behind
            // three mF rows they become rows 4 and 5.
            ResetRowsNumbers();
            passFundAngleToAllRows(fundAngle);
            setPileNumbers();
            populateListOfPiles();
        }

        /// <summary>
        /// Searches mF, then cL, then cP and returns the first row whose number matches, or null;
        /// the side parts may be null, mF must exist.
        /// </summary>
        public RzadPali ReturnRowByNr(int nr)
        {
            foreach(RzadPali r in rowsOfPiles_mF)
            {
                if (r.nr == nr) return r;
            }

            if (rowsOfPiles_cL != null)
            {
                foreach (RzadPali r in rowsOfPiles_cL)
                {
                    if (r.nr == nr) return r;
                }
            }
            if (rowsOfPiles_cP != null)
            {
                foreach (RzadPali r in rowsOfPiles_cP)
                {
                    if (r.nr == nr) return r;
                }
            }
            return null;
        }

        /// <summary>
        /// Numbers rows continuously in part order: with 3 rows in mF, 2 in cL and 1 in cP, mF gets
        /// 1 to 3, cL gets 4 and 5, cP gets 6. Null side parts are skipped.
        /// </summary>
        public void ResetRowsNumbers()
        {
            int cnt = 1;
            foreach (RzadPali r in rowsOfPiles_mF)
            {
                r.nr = cnt;
                cnt++;
            }
            if (rowsOfPiles_cL != null)
            { 
                foreach (RzadPali r in rowsOfPiles_cL)
                {
                    r.nr = cnt;
                    cnt++;
                }
            }
            if (rowsOfPiles_cP != null)
            {
                foreach (RzadPali r in rowsOfPiles_cP)
                {
                    r.nr = cnt;
                    cnt++;
                }
            }  
        }



        /// <summary>
        /// Resets the counter so pile numbers run from 1 through mF, then cL, then cP; with two mF
        /// rows of 3 piles each, the first cL pile gets number 7.
        /// </summary>
        public void setPileNumbers()
        {
            lastPileNr = 1;
            setPileNumbersAndNamesInPartOfFund(rowsOfPiles_mF);
            setPileNumbersAndNamesInPartOfFund(rowsOfPiles_cL);
            setPileNumbersAndNamesInPartOfFund(rowsOfPiles_cP);            
        }

        

        /// <summary>
        /// Numbers the piles of one part, continuing lastPileNr from the previous part; nrInRow
        /// restarts at 1 in each row and rowNr copies the row's number.
        /// </summary>
        private void setPileNumbersAndNamesInPartOfFund(ObservableCollection<RzadPali> rows)
        {
            //cL i cP nie muszą byc stworzone, jezeli fund jest bezwieńcowy
            if (rows != null)
            {
                foreach (RzadPali r in rows)
                {
                    // Rows with complexChange set are left untouched here and are also left out of
                    // populateListOfPiles, so their piles keep whatever numbers and names they
                    // had.
                    if (r.complexChange == false)
                    {
                        int pileInRowCnt = 1;
                        foreach (Pal p in r.piles)
                        {
                            p.nr = lastPileNr;
                            p.nrInRow = pileInRowCnt;
                            p.rowNr = r.nr;
                            // Pile 3 of row 2 becomes "2-3", so names are unique only while row
                            // numbers are unique.
                            p.name = Convert.ToString(r.nr + "-" + pileInRowCnt); 
                            lastPileNr++;
                            pileInRowCnt++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds listOfPiles from the current rows in part order, skipping rows with
        /// complexChange set; it also resets totalPilesLenght to 0.
        /// </summary>
        public void populateListOfPiles()
        {
            listOfPiles.Clear();
            totalPilesLenght = 0;
            if (rowsOfPiles_mF != null)
            {
                foreach (var r in rowsOfPiles_mF)
                {
                    if (r.complexChange == false)
                    {
                        foreach (Pal p in r.piles)
                        {
                            // Dictionary.Add throws ArgumentException on a repeated name, so after
                            // any change to row numbers both ResetRowsNumbers and setPileNumbers
                            // must run before this.
                            listOfPiles.Add(p.name, p);
                        }
                    }
                }               
            }
            // For fund types other than ceowy, side-part piles stay out of listOfPiles even when
            // those lists hold rows.
            if (fundType == TypFund.ceowy)
            {
                if (rowsOfPiles_cL != null)
                {
                    foreach (var r in rowsOfPiles_cL)
                    {
                        if (r.complexChange == false)
                        {
                            foreach (Pal p in r.piles)
                            {
                                listOfPiles.Add(p.name, p);
                            }
                        }
                    }
                }
                if (rowsOfPiles_cP != null)
                {
                    foreach (var r in rowsOfPiles_cP)
                    {
                        if (r.complexChange == false)
                        {
                            foreach (Pal p in r.piles)
                            {
                                listOfPiles.Add(p.name, p);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the same angle into every row of each part that exists.
        /// </summary>
        public void passFundAngleToAllRows(double fundAngle)
        {
            if (rowsOfPiles_mF != null)
            {
                foreach (var r in rowsOfPiles_mF)
                {
                    r.fundAngle = fundAngle;
                }
            }
            if (rowsOfPiles_cL != null)
            {
                foreach (var r in rowsOfPiles_cL)
                {
                    r.fundAngle = fundAngle;
                }
            }
            if (rowsOfPiles_cP != null)
            {
                foreach (var r in rowsOfPiles_cP)
                {
                    r.fundAngle = fundAngle;
                }
            }
        }

        /// <summary>
        /// rowIndex is the position in the chosen part's list, not the row number; an index outside
        /// the list throws ArgumentOutOfRangeException.
        /// </summary>
        public void passFundAngleToSingleRow(CzescFund czFund, int rowIndex, double fundAngle)
        {
            switch (czFund)
            {
                case CzescFund.mF:
                    rowsOfPiles_mF[rowIndex].fundAngle = fundAngle;
                    break;
                case CzescFund.cL:
                    rowsOfPiles_cL[rowIndex].fundAngle = fundAngle;
                    break;
                case CzescFund.cP:
                    rowsOfPiles_cP[rowIndex].fundAngle = fundAngle;
                    break;
            }
        }

        /// <summary>
        /// Gives a freshly inserted row its start geometry: the first row of a part gets Y, X0 and
        /// dX of 1.0, a later row copies X0, dX and pile count from the row before it and sits 1.0
        /// higher. complexChange is held true while values are set and cleared before coordinates
        /// are computed.
        /// </summary>
        public void setNewAddedRowData(CzescFund czFund, int rowIndex)
        {
            ObservableCollection<RzadPali> chosenRows = null;
            switch (czFund)
            {
                case CzescFund.mF:
                    chosenRows = rowsOfPiles_mF;
                    break;
                case CzescFund.cL:
                    chosenRows= rowsOfPiles_cL;
                    break;
                case CzescFund.cP:
                    chosenRows = rowsOfPiles_cP;
                    break;
            }
            // A row already flagged with complexChange is left as it is.
            if (chosenRows[rowIndex].complexChange == false)
            {
                chosenRows[rowIndex].complexChange = true;
                // The first row takes no pile count from a neighbour, so its pile list is not
                // adjusted here.
                if (rowIndex == 0)
                {
                    chosenRows[rowIndex].Y = 1.0;
                    chosenRows[rowIndex].X0 = 1.0;
                    chosenRows[rowIndex].dX = 1.0;
                }
                else
                {
                    // Example: a previous row with Y = 3.0, X0 = 0.5, dX = 1.2 and 4 piles gives
                    // the new row Y = 4.0 with the same X0, dX and 4 piles; its pile list is then
                    // brought to that count.
                    chosenRows[rowIndex].Y = chosenRows[rowIndex - 1].Y + 1.0;
                    chosenRows[rowIndex].X0 = chosenRows[rowIndex - 1].X0;
                    chosenRows[rowIndex].dX = chosenRows[rowIndex - 1].dX;
                    chosenRows[rowIndex].nrOfPiles = chosenRows[rowIndex - 1].nrOfPiles;
                    chosenRows[rowIndex].updatePilesListWhenAddingDeletingNewRow();
                }
                chosenRows[rowIndex].complexChange = false;
                chosenRows[rowIndex].calculatePilesCoordinatesInSingleRow();
            }
        }
                
        //GENEROWANIE KOPII PODPOR W ZWIĄZKU Z TWORZENIEM KAŻDEJ KOLEJNEJ KOMBINACJI OBCIĄŻEŃ
        //TAKWIĘC PODPORY PISANE WEDŁUG NUMERU KOMBINACJI OBCIĄŻEŃ - ZACZYNAJĄ SIĘ OD 1 DO N
        public void populateMESfinalSupportsForAllLoadCases(ObservableCollection<PrzypadekObc> kolPrzyp)
        {
            // Every mF row gets its entry 0 copied to later load cases; cL and cP rows join only
            // for a ceowy fund.
            if (rowsOfPiles_mF != null)
            {
                foreach (var row in rowsOfPiles_mF)
                {
                    populateMESfinalSupportsInSingleRow(row, kolPrzyp);
                }
            }
            if (fundType == TypFund.ceowy)
            {
                if (rowsOfPiles_cL != null)
                {
                    foreach (var row in rowsOfPiles_cL)
                    {
                        populateMESfinalSupportsInSingleRow(row, kolPrzyp);
                    }
                }
                if (rowsOfPiles_cP != null)
                {
                    foreach (var row in rowsOfPiles_cP)
                    {
                        populateMESfinalSupportsInSingleRow(row, kolPrzyp);
                    }
                }
            }
        }

        /// <summary>
        /// Uses FinalMESsupports[0] as template, so ResetMESfinalSupports or another writer of key
        /// 0 must run first, otherwise the lookup throws KeyNotFoundException.
        /// </summary>
        private void populateMESfinalSupportsInSingleRow(RzadPali row, ObservableCollection<PrzypadekObc> kolPrzyp)
        {
            KolekcjaPodpor tmp = row.FinalMESsupports[0];
            // Starts at 1, so the case at position 0 of kolPrzyp gets no new entry; keys are
            // przyp.nr, not positions, so cases numbered 0, 1 and 2 leave the row with keys 0, 1
            // and 2. Zero or one case adds nothing.
            for (int i = 1; i < kolPrzyp.Count; i++)
            {
                PrzypadekObc przyp = kolPrzyp[i];
                // The template passes through FO.DeepClone once per load case; an existing key is
                // overwritten, a missing one added.
                KolekcjaPodpor copyTmp = (KolekcjaPodpor)FO.DeepClone(tmp);
                if (row.FinalMESsupports.ContainsKey(przyp.nr))
                {
                    row.FinalMESsupports[przyp.nr] = copyTmp;
                }
                else
                {
                    row.FinalMESsupports.Add(przyp.nr, copyTmp);
                }
            }
        }

        /// <summary>
        /// Rebuilds entry 0 of each row's FinalMESsupports from its piles' supports; rows of cL and
        /// cP only for a ceowy fund.
        /// </summary>
        public void ResetMESfinalSupports()
        {
            if (rowsOfPiles_mF != null)
            {
                foreach (var row in rowsOfPiles_mF)
                {
                    ResetSingleRowMESSup(row);
                }
            }

            if (fundType == TypFund.ceowy)
            {
                if (rowsOfPiles_cL != null)
                {
                    foreach (var row in rowsOfPiles_cL)
                    {
                        ResetSingleRowMESSup(row);
                    }
                }
                if (rowsOfPiles_cP != null)
                {
                    foreach (var row in rowsOfPiles_cP)
                    {
                        ResetSingleRowMESSup(row);
                    }
                }
            }
        }

        /// <summary>
        /// Drops every load-case entry, then gathers every pile's MESsupports.listaPodpor into a
        /// new entry 0.
        /// </summary>
        private void ResetSingleRowMESSup(RzadPali row)
        {
            row.FinalMESsupports.Clear();
            row.FinalMESsupports.Add(0, new KolekcjaPodpor());
            foreach (var p in row.piles)
            {
                // Concat followed by ToList replaces the list each pass, so the result holds the
                // supports of pile 1, then pile 2, and so on in pile order.
                row.FinalMESsupports[0].listaPodpor = row.FinalMESsupports[0].listaPodpor.Concat(p.MESsupports.listaPodpor).ToList();
            }
        }

        /// <summary>
        /// Groups rows by Y rounded to 2 decimals and reports whether any group holds more than one
        /// row. On true, dic holds every group, single-row ones included, with shared groups
        /// ordered by X0; on false, and on null or empty input, dic is null.
        /// </summary>
        public bool CheckIfThereAreRowsWithTheSameY(ObservableCollection<RzadPali> rows, out Dictionary<double, List<RzadPali>> dic)
        {
            if (rows == null || rows.Count == 0)
            {
                dic = null;
                return false;
            }
            dic = new Dictionary<double, List<RzadPali>>();
            foreach (var r in rows)
            {
                // Rounding merges near-equal levels: Y of 2.001 and 2.0 both fall under key 2.0.
                // Math.Round defaults to rounding midpoints to even.
                double tmp = Math.Round(r.Y, 2);
                if (!dic.ContainsKey(tmp))
                {
                    List<RzadPali> tmp2 = new List<RzadPali>();
                    tmp2.Add(r);
                    dic.Add(tmp, tmp2);
                }
                else
                {
                    dic[tmp].Add(r);
                }
            }
            // Values and Keys are re-listed each pass; replacing the value under an existing key
            // keeps key order, so index i addresses the same group in both lists.
            for (int i = 0; i < dic.Keys.Count; i++)
            {
                List<List<RzadPali>> values = dic.Values.ToList();
                if (values[i].Count > 1)
                {
                    double tmpKey = dic.Keys.ToList()[i];
                    List<RzadPali> sorted = values[i].OrderBy(a => a.X0).ToList();
                    dic[tmpKey] = sorted;
                }
            }
            if (dic.Any(a => a.Value.Count > 1))
            {
                return true;
            }
            else
            {
                dic = null;
                return false;
            }           
        }

        /// <summary>
        /// Returns the distinct Y levels of a part, rounded to 2 decimals as in
        /// CheckIfThereAreRowsWithTheSameY, ascending: rows at 3.0, 1.0 and 3.004 give [1.0, 3.0].
        /// Null or empty input gives null, not an empty list.
        /// </summary>
        private List<double> GiveRowsY(ObservableCollection<RzadPali> rows)
        {
            if (rows == null || rows.Count == 0)
            {
                return null;
            }
            List<double> tmpListY = new List<double>();      
            foreach (var r in rows)
            {
                double tmp = Math.Round(r.Y, 2);
                if (!tmpListY.Contains(tmp))
                {
                    tmpListY.Add(tmp);
                }
            } 
            tmpListY.Sort();
            return tmpListY;
        }

        /// <summary>
        /// Takes fi for circular cross-sections and the larger of B and H otherwise; sizes from 0.3
        /// to 1.5 inclusive give 1.0, others size / 1.5, so 1.8 gives 1.2 and 0.2 gives about
        /// 0.133.
        /// </summary>
        public double Return_n0(TypPrzekrPopPala crossSectionType, double fi, double B, double H)
        {
            double tmp = crossSectionType == TypPrzekrPopPala.okragly ? fi : Math.Max(B, H);
            if (tmp >= 0.3 && tmp <= 1.5)
            {
                return 1.0;
            }
            else
            {
                return tmp / 1.5;
            }
        }

        /// <summary>
        /// Distance for one pile: when R1 equals directionY, the spacing along its row in X;
        /// otherwise the spacing between rows in Y, which depends on the part and, for ceowy, on
        /// the side part the pile faces. Returns 0.0 when no value can be formed.
        /// </summary>
        private double Return_R(Pal pile, RzadPali row, PlytaFund fp, CzescFund fpart, bool R1, bool directionY, List<RzadPali> listOfRowsAtTheSameY)
        {
            //X0 - pozycja pierwszego pala w danym rzędzie, dX - odległość między palami w danym rzędzie, Y - wysokość rzędu
            //R1 - czy R1, czy R2, directionY - czy prostopadłość do osi Y czy do osi X.

            if (listOfPiles.Count == 0 || listOfPiles.Count == 1) return 0.0;

            // A pile outside the given row yields 0.0, as does a set with fewer than two listed
            // piles.
            if (!row.piles.Contains(pile)) return 0.0;

            double R11 = 0.0;
            double R12 = 0.0;
            //NIC NIE ZALEŻY OD FPART DLA VECT_MES_Y_R1 I VECT_MES_X_R2
            //POCZATKOWA CZESC FUNDAMENTU, WSZYSTKIE CZESCI PRZYJETE TAK SAMO
            if ((R1 && directionY) || (!R1 && !directionY))
            {
                // Without a shared-Y list, a one-pile row has no spacing along X and any other row
                // gives its dX.
                if (listOfRowsAtTheSameY == null)
                {
                    if (row.nrOfPiles == 1)
                    {
                        return 0.0;
                    }
                    else
                    {
                        return row.dX;
                    }              
                }
                else
                {
                    // Inner piles have neighbours at dX on both sides; only the first and last
                    // pile can border a pile of another row at the same Y.
                    if (pile.nrInRow > 1 && pile.nrInRow < row.nrOfPiles)
                    {
                        return row.dX;
                    }
                    else
                    {
                        // Neighbouring rows come from list order, which
                        // CheckIfThereAreRowsWithTheSameY sorts by X0; a row missing from the list
                        // yields 0.0.
                        int findIndex = listOfRowsAtTheSameY.FindIndex((a) => a.nr == row.nr);
                        if (findIndex == -1) return 0.0;
                        RzadPali rowPrev = findIndex > 0 ? listOfRowsAtTheSameY[findIndex - 1] : null;
                        RzadPali rowNext = findIndex < listOfRowsAtTheSameY.Count - 1 ? listOfRowsAtTheSameY[findIndex + 1] : null;
                        // A single pile measures to the last pile of the previous row and the
                        // first pile of the next one, by X coordinate.
                        if (row.nrOfPiles == 1)
                        {
                            if (rowPrev != null)
                            {
                                R11 = Math.Abs(pile.wspX - rowPrev.piles.Last().wspX);
                            }
                            if (rowNext != null)
                            {
                                R12 = Math.Abs(rowNext.piles[0].wspX - pile.wspX);
                            }
                        }
                        else
                        {
                            if (pile.nrInRow == 1)
                            {
                                R11 = rowPrev != null ? Math.Abs(pile.wspX - rowPrev.piles.Last().wspX) : 0.0;
                                R12 = row.dX;
                            }
                            if (pile.nrInRow == row.nrOfPiles)
                            {
                                R11 = row.dX;
                                R12 = rowNext != null ? Math.Abs(rowNext.piles[0].wspX - pile.wspX) : 0.0;
                            }
                        }
                        // Both sides give the mean, one side gives that side, and a distance of
                        // exactly 0.0 counts as missing: a first pile at X = 5.0, previous row
                        // ending at 3.0 and dX = 1.5 give 0.5 × (2.0 + 1.5) = 1.75.
                        if (R11 != 0.0 && R12 != 0.0)
                        {
                            return 0.5 * (R11 + R12);
                        }
                        else
                        {
                            if (R11 != 0.0)
                            {
                                return R11;
                            }
                            else
                            {
                                if (R12 != 0.0)
                                {
                                    return R12;
                                }
                                else
                                {
                                    return 0.0;
                                }
                            }
                        }
                    }

                }
            }
            else
            {
                // Across rows only distinct Y levels matter; cL and cP levels are read only when
                // the plate's fund type is ceowy and stay null otherwise.
                List<double> rows_mF = null;
                List<double> rows_cL = null;
                List<double> rows_cP = null;
                rows_mF = GiveRowsY(rowsOfPiles_mF);
                if (fp.fundType == TypFund.ceowy)
                {
                    rows_cL = GiveRowsY(rowsOfPiles_cL);
                    rows_cP = GiveRowsY(rowsOfPiles_cP);
                }
                switch (fpart)
                {
                    case CzescFund.mF:
                        // row.Y is rounded the same way as the list, so Equals can find it
                        // exactly.
                        int findIndex = rows_mF.FindIndex((a) => a.Equals(Math.Round(row.Y, 2)));
                        if (findIndex == -1) return 0.0;
                        // lastIndex holds the number of levels, not the last index.
                        int lastIndex = rows_mF.Count;
                        //BEZWIENCOWY LUB W CZESCI MF NIE MA PIERWSZEGO ORAZ OSTATNIEGO RZĘDU
                        if (fp.fundType == TypFund.czworoboczny || (fp.fundType == TypFund.ceowy && lastIndex > 1 && findIndex < lastIndex - 1))
                        {
                            // The standard case covers every mF level of a czworoboczny fund and
                            // every level but the top one of a ceowy fund; a single level gives
                            // 0.0, reachable only by czworoboczny since the ceowy test needs more
                            // than one level.
                            if (lastIndex == 1)
                            {
                                return 0.0;
                            }
                            // First level measures up to the next, last level down to the
                            // previous, a middle one takes half its neighbours' span: levels 1.0,
                            // 2.0 and 4.0 give 1.0, 1.5 and 2.0 in that order.
                            if (findIndex == 0)
                            {
                                return rows_mF[1] - row.Y;
                            }
                            if (findIndex == lastIndex - 1)
                            {
                                return row.Y - rows_mF[findIndex - 1];
                            }
                            return 0.5 * (rows_mF[findIndex + 1] - rows_mF[findIndex - 1]);
                        }
                        //CEOWY - OSTATNI RZĄD W CZESCI MF
                        else
                        {
                            // Top mF level of a ceowy fund: X is compared with two bounds shifted
                            // by wspY / tan(fundAngleRad); with tan = 1, wspY = 2, cL_L = 1, L =
                            // 10 and cP_L = 1 they are 3 and 11. Piles strictly between face no
                            // side part, piles at or beyond a bound face cL or cP.
                            double Z = pile.wspY / Math.Tan(fp.fundAngleRad);
                            double dist1 = Z + fp.cL_L;
                            double dist2 = Z + fp.L - fp.cP_L;
                            // One mF level only: a pile facing no side part gets 0.0, otherwise
                            // the first level of that side part plus fp.B minus this row's Y; a
                            // null or empty side part gives 0.0.
                            if (lastIndex == 1)
                            {
                                if (pile.wspX > dist1 && pile.wspX < dist2)
                                {
                                    return 0.0;
                                }
                                else
                                {
                                    if (pile.wspX <= dist1)
                                    {
                                        if (rows_cL == null || rows_cL.Count == 0) return 0.0;
                                        return rows_cL[0] + fp.B - row.Y;
                                    }
                                    else
                                    {
                                        if (pile.wspX >= dist2)
                                        {
                                            if (rows_cP == null || rows_cP.Count == 0) return 0.0;
                                            return rows_cP[0] + fp.B - row.Y;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Several mF levels: the gap down to the previous level, averaged
                                // with the side-part gap when the pile faces cL or cP. A row at
                                // 4.0 over a level at 3.0, cL starting at 0.5 and B = 4.0 give 0.5
                                // × (1.0 + 0.5) = 0.75.
                                if (pile.wspX > dist1 && pile.wspX < dist2)
                                {
                                    return row.Y - rows_mF[findIndex - 1];
                                }
                                else
                                {
                                    double R21 = row.Y - rows_mF[findIndex - 1];
                                    if (pile.wspX <= dist1)
                                    {
                                        if (rows_cL == null || rows_cL.Count == 0) return R21;
                                        double R22 = rows_cL[0] + fp.B - row.Y;
                                        return 0.5 * (R21 + R22);

                                    }
                                    else if (pile.wspX >= dist2)
                                    {
                                        if (rows_cP == null || rows_cP.Count == 0) return R21;
                                        double R22 = rows_cP[0] + fp.B - row.Y;
                                        return 0.5 * (R21 + R22);
                                    }
                                }
                            }
                        }
                        // Falls through to the closing return of 0.0 when no case above returned.
                        break;
                    case CzescFund.cL:
                        return ReturnRFromCpart(rows_cL, rows_mF, row, fp);
                    case CzescFund.cP:
                        return ReturnRFromCpart(rows_cP, rows_mF, row, fp);
                }            
            }
            return 0.0;
        }

        /// <summary>
        /// Row gap inside a side part: one level spans from the top mF level to that level offset
        /// by fp.B, the last level measures down, the first averages its gap upward with its offset
        /// gap to the top mF level, a middle one averages both neighbour gaps. No side-part levels
        /// give 0.0.
        /// </summary>
        private double ReturnRFromCpart(List<double> rows_cLP, List<double> rows_mF, RzadPali row, PlytaFund fp)
        {
            if (rows_cLP != null && rows_cLP.Count > 0)
            {
                int findIndex = rows_cLP.FindIndex((a) => a.Equals(Math.Round(row.Y, 2)));
                if (findIndex == -1) return 0.0;
                int lastIndex = rows_cLP.Count;
                if (lastIndex == 1)
                {
                    return rows_cLP[0] + fp.B - rows_mF.Last();
                }
                if (findIndex == lastIndex - 1)
                {
                    return row.Y - rows_cLP[findIndex - 1];
                }
                if (findIndex == 0)
                {
                    // Example: cL levels 0.5 and 1.5, B = 3.0 and top mF level 3.0 give R21 = 0.5,
                    // R22 = 1.0 and 0.75.
                    double R21 = row.Y + fp.B - rows_mF.Last(); //ostatnia pozycja Y w części mF
                    double R22 = rows_cLP[findIndex + 1] - row.Y;
                    return 0.5 * (R21 + R22);
                }
                double R11 = Math.Abs(row.Y - rows_cLP[findIndex - 1]);
                double R12 = Math.Abs(rows_cLP[findIndex + 1] - row.Y);
                return 0.5 * (R11 + R12);
            }
            return 0.0;
        }           
        
        /// <summary>
        /// n1 from R1, with dominant_HY_force as the direction flag: 0.2 · R1 / D + 0.4, capped at
        /// 1.0. R1 = 1.5 and D = 0.6 give 0.9; R1 = 3.0 and D = 1.0 reach the cap exactly.
        /// </summary>
        public double Return_n1(Pal pile, RzadPali row, PlytaFund fp, CzescFund fpart, bool dominant_HY_force, double D, List<RzadPali>listOfRowsAtTheSameY)
        {
            double R1 = Return_R(pile, row, fp, fpart, true, dominant_HY_force, listOfRowsAtTheSameY);
            double tmp = 0.2 * (R1 / D) + 0.4;
            return tmp > 1.0 ? 1.0 : tmp;
        }

        /// <summary>
        /// n2 combines R2, a size term x and the beta for the pile count in the force direction;
        /// only the upper bound of 1.0 is applied, so R2 below D gives a value under beta.
        /// </summary>
        public double Return_n2(Pal pile, RzadPali row, PlytaFund fp, CzescFund fpart, bool dominant_HY_force, double D, List<RzadPali> listOfRowsAtTheSameY)
        {
            double R2 = Return_R(pile, row, fp, fpart, false, dominant_HY_force, listOfRowsAtTheSameY);
            // x is D + 1.0 from D = 1.0 up and 1.5 · D + 0.5 below; both give 2.0 at D = 1.0.
            double x = D >= 1.0 ? D + 1.0 : 1.5 * D + 0.5;
            int nrOfPiles = GiveNrOfPilesInDirection(dominant_HY_force, fp, fpart, pile);
            double beta = Return_Beta(nrOfPiles);
            // Evaluated as ((1 − beta)(R2 − D) / 1.8) · x: D = 0.8 (x = 1.7), 2 piles (beta = 0.6)
            // and R2 = 1.0 give 0.6 + 0.08 / 1.8 · 1.7 ≈ 0.676.
            double tmp = beta + (1.0 - beta) * (R2 - D) / 1.8 * x;
            return tmp > 1.0 ? 1.0 : tmp;
        }

        /// <summary>
        /// For HY, counts distinct Y levels, adding the levels of the side part a ceowy mF pile
        /// faces; for HX, takes an average pile count per level from GiveNrOfPilesForHx.
        /// </summary>
        private int GiveNrOfPilesInDirection(bool dominant_HY_force, PlytaFund fp, CzescFund fpart, Pal pile)
        {
            if (dominant_HY_force)
            {
                List<double> rows_mF = null;
                List<double> rows_cL = null;
                List<double> rows_cP = null;
                rows_mF = GiveRowsY(rowsOfPiles_mF);
                // A czworoboczny fund counts mF levels only; types other than czworoboczny and
                // ceowy give 1.
                if (fp.fundType == TypFund.czworoboczny) return rows_mF.Count;
                if (fp.fundType == TypFund.ceowy)
                {
                    rows_cL = GiveRowsY(rowsOfPiles_cL);
                    rows_cP = GiveRowsY(rowsOfPiles_cP);
                    if (fpart == CzescFund.mF)
                    {
                        double Z = pile.wspY / Math.Tan(fp.fundAngleRad);
                        double dist1 = Z + fp.cL_L;
                        double dist2 = Z + fp.L - fp.cP_L;
                        // Same bounds as in Return_R, but inclusive here, so a pile exactly at
                        // dist1 counts mF levels only.
                        if (pile.wspX >= dist1 && pile.wspX <= dist2)
                        {
                            return rows_mF.Count;
                        }
                        if (pile.wspX < dist1 && rows_cL != null)
                        {
                            return rows_mF.Count + rows_cL.Count;
                        }
                        if (pile.wspX > dist2 && rows_cP != null)
                        {
                            return rows_mF.Count + rows_cP.Count;
                        }
                        return rows_mF.Count;
                    }
                    else
                    {
                        if (fpart == CzescFund.cL)
                        {
                            return rows_mF.Count + rows_cL.Count;
                        }
                        else if (fpart == CzescFund.cP)
                        {
                            return rows_mF.Count + rows_cP.Count;
                        }
                    }
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                switch (fpart)
                {
                    case CzescFund.mF:
                        return GiveNrOfPilesForHx(rowsOfPiles_mF);
                    case CzescFund.cL:
                        return GiveNrOfPilesForHx(rowsOfPiles_cL);
                    case CzescFund.cP:
                        return GiveNrOfPilesForHx(rowsOfPiles_cP);
                }
            }
            // Fallback for a part not matched above.
            return 1; //bo zwracam int
        }

        /// <summary>
        /// With shared Y levels, the part's total pile count divided by its number of distinct
        /// levels; otherwise the average pile count per row of mF, whatever part was passed.
        /// Integer division drops fractions: 9 piles over 2 levels give 4.
        /// </summary>
        private int GiveNrOfPilesForHx(ObservableCollection<RzadPali> rows)
        {
            int nrOfPiles = 0;
            if (CheckIfThereAreRowsWithTheSameY(rows, out Dictionary<double, List<RzadPali>> dic))
            {
                foreach (var L in dic.Values)
                {
                    foreach (var r in L)
                    {
                        nrOfPiles = nrOfPiles + r.nrOfPiles;
                    }
                }
                return nrOfPiles / dic.Keys.Count;
            }
            else
            {
                foreach (RzadPali r in rowsOfPiles_mF)
                {
                    nrOfPiles = nrOfPiles + r.nrOfPiles;
                }
                return nrOfPiles / rowsOfPiles_mF.Count;
            }
        }

        /// <summary>
        /// Beta by pile count: 1 gives 1.0, 2 gives 0.6, 3 gives 0.5, 4 gives 0.45; 0 gives 0.0 and
        /// any other count, 5 or more or negative, gives 0.45.
        /// </summary>
        private double Return_Beta(int nrOfPiles)
        {         
            if (nrOfPiles == 0) return 0.0;
            var dic = new Dictionary<int, double>()
            {
                [1] = 1.0,
                [2] = 0.6,
                [3] = 0.5,
                [4] = 0.45
            };
            if (!dic.ContainsKey(nrOfPiles)) return 0.45;
            return dic[nrOfPiles];
        }
    }
}
