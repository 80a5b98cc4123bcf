// Zastępstwo biblioteki producenta LC_Matrix: napisane na podstawie wywołań w programie RusztPalowy.
using System;

namespace LC_Matrix
{
    /// <summary>
    /// Macierz pełna (obroty 3x3/4x4 i wektory kolumnowe).
    /// </summary>
    [Serializable]
    public class Matrix
    {
        public double[,] Data { get; }

        public Matrix(double[,] data) { Data = data; }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            int n = a.Data.GetLength(0), m = b.Data.GetLength(1), k = a.Data.GetLength(1);
            var w = new double[n, m];
            for (int i = 0; i < n; i++)
                for (int j = 0; j < m; j++)
                    for (int s = 0; s < k; s++)
                        w[i, j] += a.Data[i, s] * b.Data[s, j];
            return new Matrix(w);
        }
    }
}
