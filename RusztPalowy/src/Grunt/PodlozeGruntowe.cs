/*
 * Holds the ordered soil layers, the layer currently selected for editing and the analysis type,
 * raising PropertyChanged when the selection or the analysis type changes. The default constructor
 * builds three test layers and computes their levels with setLayersZ1Z2. It then fills example
 * moduli and limit stresses, which read those levels, before selecting the first layer. The other
 * constructor starts with no layers and copies only the analysis type from BestCADdata. Layer
 * levels run downward from 0 as negative numbers, each layer starting where the previous one ends.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security.Principal;

namespace RusztPalowy.Grunt
{
    /// <summary>
    /// Warstwy gruntu oraz pozostałe dane związane z gruntem.
    /// </summary>
    [Serializable]
    public class PodlozeGruntowe : INotifyPropertyChanged
    {
        private ObservableCollection<WarstwaGruntu> _soilLayers;
        /// <summary>
        /// Warstwy gruntu w podłożu.
        /// </summary>
        public ObservableCollection<WarstwaGruntu> soilLayers
        {
            get
            { return _soilLayers; }
            // Replacing the collection raises no PropertyChanged and does not refresh
            // currentLayer.
            set
            { _soilLayers = value; }
        }

        private int _indexCurrentLayer;
        /// <summary>
        /// Indeks aktualnej warstwy gruntowej radio buttonu (w zakładce 2 - "Grunt"), do wpisania jej danych.
        /// </summary>
        public int indexCurrentLayer
        {
            get
            { return _indexCurrentLayer; }
            // Also resolves currentLayer: -1 or an index at or past Count gives null, and the
            // index is expected to be -1 or non-negative. currentLayer raises its notification
            // first, then this property raises its own.
            set
            {
                _indexCurrentLayer = value;

                if (_indexCurrentLayer != -1 && soilLayers.Count > _indexCurrentLayer)
                {
                    currentLayer = soilLayers[_indexCurrentLayer];
                }
                else
                {
                    currentLayer = null;
                }


                NotifyChange();

            }
        }

        private WarstwaGruntu _currentLayer;
        /// <summary>
        /// Warstwa gruntowa radio buttonu (w zakładce 2 - "Grunt"), do wpisania jej danych.
        /// </summary>
        public WarstwaGruntu currentLayer
        {
            get
            { return _currentLayer; }
            set
            {
                _currentLayer = value;
                NotifyChange();
            }
        }

        private Analiza _analysisType;
        public Analiza analysisType
        {
            get
            { return _analysisType; }
            set
            {
                _analysisType = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// Informuje system, że któraś z kluczowych wartości klas w UstrojPalowy została zmieniona (tzn wartość całej właściwości lub wartości w obrębie klasy)
        /// </summary>
        private void NotifyChange([CallerMemberName] string propertyChange = "")
        {
            // CallerMemberName fills in the calling property's name. An instance built by a
            // serializer that skips field initializers leaves the NonSerialized event field null,
            // which this check covers.
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyChange));
        }





        /// <summary>
        /// NonSerialized on the backing field keeps subscribers out of any serialized copy.
        /// </summary>
        [field: NonSerialized] public event PropertyChangedEventHandler PropertyChanged = (sender, e) => { };

        public PodlozeGruntowe()
        {
            soilLayers = new ObservableCollection<WarstwaGruntu>();

            // Test layers with thicknesses 3, 5 and 2, all marked as bearing.
            WarstwaGruntu warstwa1 = new WarstwaGruntu(1, 3, true);
            WarstwaGruntu warstwa2 = new WarstwaGruntu(2, 5, true);
            WarstwaGruntu warstwa3 = new WarstwaGruntu(3, 2, true);

            soilLayers.Add(warstwa1);
            soilLayers.Add(warstwa2);
            soilLayers.Add(warstwa3);

            // Must run before setTESTvaluesKxy_qgr, which derives the first layer's zs from its
            // z2.
            setLayersZ1Z2();
            setTESTvaluesKxy_qgr();

            // Goes through the setter, so currentLayer becomes the first layer.
            indexCurrentLayer = 0;

            analysisType = Analiza.nieliniowa;

        }

        /// <summary>
        /// The index field stays 0 without its setter running, so currentLayer stays null until the
        /// index is set after layers are added.
        /// </summary>
        public PodlozeGruntowe(BestCADdata BCdata)
        {
            soilLayers = new ObservableCollection<WarstwaGruntu>();

            analysisType = BCdata.analysisType;
        }

        /// <summary>
        /// w każdej z soilLayers ustawia poziomy z1 z2 na podstawie dostarczonych grubości
        /// </summary>
        public void setLayersZ1Z2()
        {
            double z1Val = 0;

            // A null list is skipped, leaving nothing to set.
            if (soilLayers != null)
            {
                foreach (WarstwaGruntu warstwa in soilLayers)
                {
                    warstwa.z1 = z1Val;
                    // Levels go downward: thicknesses 3, 5 and 2 give z1/z2 of 0/-3, -3/-8 and
                    // -8/-10.
                    warstwa.z2 = warstwa.z1 - warstwa.thickness;
                    z1Val = warstwa.z2;
                }
            }
        }


        public void calculateKxyInSoilLayers()
        {

        }



        /// <summary>
        /// The first layer's moduli grow from 0 at z1 to the starting values at z2; the later
        /// layers get constant values.
        /// </summary>
        private void setTESTvaluesKxy_qgr()
        {
            int i = 0;
            double startingdeltaK = 500;
            double startingK = 2000;
            double startingKy = 1500;
            foreach (WarstwaGruntu c in soilLayers)
            {
                if (i == 0)
                {
                    c.Kx_z1 = 0;
                    c.Kx_z2 = startingK;
                    c.Ky_z1 = 0;
                    c.Ky_z2 = startingKy;
                    // zs sits 1 above the first layer's bottom, e.g. -3 + 1 = -2 for the default
                    // layers; the other layers keep the constructor's 1000.
                    c.zs = c.z2 + 1;
                }
                else
                {
                    c.Kx_z1 = startingK;
                    c.Kx_z2 = startingK;
                    c.Ky_z1 = startingKy;
                    c.Ky_z2 = startingKy;
                }

                // The limit stress is K * 5 / 1000 rounded to one decimal, e.g. Kx 2000 gives 10
                // and Ky 1500 gives 7.5.
                c.qx_z1 = Math.Round(c.Kx_z1 * 5 / 1000, 1);
                c.qx_z2 = Math.Round(c.Kx_z2 * 5 / 1000, 1);
                c.qy_z1 = Math.Round(c.Ky_z1 * 5 / 1000, 1);
                c.qy_z2 = Math.Round(c.Ky_z2 * 5 / 1000, 1);
                // Skipping the increment for the first layer makes the second layer reuse
                // 2000/1500; the third then gets 2500/2000.
                if (i != 0)
                {
                    startingK = startingK + startingdeltaK;
                    startingKy = startingKy + startingdeltaK;

                }
                c.Kz = 2000;
                i++;
            }
        }


    }
}
