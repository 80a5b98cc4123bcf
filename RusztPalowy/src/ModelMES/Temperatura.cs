using System;

namespace RusztPalowy.ModelMES
{
    /// <summary>
    /// Serializable lets serializers that require the attribute persist instances.
    /// </summary>
    [Serializable]
    public class Temperatura
    {
        public int IDpreta { get; set; }
        public int NRpreta { get; set; }
        public double dTX { get; set; }
        public double dTY { get; set; }
        public double dTZ { get; set; }

        /// <summary>
        /// NRpreta is optional and defaults to -1 when callers pass only IDpreta and the three dT
        /// values.
        /// </summary>
        public Temperatura(int IDpreta, double dTX, double dTY, double dTZ, int NRpreta = -1)
        {
            this.IDpreta = IDpreta;
            this.NRpreta = NRpreta;
            this.dTX = dTX;
            this.dTY = dTY;
            this.dTZ = dTZ;
        }
    }
}
