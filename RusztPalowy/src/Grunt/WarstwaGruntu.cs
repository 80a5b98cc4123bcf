using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace RusztPalowy.Grunt
{
    /// <summary>
    /// Warstwy gruntu (zawiera właściwości wydzielonej warstwy gruntu oraz właściwości geometryczne)
    /// </summary>
    [Serializable]
    public class WarstwaGruntu : INotifyPropertyChanged
    {

        /// <summary>
        /// zs defaults to 1000. PodlozeGruntowe overrides it only for the first test layer.
        /// </summary>
        public WarstwaGruntu()
        {
            nr = 0;
            isBearing = true;

            zs = 1000;
        }
        public WarstwaGruntu(int nr, double thickness, bool isBearing)

        {
            this.nr = nr;
            this.thickness = thickness;
            this.isBearing = isBearing;

            zs = 1000;
        }


        private int _nr;
        /// <summary>
        /// Numer warsrwy.
        /// </summary>
        public int nr
        {
            get
            { return _nr; }
            set
            {
                _nr = value;
                NotifyChange();
            }
        }

        private Grunt _soil;
        /// <summary>
        /// Rodzaj gruntu.
        /// </summary>
        public Grunt soil
        {
            get
            { return _soil; }
            set
            {
                _soil = value;
                NotifyChange();
            }
        }

        private double _thickness;
        /// <summary>
        /// Miąższość warstwy gruntu (m).
        /// </summary>
        public double thickness
        {
            get
            { return _thickness; }
            set
            {
                _thickness = value;
                NotifyChange();
            }
        }
        private double _z1;
        /// <summary>
        /// Górna krawędź warstwy.
        /// </summary>
        public double z1
        {
            get
            { return _z1; }
            set
            {
                _z1 = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// The bottom lies below the top: z2 = z1 - thickness, so z2 is the more negative value.
        /// </summary>
        private double _z2;
        /// <summary>
        /// Dolna krawędź warstwy (dno). 
        /// </summary>

        public double z2
        {
            get
            { return _z2; }
            set
            {
                _z2 = value;
                NotifyChange();
            }
        }


        private bool _isBearing;
        /// <summary>
        /// Warstwa nośna.
        /// </summary>
        public bool isBearing
        {
            get
            { return _isBearing; }
            set
            {
                _isBearing = value;
                NotifyChange();
            }
        }




        private double _Ky_z1;
        /// <summary>
        /// Wartość modułu sprężystości podłoża Ky na poziomie z1 (kN/m^2/m).
        /// </summary>
        public double Ky_z1
        {
            get
            { return _Ky_z1; }
            set
            {
                _Ky_z1 = value;
                NotifyChange();
            }
        }

        private double _Kx_z1;
        /// <summary>
        /// Wartość modułu sprężystości podłoża Kx na poziomie z1 (kN/m^2/m).
        /// </summary>
        public double Kx_z1
        {
            get
            { return _Kx_z1; }
            set
            {
                _Kx_z1 = value;
                NotifyChange();
            }
        }


        private double _Ky_z2;
        /// <summary>
        /// Wartość modułu sprężystości podłoża Ky na poziomie z2 (kN/m^2/m).
        /// </summary>
        public double Ky_z2
        {
            get
            { return _Ky_z2; }
            set
            {
                _Ky_z2 = value;
                NotifyChange();
            }
        }

        private double _Kx_z2;
        /// <summary>
        /// Wartość modułu sprężystości podłoża Kx na poziomie z2 (kN/m^2/m).
        /// </summary>
        public double Kx_z2
        {
            get
            { return _Kx_z2; }
            set
            {
                _Kx_z2 = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// Set to 1000 by both constructors. In the test data of the first layer it is set to z2 +
        /// 1.
        /// </summary>
        private double _zs;
        /// <summary>
        /// Głębokość zagłębienia warstwy średniej
        /// </summary>
        public double zs
        {
            get
            { return _zs; }
            set
            {
                _zs = value;
                NotifyChange();
            }
        }


        private double _Kz;
        /// <summary>
        /// Wartość modułu sprężystości podłoża Kz (kN/m^2/m).
        /// </summary>
        public double Kz
        {
            get
            { return _Kz; }
            set
            {
                _Kz = value;
                NotifyChange();
            }
        }

        private double _qy_z1;
        /// <summary>
        /// Naprężenia poziome granicznie przenoszone przez warstwę zastępczą dla modułu Ky_z1 (kPa).
        /// </summary>
        public double qy_z1
        {
            get
            { return _qy_z1; }
            set
            {
                _qy_z1 = value;
                NotifyChange();
            }
        }

        private double _qx_z1;
        /// <summary>
        /// Naprężenia poziome granicznie przenoszone przez warstwę zastępczą dla modułu Kx_z1 (kPa).
        /// </summary>
        public double qx_z1
        {
            get
            { return _qx_z1; }
            set
            {
                _qx_z1 = value;
                NotifyChange();
            }
        }

        private double _qy_z2;
        /// <summary>
        /// Naprężenia poziome granicznie przenoszone przez warstwę zastępczą dla modułu Ky_z2 (kPa).
        /// </summary>
        public double qy_z2
        {
            get
            { return _qy_z2; }
            set
            {
                _qy_z2 = value;
                NotifyChange();
            }
        }

        private double _qx_z2;
        /// <summary>
        /// Naprężenia poziome granicznie przenoszone przez warstwę zastępczą dla modułu Kx_z2 (kPa).
        /// </summary>
        public double qx_z2
        {
            get
            { return _qx_z2; }
            set
            {
                _qx_z2 = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// Informuje system, że któraś z kluczowych wartości klas w UstrojPalowy została zmieniona (tzn wartość całej właściwości lub wartości w obrębie klasy)
        /// </summary>
        private void NotifyChange([CallerMemberName] string propertyChange = "")
        {
            // The event field is not serialized and is null after binary deserialization, hence
            // the null check.
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyChange));
        }

        /// <summary>
        /// Excluded from serialization so that bound UI listeners are not written with the data.
        /// </summary>
        [field: NonSerialized] public event PropertyChangedEventHandler PropertyChanged = (sender, e) => { };
    }
}
