/*
 * Runs the finite-element calculation for every load case of one pile set and keeps the results
 * and the per-case Silownia. The constructor resets the global matrix, load vector and solver,
 * then goes through the cases and picks the linear or the nonlinear path from the analysis type.
 * The global matrix is built only on the first case, through the shared czyMacierzKAktualna flag
 * passed by ref. The linear path reuses the solver's factorization for later cases. The nonlinear
 * path re-solves repeatedly, replaces overloaded elastic springs with fixed ground-reaction
 * forces, and restores the support collection after each case.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Xaml;
using RusztPalowy.Podpora;
using System.Linq;

namespace RusztPalowy.ModelMES
{
  [Serializable]
  public class ManagerMES
  {
    WynikiMES wyniki_MES;
    public MacierzSztywnosciGlobalna MacierzK;
    KreatorModelu Kreator;
    UstrojPalowy UP;
    WektorObciazenGlobalny WektObcGlob;
    Solver Solwer;
    /// <summary>
    /// False until the first case has built MacierzK; both paths set it true once a Solver exists,
    /// so later cases skip rebuilding the matrix.
    /// </summary>
    bool czyMacierzKAktualna;

    public WynikiMES Wyniki_MES
    { get { return wyniki_MES; } set { wyniki_MES = value; } }

    /// <summary>
    /// One Silownia per load case, keyed by case number; Add throws if two cases share a number.
    /// </summary>
    public Dictionary<int, Silownia> KolSilowniDlaPrzypObc { get; set; }

    /// <summary>
    /// All the work runs from the constructor. czyPrzerwanoObl becomes true on a cancel request or
    /// an interrupted matrix build, and the dictionary then holds only the cases finished so far.
    /// </summary>
    public ManagerMES(int setNr, Analiza typAnalizy, KreatorModelu Kreator, ObservableCollection<PrzypadekObc> kolPrzypObc, UstrojPalowy UP,
                      BackgroundWorker worker, bool BCmode, ref bool czyPrzerwanoObl)
    {
      this.Kreator = Kreator;
      this.UP = UP;
      Wyniki_MES = new WynikiMES();
      KolSilowniDlaPrzypObc = new Dictionary<int, Silownia>();

      // Reset so that the first case builds the matrix and creates a new Solver.
      czyMacierzKAktualna = false;
      MacierzK = null;
      WektObcGlob = null;
      Solwer = null;

      WykonajObliczeniaDlaKazdegoPrzypadku(setNr, typAnalizy, kolPrzypObc, worker, BCmode, ref czyPrzerwanoObl);
    }

    void WykonajObliczeniaDlaKazdegoPrzypadku(int setNr, Analiza typAnalizy, ObservableCollection<PrzypadekObc> kolPrzypObc, BackgroundWorker worker, bool BCmode,
                                              ref bool czyPrzerwanoObl)
    {
      // Case numbers whose nonlinear iteration stopped without converging, reported in one message
      // after all cases.
      List<int> resultsReport = new List<int>();

      foreach (var przyp in kolPrzypObc)
      {
        UP.AktualizujOknoObliczen(2, TranslationSource.DDD("calc_caseCalc") + Convert.ToString(przyp.nr));

        WynikiMES.PretyWyniki extractingWyn = default(WynikiMES.PretyWyniki);
        Silownia silownia = null;

        if (typAnalizy == Analiza.liniowa)
        {
          ObliczMES(ref czyMacierzKAktualna, ref MacierzK, extractingWyn, przyp.silka.KolObciazen, przyp.nr, ref silownia, worker,
                    ref czyPrzerwanoObl);
        }
        else
        {
          ObliczMESnieliniowy(setNr, ref czyMacierzKAktualna, ref MacierzK, extractingWyn, przyp.silka.KolObciazen, przyp.nr, BCmode, ref silownia, 
                              worker, ref czyPrzerwanoObl, ref resultsReport);
        }
        // Interruption is checked before storing, so a cancelled case leaves no entry in the
        // dictionary.
        if (czyPrzerwanoObl) { return; } //poza tym now¹ macierz sztywnoœci tworzy siê tylko dla pierwszego przypadku
        KolSilowniDlaPrzypObc.Add(przyp.nr, silownia);

        if (worker.CancellationPending)
        {
          czyPrzerwanoObl = true;
          return;
        }
      }

      if (resultsReport.Count > 0)
      {
        // Example: if cases 3 and 7 fail, the translated text is followed by "3, 7, " with the
        // trailing separator kept; the title carries the set number.
        string msg = TranslationSource.DDD("calc_noConvergence");
        foreach (int item in resultsReport)
        {
          msg = msg + Convert.ToString(item) + ", ";
        }
        MessageBox.Show(msg, TranslationSource.DDD("calc_repInfo") + " " + setNr, MessageBoxButton.OK, MessageBoxImage.Asterisk);
      }

    }

    #region liniowa

    /// <summary>
    /// For the first case, or when no solver exists, a new Solver is made, which applies boundary
    /// conditions and factorizes. Otherwise WykonajObliczenia reuses the stored factorization with
    /// this case's new Silownia and load vector.
    /// </summary>
    void ObliczMES(ref bool czyMacierzAkt, ref MacierzSztywnosciGlobalna macierz, WynikiMES.PretyWyniki wyniki,
                   KolekcjaObciazen kolObc, int IDprzyp, ref Silownia silownia, BackgroundWorker worker, ref bool czyPrzerwanoObl, int i = 0)
    {
      //Nowa Macierz Sztywnosci tylko raz ma byæ obliczana
      if (!czyMacierzAkt)                            //Nowa Macierz Sztywnosci tylko raz ma byæ obliczana
      {
        UP.AktualizujOknoObliczen(3, TranslationSource.DDD("calc_matrixCreation"));
        macierz = new MacierzSztywnosciGlobalna(Kreator, worker, ref czyPrzerwanoObl, true);
        // On interruption the flag stays false and no solver is created.
        if (czyPrzerwanoObl) { return; }
      }

      UP.AktualizujOknoObliczen(3, TranslationSource.DDD("calc_loadsApplying"));
      silownia = new Silownia(Kreator, UP, kolObc, true);
      WektObcGlob = new WektorObciazenGlobalny(Kreator, silownia, macierz);

      if (!czyMacierzAkt || Solwer == null)
      {
        if (worker.CancellationPending) { czyPrzerwanoObl = true; return; }
        UP.AktualizujOknoObliczen(3, TranslationSource.DDD("calc_solving"));

        Solwer = new Solver(macierz, WektObcGlob, silownia, Kreator);
        czyMacierzAkt = true;
      }
      else
      {
        UP.AktualizujOknoObliczen(3, TranslationSource.DDD("calc_givingResults"));
        Solwer.WykonajObliczenia(WektObcGlob, silownia, Kreator);
      }

      UP.AktualizujOknoObliczen(3, TranslationSource.DDD("calc_givingResults"));
      Wyniki_MES.WyznaczWszystkieWynikiPrzypadku(IDprzyp, wyniki, Kreator, macierz, silownia, WektObcGlob, Solwer);

      UP.AktualizujOknoObliczen(3, "");
    }

    #endregion

    #region nieliniowa

    /// <summary>
    /// Solves iteratively. After each solution, reactions at elastic supports are compared with the
    /// ground capacities Rgrx and Rgry. An exceeded horizontal spring is replaced by a concentrated
    /// force equal to the capacity, with the reaction's sign. A pile-tip node under negative Fz
    /// loses its vertical spring. Released springs are marked with stiffness -1, and the loop
    /// re-solves until no support changes.
    /// </summary>
    void ObliczMESnieliniowy(int setNr, ref bool czyMacierzAkt, ref MacierzSztywnosciGlobalna macierz, WynikiMES.PretyWyniki wyniki,
                             KolekcjaObciazen kolObc, int IDprzyp, bool BCmode, ref Silownia silownia, BackgroundWorker worker, ref bool czyPrzerwanoObl,
                             ref List<int> resultsReport, int i = 0)
    {
      //Nowa Macierz Sztywnosci tylko raz ma byæ obliczana
      if (!czyMacierzAkt)                            //Nowa Macierz Sztywnosci tylko raz ma byæ obliczana
      {
        UP.AktualizujOknoObliczen(3, TranslationSource.DDD("calc_matrixCreation"));
        macierz = new MacierzSztywnosciGlobalna(Kreator, worker, ref czyPrzerwanoObl, true);
        if (czyPrzerwanoObl) { return; }
      }

      silownia = new Silownia(Kreator, UP, kolObc, true);
      WektObcGlob = new WektorObciazenGlobalny(Kreator, silownia, macierz);

      if (worker.CancellationPending) { czyPrzerwanoObl = true; return; }
      UP.AktualizujOknoObliczen(3, TranslationSource.DDD("calc_solving"));

      // Unlike the linear path, a new Solver and factorization are created for every case here.
      Solwer = new Solver(macierz, WektObcGlob, silownia, Kreator);
      czyMacierzAkt = true;

      bool changingPropertiesOfSolver = true;
      bool WarnigIumberOfIterationsExcited = false;

      while (changingPropertiesOfSolver)
      {
        changingPropertiesOfSolver = false;

        WynikiMES extractingMESknotsForces = new WynikiMES();
        // Reactions come from a fresh WynikiMES; a null result ends the iteration and marks the
        // case as not converged.
        Dictionary<int, WynikiMES.Reakcje> listOfAllistOfAllReactions = extractingMESknotsForces.ZwrocSameReakcje(Kreator, macierz, silownia, WektObcGlob, Solwer);

        macierz.WprowadzDoMacierzySztywnosciEwentualnaPodatnoscPodparcia(true);
        macierz.WprowadzWarunkiBrzegowe(true);

        if (listOfAllistOfAllReactions == null)
        {
          changingPropertiesOfSolver = false;
          WarnigIumberOfIterationsExcited = true;
          break;
        }

        UkladPali row = UP.pilesSets.ToList().Find(a => a.nr == setNr);
        var temporaryListOfPiles = row.listOfPiles.Values.ToList();

        bool openChangingPropertiesOfSolverX = false;
        bool openChangingPropertiesOfSolverY = false;
        bool openChangingPropertiesOfSolverZ = false;

        // Walks the supports from last to first because sprawdzCzyUsunacPodpore may remove the
        // current one from this list; going backwards keeps the indices of unvisited supports
        // valid.
        for (int i2 = Kreator.KolPodpor.listaPodpor.Count - 1; i2 > -1; i2--)
        {
          Podpora podpora = Kreator.KolPodpor.listaPodpor[i2];

          if (podpora.CzySprezysta)
          {
            WynikiMES.Reakcje wezel_ReakcjeMES = listOfAllistOfAllReactions[podpora.ID];
            // Reactions are rounded to 0.1 before comparison, so 120.04 becomes 120.0 and does not
            // exceed Rgrx = 120.
            double Fx_MES = Math.Round(wezel_ReakcjeMES.Fx, 1);
            double Fy_MES = Math.Round(wezel_ReakcjeMES.Fy, 1);
            double Fz_MES = Math.Round(wezel_ReakcjeMES.Fz, 1);

            Pal temporaryPal = DajPalNaPowstawieWezla(temporaryListOfPiles, podpora.wezel.Nr);
            Pal.kxyzRgrData rData = temporaryPal.knotsKxyzRgrData[podpora.wezel.Nr];
            RzadPali temporaryRow = row.ReturnRowByNr(temporaryPal.rowNr);
            Podpora temporarysupport = temporaryRow.FinalMESsupports[IDprzyp].Idwezla(podpora.wezel.ID);

            #region XY
            //sprawdzenie przebicia w kierunku x i y
            if (Math.Abs(Fx_MES) > rData.Rgrx || (!BCmode && Math.Abs(Fy_MES) > rData.Rgry))
            {
              /*WYMUSZENIE PRZEBICIA I MODYFIKACJE MACIERZY*/
              changingPropertiesOfSolver = true;

              if (Math.Abs(Fx_MES) > rData.Rgrx && !BCmode && Math.Abs(Fy_MES) > rData.Rgry)
              {
                // Example: Fx = -153.4 with Rgrx = 120 gives Fx_task = -120 at the node. Kx = -1
                // then drops the spring, so the ground carries exactly its capacity.
                double Fx_task = wezel_ReakcjeMES.Fx > 0 ? rData.Rgrx : -rData.Rgrx;
                double Fy_task = wezel_ReakcjeMES.Fy > 0 ? rData.Rgry : -rData.Rgry;

                silownia.DodajSileSkupionaDoWezla(Fx_task, Fy_task, 0.0, podpora.wezel.ID, podpora.wezel.Nr);
                // The new force is the last one in the list; it is flagged as a ground reaction
                // and also added to ZadaneObc.
                silownia.KolObciazen.listaSilSkupionych.Last().czyReakcjaGruntu = true;

                silownia.ZadaneObc.listaSilSkupionych.Add(silownia.KolObciazen.listaSilSkupionych.Last());

                // The release is written both to the model support and to the row's
                // FinalMESsupports copy for this case.
                podpora.Kx = -1;
                podpora.Ky = -1;
                temporarysupport.Kx = -1;
                temporarysupport.Ky = -1;
                sprawdzCzyUsunacPodpore(podpora, temporarysupport, temporaryPal, Kreator, temporaryRow, IDprzyp);
              }
              else if (Math.Abs(Fx_MES) > rData.Rgrx)
              {
                double Fx_task = Fx_MES > 0 ? rData.Rgrx : -rData.Rgrx;

                silownia.DodajSileSkupionaDoWezla(Fx_task, 0.0, 0.0, podpora.wezel.ID, podpora.wezel.Nr);
                silownia.KolObciazen.listaSilSkupionych.Last().czyReakcjaGruntu = true;

                silownia.ZadaneObc.listaSilSkupionych.Add(silownia.KolObciazen.listaSilSkupionych.Last());

                podpora.Kx = -1;
                temporarysupport.Kx = -1;
                sprawdzCzyUsunacPodpore(podpora, temporarysupport, temporaryPal, Kreator, temporaryRow, IDprzyp);
              }
              else
              {
                double Fy_task = Fy_MES > 0 ? rData.Rgry : -rData.Rgry;

                silownia.DodajSileSkupionaDoWezla(0.0, Fy_task, 0.0, podpora.wezel.ID, podpora.wezel.Nr);
                silownia.KolObciazen.listaSilSkupionych.Last().czyReakcjaGruntu = true;

                silownia.ZadaneObc.listaSilSkupionych.Add(silownia.KolObciazen.listaSilSkupionych.Last());

                podpora.Ky = -1;
                temporarysupport.Ky = -1;
                sprawdzCzyUsunacPodpore(podpora, temporarysupport, temporaryPal, Kreator, temporaryRow, IDprzyp);
              }
            }
            #endregion

            #region Z
            // Only the pile's last node in listaWezlow3D is checked in Z; a negative rounded Fz
            // there releases the vertical spring.
            if (temporaryPal.MESknots.listaWezlow3D.Last().ID == podpora.wezel.ID)
            {
              if (Fz_MES < 0)
              {
                changingPropertiesOfSolver = true;
                podpora.Kz = -1;
                temporarysupport.Kz = -1;
                sprawdzCzyUsunacPodpore(podpora, temporarysupport, temporaryPal, Kreator, temporaryRow, IDprzyp, true);
              }
            }
            #endregion
          }
        }

        // Any() is false when every remaining support has that direction released, or when no
        // supports remain.
        openChangingPropertiesOfSolverX = (Kreator.KolPodpor.listaPodpor.Any(a => a.Kx != -1));
        openChangingPropertiesOfSolverY = (Kreator.KolPodpor.listaPodpor.Any(a => a.Ky != -1));
        openChangingPropertiesOfSolverZ = (Kreator.KolPodpor.listaPodpor.Any(a => a.Kz != -1));

        // In BCmode y is not checked. A direction left without springs ends the case with a
        // warning, even if supports changed in this pass.
        if (!BCmode)
        {
          if (!openChangingPropertiesOfSolverX || !openChangingPropertiesOfSolverY || !openChangingPropertiesOfSolverZ)
          {
            changingPropertiesOfSolver = false;
            WarnigIumberOfIterationsExcited = true;
          }
        }
        else
        {
          if (!openChangingPropertiesOfSolverX || !openChangingPropertiesOfSolverZ)
          {
            changingPropertiesOfSolver = false;
            WarnigIumberOfIterationsExcited = true;
          }
        }

        // The load vector is rebuilt with the added forces, and a new Solver reapplies boundary
        // conditions and refactorizes.
        if (changingPropertiesOfSolver)
        {
          WektObcGlob = new WektorObciazenGlobalny(Kreator, silownia, macierz);

          UP.AktualizujOknoObliczen(3, TranslationSource.DDD("calc_solving"));
          Solwer = new Solver(macierz, WektObcGlob, silownia, Kreator);
        }

      }

      // Converged cases get full results; otherwise an empty results structure is made and the
      // case number is kept for the summary message.
      if (!WarnigIumberOfIterationsExcited)
      {

        UP.AktualizujOknoObliczen(3, TranslationSource.DDD("calc_givingResults"));
        Wyniki_MES.WyznaczWszystkieWynikiPrzypadku(IDprzyp, wyniki, Kreator, macierz, silownia, WektObcGlob, Solwer);

        UP.AktualizujOknoObliczen(3, "");
      }
      else
      {
        Wyniki_MES.UtworzPustaStruktureWynikow(IDprzyp, wyniki);
        resultsReport.Add(IDprzyp);
      }

      //przywracanie mo¿liwoœci deaktywacji usuniêtych podpór z powodu przekroczenia osiowej dla nastêpnego przypadku
      Kreator.KolPodpor = (KolekcjaPodpor)FO.DeepClone(Kreator.KolPodpor_kopia);
    }

    /// <summary>
    /// Removes the support from both lists only when both Kx and Ky are released. The pile's last
    /// node is kept unless the call comes from the Z check with KzDeleted true.
    /// </summary>
    void sprawdzCzyUsunacPodpore(Podpora podpora, Podpora podpRow, Pal palTemp, KreatorModelu Kreator, RzadPali row, int IDprzyp, bool KzDeleted = false)
    {
      if (podpora.Kx == -1 && podpora.Ky == -1)
      {
        if (!(podpora.wezel.Nr == palTemp.MESknots.listaWezlow3D.Last().Nr) | KzDeleted)
        {
          Kreator.KolPodpor.listaPodpor.Remove(podpora);
          row.FinalMESsupports[IDprzyp].listaPodpor.Remove(podpRow);
        }
      }
    }

    /// <summary>
    /// Returns true when the load sum is zero, or when |load| minus |reaction| is at most 1% of
    /// |load|. Example: load 1000 with reaction 985 gives 15 &gt; 10, so false; reaction 995 gives
    /// 5, so true; a reaction larger than the load always passes.
    /// </summary>
    bool CzyPoprawneReakcjeFz(double sumaReaFz, double sumaObcKierZ)
    {
      bool wwa = false;

      double dok = Math.Abs(0.01 * sumaObcKierZ);

      if (sumaObcKierZ != 0)
      {
        if (Math.Abs(sumaObcKierZ) - Math.Abs(sumaReaFz) <= dok)
        {
          wwa = true;
        }
        else
        {
          wwa = false;
        }
      }
      else
      {
        wwa = true;
      }

      return wwa;
    }

    /// <summary>
    /// Returns the first pile whose node list has a node numbered nrWezla, or null if there is
    /// none.
    /// </summary>
    Pal DajPalNaPowstawieWezla(List<Pal> listaPali, int nrWezla)
    {
      foreach (var pal in listaPali)
      {
        if (pal.MESknots.listaWezlow3D.Find(a => a.Nr == nrWezla) != null)
        { return pal; }
      }
      return null;
    }

    #endregion
  }
}
