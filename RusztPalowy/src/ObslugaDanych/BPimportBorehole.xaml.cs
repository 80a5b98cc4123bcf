/*
 * A modal window that lists the borehole names of the given BPdata and exposes a current index and
 * a consolidation group through properties that raise change notifications. The constructor fills
 * the list, sets defaults and then shows the window with ShowDialog, so creating it blocks until
 * the dialog closes, after which its property values can be read.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace RusztPalowy.ObslugaDanych
{
    public partial class BPimportBorehole : Window, INotifyPropertyChanged
    {
        private int _curBoreholeID;
        private ObservableCollection<string> _boreholes;
        private ConsolidationGroup _consolidGroup;

        private void NotifyChange([CallerMemberName] string propertyChange = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyChange));
            }
        }

        public int curBoreholeID { get => _curBoreholeID; set { _curBoreholeID = value; NotifyChange(); } }
        public ObservableCollection<string> boreholes { get => _boreholes; set { _boreholes = value; NotifyChange(); } }
        public ConsolidationGroup consolidGroup { get => _consolidGroup; set { _consolidGroup = value; NotifyChange(); } }
        /// <summary>
        /// Starts with an empty handler attached.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (sender, e) => { };

        public BPimportBorehole(BPdata data)
        {
            // DataContext is set before InitializeComponent so the markup's bindings resolve
            // against this window from the start.
            this.DataContext = this;
            this.InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.Topmost = true;

            this.boreholes = new ObservableCollection<string>();
            foreach (var b in data.odwierty)  
            {
                boreholes.Add(b.Nazwa);   
            }

            // Defaults are the first borehole and group B.
            curBoreholeID = 0;
            consolidGroup = ConsolidationGroup.B;
            this.ShowDialog();
        }
    }
}
