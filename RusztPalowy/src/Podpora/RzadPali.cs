/*
 * Represents a row of piles that shares an origin (X0, Y), a spacing dX and a foundation angle,
 * and lays its Pal objects out along that line. The X0, Y, dX and fundAngle setters notify
 * bindings. Unless complexChange is set, they also recompute pile coordinates and raise
 * RowDataToDrawChanged so the drawing can refresh. Several constructors set complexChange while
 * assigning many values, so the intermediate assignments do not trigger a recalculation. The
 * update methods grow or shrink the pile list to a target count by cloning the last pile, then lay
 * out coordinates again.
 */
using LC_CDM;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using RusztPalowy.ModelMES;

namespace RusztPalowy.Podpora
{
    [Serializable]
    public class RzadPali : INotifyPropertyChanged
    {
        private bool _complexChange;    //gdy zmieniamy więcej parametrów na raz- np. nr/ilośc pali/ fund angle - żeby uniknac
        private int _nr;                //powtórzeń - delPI ma puby fundAngle/X0/Y i uzywa propertychanged, nadmiarowe,
        private int _nrOfPiles;         //dlatego używamy tego flagi
        private double _X0, _Y, _dX;
        private double _fundAngle;

        private ObservableCollection<Pal> _piles;
        private KolekcjaPretow3D _MESbars;
        private KolekcjaWezlow3D _MESknots;
        private KolekcjaPodpor _MESsupports;
        private Dictionary<int, KolekcjaPodpor> _finalMESsupports;



