/*
 * Builds the global load vector of a 3D frame model from the loads in Silownia.KolObciazen. Nodal
 * forces and moments go straight into an array sized by the number of degrees of freedom. Member
 * loads become 12-entry local equivalent vectors: point forces and moments typed pretowa_lok, plus
 * every distributed load and temperature entry. These vectors are summed per member, rotated with
 * each member's transformation matrix and scattered through its allocation vector. The constructor
 * runs these steps in a fixed order and combines the nodal and member arrays through FO into
 * WektorGlobObcUkladu, which the two public settlement methods adjust afterwards.
 */
using CSparse.Double;
using CSparse.Double.Factorization;
using System;
using System.Collections.Generic;

namespace RusztPalowy.ModelMES
{
    /// <summary>
    /// Does all its work in the constructor, so MacierzSztywGlob must already be built: the DOF
    /// count, the DOF list, the allocation vectors and the transformation matrices all come from
    /// it.
    /// </summary>
    [Serializable]
    public class WektorObciazenGlobalny
    {
        /// <summary>
        /// Pairs a member ID with a 12-entry vector. In the formulas below, entries 1–6 take the
        /// start-node share, which is weighted by the distance to the end, and entries 7–12 take
        /// the end-node share. Each half is ordered X, Y, Z, Mx, My, Mz.
        /// </summary>
        [Serializable]
        public struct WektorObcZastepczychPreta
        {
            public int IDpreta;
            public double[] wektor;
        }

        private KreatorModelu Kreator;
        private Silownia Silownia;
        private MacierzSztywnosciGlobalna MacierzSztywGlob;
        /// <summary>
        /// Nodal part, indexed in the same order as MacierzSztywGlob.ListaPrzemGlobUstroju.
        /// </summary>
        private double[] WektorGlobObcWezlowych;
        /// <summary>
        /// Member part after rotation to global axes and assembly; it has the same length as the
        /// nodal part.
        /// </summary>
        private double[] WektorGlobObcZastepczychPreta;
        public double[] WektorGlobObcUkladu;
        /// <summary>
        /// Holds one entry per individual member load, in local axes; a member carrying several
        /// loads appears several times here before summation.
        /// </summary>
        public List<WektorObcZastepczychPreta> listaObcZastPreta;
        public List<WektorObcZastepczychPreta> listaObcZastPretaDoObl_LOK; //sumaryczne dla danego preta wartosci wszystkich obciazen z dany pretow liczonych w ukl lokalnym
        public List<WektorObcZastepczychPreta> listaObcZastPretaDoObl_GLOB; //sumaryczne dla danego preta wartosci wszystkich obciazen z dany pretow liczonych w ukl globalnym
        /// <summary>
        /// Sets the length of every global array built here.
        /// </summary>
        private int LiczbaStopniSwobodyUkladu;

        /// <summary>
        /// The call order matters: the DOF count sizes all arrays, the summed local list must exist
        /// before it is transformed, and the final vector needs both the nodal and the member
        /// arrays.
        /// </summary>
        public WektorObciazenGlobalny(KreatorModelu Kreator, Silownia Silownia, MacierzSztywnosciGlobalna MacierzSztywGlob)
        {
            this.Kreator = Kreator;
            this.Silownia = Silownia;
            this.MacierzSztywGlob = MacierzSztywGlob;
            LiczbaStopniSwobodyUkladu = MacierzSztywGlob.LiczbaStopSwobUkladu;
            WyznaczWektorGlobObcWezlowych();
            WyznaczZsumowanyLokalnyWektorObcZastepczychPretow();
            WyznaczWektorGlobObcZastepczychPretow();
            WyznaczWektorGlobObcCalegoUkladu();
        }

