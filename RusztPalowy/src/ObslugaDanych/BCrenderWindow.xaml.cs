/*
 * A window whose cancel button asks the caller-assigned BackgroundWorker to stop.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace RusztPalowy.ObslugaDanych
{
    public partial class BCrenderWindow : Window
    {
        public BackgroundWorker BCworker { get; set; }

        public BCrenderWindow()
        {
            InitializeComponent();

        }

        private void BT_anuluj_Click(object sender, RoutedEventArgs e)
        {
            // CancelAsync only requests a stop; the worker's own code must notice it.
            if (BCworker != null)
                BCworker.CancelAsync();
        }
    }
}
