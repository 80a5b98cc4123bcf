namespace NiweletaDrogi;

// funkcja przelicza współrzedne pixelowe na współrzedne metrowe i na odwrót
public class Przeliczanie
{
	public static double pix_mer(double pix, double scale)
	{
		// Scale is metres per metre of paper: 1 mm at scale 1000 gives 1 m.
		return (DpiHelper.PixelsToMillimeters(pix) / 1000) * scale;
	}
	public static double mer_pix(double mer, double scale)
	{
		return DpiHelper.MillimetersToPixels((mer * 1000) / scale);
	}
	// Funckja przeliczenia koordynatów pixelowych na mierzalne
	public static (double X, double Y) CoordinatesPixelsToMeters(double pixelX, double pixelY, double xStart, double yStart, double ScaleX, double ScaleY, double pixMarginOffsetLeft, double pixMarginOffsetBottom, double pixHeight)
	{
		// przeliczanie koordynatów
		double xInMeters = xStart + (ScaleX * DpiHelper.PixelsToMillimeters(pixelX - pixMarginOffsetLeft)) / 1000;
		// Screen Y grows downward while drawing Y grows upward, so the distance is measured up
		// from the bottom margin line at pixHeight - pixMarginOffsetBottom; a point on that line
		// maps to yStart.
		double yInMeters = yStart + (ScaleY * DpiHelper.PixelsToMillimeters(pixHeight - pixMarginOffsetBottom - pixelY)) / 1000;
		return (xInMeters,yInMeters);
	}
	// Funkcja przeliczenia koordynatów współrzednych na pixelowe
	public static (double X, double Y) CoordinatesMeterToPixels(double x, double y, double xStart, double yStart, double ScaleX, double ScaleY, double pixMarginOffsetLeft, double pixMarginOffsetBottom, double pixHeight)
	{
		// przeliczanie współrzednych
		double mmX = ((x - xStart) * 1000 / ScaleX);
		// Millimetres on paper; 1 m at scale 500 gives 2 mm.
		double mmY = ((y - yStart) * 1000 / ScaleY);
		double xInPixel = DpiHelper.MillimetersToPixels(mmX) + pixMarginOffsetLeft;
		// Inverse of the Y conversion: subtract from the bottom margin line, so larger y sits
		// higher on screen.
		double yInPixel = pixHeight - pixMarginOffsetBottom - DpiHelper.MillimetersToPixels(mmY);
		return (xInPixel, yInPixel);
	}
}
