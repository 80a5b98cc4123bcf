/*
 * Pal keeps a set of scalar values (nr, rowNr, nrInRow, name, L, wspX, wspY, alfaY, alfaX,
 * gammaX), plus references to MES bar, knot and support collections and a dictionary of
 * kxyzRgrData records keyed by int. Each scalar setter stores its value and then calls
 * NotifyChange, so listeners receive PropertyChanged with that property's name. The collection and
 * dictionary setters only store the reference and raise nothing. The constructors fill different
 * subsets of the scalars, and none of them creates the collections or the dictionary, so those
 * stay null until assigned.
 */
using RusztPalowy.ModelMES;
using System;
using System.Collections.Generic;

namespace RusztPalowy.Podpora
{
    /// <summary>
    /// The class is serializable while the PropertyChanged backing field is excluded, so
    /// subscribers are not written out with the object.
    /// </summary>
    [Serializable]
    public class Pal : System.ComponentModel.INotifyPropertyChanged
    {
        #region Pola

        private int _nr;

        private int _rowNr;

        private int _nrInRow;

        private string _name;

        private double _L;

        private double _wspX;

        private double _wspY;

        private double _alfaY;

        private double _alfaX;

        private double _gammaX;

        private KolekcjaPretow3D _MESbars;

        private KolekcjaWezlow3D _MESknots;

        private KolekcjaPodpor _MESsupports;

        /// <summary>
        /// Holds one kxyzRgrData per int key; nothing here creates or fills it, so readers must
        /// expect null until a caller assigns it.
        /// </summary>
        private Dictionary<int, Pal.kxyzRgrData> _knotsKxyzRgrData;
        #endregion Pola
        #region Notify
        /// <summary>
        /// Podnosi zmianę właściwości w polu
        /// </summary>
        /// <param name="propertyChange"></param>
        private void NotifyChange([System.Runtime.CompilerServices.CallerMemberName] string propertyChange = "")
        {
            // CallerMemberName supplies the calling property's name, so the setter of L raises
            // "L". The null-conditional call matters after deserialization, because the
            // non-serialized event field is then null: field initializers do not run.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyChange));
        }

        #endregion Notify

        #region Właściwości

        public int nr
        {
            get
            {
                return _nr;
            }
            set
            {
                _nr = value;
                NotifyChange();
            }
        }

        public int rowNr
        {
            get
            {
                return _rowNr;
            }

            set
            {
                _rowNr = value;
                NotifyChange();
            }
        }

        public int nrInRow
        {
            get
            {
                return _nrInRow;
            }

            set
            {
                _nrInRow = value;
                NotifyChange();
            }
        }

