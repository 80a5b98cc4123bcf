/*
 * Markup binding that reads the key through TranslationSource's indexer, one-way, and refreshes
 * when the culture changes.
 */
using System.Windows.Data;
using System.Windows.Markup;

namespace RusztPalowy
{ 
    public class LocExtension : Binding
    {
        public LocExtension(string name) : base("[" + name + "]")
        {
            this.Mode = BindingMode.OneWay;
            this.Source = TranslationSource.Instance;
        }
    }
}
