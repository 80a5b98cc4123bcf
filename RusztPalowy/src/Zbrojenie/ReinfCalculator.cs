/*
 * Declares a static class with a single parameterless static method.
 */
using LC_CDM;
using System.Windows;

namespace RusztPalowy.Zbrojenie
{
    public static class ReinfCalculator
    {
        public static void InitializeReinfDataForRoundPileCS()
        {
        }

    }
}
