// Zastępstwo biblioteki producenta LC_Szkicowniki: napisane na podstawie wywołań w programie RusztPalowy.
namespace LC_Szkicowniki
{
    /// <summary>Jednostki rysunku.</summary>
    public enum Jednostki { kN, Milimetry }

    /// <summary>Skala rysunku.</summary>
    public enum Skala { metry, milimetry, i1do1 }

    /// <summary>Kierunek lokalnej osi X układu współrzędnych.</summary>
    public enum KierOsiX { prawo }

    /// <summary>Sposób rysowania osi układu współrzędnych.</summary>
    public enum OsieJakoStrzalki { BezGrotu }

    /// <summary>Zakończenie osi.</summary>
    public enum GrotCzyLotka { Grot }

    /// <summary>Strona odsunięcia linii wymiarowej; dwa zestawy nazw używane przez wołających (lewo/prawo/gora/dol i do*).</summary>
    public enum KierOdsuniecia { doPrawej, doLewej, doGory, doDolu, lewo, prawo, gora, dol }
}
