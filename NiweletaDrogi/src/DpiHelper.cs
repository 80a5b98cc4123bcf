using System.Windows;
using System.Windows.Media;

namespace NiweletaDrogi;

/// <summary>
/// Klasa pomocnicza do obsługi skalowania DPI oraz konwersji jednostek (mm <-> px).
/// Zapewnia dokładne obliczenia w milimetrach na bieżącym monitorze z uwzględnieniem skali systemu.
/// </summary>
public class DpiHelper
{
    /// <summary>
    /// Przelicza wymiar z pikseli logicznych (WPF) na milimetry fizyczne (zgodnie ze skalowaniem ekranu Windows).
    /// </summary>
    /// <param name="pixels">Wartość w pikselach logicznych (np. wynik z wyliczeń WPF).</param>
    /// <returns>Wartość wymiaru w milimetrach fizycznych na ekranie.</returns>
    public static double PixelsToMillimeters(double pixels)
    {
        // Uses the main window's DPI. Before that window is shown, source is null and 96 DPI is
        // assumed.
        PresentationSource source = PresentationSource.FromVisual(Application.Current.MainWindow);
        double dpiXActual = 96; // domyślnie 96 DPI (jeden piksel = 1/96 cala fizycznie)
        if (source != null)
        {
            // M11 is the horizontal device scale, for example 1.25 at 125 %, which gives 120 DPI.
            dpiXActual = 96 * source.CompositionTarget.TransformToDevice.M11;
        }
        return pixels * (dpiXActual / 96) * (25.4 / dpiXActual); // 25.4 mm = 1 cal
    }

    /// <summary>
    /// Przelicza wymiar z milimetrów fizycznych na piksele logiczne WPF (uwzględnia skalowanie ekranu).
    /// </summary>
    /// <param name="millimeters">Wartość w milimetrach fizycznych.</param>
    /// <returns>Ilość pikseli logicznych WPF, aby uzyskać żądany rozmiar fizyczny.</returns>
    public static double MillimetersToPixels(double millimeters)
    {
        // Both directions read DPI the same way, so they stay exact inverses.
        PresentationSource source = PresentationSource.FromVisual(Application.Current.MainWindow);
        double dpiXActual = 96; // domyślnie 96 DPI (jeden piksel = 1/96 cala fizycznie)
        if (source != null)
        {
            dpiXActual = 96 * source.CompositionTarget.TransformToDevice.M11;
        }
        // At 96 DPI, 1 mm is about 3.78 px, and at 120 DPI it is about 4.72 device px, still 3.78 logical px.
        return millimeters * (dpiXActual / 25.4) / (dpiXActual / 96); // 25.4 mm = 1 cal
    }
}
