/*
 * Holds one profile: the station range (XStart to XEnd), the elevation range (YStart to YEnd), the
 * terrain points, the grade-line points with a third value per point, and labelled extra stations.
 * GenerujTEREN can fill the terrain with a random walk clamped to the elevation range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace NiweletaDrogi;

public class DaneNiwelety
{
    public string? NazwaProjektu { get; set; }
    public double XStart { get; set; }
    public double XEnd { get; set; }
    public double YStart { get; set; }
    public double YEnd { get; set; }
    public List<(double x, double y)> TEREN { get; set; } = new();
    public List<(double x, double y, double yd)> NIWELETA { get; set; } = new();

    public List<(double dodatkowa, string tekst)> DODATKOWE { get; set; } = new();

    /// <summary>
    /// Appends ile points, evenly spaced from XStart to XEnd, without clearing TEREN. Example:
    /// XStart 0, XEnd 100, ile 11 gives a step of 10. Each Y moves at most 1/20 of the elevation
    /// range from the previous one and is clamped to [YStart, YEnd]. With ile of 1 only the start
    /// point is added, since the loop does not run.
    /// </summary>
    public void GenerujTEREN(int ile)
    {
        var random = new Random();
        double odstepX = (XEnd - XStart) / (ile - 1);
        double odchylenie = (YEnd - YStart) / 20;
        double aktualneY = YStart + random.NextDouble() * (YEnd - YStart);
        TEREN.Add((XStart, aktualneY));
        for (int i = 1; i < ile; i++)
        {
            double x = XStart + i * odstepX;
            double delta = (random.NextDouble() * 2 - 1) * odchylenie;
            double nowyY = aktualneY + delta;
            nowyY = Math.Max(YStart, Math.Min(YEnd, nowyY));
            TEREN.Add((x, nowyY));
            aktualneY = nowyY;
        }

    }
}
