/*
 * Tracks one extreme of a combination result: the largest or smallest value of one component seen
 * so far, with the other two force components and the knot and load case it came from. The
 * constructor seeds all three components with startVal, and each Compare method replaces the whole
 * record when its component beats the stored one.
 */
using System;

namespace RusztPalowy.RaportWord
{
    [Serializable()]
    public class SingleCombRes
    {
        private int _knotNr;
        public int knotNr { get { return _knotNr; } set { _knotNr = value; } }
        private int _loadCaseNr;
        public int loadCaseNr { get { return _loadCaseNr; } set { _loadCaseNr = value; } }
        private bool _max;
        public bool max { get { return _max; } set { _max = value; } }
        private double _Fx;
        public double Fx { get { return _Fx; } set { _Fx = value; } }
        private double _My;
        public double My { get { return _My; } set { _My = value; } }
        private double _Mz;
        public double Mz { get { return _Mz; } set { _Mz = value; } }

        /// <summary>
        /// Every candidate must beat startVal, so a max tracker needs a start below any expected
        /// value and a min tracker one above it; knotNr and loadCaseNr stay 0 until a candidate
        /// wins.
        /// </summary>
        public SingleCombRes(bool max, double startVal)
        {
            this.max = max;
            Fx = startVal;
            My = startVal;
            Mz = startVal;
        }

        public void CompareFx(double Fx1, double My1, double Mz1, int knotNr, int loadCaseNr)
        {
            if (max)
            {
                // The test is strict, so on a tie the earlier record is kept.
                if (Fx1 > Fx)
                {
                    Fx = Fx1;
                    My = My1;
                    Mz = Mz1;
                    this.knotNr = knotNr;
                    this.loadCaseNr = loadCaseNr;
                }
            }
            else
            {
                if (Fx1 < Fx)
                {
                    Fx = Fx1;
                    My = My1;
                    Mz = Mz1;
                    this.knotNr = knotNr;
                    this.loadCaseNr = loadCaseNr;
                }
            }
        }

        /// <summary>
        /// Like CompareFx with My as key; all three methods share the fields, so mixing them on one
        /// instance compares against whatever record the last winner wrote.
        /// </summary>
        public void CompareMy(double Fx1, double My1, double Mz1, int knotNr, int loadCaseNr)
        {
            if (max)
            {
                if (My1 > My)
                {
                    Fx = Fx1;
                    My = My1;
                    Mz = Mz1;
                    this.knotNr = knotNr;
                    this.loadCaseNr = loadCaseNr;
                }
            }
            else
            {
                if (My1 < My)
                {
                    Fx = Fx1;
                    My = My1;
                    Mz = Mz1;
                    this.knotNr = knotNr;
                    this.loadCaseNr = loadCaseNr;
                }
            }
        }

        public void CompareMz(double Fx1, double My1, double Mz1, int knotNr, int loadCaseNr)
        {
            if (max)
            {
                if (Mz1 > Mz)
                {
                    Fx = Fx1;
                    My = My1;
                    Mz = Mz1;
                    this.knotNr = knotNr;
                    this.loadCaseNr=loadCaseNr;
                }
            }
            else
            {
                if (Mz1 < Mz)
                {
                    Fx = Fx1;
                    My = My1;
                    Mz = Mz1;
                    this.knotNr = knotNr;
                    this.loadCaseNr = loadCaseNr;
                }
            }
        }
    }
}
