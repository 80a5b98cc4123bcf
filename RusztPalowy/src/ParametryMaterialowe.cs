using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace RusztPalowy
{
    [Serializable]
    internal static class ParametryMaterialowe
    {
        /// <summary>
        /// Keyed by class name, such as the "C40/50" that EC_Beton selects by default; EC_Beton
        /// looks rows up here by klasaBetonu.
        /// </summary>
        public static Dictionary<string, Param_EC_Beton> EC_Beton { get; } = new Dictionary<string, Param_EC_Beton>();
        public static Dictionary<string, Param_EC_StalZbroj> EC_StalZbroj { get; } = new Dictionary<string,Param_EC_StalZbroj>();
        /// <summary>
        /// Shared by both loaders and overwritten on each call.
        /// </summary>
        private static string resourceName;
        /// <summary>
        /// Resources are looked up in the assembly that contains this class.
        /// </summary>
        private static Assembly assembly = Assembly.GetExecutingAssembly();

        public static void PobierzDaneZewnetrzne()
        {
            PobierzDaneBetonuEC();
            PobierzDaneStaliZbrojEC();
        }

        private static void PobierzDaneBetonuEC()
        {
            resourceName = $"RusztPalowy.Materialy.Biblioteka.EC_Beton.txt";
            // GetManifestResourceStream returns null for an unknown name, and the StreamReader
            // constructor then throws ArgumentNullException.
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                using (StreamReader sr = new StreamReader(stream))
                {
                    string tmp;
                    // One struct is reused for every row; Add stores a copy of the value type, so
                    // the entries stay independent.
                    Param_EC_Beton buf = new Param_EC_Beton();
                    string line;
                    int i = 0;
                    while ((line = sr.ReadLine()) != null)
                    {
                        // The first three lines (i = 0, 1, 2) are headers. Every later line, blank
                        // or not, is split, and one with fewer than 20 fields throws
                        // IndexOutOfRangeException.
                        if (i > 2)
                        {
                            // Column 0 is the key; columns 1 to 19 follow the field order of
                            // Param_EC_Beton.
                            string[] tabOfValue = line.Split('\t');
                            tmp = tabOfValue[0];
                            buf.fck = Convert.ToDouble(tabOfValue[1]);
                            buf.fck_cube = Convert.ToDouble(tabOfValue[2]);
                            buf.fcm = Convert.ToDouble(tabOfValue[3]);
                            buf.fctm = Convert.ToDouble(tabOfValue[4]);
                            buf.fctk0_05 = Convert.ToDouble(tabOfValue[5]);
                            buf.fctk0_95 = Convert.ToDouble(tabOfValue[6]);
                            buf.Ecm = Convert.ToDouble(tabOfValue[7]);
                            buf.eps_c1 = Convert.ToDouble(tabOfValue[8]);
                            buf.eps_cu1 = Convert.ToDouble(tabOfValue[9]);
                            buf.eps_c2 = Convert.ToDouble(tabOfValue[10]);
                            buf.eps_cu2 = Convert.ToDouble(tabOfValue[11]);
                            buf.n = Convert.ToDouble(tabOfValue[12]);
                            buf.eps_c3 = Convert.ToDouble(tabOfValue[13]);
                            buf.eps_cu3 = Convert.ToDouble(tabOfValue[14]);
                            buf.cw = Convert.ToDouble(tabOfValue[15]);
                            buf.gammaC_sytTrwPrzej = Convert.ToDouble(tabOfValue[16]);
                            buf.gammaC_sytWyj = Convert.ToDouble(tabOfValue[17]);
                            buf.alphaT = Convert.ToDouble(tabOfValue[18]);
                            buf.v = Convert.ToDouble(tabOfValue[19]);
                            // A repeated class name throws ArgumentException.
                            EC_Beton.Add(tmp, buf);
                        }
                        i++;
                    }
                }
            }
        }

        private static void PobierzDaneStaliZbrojEC()
        {
            resourceName = $"RusztPalowy.Materialy.Biblioteka.EC_StalZbroj.txt";
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                using (StreamReader sr = new StreamReader(stream))
                {
                    string tmp;
                    Param_EC_StalZbroj buf = new Param_EC_StalZbroj();
                    string line;
                    int i = 0;
                    while ((line = sr.ReadLine()) != null)
                    {
                        if (i > 2)
                        {
                            // Column 0 is the key; columns 1 to 9 follow Param_EC_StalZbroj's
                            // field order, so a row needs at least 10 fields.
                            string[] tabOfValue = line.Split('\t');
                            tmp = tabOfValue[0];
                            buf.fyk = Convert.ToDouble(tabOfValue[1]);
                            buf.ft = Convert.ToDouble(tabOfValue[2]);
                            buf.eps_uk = Convert.ToDouble(tabOfValue[3]);
                            buf.Es = Convert.ToDouble(tabOfValue[4]);
                            buf.alphaT = Convert.ToDouble(tabOfValue[5]);
                            buf.cw = Convert.ToDouble(tabOfValue[6]);
                            buf.gammaS_sytTrwPrzej = Convert.ToDouble(tabOfValue[7]);
                            buf.gammaS_sytWyj = Convert.ToDouble(tabOfValue[8]);
                            buf.v = Convert.ToDouble(tabOfValue[9]);
                            EC_StalZbroj.Add(tmp, buf);
                        }
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Value type: EC_Beton.param and each dictionary entry hold separate copies, so changing
        /// one does not affect the other.
        /// </summary>
        [Serializable]
        public struct Param_EC_Beton
        {
            public double fck;
            public double fck_cube;
            public double fcm;
            public double fctm;
            public double fctk0_05;
            public double fctk0_95;
            public double Ecm;
            public double eps_c1;
            public double eps_cu1;
            public double eps_c2;
            public double eps_cu2;
            public double n;
            public double eps_c3;
            public double eps_cu3;
            public double cw;
            public double gammaC_sytTrwPrzej;
            public double gammaC_sytWyj;
            public double alphaT;
            public double v;
        }

        /// <summary>
        /// Fields are filled in this order from file columns 1 to 9 by PobierzDaneStaliZbrojEC.
        /// </summary>
        [Serializable]
        public struct Param_EC_StalZbroj
        {
            public double fyk;
            public double ft;
            public double eps_uk;
            public double Es;
            public double alphaT;
            public double cw;
            public double gammaS_sytTrwPrzej;
            public double gammaS_sytWyj;
            public double v;
        }
    }
}
