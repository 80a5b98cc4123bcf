using System;

namespace RusztPalowy
{/// <summary>
/// Klasa obsługiwanego zdarzenia dla Kreslarza. 
/// </summary>
    public class KreslarzEventArgs : EventArgs
    {
        /// <summary>
        /// Określa że po wykonaniu operacji należy wykadrować Kreslarza tak aby wyświetlić wszystkie obiekty. 
        /// </summary>
        public Boolean czyWysrodkowac { get; set; } = true;
        /// <summary>
        /// Określa że po wykonaniu operacji należy przerysować model. 
        /// </summary>
        public Boolean przerysujCalosc { get; set; } = true;
    }
}