        /// <summary>
        /// Adds each nodal force and moment component to the row of the matching node DOF; several
        /// loads on the same node and direction accumulate through +=.
        /// </summary>
        private void WyznaczWektorGlobObcWezlowych()
        {
            WektorGlobObcWezlowych = new double[LiczbaStopniSwobodyUkladu];
            int pozycja_stopni_swobody_w_ukladzie;
            foreach (SilaSkupiona sila in Silownia.KolObciazen.listaSilSkupionych)
            {
                if (sila.typ == TypSily.wezlowa)
                {
                    //Sily wezlowe
                    if (sila.X != 0)
                    {
                        // Zero components are skipped, so the node needs no DOF of that type. For
                        // a non-zero component with no matching DOF, FindIndex returns -1 and the
                        // array access throws.
                        pozycja_stopni_swobody_w_ukladzie = MacierzSztywGlob.ListaPrzemGlobUstroju.FindIndex(c => c.IDwezla == sila.IDwezla && c.Typ == TypPrzem.Vx);
                        WektorGlobObcWezlowych[pozycja_stopni_swobody_w_ukladzie] += sila.X;
                    }
                    if (sila.Y != 0)
                    {
                        pozycja_stopni_swobody_w_ukladzie = MacierzSztywGlob.ListaPrzemGlobUstroju.FindIndex(c => c.IDwezla == sila.IDwezla && c.Typ == TypPrzem.Vy);
                        WektorGlobObcWezlowych[pozycja_stopni_swobody_w_ukladzie] += sila.Y;
                    }
                    if (sila.Z != 0)
                    {
                        pozycja_stopni_swobody_w_ukladzie = MacierzSztywGlob.ListaPrzemGlobUstroju.FindIndex(c => c.IDwezla == sila.IDwezla && c.Typ == TypPrzem.Vz);
                        WektorGlobObcWezlowych[pozycja_stopni_swobody_w_ukladzie] += sila.Z;
                    }
                }
            }
            foreach (MomentSkupiony moment in Silownia.KolObciazen.listaMomentowSkupionych)
            {
                if (moment.typ == TypSily.wezlowa)
                {
                    //Momenty wezlowe
                    if (moment.Mx != 0)
                    {
                        pozycja_stopni_swobody_w_ukladzie = MacierzSztywGlob.ListaPrzemGlobUstroju.FindIndex(c => c.IDwezla == moment.IDwezla && c.Typ == TypPrzem.Rx);
                        WektorGlobObcWezlowych[pozycja_stopni_swobody_w_ukladzie] += moment.Mx;
                    }
                    if (moment.My != 0)
                    {
                        pozycja_stopni_swobody_w_ukladzie = MacierzSztywGlob.ListaPrzemGlobUstroju.FindIndex(c => c.IDwezla == moment.IDwezla && c.Typ == TypPrzem.Ry);
                        WektorGlobObcWezlowych[pozycja_stopni_swobody_w_ukladzie] += moment.My;
                    }
                    if (moment.Mz != 0)
                    {
                        pozycja_stopni_swobody_w_ukladzie = MacierzSztywGlob.ListaPrzemGlobUstroju.FindIndex(c => c.IDwezla == moment.IDwezla && c.Typ == TypPrzem.Rz);
                        WektorGlobObcWezlowych[pozycja_stopni_swobody_w_ukladzie] += moment.Mz;
                    }
                }
            }
        }

