using System;

namespace RusztPalowy
{
    /// <summary>
    /// Reprezentuje kompletny zestaw właściwości materiałów (beton i stal zbrojeniowa).
    /// Umożliwia serializację całego zestawu materiałów do jednego pliku.
    /// </summary>
    [Serializable]
    public class MaterialyEC
    {
        /// <summary>
        /// Wlasciwosci betonu
        /// </summary>
        public EC_Beton beton
        {
            get => _beton;
            set => _beton = value;
        }

        /// <summary>
        /// Wlasciwosci stali zbrojeniowej
        /// </summary>
        public EC_StalZbroj stalZbroj
        {
            get => _stalZbroj;
            set => _stalZbroj = value;
        }

        /// <summary>
        /// Field initializers guarantee non-null materials, unless a setter later assigns null.
        /// </summary>
        private EC_Beton _beton = new EC_Beton();
        private EC_StalZbroj _stalZbroj = new EC_StalZbroj();
    }
}
