/*
 * Serves localized strings from the project's resources through one shared instance. The indexer,
 * dajString and the static DDD all look a key up in the chosen culture. While that culture is
 * null, ResourceManager falls back to the current UI culture, and an unknown key yields null.
 * Changing CurrentCulture raises PropertyChanged with an empty name, which WPF reads as every
 * property changed, so all LocExtension bindings on "[key]" refresh.
 */
using RusztPalowy.Properties;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Text;
using System.Windows;

namespace RusztPalowy
{
    public class TranslationSource : INotifyPropertyChanged
    {
        private static readonly TranslationSource instance = new TranslationSource();
        public static TranslationSource Instance
        {
            get { return instance; }
        }

        public static String DDD(string klucz)
        {
            return instance.dajString(klucz);
        }
       public  String dajString(string klucz)
        {
            return resManager.GetString(klucz, currentCulture);
        }

        private readonly ResourceManager resManager = Resources.ResourceManager;
        private CultureInfo currentCulture;


        public string this[string key]
        {
            get { return this.resManager.GetString(key, this.currentCulture); }
        }

        public CultureInfo CurrentCulture
        {
            get
            {
                return this.currentCulture;
            }
            set
            {
                // Assigning the same culture again raises no event.
                if (this.currentCulture != value)
                {
                    this.currentCulture = value;
                    var @event = this.PropertyChanged;
                    if (@event != null)
                    {
                        @event.Invoke(this, new PropertyChangedEventArgs(string.Empty));
                    }
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
