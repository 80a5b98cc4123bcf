// Zastępstwo API programu CAD (Gssoft.Gscad), napisane na podstawie wywołań w CADPolecenia/src/Commands.cs.
using Gssoft.Gscad.EditorInput;

namespace Gssoft.Gscad.ApplicationServices.Core
{
    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
    }

    public class DocumentCollection
    {
        public Document MdiActiveDocument { get; } = new Document();
    }

    public class Document
    {
        public Editor Editor { get; } = new Editor();
    }
}
