/*
 * Solves the global stiffness system K·u = F for nodal displacements with CSparse. The constructor
 * applies settlement and support conditions to the shared matrix and load vector, then factorizes
 * and solves. WykonajObliczenia swaps in a new load vector and solves again with the stored
 * factorization. Cholesky is tried first and LU second; a failure or a rejected residual leaves
 * the displacement vector null, and solving overwrites the load vector with the residual.
 */
using CSparse.Double;
using System;
using System.Linq;
using System.Windows;

namespace RusztPalowy.ModelMES
{
  [Serializable]
  public class Solver
  {
    MacierzSztywnosciGlobalna MacierzSztywGlob;
    WektorObciazenGlobalny WektObcGlob;
    Silownia silownia;
    KreatorModelu Kreator;
    /// <summary>
    /// False after the constructor, so the first solve runs the rank check and factorizes;
    /// WykonajObliczenia sets it true so later solves reuse chol or lu.
    /// </summary>
    bool czyMacierzKAktualna;

    /// <summary>
    /// The factorizations are not serialized and exist only on the live instance.
    /// </summary>
    [NonSerialized]
    private CSparse.Double.Factorization.SparseLU lu;
    [NonSerialized]
    private CSparse.Double.Factorization.SparseCholesky chol;

    /// <summary>
    /// Null when both solvers fail or the residual check rejects the result.
    /// </summary>
    public double[] PoszukiwanyWektorPrzemieszczenGlobalnych { get; set; }
    int n_rows { get; set; }
    int n_columns { get; set; }

    //Wywolanie solvera z Tablic
    public Solver(MacierzSztywnosciGlobalna MacierzSztywGlob, WektorObciazenGlobalny WektObcGlob, Silownia silownia, KreatorModelu Kreator, bool pominWarunkiBrzegowe = false)
    {
      this.MacierzSztywGlob = MacierzSztywGlob;
      this.WektObcGlob = WektObcGlob;
      this.silownia = silownia;
      this.Kreator = Kreator;
      if (!pominWarunkiBrzegowe)
      {
        WprowadzWarunkiBrzegowe();
      }

      RozwiazRownania();
    }

    /// <summary>
    /// Boundary conditions are not applied again here; only the right-hand side changes.
    /// </summary>
    public void WykonajObliczenia(WektorObciazenGlobalny WektObcGlob, Silownia silownia, KreatorModelu Kreator)
    {
      this.WektObcGlob = WektObcGlob;
      this.silownia = silownia;
      this.Kreator = Kreator;
      czyMacierzKAktualna = true;
      RozwiazRownania();
    }

    /// <summary>
    /// Any exception from the Cholesky attempt, including the dimension and rank checks below, is
    /// shown and then LU is tried; a second failure leaves the vector null.
    /// </summary>
    void RozwiazRownania()
    {
      try
      {
        RozwiazUkladRownanIWyznaczWektorPrzemGlob(true);
      }
      catch (Exception e)
      {
        MessageBox.Show(e.ToString());

        //próba z LU
        try
        {
          RozwiazUkladRownanIWyznaczWektorPrzemGlob(false);
        }
        catch (Exception e1)
        {
          PoszukiwanyWektorPrzemieszczenGlobalnych = null;
          MessageBox.Show(e1.ToString());
        }
      }
    }

