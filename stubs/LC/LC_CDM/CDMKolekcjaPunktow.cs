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
        /// <summary>Punkt o danym ID (null, gdy go nie ma).</summary>
        public CDMPunkt Id(string id) { return listaPkt.Find(a => a != null && a.ID == id); }

        /// <summary>Kopia z odwróconym znakiem Y (oś Y ekranu skierowana w dół).</summary>
        public CDMKolekcjaPunktow OdwrocZnakWspY() { return Przeksztalc(a => a.Kopia(a.X, -a.Y, a.Z)); }

        /// <summary>Kopia przesunięta o d wzdłuż +X.</summary>
        public CDMKolekcjaPunktow PolarP(double d) { return Przeksztalc(a => a.PolarP(d)); }

        /// <summary>Kopia obrócona wokół srodek o kat w stopniach.</summary>
        public CDMKolekcjaPunktow Rotacja(CDMPunkt srodek, double kat) { return Przeksztalc(a => a.Rotacja(srodek, kat)); }

        /// <summary>Środek ciężkości poligonu (dla poligonu o zerowym polu: średnia punktów).</summary>
        public CDMPunkt PolygonCentrePoint() { return CDM.PolygonCentrePoint(this, CDM.PolygonArea(this)); }

        private CDMKolekcjaPunktow Przeksztalc(Func<CDMPunkt, CDMPunkt> f)
        {
            return new CDMKolekcjaPunktow { listaPkt = listaPkt.ConvertAll(a => f(a)) };
        }
        public IEnumerator<CDMPunkt> GetEnumerator() { return listaPkt.GetEnumerator(); }
    }
}
