using System;

namespace RusztPalowy
{
    /// <summary>
    /// Reports the window's validation error count to listeners.
    /// </summary>
    public class TBvalidationEventArgs : EventArgs
    {
        /// <summary>
        /// Określa liczbę błędów walidacji na oknie.
        /// </summary>
        public int errorCount { get; set; }
    }
}
