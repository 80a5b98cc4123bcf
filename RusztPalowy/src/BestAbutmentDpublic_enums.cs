/*
 * Public enums; their members have no explicit values, so each enum numbers its members from 0.
 */
namespace RusztPalowy
{
    public enum DrawingLateralReinfType { strzemiona, spirala };

    public enum LastRowLoadSide { left, right, top, bottom };

    public enum GraphType { Kxy, Kt, qxy };

    public enum ConsolidationGroup { A, B, C, D };

    public enum KqKcDesignateWay { CaquotKerisel, Coulomb, BrinchHansen };
}
