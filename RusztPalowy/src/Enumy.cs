/*
 * Declares six enums; their members number from 0 in the listed order, e.g. Analiza.liniowa is 0
 * and nieliniowa is 1.
 */
namespace RusztPalowy
{
    public enum Analiza
    {
        liniowa, nieliniowa
    }

    public enum ConcreteClassBC
    {
        B30, B37, B45, B50, B55, B60
    }

    public enum CzescFund
    {
        mF, cL, cP
    }

    public enum Dane3Delem
    {
        wezly, prety, podpory, luwy, trasy, siatka
    }

    public enum GrupaEl3D
    {
        oczep, pale
    }

    public enum JednostkaDeform
    {
        m, cm, mm
    }
}
