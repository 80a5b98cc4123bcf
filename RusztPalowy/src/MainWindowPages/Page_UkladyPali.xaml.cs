/*
 * Code-behind for a WPF page where the user edits sets of piles and the rows of piles in them. It
 * hooks the grids' ObservableCollections to the matching UstrojPalowy (UP) handlers when the page
 * loads, and moves those hooks whenever UP reports a new current set. Before a grid edit, a Delete
 * key or a combo box drop-down goes ahead, the FO.allowToChangeProperty flag is checked and the
 * main window is told through the InformMW events. Validation errors are counted so that
 * pile-count edits run only while the count is zero. The button handlers pass their work straight
 * to UP.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RusztPalowy.MainWindowPages
{
    /// <summary>
    /// Interaction logic for Page_UkladyPali.xaml
    /// </summary>
    public partial class Page_UkladyPali : Page
    {
        /// <summary>
        /// The handler is attached here, before InitializeComponent. Page_Loaded removes it and
        /// adds it again, so it stays attached only once.
        /// </summary>
        public Page_UkladyPali(Podpora.UstrojPalowy UP)
        {
            this.UP = UP;
            UP.CurrentSetOfPilesChanged += OnCurrentSetChanged;
            InitializeComponent();
        }
        public Podpora.UstrojPalowy UP;
        ObservableCollection<Podpora.UkladPali> pilesSets;
        ObservableCollection<Podpora.RzadPali> rows_mF;
        ObservableCollection<Podpora.RzadPali> rows_cL;
        ObservableCollection<Podpora.RzadPali> rows_cP;

        //for event INotifyCollectionChanged - LocalColl of rows has been redefined, so it has to be catched again after that event
        bool rowsAlreadySubscribed = false;


        /// <summary>
        /// Running tally of binding validation errors on the page. It goes up on Added and down on
        /// Removed, and every change is published through TBValidationErrorCase.
        /// </summary>
        private int errorCount = 0;
        /// <summary>
        /// The empty lambda default means raising the event with no subscribers does not throw a
        /// NullReferenceException.
        /// </summary>
        public event Action<int> TBValidationErrorCase = (int errors) => { };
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
            // Example: two errors appear and then one is fixed, so listeners receive 1, then 2,
            // then 1.
            TBValidationErrorCase(errorCount);
        }

        private void OnCurrentSetChanged(object source, EventArgs e)
        {
            // A new current set can replace the grids' ItemsSource collections, so the handlers
            // leave the previous set's collections and move onto the new ones.
            if (UP != null)
            {
                // The old collections are unhooked before the fields are overwritten, so the
                // previous set no longer sends changes to UP.
                if (rows_mF != null) rows_mF.CollectionChanged -= UP.rows_mF_CollectionChanged;
                if (rows_cL != null) rows_cL.CollectionChanged -= UP.rows_cL_CollectionChanged;
                if (rows_cP != null) rows_cP.CollectionChanged -= UP.rows_cP_CollectionChanged;
            }
            rows_mF = DG_rzedyCzZasadnFund.ItemsSource as ObservableCollection<Podpora.RzadPali>;
            rows_cL = DG_rzedyCzCeowaL.ItemsSource as ObservableCollection<Podpora.RzadPali>;
            rows_cP = DG_rzedyCzCeowaP.ItemsSource as ObservableCollection<Podpora.RzadPali>;

            if (UP != null)
            {
                if (rows_mF != null)
                {
                    // Removing a handler that is not attached does nothing, so remove-then-add
                    // leaves exactly one subscription even when the same collection comes back.
                    rows_mF.CollectionChanged -= UP.rows_mF_CollectionChanged;
                    rows_mF.CollectionChanged += UP.rows_mF_CollectionChanged;
                }
                if (rows_cL != null)
                {
                    rows_cL.CollectionChanged -= UP.rows_cL_CollectionChanged;
                    rows_cL.CollectionChanged += UP.rows_cL_CollectionChanged;
                }
                if (rows_cP != null)
                {
                    rows_cP.CollectionChanged -= UP.rows_cP_CollectionChanged;
                    rows_cP.CollectionChanged += UP.rows_cP_CollectionChanged;
                }
            }
        }
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once in WPF, so the handler is removed before it is added
            // again to avoid calling it twice.
            UP.CurrentSetOfPilesChanged -= OnCurrentSetChanged;
            UP.CurrentSetOfPilesChanged += OnCurrentSetChanged;

            if (DG_ukladyPali != null)
            {
                pilesSets = DG_ukladyPali.ItemsSource as ObservableCollection<Podpora.UkladPali>;
                pilesSets.CollectionChanged -= UP.pilesSets_CollectionChanged;
                pilesSets.CollectionChanged += UP.pilesSets_CollectionChanged;
            }
            if (DG_rzedyCzZasadnFund != null && DG_rzedyCzCeowaL != null && DG_rzedyCzCeowaP != null)
            {
                rows_mF = DG_rzedyCzZasadnFund.ItemsSource as ObservableCollection<Podpora.RzadPali>;
                rows_cL = DG_rzedyCzCeowaL.ItemsSource as ObservableCollection<Podpora.RzadPali>;
                rows_cP = DG_rzedyCzCeowaP.ItemsSource as ObservableCollection<Podpora.RzadPali>;

                // rowsAlreadySubscribed stops a second Loaded from adding duplicate row handlers.
                // After the first time, OnCurrentSetChanged keeps the subscriptions up to date.
                if (UP != null && !rowsAlreadySubscribed)
                {
                    if (rows_mF != null)
                    {
                        rows_mF.CollectionChanged += UP.rows_mF_CollectionChanged;
                    }
                    if (rows_cL != null)
                    {
                        rows_cL.CollectionChanged += UP.rows_cL_CollectionChanged;
                    }
                    if (rows_cP != null)
                    {
                        rows_cP.CollectionChanged += UP.rows_cP_CollectionChanged;
                    }
                    rowsAlreadySubscribed = true;
                }
            }
        }

        private void GB_ukladyPali_MouseDown(object sender, MouseButtonEventArgs e)
        {
            GB_ukladyPali.Focus();
        }
        private void DG_rzedyPali_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // A row edit changes the pile count only when the page has no outstanding validation
            // errors.
            if (errorCount == 0)
                updateNrOfPiles(e);
        }
        /// <summary>
        /// The main window is first told (false, false). If FO.allowToChangeProperty is true it is
        /// then told (true, true). Otherwise the edit is cancelled and the flag is set to true, so
        /// the next attempt goes through.
        /// </summary>
        private void DG_UP_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            InformMWDataChanged(false, false);
            if (FO.allowToChangeProperty)
            {
                InformMWDataChanged(true, true);
            }
            else
            {
                FO.allowToChangeProperty = true;
                e.Cancel = true;
            }
        }
        /// <summary>
        /// Same check as for BeginningEdit, applied to the Delete key. Setting e.Handled stops the
        /// DataGrid from deleting the row this time.
        /// </summary>
        private void DG_UP_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (System.Windows.Input.Key.Delete != e.Key) return;
            InformMWDataChanged(false, false);
            if (FO.allowToChangeProperty)
            {
                InformMWDataChanged(true, true);
            }
            else
            {
                FO.allowToChangeProperty = true;
                e.Handled = true;
            }
        }

        private void updateNrOfPiles(DataGridCellEditEndingEventArgs e)
        {
            // Display index 4 is the pile-count column. DisplayIndex follows the column's
            // on-screen position, so reordering columns changes which column matches.
            if (e.Column.DisplayIndex == 4) //"Nr of piles"
            {
                var newOne = (Podpora.RzadPali)e.Row.DataContext;

                // The text is read from the editing TextBox because CellEditEnding fires before
                // the binding writes the new value to the row.
                var textBox = e.EditingElement as TextBox;
                var earlierValue = textBox.Text;
                int newValue = 0;
                try
                {
                    newValue = int.Parse(earlierValue);
                    // Accepted range is 1 to 50. For example "12" stays 12, while "0", "75" and
                    // "abc" all become 1.
                    if (newValue > 50 || newValue < 1)
                        newValue = 1;
                }
                catch
                {
                    newValue = 1;
                }
                // The row resizes its pile list first. Then the set renumbers its piles and
                // rebuilds its list, and finally a drawing-change notice is raised.
                newOne.updatePileListWhenChangingNumber(newValue);
                UP.currentSet.setPileNumbers();
                UP.currentSet.populateListOfPiles();
                UP.OnElemDoRysPropertyChanged();
            }
        }

        private void BT_paramPala_rzad_Click(object sender, RoutedEventArgs e)
        {
            UP.ApplyPileParamsToOtherPilesInCurrentRow();
        }

        private void BT_paramPala_uklad_Click(object sender, RoutedEventArgs e)
        {
            UP.ApplyPileParamsToOtherPilesInWholeSetOfPiles();
        }

        private void BT_kopiujUklad_Click(object sender, RoutedEventArgs e)
        {
            UP.CopyTheWholeSet();
        }

        private void BT_rozmPali_rozstawZadany_Click(object sender, RoutedEventArgs e)
        {
            UP.allocatePilesByDeterminedSpaces(false);
        }

        private void BT_rozmPali_rozstawNowy_Click(object sender, RoutedEventArgs e)
        {
            UP.allocatePilesByDeterminedSpaces(true);
        }

        private void BT_rozmPali_liczbaZadana_Click(object sender, RoutedEventArgs e)
        {
            UP.allocatePilesByItsNumber();
        }

        private void BT_rozmPali_param_Click(object sender, RoutedEventArgs e)
        {
            UP.allocatePilesInNewOrder();
        }

        public event Action<bool, bool> InformMWDataChanged = (bool changeCalculationsStatus, bool newModelNeeded) => { };
        public event Action<bool> InformMWReinfDataChanged = (bool changeCalculationsStatus) => { };
        /// <summary>
        /// A combo box drop-down cannot be cancelled, so when the flag is false it is only reset to
        /// true.
        /// </summary>
        private void ComboBox_DropDownOpened_Reinf(object sender, EventArgs e)
        {
            InformMWReinfDataChanged(false);
            if (FO.allowToChangeProperty)
            {
                InformMWReinfDataChanged(true);
            }
            else
            {
                FO.allowToChangeProperty = true;
            }
        }
        /// <summary>
        /// Same pattern as the reinforcement drop-down, but it reports through InformMWDataChanged
        /// with both arguments.
        /// </summary>
        private void ComboBox_DropDownOpened_Static(object sender, EventArgs e)
        {
            InformMWDataChanged(false, false);
            if (FO.allowToChangeProperty)
            {
                InformMWDataChanged(true, true);
            }
            else
            {
                FO.allowToChangeProperty = true;
            }
        }
    }
}