        /// <summary>
        /// Produces one local 12-entry vector per member load and rebuilds listaObcZastPreta from
        /// scratch on each call.
        /// </summary>
        private void WyznaczListeObcZastepczychPretow()
        {
            listaObcZastPreta = new List<WektorObcZastepczychPreta>();
            double xkap1, xkap2, xkap3, xkap4, xkap5, xkap6, xkap7, xkap8, xkap9, xkap10, xkap11, xkap12;
            double[] wektor;

            double lDl;
            double xlok, xlok_a, xlok_b;

            foreach (SilaSkupiona sila in Silownia.KolObciazen.listaSilSkupionych)
            {
                if (sila.typ == TypSily.pretowa_lok)
                {
                    // When CzyWzgledny is set, XlokPreta is a fraction of the member length;
                    // otherwise it is an absolute distance from the start node. xlok_b is the
                    // remaining distance to the end node.
                    lDl = Kreator.KolPretowAll.Id(sila.IDpreta).DL;
                    if (sila.CzyWzgledny)
                        xlok = sila.XlokPreta * lDl;
                    else
                        xlok = sila.XlokPreta;
                    xlok_b = lDl - xlok;

                    // The axial share is split by lever rule. Example: X=10, lDl=4, xlok=1 gives
                    // xlok_b=3, xkap1=-7.5 and xkap7=-2.5, which sum to -X.
                    xkap1 = -sila.X * xlok_b / lDl;
                    xkap7 = -sila.X * xlok / lDl;
                    // Transverse shares and end moments follow the fully fixed beam under a point
                    // load. Example: Y=10, lDl=4, xlok=1 gives xkap2=-8.4375 and xkap8=-1.5625
                    // (total -10), xkap6=-5.625 and xkap12=1.875.
                    xkap2 = -sila.Y * xlok_b * xlok_b * (3 * lDl - 2 * xlok_b) / Math.Pow(lDl, 3);
                    xkap8 = -sila.Y * xlok * xlok * (3 * lDl - 2 * xlok) / Math.Pow(lDl, 3);
                    xkap3 = -sila.Z * xlok_b * xlok_b * (3 * lDl - 2 * xlok_b) / Math.Pow(lDl, 3);
                    xkap9 = -sila.Z * xlok * xlok * (3 * lDl - 2 * xlok) / Math.Pow(lDl, 3);
                    // Point forces produce no torsion entries.
                    xkap4 = 0;
                    xkap10 = 0;
                    xkap5 = sila.Z * xlok * xlok_b * xlok_b / Math.Pow(lDl, 2);
                    xkap11 = -sila.Z * xlok * xlok * xlok_b / Math.Pow(lDl, 2);
                    xkap6 = -sila.Y * xlok * xlok_b * xlok_b / Math.Pow(lDl, 2);
                    xkap12 = sila.Y * xlok * xlok * xlok_b / Math.Pow(lDl, 2);

                    wektor = new double[] { xkap1, xkap2, xkap3, xkap4, xkap5, xkap6, xkap7, xkap8, xkap9, xkap10, xkap11, xkap12 };
                    WektorObcZastepczychPreta wekObciaz = new WektorObcZastepczychPreta();
                    wekObciaz.IDpreta = sila.IDpreta;
                    wekObciaz.wektor = wektor;
                    listaObcZastPreta.Add(wekObciaz);
                }
            }
            foreach (MomentSkupiony moment in Silownia.KolObciazen.listaMomentowSkupionych)
            {
                if (moment.typ == TypSily.pretowa_lok)
                {
                    lDl = Kreator.KolPretowAll.Id(moment.IDpreta).DL;
                    if (moment.CzyWzgledny)
                        xlok = moment.XlokPreta * lDl;
                    else
                        xlok = moment.XlokPreta;
                    xlok_b = lDl - xlok;

                    // Torsion is split by lever rule like the axial force, while bending moments
                    // give end moments plus a shear couple. Example: My at midspan
                    // (xlok=xlok_b=lDl/2) gives xkap5=xkap11=0.25·My and xkap3=-xkap9=-1.5·My/lDl.
                    xkap4 = -moment.Mx * xlok_b / lDl;
                    xkap10 = -moment.Mx * xlok / lDl;
                    // Moments produce no axial entries.
                    xkap1 = 0;
                    xkap7 = 0;
                    xkap5 = moment.My * xlok_b * (2 - 3 * xlok_b / lDl) / lDl;
                    xkap11 = moment.My * xlok * (2 - 3 * xlok / lDl) / lDl;
                    xkap3 = -6 * moment.My * xlok * xlok_b / Math.Pow(lDl, 3);
                    xkap9 = 6 * moment.My * xlok * xlok_b / Math.Pow(lDl, 3);
                    xkap6 = moment.Mz * xlok_b * (2 - 3 * xlok_b / lDl) / lDl;
                    xkap12 = moment.Mz * xlok * (2 - 3 * xlok / lDl) / lDl;
                    xkap2 = 6 * moment.Mz * xlok * xlok_b / Math.Pow(lDl, 3);
                    xkap8 = -6 * moment.Mz * xlok * xlok_b / Math.Pow(lDl, 3);

                    wektor = new double[] { xkap1, xkap2, xkap3, xkap4, xkap5, xkap6, xkap7, xkap8, xkap9, xkap10, xkap11, xkap12 };
                    WektorObcZastepczychPreta wekObciaz = new WektorObcZastepczychPreta();
                    wekObciaz.IDpreta = moment.IDpreta;
                    wekObciaz.wektor = wektor;
                    listaObcZastPreta.Add(wekObciaz);
                }
            }
            double xlok_p;
            double xlok_k;
            foreach (SilaRozlozona sila in Silownia.KolObciazen.listaSilRozlozonych)
            {
                lDl = Kreator.KolPretowAll.Id(sila.IDpreta).DL;
                // The load extent picks one of four cases: 1a full length, 1b from the start, 1c
                // to the end, 1d an inner segment. The choice uses exact comparison of _xlok_p
                // with 0 and of _xlok_k with 1 (relative) or lDl (absolute), so a value slightly
                // off a bound falls into a more general case. Only entries 2, 3, 5, 6, 8, 9, 11
                // and 12 are set here; the axial entries follow after the cases.
                if ((sila.czyWzgledne && sila._xlok_p == 0 && sila._xlok_k == 1) || (sila.czyWzgledne == false && sila._xlok_p == 0 && sila._xlok_k == lDl))
                {
                    //1a
                    xkap3 = -sila.qz * lDl / 2;
                    xkap9 = -sila.qz * lDl / 2;
                    // Uniform load over the whole length. Example: qy=2, lDl=6 gives
                    // xkap2=xkap8=-6, xkap6=-6 and xkap12=6.
                    xkap2 = -sila.qy * lDl / 2;
                    xkap8 = -sila.qy * lDl / 2;
                    xkap5 = sila.qz * lDl * lDl / 12;
                    xkap11 = -sila.qz * lDl * lDl / 12;
                    xkap6 = -sila.qy * lDl * lDl / 12;
                    xkap12 = sila.qy * lDl * lDl / 12;

                }
                else if ((sila.czyWzgledne && sila._xlok_p == 0 && sila._xlok_k != 1) || (sila.czyWzgledne == false && sila._xlok_p == 0 && sila._xlok_k != lDl))
                {
                    if (sila.czyWzgledne)
                        xlok_k = sila._xlok_k * lDl;
                    else
                        xlok_k = sila._xlok_k;
                    // kszt is the loaded fraction of the length. At kszt=1 these formulas reduce
                    // to case 1a; for instance xkap3 becomes -0.5·qz·lDl and xkap5 becomes
                    // qz·lDl²/12.
                    double kszt = xlok_k / lDl;
                    //1b
                    xkap3 = -0.5 * sila.qz * xlok_k * (2 - 2 * Math.Pow(kszt, 2) + Math.Pow(kszt, 3));
                    xkap9 = -0.5 * sila.qz * xlok_k * kszt * kszt * (2 - kszt);
                    xkap2 = -0.5 * sila.qy * xlok_k * (2 - 2 * Math.Pow(kszt, 2) + Math.Pow(kszt, 3));
                    xkap8 = -0.5 * sila.qy * xlok_k * kszt * kszt * (2 - kszt);
                    xkap5 = sila.qz * xlok_k * xlok_k / 12 * (6 - 8 * kszt + 3 * kszt * kszt);
                    xkap11 = -sila.qz * xlok_k * xlok_k / 12 * kszt * (4 - 3 * kszt);
                    xkap6 = -sila.qy * xlok_k * xlok_k / 12 * (6 - 8 * kszt + 3 * kszt * kszt);
                    xkap12 = sila.qy * xlok_k * xlok_k / 12 * kszt * (4 - 3 * kszt);
                }
                else if ((sila.czyWzgledne && sila._xlok_p != 0 && sila._xlok_k == 1) || (sila.czyWzgledne == false && sila._xlok_p != 0 && sila._xlok_k == lDl))
                {
                    // Here xlok_k holds the loaded length measured back from the end node. The 1b
                    // formulas are reused with start and end swapped (2↔8, 3↔9, 5↔11, 6↔12) and
                    // the moment signs reversed.
                    if (sila.czyWzgledne)
                        xlok_k = (1 - sila._xlok_p) * lDl;
                    else
                        xlok_k = lDl - sila._xlok_p;
                    double kszt = xlok_k / lDl;
                    //1c
                    xkap3 = -0.5 * sila.qz * xlok_k * kszt * kszt * (2 - kszt);
                    xkap9 = -0.5 * sila.qz * xlok_k * (2 - 2 * Math.Pow(kszt, 2) + Math.Pow(kszt, 3));
                    xkap2 = -0.5 * sila.qy * xlok_k * kszt * kszt * (2 - kszt);
                    xkap8 = -0.5 * sila.qy * xlok_k * (2 - 2 * Math.Pow(kszt, 2) + Math.Pow(kszt, 3));
                    xkap5 = sila.qz * xlok_k * xlok_k / 12 * kszt * (4 - 3 * kszt);
                    xkap11 = -sila.qz * xlok_k * xlok_k / 12 * (6 - 8 * kszt + 3 * kszt * kszt);
                    xkap6 = -sila.qy * xlok_k * xlok_k / 12 * kszt * (4 - 3 * kszt);
                    xkap12 = sila.qy * xlok_k * xlok_k / 12 * (6 - 8 * kszt + 3 * kszt * kszt);
                }
                else  //1d
                {
                    if (sila.czyWzgledne)
                    {
                        xlok_p = sila._xlok_p * lDl;
                        xlok_k = sila._xlok_k * lDl;
                    }
                    else
                    {
                        xlok_p = sila._xlok_p;
                        xlok_k = sila._xlok_k;
                    }
                    // Uses superposition: the result for a load running from the start to xlok_k
                    // minus the same load running from the start to xlok_p.
                    double kszt_p = xlok_p / lDl;
                    double kszt = xlok_k / lDl;
                    xkap3 = -(0.5 * sila.qz * xlok_k * (2 - 2 * Math.Pow(kszt, 2) + Math.Pow(kszt, 3)) - 0.5 * sila.qz * xlok_p * (2 - 2 * Math.Pow(kszt_p, 2) + Math.Pow(kszt_p, 3)));
                    xkap9 = -(0.5 * sila.qz * xlok_k * (kszt * kszt * (2 - kszt)) - 0.5 * sila.qz * xlok_p * (kszt_p * kszt_p * (2 - kszt_p)));
                    xkap2 = -(0.5 * sila.qy * xlok_k * (2 - 2 * Math.Pow(kszt, 2) + Math.Pow(kszt, 3)) - 0.5 * sila.qy * xlok_p * (2 - 2 * Math.Pow(kszt_p, 2) + Math.Pow(kszt_p, 3)));
                    xkap8 = -(0.5 * sila.qy * xlok_k * (kszt * kszt * (2 - kszt)) - 0.5 * sila.qy * xlok_p * (kszt_p * kszt_p * (2 - kszt_p)));
                    xkap5 = sila.qz * xlok_k * xlok_k / 12 * (6 - 8 * kszt + 3 * Math.Pow(kszt, 2)) - sila.qz * xlok_p * xlok_p / 12 * (6 - 8 * kszt_p + 3 * Math.Pow(kszt_p, 2));
                    xkap11 = -(sila.qz * xlok_k * xlok_k / 12 * (kszt * (4 - 3 * kszt)) - sila.qz * xlok_p * xlok_p / 12 * (kszt_p * (4 - 3 * kszt_p)));
                    xkap6 = -(sila.qy * xlok_k * xlok_k / 12 * (6 - 8 * kszt + 3 * Math.Pow(kszt, 2)) - sila.qy * xlok_p * xlok_p / 12 * (6 - 8 * kszt_p + 3 * Math.Pow(kszt_p, 2)));
                    xkap12 = (sila.qy * xlok_k * xlok_k / 12 * (kszt * (4 - 3 * kszt))) - sila.qy * xlok_p * xlok_p / 12 * (kszt_p * (4 - 3 * kszt_p));
                }

                // Positions are converted again for every case, because the branches above keep
                // their own values; the axial part below needs the real start and end.
                if (sila.czyWzgledne)
                {
                    xlok_p = sila._xlok_p * lDl;
                    xlok_k = sila._xlok_k * lDl;
                }
                else
                {
                    xlok_p = sila._xlok_p;
                    xlok_k = sila._xlok_k;
                }

                // The resultant qx·dlSily acts at the segment midpoint wspolLok and is split by
                // lever rule. Example: qx=2, lDl=10, load from 2 to 6 gives dlSily=4, wspolLok=4,
                // xkap1=-4.8 and xkap7=-3.2.
                double wspolLok = xlok_p + 0.5 * (xlok_k - xlok_p);
                double dlSily = xlok_k - xlok_p;
                xkap1 = -sila.qx * dlSily * (lDl - wspolLok) / lDl;
                xkap7 = -sila.qx * dlSily * wspolLok / lDl;
                xkap4 = 0;
                xkap10 = 0;

                wektor = new double[] { xkap1, xkap2, xkap3, xkap4, xkap5, xkap6, xkap7, xkap8, xkap9, xkap10, xkap11, xkap12 };
                WektorObcZastepczychPreta wekObciaz = new WektorObcZastepczychPreta();
                wekObciaz.IDpreta = sila.IDpreta;
                wekObciaz.wektor = wektor;
                listaObcZastPreta.Add(wekObciaz);
            }

            double cN, cM;
            // Each temperature entry gives an axial pair from dTX and, when non-zero, bending
            // pairs from dTZ and dTY. Every term is scaled by 1e-5 and halved, and the two ends
            // receive equal and opposite values.
            foreach (Temperatura temp in Silownia.KolObciazen.listaTemperatur)
            {
                Pret3D pret = Kreator.KolPretowAll.Id(temp.IDpreta);
                PrzekrojPreta przekroj = pret.przekroj;
                lDl = pret.DL;
                cN = 0.5 * (przekroj.E * przekroj.A * 1e-5 * temp.dTX);

                xkap1 = cN;
                xkap7 = -cN;
                xkap2 = 0;
                xkap8 = 0;
                xkap3 = 0;
                xkap9 = 0;
                xkap4 = 0;
                xkap10 = 0;


                // A zero dTZ sets both moments to 0 without reading Zd and Zg.
                if (temp.dTZ != 0)
                {
                    cM = 0.5 * (przekroj.E * przekroj.Iy * 1e-5 * temp.dTZ / (-przekroj.Zd + przekroj.Zg));
                    xkap5 = cM;
                    xkap11 = -cM;
                }
                else
                {
                    xkap5 = 0;
                    xkap11 = 0;
                }

                if (temp.dTY != 0)
                {
                    // The leading minus gives the Y-gradient term the opposite sign to the Z one.
                    // This matches how xkap6/xkap12 are signed against xkap5/xkap11 in the load
                    // formulas above.
                    cM = -0.5 * (przekroj.E * przekroj.Iz * 1e-5 * temp.dTY / (-przekroj.Yd + przekroj.Yg));
                    xkap6 = cM;
                    xkap12 = -cM;
                }
                else
                {
                    xkap6 = 0;
                    xkap12 = 0;
                }

                wektor = new double[] { xkap1, xkap2, xkap3, xkap4, xkap5, xkap6, xkap7, xkap8, xkap9, xkap10, xkap11, xkap12 };
                WektorObcZastepczychPreta wekObciaz = new WektorObcZastepczychPreta();
                wekObciaz.IDpreta = temp.IDpreta;
                wekObciaz.wektor = wektor;
                listaObcZastPreta.Add(wekObciaz);

            }
        }

