/*
 * Declares the empty serializable Grunt class and the four-value Kruszywo enum.
 */
using System;

namespace RusztPalowy.Grunt
{
    [Serializable]
    public class Grunt
    {

    }
}

namespace RusztPalowy
{
    public enum Kruszywo
    {
        kwarcyt, wapien, piaskowiec, bazalt
    }
}
