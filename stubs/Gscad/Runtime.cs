// Zastępstwo API programu CAD (Gssoft.Gscad), napisane na podstawie wywołań w CADPolecenia/src/Commands.cs.
using System;

namespace Gssoft.Gscad.Runtime
{
    // Kod typu tekstu w wyniku funkcji Lisp.
    public enum LispDataType
    {
        Text = 5005
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class LispFunctionAttribute : Attribute
    {
        public LispFunctionAttribute(string globalName)
        {
            GlobalName = globalName;
        }

        public string GlobalName { get; }
    }
}
