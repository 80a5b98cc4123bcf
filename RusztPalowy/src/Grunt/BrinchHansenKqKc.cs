/*
 * Returns the coefficients Kq and Kc from two fixed tables. The depth ratio z/D picks a column,
 * and the friction angle fi_r in degrees picks a row or a pair of rows to interpolate between.
 * Both methods use the same column rule: the truncated ratio selects columns 0 to 8 directly, and
 * larger ratios fall into bands that end at column 11. KqTab's first row stands for 5 degrees and
 * it has 9 rows, while KcTab's first row stands for 0 degrees and it has 10 rows, both stepping by
 * 5 degrees. Angles between steps are passed with the two bracketing values to FO.Interpoluj.
 */
using System;

namespace RusztPalowy.Grunt
{
    public static class BrinchHansenKqKc
    {
        // - Tab7.1.4 normy PN-83/B-03020 "Grunty budowlane. Posadowienie bezpośrednie budowli. Obliczenia statyczne i projektowanie" strona 17.
        // Pozycja [Nr wiersza, D/z]
        // 0-45 co 5 stopni -> 9 wierszy
        private static readonly double[,] KqTab =
        {
            {0.400, 0.483, 0.527, 0.562, 0.589, 0.615, 0.630, 0.647, 0.663, 0.726, 0.772, 0.793},
            {0.990, 1.178, 1.297, 1.391, 1.457, 1.504, 1.551, 1.588, 1.625, 1.736, 1.798, 1.851},
            {1.639, 1.866, 2.025, 2.284, 2.486, 2.656, 2.792, 2.891, 2.984, 3.227, 3.373, 3.397},
            {2.312, 2.865, 3.260, 3.564, 3.805, 3.967, 4.192, 4.414, 4.612, 5.155, 5.438, 5.555},
            {3.675, 4.267, 4.882, 5.387, 5.799, 6.146, 6.470, 6.785, 7.076, 8.032, 8.328, 8.433},
            {5.068, 5.921, 6.866, 7.752, 8.381, 8.960, 9.424, 9.841, 10.291, 12.633, 13.965, 14.742},
            {7.556, 8.875, 9.927, 11.761, 13.334, 14.784, 15.932, 16.869, 17.762, 21.370, 25.213, 27.126},
            {11.443, 13.961, 16.298, 18.324, 20.218, 23.075, 25.427, 27.533, 29.298, 35.851, 39.859, 42.117},
            {19.783, 23.954, 27.561, 31.089, 34.468, 37.505, 40.403, 44.865, 48.392, 63.077, 74.861, 80.727}
        };


        // - Tab7.1.5 normy PN-83/B-03020 strona 17
        /// <summary>
        /// Współczynnik Kc do obliczania nośności granicznej grunru w podłożu gruntowym przy obciążeniu pionowo-ukośnym
        /// </summary>
        private static readonly double[,] KcTab =
        {
            {3.759, 4.965, 5.868, 6.540, 6.894, 7.129, 7.357, 7.523, 7.621, 8.069, 8.156, 8.156},
            {4.219, 6.000, 7.268, 7.850, 8.275, 8.563, 8.864, 9.073, 9.293, 9.851, 10.099, 10.000},
            {5.420, 7.371, 8.792, 9.713, 10.277, 10.752, 11.240, 11.622, 11.942, 12.857, 13.061, 12.971},
            {6.000, 8.554, 10.603, 12.454, 13.828, 14.539, 15.034, 15.376, 15.655, 16.555, 16.831, 16.831},
            {7.110, 10.285, 13.847, 16.166, 17.654, 18.508, 19.041, 19.406, 19.791, 21.435, 22.594, 22.594},
            {8.000, 13.478, 17.229, 19.605, 23.304, 26.012, 27.644, 28.576, 29.524, 32.393, 34.200, 34.873},
            {9.841, 17.303, 24.101, 30.541, 34.868, 37.874, 39.778, 41.637, 43.219, 48.522, 51.498, 52.894},
            {14.662, 23.609, 35.390, 44.099, 51.593, 57.137, 62.796, 67.883, 71.597, 80.805, 87.721, 93.259},
            {18.749, 36.690, 52.551, 67.298, 79.999, 90.447, 98.473, 110.019, 121.419, 151.982, 170.513, 185.284},
            {26.210, 49.035, 76.569, 98.629, 130.605, 153.586, 174.651, 189.946, 204.055, 265.938, 322.044, 366.035}
        }; 

