// Zastępstwo API programu CAD (Gssoft.Gscad), napisane na podstawie wywołań w CADPolecenia/src/Commands.cs.
using System.Collections.Generic;

namespace Gssoft.Gscad.EditorInput
{
    public class Editor
    {
        // Teksty, które wtyczka kazała wypisać w linii poleceń (czyta je GscadHost i testy).
        public List<string> Wiadomosci { get; } = new List<string>();

        public void WriteMessage(string message)
        {
            Wiadomosci.Add(message);
        }
    }
}
