/*
 * A WPF page that tallies binding validation errors and reports the running count through
 * TBValidationErrorCase.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MessageBox = System.Windows.MessageBox;

namespace RusztPalowy.MainWindowPages
{
    public partial class Page_Zelbet : Page
    {
        private int errorCount;

        public Page_Zelbet()
        {
            InitializeComponent();
        }

        //sygnalizowanie bledow
        public event Action<int> TBValidationErrorCase = delegate { };
        private void Validation_Error(object sender, ValidationErrorEventArgs e)
        {
            // Added raises the count and any other action lowers it, so two errors then one
            // removal reports 1.
            if (e.Action == ValidationErrorEventAction.Added) errorCount++;
            else errorCount--;
            TBValidationErrorCase(errorCount);
        }
    }
}
