using CSparse.Storage;
using CSparse.Double;
using System;

namespace RusztPalowy.ModelMES
{
  [Serializable]
  public class MacierzSztywnosciPreta
  {
    //pierwsza tablica zawiera wartoœci niezerowe
    //drug¹ w pos³ora dla ka¿dej wartoœci nie zerowej jest nr wiersza w kolumnie
    //ta z którymi elementami s¹ kolejne nie zerowe
    public CompressedColumnStorage<double> MacierzSztywnosciElementu;

    #region constructors

    public int IDpreta { get; set;  }

    public MacierzSztywnosciPreta() { }
    public MacierzSztywnosciPreta(double E, double G, double A, double Iy, double Iz, double Ix, double L                                  //parametry sztywnoœci przekroju poprzecznego
      )
    {
      if (L != 0.0)
      {
        // With L = 0 no matrix is built and MacierzSztywnosciElementu stays null, so callers must
        // handle zero-length bars.
        double Ay = 12.0 * E * Iz / Math.Pow(L, 3.0);
        double By = 6.0 * E * Iz / Math.Pow(L, 2.0);
        double Ez = 12.0 * E * Iy / Math.Pow(L, 3.0);
        double Ew = 6.0 * E * Iy / Math.Pow(L, 2.0);

        double Ax = E * A / L;

        double Dy = 4.0 * E * Iz / L;
        double Dw = 4.0 * E * Iy / L;
        double Cy = 2.0 * E * Iz / L;
        double Sw = 2.0 * E * Iy / L;

        double Tp = G * Ix / L;

        // Values are listed column by column for a 12x12 matrix; the two halves mirror each other
        // with signs flipped, as the two bar ends act against each other.
        double[] val =
        { Ax,  -Ax,     Ay,  By,  -Ay,  By,  Ez,  -Ew, -Ez, -Ew, Tp,  -Tp,   -Ew,  Dw,  Ew,  Sw,  By,  Dy,  -By, Cy,
          -Ax, Ax,      -Ay, -By, Ay,   -By, -Ez, Ew,  Ez,  Ew,   -Tp, Tp,    -Ew,  Sw,  Ew,  Dw,  By,  Cy,  -By, Dy};//wartoœci niezerowe
        // Each value's row index pairs with val at the same position, so val, row and col must be
        // edited together.
        int[] row = { 0, 6, 1, 5, 7, 11, 2, 4, 8, 10, 3, 9, 2, 4, 8, 10, 1, 5, 7, 11,
          0, 6, 1, 5, 7, 11, 2, 4, 8, 10, 3, 9, 2, 4, 8, 10, 1, 5, 7, 11};//nr wiersza w którym znajdu¹ siê nie zerowe elementy
        int nonz = val.Length;
        // Column pointers: every column holds exactly 2 or 4 nonzeros, e.g. column 0 spans entries
        // 0..1 (Ax, -Ax) and column 2 spans entries 6..9; the last entry is 40.
        int[] col = { 0, 2, 6, 10, 12, 16, 20, 22, 26, 30, 32, 36, nonz };//Infromacja z której kolumny zgromadzono niezerowe elementy w tablicy 

        MacierzSztywnosciElementu = new SparseMatrix(12, 12, val, row, col);
      }
    }

    #endregion constructors
  }
}
