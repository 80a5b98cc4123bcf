// Zastępstwo biblioteki producenta LC_CDM: napisane na podstawie wywołań w programie RusztPalowy.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace LC_CDM
{
    /// <summary>
    /// Kształt WPF umieszczony na kanwie (do późniejszego usunięcia).
    /// </summary>
    public class CDMObiekt
    {
        internal UIElement element { get; }
        public bool czyRysPoligonWDWG { get; set; }

        public CDMObiekt(string typ, UIElement element) { this.element = element; }
    }

    /// <summary>
    /// Lista kształtów narysowanych na kanwie.
    /// </summary>
    public class CDMKolekcjaObiektowNarysowanych
    {
        private readonly List<CDMObiekt> lista = new List<CDMObiekt>();

        public void Add(CDMObiekt obj) { lista.Add(obj); }
        public void Usun(Canvas canvas)
        {
            foreach (CDMObiekt obj in lista) canvas.Children.Remove(obj.element);
            lista.Clear();
        }
    }
}
