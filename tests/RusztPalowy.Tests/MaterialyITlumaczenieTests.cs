/*
 * Two xUnit tests that change process-wide culture settings and restore them in finally blocks.
 * The first loads the material tables under Polish culture, then checks raw table values, derived
 * design values, the aggregate-dependent Ecm and the age-dependent strength recalculation. The
 * second switches the shared translation source between Polish and English and checks the lookups
 * and the change notification.
 */
using System;
using System.Globalization;
using System.Threading;
using Xunit;

namespace RusztPalowy.Tests
{
    public class MaterialyITlumaczenieTests
    {
        [Fact]
        public void Wczytanie_tablic_materialowych_daje_wartosci_normowe()
        {
            // Polski separator dziesiętny (przecinek) nie może zmienić odczytu tablic.
            CultureInfo poprzednia = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pl-PL");
            // The load must run before the EC_Beton and EC_StalZbroj lookups below, which read the
            // tables it fills; try/finally restores the culture even if loading throws.
            try { ParametryMaterialowe.PobierzDaneZewnetrzne(); }
            finally { Thread.CurrentThread.CurrentCulture = poprzednia; }

            var c30 = ParametryMaterialowe.EC_Beton["C30/37"];
            Assert.Equal(30, c30.fck);          // MPa
            Assert.Equal(2.9, c30.fctm);        // MPa
            Assert.Equal(33000, c30.Ecm);       // MPa
            Assert.Equal(0.0035, c30.eps_cu2);
            Assert.Equal(1.4, c30.gammaC_sytTrwPrzej);
            var rb500 = ParametryMaterialowe.EC_StalZbroj["(A) RB500"];
            Assert.Equal(500, rb500.fyk);
            Assert.Equal(200000, rb500.Es);
            Assert.Equal(1.15, rb500.gammaS_sytTrwPrzej);

            // Wartości obliczeniowe z tablic: fcd = αcc·fck/γC, Ecm dla kruszywa bazaltowego +20% (EC2 3.1.3(2)), fyd = fyk/γS.
            var beton = new EC_Beton { klasaBetonu = "C30/37" };
            // 0.85·30/1.4 ≈ 18.214 MPa, compared to 9 decimal places.
            Assert.Equal(0.85 * 30 / 1.4, beton.fcd_sytTrwPrzej, 9);
            // A new instance uses the default aggregate, which gives the +20% value: 1.2·33000 =
            // 39600 MPa.
            Assert.Equal(1.2 * 33000, beton.Ecm, 6);
            beton.aggregateIndex = (int)Kruszywo.kwarcyt;
            Assert.Equal(33000, beton.Ecm, 6);
            Assert.Equal(500 / 1.15, new EC_StalZbroj().fyd_sytTrwPrzej, 9);

            // EC2 3.1.2(6): βcc(t) = exp(s·(1 − √(28/t))), s = 0,20 dla cementu R, 0,38 dla S; fcm(C30/37) = 38 MPa.
            var mlody = new EC_Beton { klasaBetonu = "C30/37", aktualnaKlasaCementu = "R" };
            // At t = 7, √(28/7) = 2, so βcc = exp(−s); with s = 0.20 this gives 38·e^−0.2 ≈ 31.11
            // MPa.
            mlody.PrzeliczParametryZUwagiNaCzas(7);
            Assert.Equal(38 * Math.Exp(-0.2), mlody.fcm, 9);
            // The age-adjusted fck is fcm − 8, about 23.11 MPa.
            Assert.Equal(38 * Math.Exp(-0.2) - 8, mlody.fck, 9);
            mlody.aktualnaKlasaCementu = "S";
            mlody.PrzeliczParametryZUwagiNaCzas(7);
            // With s = 0.38 this gives 38·e^−0.38 ≈ 25.99 MPa.
            Assert.Equal(38 * Math.Exp(-0.38), mlody.fcm, 9);

            // Od 28 dni fck(t) = fck z tablicy (EC2 3.1.2(5)), także po wcześniejszym przeliczeniu dla 7 dni.
            mlody.PrzeliczParametryZUwagiNaCzas(28);
            Assert.Equal(30, mlody.fck, 9);
            Assert.Equal(0.85 * 30 / 1.4, mlody.fcd_sytTrwPrzej, 9);
        }

        [Fact]
        public void Tlumaczenie_daje_tekst_polski_a_po_zmianie_kultury_angielski()
        {
            // Instance is shared across tests, so its culture is saved here and restored in
            // finally.
            TranslationSource ts = TranslationSource.Instance;
            CultureInfo poprzednia = ts.CurrentCulture;
            string zmiana = null;
            System.ComponentModel.PropertyChangedEventHandler h = (s, e) => zmiana = e.PropertyName;
            try
            {
                ts.CurrentCulture = new CultureInfo("pl-PL");
                Assert.Equal("Odległość pierwszego pala X0 nie może być mniejsza od połowy wymiaru przekroju pala.",
                    TranslationSource.DDD("c_allocateErrorX0"));

                // The handler is attached only after switching to pl-PL, so zmiana records just
                // the switch to English.
                ts.PropertyChanged += h;
                ts.CurrentCulture = new CultureInfo("en");
                Assert.Equal("", zmiana);   // pusta nazwa: wszystkie powiązania {local:Loc} odświeżają tekst
                Assert.Equal("Data import", ts["fo_dataImport"]);
                Assert.Equal("Data import", TranslationSource.DDD("fo_dataImport"));
            }
            finally
            {
                // Detaching first keeps the lambda off the shared instance before the culture is
                // restored.
                ts.PropertyChanged -= h;
                ts.CurrentCulture = poprzednia;
            }
        }
    }
}
