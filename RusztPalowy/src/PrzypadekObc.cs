/*
 * Represents a numbered, named load case that holds ZestawSil force sets and turns them into model
 * loads. Setting nr or name raises PropertyChanged and rebuilds nr_name as nr, an underscore and
 * name. Each AddLoads_ method stores a new Silownia built on the given KreatorModelu in silka,
 * then walks the force sets. It adds point, surface, line or moment loads placed from the corner
 * points of foundation outlines, or, in AddLoads_BC, from nodes and bars found through the Kreator
 * and the first pile.
 */
using LC_CDM;
using RusztPalowy.ModelMES;
using System.Collections.Generic;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace RusztPalowy
{
    [Serializable]
    public class PrzypadekObc : INotifyPropertyChanged
    {
        #region fields
        private int _nr;
        private string _name;
        private string _nr_name;
        private bool _isActive;
        private ObservableCollection<ZestawSil> _Forces;
        /// <summary>
        /// When both edge lengths are at or below these limits, AddLoads_cog applies point loads at
        /// cog instead of spreading them over the outline.
        /// </summary>
        private const double pointLoadB_border = 0.2;
        private const double pointLoadH_border = 0.2;
        #endregion
        #region properties

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter notifies under its
        /// own name without passing a string.
        /// </summary>
        private void NotifyChange([System.Runtime.CompilerServices.CallerMemberName]
                                       string propertyChange = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyChange));
        }
        public int nr
        {
            get => _nr;
            set
            {
                this._nr = value;
                NotifyChange();
                // nr_name is rebuilt whenever nr or name changes: nr 3 with name "A" gives "3_A",
                // and a null name gives "3_".
                nr_name = Convert.ToString(nr) + "_" + name;
            }

        }
        public string name
        {
            get => _name;
            set
            {
                this._name = value;
                NotifyChange();
                nr_name = Convert.ToString(nr) + "_" + name;
            }
        }
        public string nr_name
        {
            get => _nr_name;
            set
            {
                this._nr_name = value;
                NotifyChange();
            }
        }
        public bool isActive
        {
            get => _isActive;
            set
            {
                this._isActive = value;
                NotifyChange();
            }
        }
        /// <summary>
        /// The setter raises no PropertyChanged, so bindings see additions and removals inside the
        /// collection but not a swap of the whole collection.
        /// </summary>
        public ObservableCollection<ZestawSil> Forces
        {
            get => _Forces;
            set
            {
                this._Forces = value;
            }
        }
        /// <summary>
        /// Every AddLoads_ call replaces it, so it holds only the loads from the most recent call.
        /// </summary>
        public Silownia silka { get; set; }
        #endregion
        /// <summary>
        /// The delegate is not serialized, so a deserialized instance has a null event; the ?. in
        /// NotifyChange tolerates that.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        /// <summary>
        /// Neither the nr nor the name setter runs here, so nr_name stays null until one of them is
        /// set.
        /// </summary>
        public PrzypadekObc()
        {
            Forces = new ObservableCollection<ZestawSil>();
            isActive = true;
        }
        /// <summary>
        /// Fills Forces with nrOfSets all-zero force sets; a count of zero or less leaves it empty.
        /// </summary>
        public PrzypadekObc(int nr, string name, int nrOfSets)
        {
            this.nr = nr;
            this.name = name;
            Forces = new ObservableCollection<ZestawSil>();
            for (int u = 0; u < nrOfSets; u++)
            {
                ZestawSil zs = new ZestawSil();
                Forces.Add(zs);
            }
            isActive = true;
        }
        /// <summary>
        /// Creates a single force set from Hx, N and My, with Mx and Hy at zero.
        /// </summary>
        public PrzypadekObc(int nr, string name, double Hx, double N, double My)
        {
            this.nr = nr;
            this.name = name;
            Forces = new ObservableCollection<ZestawSil>();
            ZestawSil zesw = new ZestawSil(Hx, N, My);
            Forces.Add(zesw);
            isActive = true;
        }
        /// <summary>
        /// nadaje obciążenia silownia na podstawie składowych sił i momentów pochodzących z fundamentu typu cog
        /// </summary>
        /// <param name="kp"></param>
        /// <param name="cog"></param>
        public void AddLoads_cog(KreatorModelu Kreator, CDMKolekcjaPunktow kp, CDMPunkt cog, double angle, double B, double H)
        {
            // A fresh Silownia drops any loads built by an earlier call.
            silka = new Silownia(Kreator);
            // Example: B 0.2 with H 0.15 takes the point branch, while B 0.3 with any H takes the
            // distributed branch.
            if (B <= pointLoadB_border && H <= pointLoadH_border)
            {
                //założenie że ławy o wymiarach krawędziowych nie większych niż 0.2 traktowane są tak jakby to były punkty, wprowadzamy siły skupione
                foreach (var a in Forces)
                {
                    // N, Hx and Hy go in as one point force at cog whenever any of them is
                    // non-zero.
                    if (a.N != 0 || a.Hx != 0 || a.Hy != 0) silka.DodajSileSkupionaPoWspolrzednych(cog.X, cog.Y, a.Hx, a.Hy, a.N);
                    if (a.Mx != 0)
                    {
                        // Both moment calls here pass grid counts of 1 and 1; Mx passes H before
                        // B, and My passes B before H.
                        silka.DodajMomentSkupionyNaPowierzchniWFormieSilSkupionych(cog.X, cog.Y, Skladowa.X, angle, a.Mx, H, B, 1, 1);
                    }
                    if (a.My != 0)
                    {
                        silka.DodajMomentSkupionyNaPowierzchniWFormieSilSkupionych(cog.X, cog.Y, Skladowa.Y, angle, a.My, B, H, 1, 1);
                    }
                }
            }
            else
            {
                CDMPunkt pkt1, pkt2, pkt3, pkt4;
                // The outline must hold at least four points, read as corners pkt1 to pkt4; fewer
                // points make the indexing throw.
                pkt1 = kp.listaPkt[0];
                pkt2 = kp.listaPkt[1];
                pkt3 = kp.listaPkt[2];
                pkt4 = kp.listaPkt[3];
                var powierzchnia = B * H;
                foreach (var a in Forces)
                {
                    if (a.N != 0) //przyjmujemy że siła normalna jest ściskająca, i będzie pochodziła od dolnych warstw podłoża
                    {
                        // N is treated as compressive and spread as uniform pressure over B times
                        // H, rounded to two decimals: N 10 over 1.5 by 2 gives 10 / 3 = 3.33.
                        var naprezenie = Math.Round(a.N / powierzchnia, 2);
                        silka.DodajSilePowierzchniowaPoWspolrzednych(pkt1, pkt2, pkt3, pkt4, 0, 0, naprezenie, 0);
                    }
                    if (a.Hy != 0)
                    {
                        // Hy becomes a line load per unit of B, turned by angle, running between
                        // the points CDM.Symetria derives from edges pkt1-pkt2 and pkt4-pkt3: Hy
                        // 12 with B 4 gives 3.
                        CDMPunkt rec1 = CDM.Symetria(pkt1, pkt2), rec2 = CDM.Symetria(pkt4, pkt3);
                        var silapow = Math.Round(a.Hy / B, 2);
                        silka.DodajSileRozlozonaLiniowaPoWspolrzednych(rec1.X, rec1.Y, rec2.X, rec2.Y,
                            0, silapow, 0, angle);
                    }
                    if (a.Hx != 0)
                    {
                        // Hx uses the other pair of edges and is divided by H, with the line
                        // running from the pkt1-pkt4 point to the pkt2-pkt3 point.
                        CDMPunkt rec1 = CDM.Symetria(pkt2, pkt3), rec2 = CDM.Symetria(pkt1, pkt4);
                        double silapow = (Math.Round(a.Hx / H, 2));
                        silka.DodajSileRozlozonaLiniowaPoWspolrzednych(rec2.X, rec2.Y, rec1.X, rec1.Y, silapow, 0, 0, angle);
                    }
                    if (a.Mx != 0)
                    {
                        // Grid counts come from 0.5 steps: H 1.2 and B 2.0 give szer_fund 2 and
                        // dl_fund 5. An H below 0.5 truncates to 0 and is raised to 1.
                        var szer_fund = (int)(H / 0.5);
                        var dl_fund = (int)(B / 0.5) + 1;
                        if (szer_fund == 0) szer_fund = 1;
                        silka.DodajMomentSkupionyNaPowierzchniWFormieSilSkupionych(cog.X, cog.Y, Skladowa.X, angle, a.Mx, H, B, szer_fund, dl_fund);
                    }
                    if (a.My != 0)
                    {
                        // For My, the plus one moves to the H count and the minimum of 1 moves to
                        // the B count: B 0.4 and H 1.0 give dl_fund 1 and szer_fund 3.
                        var dl_fund = (int)(B / 0.5);
                        var szer_fund = (int)(H / 0.5) + 1;
                        if (dl_fund == 0) dl_fund = 1;
                        silka.DodajMomentSkupionyNaPowierzchniWFormieSilSkupionych(cog.X, cog.Y, Skladowa.Y, angle, a.My, B, H, dl_fund, szer_fund);
                    }
                };
            }
        }
        /// <summary>
        /// Only N, Mx and Hy of each set produce loads here, all with angle 0. N is divided by B
        /// alone. Mx is placed at the point CDM.Symetria gives for pkt2 and pkt4. Hy is passed as
        /// the line load value without any division.
        /// </summary>
        public void AddLoads_korp(KreatorModelu Kreator, CDMKolekcjaPunktow kp, double B, double H)
        {
            silka = new Silownia(Kreator);
            CDMPunkt pkt1, pkt2, pkt3, pkt4;
            pkt1 = kp.listaPkt[0];
            pkt2 = kp.listaPkt[1];
            pkt3 = kp.listaPkt[2];
            pkt4 = kp.listaPkt[3];
            foreach (var a in Forces)
            {
                if (a.N != 0) //przyjmujemy że siła normalna jest ściskająca, i będzie pochodziła od dolnych warstw podłoża
                {
                    // Example: N 50 with B 2 gives 25.
                    var naprezenie = Math.Round(a.N / (B), 2);
                    silka.DodajSilePowierzchniowaPoWspolrzednych(pkt1, pkt2, pkt3, pkt4, 0, 0, naprezenie, 0);
                }
                if (a.Mx != 0)
                {
                    CDMPunkt rec1 = CDM.Symetria(pkt2, pkt4);
                    // These grid counts match the Mx case in AddLoads_cog.
                    int dl_fund = (int)(B / 0.5) + 1;
                    int szer_fund = (int)(H / 0.5);
                    if (szer_fund == 0) szer_fund = 1;
                    silka.DodajMomentSkupionyNaPowierzchniWFormieSilSkupionych(rec1.X, rec1.Y, Skladowa.X, 0, a.Mx, H, B, szer_fund, dl_fund);
                }
                if (a.Hy != 0)
                {
                    CDMPunkt rec1 = CDM.Symetria(pkt1, pkt2), rec2 = CDM.Symetria(pkt4, pkt3);
                    var silapow = (a.Hy);
                    silka.DodajSileRozlozonaLiniowaPoWspolrzednych(rec1.X, rec1.Y, rec2.X, rec2.Y,
                        0, silapow, 0, 0);
                }
            };
        }
        /// <summary>
        /// Outline k is loaded with force set k, so Forces needs at least kpList.Count sets or the
        /// indexing throws, and any extra sets go unused. Every load uses angle 0, and N, Mx, My,
        /// Hx and Hy follow the same formulas as the distributed branch of AddLoads_cog.
        /// </summary>
        public void AddLoads_pilars(KreatorModelu Kreator, List<CDMKolekcjaPunktow> kpList, double B, double H)
        {
            silka = new Silownia(Kreator);
            for (var k = 0; k < kpList.Count; k++)
            {
                // This local Forces shadows the property and holds a single ZestawSil.
                var Forces = this.Forces[k];
                var kp = kpList[k];
                CDMPunkt pkt1, pkt2, pkt3, pkt4;
                pkt1 = kp.listaPkt[0];
                pkt2 = kp.listaPkt[1];
                pkt3 = kp.listaPkt[2];
                pkt4 = kp.listaPkt[3];
                // The moment origin comes from CDM.Symetria of the diagonal corners pkt1 and pkt3.
                CDMPunkt cog = CDM.Symetria(pkt1, pkt3);
                if (Forces.N != 0) //przyjmujemy że siła normalna jest ściskająca, i będzie pochodziła od dolnych warstw podłoża
                {
                    Double powierzchnia = B * H;
                    var naprezenie = Math.Round(Forces.N / powierzchnia, 2);
                    silka.DodajSilePowierzchniowaPoWspolrzednych(pkt1, pkt2, pkt3, pkt4, 0, 0, naprezenie, 0);
                }
                if (Forces.Mx != 0)
                {

                    var szer_fund = (int)(H / 0.5);
                    var dl_fund = (int)(B / 0.5) + 1;
                    if (szer_fund == 0) szer_fund = 1;
                    silka.DodajMomentSkupionyNaPowierzchniWFormieSilSkupionych(cog.X, cog.Y, Skladowa.X,0, Forces.Mx, H, B, szer_fund, dl_fund);
                }
                if (Forces.My != 0)
                {
                    var dl_fund = (int)(B / 0.5);
                    var szer_fund = (int)(H / 0.5) + 1;
                    if (dl_fund == 0) dl_fund = 1;
                    silka.DodajMomentSkupionyNaPowierzchniWFormieSilSkupionych(cog.X, cog.Y, Skladowa.Y, 0, Forces.My, B, H, dl_fund, szer_fund);
                }
                if (Forces.Hx != 0)
                {
                    CDMPunkt rec1 = CDM.Symetria(pkt2, pkt3), rec2 = CDM.Symetria(pkt1, pkt4);
                    double silapow = Math.Round(Forces.Hx / H, 2);
                    silka.DodajSileRozlozonaLiniowaPoWspolrzednych(rec2.X, rec2.Y, rec1.X, rec1.Y, silapow, 0, 0, 0);
                }
                if (Forces.Hy != 0)
                {
                    CDMPunkt rec1 = CDM.Symetria(pkt1, pkt2), rec2 = CDM.Symetria(pkt4, pkt3);
                    var silapow = Math.Round(Forces.Hy / B, 2);
                    silka.DodajSileRozlozonaLiniowaPoWspolrzednych(rec1.X, rec1.Y, rec2.X, rec2.Y,
                        0, silapow, 0, 0);
                }
            }
        }
        /// <summary>
        /// The row at index 1 of KolPretowKonstrPodlFundWRzedach carries the vertical loads.
        /// BCdata.loadWidth, rounded to three decimals, chooses the layout: 0 gives point loads at
        /// the middle node, 1 spreads N and My over the whole row, and any other value spreads them
        /// over that fraction of the row, centred.
        /// </summary>
        public void AddLoads_BC(KreatorModelu Kreator, RusztPalowy.Podpora.Pal firstPile, BestCADdata BCdata)
        {
            silka = new RusztPalowy.ModelMES.Silownia(Kreator);
            // Looked up once, before the loop; every set's point loads land on this node.
            int mid = Kreator.GiveMidKnotInFund_BC();
            foreach (var zestawSil in Forces)
            {
                // Hx goes to the middle node as a point force whatever loadWidth is.
                if (zestawSil.Hx != 0)
                    silka.DodajSileSkupionaDoWezla(zestawSil.Hx, 0, 0, 0, mid);


                // The rounding makes 0.0004 count as 0 and 0.9996 count as 1.
                if (Math.Round(BCdata.loadWidth, 3) == 0)
                {
                    if (zestawSil.My != 0) silka.DodajMomentSkupionyDoWezla(0, zestawSil.My, 0, 0, mid);

                    if (zestawSil.N != 0)
                        silka.DodajSileSkupionaDoWezla(0, 0, zestawSil.N, 0, mid);
                }
                else if (Math.Round(BCdata.loadWidth, 3) == 1)
                {
                    // The load starts at lenX, the row's start X rounded to three decimals, and
                    // runs for sumLen, the span from the first bar's start to the last bar's end.
                    // A first start at 0.5 and a last end at 10.5 give sumLen 10.
                    var firstBar = Kreator.KolPretowKonstrPodlFundWRzedach[1].listaPretow3D[0];
                    var lenX = Math.Round(firstBar.Wi.pkt.X, 3);
                    var lastKnotX = Kreator.KolPretowKonstrPodlFundWRzedach[1].listaPretow3D.Last().Wj.pkt.X;
                    double sumLen = lastKnotX - Kreator.KolPretowKonstrPodlFundWRzedach[1].listaPretow3D[0].Wi.pkt.X;
                    if (zestawSil.My != 0)
                        silka.DodajMomentRozlozonyLiniowyDoKonkretnejBelkiPod(firstBar.Nr, ObcUklad.glob,
                            0, zestawSil.My, 0, lenX, sumLen, 0.5);
                    // N per unit length, so N 200 over sumLen 10 gives 20; it is computed for
                    // every set but applied only when N is non-zero.
                    double valueX = Math.Round(zestawSil.N / sumLen, 2);
                    if (zestawSil.N != 0)
                        silka.DodajSileRozlozonaLiniowaDoKonkretnejBelkiPodPop(ObcUklad.glob, false, 0, 0,
                            valueX, firstBar.Nr, lenX, Math.Round(lenX + sumLen, 3), false);
                }
                else
                {
                    // Same row geometry as the full-width case.
                    var firstBar = Kreator.KolPretowKonstrPodlFundWRzedach[1].listaPretow3D[0];
                    var lastKnotX = Kreator.KolPretowKonstrPodlFundWRzedach[1].listaPretow3D.Last().Wj.pkt.X;
                    double sumLen = lastKnotX - Kreator.KolPretowKonstrPodlFundWRzedach[1].listaPretow3D[0].Wi.pkt.X;
                    double len = BCdata.loadWidth * sumLen;
                    // Centres the loaded stretch. For example sumLen = 10 and loadWidth = 0.4 give
                    // len = 4 and a start 3 past the row's first node.
                    double lenX = firstBar.Wi.pkt.X + 0.5 * (sumLen - len);
                    if (zestawSil.My != 0)
                        silka.DodajMomentRozlozonyLiniowyDoKonkretnejBelkiPod(firstBar.Nr, ObcUklad.glob,
                            0, zestawSil.My, 0, lenX, len, 0.5);
                    // The line value rises as the width shrinks: N 200 over len 4 gives 50.
                    double valueX = Math.Round(zestawSil.N / len, 2);
                    if (zestawSil.N != 0)
                        silka.DodajSileRozlozonaLiniowaDoKonkretnejBelkiPodPop(ObcUklad.glob, false, 0, 0,
                            valueX, firstBar.Nr, lenX, Math.Round(lenX + len, 3), false);
                }
                // Loads the first pile from its top down to lastPileLoadLenght, measured along the
                // pile by dividing the depth by |cos alfaY|, with alfaY converted from degrees.
                if (BCdata.lastPileLoadLenght != 0 && BCdata.lastPileLoadValue != 0)
                {
                    var cosa = Math.Abs(Math.Cos(firstPile.alfaY * Math.PI / 180));
                    // Keeps the division below defined when the cosine is exactly 0.
                    if (cosa == 0) cosa = 1;
                    // Bars are visited in list order, and the first bar that starts beyond the
                    // length ends the loop. With alfaY 0 and length 3, bars starting at Z 0, -1
                    // and -2 are loaded, and a bar starting at -3 stops the loop. The block sits
                    // inside the force-set loop, so it runs once per set.
                    foreach (var bar in firstPile.MESbars.listaPretow3D)
                    {
                        if (Math.Abs(bar.Wi.pkt.Z / cosa) < BCdata.lastPileLoadLenght)
                        {
                            silka.DodajSileRozlozonaLiniowaDoCalegoPreta(ObcUklad.glob, false, BCdata.lastPileLoadValue, 0, 0, bar.ID);
                        }
                        else break;
                    }
                }
            }
        }
    }
}
