/*
 * Holds the section forces at one node and, once calculated, the check outcome: the two point
 * sets, the utilisation ratios, the boundary points and the axial range. Forces come in through a
 * constructor or UpdateData. Calculation output comes in through UpdateReinfCalcData, which also
 * rebuilds the percentage strings that the graph window displays.
 */
using LC_CDM;
using System;

namespace RusztPalowy.Zbrojenie
{
    [Serializable]
    public class ReinfResults
    {
        public double Fx { get; set; }
        public double My { get; set; }
        public double Mz { get; set; }
        public double M { get; set; }
        public int knotNr { get; set; }
        public string resNM_grid { get; set; }
        public string resMM_grid { get; set; }
        // Zmienne które wejdą po odpaleniu obliczeń
        public int nrOfBars { get; set; }
        public bool calcCompleted { get; set; }
        public CDMKolekcjaPunktow plane_NM { get; set; }
        public CDMKolekcjaPunktow plane_MM { get; set; }
        public double result_NM { get; set; }
        public double result_MM { get; set; }
        public CDMPunkt boundary_point_NM { get; set; }
        public CDMPunkt boundary_point_MM { get; set; }
        public double Nmax3D { get; set; }
        public double Nmin3D { get; set; }

        public ReinfResults()
        {
        }

        /// <summary>
        /// M is the resultant of the two moments: My 3 and Mz 4 give M 5.
        /// </summary>
        public ReinfResults(double Fx, double My, double Mz, int knotNr, int nrOfBars)
        {
            this.Fx = Fx;
            this.My = My;
            this.Mz = Mz;
            this.knotNr = knotNr;
            this.nrOfBars = nrOfBars;
            this.M = Math.Sqrt(Math.Pow(My, 2) + Math.Pow(Mz, 2));
        }

        /// <summary>
        /// Goes through UpdateReinfCalcData, so resNM_grid and resMM_grid are rebuilt from the
        /// copied ratios rather than copied directly.
        /// </summary>
        public ReinfResults(ReinfResults toCopy)
        {
            this.Fx = toCopy.Fx;
            this.My = toCopy.My;
            this.Mz = toCopy.Mz;
            this.M = toCopy.M;
            this.knotNr = toCopy.knotNr;
            this.UpdateReinfCalcData(toCopy.nrOfBars, toCopy.plane_NM, toCopy.plane_MM, toCopy.result_NM, toCopy.result_MM, toCopy.boundary_point_NM, toCopy.boundary_point_MM, toCopy.Nmax3D, toCopy.Nmin3D, toCopy.calcCompleted);
        }

        /// <summary>
        /// Stores Mz with its sign flipped, while Fx and My keep theirs. M is taken as passed and
        /// is not recomputed from My and Mz.
        /// </summary>
        public void UpdateData(double Fx, double My, double Mz, double M, int knotNr)
        {
            this.Fx = Fx;
            this.My = My;
            this.Mz = -Mz;
            this.M = M;
            this.knotNr = knotNr;
        }

        public void UpdateReinfCalcData(int nrOfBars, CDMKolekcjaPunktow plane_NM, CDMKolekcjaPunktow plane_MM, double result_NM, double result_MM,
                                        CDMPunkt boundary_point_NM, CDMPunkt boundary_point_MM, double Nmax3D, double Nmin3D, bool calcCompleted)
        {
            this.nrOfBars = nrOfBars;
            this.plane_NM = plane_NM;
            this.plane_MM = plane_MM;
            this.result_NM = result_NM;
            this.result_MM = result_MM;
            this.boundary_point_NM = boundary_point_NM;
            this.boundary_point_MM = boundary_point_MM;
            this.Nmax3D = Nmax3D;
            this.Nmin3D = Nmin3D;
            this.calcCompleted = calcCompleted;
            // Ratios become percentages with one decimal in the current culture, so 0.8734 gives
            // "87.3 %".
            this.resNM_grid = $"{100 * result_NM:F1}" + " %";
            this.resMM_grid = $"{100 * result_MM:F1}" + " %";
        }
    }
}
