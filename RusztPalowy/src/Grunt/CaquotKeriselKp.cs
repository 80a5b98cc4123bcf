/*
 * Computes passive earth pressure coefficients Kp, and Kc = 2√Kp, in two ways. CaquotKeriselKp
 * reads a base Kp from an eight-entry table for angles 10 to 45 in steps of 5. It then multiplies
 * that Kp by a factor taken from an 8×6 table, using the angle row and a friction option from 1 to
 * 3. CoulombKp instead evaluates a closed formula from the angle and a continuous friction ratio.
 * Neither class holds any state apart from its read-only tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LC_CDM;

namespace RusztPalowy.Grunt
{
    public static class CaquotKeriselKp
    {
        /// <summary>
        /// Entry i holds Kp for angle 10 + 5i, so 10 gives 1.64 and 45 gives 33.5; GiveKpFromList
        /// depends on this spacing.
        /// </summary>
        static readonly List<double> Kp_withAlpha0 = new List<double>
        {
            1.64, 2.19, 3.01, 4.29, 6.42, 10.2, 17.5, 33.5
        };
        /// <summary>
        /// Rows follow the same angle steps as Kp_withAlpha0; GivePsiCoeff reads only columns 1 to
        /// 4.
        /// </summary>
        static readonly double[,] PsiCoeff = new double[8,6]
        {
            { 1.000,0.989, 0.962, 0.929, 0.898, 0.864 },
            { 1.000,0.979,0.934,0.881,0.83 ,0.775 },
            { 1.000, 0.968, 0.901, 0.824, 0.752, 0.678 },
            { 1.000, 0.954, 0.86, 0.759, 0.666, 0.574 },
            { 1.000, 0.937, 0.811, 0.686, 0.574, 0.467 },
            { 1.000, 0.916, 0.752, 0.603, 0.475, 0.362 },
            { 1.000, 0.886, 0.682, 0.512, 0.375, 0.262 },
            { 1.000, 0.848, 0.600, 0.414, 0.276, 0.174 }
        };

        /// <summary>
        /// A frictionRatioNr outside 1 to 3 makes the factor 0, so Kp comes out as 0.
        /// </summary>
        public static double GetKp(double fi_r, int frictionRatioNr)
        {
            double Kp = GiveKpFromList(fi_r);
            double psi = GivePsiCoeff(fi_r, frictionRatioNr);
            return Kp * psi;
        }
        public static double GetKc(double fi_r, int frictionRatioNr)
        {
            double Kp = GetKp(fi_r, frictionRatioNr);
            return 2 * Math.Sqrt(Kp);
        }
        private static double GiveKpFromList(double fi_r)
        {
            if(fi_r <= 10)
            {
                return Kp_withAlpha0[0];
            }
            else if (fi_r >= 45)
            {
                return Kp_withAlpha0.Last();
            }

            // On an exact multiple of 5 the entry is read directly, e.g. 20 gives index 20/5 − 2 =
            // 2, which is 3.01.
            if (fi_r % 5 == Math.Round(0d, 3))
            {
                int indexFrom1 = (int)Math.Round(fi_r / 5, 3) - 2;
                return Kp_withAlpha0[indexFrom1];
            }
            else
            {
                // Between steps, e.g. 22.5, this uses index 2 (3.01) and index 3 (4.29), with
                // y_shift 2.5 of a step of 5, all passed to FO.Interpoluj.
                var beforeIndex = (int)fi_r;
                beforeIndex = (beforeIndex / 5) - 2;
                var beforeKp = Kp_withAlpha0[beforeIndex];
                var afterIndex = beforeIndex + 1;
                var afterKp = Kp_withAlpha0[afterIndex];

                double y_shift = fi_r - (beforeIndex+2) * 5;
                double yMoveIn = 5;
                return FO.Interpoluj(y_shift, yMoveIn, beforeKp, afterKp);
            }
        }
        private static double GivePsiCoeff(double fi_r, int frictionRatioNr)
        {
            // Option 3 skips the table and uses a factor of 1.
            if(frictionRatioNr <= 0 || frictionRatioNr > 3)
            {
                return 0;
            }
            else if (frictionRatioNr == 3)
            {
                return 1;
            }
            int indexFi = 0;
            if (fi_r <= 10)
            {
                indexFi = 0;
            }
            else if (fi_r >= 45)
            {
                indexFi = 7;
            }
            else
            {
                // The row comes from truncation with no blending between angles, so 22.5 and 24.9
                // both read row 2.
                indexFi = (int)fi_r / 5;
                indexFi = indexFi - 2;
            }

            int indexDSleft = 0;
            int indexDSright = 0;
            double x_shift = 0;
            // Option 1 pairs columns 4 and 3 with offset 0.133, and option 2 pairs columns 2 and 1
            // with offset 0.067, each over a span of 0.2.
            if (frictionRatioNr == 1)
            {
                indexDSleft = 4;
                indexDSright = 3;
                x_shift = 0.133;
            }
            else if (frictionRatioNr == 2)
            {
                indexDSleft = 2;
                indexDSright = 1;
                x_shift = 0.067;
            }
            double psi_left = PsiCoeff[indexFi, indexDSleft];
            double psi_right = PsiCoeff[indexFi, indexDSright];
            return FO.Interpoluj(x_shift, 0.2, psi_left, psi_right);
        }
    }

    public static class CoulombKp
    {
        #region Kp
        public static double GetKp(double fi_r, double frictionRatio)
        {
            var fi_rad = CDM.Deg_Rad(fi_r);
            // Delta is negative, so fi_rad − delta_r equals fi_rad·(1 + frictionRatio).
            var delta_r = -frictionRatio * (fi_rad);

            var x1 = Math.Pow(Math.Cos(fi_rad), 2);
            var x2_1 = Math.Sin((fi_rad) - delta_r) * Math.Sin(fi_rad);
            var x2_2 = Math.Cos(delta_r);
            // With frictionRatio 0 the result reduces to (1 + sinφ)/(1 − sinφ); for sinφ = 0.5
            // that is 0.75/0.25 = 3.
            var x2 = Math.Pow(1 - Math.Sqrt(x2_1 / x2_2), 2);

            var Kp = x1 / x2;
            return Kp;
        }
        public static double GetKc(double fi_r, double frictionRatio)
        {
            var Kp = GetKp(fi_r, frictionRatio);
            return 2 * Math.Sqrt(Kp);
        }
        #endregion
    }
}
