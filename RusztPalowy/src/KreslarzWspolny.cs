/*
 * Redraws the canvas for the page selected by the navigator. Each Rysuj call first hands the
 * shared object collection the canvas, then asks the pile system for the drawing data of that
 * page, merging the plate drawing with piles or loads where needed. The result goes to the
 * inherited DodajObiektyNaCanvas, which fills the same collection again, so the collection carries
 * what was drawn from one call to the next.
 */
using LC_CDM;
using LC_Szkicowniki;
using RusztPalowy.MainWindowPages;
using RusztPalowy.Podpora;
using System.Windows;
using System.Windows.Controls;

namespace RusztPalowy
{
    //=================================================================
    // Klasa zawiera obiektowy kreslarz dla różnych szkicowników.
    // Szkicownik na LC wymaga specjalnych elementów graficznych, zatem
    // stworzono dodatkową klasę
    //=================================================================
    class KreslarzWspolny : Kreslarz2D
    {
        /// <summary>
        /// Drawing data from the latest call, kept between calls.
        /// </summary>
        private ElementyDoNarysowania ElemDoNar1;
        private ElementyDoNarysowania ElemDoNar2;
        private ElementyDoNarysowania ElemDoNar3;
        /// <summary>
        /// Shared between calls so the objects drawn last time can be reached before the next
        /// redraw.
        /// </summary>
        public CDMKolekcjaObiektowNarysowanych kolekcjaObjNaCanvas = new CDMKolekcjaObiektowNarysowanych();
        
        public KreslarzWspolny()
        {
            ElemDoNar1 = null;
            ElemDoNar2 = null;
            ElemDoNar3 = null;
        }
        // Rysuje - ogólna metoda rysowania wywoływana przez obiekt
        public void Rysuj(Window myWindow, Canvas myCanvas, Nawigator nawigator, 
            UstrojPalowy UP, TBEventHandlers TBNaCanvasHandler, Opcje opcje, bool przerysujCalosc)
        {
            // Must be set before DodajObiektyNaCanvas so editable labels get their click handler.
            this.TBNaCanvasHandler = TBNaCanvasHandler;
            this.kolekcjaObjNaCanvas.Usun(myCanvas);
            // Actual sizes are truncated to int and are 0 before the canvas has been laid out.
            int heightCanwas = (int)myCanvas.ActualHeight;
            int widthCanvas = (int)myCanvas.ActualWidth;


            ElementyDoNarysowania tmp = null;
            // For a navigator value without a case, tmp stays null and nothing new is drawn,
            // although the collection was already handed the canvas above.
            switch (nawigator)
            {
                case Nawigator.PlytaFund:
                    {
                        // The plate alone is requested in metres, while the pile and load pages
                        // use millimetres.
                        ElemDoNar1 = UP.fundPlate.DajElemDoNarysowFund(heightCanwas, widthCanvas, Jednostki.kN, Skala.metry, nawigator);
                        tmp = ElemDoNar1;
                        break;
                    }
                case Nawigator.UkladyPali:
                    {
                        ElemDoNar1 = UP.fundPlate.DajElemDoNarysowFund(heightCanwas, widthCanvas, Jednostki.kN, Skala.milimetry, nawigator);
                        ElemDoNar2 = UP.DrawPiles(heightCanwas, widthCanvas, Jednostki.kN, Skala.milimetry, nawigator);
                        // The two descriptions are combined with ElementyDoNarysowania's +
                        // operator into one set passed to the drawing step.
                        tmp = ElemDoNar1 + ElemDoNar2;
                        break;
                    }
                case Nawigator.Obciazenia:
                    {
                        ElemDoNar1 = UP.fundPlate.DajElemDoNarysowFund(heightCanwas, widthCanvas, Jednostki.kN, Skala.milimetry, nawigator);
                        ElemDoNar2 = UP.ManPO.DajElemDoNarysowObc(heightCanwas, widthCanvas, Jednostki.kN, Skala.milimetry, nawigator);
                        tmp = ElemDoNar1 + ElemDoNar2;
                        break;
                    }
            }
            DodajObiektyNaCanvas(kolekcjaObjNaCanvas, tmp, myCanvas, myWindow);
        }
    }
}