    /// <summary>
    /// Order: spring compliance goes into the matrix, settlements of active springs go into the
    /// load vector, prescribed settlements on rigid supports or released spring directions change
    /// both matrix and vector, and the matrix boundary conditions come last.
    /// </summary>
    void WprowadzWarunkiBrzegowe()
    {
      bool czyWymuszeniaKinema = false;
      bool podporaSprezysta = false;
      bool osiadaniePodpSprezystej = false;

      if (silownia.KolObciazen.listaOsiadan != null && silownia.KolObciazen.Count_O > 0)
      {
        czyWymuszeniaKinema = true;
      }
      else
      {
        czyWymuszeniaKinema = false;
      }

      if (Kreator.KolPodpor.listaPodpor.Any(p => p.CzySprezysta == true))
      {
        podporaSprezysta = true;
      }
      else
      {
        podporaSprezysta = false;
      }

      int i, j, k;
      // osiadaniePodpSprezystej becomes true when any settlement is on an elastic support.
      foreach (Osiadanie os in silownia.KolObciazen.listaOsiadan)
      {
        if (Kreator.KolPodpor.Idwezla(os.id_wezla_podp).CzySprezysta)
        {
          osiadaniePodpSprezystej = true;
          break;
        }
        else
        {
          osiadaniePodpSprezystej = false;
        }
      }

      if (podporaSprezysta)
      {
        //Modyfikacja Macierzy Sztywnosci z uwzglednieniem Podatnosci w podpotrze
        MacierzSztywGlob.WprowadzDoMacierzySztywnosciEwentualnaPodatnoscPodparcia();

        //Wpisanie wartosci do wektora globalnego ze wzgledu na osiadania podpór sprê¿ystych
        if (osiadaniePodpSprezystej)
        {
          foreach (Osiadanie obcos in silownia.KolObciazen.listaOsiadan)
          {
            Podpora Podpora = Kreator.KolPodpor.Idwezla(obcos.id_wezla_podp);

            if (Podpora.CzySprezysta)
            {
              // A zero component or a released spring (K == -1) gives -1 and is skipped; FindIndex
              // also gives -1 if the DOF is not listed.
              if (obcos.x != 0 && Podpora.Kx != -1)
              {
                i = MacierzSztywGlob.ListaPrzemGlobUstroju.FindIndex(c => c.IDwezla == Podpora.wezel.ID && c.Typ == TypPrzem.Vx);
              }
              else { i = -1; } //ZABEZPIECZENIE IDE¯ KSIEGOWANIE W WEKTORZE WYNIKA
              if (obcos.y != 0 && Podpora.Ky != -1)
              {
                j = MacierzSztywGlob.ListaPrzemGlobUstroju.FindIndex(c => c.IDwezla == Podpora.wezel.ID && c.Typ == TypPrzem.Vy);
              }
              else { j = -1; }
              if (obcos.z != 0 && Podpora.Kz != -1)
              {
                k = MacierzSztywGlob.ListaPrzemGlobUstroju.FindIndex(c => c.IDwezla == Podpora.wezel.ID && c.Typ == TypPrzem.Vz);
              }
              else { k = -1; }

              if (i != -1)
              {
                WektObcGlob.WprowadzModyfikacjeWektoraZeWzgleduNaOsiadaniePodporySprezystej(i, obcos.x, Podpora.Kx);
              }
              if (j != -1)
              {
                WektObcGlob.WprowadzModyfikacjeWektoraZeWzgleduNaOsiadaniePodporySprezystej(j, obcos.y, Podpora.Ky);
              }
              if (k != -1)
              {
                WektObcGlob.WprowadzModyfikacjeWektoraZeWzgleduNaOsiadaniePodporySprezystej(k, obcos.z, Podpora.Kz);
              }
            }
          }
        }
      }

      //Modyfikacja wektora i Ms ze wzglêdu na osiadaniePodpNiesprê¿yste
      if (czyWymuszeniaKinema)
      {
        foreach (Osiadanie obcos in silownia.KolObciazen.listaOsiadan)
        {
          Podpora Podpora = Kreator.KolPodpor.Idwezla(obcos.id_wezla_podp);

          #region opdowiedniki
          if (obcos.x != 0)
          {
            i = MacierzSztywGlob.ListaPrzemGlobUstroju.FindIndex(c => c.IDwezla == Podpora.wezel.ID && c.Typ == TypPrzem.Vx);
          }
          else { i = -1; } //ZABEZPIECZENIE IDE¯ KSIEGOWANIE W WEKTORZE WYNIKA
          if (obcos.y != 0)
          {
            j = MacierzSztywGlob.ListaPrzemGlobUstroju.FindIndex(c => c.IDwezla == Podpora.wezel.ID && c.Typ == TypPrzem.Vy);
          }
          else { j = -1; }
          if (obcos.z != 0)
          {
            k = MacierzSztywGlob.ListaPrzemGlobUstroju.FindIndex(c => c.IDwezla == Podpora.wezel.ID && c.Typ == TypPrzem.Vz);
          }
          else { k = -1; }
          #endregion

          // Rigid supports take every nonzero component as a prescribed displacement. Elastic ones
          // take only directions whose spring is released, since active springs were handled
          // above.
          if (!Podpora.CzySprezysta)
          {
            if (i != -1)
            {
              zmodyfikujMacierzSztywnIWektorObcGlob_osiadPodpNiespr(i, obcos.x);
            }
            if (j != -1)
            {
              zmodyfikujMacierzSztywnIWektorObcGlob_osiadPodpNiespr(j, obcos.y);
            }
            if (k != -1)
            {
              zmodyfikujMacierzSztywnIWektorObcGlob_osiadPodpNiespr(k, obcos.z);
            }
          }
          else
          {
            if (i != -1 && Podpora.Kx == -1)
            {
              zmodyfikujMacierzSztywnIWektorObcGlob_osiadPodpNiespr(i, obcos.x);
            }
            if (j != -1 && Podpora.Ky == -1)
            {
              zmodyfikujMacierzSztywnIWektorObcGlob_osiadPodpNiespr(j, obcos.y);
            }
            if (k != -1 && Podpora.Kz == -1)
            {
              zmodyfikujMacierzSztywnIWektorObcGlob_osiadPodpNiespr(k, obcos.z);
            }
          }

        }
      }

      //Modyfikacja Macierzy Sztywn z uwzgl. prze osiadania podpór
      MacierzSztywGlob.WprowadzWarunkiBrzegowe();
    }

