using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MessageBox = System.Windows.MessageBox;

namespace RusztPalowy.MainWindowPages
{
    public partial class Page_Obciazenia : Page
    {
        private int errorCount;

        public ManagerPrzypObc ManPO;
        private ObservableCollection<PrzypadekObc> activeLoadCases;
        private bool loadCasesAlreadySubscribed = false;

        public Page_Obciazenia(ManagerPrzypObc ManPO)
        {
            this.ManPO = ManPO;

            ManPO.activeLoadCasesChanged += OnActiveLoadCasesChanged;

            InitializeComponent();
        }

        private void DG_przypadkiObc_Loaded(object sender, RoutedEventArgs e)
        {
            //tak na wszelki wypadek, zeby nie doszlo do podwojnego zasubskrybowania:
            ManPO.activeLoadCasesChanged -= OnActiveLoadCasesChanged;
            // Removing before adding keeps a single subscription even if Loaded fires more than
            // once. Removing a handler that was never added does nothing.
            ManPO.activeLoadCasesChanged += OnActiveLoadCasesChanged;

            if (DG_przypadkiObc != null)
            {
                activeLoadCases = DG_przypadkiObc.ItemsSource as ObservableCollection<PrzypadekObc>;
                // Loaded can fire again when the page is re-shown. This flag keeps the collection
                // from getting a second copy of the handler.
                if (!loadCasesAlreadySubscribed)
                {
                    activeLoadCases.CollectionChanged += ManPO.loadCases_CollectionChanged;
                    loadCasesAlreadySubscribed = true;
                }
            }
        }

        private void OnActiveLoadCasesChanged(object source, EventArgs e)
        {
            // ItemsSource may now be a different collection, so it is fetched again and the
            // handler is moved onto it without duplicating it.
            activeLoadCases = DG_przypadkiObc.ItemsSource as ObservableCollection<PrzypadekObc>;
            if ((ManPO != null) && (activeLoadCases != null))
            {
                activeLoadCases.CollectionChanged -= ManPO.loadCases_CollectionChanged;
                activeLoadCases.CollectionChanged += ManPO.loadCases_CollectionChanged;
            }

            SetDGV_My_Hx_columnsToReadOnly(ManPO.wayOfLoadApp);
        }

        private void SetDGV_My_Hx_columnsToReadOnly(SposobObc wayOfLoad)
        {
            // For korpus loading, columns 2 and 3 of the active force grid become read-only. For
            // every other mode they are editable again.
            if (wayOfLoad == SposobObc.korpus)
            {
                DG_zestawAktywnychSil.Columns[2].IsReadOnly = true;
                DG_zestawAktywnychSil.Columns[3].IsReadOnly = true;
            }
            else
            {
                DG_zestawAktywnychSil.Columns[2].IsReadOnly = false;
                DG_zestawAktywnychSil.Columns[3].IsReadOnly = false;
            }
        }

        public event Action<bool, bool> InformMWDataChanged = delegate { };


        //sygnalizowanie bledow
        public event Action<int> TBValidationErrorCase = delegate { };
        private void Validation_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added) errorCount++;
            else errorCount--;
            TBValidationErrorCase(errorCount);
        }


        //procedura zabezpieczajaca przed niechcaca modyfikacja rozpatrywanych sprawy/przypadkow obciazenia po ich zatwierdzeniu (tj. wygenerowaniu odpowiedniego modelu Karamby) przez uzytkownika do dalszej analizy
        //+ dodatkowa procedura odpalajaca przerysowanie grafiki w oknie MainWindow klasie RusztPalowy (aktualizacja grafiki)
        private void DG_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // The flag is read only after this event fires, so a subscriber can set it (for
            // example after asking for approval) before the edit is allowed or refused.
            InformMWDataChanged(false, false);

            if (FO.allowToChangeProperty)   //jesli allowToChangeProperty ma wartosc true, oznacza to, ze uzytkownik wyrazil zgode na wprowadzenie zmiany wartosci w komorce datagrid'a po sygnale systemowego messgeboxa
            {
                InformMWDataChanged(true, false);
            }
            else //w przeciwnym wypadku
            {
                // The edit is refused, and the flag goes back to true so it is true again once
                // each refused attempt is handled.
                FO.allowToChangeProperty = true;
                e.Cancel = true;
            }
        }


        private void DG_przypadkiObc_PreviewKeyDown(object sender, KeyEventArgs e)   //wybor opcji Delete (z DataGrid) moze spowodowac zniszczenie tabeli z przypadkami obciazeniami i tym samym zmiane kinezy rusztowania (ustawienie jej tak jak na grafice)
        {
            if (Key.Delete == e.Key)
            {
                // Same approval sequence as cell editing: fire the event first, then read the
                // flag.
                InformMWDataChanged(false, false);
                if (FO.allowToChangeProperty)   //jesli allowToChangeProperty ma wartosc true, oznacza to, ze uzytkownik wyrazil zgode na wprowadzenie zmiany wartosci w komorce datagrid'a po sygnale systemowego messgeboxa
                {
                    InformMWDataChanged(true, false);
                }
                else
                {
                    FO.allowToChangeProperty = true;
                    // Marking the key handled stops Delete from reaching the grid, so no rows are
                    // removed.
                    e.Handled = true;
                }
            }
        }

        private void GB_obc_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            GB_obc.Focus();
        }

        private void BT_wklejPrzypObc_Click(object sender, RoutedEventArgs e)
        {
            InformMWDataChanged(false, false);

            if (FO.allowToChangeProperty)
            {
                InformMWDataChanged(true, false);

                // Pasting can replace the active load cases, so the change handler is re-attached
                // afterwards without being duplicated.
                ManPO.CreateNewLoadCasesFromClipBoard();
                ManPO.activeLoadCasesChanged -= OnActiveLoadCasesChanged;
                ManPO.activeLoadCasesChanged += OnActiveLoadCasesChanged;
            }
            else
                FO.allowToChangeProperty = true;
        }
    }
}