        /// <summary>
        /// Must run before WyznaczWektorGlobObcZastepczychPretow, which reads
        /// listaObcZastPretaDoObl_LOK.
        /// </summary>
        private void WyznaczZsumowanyLokalnyWektorObcZastepczychPretow()
        {
            WyznaczListeObcZastepczychPretow();
            listaObcZastPretaDoObl_LOK = WyznaczListeObcZastepczychPretowPoZsumowaniuWplywow();
        }

        /// <summary>
        /// Rotates each summed member vector to global axes, then adds entry i into the global row
        /// named by entry i of the member's allocation vector. Nodes shared by several members
        /// collect contributions from each of them. Member IDs are used directly as indexes into
        /// ListaWektorowAlokacji.
        /// </summary>
        private void WyznaczWektorGlobObcZastepczychPretow()
        {
            WektorGlobObcZastepczychPreta = new double[LiczbaStopniSwobodyUkladu];
            listaObcZastPretaDoObl_GLOB = TransformujListeObcZastepczychPretowDoUkladuGlobalnego();
            int id_preta;
            int[] wektor;
            for (int k = 0; k < listaObcZastPretaDoObl_GLOB.Count; k++)
            {
                id_preta = listaObcZastPretaDoObl_GLOB[k].IDpreta;
                wektor = MacierzSztywGlob.ListaWektorowAlokacji[id_preta].wektor;
                for (int i = 0; i < wektor.Length; i++)
                {
                    WektorGlobObcZastepczychPreta[wektor[i]] += listaObcZastPretaDoObl_GLOB[k].wektor[i];
                }
            }
        }

