// Zastępstwo biblioteki producenta LC_Visual: napisane na podstawie wywołań w programie RusztPalowy.
namespace LC_Visual
{
    /// <summary>Rodzaj grotu strzałki.</summary>
    public enum Grot { WypelnionyTrojkat }

    /// <summary>Położenie tekstu względem punktu wstawienia.</summary>
    public enum Pozycja { srodkowe, lewe }
}
