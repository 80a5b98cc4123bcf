/*
 * Holds one set of five load components, N, Mx, My, Hx and Hy, each raising PropertyChanged under
 * its own name when set. The class is serializable, with the event left out of serialization; the
 * ?. in NotifyChange covers the null event a deserialized set carries.
 */
using System;
using System.ComponentModel;

namespace RusztPalowy
{
    [Serializable]
    public class ZestawSil : INotifyPropertyChanged
    {
        #region

        double _N, _Mx, _My, _Hx, _Hy;

        #endregion
        private void NotifyChange([System.Runtime.CompilerServices.CallerMemberName]
                                       string propertyChange = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyChange));
        }
        public double N
        {
            get => _N; set
            {
                _N = value;
                NotifyChange();
            }
        }
        public double Mx
        {
            get => _Mx; set
            {
                _Mx = value;
                NotifyChange();
            }
        }
        public double My
        {
            get => _My; set
            {
                _My = value;
                NotifyChange();
            }
        }
        public double Hx
        {
            get => _Hx; set
            {
                _Hx = value;
                NotifyChange();
            }
        }
        public double Hy
        {
            get => _Hy; set
            {
                _Hy = value;
                NotifyChange();
            }
        }
        /// <summary>
        /// All five components start at 0, and each assignment already raises PropertyChanged to
        /// the empty default delegate.
        /// </summary>
        public ZestawSil()
        {
            N = 0;
            My = 0;
            Mx = 0;
            Hy = 0;
            Hx = 0;
        }

        /// <summary>
        /// The parameter order is Hx, N, My, matching the PrzypadekObc constructor that forwards
        /// them; Mx and Hy start at zero.
        /// </summary>
        public ZestawSil(double Hx, double N, double My)
        {
            this.N = N;
            this.Hx = Hx;
            this.My = My;
            this.Mx = 0;
            this.Hy = 0;
        }
        [field: NonSerialized]
        public  event PropertyChangedEventHandler PropertyChanged=delegate { };

    }
}
