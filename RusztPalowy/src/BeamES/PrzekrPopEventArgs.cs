/*
 * Event data carrying a single optional double, grPlytyPom, which may be null.
 */
using System;

namespace BeamES
{
    public class PrzekrPopEventArgs : EventArgs
    {
        public double? grPlytyPom { get; set; }
    }
}
