/*
 * Reads and writes the profile file: semicolon-separated lines giving header values first, then
 * [TEREN], [NIWELETA] and [DODATKOWE] sections. Reading tracks the current section with three
 * flags and parses numbers with the invariant culture. It silently skips lines that are blank,
 * start with '-', have too few fields or fail to parse. Writing emits the same layout in the same
 * order, so a written file reads back into the same lists.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;

namespace NiweletaDrogi;
internal class CsvHandler
{
    /// <summary>
    /// A section marker switches the flags and is itself skipped. Lines that appear before any
    /// marker fall through to the three-field header switch below.
    /// </summary>
    public static DaneNiwelety OdczytajCsv(string path)
    {
        var dane = new DaneNiwelety();
        using (var reader = new StreamReader(path))
        {
            string? line;
            bool inSectionTEREN = false;
            bool inSectionNIWELETA = false;
            bool inSectionDODATKOWE = false;

            while ((line = reader.ReadLine()) != null)
            {
                // Blank lines and lines starting with '-' are ignored anywhere in the file.
                if (string.IsNullOrWhiteSpace(line) || line.StartsWith("-")) continue;

                if (line == "[TEREN]")
                {
                    inSectionTEREN = true;
                    inSectionNIWELETA = false;
                    inSectionDODATKOWE = false;
                    continue;
                }
                if (line == "[NIWELETA]")
                {
                    inSectionTEREN = false;
                    inSectionNIWELETA = true;
                    inSectionDODATKOWE = false;
                    continue;
                }
                if (line == "[DODATKOWE]")
                {
                    inSectionTEREN = false;
                    inSectionNIWELETA = false;
                    inSectionDODATKOWE = true;
                    continue;
                }

                var parts = line.Split(';');
                // Once a section is active, any line with enough fields takes its section branch
                // even when parsing fails. So a three-field header line is only read before the
                // first section marker.
                if (inSectionTEREN && parts.Length >= 2)
                {
                    if (double.TryParse(parts[0], NumberStyles.Any, CultureInfo.InvariantCulture, out double x) &&
                        double.TryParse(parts[1], NumberStyles.Any, CultureInfo.InvariantCulture, out double y))
                    {
                        dane.TEREN.Add((x, y));
                    }
                }
                else if (inSectionNIWELETA && parts.Length >= 3)
                {
                    // Columns map by position: the second column lands in the tuple's y field and
                    // the third in yd, matching the order ZapiszCsv writes them.
                    if (double.TryParse(parts[0], NumberStyles.Any, CultureInfo.InvariantCulture, out double x) &&
                        double.TryParse(parts[1], NumberStyles.Any, CultureInfo.InvariantCulture, out double yd) &&
                        double.TryParse(parts[2], NumberStyles.Any, CultureInfo.InvariantCulture, out double y))
                    {
                        dane.NIWELETA.Add((x, yd, y));
                    }
                }
                else if (inSectionDODATKOWE && parts.Length >= 2)
                {
                    // Uwaga: pierwsza linia w sekcji DODATKOWE to tekst opisujący kolumny
                    if (double.TryParse(parts[0], NumberStyles.Any, CultureInfo.InvariantCulture, out double dodatkowa))
                    {
                        // Only parts[1] is kept, so any further semicolon-separated fields on the
                        // line are dropped.
                        string strDodatkowa = parts[1];

                        dane.DODATKOWE.Add((dodatkowa, strDodatkowa));
                    }
                }
                else if (parts.Length == 3)
                {
                    // Only lines with exactly three fields get here; the third field (a unit such
                    // as "m") is ignored, and unknown keys are skipped. double.Parse throws
                    // FormatException on a malformed number, unlike the TryParse calls above.
                    switch (parts[0])
                    {
                        case "NazwaProjektu":
                            dane.NazwaProjektu = parts[1];
                            break;
                        case "xStart":
                            dane.XStart = double.Parse(parts[1], CultureInfo.InvariantCulture);
                            break;
                        case "xEnd":
                            dane.XEnd = double.Parse(parts[1], CultureInfo.InvariantCulture);
                            break;
                        case "yStart":
                            // yStart is rounded to one decimal with midpoints away from zero, e.g.
                            // 123.46 becomes 123.5.
                            dane.YStart = Math.Round(double.Parse(parts[1], CultureInfo.InvariantCulture), 1, MidpointRounding.AwayFromZero);
                            break;
                        case "yEnd":
                            dane.YEnd = double.Parse(parts[1], CultureInfo.InvariantCulture);
                            break;
                    }
                }
            }
        }
        return dane;
    }

    /// <summary>
    /// Overwrites the file at path. Each header line gets a third field (a unit or "-") so the
    /// reader's three-field check accepts it, e.g. "xStart;1200;m".
    /// </summary>
    public static void ZapiszCsv(string path, DaneNiwelety dane)
    {
        using (var writer = new StreamWriter(path))
        {
            writer.WriteLine("NazwaProjektu;" + dane.NazwaProjektu + ";-");
            writer.WriteLine("xStart;" + dane.XStart.ToString(CultureInfo.InvariantCulture) + ";m");
            writer.WriteLine("xEnd;" + dane.XEnd.ToString(CultureInfo.InvariantCulture) + ";m");
            writer.WriteLine("yStart;" + dane.YStart.ToString(CultureInfo.InvariantCulture) + ";m");
            writer.WriteLine("yEnd;" + dane.YEnd.ToString(CultureInfo.InvariantCulture) + ";m");
            writer.WriteLine("[TEREN]");
            foreach (var pt in dane.TEREN)
            {
                // Terrain lines carry a trailing ";-" third field, which the reader ignores.
                writer.WriteLine(pt.x.ToString(CultureInfo.InvariantCulture) + ";" + pt.y.ToString(CultureInfo.InvariantCulture) + ";-");
            }
            writer.WriteLine("[NIWELETA]");
            foreach (var pt in dane.NIWELETA)
            {
                // Written as x;y;yd, the same column order the reader assigns back to y and yd.
                writer.WriteLine($"{pt.x.ToString(CultureInfo.InvariantCulture)};{pt.y.ToString(CultureInfo.InvariantCulture)};{pt.yd.ToString(CultureInfo.InvariantCulture)}");
            }
            writer.WriteLine("[DODATKOWE]");
            foreach (var pt in dane.DODATKOWE)
            {
                writer.WriteLine("" + pt.dodatkowa.ToString(CultureInfo.InvariantCulture) + ";"+ pt.tekst);
            }
        }
    }
}
