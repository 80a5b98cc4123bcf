/*
 * Turns a solved frame model's global displacement vector into results for each load case: member
 * end forces, support reactions with their totals, and nodal displacements in global axes.
 * WyznaczWszystkieWynikiPrzypadku stores the model objects it receives in fields. It then runs
 * four private steps in a fixed order, because the internal-force step reads the local
 * displacements the first step produced. The steps pass data through the *Tym fields, which are
 * packed into a PretyWyniki entry of Rezultaty under the case ID and then cleared. When the solver
 * has no displacement vector, the steps produce null collections and a zeroed reaction sum.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RusztPalowy.ModelMES
{
    /// <summary>
    /// Keeps the results of every computed load case in Rezultaty; the other fields only carry data
    /// within one computation call.
    /// </summary>
    [Serializable]
    public class WynikiMES
    {
        //-----------------------------------------------p Pól--------------------------------------------------------------------
        private KreatorModelu Kreator;
        /// <summary>
        /// Source of the concentrated nodal forces and moments that are subtracted from support
        /// reactions.
        /// </summary>
        private Silownia silownia;
        /// <summary>
        /// Supplies allocation vectors, transformation matrices and element stiffness matrices in
        /// both local and global axes, all keyed by bar ID.
        /// </summary>
        private MacierzSztywnosciGlobalna MacierzSztywGlob;
        /// <summary>
        /// Holds equivalent nodal load vectors per bar: the local list feeds internal forces and
        /// the global list feeds reactions.
        /// </summary>
        private WektorObciazenGlobalny WektObcGlob;
        /// <summary>
        /// Its global displacement vector drives every step; when it is null, each step sets its
        /// output to null instead of computing.
        /// </summary>
        private Solver Solwer;
        /// <summary>
        /// Maps a bar ID to its 12 end displacements in local axes, filled only for bars flagged
        /// konstrukcyjny; the internal-force step expects an entry for each bar it processes.
        /// </summary>
        private Dictionary<int, double[]> ListaPrzemLokWezlowTym;
        private Dictionary<int, SilyWewnetrzne> ListaSilWewnTym;
        private Dictionary<int, Reakcje> ListaReakcjiTym;
        private SumaReakcje SumaReakcji_Tym;
        private Dictionary<int, WektorPrzemGlobWezla> ListaPrzemGlobWezTym;
        /// <summary>
        /// Final results per load case ID; an entry keeps references to the temporary collections
        /// after the fields are cleared.
        /// </summary>
        public Dictionary<int, PretyWyniki> Rezultaty;

        //-----------------------------------------------m Metod------------------------------------------------------------------
        #region Metody_PUBLICZNE

        #region public WynikiMES()
        public WynikiMES()
        {
            Rezultaty = new Dictionary<int, PretyWyniki>();
        }
        #endregion public WynikiMES()

        #region public void WyznaczWszystkieWynikiPrzypadku(...)
        /// <summary>
        /// The model objects must belong to the same solved case, because allocation vectors index
        /// directly into Solwer's displacement vector.
        /// </summary>
        public void WyznaczWszystkieWynikiPrzypadku(int IDprzyp, PretyWyniki wyniki, KreatorModelu Kreator, MacierzSztywnosciGlobalna MacierzSztywGlob, Silownia silownia, WektorObciazenGlobalny WektObcGlob, Solver Solwer)
        {
            //przypisanie pól:
            this.Kreator = Kreator;
            this.MacierzSztywGlob = MacierzSztywGlob;
            this.silownia = silownia;
            this.WektObcGlob = WektObcGlob;
            this.Solwer = Solwer;

            //wyznaczanie wektorów przemieszczeń lokalnych (tymczasowo - do wyznaczenia sił wewnętrznych):
            WyznaczWektoryPrzemieszczenLokWezlow();

            //wyznaczanie sił wewnętrznych:
            WyznaczSilyWewnetrzne();

            //wyznaczanie reakcji w podporach:
            WyznaczReakcje();

            //wyznaczanie wektorów przemieszczeń węzłów w UKŁADZIE GLOBALNYM (opcjonalnie, ale konstrukcyjnie musi być zawsze...):
            WyznaczPrzemGlobWezlow();

            //rzutowanie:
            wyniki = new PretyWyniki
            {
                ListaSilWewn = ListaSilWewnTym,
                ListaReakcji = ListaReakcjiTym,
                SumaReakcji = SumaReakcji_Tym,
                ListaPrzemGlobWezlow = ListaPrzemGlobWezTym
            };

            //wpisanie wyników do kolekcji po przypadkach:
            if (!(Rezultaty.ContainsKey(IDprzyp)))
            {
                // Recomputing an existing case replaces its entry instead of throwing on the
                // duplicate key.
                Rezultaty.Add(IDprzyp, wyniki);
            }
            else
            {
                Rezultaty[IDprzyp] = wyniki;
            }

            //usunięcie pól tymczasowych:
            ListaPrzemLokWezlowTym = null;
            // Nulled so that a later call cannot read the previous case's data; SumaReakcji_Tym is
            // replaced by the next reaction step instead.
            ListaSilWewnTym = null;
            ListaReakcjiTym = null;
            ListaPrzemGlobWezTym = null;
        }
        #endregion public void WyznaczWszystkieWynikiPrzypadku(...)

        #region Utwórz pustą strukturę wyników
        /// <summary>
        /// Registers a case with empty collections and a zeroed reaction sum, replacing any entry
        /// already stored under that ID.
        /// </summary>
        public void UtworzPustaStruktureWynikow(int IDprzyp, PretyWyniki wyniki)
        {
            wyniki = new PretyWyniki
            {
                ListaSilWewn = new Dictionary<int, SilyWewnetrzne>(),
                ListaReakcji = new Dictionary<int, Reakcje>(),
                SumaReakcji = new SumaReakcje(),
                ListaPrzemGlobWezlow = new Dictionary<int, WektorPrzemGlobWezla>()
            };

            //wpisanie wyników do kolekcji po przypadkach:
            if (!(Rezultaty.ContainsKey(IDprzyp)))
            {
                Rezultaty.Add(IDprzyp, wyniki);
            }
            else
            {
                Rezultaty[IDprzyp] = wyniki;
            }
        }
        #endregion Utwórz pustą strukturę wyników

        #region public Dictionary<int, Reakcje> ZwrocSameReakcje(KreatorModelu Kreator, MacierzSztywnosciGlobalna MacierzSztywGlob, Silownia silownia, WektorObciazenGlobalny WektObcGlob, Solver Solwer)
        /// <summary>
        /// Runs only the reaction step, which needs no local displacements because it works in
        /// global axes. The returned dictionary is null when the solver has no displacement vector.
        /// </summary>
        public Dictionary<int, Reakcje> ZwrocSameReakcje(KreatorModelu Kreator, MacierzSztywnosciGlobalna MacierzSztywGlob, Silownia silownia, WektorObciazenGlobalny WektObcGlob, Solver Solwer)
        {
            //przypisanie pól:
            this.Kreator = Kreator;
            this.MacierzSztywGlob = MacierzSztywGlob;
            this.silownia = silownia;
            this.WektObcGlob = WektObcGlob;
            this.Solwer = Solwer;

            //wyznaczanie reakcji w podporach:
            WyznaczReakcje();

            return ListaReakcjiTym;
        }
        #endregion public Dictionary<int, Reakcje> ZwrocSameReakcje(...)

        #endregion Metody_PUBLICZNE

        #region Metody_PRYWATNE
        #region private void WyznaczWektoryPrzemieszczenLokWezlow()

        /// <summary>
        /// Converts each structural bar's global end displacements into local axes and stores them
        /// in ListaPrzemLokWezlowTym.
        /// </summary>
        private void WyznaczWektoryPrzemieszczenLokWezlow()
        {
            if (Solwer.PoszukiwanyWektorPrzemieszczenGlobalnych != null)
            {
                ListaPrzemLokWezlowTym = new Dictionary<int, double[]>();
                // Twelve degrees of freedom per bar: six at node i followed by six at node j.
                int il = 12;
                double[] wekGlob = new double[il];

                // Only bars flagged konstrukcyjny get an entry; the internal-force step applies
                // the same filter so its lookups match.
                foreach (MacierzSztywnosciGlobalna.WektorAlokacjiPreta wek in MacierzSztywGlob.ListaWektorowAlokacji.Values.ToList().FindAll(a=>Kreator.KolPretowAll.Id(a.IDpreta).konstrukcyjny))
                {
                    double[] wekLok = new double[il];
                    for (int i = 0; i < wek.wektor.Length; i++)
                    {
                        // The allocation vector maps the bar's local DOF index i to its position
                        // in the global displacement vector.
                        wekGlob[i] = Solwer.PoszukiwanyWektorPrzemieszczenGlobalnych[wek.wektor[i]];
                    }

                    // The bar's transformation matrix times the global end displacements gives
                    // local ones, written into wekLok. A new wekLok is needed for each bar because
                    // the array itself is stored.
                    MacierzSztywGlob.ListaMacierzyTransformacji[wek.IDpreta].macierz.Multiply(wekGlob, wekLok);
                    ListaPrzemLokWezlowTym.Add(wek.IDpreta, wekLok);
                }
            }
            else
            {
                ListaPrzemLokWezlowTym = null;
            }
        }
        #endregion private void WyznaczWektoryPrzemieszczenLokWezlow()

        #region private void WyznaczSilyWewnetrzne()

        /// <summary>
        /// Computes member end forces in local axes as local stiffness times local displacements,
        /// plus the bar's local equivalent nodal loads when it has any.
        /// </summary>
        private void WyznaczSilyWewnetrzne()
        {
            if (Solwer.PoszukiwanyWektorPrzemieszczenGlobalnych != null)
            {
                ListaSilWewnTym = new Dictionary<int, SilyWewnetrzne>();
                int il = 12;
                int IDpreta;

                // The konstrukcyjny filter matches the one in the displacement step, so the lookup
                // below finds an entry for each bar.
                foreach (var pret in MacierzSztywGlob.ListaMacierzySztywnosciPretow_LOK.Values.ToList().FindAll(a=>Kreator.KolPretowAll.Id(a.IDpreta).konstrukcyjny))
                {
                    SilyWewnetrzne Sila = new SilyWewnetrzne();
                    IDpreta = pret.IDpreta;
                    double[] wek = new double[il];
                    double[] wekPrzem = ListaPrzemLokWezlowTym[IDpreta];
                    // Equivalent loads are matched by bar ID; a bar without a load vector gets
                    // only the stiffness term.
                    WektorObciazenGlobalny.WektorObcZastepczychPreta WekObcZast = WektObcGlob.listaObcZastPretaDoObl_LOK.Find(o => o.IDpreta == IDpreta);
                    if (WekObcZast.wektor != null)
                    {

                    pret.MacierzSztywnosciElementu.Multiply(wekPrzem, wek);
                    wek = FO.dodajTabliceOtejSamejDl(wek, WekObcZast.wektor);

                    }
                    else
                    {
                        pret.MacierzSztywnosciElementu.Multiply(wekPrzem, wek);

                    }

                    // Values below 0.0001 in magnitude become 0 and the rest are rounded to 3
                    // decimals, so 1.23456 becomes 1.235 and 0.00005 becomes 0.
                    for (int i = 0; i < wek.Length; i++)
                    {
                        if (Math.Abs(wek[i]) < 0.0001)
                        {
                            wek[i] = 0;
                        }
                        else
                            wek[i] = Math.Round(wek[i], 3);
                    }

                    // Entries 0–5 are the forces and moments at node i, and entries 6–11 are those
                    // at node j.
                    Sila.Fxi = wek[0];
                    Sila.Fyi = wek[1];
                    Sila.Fzi = wek[2];
                    Sila.Mxi = wek[3];
                    Sila.Myi = wek[4];
                    Sila.Mzi = wek[5];
                    Sila.Fxj = wek[6];
                    Sila.Fyj = wek[7];
                    Sila.Fzj = wek[8];
                    Sila.Mxj = wek[9];
                    Sila.Myj = wek[10];
                    Sila.Mzj = wek[11];

                    ListaSilWewnTym.Add(IDpreta, Sila);
                }
            }
            else
            {
                ListaSilWewnTym = null;
            }
        }
        #endregion private void WyznaczSilyWewnetrzne()

        #region private void WyznaczReakcje()
        /// <summary>
        /// For each support, sums the global end forces of all bars meeting at its node, subtracts
        /// the nodal loads applied there, and accumulates totals over all supports.
        /// </summary>
        private void WyznaczReakcje()
        {
            if (Solwer.PoszukiwanyWektorPrzemieszczenGlobalnych != null)
            {
                ListaReakcjiTym = new Dictionary<int, Reakcje>();
                SumaReakcji_Tym = new SumaReakcje();
                int il = 12;
                // Both arrays are reused across bars; wek is overwritten entry by entry from the
                // allocation vector for each bar.
                double[] wek = new double[il];
                double[] wekWyn = new double[il];

                foreach (Podpora podp in Kreator.KolPodpor.listaPodpor)
                {

                    Reakcje Reakc = new Reakcje();
                    Reakc._IDwezlaPodp = podp.wezel.ID;

                    // Takes every bar in KolPretowAll whose end i or end j is the support node,
                    // not only those flagged konstrukcyjny.
                    foreach (var pret in Kreator.KolPretowAll.listaPretow3D.FindAll(a => (a.Wi.ID == podp.wezel.ID || a.Wj.ID == podp.wezel.ID)))
                    {
                        bool czyWiwezla = (podp.wezel.ID == pret.Wi.ID);

                        MacierzSztywnosciGlobalna.WektorAlokacjiPreta wekAlok = MacierzSztywGlob.ListaWektorowAlokacji[pret.ID];
                        for (int i = 0; i < wekAlok.wektor.Length; i++)
                        {
                            wek[i] = Solwer.PoszukiwanyWektorPrzemieszczenGlobalnych[wekAlok.wektor[i]];
                        }

                        // The global element stiffness matrix keeps end forces in global axes, so
                        // forces from differently oriented bars can be added at the shared node.
                        MacierzSztywnosciPreta macSztPret = MacierzSztywGlob.ListaMacierzySztywnosciPretow_GLOB[pret.ID];
                        WektorObciazenGlobalny.WektorObcZastepczychPreta WekObcZast = WektObcGlob.listaObcZastPretaDoObl_GLOB.Find(o => o.IDpreta == pret.ID);

                        if (WekObcZast.wektor != null)
                        {
                            //mnożona jest macierz sztywności elementu GLOBALNEGO:
                            macSztPret.MacierzSztywnosciElementu.Multiply(wek, wekWyn);
                            wekWyn = FO.dodajTabliceOtejSamejDl(wekWyn, WekObcZast.wektor);
                        }
                        else
                        {
                            macSztPret.MacierzSztywnosciElementu.Multiply(wek, wekWyn);
                        }

                        // Rounding to 1 decimal happens per bar before summation, so 12.345
                        // contributes 12.3; values below 0.0001 contribute 0.
                        for (int i = 0; i < wekWyn.Length; i++)
                        {
                            if (Math.Abs(wekWyn[i]) < 0.0001)
                            {
                                wekWyn[i] = 0;
                            }
                            else
                                wekWyn[i] = Math.Round(wekWyn[i], 1);
                        }

                        // Selects the half of the 12-entry end-force vector for the end that lies
                        // on the support: offset 0 for node i, 6 for node j.
                        int pocz = (czyWiwezla) ? 0 : 6;

                        Reakc.Fx += wekWyn[pocz];
                        Reakc.Fy += wekWyn[pocz + 1];
                        Reakc.Fz += wekWyn[pocz + 2];
                        Reakc.Mx += wekWyn[pocz + 3];
                        Reakc.My += wekWyn[pocz + 4];
                        Reakc.Mz += wekWyn[pocz + 5];
                    }

                    // Nodal loads at the support node are subtracted. For example, bar end forces
                    // summing to Fz = 10.0 with a nodal force Z = 4 give a reaction Fz = 6.
                    foreach (var sil in silownia.KolObciazen.listaSilSkupionych.Where(a=>a.typ == TypSily.wezlowa))
                    {
                        if(sil.IDwezla == Reakc._IDwezlaPodp)
                        {
                            Reakc.Fx -= sil.X;
                            Reakc.Fy -= sil.Y;
                            Reakc.Fz -= sil.Z;
                        }
                    }
                    foreach (var mom in silownia.KolObciazen.listaMomentowSkupionych.Where(a => a.typ == TypSily.wezlowa))
                    {
                        if (mom.IDwezla == Reakc._IDwezlaPodp)
                        {
                            Reakc.Mx -= mom.Mx;
                            Reakc.My -= mom.My;
                            Reakc.Mz -= mom.Mz;
                        }
                    }

                    // Keyed by the support's ID; the node ID is kept inside the entry.
                    ListaReakcjiTym.Add(podp.ID, Reakc);

                    // Totals over all supports, useful for checking equilibrium against the
                    // applied loads.
                    SumaReakcji_Tym.sumaFx += Reakc.Fx;
                    SumaReakcji_Tym.sumaFy += Reakc.Fy;
                    SumaReakcji_Tym.sumaFz += Reakc.Fz;
                    SumaReakcji_Tym.sumaMx += Reakc.Mx;
                    SumaReakcji_Tym.sumaMy += Reakc.My;
                    SumaReakcji_Tym.sumaMz += Reakc.Mz;
                }
            }
            else
            {
                ListaReakcjiTym = null;
                // Without a displacement vector the totals are zero rather than null.
                SumaReakcji_Tym = new SumaReakcje();
            }
        }
        #endregion private void WyznaczReakcje()

        #region private void WyznaczPrzemGlobWezlow()

        /// <summary>
        /// Collects each node's six global displacements once, reading them from the first
        /// structural bar that reaches the node.
        /// </summary>
        private void WyznaczPrzemGlobWezlow()
        {
            if (Solwer.PoszukiwanyWektorPrzemieszczenGlobalnych != null)
            {
                ListaPrzemGlobWezTym = new Dictionary<int, WektorPrzemGlobWezla>();
                WektorPrzemGlobWezla przemWiBieg, przemWjBieg;
                int IDwiBieg, IDwjBieg;
                bool wystWiBieg, wystWjBieg;

                foreach (Pret3D pret in Kreator.KolPretowKonstr.listaPretow3D)
                {
                    MacierzSztywnosciGlobalna.WektorAlokacjiPreta wekAlok = MacierzSztywGlob.ListaWektorowAlokacji[pret.ID];

                    IDwiBieg = pret.Wi.ID;
                    IDwjBieg = pret.Wj.ID;
                    // A node already filled by an earlier bar is skipped. For bars 3–4 and then
                    // 4–5, the second bar fills only node 5.
                    wystWiBieg = ListaPrzemGlobWezTym.ContainsKey(IDwiBieg);
                    wystWjBieg = ListaPrzemGlobWezTym.ContainsKey(IDwjBieg);
                    if (!wystWiBieg || !wystWjBieg)
                    {

                        przemWiBieg = new WektorPrzemGlobWezla();
                        przemWjBieg = new WektorPrzemGlobWezla();

                        double[] wekPrzemWiBieg = new double[6];
                        double[] wekPrzemWjBieg = new double[6];

                        // Allocation entries 0–5 belong to node i and 6–11 to node j; the j part
                        // is shifted down by 6 into its own array.
                        for (int i = 0; i < wekAlok.wektor.Length; i++)
                        {
                            if (!wystWiBieg && i < 6)
                                wekPrzemWiBieg[i] = Solwer.PoszukiwanyWektorPrzemieszczenGlobalnych[wekAlok.wektor[i]];
                            if (!wystWjBieg && i >= 6)
                                wekPrzemWjBieg[i - 6] = Solwer.PoszukiwanyWektorPrzemieszczenGlobalnych[wekAlok.wektor[i]];
                        }

                        if (!wystWiBieg)
                        {
                            PrzypiszPrzemZWektora(ref przemWiBieg, wekPrzemWiBieg);
                            ListaPrzemGlobWezTym.Add(IDwiBieg, przemWiBieg);
                        }
                        if (!wystWjBieg)
                        {
                            PrzypiszPrzemZWektora(ref przemWjBieg, wekPrzemWjBieg);
                            ListaPrzemGlobWezTym.Add(IDwjBieg, przemWjBieg);
                        }
                    }



                }
            }
            else
            {
                ListaPrzemGlobWezTym = null;
            }
        }

        /// <summary>
        /// ref is required because WektorPrzemGlobWezla is a struct; without it the assignments
        /// would change only a copy.
        /// </summary>
        private void PrzypiszPrzemZWektora(ref WektorPrzemGlobWezla Wektor, double[] wek)
        {
            Wektor.Vx = wek[0];
            Wektor.Vy = wek[1];
            Wektor.Vz = wek[2];
            Wektor.Rx = wek[3];
            Wektor.Ry = wek[4];
            Wektor.Rz = wek[5];
        }

        #endregion private void WyznaczPrzemGlobWezlow()



        #endregion Metody_PRYWATNE

        //---------------------------------------------------------------------------------------------------------------------
        #region Struktury

        [Serializable]
        public struct PretyWyniki
        {
            /// <summary>
            /// One load case's results; the collections are null when the case was computed without
            /// a displacement vector.
            /// </summary>
            public Dictionary<int, SilyWewnetrzne> ListaSilWewn;
            public Dictionary<int, Reakcje> ListaReakcji;
            public SumaReakcje SumaReakcji;
            public Dictionary<int, WektorPrzemGlobWezla> ListaPrzemGlobWezlow;

        }

        [Serializable]
        public struct PretyPrzyPodporze
        {
            public int IDpreta;
            public bool czyWi;
            public bool czyWj;

        }

        [Serializable]
        public struct Reakcje
        {
            /// <summary>
            /// ID of the support's node, whereas the dictionary key is the support's own ID.
            /// </summary>
            public int _IDwezlaPodp;
            /// <summary>
            /// Global-axis components: the sum of connected bars' end forces minus the nodal loads
            /// at that node.
            /// </summary>
            public double Fx, Fy, Fz;
            public double Mx, My, Mz;
        }

        [Serializable]
        public struct SumaReakcje
        {
            /// <summary>
            /// Sums of Fx..Mz over all supports of the case.
            /// </summary>
            public double sumaFx;
            public double sumaFy;
            public double sumaFz;
            public double sumaMx;
            public double sumaMy;
            public double sumaMz;
        }

        [Serializable]
        public struct SilyWewnetrzne
        {
            /// <summary>
            /// End i and end j forces and moments in the bar's local axes, rounded to 3 decimals.
            /// </summary>
            public double Fxi, Fyi, Fzi;
            public double Mxi, Myi, Mzi;
            public double Fxj, Fyj, Fzj;
            public double Mxj, Myj, Mzj;

        }

        [Serializable]
        public struct WektorPrzemGlobWezla
        {
            /// <summary>
            /// Vx..Vz take entries 0–2 and Rx..Rz entries 3–5 of the node's global displacement
            /// vector.
            /// </summary>
            public double Vx, Vy, Vz;
            public double Rx, Ry, Rz;

        }

        #endregion Struktury
    }
}
