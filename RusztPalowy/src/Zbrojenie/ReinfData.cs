/*
 * Holds reinforcement-check data for one pile under one decisive load case: its identity, its
 * length and a main ReinfResults, plus per-direction results for rectangular sections. The three
 * constructors cover a fresh entry, an entry seeded with forces, and a copy under a new name and
 * load case. GiveMaxResult then picks the governing direction.
 */
using LC_CDM;
using System;
using System.Linq;

namespace RusztPalowy.Zbrojenie
{
    [Serializable]
    public class ReinfData
    {
        private string _uniqueName;
        private int _decisiveLoadCaseId;
        private string _pileName;
        private double _pileL;
        private ReinfResults _resYdir;
        private ReinfResults _resZdir;
        private ReinfResults _res;
        private bool _hasResults;
        private bool _hasResultsFromStaticCalc;

        public string uniqueName { get => _uniqueName; set => _uniqueName = value; }
        public int decisiveLoadCaseId { get => _decisiveLoadCaseId; set => _decisiveLoadCaseId = value; }
        public string pileName { get => _pileName; set => _pileName = value; }
        public double pileL { get => _pileL; set => _pileL = value; }
        public ReinfResults resYdir { get => _resYdir; set => _resYdir = value; }
        public ReinfResults resZdir { get => _resZdir; set => _resZdir = value; }
        public ReinfResults res { get => _res; set => _res = value; }
        public bool hasResults { get => _hasResults; set => _hasResults = value; }
        public bool hasResultsFromStaticCalc { get => _hasResultsFromStaticCalc; set => _hasResultsFromStaticCalc = value; }

        /// <summary>
        /// Directional results are created only for prostokatny sections; for any other section
        /// type resYdir and resZdir stay null. hasResultsFromStaticCalc is left false.
        /// </summary>
        public ReinfData(string uniqueName, int decisiveLoadCaseId, string pileName, TypPrzekrPopPala cs, double pileL)
        {
            this.uniqueName = uniqueName;
            this.decisiveLoadCaseId = decisiveLoadCaseId;
            this.pileName = pileName;
            this.pileL = pileL;
            this.hasResults = false;
            res = new ReinfResults();

            if (cs == TypPrzekrPopPala.prostokatny)
            {
                resYdir = new ReinfResults();
                resZdir = new ReinfResults();
            }
        }

        /// <summary>
        /// Seeds res with the forces, so M is computed there. cs is not used, pileL stays 0 and no
        /// directional results are created.
        /// </summary>
        public ReinfData(string uniqueName, int decisiveLoadCaseId, string pileName, TypPrzekrPopPala cs, int knotNr, int nrOfBars, double Fx, double My, double Mz, bool hasResults)
        {
            this.uniqueName = uniqueName;
            this.decisiveLoadCaseId = decisiveLoadCaseId;
            this.pileName = pileName;
            this.hasResults = hasResults;
            res = new ReinfResults(Fx, My, Mz, knotNr, nrOfBars);

            resYdir = null;
            resZdir = null;
        }

        /// <summary>
        /// Builds new ReinfResults from those of toCopy. For a section other than okragly, toCopy
        /// must have non-null resYdir and resZdir, because the copying constructor reads their
        /// fields. hasResultsFromStaticCalc is not copied.
        /// </summary>
        public ReinfData(string uniqueName, int decisiveLoadCaseId, ReinfData toCopy, TypPrzekrPopPala cs)
        {
            this.uniqueName = uniqueName;
            this.decisiveLoadCaseId = decisiveLoadCaseId;
            this.pileL = toCopy.pileL;
            this.pileName = toCopy.pileName;
            this.hasResults = toCopy.hasResults;
            this.res = new ReinfResults(toCopy.res);

            if (cs == TypPrzekrPopPala.okragly)
            {
                resYdir = null;
                resZdir = null;
            }
            else
            {
                resYdir = new ReinfResults(toCopy.resYdir);
                resZdir = new ReinfResults(toCopy.resZdir);
            }
        }

        /// <summary>
        /// Needs both directional results. It returns the direction whose larger value of result_NM
        /// and result_MM is greater, and ties go to resZdir. Example: Y (0.7, 0.9) against Z (0.95,
        /// 0.4) compares 0.9 with 0.95 and returns resZdir.
        /// </summary>
        public ReinfResults GiveMaxResult()
        {
            if (Math.Max(resYdir.result_NM, resYdir.result_MM) > Math.Max(resZdir.result_NM, resZdir.result_MM))
                return resYdir;
            else
                return resZdir;
        }
    }
}
