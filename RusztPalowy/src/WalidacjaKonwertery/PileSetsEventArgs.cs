/*
 * Event argument type that carries no data beyond EventArgs.
 */
using LC_CDM;
using System;
using System.Windows;

namespace RusztPalowy.WalidacjaKonwertery
{
    public class PileSetsEventArgs : EventArgs
    {
        public PileSetsEventArgs() { }
    }
}
