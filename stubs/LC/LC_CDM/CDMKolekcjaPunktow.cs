// Zastępstwo biblioteki producenta LC_CDM: napisane na podstawie wywołań w programie RusztPalowy.
using System;
using System.Collections.Generic;

namespace LC_CDM
{
    /// <summary>
    /// Uporządkowana lista punktów (poligon lub łamana).
    /// </summary>
    [Serializable]
    public class CDMKolekcjaPunktow
    {
        public List<CDMPunkt> listaPkt { get; set; } = new List<CDMPunkt>();
        public int Count { get { return listaPkt.Count; } }

        public void Add(CDMPunkt p) { listaPkt.Add(p); }
        public CDMPunkt Id(string id) { throw new NotImplementedException(); }
        public CDMKolekcjaPunktow OdwrocZnakWspY() { throw new NotImplementedException(); }
        public CDMKolekcjaPunktow PolarP(double d) { throw new NotImplementedException(); }
        public CDMKolekcjaPunktow Rotacja(CDMPunkt srodek, double kat) { throw new NotImplementedException(); }
        public CDMPunkt PolygonCentrePoint() { throw new NotImplementedException(); }
        public IEnumerator<CDMPunkt> GetEnumerator() { return listaPkt.GetEnumerator(); }
    }
}
