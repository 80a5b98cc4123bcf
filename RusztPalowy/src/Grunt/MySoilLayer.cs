/*
 * Extends SoilLayer with a layer number, a depth value zs that defaults to 1000, a per-set
 * dictionary of Kx/Ky, Kt and qx/qy values at two depths z1 and z2, and a display brush. Its
 * methods work from the soil's properties to give a depth that depends on IP, an equivalent height
 * from the weight of the layers above, a check on whether a set's x and y values match, and a
 * colour chosen by IL or ID. Give_interpol_level_hz reads the whole surrounding collection of
 * layers, so its result depends on their numbering and order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using LC_Soils;

namespace RusztPalowy.Grunt
{
    [Serializable]
    public class MySoilLayer : SoilLayer
    {
        int _nr;
        double _zs;
        double _Kz;
        /// <summary>
        /// Keyed by set number; Kxy_qxy_z1z2_areEqual needs the key to be present, because the
        /// Dictionary indexer throws KeyNotFoundException for a missing key.
        /// </summary>
        Dictionary<int, Kxy_qxy_Kt> _Kxy_qxy_Kt_data;

        public int nr
        {
            get => _nr;
            // Unlike the other setters, this one reports the change through NotifyChange.
            set
            {
                _nr = value;
                NotifyChange("nr");
            }
        }
        public double zs
        {
            get => _zs;
            set => _zs = value;
        }
        public double Kz
        {
            get => _Kz;
            set => _Kz = value;
        }
        public Dictionary<int, Kxy_qxy_Kt> Kxy_qxy_Kt_data
        {
            get => _Kxy_qxy_Kt_data;
            set => _Kxy_qxy_Kt_data = value;
        }
        /// <summary>
        /// The brush is excluded from serialization, so a deserialized layer holds null here until
        /// SetColor is assigned again; the parameterless constructor also leaves it null.
        /// </summary>
        [field: NonSerialized]
        public SolidColorBrush layerColor { get; set; }

        /// <summary>
        /// Each constructor sets zs to 1000 and creates an empty dictionary; those that take a Soil
        /// also build the brush, after the base constructor has run.
        /// </summary>
        public MySoilLayer()
        {
            zs = 1000d;
            Kxy_qxy_Kt_data = new Dictionary<int, Kxy_qxy_Kt>();
        }
        public MySoilLayer(Soil soil) : base(soil)
        {
            zs = 1000d;
            Kxy_qxy_Kt_data = new Dictionary<int, Kxy_qxy_Kt>();
            layerColor = SetColor();
        }
        public MySoilLayer(Soil soil, int nr, double thickness) : base(soil, thickness)
        {
            this.nr = nr;
            zs = 1000d;
            Kxy_qxy_Kt_data = new Dictionary<int, Kxy_qxy_Kt>();
            layerColor = SetColor();
        }
        public MySoilLayer(Soil soil, double Z1, double Z2, double Z2r, int nr) : base(soil, Z1, Z2, Z2r)
        {
            this.nr = nr;
            zs = 1000d;
            Kxy_qxy_Kt_data = new Dictionary<int, Kxy_qxy_Kt>();
            layerColor = SetColor();
        }

        /// <summary>
        /// Non-cohesive soil gives 5 and cohesive soil with IP of 30 or more gives 1. Between these
        /// the value falls linearly from 5 at IP 1 to 1 at IP 30, rounded to 2 decimals; e.g. IP 15
        /// gives 5 − 0.1379·14 ≈ 3.07.
        /// </summary>
        public double Give_crit_depth_zc()
        {
            if (!Soil.isCohesive)
            {
                return 5;
            }
            else
            {
                if (Soil.isCohesive && Soil.IP >= 30)
                {
                    return 1;
                }
                else
                {
                    return Math.Round((5 - 0.13793103448275862 * (Soil.IP - 1)), 2);
                }
            }
        }
        /// <summary>
        /// Layer nr 1 gives 0. For other layers, every layer numbered below this one adds its unit
        /// weight times its thickness, with the weight reduced by 10 under water. The sum is
        /// divided by this layer's own reduced weight, scaled by 0.65 when put065 is set, and
        /// rounded to 2 decimals. Example: layer 1 dry, 18×2 = 36; this layer 20 under water, so
        /// 10; hz is 3.6, or 2.34 with put065.
        /// </summary>
        public double Give_interpol_level_hz(ObservableCollection<MySoilLayer> soilLayers, bool put065)
        {
            if (nr == 1)
            {
                return 0d;
            }
            else
            {
                double sumGammaThickness = 0d;
                foreach (var layer in soilLayers)
                {
                    if(layer.nr < nr)
                    {
                        double sumGamma = layer.IsUnderWater ? layer.Soil.Gamma - 10 : layer.Soil.Gamma;
                        sumGammaThickness += sumGamma * layer.Thickness;
                    }
                    // The loop stops at the first layer whose nr is not below this one.
                    // Lower-numbered layers listed after that point are never added, so the sum
                    // needs the collection ordered by nr.
                    if(layer.nr >= nr)
                    {
                        break;
                    }
                }
                double thisGamma = IsUnderWater ? Soil.Gamma - 10 : Soil.Gamma;
                double hz = sumGammaThickness / thisGamma;
                if (put065)
                {
                    hz *= 0.65;
                }
                return Math.Round(hz,2);
            }
        }
        /// <summary>
        /// Kxy true compares the K values and false compares the q values, at both z1 and z2. Each
        /// value is first rounded to a whole number with Math.Round's default halves-to-even rule,
        /// so 12.4 and 11.6 count as equal.
        /// </summary>
        public bool Kxy_qxy_z1z2_areEqual(int setNr, bool Kxy)
        {
            if (Kxy == true)
            {
                if (Math.Round(Kxy_qxy_Kt_data[setNr].Ky_z1) == Math.Round(Kxy_qxy_Kt_data[setNr].Kx_z1) && Math.Round(Kxy_qxy_Kt_data[setNr].Ky_z2) == Math.Round(Kxy_qxy_Kt_data[setNr].Kx_z2))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if(Math.Round(Kxy_qxy_Kt_data[setNr].qy_z1) == Math.Round(Kxy_qxy_Kt_data[setNr].qx_z1) && Math.Round(Kxy_qxy_Kt_data[setNr].qy_z2) == Math.Round(Kxy_qxy_Kt_data[setNr].qx_z2))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Alpha is fixed at 100, and with no Soil every other byte stays 0. Cohesive soils change
        /// only the green byte, at IL limits of 0.25, 0.5 and 0.75. Non-cohesive soils change green
        /// and blue together at ID limits of 0.15, 0.33 and 0.67, with higher ID giving lower
        /// values.
        /// </summary>
        public SolidColorBrush SetColor()
        {
            byte alpha = 100;
            byte red = 0;
            byte green = 0;
            byte blue = 0;

            if(Soil != null)
            {
                if (Soil.isCohesive)
                {
                    blue = 150;
                    if (Soil.IL <= 0.25)
                    {
                        green = 80;
                    }
                    else if (Soil.IL <= 0.5)
                    {
                        green = 110;
                    }
                    else if (Soil.IL <= 0.75)
                    {
                        green = 140;
                    }
                    else
                    {
                        green = 170;
                    }
                }
                else
                {
                    red = 230;
                    if (Soil.ID < 0.15)
                    {
                        blue = 190;
                        green = 190;
                    }
                    else if (Soil.ID <= 0.33)
                    {
                        blue = 160;
                        green = 160;
                    }
                    else if (Soil.ID <= 0.67)
                    {
                        blue = 130;
                        green = 130;
                    }
                    else
                    {
                        blue = 100;
                        green = 100;
                    }
                }
            }

            return new SolidColorBrush(Color.FromArgb(alpha, green, blue, red));
        }

        /// <summary>
        /// Holds one set's K and q values for the x and y directions at depths z1 and z2, plus Kt
        /// at both depths.
        /// </summary>
        [Serializable]
        public class Kxy_qxy_Kt
        {
            double _Ky_z1;
            double _Kx_z1;
            double _Ky_z2;
            double _Kx_z2;

            double _Kt_z1;
            double _Kt_z2;

            double _qy_z1;
            double _qx_z1;
            double _qy_z2;
            double _qx_z2;

            public double Ky_z1
            {
                get => _Ky_z1;
                set => _Ky_z1 =value;
            }
            public double Kx_z1
            {
                get => _Kx_z1;
                set => _Kx_z1 = value;
            }
            public double Ky_z2
            {
                get => _Ky_z2;
                set => _Ky_z2 = value;
            }
            public double Kx_z2
            {
                get => _Kx_z2;
                set => _Kx_z2 = value;
            }

            public double Kt_z1
            {
                get => _Kt_z1;
                set => _Kt_z1 = value;
            }
            public double Kt_z2
            {
                get => _Kt_z2;
                set => _Kt_z2 = value;
            }

            public double qy_z1
            {
                get => _qy_z1;
                set => _qy_z1= value;
            }
            public double qx_z1
            {
                get => _qx_z1;
                set => _qx_z1 = value;
            }
            public double qy_z2
            {
                get => _qy_z2;
                set => _qy_z2 = value;
            }
            public double qx_z2
            {
                get => _qx_z2;
                set => _qx_z2 = value;
            }
            public Kxy_qxy_Kt()
            {

            }
            /// <summary>
            /// Kx comes before Ky in the parameters; the q values stay at 0 and have to be set
            /// separately.
            /// </summary>
            public Kxy_qxy_Kt(double Kx_z1,double Kx_z2, double Ky_z1, double Ky_z2, double Kt_z1, double Kt_z2)
            {
                this.Kx_z1 = Kx_z1;
                this.Kx_z2 = Kx_z2;

                this.Ky_z1 = Ky_z1;
                this.Ky_z2 = Ky_z2;

                this.Kt_z1 = Kt_z1;
                this.Kt_z2 = Kt_z2;
            }
        }
    }
}
