/*
 * Builds, for every pile set of a pile foundation, a per-pile envelope of internal forces across
 * all load cases. The constructor first fills a dictionary keyed by set number and pile name with
 * one PileCombRes per pile. It then walks the MES results of each set and feeds each compared
 * bar-end force triple (Fx, My, Mz) of each pile into that pile's PileCombRes. PileCombRes passes
 * the triple to six SingleCombRes trackers, one per component and direction, together with the
 * node number and load case number.
 */
using System;
using System.Collections.Generic;

using RusztPalowy.ModelMES;
using RusztPalowy.Podpora;

namespace RusztPalowy.RaportWord
{
    [Serializable()]
    public class CombRes
    {
        /// <summary>
        /// Outer key is the set number (UkladPali.nr) and inner key is the pile name; the
        /// constructor creates both levels before any results are read.
        /// </summary>
        private Dictionary<int, Dictionary<string, PileCombRes>> _forces;
        public Dictionary<int, Dictionary<string, PileCombRes>> forces
        {
            get { return _forces; }
            set { _forces = value; }
        }


        /// <summary>
        /// Dictionary.Add throws on a repeated set number or on a repeated pile name within one
        /// set, so both must be unique.
        /// </summary>
        public CombRes(UstrojPalowy UP)
        {
            forces = new Dictionary<int, Dictionary<string, PileCombRes>>(); //np. gdy znajdziemy max Fx dla pala Pl w zestawie nr 1, to zapisujemy wartosc Fx w forces, jako forces[1]["Pl"].Fx_max = Fx

            foreach (UkladPali pilesSet in UP.pilesSets)
            {
                Dictionary<string, PileCombRes> pilesInSetCombinationRes = new Dictionary<string, PileCombRes>();
                foreach (Pal pal in pilesSet.listOfPiles.Values)
                {
                    PileCombRes pileCombRes = new PileCombRes();
                    pilesInSetCombinationRes.Add(pal.name, pileCombRes);
                }
                forces.Add(pilesSet.nr, pilesInSetCombinationRes);
            }
            // Must run after the dictionary is built, because CalculateResInSinglePilesSet looks
            // up forces[setNr] and iterates that set's pile entries.
            CalculateResInAllSets(UP);
        }

        /// <summary>
        /// UP.RezultatyMES is indexed by the same set number, so every set in UP.pilesSets needs a
        /// matching entry there.
        /// </summary>
        private void CalculateResInAllSets(UstrojPalowy UP)
        {
            foreach (UkladPali pilesSet in UP.pilesSets)
            {
                CalculateResInSinglePilesSet(pilesSet.nr, pilesSet.listOfPiles, UP.RezultatyMES[pilesSet.nr].wynikiMES);
            }
        }

        /// <summary>
        /// Piles are taken from the forces dictionary rather than from listOfPiles, so listOfPiles
        /// must contain every pile name registered for the set.
        /// </summary>
        private void CalculateResInSinglePilesSet(int setNr, Dictionary<string, Pal> listOfPiles, WynikiMES results)
        {
            int loadCaseNr;
            string pileName;

            Dictionary<string, PileCombRes> pilesInSetCombinationRes = forces[setNr];
            foreach (KeyValuePair<int, WynikiMES.PretyWyniki> valueLoadCases in results.Rezultaty)
            {
                loadCaseNr = valueLoadCases.Key;

                Dictionary<int, WynikiMES.SilyWewnetrzne> InternalForces = results.Rezultaty[loadCaseNr].ListaSilWewn; //np. results.Rezultaty[0].ListaSilWewn
                // A load case with no internal forces is skipped and never affects the envelope.
                if (InternalForces.Count>0)
                {
                    foreach (KeyValuePair<string, PileCombRes> singlePileRes in pilesInSetCombinationRes) //szukamy res. w poszczególnych palach w zestawie aktualnym
                    {
                        pileName = singlePileRes.Key;

                        KolekcjaPretow3D MesBars = listOfPiles[pileName].MESbars;

                        int count = 0;

                        // A pile of 3 bars gives 4 comparisons: the i end of the first bar, then
                        // the j end of bars 1, 2 and 3. InternalForces must hold an entry for each
                        // bar ID, or the dictionary lookup throws.
                        foreach (Pret3D bar in MesBars.listaPretow3D)
                        {
                            WynikiMES.SilyWewnetrzne barIF = InternalForces[bar.ID];
                            PileCombRes pileRes = singlePileRes.Value;

                            // Only the first bar contributes its i end; the i ends of later bars
                            // are not compared.
                            if (count == 0)
                            {
                                pileRes.CompareForces(barIF.Fxi, barIF.Myi, barIF.Mzi, bar.Wi.Nr, loadCaseNr);
                            }
                            // The j-end forces are negated before comparison, and the node
                            // recorded is the bar's j node.
                            pileRes.CompareForces(-barIF.Fxj, -barIF.Myj, -barIF.Mzj, bar.Wj.Nr, loadCaseNr);

                            count++;
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Holds six extreme trackers for one pile, a maximum and a minimum for each of Fx, My and Mz.
    /// </summary>
    [Serializable()]
    public class PileCombRes
    {
        private SingleCombRes _Fx_max;
        public SingleCombRes Fx_max
        {
            get { return _Fx_max; }
            set { _Fx_max = value; }
        }

        private SingleCombRes _Fx_min;
        public SingleCombRes Fx_min
        {
            get { return _Fx_min; }
            set { _Fx_min = value; }
        }

        private SingleCombRes _My_max;
        public SingleCombRes My_max
        {
            get { return _My_max; }
            set { _My_max = value; }
        }

        private SingleCombRes _My_min;
        public SingleCombRes My_min
        {
            get { return _My_min; }
            set { _My_min = value; }
        }

        private SingleCombRes _Mz_max;
        public SingleCombRes Mz_max
        {
            get { return _Mz_max; }
            set { _Mz_max = value; }
        }

        private SingleCombRes _Mz_min;
        public SingleCombRes Mz_min
        {
            get { return _Mz_min; }
            set { _Mz_min = value; }
        }

        public PileCombRes()
        {
            // Maximum trackers start at -1,000,000 and minimum trackers at +1,000,000.
            double maxInit = 1000000;
            Fx_max = new SingleCombRes(true, -maxInit); //pierwsza liczba true - inicjuje szukanie maksi
            Fx_min = new SingleCombRes(false, maxInit); //pierwsza liczba false - inicjuje szukanie minim
            My_max = new SingleCombRes(true, -maxInit);
            My_min = new SingleCombRes(false, maxInit);
            Mz_max = new SingleCombRes(true, -maxInit);
            Mz_min = new SingleCombRes(false, maxInit);
        }

        /// <summary>
        /// All three values, the node and the load case go to every tracker; the Compare method
        /// called decides which component that tracker compares.
        /// </summary>
        public void CompareForces(double Fx, double My, double Mz, int knotNr, int loadCaseNr)
        {
            Fx_max.CompareFx(Fx, My, Mz, knotNr, loadCaseNr);
            Fx_min.CompareFx(Fx, My, Mz, knotNr, loadCaseNr);
            My_max.CompareMy(Fx, My, Mz, knotNr, loadCaseNr);
            My_min.CompareMy(Fx, My, Mz, knotNr, loadCaseNr);
            Mz_max.CompareMz(Fx, My, Mz, knotNr, loadCaseNr);
            Mz_min.CompareMz(Fx, My, Mz, knotNr, loadCaseNr);
        }
    }
}