        /// <summary>
        /// The events are field-level NonSerialized, so subscribers are not written out together
        /// with the row.
        /// </summary>
        [field: NonSerializedAttribute()] 
        public event PropertyChangedEventHandler PropertyChanged = delegate { };  //odblokowanie odpowiednich fieldów i labelek
        [field: NonSerializedAttribute()]                                                                  //gdy zmienimy fundAngle
        public event Action RowDataToDrawChanged = delegate { };


        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter raises
        /// PropertyChanged for itself without passing a string.
        /// </summary>
        private void NotifyChange([CallerMemberName] string propertyChange = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyChange));
        }
        /// <summary>
        /// Setting this does not notify. The flag stays in force until it is set back to false, and
        /// while it is true the X0, Y, dX and fundAngle setters only store and notify.
        /// </summary>
        public bool complexChange { get => _complexChange; set { _complexChange = value; } } 
        public int nr { get => _nr; set { _nr = value; NotifyChange(); } }   
        public int nrOfPiles { get => _nrOfPiles; set { _nrOfPiles = value; NotifyChange(); } }
        public double X0 
        { 
            get => _X0; 
            set 
            { 
                _X0 = value; 
                NotifyChange(); 
                if(!complexChange) 
                    updateXcoordWithX0change(); 
            } 
        }
        /// <summary>
        /// Y changes pile Y directly, and it also changes X through the Y / tan(angle) shift, so
        /// both updates run.
        /// </summary>
        public double Y 
        { 
            get => _Y; 
            set 
            { 
                _Y = value;  
                NotifyChange(); 
                if (!complexChange)
                {
                    // At 90° the X shift from Y is essentially zero, so setPilesYcoordinate
                    // requests its own redraw only for other angles. updateXcoordWithX0change
                    // still raises the event when it runs.
                    bool redraw = fundAngle != 90 ? true : false;
                    setPilesYcoordinate(redraw); 
                    updateXcoordWithX0change();
                }
            } 
        }
        public double dX 
        { 
            get => _dX; 
            set 
            { 
                _dX = value; 
                NotifyChange(); 
                if (!complexChange) 
                    updateXcoordWithX0change(); 
            } 
        }
        /// <summary>
        /// Only the angle setter calls the full layout, which resets both wspY and wspX of every
        /// pile.
        /// </summary>
        public double fundAngle 
        { 
            get => _fundAngle; 
            set 
            { 
                _fundAngle = value; 
                NotifyChange();
                if (!complexChange) 
                    calculatePilesCoordinatesInSingleRow();
            } 
        }

        /// <summary>
        /// Replacing the collection does not update nrOfPiles or notify, so callers keep the two in
        /// step themselves.
        /// </summary>
        public ObservableCollection<Pal> piles { get => _piles; set => _piles = value; }
        public KolekcjaPretow3D MESbars { get => _MESbars; set => _MESbars = value; }
        public KolekcjaWezlow3D MESknots { get => _MESknots; set => _MESknots = value; }
        public KolekcjaPodpor MESsupports { get => _MESsupports; set => _MESsupports = value; }
        public Dictionary<int, KolekcjaPodpor> FinalMESsupports { get => _finalMESsupports; set => _finalMESsupports = value; }

        /// <summary>
        /// The setters run while piles is still null, so their recalculations are skipped. Y and
        /// fundAngle stay 0 and the row ends with one default Pal.
        /// </summary>
        public RzadPali()
        {
            nr = 0;
            X0 = 1;
            dX = 1;

            Pal pal = new Pal();
            piles = new ObservableCollection<Pal>();
            piles.Add(pal);

            nrOfPiles = piles.Count;
        }
        /// <summary>
        /// complexChange is false, but piles is null during the setter calls, so no coordinates are
        /// computed here. Piles get length 6 and numbers 1–3, or only 1 when fundCpartInitial is
        /// true.
        /// </summary>
        public RzadPali(int nr, double X0, double Y, double dX, bool fundCpartInitial = false)
        {
            this.nr = nr;
            this.X0 = X0;
            this.Y = Y;
            this.dX = dX;

            double pileLength = 6;

            piles = new ObservableCollection<Pal>();

            Pal p1 = new Pal(0, nr, 1, pileLength);
            piles.Add(p1);

            if (!fundCpartInitial)
            {
                Pal p2 = new Pal(0, nr, 2, pileLength);
                Pal p3 = new Pal(0, nr, 3, pileLength);

                piles.Add(p2);
                piles.Add(p3);
            }

            nrOfPiles = piles.Count;
        }

        /// <summary>
        /// This leaves nr at 0 and the pile list empty. complexChange keeps the passed value (true
        /// by default), so later X0/Y/dX/fundAngle changes will not move piles until it is cleared.
        /// </summary>
        public RzadPali(double X0, double Y, double dX, bool complexChange = true) //dla belki stopowej
        {
            this.complexChange = complexChange;
            this.X0 = X0;
            this.Y = Y;
            this.dX = dX;

            piles = new ObservableCollection<Pal>();

        }
        /// <summary>
        /// Pile i is numbered i + 1. Coordinates are computed once, after every parameter is in
        /// place, and only then is the flag cleared so later edits update live.
        /// </summary>
        public RzadPali(int nr, double X0, double Y, double dX, int nrOfPiles, double pileLength, double fundAngle)
        {
            complexChange = true;
            this.nr = nr;
            this.X0 = X0;
            this.Y = Y;
            this.dX = dX;
            this.fundAngle = fundAngle;
            this.nrOfPiles = nrOfPiles;
            piles = new ObservableCollection<Pal>();
            for (int i = 0; i < nrOfPiles; i++)
            {
                Pal pal = new Pal(0, nr, i + 1, pileLength);
                piles.Add(pal);
            }

            calculatePilesCoordinatesInSingleRow();
            complexChange = false;
        }

        /// <summary>
        /// Each Pal is re-created, so the copy does not share pile objects with the source. No
        /// layout is run, and positions are whatever the Pal copy constructor carries over.
        /// </summary>
        public RzadPali(RzadPali rowToCopy)
        {
            complexChange = true;
            nr = rowToCopy.nr;
            X0 = rowToCopy.X0;
            Y = rowToCopy.Y;
            dX = rowToCopy.dX;
            fundAngle = rowToCopy.fundAngle;

            piles = new ObservableCollection<Pal>();

            foreach (Pal pal in rowToCopy.piles)
            {
                Pal p = new Pal(pal, true);
                piles.Add(p);
            }

            nrOfPiles = piles.Count;
            complexChange = false;

        }

        /// <summary>
        /// nr is fixed at 1, while X0, Y, dX and fundAngle stay 0. pilesKnotsData must hold at
        /// least n lists, and each list needs at least one knot because list[0] is read.
        /// </summary>
        public RzadPali(BestCADdata BCdata)
        {
            nr = 1;
            nrOfPiles = BCdata.n;

            piles = new ObservableCollection<Pal>();

            for(int i =0; i<nrOfPiles;i++)
            {
                List<BestCADdata.pileKnots> list = BCdata.pilesKnotsData[i];

                BestCADdata.pileKnots wezPoczatekPala = list[0];
                BestCADdata.pileKnots wezKoniecPala = list.Last();

                // Only the first and last knots are used, placed in the x–z plane. Length is their
                // straight-line distance, and the angle is rotated by π/2, converted to degrees
                // and rounded to one decimal.
                CDMPunkt poczatek = new CDMPunkt(wezPoczatekPala.x, wezPoczatekPala.z);
                CDMPunkt koniec = new CDMPunkt(wezKoniecPala.x, wezKoniecPala.z);

                double length = CDM.Dist(koniec, poczatek);
                double pileAngle = System.Math.Round
                    (CDM.Rad_Deg(CDM.angle(koniec, poczatek) * -1 + (0.5 * Math.PI)), 1);

                Pal pal = new Pal(0, nr, i + 1, length, wezPoczatekPala.x, pileAngle);

                piles.Add(pal);
            }
        }
        /// <summary>
        /// This runs whatever complexChange says. Piles get X = startX, startX + dX, …; for
        /// example, startX 3 and dX 1.5 over three piles give 3, 4.5 and 6.
        /// </summary>
        public void calculatePilesCoordinatesInSingleRow()
        {
            double fundAngleInRadians = fundAngle * Math.PI / 180;
            // X sits on the foundation line, shifted by Y / tan(angle) and then by X0. For
            // example, at 45° with Y = 2 and X0 = 1, startX = 2 + 1 = 3. At 90° the tangent is
            // huge, so the shift is close to zero. At 0° the shift is infinite unless Y is 0.
            double startX = (Y == 0 ? 0 : Y / Math.Tan(fundAngleInRadians)) + X0;
            if (piles != null)                                           
            {
                foreach (Pal p in piles)
                {
                    p.wspY = Y;
                    p.wspX = startX;
                    startX += dX;
                }
                RowDataToDrawChanged();
            }

        }
        /// <summary>
        /// Nothing is done while complexChange is set, so batch edits defer the Y update to a later
        /// full layout.
        /// </summary>
        private void setPilesYcoordinate(bool redraw)
        {
            if(piles != null && !complexChange)
            {
                foreach (Pal parametryPala in piles)
                    parametryPala.wspY = Y;

                if(redraw)
                    RowDataToDrawChanged();
            }
        }
        private void updateXcoordWithX0change()     //gdy zmienimy X0 to parę danych trzeba zmienić
        {
            double fundAngleInRadians = fundAngle * Math.PI / 180;
            double startX = (Y == 0 ? 0 : Y / Math.Tan(fundAngleInRadians)) + X0;
            // The guard comes after startX is computed, so division can still happen when the row is
            // empty or flagged.
            if (piles != null && !complexChange)
            {
                foreach (Pal p in piles)
                {
                    p.wspX = startX;
                    startX += dX;
                }
                RowDataToDrawChanged();
            }
        }
        /// <summary>
        /// This expects nrOfPiles to have been set to the target already. When adding, or when the
        /// counts already match, Last() needs at least one pile in the list.
        /// </summary>
        public void updatePilesListWhenAddingDeletingNewRow()
        {
            int piledifference = nrOfPiles - piles.Count;

            if (piledifference < 0)               //gdy trzeba usunąć pale
            {
                // This removes from the end. For example, with 5 piles and nrOfPiles 3, indices 4
                // and 3 are removed, leaving the first three piles.
                for (int i = piles.Count - 1; i > nrOfPiles - 1; i--)
                {
                    piles.RemoveAt(i);
                }
            }
            else                                  //gdy trzeba dodać pale
            {
                Pal lastPile = piles.Last();
                for(int i =0;i<piledifference;i++)
                {
                    Pal p = new Pal(lastPile);
                    piles.Add(p);
                }

                // Only the adding path lays out coordinates again. After a removal, the remaining
                // piles keep their positions.
                calculatePilesCoordinatesInSingleRow();
            }
        }
        /// <summary>
        /// Unlike the method above, this takes the target count as an argument, writes nrOfPiles
        /// itself afterwards and always lays out coordinates again.
        /// </summary>
        public void updatePileListWhenChangingNumber(int setPileNr)
        {
            int currentPileNr = piles.Count;

            int pileDifference = setPileNr - currentPileNr;

            if (pileDifference < 0)               //gdy trzeba usunąć pale
            {
                for (int i = piles.Count - 1; i > setPileNr - 1; i--)
                {
                    piles.RemoveAt(i);
                }
            }
            else
            {
                Pal lastPile = piles.Last();
                for (int i = 0; i < pileDifference; i++)
                {
                    // New piles are copies of the last pile, so they inherit its properties until
                    // the layout below rewrites their X and Y.
                    Pal p = new Pal(lastPile);
                    piles.Add(p);
                }
            }

            nrOfPiles = piles.Count;
            calculatePilesCoordinatesInSingleRow();

        }

        public static RzadPali operator +(RzadPali r1, RzadPali r2)
        {
            RzadPali r = new RzadPali();

            return r;
        }
    }
}
