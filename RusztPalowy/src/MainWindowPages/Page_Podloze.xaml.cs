/*
 * A WPF page whose one handler speaks a fixed phrase through the System.Speech synthesizer.
 */
using System.Windows;
using System.Windows.Controls;
using MessageBox = System.Windows.MessageBox;

using System.Speech.Synthesis;

namespace RusztPalowy.MainWindowPages
{
    /// <summary>
    /// Logika interakcji dla klasy Page_Podloze.xaml
    /// </summary>
    public partial class Page_Podloze : Page
    {
        public Page_Podloze()
        {
            InitializeComponent();
        }

        private void btnSayHello_Click(object sender, RoutedEventArgs e)
        {
            SpeechSynthesizer voice = new SpeechSynthesizer();

            // Speak is synchronous, so the UI thread waits until the phrase ends.
            voice.Speak("Jeruchu, ale fajnie to działo");

        }
    }
}