        private void WyznaczWektorGlobObcCalegoUkladu()
        {
            // Needs both arrays already built; both have LiczbaStopniSwobodyUkladu entries, and
            // the member array is passed second.
            WektorGlobObcUkladu = FO.odejmijTabliceOtejSamejDl(WektorGlobObcWezlowych, WektorGlobObcZastepczychPreta);
        }

        /// <summary>
        /// Merges entries with the same IDpreta through FO.dodajTabliceOtejSamejDl, so each member
        /// appears once. A merged entry is removed and re-appended at the end, so order can change.
        /// Example: loads on members 3, 5, 3 give the output order [5, 3]. A member with a single
        /// load keeps its original struct.
        /// </summary>
        private List<WektorObcZastepczychPreta> WyznaczListeObcZastepczychPretowPoZsumowaniuWplywow()
        {
            List<WektorObcZastepczychPreta> listaDoZwrotu = new List<WektorObcZastepczychPreta>();
            int indexPreta;
            double[] wektorObciazen = new double[12];
            foreach (WektorObcZastepczychPreta wek in listaObcZastPreta)
            {
                if (listaDoZwrotu.Exists(w => w.IDpreta == wek.IDpreta) == true)
                {
                    indexPreta = listaDoZwrotu.FindIndex(s => s.IDpreta == wek.IDpreta);                    
                    wektorObciazen = FO.dodajTabliceOtejSamejDl(listaDoZwrotu[indexPreta].wektor, wek.wektor);                    
                    listaDoZwrotu.RemoveAt(indexPreta);
                    listaDoZwrotu.Add(new WektorObcZastepczychPreta() { IDpreta = wek.IDpreta, wektor = wektorObciazen });
                }
                else
                {
                    listaDoZwrotu.Add(wek);
                }
            }

            return listaDoZwrotu;
        }

