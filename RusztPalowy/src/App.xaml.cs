using System.Globalization;
using System.Windows;
using System.Windows.Markup;

namespace RusztPalowy
{
    /// <summary>
    /// Start programu: bez argumentów tryb interaktywny, z folderem wymiany danych z programem CAD jako
    /// pierwszym argumentem tryb obliczeń bez udziału użytkownika.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Folder wymiany danych z programem CAD (z końcowym separatorem): dane w "Dane\", wyniki w "Wyniki\".
        /// </summary>
        public static string mainPathBC;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Wiązania przeliczają liczby w kulturze systemu, tak jak DoubleValidation (przecinek dziesiętny).
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
                new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));

            bool trybCAD = e.Args.Length > 0;
            if (trybCAD)
                mainPathBC = e.Args[0].EndsWith("\\") ? e.Args[0] : e.Args[0] + "\\";

            MainWindow mw = new MainWindow(trybCAD, !trybCAD);
            // Po błędzie odczytu danych konstruktor zamknął już aplikację i nie utworzył ustroju.
            if (mw.UP != null) mw.Show();
        }
    }
}