        public string name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
                NotifyChange();
            }
        }

        public double L
        {
            get
            {
                return _L;
            }

            set
            {
                _L = value;
                NotifyChange();
            }
        }

        public double wspX
        {
            get
            {
                return _wspX;
            }

            set
            {
                _wspX = value;
                NotifyChange();
            }
        }

        public double wspY
        {
            get
            {
                return _wspY;
            }

            set
            {
                _wspY = value;
                NotifyChange();
            }
        }

        public double alfaY
        {
            get
            {
                return _alfaY;
            }

            set
            {
                _alfaY = value;
                NotifyChange();
            }
        }

        public double alfaX
        {
            get
            {
                return _alfaX;
            }

            set
            {
                _alfaX = value;
                NotifyChange();
            }
        }

        public double gammaX
        {
            get
            {
                return _gammaX;
            }

            set
            {
                _gammaX = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// Unlike the scalar properties, this setter and the three that follow do not call
        /// NotifyChange, so replacing a collection reference is not reported to PropertyChanged
        /// listeners.
        /// </summary>
        public KolekcjaPretow3D MESbars
        {
            get
            {
                return _MESbars;
            }

            set
            {
                _MESbars = value;
            }
        }

        public KolekcjaWezlow3D MESknots
        {
            get
            {
                return _MESknots;
            }

            set
            {
                _MESknots = value;
            }
        }

        public KolekcjaPodpor MESsupports
        {
            get
            {
                return _MESsupports;
            }

            set
            {
                _MESsupports = value;
            }
        }

        public Dictionary<int, Pal.kxyzRgrData> knotsKxyzRgrData
        {
            get
            {
                return _knotsKxyzRgrData;
            }

            set
            {
                _knotsKxyzRgrData = value;
            }
        }

        #endregion Właściwości

        #region Zdarzenia

        /// <summary>
        /// Obsługa zdarzenia [PropertyChanged] z interfejsu INotifyPropertyChanged
        /// </summary>
        [field: NonSerialized]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged = (sender, e) => { };

        #endregion Zdarzenia

        #region Konstruktory

        /// <summary>
        /// Konstruktor bezparametryczny wczytuje domyślne ustawienia pala
        /// </summary>
        public Pal()
        {
            this.nr = 0;
            this.rowNr = 0;
            this.nrInRow = 0;
            this.L = 6.0;
            // name must be built after rowNr and nrInRow are set, because it reads those
            // properties; here it gives "0-0". The concatenation already yields a string, so
            // Convert.ToString passes it through unchanged.
            this.name = Convert.ToString(rowNr + "-" + nrInRow);
        }

        /// <summary>
        /// gammaX defaults to 0.0 and both alfa values are set to 0.0, while wspX and wspY stay 0.
        /// The name follows the row pattern, so rowNr 3 and nrInRow 7 give "3-7".
        /// </summary>
        public Pal(int nr, int rowNr, int nrInRow, double L, double gammaX = 0.0)
        {
            this.nr = nr;
            this.rowNr = rowNr;
            this.nrInRow = nrInRow;
            this.name = Convert.ToString(rowNr + "-" + nrInRow);
            this.L = L;
            this.gammaX = gammaX;
            this.alfaY = 0.0;
            this.alfaX = 0.0;
        }

        /// <summary>
        /// Copies only L, alfaY, alfaX and gammaX. nr, rowNr, nrInRow, wspX and wspY stay 0, name
        /// stays null, and the MES references and dictionary are not taken over.
        /// </summary>
        public Pal(Pal pile)
        {
            L = pile.L;
            alfaY = pile.alfaY;
            alfaX = pile.alfaX;
            gammaX = pile.gammaX;
        }

        /// <summary>
        /// Runs the partial copy first, then adds the numbering, the name and wspX and wspY. The
        /// flag only selects this overload and is not read, so passing false copies the same
        /// values. The MES references and the dictionary remain null.
        /// </summary>
        public Pal(Pal pile, bool copyAll) : this(pile)
        {
            nr = pile.nr;
            nrInRow = pile.nrInRow;
            rowNr = pile.rowNr;
            name = pile.name;
            wspX =pile.wspX;
            wspY = pile.wspY;
        }

        /// <summary>
        /// Sets rowNr and the double values but not nr, nrInRow or name, so name stays null and
        /// both numbers stay 0.
        /// </summary>
        public Pal(int rowNr, double L, double wspX, double wspY, double alfaY, double alfaZ, double gammaX)
        {
            this.rowNr = rowNr;
            this.L = L;
            this.wspX = wspX;
            this.wspY = wspY;
            this.alfaY = alfaY;
            // The argument named alfaZ is stored in alfaX; the class has no alfaZ property.
            this.alfaX = alfaZ;
            this.gammaX = gammaX;
        }

        /// <summary>
        /// Leaves wspY at 0 and fixes gammaX and alfaX at 0.0, so of the double values only L, wspX
        /// and alfaY come from the arguments.
        /// </summary>
        public Pal(int nr, int rowNr, int nrInRow, double L, double wspX, double alfaY)
        {
            this.nr = nr;
            this.rowNr = rowNr;
            this.nrInRow = nrInRow;
            this.name = Convert.ToString(rowNr + "-" + nrInRow);
            this.L = L;
            this.wspX = wspX;
            this.gammaX = 0.0;
            this.alfaY = alfaY;
            this.alfaX = 0.0;
        }

        #endregion Konstruktory

        /// <summary>
        /// Plain serializable value holder stored per key in knotsKxyzRgrData. Its setters raise no
        /// notifications, so changing a record inside the dictionary is not reported by the owning
        /// Pal.
        /// </summary>
        [Serializable]
        public class kxyzRgrData
        {
            #region Pola

            private double _ky;

            private double _kx;

            private double _kz;

            private double _Rgry;

            private double _Rgrx;
            #endregion Pola

            #region Właściowości

            public double ky
            {
                get
                {
                    return _ky;
                }

                set
                {
                    _ky = value;
                }
            }

            public double kx
            {
                get
                {
                    return _kx;
                }

                set
                {
                    _kx = value;
                }
            }

            public double kz
            {
                get
                {
                    return _kz;
                }

                set
                {
                    _kz = value;
                }
            }

            public double Rgry
            {
                get
                {
                    return _Rgry;
                }

                set
                {
                    _Rgry = value;
                }
            }

            public double Rgrx
            {
                get
                {
                    return _Rgrx;
                }

                set
                {
                    _Rgrx = value;
                }
            }

            #endregion Właściowości
            #region Konstruktory
            /// <summary>
            /// The argument order is ky, kx, Rgry, Rgrx and then the optional kz, which differs
            /// from the field order, so positional calls must follow this signature. Omitting kz
            /// gives 0.0.
            /// </summary>
            public kxyzRgrData(double ky, double kx, double Rgry, double Rgrx, double kz = 0.0)
            {
                this.kx = kx;
                this.ky = ky;
                this.Rgry = Rgry;
                this.Rgrx = Rgrx;
                this.kz = kz;
            } 
            #endregion Konstruktory
        }
    }
}