        /// <summary>
        /// Multiplies each local vector by the member's macierzT into a new array of the same
        /// length. The matrix is picked from ListaMacierzyTransformacji using IDpreta as the list
        /// index.
        /// </summary>
        private List<WektorObcZastepczychPreta> TransformujListeObcZastepczychPretowDoUkladuGlobalnego()
        {
            List<WektorObcZastepczychPreta> listaDoZwrotu = new List<WektorObcZastepczychPreta>();
            double[] wektPomocniczy;
            foreach (WektorObcZastepczychPreta wek in listaObcZastPretaDoObl_LOK)
            {
                wektPomocniczy = new double[wek.wektor.Length];
                MacierzSztywGlob.ListaMacierzyTransformacji[wek.IDpreta].macierzT.Multiply(wek.wektor, wektPomocniczy);
                listaDoZwrotu.Add(new WektorObcZastepczychPreta() { IDpreta = wek.IDpreta, wektor = wektPomocniczy });
            }

            return listaDoZwrotu;
        }

        /// <summary>
        /// Combines the whole vector with zmodyfikKol, then sets entry pozycja to wartoscOsiad. The
        /// assignment comes last, so that row holds exactly the settlement value whatever the
        /// combination put there. Calling this twice for one support combines zmodyfikKol twice.
        /// </summary>
        public void WprowadzModyfikacjeWektoraZeWzgleduNaOsiadaniePodporyNiesprezystej(int pozycja, double[] zmodyfikKol, double wartoscOsiad)
        {
            WektorGlobObcUkladu = FO.dodajTabliceOtejSamejDl(WektorGlobObcUkladu, zmodyfikKol);
            WektorGlobObcUkladu[pozycja] = wartoscOsiad;
        }

        /// <summary>
        /// Adds support stiffness times settlement to a single row. Example: wartOsiad=0.01 and
        /// Kxyz=5000 add 50 to WektorGlobObcUkladu[pozycja]; repeated calls accumulate.
        /// </summary>
        public void WprowadzModyfikacjeWektoraZeWzgleduNaOsiadaniePodporySprezystej(int pozycja, double wartOsiad, double Kxyz)
        {
            double wartMod = wartOsiad * Kxyz;
            WektorGlobObcUkladu[pozycja] += wartMod;
        }
    }
}
