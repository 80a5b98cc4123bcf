/*
 * Holds the inputs of a skewed outline with two optional side chambers (heights, length, width,
 * angle and chamber sizes), checks them for data binding, and turns them into the point collection
 * kp that DajElemDoNarysowFund draws with dimensions. Each setter writes its value and raises
 * PropertyChanged. Once firstStart is false, a setter also raises InformMWDataChanged(false,
 * false) before the change and (true, true) after it, and most setters rebuild kp through
 * DesignateKpFund2D. Constructors and both import methods assign fields while firstStart is true,
 * so these side effects are skipped, then build kp once. Per-set dictionaries of bars, nodes and
 * supports are kept aligned by PopulateMESdictionaries and reset on import.
 */
using LC_CDM;
using LC_Szkicowniki;
using RusztPalowy.BAkonektor;
using RusztPalowy.ModelMES;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace RusztPalowy.Podpora
{
    [Serializable]
    public class PlytaFund : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// NonSerialized on the backing fields keeps subscribers out of serialized data. The
        /// empty-delegate initializers let the setters invoke PropertyChanged,
        /// FundTypeOrAngleChanged and InformMWDataChanged without a null check.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        /// <summary>
        /// Has no default handler, so OnElemDoRysPropertyChanged checks it for null before raising
        /// it.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<KreslarzEventArgs> ElemDoRysPropertyChanged;

        /// <summary>
        /// Raised with the current type. The second argument is false from the fundType setter and
        /// true from the fundAngle setter.
        /// </summary>
        [field: NonSerialized]
        public event Action<TypFund, bool> FundTypeOrAngleChanged = delegate { };

        /// <summary>
        /// Raised in pairs by the setters, (false, false) before the value is written and (true,
        /// true) after any outline rebuild. It is skipped while firstStart is true.
        /// </summary>
        [field: NonSerialized]
        public event Action<bool, bool> InformMWDataChanged = delegate { };

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter announces only
        /// itself.
        /// </summary>
        void NotifyChange([CallerMemberName] string propertyChange = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyChange));
            }
        }

        /// <summary>
        /// Asks listeners to redraw. It is skipped while firstStart is true, so construction and
        /// batch imports produce no intermediate redraws.
        /// </summary>
        protected virtual void OnElemDoRysPropertyChanged(bool czyWysrodkowac = false)
        {
            if (ElemDoRysPropertyChanged != null && !firstStart)
                ElemDoRysPropertyChanged(this, new KreslarzEventArgs() { czyWysrodkowac = czyWysrodkowac });
        }

        #region wlasciwosci pomocnicze
        /// <summary>
        /// True while a constructor or import method assigns properties. The setters then only
        /// store and notify, with no MW events, no outline rebuild and no redraw.
        /// </summary>
        bool firstStart = true;
        /// <summary>
        /// The object-level error is always empty; every check is per property in the indexer
        /// below.
        /// </summary>
        public string Error => string.Empty;
        /// <summary>
        /// Returns an error text when the named property lies outside its closed range, and an
        /// empty string otherwise. Unlisted names return empty right away. For example, B = 12
        /// fails the 1 to 10 check and yields the translated c_Tberror prefix followed by 1 and 10,
        /// while B = 10 passes.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                var result = string.Empty;
                var minVal = string.Empty;
                var maxVal = string.Empty;
                switch (columnName)
                {
                    case nameof(B):
                        if (B > 10 || B < 1)
                            minVal = "1";
                        maxVal = "10";
                        break;
                    case nameof(L):
                        if (L > 20 || L < 1)
                            minVal = "1";
                        maxVal = "20";
                        break;
                    case nameof(h1):
                        if (h1 > 5 || h1 < 0.2)
                            minVal = "0.2";
                        maxVal = "5";
                        break;
                    case nameof(h2):
                        if (h2 > 5 || h2 < 0.2)
                            minVal = "0.2";
                        maxVal = "5";
                        break;
                    case nameof(cL_B):
                        if (cL_B > 10 || cL_B < 0)
                            minVal = "0";
                        maxVal = "10";
                        break;
                    case nameof(cL_L):
                        if (cL_L > 10 || cL_L < 0)
                            minVal = "0";
                        maxVal = "10";
                        break;
                    case nameof(cP_B):
                        if (cP_B > 10 || cP_B < 0)
                            minVal = "0";
                        maxVal = "10";
                        break;
                    case nameof(cP_L):
                        if (cP_L > 10 || cP_L < 0)
                            minVal = "0";
                        maxVal = "10";
                        break;
                    case nameof(fundAngle):
                        if (fundAngle > 150 || fundAngle < 30)
                            minVal = "30";
                        maxVal = "150";
                        break;
                    // dla ES
                    case nameof(maxES):
                        if (maxES > 2 || maxES < 0.3)
                            minVal = "0.3";
                        maxVal = "2";
                        break;
                    default:
                        return result;
                }
                // minVal is filled only when a range check failed, so it alone decides whether a
                // message is built.
                if (minVal != string.Empty)
                    result = string.Format(TranslationSource.DDD("c_Tberror") + "{0} \u00F7 {1}", minVal, maxVal);
                return result;
            }
        }
        #endregion

        #region wlasciwosci

        /// <summary>
        /// Validated to 0.3–2, but only stored and notified here; the outline does not use it.
        /// </summary>
        private double _maxES;
        private TypFund _fundType;
        private double _h1, _h2;
        /// <summary>
        /// _L, _B and _fundAngle shape the outline in DesignateKpFund2D. The four c fields size the
        /// left and right chambers, which are built only for the ceowy type.
        /// </summary>
        private double _L, _B, _fundAngle, _cL_L, _cL_B, _cP_L, _cP_B;

        /// <summary>
        /// Per-set collections keyed by set number. PopulateMESdictionaries relies on all five
        /// dictionaries sharing the same keys.
        /// </summary>
        private Dictionary<int, KolekcjaPretow3D> _MESbars;
        private Dictionary<int, KolekcjaPretow3D> _MESbars_fake;
        private Dictionary<int, KolekcjaWezlow3D> _MESknots;
        private Dictionary<int, KolekcjaWezlow3D> _MESknots_fake;
        private Dictionary<int, KolekcjaPodpor> _MESsupports;
        /// <summary>
        /// Outline points rebuilt by DesignateKpFund2D. The drawing code reads some of them by
        /// fixed index, so their order matters.
        /// </summary>
        private CDMKolekcjaPunktow _kp;

        public double maxES { get => _maxES; set { _maxES = value; NotifyChange(); } }
        /// <summary>
        /// Changing the type rebuilds kp with centering and raises FundTypeOrAngleChanged with
        /// false. Unlike the dimension setters, that event is raised even while firstStart is true.
        /// </summary>
        public TypFund fundType
        {
            get => _fundType;
            set
            {
                if (!firstStart) InformMWDataChanged(false, false);

                // If FO.allowToChangeProperty is false, the write is dropped and the flag is set
                // back to true, so only that one write is refused. The same gate appears in every
                // setter below.
                if (FO.allowToChangeProperty)
                {
                    _fundType = value;
                    NotifyChange();
                    if (!firstStart) DesignateKpFund2D(true);
                    FundTypeOrAngleChanged(_fundType, false);
                    if (!firstStart) InformMWDataChanged(true, true);
                }
                else
                    FO.allowToChangeProperty = true;
            }
        }
        /// <summary>
        /// h1 and h2 do not enter the 2D outline, so their setters never call DesignateKpFund2D.
        /// </summary>
        public double h1
        {
            get => _h1;
            set
            {
                if (!firstStart) InformMWDataChanged(false, false);

                if (FO.allowToChangeProperty)
                {
                    _h1 = value;
                    NotifyChange();
                    if (!firstStart) InformMWDataChanged(true, true);
                }
                else
                    FO.allowToChangeProperty = true;
            }
        }
        public double h2
        {
            get => _h2;
            set
            {
                if (FO.allowToChangeProperty)
                {
                    if (!firstStart) InformMWDataChanged(false, false);
                    _h2 = value;
                    NotifyChange();
                    if (!firstStart) InformMWDataChanged(true, true);
                }
                else
                    FO.allowToChangeProperty = true;
            }
        }
        public double L
        {
            get => _L;
            set
            {
                if (FO.allowToChangeProperty)
                {
                    if (!firstStart) InformMWDataChanged(false, false);
                    _L = value;
                    NotifyChange();
                    if (!firstStart) DesignateKpFund2D();
                    if (!firstStart) InformMWDataChanged(true, true);
                }
                else
                    FO.allowToChangeProperty = true;
            }
        }
        public double B
        {
            get => _B;
            set
            {
                if (FO.allowToChangeProperty)
                {
                    if (!firstStart) InformMWDataChanged(false, false);
                    _B = value;
                    NotifyChange();
                    if (!firstStart) DesignateKpFund2D();
                    if (!firstStart) InformMWDataChanged(true, true);
                }
                else
                    FO.allowToChangeProperty = true;
            }
        }
        public double fundAngle
        {
            get => _fundAngle;
            set
            {
                if (FO.allowToChangeProperty)
                {
                    if (!firstStart) InformMWDataChanged(false, false);
                    _fundAngle = value;
                    // fundAngleRad is updated before the rebuild because DesignateKpFund2D reads
                    // it rather than fundAngle.
                    fundAngleRad = CDM.Deg_Rad(_fundAngle);
                    NotifyChange();
                    if (!firstStart) DesignateKpFund2D();
                    if (!firstStart) FundTypeOrAngleChanged(_fundType, true);
                    if (!firstStart) InformMWDataChanged(true, true);
                }
                else
                    FO.allowToChangeProperty = true;
            }
        }
        /// <summary>
        /// Set only from the fundAngle setter and has no change notification of its own.
        /// </summary>
        public double fundAngleRad { get; set; }
        public double cL_L
        {
            get => _cL_L;
            set
            {
                if (FO.allowToChangeProperty)
                {
                    if (!firstStart) InformMWDataChanged(false, false);
                    _cL_L = value;
                    NotifyChange();
                    if (!firstStart) DesignateKpFund2D();
                    if (!firstStart) InformMWDataChanged(true, true);
                }
                else
                    FO.allowToChangeProperty = true;
            }
        }
        public double cL_B
        {
            get => _cL_B;
            set
            {
                if (FO.allowToChangeProperty)
                {
                    if (!firstStart) InformMWDataChanged(false, false);
                    _cL_B = value;
                    NotifyChange();
                    if (!firstStart) DesignateKpFund2D();
                    if (!firstStart) InformMWDataChanged(true, true);
                }
                else
                    FO.allowToChangeProperty = true;
            }
        }
        public double cP_L
        {
            get => _cP_L;
            set
            {
                if (FO.allowToChangeProperty)
                {
                    if (!firstStart) InformMWDataChanged(false, false);
                    _cP_L = value;
                    NotifyChange();
                    if (!firstStart) DesignateKpFund2D();
                    if (!firstStart) InformMWDataChanged(true, true);
                }
                else
                    FO.allowToChangeProperty = true;
            }
        }
        public double cP_B
        {
            get => _cP_B;
            set
            {
                if (FO.allowToChangeProperty)
                {
                    if (!firstStart) InformMWDataChanged(false, false);
                    _cP_B = value;
                    NotifyChange();
                    if (!firstStart) DesignateKpFund2D();
                    if (!firstStart) InformMWDataChanged(true, true);
                }
                else
                    FO.allowToChangeProperty = true;
            }
        }

        #region wlasciwosci do pliku MPI
        /// <summary>
        /// Plain pass-throughs with no notification; they are replaced wholesale on import.
        /// </summary>
        public Dictionary<int, KolekcjaPretow3D> MESbars { get => _MESbars; set => _MESbars = value; }
        public Dictionary<int, KolekcjaPretow3D> MESbars_fake { get => _MESbars_fake; set => _MESbars_fake = value; }
        public Dictionary<int, KolekcjaWezlow3D> MESknots { get => _MESknots; set => _MESknots = value; }
        public Dictionary<int, KolekcjaWezlow3D> MESknots_fake { get => _MESknots_fake; set => _MESknots_fake = value; }
        public Dictionary<int, KolekcjaPodpor> MESsupports { get => _MESsupports; set => _MESsupports = value; }
        public CDMKolekcjaPunktow kp { get => _kp; set => _kp = value; }
        #endregion

        #endregion

        #region konstruktor
        /// <summary>
        /// Default outline is 6 by 4, heights are 1.2, chambers are 2 by 1 and the angle is 90.
        /// firstStart stays true until the end, so the setters only store values.
        /// </summary>
        public PlytaFund()
        {
            maxES = 0.8;

            fundType = TypFund.czworoboczny;
            h1 = 1.2;
            h2 = 1.2;
            L = 6.0;
            B = 4.0;
            cL_L = 2;
            cL_B = 1;
            cP_L = 2;
            cP_B = 1;
            fundAngle = 90;
            // Built after every input, including fundAngle and therefore fundAngleRad, is in
            // place. Its redraw is suppressed because firstStart is still true.
            DesignateKpFund2D(true);

            MESknots = new Dictionary<int, KolekcjaWezlow3D>();
            MESbars = new Dictionary<int, KolekcjaPretow3D>();
            MESsupports = new Dictionary<int, KolekcjaPodpor>();
            MESknots_fake = new Dictionary<int, KolekcjaWezlow3D>();
            MESbars_fake = new Dictionary<int, KolekcjaPretow3D>();
            // From here on, setters rebuild kp and raise events.
            firstStart = false;
        }
        /// <summary>
        /// Takes the width and first height from BCdata, copies h2 from h1 and sets 1 by 1
        /// chambers. It builds kp from BCdata's knots instead of the skewed outline.
        /// </summary>
        public PlytaFund(double L, BestCADdata BCdata)
        {
            this.L = L;
            B = BCdata.B;
            h1 = BCdata.H;

            maxES = 1.0;
            fundType = TypFund.czworoboczny;
            // h1 was just read from BCdata.H, so h2 ends up equal to the imported height.
            h2 = h1;
            fundAngle = 90;
            cL_L = 1;
            cL_B = 1;
            cP_L = 1;
            cP_B = 1;
            DesignateKpFund2D(BCdata);

            MESknots = new Dictionary<int, KolekcjaWezlow3D>();
            MESbars = new Dictionary<int, KolekcjaPretow3D>();
            MESsupports = new Dictionary<int, KolekcjaPodpor>();
            MESknots_fake = new Dictionary<int, KolekcjaWezlow3D>();
            MESbars_fake = new Dictionary<int, KolekcjaPretow3D>();
        }
        #endregion

        #region MET
        /// <summary>
        /// Gives set setNr a fresh empty collection in all five dictionaries, replacing any
        /// existing ones. Only MESknots is checked for the key. If another dictionary already holds
        /// setNr while MESknots does not, Dictionary.Add throws ArgumentException.
        /// </summary>
        public void PopulateMESdictionaries(int setNr)
        {
            if (!MESknots.Keys.Contains(setNr))
            {
                MESknots.Add(setNr, new KolekcjaWezlow3D());
                MESbars.Add(setNr, new KolekcjaPretow3D());
                MESsupports.Add(setNr, new KolekcjaPodpor());
                MESknots_fake.Add(setNr, new KolekcjaWezlow3D());
                MESbars_fake.Add(setNr, new KolekcjaPretow3D());
            }
            else
            {
                MESknots[setNr] = new KolekcjaWezlow3D();
                MESbars[setNr] = new KolekcjaPretow3D();
                MESsupports[setNr] = new KolekcjaPodpor();
                MESknots_fake[setNr] = new KolekcjaWezlow3D();
                MESbars_fake[setNr] = new KolekcjaPretow3D();
            }
        }

        /// <summary>
        /// Rebuilds kp from L, B and the angle, plus the chambers for the ceowy type, then requests
        /// a redraw. Points are added in the order LD, LG, left chamber (LGcL, PGcL, PDcL), right
        /// chamber (LDcP, LGcP, PGcP), then PG and PD. DajElemDoNarysowFund depends on LD at index
        /// 0, LG at 1, LGcL at 2 and PD last.
        /// </summary>
        void DesignateKpFund2D(bool czyWysrodkowacRysunek = false)
        {
            var cDang = fundAngleRad;
            var Btang = Math.Tan(cDang);
            // This is the horizontal shift of the top edge caused by the skew. If
            // Math.Tan(fundAngleRad) is 1 and B = 4, then cLBx = 4 and LG lies at (4, 4). For a
            // very large tangent, cLBx is close to 0.
            var cLBx = B / Btang;

            kp = new CDMKolekcjaPunktow();

            //wszystkie wartosci odnosza sie do lewego dolnego punktu "LD"
            #region wierzcholki
            var LD = new CDMPunkt("LD", 0, 0);
            var LG = new CDMPunkt("LG", cLBx, B);
            kp.Add(LD);
            kp.Add(LG);
            #endregion

            #region odplywki
            // PD and PG come from LD and LG through the same PolarP call with distance L.
            var PD = LD.PolarP(L, false);
            PD.ID = "PD";
            var PG = LG.PolarP(L, false);
            PG.ID = "PG";
            #endregion

            #region komory
            // Chambers exist only for the ceowy type, and each side is built only when both of its
            // sizes are non-zero.
            if (fundType == TypFund.ceowy)
            {
                #region komora na lewym boku (LDcL)
                if (cL_B != 0 && cL_L != 0)
                {
                    // The chamber's top corner continues the skewed side with the same slope as
                    // cLBx. With a tangent of 1, B = 4 and cL_B = 1, it sits at (5, 5).
                    var nLGcLx = (B + cL_B) / Btang;
                    var LGcL = new CDMPunkt("LGcL", nLGcLx, B + cL_B);
                    var PGcL = LGcL.PolarP(cL_L, false);
                    PGcL.ID = "PGcL";
                    // PDcL is offset from LG, so this chamber is anchored on the top left corner
                    // of the main outline.
                    var PDcL = LG.PolarP(cL_L, false);
                    PDcL.ID = "PDcL";
                    kp.Add(LGcL);
                    kp.Add(PGcL);
                    kp.Add(PDcL);
                }
                #endregion

                #region komora na prawym boku (LDcP)
                if (cP_B != 0 && cP_L != 0)
                {
                    // The right chamber is anchored at the far end. Its top corner has X = L + (B
                    // + cP_B) / tan, and LGcP and LDcP are taken from PGcP and PG by cP_L with
                    // PolarL.
                    var PGcP = new CDMPunkt("PGcP", L + (B + cP_B) / Btang, B + cP_B);
                    var LGcP = PGcP.PolarL(cP_L, false);
                    LGcP.ID = "LGcP";
                    var LDcP = PG.PolarL(cP_L, false);
                    LDcP.ID = "LDcP";
                    kp.Add(LDcP);
                    kp.Add(LGcP);
                    kp.Add(PGcP);
                }
                #endregion
            }
            #endregion

            // Added last so that PD is the final point, which the L dimension and angle arc read
            // as the last entry.
            kp.Add(PG);
            kp.Add(PD);
            OnElemDoRysPropertyChanged(czyWysrodkowacRysunek);
        }

        /// <summary>
        /// Builds four corners from the X of the first and last entries of BCdata.capKnots, with
        /// every Y at 0. LD and LG share the first X, and PG and PD share the last. An empty
        /// capKnots makes points[0] throw. No redraw is raised here.
        /// </summary>
        void DesignateKpFund2D(BestCADdata BCdata)
        {
            kp = new CDMKolekcjaPunktow();

            List<CDMPunkt> points = BCdata.capKnots.Values.ToList();
            var lpX = points[0].X;
            var pX = points.Last().X;

            #region wierzcholki
            var LD = new CDMPunkt("LD", lpX, 0);
            var LG = new CDMPunkt("LG", lpX, 0);
            var PG = new CDMPunkt("PG", pX, 0);
            var PD = new CDMPunkt("PD", pX, 0);

            kp.Add(LD);
            kp.Add(LG);
            kp.Add(PG);
            kp.Add(PD);
            #endregion
        }

        /// <summary>
        /// Applies imported values as one batch. firstStart makes each setter only store the value,
        /// and values are rounded to 2 decimals (the angle to 1). The outline is then rebuilt once
        /// and every dictionary is replaced by an empty one. A setter's FO.allowToChangeProperty
        /// gate can still drop a write.
        /// </summary>
        public void SetImportedFromBAdata(TypFund fundType, double h1, double h2, double B, double L, double cLB, double cLL, double cPB, double cPL, double fundAngle)
        {
            firstStart = true;
            this.fundType = fundType;
            this.h1 = Math.Round(h1, 2);
            this.h2 = Math.Round(h2, 2);
            this.B = Math.Round(B, 2);
            this.L = Math.Round(L, 2);
            cL_B = Math.Round(cLB, 2);
            cL_L = Math.Round(cLL, 2);
            cP_B = Math.Round(cPB, 2);
            cP_L = Math.Round(cPL, 2);
            this.fundAngle = Math.Round(fundAngle, 1);
            DesignateKpFund2D(true);
            MESknots = new Dictionary<int, KolekcjaWezlow3D>();
            MESbars = new Dictionary<int, KolekcjaPretow3D>();
            MESsupports = new Dictionary<int, KolekcjaPodpor>();
            MESknots_fake = new Dictionary<int, KolekcjaWezlow3D>();
            MESbars_fake = new Dictionary<int, KolekcjaPretow3D>();
            firstStart = false;
            // The rebuild above ran while firstStart was true and raised no redraw, so this call
            // supplies the centered one.
            OnElemDoRysPropertyChanged(true);
        }

        /// <summary>
        /// Same batch as the other overload, read from fundData. isQuadrate selects enum value 0,
        /// otherwise 1, and the angle is rounded to 2 decimals. DesignateKpFund2D runs before
        /// firstStart is cleared and nothing raises a redraw afterwards, so this method triggers no
        /// ElemDoRysPropertyChanged.
        /// </summary>
        public void SetImportedFromBAdata(ExchangeData data)
        {
            firstStart = true;
            fundType = (TypFund)(data.fundData.isQuadrate ? 0 : 1);
            this.h1 = Math.Round(data.fundData.h1, 2);
            this.h2 = Math.Round(data.fundData.h2, 2);
            this.B = Math.Round(data.fundData.B, 2);
            this.L = Math.Round(data.fundData.L, 2);
            cL_B = Math.Round(data.fundData.cLB, 2);
            cL_L = Math.Round(data.fundData.cLL, 2);
            cP_B = Math.Round(data.fundData.cPB, 2);
            cP_L = Math.Round(data.fundData.cPL, 2);
            this.fundAngle = Math.Round(data.fundData.angle, 2);
            DesignateKpFund2D(true);
            MESknots = new Dictionary<int, KolekcjaWezlow3D>();
            MESbars = new Dictionary<int, KolekcjaPretow3D>();
            MESsupports = new Dictionary<int, KolekcjaPodpor>();
            MESknots_fake = new Dictionary<int, KolekcjaWezlow3D>();
            MESbars_fake = new Dictionary<int, KolekcjaPretow3D>();
            firstStart = false;
        }

        /// <summary>
        /// Builds the drawable for the current kp: a filled polygon and a coordinate system at the
        /// first point. The UkladyPali view adds coordinate systems at chamber points, and the
        /// PlytaFund view adds labelled dimensions. The editing view uses opacity 1 and other views
        /// 0.7. When kp is null, the empty ElementyDoNarysowania is returned.
        /// </summary>
        public ElementyDoNarysowania DajElemDoNarysowFund(int canvasH, int canvasW, Jednostki jedn, Skala skala, Nawigator nawi)
        {
            ElementyDoNarysowania elem = new ElementyDoNarysowania(canvasH, canvasW, 0.5, 0.5, jedn, skala);
            SolidColorBrush kol, kolwymiar = Opcje.kolorWymiarowFund;
            double oz;
            if (nawi == Nawigator.PlytaFund)
            {
                kol = Opcje.kolorFundEdycja;
                oz = 1;
            }
            else
            {
                kol = Opcje.kolorFund2;
                oz = 0.7;
            }
            if (kp != null)
            {
                // Everything below reads kpO, the result of OdwrocZnakWspY on kp. The fixed
                // indices follow the order in which DesignateKpFund2D adds points.
                var kpO = kp.OdwrocZnakWspY();
                elem.DodajPoligon(kpO, kol, Brushes.Black, 0.5, oz, 0, false, false);
                elem.DodajUkladWsp(kpO.listaPkt[0], KierOsiX.prawo, OsieJakoStrzalki.BezGrotu, GrotCzyLotka.Grot, false, 2, 0.7);

                #region dodatkowe uklady dla skosnych fundamentow
                if (nawi == Nawigator.UkladyPali && fundType == TypFund.ceowy)
                {
                    // Index 1 is used when the left chamber exists. The right chamber's anchor is
                    // looked up by ID because its index depends on whether left chamber points
                    // came first.
                    var LBcL = cL_B != 0 && cL_L != 0 ? kpO.listaPkt[1] : null;
                    var LDcP = cP_B != 0 && cP_L != 0 ? kpO.Id("LDcP") : null;

                    if (LBcL != null)
                        elem.DodajUkladWsp(LBcL, KierOsiX.prawo, OsieJakoStrzalki.BezGrotu, GrotCzyLotka.Grot, false, 2, 0.5);
                    if (LDcP != null)
                        elem.DodajUkladWsp(LDcP, KierOsiX.prawo, OsieJakoStrzalki.BezGrotu, GrotCzyLotka.Grot, false, 2, 0.5);
                }
                #endregion

                #region wymiarowanie
                if (nawi == Nawigator.PlytaFund)
                {
                    oz = 0.8;
                    // Dimension lines are offset one unit beyond the outline's extent. A smallest
                    // X of -2 gives minX = 3, and a largest X of 6 gives maxX = 7.
                    var minX = Math.Abs(kpO.listaPkt.Min(a => a.X)) + 1;
                    var maxX = kpO.listaPkt.Max(a => a.X) + 1;
                    var minY = Math.Abs(kpO.listaPkt.Min(a => a.Y)) + 1;
                    var nadXleft = kpO.listaPkt[0].PolarL(minX, false);
                    var nadXright = kpO.listaPkt[0].PolarP(maxX, false);
                    var podXleft = kpO.listaPkt[0].PolarG(minY, false);

                    // LDs and PDs are the first two points moved by half of L. The α arc spans
                    // from the direction LDs to PDs to the direction from the first point to the
                    // last.
                    var LDs = kpO.listaPkt[0].PolarP(0.5 * L, false);
                    var PDs = kpO.listaPkt[1].PolarP(0.5 * L, false);

                    // B is measured from index 0 to index 1, and L from index 0 to the last point.
                    elem.DodajWymiar(kpO.listaPkt[0], kpO.listaPkt[1], KierOdsuniecia.lewo, nadXleft, kolwymiar, "B", string.Format("{0:F2}", B), true, 1, oz);
                    elem.DodajWymiar(kpO.listaPkt[0], kpO.listaPkt.Last(), KierOdsuniecia.dol, kpO.listaPkt[0].PolarD(1, false), kolwymiar, "L", string.Format("{0:F2}", L), true, 1, oz);
                    elem.DodajWymiarLukowy(LDs, 2, CDM.angle(LDs, PDs), CDM.angle(kpO.listaPkt[0], kpO.listaPkt.Last()), kolwymiar, "α", string.Format("{0:F1}", fundAngle), true, 1, oz, 12, 70, 20, SweepDirection.Counterclockwise);

                    if (fundType == TypFund.ceowy)
                    {
                        if (cL_B != 0 && cL_L != 0)
                        {
                            // Index 2 is LGcL only because this branch requires the left chamber,
                            // which DesignateKpFund2D adds right after LG.
                            elem.DodajWymiar(kpO.listaPkt[1], kpO.listaPkt[2], KierOdsuniecia.lewo, nadXleft, kolwymiar, "cLB", string.Format("{0:F2}", cL_B), true, 1, oz);
                            elem.DodajWymiar(kpO.Id("LGcL"), kpO.Id("PGcL"), KierOdsuniecia.gora, podXleft, kolwymiar, "cLL", string.Format("{0:F2}", cL_L), true, 1, oz);
                        }

                        if (cP_B != 0 && cP_L != 0)
                        {
                            elem.DodajWymiar(kpO.Id("PG"), kpO.Id("PGcP"), KierOdsuniecia.prawo, nadXright, kolwymiar, "cPB", string.Format("{0:F2}", cP_B), true, 1, oz);
                            elem.DodajWymiar(kpO.Id("LGcP"), kpO.Id("PGcP"), KierOdsuniecia.gora, podXleft, kolwymiar, "cPL", string.Format("{0:F2}", cP_L), true, 1, oz);
                        }
                    }
                }
                #endregion
            }
            return elem;
        }
        #endregion
    }
}
