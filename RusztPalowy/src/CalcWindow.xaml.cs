/*
 * Window that lets the user stop a calculation. Both the cancel button and closing the window call
 * CancelAsync on the BackgroundWorker in bw, so bw must be assigned before either can happen.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace RusztPalowy
{
    /// <summary>
    /// Logika interakcji dla klasy CalcWindow.xaml
    /// </summary>
    public partial class CalcWindow : Window
    {
        public BackgroundWorker bw { get; set; }
        public CalcWindow()
        {
            InitializeComponent();
        }

        private void BT_przerwijObl_Click(object sender, RoutedEventArgs e)
        {
            bw.CancelAsync();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            bw.CancelAsync();
        }
    }
}
