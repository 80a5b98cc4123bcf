// Zastępstwo API programu CAD (Gssoft.Gscad), napisane na podstawie wywołań w CADPolecenia/src/Commands.cs.
namespace Gssoft.Gscad.DatabaseServices
{
    public class TypedValue
    {
        public TypedValue(int typeCode, object value)
        {
            // This stub drops typeCode, unlike the CAD library's TypedValue, which keeps it in
            // TypeCode.
            Value = value;
        }

        public object Value { get; }
    }

    public class ResultBuffer
    {
        private readonly TypedValue[] wartosci;

        public ResultBuffer(params TypedValue[] values)
        {
            wartosci = values;
        }

        public TypedValue[] AsArray()
        {
            return wartosci;
        }
    }
}
