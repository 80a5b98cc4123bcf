/*
 * Event data with two boolean flags, both false until set.
 */
using System;

namespace RusztPalowy
{
    public class ObliczeniaEventArgs : EventArgs
    {
        public Boolean blokadaOknaGlownego { get; set; }
        public Boolean czyAktualneWynikiStatyki { get; set; }

    }
}