    void zmodyfikujMacierzSztywnIWektorObcGlob_osiadPodpNiespr(int pozycja, double wartoscOsiadania)
    {
      // A zeroed array sized to the DOF count is passed by ref to the matrix change first, then
      // handed to the load-vector update.
      double[] wektNowy = new double[MacierzSztywGlob.LiczbaStopSwobUkladu];
      MacierzSztywGlob.ZmodyfikujMacierzSztywnosciZeWzgleduNaOsiadaniePodporyNiesprezystej(pozycja, wartoscOsiadania, ref wektNowy);
      WektObcGlob.WprowadzModyfikacjeWektoraZeWzgleduNaOsiadaniePodporyNiesprezystej(pozycja, wektNowy, wartoscOsiadania);
    }

    void RozwiazUkladRownanIWyznaczWektorPrzemGlob(bool Cholesky)
    {
      n_rows = MacierzSztywGlob.GlobMacierzSztywn.RowCount;
      n_columns = MacierzSztywGlob.GlobMacierzSztywn.ColumnCount;

      // These exceptions are caught in RozwiazRownania.
      if (n_rows != n_columns)
        throw new InvalidOperationException(
          "The matrix is not square!");

      if (n_rows != WektObcGlob.WektorGlobObcUkladu.Length)
        throw new InvalidOperationException(
          "Wrong number of results in solution vector!");

      RozwiazUkladRownan_SPARSE_CSC(Cholesky);
    }

    void RozwiazUkladRownan_SPARSE_CSC(bool Cholesky)
    {
      // Only for a new factorization: a Dulmage–Mendelsohn structural rank below the column count
      // means a structurally singular matrix, which sends RozwiazRownania to LU.
      if (!czyMacierzKAktualna && CSparse.Ordering.DulmageMendelsohn.Generate(MacierzSztywGlob.GlobMacierzSztywn, 1).StructuralRank < n_columns)
      {
        throw new InvalidOperationException(
          "Nic z tego - Dulmage Mendelsohn mówi NIE!");
      }

      PoszukiwanyWektorPrzemieszczenGlobalnych = new double[n_columns];
      for (int i = 0; i < n_columns; i++)
        PoszukiwanyWektorPrzemieszczenGlobalnych[i] = 1;

      // Minimum-degree ordering on the pattern of Aᵀ+A limits fill-in.
      CSparse.ColumnOrdering scOrdering = CSparse.ColumnOrdering.MinimumDegreeAtPlusA;

      if (Cholesky)
      {
        if (!czyMacierzKAktualna)
        {
          chol = CSparse.Double.Factorization.SparseCholesky.Create(MacierzSztywGlob.GlobMacierzSztywn, scOrdering);
        }
        chol.Solve(WektObcGlob.WektorGlobObcUkladu, PoszukiwanyWektorPrzemieszczenGlobalnych);
      }
      else
      {
        // The LU keeps the diagonal pivot when it is at least 0.51 of the largest candidate in its
        // column.
        double thres = 0.51;//0 to ka¿dy element jest pivotem, wiêc najlepiej naturaln¹ kolejnoœæ - ordering:natural
        if (!czyMacierzKAktualna)
        {
          lu = CSparse.Double.Factorization.SparseLU.Create(MacierzSztywGlob.GlobMacierzSztywn, scOrdering, thres);
        }
        lu.Solve(WektObcGlob.WektorGlobObcUkladu, PoszukiwanyWektorPrzemieszczenGlobalnych);
      }

      // Computes F − K·u into WektorGlobObcUkladu, replacing the loads with the residual checked
      // below.
      MacierzSztywGlob.GlobMacierzSztywn.Multiply(-1, PoszukiwanyWektorPrzemieszczenGlobalnych, 1, WektObcGlob.WektorGlobObcUkladu);            //potrzebne do SolutionCheck


      bool check = true;
      double dokladnosc = 0.00001;
      if (WektObcGlob.WektorGlobObcUkladu.Any(b => Math.Abs(b) > dokladnosc))
      {
        check = false;
      }

      if (!check)
      {
        int howMany = WektObcGlob.WektorGlobObcUkladu.Count(a => Math.Abs(a) > 0.00001);
        double maxValue = WektObcGlob.WektorGlobObcUkladu.Max();

        // Example: one entry of 1.5e-5 with the rest below 1e-5 keeps the solution. Two entries
        // above 1e-5, or a single largest signed entry above 2e-5, discard it.
        if (howMany > 1 || (howMany == 1 && maxValue > 0.00002))
          PoszukiwanyWektorPrzemieszczenGlobalnych = null;
      }


    }
  }
}
