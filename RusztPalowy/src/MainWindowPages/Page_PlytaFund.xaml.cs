using RusztPalowy.Podpora;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RusztPalowy.MainWindowPages
{
    /// <summary>
    /// Logika interakcji dla klasy Page_PlytaFund.xaml
    /// </summary>
    public partial class Page_PlytaFund : Page
    {
        int errorCount = 0;


        public Page_PlytaFund()
        {
            InitializeComponent();
        }


        /// <summary>
        /// przekazuje wartość mówiącą o ilości aktualnych błędów walidacji wpisywanych danych
        /// </summary>
        public event Action<int> TBValidationErrorCase = (errors) => { };

        /// <summary>
        /// Keeps a running count of validation errors across all text boxes. Each Added raises it
        /// and each removal lowers it, and the current total is always reported to listeners.
        /// </summary>
        private void Validation_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
            {
                errorCount++;
            }
            else
            {
                errorCount--;
            }

            TBValidationErrorCase(errorCount);
        }




        /// <summary>
        /// Event informuje MainWindow, że jakiś element w zakładce został zmieniony 
        /// i że pewne obliczenia els itd trzeba będzie wykonać od nowa
        /// tzn zmienić status zmiennej czyZostalPoliczony
        /// </summary>
        public event Action<bool, bool> InformMWDataChanged = (changeCalculationsStatus, newModelNeeded) => { };

        /// <summary>
        /// Always reports (false, false) first. While FO.allowToChangeProperty is set, it also
        /// reports that results and the model must be rebuilt. Otherwise it only sets the flag, so
        /// the next opening reports the change.
        /// </summary>
        private void ComboBox_DropDownOpened_Static(object sender, EventArgs e)
        {
            InformMWDataChanged(false, false);

            if (FO.allowToChangeProperty)
            {
                InformMWDataChanged(true, true);
                return;
            }
            else
            {
                FO.allowToChangeProperty = true;
            }
        }
    }
}
