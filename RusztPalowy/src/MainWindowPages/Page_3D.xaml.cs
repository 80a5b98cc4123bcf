/*
 * Code-behind for the 3D page, whose button handlers forward to the Dane3D object held in dane3D.
 * That field is public and is not assigned here, so it must be set before any button is clicked.
 */
using System.Windows;
using System.Windows.Controls;

using RusztPalowy.Podpora;
using System.Windows.Media.Media3D;

namespace RusztPalowy.MainWindowPages
{
    /// <summary>
    /// Logika interakcji dla klasy Page_3D.xaml
    /// </summary>
    public partial class Page_3D : Page
    {

        public Dane3D dane3D;

        public Page_3D()
        {
            InitializeComponent();


        }
      

        /// <summary>
        /// Items.Refresh makes the DataGrid re-read its rows after the selection flags change.
        /// </summary>
        private void BT_wszystkie_Click(object sender, RoutedEventArgs e)
        {
            dane3D.ZaznaczWszystkieElemWObrebieGrupy(true);
            DGV_konstrukcjaElementy.Items.Refresh();
        }

        private void BT_zadne_Click(object sender, RoutedEventArgs e)
        {
            dane3D.ZaznaczWszystkieElemWObrebieGrupy(false);
            DGV_konstrukcjaElementy.Items.Refresh();
        }

        private void BT_skalaWykrOdswiez_Click(object sender, RoutedEventArgs e)
        {
            // Labels are added only after the diagrams are redrawn.
            dane3D.RysujWykresy(true);
            dane3D.DodajLabeleWykresowSilWewn();
        }

        /// <summary>
        /// Runs the same two calls in the same order as the handler above.
        /// </summary>
        private void BT_skalaWykrOdswiez_OBW_Click(object sender, RoutedEventArgs e)
        {
            dane3D.RysujWykresy(true);
            dane3D.DodajLabeleWykresowSilWewn();
        }

        private void BT_skalaDefOdswiez_Click(object sender, RoutedEventArgs e)
        {
            dane3D.RysujDeformacje(true);
        }

        private void BT_skalaLabeliOdswiez_Click(object sender, RoutedEventArgs e)
        {
            dane3D.SkalujLabele();
        }
    }
}
