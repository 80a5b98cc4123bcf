/*
 * Declares the enumerations of the RusztPalowy namespace. The file holds only enum types, with no
 * methods or shared state, so other code picks among their members as named options.
 */
using LC_Matrix;
using Microsoft.Win32;
using System.Runtime.CompilerServices;
using System.Speech.Synthesis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace RusztPalowy
{
    #region Enumeratory

    /// <summary>
    /// Members take the default int values 0 to 5 in declared order, so skupione is also what an
    /// uninitialised field of this type holds.
    /// </summary>
    public enum Obc3D { skupione, momenty, liniowe, powierzchniowe, temperatura, osiadanie }

    public enum TypSily { wezlowa, pretowa_lok, pretowa_glob, poWspolrz }

    public enum ObcUklad { lok, glob }

    public enum TypPreta { pal, oczep_podl, oczep_pop, fake }

    public enum SilaWewn { Fx, Fy, Fz, Mx, My, Mz }

    public enum view3D { top, front, side, reset }

    public enum TrybRysowania { _2D, _3D }

    /// <summary>
    /// Because brak comes last, its value is 5, while a default-initialised value is 0, which is
    /// stale.
    /// </summary>
    public enum TypLozyska { stale, jednokPrzesNaX, jednokPrzesNaY, wielokPrzes, utwierdzenie, brak }

    public enum TypPrzem { Vx, Vy, Vz, Rx, Ry, Rz }

    public enum Nawigator { Ogolne, PodlozeGruntowe, PlytaFund, UkladyPali, Obciazenia, RezultatyStatyka, RezultatyZelbet, Raport }

    public enum RaportStat { szczegolowe, uproszczone }

    public enum PolaczeniePala { utwierdzenie, przegub }

    public enum RodzajCementu { S, N, R }

    public enum RodzajMaterialu { Beton, StalZbroj, StalSprez }

    public enum SposobObc { scFund, filary, korpus }

    public enum TypFund { czworoboczny, ceowy }

    public enum RodzajPala { prefWbijany, prefWwibro, prefWpluk, monolitRuraObs, monolitPrzem, monolitWierc, inne }

    public enum Skladowa { X, Y, Z }

    public enum TypPrzekrPopPala { okragly, prostokatny }

    /// <summary>
    /// This enum has two members, Prostokatny = 0 and Ceowy = 1.
    /// </summary>
    public enum TypFundamentu { Prostokatny, Ceowy }

    #endregion
}