        public static double GetKq(double z, double D, double fi_r)
        {
            // współczynnik głębokości (PN-03020 Tab7.1.6)
            // Nr wiersza
            int Nrow;
            // współcz. głęb kolumny
            int kp;
            // Returns 0 for a zero D instead of dividing by it.
            if (D == 0)
            {
                return 0;
            }
            else
            {
                // The cast truncates, e.g. z = 7.9, D = 2 gives 3.95 and column 3; z/D is expected
                // to be at least 0, since the column comes straight from this value.
                kp = (int)(z / D);
            }

            // Ratios up to 8 index their own column; larger ones map to bands: 9 to 11 go to
            // column 8, 12 to 15 to column 9, 16 to 19 to column 10, and 20 or more to column 11,
            // e.g. z = 30, D = 2 gives 15 and column 9.
            if (kp > 8)
            {
                if (kp >= 8 && kp < 12)
                {
                    kp = 8;
                }
                else if (kp >= 12 && kp < 16)
                {
                    kp = 9;
                }
                else if (kp >= 16 && kp < 20)
                {
                    kp = 10;
                }
                else if (kp >= 20)
                {
                    kp = 11;
                }


            }

            // Angles up to 5 degrees use the first row and angles from 45 up use the last, so
            // values outside the table are clamped rather than extrapolated.
            if (fi_r <= 5)
            {
                return KqTab[0, kp];

            }
            else if (fi_r >= 45)
            {
                return KqTab[8, kp];
            }
            else
            {
                // Math.Round(0.0, 3) is just 0, so this tests for an exact multiple of 5, e.g. 20
                // gives row 20 / 5 - 1 = 3.
                if (fi_r % 5 == Math.Round(0.0, 3))
                {

                    Nrow = (int)Math.Round(fi_r / 5 - 1, 3);
                    return KqTab[Nrow, kp];

                }
                else
                {
                    // For fi_r = 22.5 this truncates to 22, and 22 / 5 - 1 = 3, so C1 is row 3 (20
                    // degrees) and C2 is row 4 (25 degrees); angles here lie strictly between 5
                    // and 45, so j is at most 8.
                    int i = (int)(fi_r);
                    i = (int)i / 5 - 1;
                    double C1 = KqTab[i, kp];

                    int j = i + 1;

                    double C2 = KqTab[j, kp];

                    // Offset above the lower row's angle (i + 1) * 5, e.g. 22.5 - 20 = 2.5 within
                    // the step h2 = 5.
                    double h1 = fi_r - (i + 1) * 5;

                    double h2 = 5;

                    return FO.Interpoluj(h1, h2, C1, C2);

                }
            }
        }

        /// <summary>
        /// Uses the same column rule as GetKq; the rows differ because KcTab starts at 0 degrees
        /// and has one row per 5 degrees up to 45.
        /// </summary>
        public static double GetKc(double z, double D, double fi_r)
        {
            // współczynnik głębokości (PN-03020 Tab7.1.6)
            // Nr wiersza
            int Nrow;
            // współcz. głęb kolumny
            int kp;
            if (D == 0)
            {
                return 0;
            }
            else
            {
                kp = (int)(z / D);
            }
            if (kp > 8)
            {
                if (kp >= 8 && kp < 12)
                {
                    kp = 8;
                }
                else if (kp >= 12 && kp < 16)
                {
                    kp = 9;
                }
                else if (kp >= 16 && kp < 20)
                {
                    kp = 10;
                }
                else if (kp >= 20)
                {
                    kp = 11;
                }


            }
            // At or below 0 degrees the first row is used and from 45 the tenth, so there is no
            // offset of one as in GetKq.
            if (fi_r <= 0)
            {
                return KcTab[0, kp];

            }
            else if (fi_r >= 45)
            {
                return KcTab[9, kp];
            }
            else
            {
                if (fi_r % 5 == Math.Round(0.0, 3))
                {

                    // An exact multiple maps straight to row fi_r / 5, e.g. 25 gives row 5.
                    Nrow = (int)Math.Round(fi_r / 5, 3);
                    return KcTab[Nrow, kp];

                }
                else
                {
                    // For fi_r = 22.5, i = 4 (20 degrees) and j = 5 (25 degrees); the largest
                    // non-multiple below 45 gives i = 8, so j never passes the last row, 9.
                    int i = (int)(fi_r);
                    i = (int)i / 5;
                    double C1 = KcTab[i, kp];

                    int j = i + 1;

                    double C2 = KcTab[j, kp];

                    // The offset is measured from i * 5, e.g. 22.5 - 20 = 2.5.
                    double h1 = fi_r - i * 5;

                    double h2 = 5;

                    return FO.Interpoluj(h1, h2, C1, C2);
                }
            }
        }

       
    }
}
