/*
 * Builds and manages a WPF 3D scene for a structural model: nodes, bars, local axes, supports,
 * loads, diagrams of SilaWewn components, deformations, piles and soil layers, each turned into
 * GeometryModel3D meshes plus floating Labels. The constructor puts one Viewport3D on the given
 * canvas and creates a root Model3DGroup holding the lights, and an orbiting camera controller.
 * The DajDane…/UtworzDane… methods only compute geometry and label data from model objects and
 * results. The Rysuj…/PokazUkryj… pairs swap finished models into or out of the root group, one
 * child group per layer. Every model point passes through konwertujPunktNa3D, and labels are
 * projected from 3D anchors whenever the camera moves, using the flags kept in dane3D.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Media.Converters;

using LC_CDM;
using LC_MAT;

namespace RusztPalowy
{
    /// <summary>
    /// The viewport, root group, lights and camera are created only in the constructor, so all
    /// later drawing goes into those same objects for the life of the instance.
    /// </summary>
    public class Kreslarz3D
    {
        #region pola

        /// <summary>
        /// Passed to the camera controller together with its baseCanvas; nothing else here reads
        /// it.
        /// </summary>
        private MainWindow Window;


        /// <summary>
        /// Host canvas. It receives the viewport as its first child and, later, every label; a
        /// reset view also moves it back to its saved offset.
        /// </summary>
        private Canvas myCanvas3D;
        /// <summary>
        /// Canvas offset captured at construction so that ZmienWidokKamery3D with view3D.reset can
        /// put a panned canvas back where it started.
        /// </summary>
        private double x_canvas3D;
        private double y_canvas3D;

        /// <summary>
        /// Assigned from outside. The camera-changed handler reads its label sets and visibility
        /// flags, so it must be set before the camera first moves.
        /// </summary>
        public Dane3D dane3D;
        /// <summary>
        /// Style settings (sizes, brushes, fonts, opacities) read by every geometry and label
        /// builder below.
        /// </summary>
        public Ustawienia3D ust3D;

        /// <summary>
        /// Sized to the canvas once at creation; label projection goes through this viewport, so
        /// later canvas resizes do not reach it.
        /// </summary>
        public Viewport3D mainViewport;
        private bool czyWynikiAktualne { get; set; }

        /// <summary>
        /// The controller owns camera placement through CameraR, CameraTheta and CameraPhi, and
        /// raises CameraPositionChanged, which re-projects the labels.
        /// </summary>
        private PerspectiveCamera TheCamera;
        private SphericalCameraController CameraController;
        /// <summary>
        /// The single ModelVisual3D in the viewport; its content is the root group.
        /// </summary>
        public ModelVisual3D visual3d;

        /// <summary>
        /// Root group: the lights plus every layer group below, each layer added or removed as a
        /// whole.
        /// </summary>
        private Model3DGroup modelGroupGlowny;

        /// <summary>
        /// Layer groups. Each stays null until its Rysuj… method (or DodajGlobalnyUkladWsp for the
        /// global axes) first builds it, and every PokazUkryj… method does nothing while its group
        /// is null.
        /// </summary>
        private Model3DGroup modelGroupLUWglobalny;
        private Model3DGroup modelGroupWezly;
        private Model3DGroup modelGroupPrety;
        private Model3DGroup modelGroupLUWyLok;
        private Model3DGroup modelGroupPodpory;
        private Model3DGroup modelGroupSiatka;

        private Model3DGroup modelGroupObciazenia;
        private Model3DGroup modelGroupReakcjeGraniczne;

        private Model3DGroup modelGroupWykresy;
        private Model3DGroup modelGroupDeformacje;

        private Model3DGroup modelGroupWizualizacjaPali;
        private Model3DGroup modelGroupWizualizacjaOznWezlaPala;
        private Model3DGroup modelGroupWizualizacjaPodloza;

        /// <summary>
        /// Starting spherical camera values. ZmienWidokKamery3D restores CameraR_start on every
        /// call and the two angles only on reset.
        /// </summary>
        private double CameraR_start;
        private double CameraTheta_start;
        private double CameraPhi_start;

        /// <summary>
        /// Receives one coloured polygon per entry in RysujES; created once with the instance.
        /// </summary>
        private Model3DGroup elementySkonczone = new Model3DGroup();

        /// <summary>
        /// Only passed through to the camera controller.
        /// </summary>
        private TrybRysowania trybRys;

        #endregion

        /// <summary>
        /// Stores the inputs, records the canvas's current Left and Top for later resets, then
        /// builds the viewport, root group, lights and camera. kreator supplies the model extent
        /// used for the starting camera distance.
        /// </summary>
        public Kreslarz3D(ref Canvas myCanvas3D, MainWindow Window, ModelMES.KreatorModelu kreator, TrybRysowania trybRys, Ustawienia3D ust3D)
        {
            this.myCanvas3D = myCanvas3D;
            this.Window = Window;
            this.trybRys = trybRys;
            this.ust3D = ust3D;

            // Canvas.GetLeft and GetTop return NaN for a canvas that was never positioned, and
            // that NaN is what a reset later writes back.
            x_canvas3D = Canvas.GetLeft(myCanvas3D);
            y_canvas3D = Canvas.GetTop(myCanvas3D);

            UtworzViewportIModelVisual3D(kreator);
        }

        /// <summary>
        /// Clears the host canvas first, dropping anything already on it, then adds a fresh
        /// Viewport3D at the canvas origin with the canvas's current size.
        /// </summary>
        private void UtworzViewportIModelVisual3D(ModelMES.KreatorModelu kreator)
        {
            myCanvas3D.Children.Clear();
            mainViewport = new Viewport3D();
            mainViewport.Children.Clear();
            mainViewport.Height = myCanvas3D.Height;
            mainViewport.Width = myCanvas3D.Width;
            myCanvas3D.Children.Add(mainViewport);
            Canvas.SetTop(mainViewport, 0);
            Canvas.SetLeft(mainViewport, 0);

            // The visual must exist before the root group is made so DodajModelGroupDoModelVisual
            // can set its content and add it to the viewport in one step.
            visual3d = new ModelVisual3D();

            modelGroupGlowny = new Model3DGroup();
            DodajModelGroupDoModelVisual(modelGroupGlowny);

            // Lights go into the root group itself, so they stay in the scene while layer groups
            // are swapped in and out.
            DefineLights(modelGroupGlowny);
            DefineCamera(kreator);
        }

        /// <summary>
        /// Sets the visual's content and adds the visual to the viewport; it is called once, from
        /// UtworzViewportIModelVisual3D, since the same visual cannot be added to the viewport
        /// twice.
        /// </summary>
        private void DodajModelGroupDoModelVisual(Model3DGroup modelGroup)
        {
            visual3d.Content = modelGroup;
            mainViewport.Children.Add(visual3d);
        }

        /// <summary>
        /// Recentres a model point on kreator.pktSrBrylyUN and maps it into WPF space: model X
        /// stays X, model Z becomes the vertical Y, model Y becomes −Z. Example: point (5, 2, 1)
        /// with centre (1, 1, 0) gives (4, 1, 1) and then Point3D(4, 1, −1). Every geometry and
        /// label builder uses this, so changing it moves all layers and labels together.
        /// </summary>
        private Point3D konwertujPunktNa3D(CDMPunkt pkt, ModelMES.KreatorModelu kreator)
        {
            var pktSrBryly = kreator.pktSrBrylyUN;
            CDMPunkt pt = new CDMPunkt(pkt.X - pktSrBryly.X, pkt.Y - pktSrBryly.Y, pkt.Z - pktSrBryly.Z);
            return new Point3D(pt.X, pt.Z, -pt.Y);
        }

        /// <summary>
        /// Returns v rescaled to length dl with its direction kept; a zero-length v yields the zero
        /// vector rather than a division by zero. Example: v = (0, 2, 0), dl = 0.5 gives alfa =
        /// 0.25 and (0, 0.5, 0). A negative dl reverses the direction.
        /// </summary>
        private Vector3D skalujWektor(Vector3D v, double dl)
        {
            var alfa = v.Length != 0 ? dl / v.Length : 0;
            return v * alfa;
        }

        /// <summary>
        /// Creates the perspective camera and hands it, with the viewport and canvases, to
        /// SphericalCameraController at the starting radius and angles; from then on the controller
        /// places the camera. Subscribing to CameraPositionChanged keeps the projected labels
        /// aligned with the scene.
        /// </summary>
        private void DefineCamera(ModelMES.KreatorModelu kreator)
        {
            TheCamera = new PerspectiveCamera();
            TheCamera.FieldOfView = 300;

            // The starting radius grows with model size, so larger models start farther out.
            CameraR_start = DajCameraR_naStarcie(kreator);

            CameraTheta_start = Math.PI / 10;
            CameraPhi_start = 2 * Math.PI / 5;
            CameraController = new SphericalCameraController(TheCamera, mainViewport, Window, myCanvas3D,
                myCanvas3D, CameraR_start, CameraTheta_start, CameraPhi_start, myCanvas3D, Window.baseCanvas, trybRys);

            CameraController.CameraPositionChanged += CameraController_CameraPositionChanged;
        }

        /// <summary>
        /// Picks a camera radius from a length and twice the height of the model centre. With
        /// dlugosc = 0 the length is the larger CDM.Dist value of the point pairs pktLD–pktPG and
        /// pktLG–pktPD; otherwise dlugosc is used directly. Two quadratic expressions are evaluated
        /// and the larger one is returned.
        /// </summary>
        private double DajCameraR_naStarcie(ModelMES.KreatorModelu kreator, double dlugosc = 0)
        {
            double dlug, zBryly, cameraRdlug, cameraRzBryly;
            if (dlugosc == 0 && kreator != null)
            {
                double d1 = CDM.Dist(kreator.pktLD, kreator.pktPG);
                double d2 = CDM.Dist(kreator.pktLG, kreator.pktPD);
                dlug = Math.Max(d1, d2);
            }
            else
                dlug = dlugosc;

            // A null centre gives zBryly = 0; otherwise twice the absolute Z of the centre is
            // used.
            zBryly = kreator.pktSrBrylyUN != null ? 2 * Math.Abs(kreator.pktSrBrylyUN.Z) : 0;

            // Example: dlug = 10 and zBryly = 0 give cameraRdlug = 2.51 + 85.289 + 107.36 =
            // 195.159 and cameraRzBryly = 0 + 72.124 + 143.46 = 215.584, so 215.584 is returned.
            cameraRdlug = 0.0251 * dlug * dlug + 8.5289 * dlug + 107.36;
            cameraRzBryly = 1.5359 * zBryly * zBryly + 7.2124 * dlug + 143.46;

            return Math.Max(cameraRdlug, cameraRzBryly);
        }

        /// <summary>
        /// Sets the radius back to its starting value, sets angles for the chosen preset, then
        /// calls PositionCamera once so all values take effect together. Only reset also restores
        /// the canvas offset; front replaces the radius with one computed from the Y span between
        /// pktLG and pktLD.
        /// </summary>
        public void ZmienWidokKamery3D(view3D view, ModelMES.KreatorModelu kreator)
        {
            // Radius is restored before the switch so every preset starts from the same distance;
            // only the front case overrides it.
            CameraController.CameraR = CameraR_start;
            switch (view)
            {
                case view3D.reset:
                    CameraController.CameraTheta = CameraTheta_start;
                    CameraController.CameraPhi = CameraPhi_start;
                    Canvas.SetLeft(myCanvas3D, x_canvas3D);
                    Canvas.SetTop(myCanvas3D, y_canvas3D);
                    break;
                case view3D.top:
                    CameraController.CameraTheta = Math.PI * 2;
                    CameraController.CameraPhi = Math.PI * 2 + 0.01;
                    break;
                case view3D.front:
                    // A non-zero span makes DajCameraR_naStarcie use it instead of the corner-pair
                    // distances; a zero span falls back to those distances.
                    CameraController.CameraR = DajCameraR_naStarcie(kreator, kreator.pktLG.Y - kreator.pktLD.Y);
                    CameraController.CameraTheta = Math.PI * 3.0 / 2.0;
                    CameraController.CameraPhi = Math.PI / 2.0;
                    break;
                case view3D.side:
                    CameraController.CameraTheta = 0;
                    CameraController.CameraPhi = Math.PI / 2.0;
                    break;
            }
            // The property writes above only store values; this call places the camera.
            CameraController.PositionCamera();

        }

        /// <summary>
        /// Runs whenever the controller reports a camera move: each label set that exists and whose
        /// flag in dane3D is on is re-projected. Hidden sets are not moved, so they keep their last
        /// positions until shown and repositioned.
        /// </summary>
        private void CameraController_CameraPositionChanged(object sender, EventArgs e)
        {
            if (dane3D.aktualLab_NrWezlow != null && dane3D.czyNrWezlow)
                PositionLabels(dane3D.aktualLab_NrWezlow.Labels_PointLocations, dane3D.aktualLab_NrWezlow.Labels);

            if (dane3D.aktualLab_NrPretow != null && dane3D.czyNrPretow)
                PositionLabels(dane3D.aktualLab_NrPretow.Labels_PointLocations, dane3D.aktualLab_NrPretow.Labels);

            if (dane3D.aktualLab_KodyPodpor != null && dane3D.czyKodyPodpor)
                PositionLabels(dane3D.aktualLab_KodyPodpor.Labels_PointLocations, dane3D.aktualLab_KodyPodpor.Labels);

            if (dane3D.aktualLab_Obc != null && dane3D.czyWarObc)
                PositionLabels(dane3D.aktualLab_Obc.Labels_PointLocations, dane3D.aktualLab_Obc.Labels);

            // Both reaction label sets are gated by the same czyRea flag.
            if (dane3D.aktualLab_Reakcje != null && dane3D.czyRea)
                PositionLabels(dane3D.aktualLab_Reakcje.Labels_PointLocations, dane3D.aktualLab_Reakcje.Labels);

            if (dane3D.aktualLab_ReakcjeGraniczne != null && dane3D.czyRea)
                PositionLabels(dane3D.aktualLab_ReakcjeGraniczne.Labels_PointLocations, dane3D.aktualLab_ReakcjeGraniczne.Labels);

            if (dane3D.aktualLab_WykrSilWewn != null && dane3D.czyWarWykr)
                PositionLabels(dane3D.aktualLab_WykrSilWewn.Labels_PointLocations, dane3D.aktualLab_WykrSilWewn.Labels);

            if (dane3D.aktualLab_Deform != null && dane3D.czyWarDef)
                PositionLabels(dane3D.aktualLab_Deform.Labels_PointLocations, dane3D.aktualLab_Deform.Labels);
        }

        /// <summary>
        /// Projects all anchors through Cameras.Convert3DPoints and moves the label with the same
        /// index to the result, so labelki must be at least as long as locations. A null locations
        /// array leaves every label alone.
        /// </summary>
        private void PositionLabels(Point3D[] locations, Label[] labelki)
        {
            if (locations != null)
            {
                Point[] screenLocations = Cameras.Convert3DPoints(locations, mainViewport);
                for (int i = 0; i < locations.Length; i++)
                {
                    // An infinite coordinate is skipped, leaving that label at its previous Left
                    // or Top.
                    if (!double.IsInfinity(screenLocations[i].X)) Canvas.SetLeft(labelki[i], screenLocations[i].X);
                    if (!double.IsInfinity(screenLocations[i].Y)) Canvas.SetTop(labelki[i], screenLocations[i].Y);
                }
            }
        }
        /// <summary>
        /// Dim grey ambient light plus three directional lights; the first shines straight down,
        /// and the last two point in exactly opposite directions so faces on either side of the
        /// model receive directional light.
        /// </summary>
        private void DefineLights(Model3DGroup group)
        {
            Color kolorSzary1 = Color.FromArgb(255, 80, 80, 80);
            Color kolorSzary2 = Color.FromArgb(255, 96, 96, 96);

            group.Children.Add(new AmbientLight(kolorSzary1));
            group.Children.Add(new DirectionalLight(kolorSzary2, new Vector3D(0, -1, 0)));
            group.Children.Add(new DirectionalLight(kolorSzary2, new Vector3D(1, -3, -2)));
            group.Children.Add(new DirectionalLight(kolorSzary2, new Vector3D(-1, 3, 2)));
        }


        /// <summary>
        /// Stores node data in ListaDanych3DElem under Dane3Delem.wezly: one sphere per node merged
        /// into one mesh, and one label per node with label i anchored at node i. Dictionary.Add
        /// throws if the wezly key is already present, so this runs once per dictionary.
        /// </summary>
        public void UtworzDane3DElementow_Wezly(List<ModelMES.Wezel3D> listaWezlow, Dictionary<Dane3Delem, Dane3D.DaneElem> ListaDanych3DElem, ModelMES.KreatorModelu kreator)
        {
            ListaDanych3DElem.Add(Dane3Delem.wezly, new Dane3D.DaneElem());
            ListaDanych3DElem[Dane3Delem.wezly].Labels_PointLocations1 = new Point3D[listaWezlow.Count];
            ListaDanych3DElem[Dane3Delem.wezly].Labels1 = new Label[listaWezlow.Count];

            Label label;
            int i = 0;

            // Merging all spheres into one mesh yields a single GeometryModel3D for every node
            // rather than one model per node.
            MeshGeometry3D AllModelsMeshGeoms = new MeshGeometry3D();

            foreach (ModelMES.Wezel3D wezel in listaWezlow)
            {
                Point3D pt = konwertujPunktNa3D(wezel.pkt, kreator);

                AllModelsMeshGeoms.AddGeodesicSphere(pt, ust3D.Wezly_radius, subdivisions: 1);

                ListaDanych3DElem[Dane3Delem.wezly].Labels_PointLocations1[i] = pt;

                // Shows the node number with no decimals; a node numbered 0 gets empty text
                // because DajPojedynczegoLabela blanks a zero value.
                label = DajPojedynczegoLabela(wezel.Nr, Brushes.Transparent, ust3D.Wezly_brush,
                    ust3D.Wezly_fontWeight, "{0:0}", ust3D.Wezly_fontSize, ust3D.Wezly_opacity, ust3D.Wezly_katLab);

                ListaDanych3DElem[Dane3Delem.wezly].Labels1[i] = label;

                i++;
            }

            ListaDanych3DElem[Dane3Delem.wezly].geomModel3D = MeshExtensions.MakeModel(AllModelsMeshGeoms, ust3D.Wezly_brush);
        }


        /// <summary>
        /// Stores bar data under Dane3Delem.prety and the three local-axis models in daneLUWy. Each
        /// bar adds a thick edge between its nodes, a number label, and a small triad whose x arm
        /// follows +vx while the y and z arms point along −vy and −vz. Dictionary.Add throws if the
        /// prety key already exists.
        /// </summary>
        public void UtworzDane3DElementow_Prety_LUWy(List<ModelMES.Pret3D> listaPretow, Dictionary<Dane3Delem, Dane3D.DaneElem> ListaDanych3DElem, Dane3D.DaneLUWy daneLUWy, ModelMES.KreatorModelu Kreator)
        {
            ListaDanych3DElem.Add(Dane3Delem.prety, new Dane3D.DaneElem());
            ListaDanych3DElem[Dane3Delem.prety].Labels_PointLocations1 = new Point3D[listaPretow.Count];
            ListaDanych3DElem[Dane3Delem.prety].Labels1 = new Label[listaPretow.Count];


            Label label;
            int i = 0;
            Vector3D vx, vy, vz;

            // edges serves every bar's edge in m11; edges2 is shared by the three triad meshes
            // m22, m33 and m44.
            HashSet<Edge> edges = new HashSet<Edge>();
            MeshGeometry3D m11 = new MeshGeometry3D();

            HashSet<Edge> edges2 = new HashSet<Edge>();
            MeshGeometry3D m22 = new MeshGeometry3D();
            MeshGeometry3D m33 = new MeshGeometry3D();
            MeshGeometry3D m44 = new MeshGeometry3D();



            foreach (ModelMES.Pret3D pret in listaPretow)
            {
                // Local vectors come from kreator.ListaWektorowPreta by bar ID, so every bar in
                // listaPretow needs an entry there.
                vx = Kreator.ListaWektorowPreta[pret.ID].vx;
                vy = Kreator.ListaWektorowPreta[pret.ID].vy;
                vz = Kreator.ListaWektorowPreta[pret.ID].vz;

                Point3D pi = konwertujPunktNa3D(pret.Wi.pkt, Kreator);
                Point3D pj = konwertujPunktNa3D(pret.Wj.pkt, Kreator);
                m11.AddPolygonEdges(edges, ust3D.Prety_gr, pi, pj);


                // The label anchor uses vx before it is rescaled below; moving this line after the
                // rescale would shift every bar label.
                ListaDanych3DElem[Dane3Delem.prety].Labels_PointLocations1[i] = pi + 0.4 * vx;

                label = DajPojedynczegoLabela(pret.Nr, Brushes.Transparent, ust3D.PretyNr_brush, ust3D.Prety_fontWeight, "{0:0}", ust3D.Prety_fontSize, ust3D.Prety_opacity, ust3D.Prety_katLab);
                ListaDanych3DElem[Dane3Delem.prety].Labels1[i] = label;



                // The triad origin is also taken with the unscaled vx; only afterwards are the
                // three vectors rescaled to the arm length LUWlok_dl.
                Point3D pc = pi + 0.5 * vx;
                vy = skalujWektor(vy, ust3D.LUWlok_dl);
                vz = skalujWektor(vz, ust3D.LUWlok_dl);
                vx = skalujWektor(vx, ust3D.LUWlok_dl);

                Point3D py = pc - vy;
                Point3D pz = pc - vz;
                Point3D px = pc + vx;

                m22.AddPolygonEdges(edges2, ust3D.LUWlok_gr, pc, py);
                m33.AddPolygonEdges(edges2, ust3D.LUWlok_gr, pc, pz);
                m44.AddPolygonEdges(edges2, ust3D.LUWlok_gr, pc, px);

                i++;
            }

            // Each of the four meshes becomes one model with its own brush: bars, then the x, y
            // and z triad arms.
            ListaDanych3DElem[Dane3Delem.prety].geomModel3D = MeshExtensions.MakeModel(m11, ust3D.Prety_brush);

            daneLUWy.geomMod3d_LUW_x = MeshExtensions.MakeModel(m44, ust3D.LUW_x_brush);
            daneLUWy.geomMod3d_LUW_y = MeshExtensions.MakeModel(m22, ust3D.LUW_y_brush);
            daneLUWy.geomMod3d_LUW_z = MeshExtensions.MakeModel(m33, ust3D.LUW_z_brush);
        }


        /// <summary>
        /// Stores one mesh model under Dane3Delem.siatka made from a thin edge per bar and a small
        /// sphere per node, sized by the Siatka settings. Dictionary.Add throws if the siatka key
        /// already exists.
        /// </summary>
        public void UtworzDane3DElementow_Siatka(List<ModelMES.Pret3D> listaPretow, List<ModelMES.Wezel3D> listaWezlow, Dictionary<Dane3Delem, Dane3D.DaneElem> ListaDanych3DElem, ModelMES.KreatorModelu kreator)
        {
            ListaDanych3DElem.Add(Dane3Delem.siatka, new Dane3D.DaneElem());

            HashSet<Edge> edges2 = new HashSet<Edge>();
            MeshGeometry3D m22 = new MeshGeometry3D();

            // Null or empty lists are skipped; the key is still added, with a model built from
            // whatever was added to the mesh.
            if (listaPretow != null && listaPretow.Count > 0)
            {
                foreach (ModelMES.Pret3D pret in listaPretow)
                {
                    Point3D pi = konwertujPunktNa3D(pret.Wi.pkt, kreator);
                    Point3D pj = konwertujPunktNa3D(pret.Wj.pkt, kreator);

                    m22.AddPolygonEdges(edges2, ust3D.Siatka_gr, pi, pj);
                }
            }

            if (listaWezlow != null && listaWezlow.Count > 0)
            {
                foreach (ModelMES.Wezel3D wezel in listaWezlow)
                {
                    Point3D pt = konwertujPunktNa3D(wezel.pkt, kreator);
                    m22.AddGeodesicSphere(pt, ust3D.Siatka_radius, subdivisions: 1);
                }
            }

            ListaDanych3DElem[Dane3Delem.siatka].geomModel3D = MeshExtensions.MakeModel(m22, ust3D.Siatka_brush);
        }



        /// <summary>
        /// Builds one merged support model and one text label per entry of KolPodpor.listaPodpor.
        /// Each support gets a code string, a block and symbol chosen by jestLozyskiem and
        /// typLozyska in its own mesh, an optional transform, and then a merge into the shared
        /// mesh. The label arrays are sized from KolPodpor.Count, which must match the list's
        /// length.
        /// </summary>
        public Dane3D.DaneElem DajDane3DElementow_Podpory(ModelMES.KolekcjaPodpor KolPodpor, ModelMES.KolekcjaWezlow3D KolWezlow, ModelMES.KreatorModelu Kreator)
        {
            Dane3D.DaneElem dane = new Dane3D.DaneElem();

            int ilePodpor = KolPodpor.Count;
            dane.Labels_PointLocations1 = new Point3D[ilePodpor];
            dane.Labels1 = new Label[ilePodpor];
            Label label;

            MeshGeometry3D wszystkiePodpory = new MeshGeometry3D();
            MeshGeometry3D pojedynczaPodpora;

            // df is the support scale; every symbol size below is derived from it.
            double df = 1;
            df *= ust3D.Podpory_skala;

            Vector3D X = D3.XVector(df);
            Vector3D Y = D3.YVector(df);
            Vector3D Z = D3.ZVector(df);


            string kodPodpory;

            Point3D[] polyPts;

            Point3D pkt,pkt2;

            int numerPK = 0;

            foreach (ModelMES.Podpora pd in KolPodpor.listaPodpor)
            {
                pojedynczaPodpora = new MeshGeometry3D();
   
                ModelMES.Wezel3D wezel = pd.wezel;


                // Each translation appears as a blocked axis letter or, when not blocked and its
                // stiffness is not −1, as that stiffness with one decimal in the current culture;
                // rotations appear only when blocked. Example: Blokada_Ux, Ky = 1500 and
                // Blokada_Rz give " x Ky=1500.0 rz". A non-zero KatObrNaXOY adds a second line
                // with α.
                kodPodpory = "";
                if (pd.Blokada_Ux) kodPodpory += " x";
                else if (pd.Kx != -1) kodPodpory += " Kx=" + string.Format("{0:F1}", pd.Kx);

                if(pd.Blokada_Uy) kodPodpory += " y";
                else if (pd.Ky != -1) kodPodpory += " Ky=" + string.Format("{0:F1}", pd.Ky);

                if (pd.Blokada_Uz) kodPodpory += " z";
                else if (pd.Kz != -1) kodPodpory += " Kz=" + string.Format("{0:F1}", pd.Kz);

                if (pd.Blokada_Rx) kodPodpory += " rx";
                if (pd.Blokada_Ry) kodPodpory += " ry";
                if (pd.Blokada_Rz) kodPodpory += " rz";
                if (pd.KatObrNaXOY != 0) kodPodpory += "\nα = " + Convert.ToString(pd.KatObrNaXOY);


                #region podpory

                // x, y, z are built with df·0.5 and X, Y, Z with df. X3 = x·(3·df) + x = x·(3·df +
                // 1), and Z3 likewise, set how far each arrow sits from the anchor.
                Vector3D x = D3.XVector(df*0.5), y = D3.YVector(df*0.5), z = D3.ZVector(df*0.5);
                double df3 = 3 * df, szerA = ust3D.Podpory_grLinii;
                Vector3D X3 = x * df3 + x, Z3 = z * df3 + z;

                // Supports with jestLozyskiem get their anchor pkt dropped by Y, so arrows and
                // springs sit below the node; others anchor at the node. pkt2, where springs
                // start, begins equal to pkt.
                if (pd.jestLozyskiem)
                {
                    if(pd.typLozyska==TypLozyska.jednokPrzesNaX || pd.typLozyska==TypLozyska.jednokPrzesNaY || pd.typLozyska==TypLozyska.wielokPrzes)
                    {
                        // A is offset by half of szerA in x and z; the block is then 0.7·szerA
                        // across in those directions and Y tall.
                        Point3D A = konwertujPunktNa3D(wezel.pkt, Kreator) - 0.5 * szerA * z - Y -0.5*szerA*x;
                        pojedynczaPodpora.AddBox(A,x*szerA*0.7,Y,z*szerA*0.7);
                    }
                    
                    pkt = konwertujPunktNa3D(wezel.pkt, Kreator) - Y;
                    pkt2 = pkt;
                }
                else
                {
                    pkt = konwertujPunktNa3D(wezel.pkt, Kreator);
                    pkt2 = pkt;
                }


                // Arrows are drawn only when the sliding direction has no spring (stiffness −1),
                // one each way: X directions along ±x, Y directions along ±z because model Y maps
                // to view −Z.
                switch (pd.typLozyska)
                {
                    case TypLozyska.jednokPrzesNaX:
                        if(pd.Kx == -1)
                        {
                            DodajDanePojedynczejStrzalki("X", 1, ref pojedynczaPodpora, pkt + X3, x, z, y, df3, szerA, ust3D.Podpory_skalaR, 0);
                            DodajDanePojedynczejStrzalki("X", -1, ref pojedynczaPodpora, pkt - X3, x, z, y, df3, szerA, ust3D.Podpory_skalaR, 0);
                        }
                        break;
                    
                    case TypLozyska.jednokPrzesNaY:
                        if (pd.Ky == -1)
                        {
                            DodajDanePojedynczejStrzalki("Y", 1, ref pojedynczaPodpora, pkt + Z3, z, x, y, df3, szerA, ust3D.Podpory_skalaR, 0);
                            DodajDanePojedynczejStrzalki("Y", -1, ref pojedynczaPodpora, pkt - Z3, z, x, y, df3, szerA, ust3D.Podpory_skalaR, 0);
                        }
                        break;

                    case TypLozyska.wielokPrzes:
                        if (pd.Kx == -1)
                        {
                            DodajDanePojedynczejStrzalki("X", 1, ref pojedynczaPodpora, pkt + X3, x, z, y, df3, szerA, ust3D.Podpory_skalaR, 0);
                            DodajDanePojedynczejStrzalki("X", -1, ref pojedynczaPodpora, pkt - X3, x, z, y, df3, szerA, ust3D.Podpory_skalaR, 0);
                        }

                        if (pd.Ky == -1)
                        {
                            DodajDanePojedynczejStrzalki("Y", 1, ref pojedynczaPodpora, pkt + Z3, z, x, y, df3, szerA, ust3D.Podpory_skalaR, 0);
                            DodajDanePojedynczejStrzalki("Y", -1, ref pojedynczaPodpora, pkt - Z3, z, x, y, df3, szerA, ust3D.Podpory_skalaR, 0);
                        }
                        break;

                    // Six-point base from G3.MakePolygonPoints around pkt, with (0, df, 0) as the
                    // pyramid's direction vector.
                    case TypLozyska.stale:
                        polyPts = G3.MakePolygonPoints(6, pkt, 0.5 * Z, 0.5 * X);
                        pojedynczaPodpora.AddPyramid(pkt, polyPts, new Vector3D(0, df, 0));
                        break;

                    // Box of size X by Y by Z starting half X and half Z off the node and Y below
                    // it; pkt2 becomes node − Y, directly below the node, so springs start there.
                    case TypLozyska.utwierdzenie:
                        pkt = konwertujPunktNa3D(wezel.pkt, Kreator) - 0.5 * Z - Y - 0.5 * X;
                        pojedynczaPodpora.AddBox(pkt, X, Y, Z);
                        pkt2 = pkt + 0.5 * Z + 0.5 * X;
                        break;
                }

                // Springs go into the shared mesh, not the per-support one, so the transform below
                // never moves them; a stiffness of −1 means no spring.
                if (pd.Kx != -1)
                    DodajSprezynke(ref wszystkiePodpory, pkt2, Skladowa.X, 0.5 * df);
                if (pd.Ky != -1)
                    DodajSprezynke(ref wszystkiePodpory, pkt2, Skladowa.Y, 0.5 * df);
                if (pd.Kz != -1)
                    DodajSprezynke(ref wszystkiePodpory, pkt2, Skladowa.Z, 0.5 * df);


                // Only jednokPrzesNaX and jednokPrzesNaY get the D3.Rotate transform built from
                // KatObrNaXOY, passed negated; other types keep their drawing though the angle
                // still appears in the code text.
                if (pd.KatObrNaXOY != 0)
                {
                    if(pd.typLozyska == TypLozyska.jednokPrzesNaX || pd.typLozyska == TypLozyska.jednokPrzesNaY)
                    {
                        pojedynczaPodpora.ApplyTransformation(D3.Rotate(D3.YVector(1), pkt, -pd.KatObrNaXOY));
                    }
                }

                #endregion

                // The per-support mesh is merged only after any transform, so each support's
                // transform affects that support alone.
                wszystkiePodpory.Merge(pojedynczaPodpora);

                // Labels sit below and to the side of the node: −1.2·Y + 0.8·X for jestLozyskiem,
                // −0.1·Y + 0.2·X otherwise. The value 0 with the code as text means an empty code
                // gives an empty label.
                pkt2 = pd.jestLozyskiem ? konwertujPunktNa3D(wezel.pkt, Kreator) - 1.2 * Y + 0.8*X : konwertujPunktNa3D(wezel.pkt, Kreator) - 0.1 * Y + 0.2 * X;
                dane.Labels_PointLocations1[numerPK] = pkt2 ;
                label = DajPojedynczegoLabela(0, Brushes.Transparent, ust3D.PodporyKod_brush, ust3D.Podpory_fontWeight, "{0:0}", ust3D.Podpory_fontSize, ust3D.Podpory_opacity, 0, kodPodpory);
                dane.Labels1[numerPK] = label;

                numerPK++;
            }
            dane.geomModel3D = MeshExtensions.MakeModel(wszystkiePodpory, ust3D.Podpory_brush);

            return dane;
        }

        /// <summary>
        /// Builds one diagram for a SilaWewn component. For each bar it picks end values and a
        /// drawing direction, offsets both ends along it in proportion to the value, and adds end
        /// ordinates, the diagram line and hatch lines to one mesh. With punktyLabeli given it
        /// tracks each element's min and max drawn value and anchor, then labels the non-zero ones.
        /// Without results the model comes from an empty mesh.
        /// </summary>
        public Dane3D.DaneWykresow DajDane3D_Wykresu(List<ModelMES.Pret3D> listaPretow, SilaWewn silaWewn, double scale, ModelMES.KreatorModelu kreator, ModelMES.WynikiMES.PretyWyniki wynStat, Dictionary<Tuple<int, string>, Dane3D.LabDaneTym> punktyLabeli = null)
        {
            #region parametry

            Dane3D.DaneWykresow dane = new Dane3D.DaneWykresow();

            MeshGeometry3D geometry3Dall = new MeshGeometry3D();

            double wartoscSil_wi = 0, wartoscSil_wj = 0;
            Point3D pcWi, pcWj;
            Brush brush = ust3D.koloryWykresow[silaWewn];
            Vector3D v = new Vector3D(), vi = new Vector3D(), vj = new Vector3D();
            Point3D pGi = new Point3D(), pGj = new Point3D();
            Vector3D vx, vy, vz;

            double war_wi = 0, war_wj = 0;

            #endregion


            #region wyliczenie wartosci z bazy na pręcie podzielonym

            // wynStat.ListaSilWewn is indexed by bar ID and must cover every bar in listaPretow.
            if (listaPretow != null && wynStat.ListaSilWewn != null && wynStat.ListaSilWewn.Count > 0)
            {
                #region ustalenie wartosci i wektora do rysowania w zależności od rodzaju sily wewnetrznej

                foreach (ModelMES.Pret3D pret in listaPretow)
                {
                    pcWi = konwertujPunktNa3D(pret.Wi.pkt, kreator);
                    pcWj = konwertujPunktNa3D(pret.Wj.pkt, kreator);

                    vx = kreator.ListaWektorowPreta[pret.ID].vx;
                    vy = kreator.ListaWektorowPreta[pret.ID].vy;
                    vz = kreator.ListaWektorowPreta[pret.ID].vz;


                    // Each component selects its pair of end values and a direction from the bar's
                    // vy or vz; the sign on v picks which side of the bar positive values are
                    // drawn on.
                    switch (silaWewn)
                    {
                        case SilaWewn.Fx:
                            v = -vz;
                            war_wi = wynStat.ListaSilWewn[pret.ID].Fxi;
                            war_wj = wynStat.ListaSilWewn[pret.ID].Fxj;
                            break;
                        case SilaWewn.Fy:
                            v = -vy;
                            war_wi = wynStat.ListaSilWewn[pret.ID].Fyi;
                            war_wj = wynStat.ListaSilWewn[pret.ID].Fyj;
                            break;
                        case SilaWewn.Fz:
                            v = -vz;
                            war_wi = wynStat.ListaSilWewn[pret.ID].Fzi;
                            war_wj = wynStat.ListaSilWewn[pret.ID].Fzj;
                            break;
                        case SilaWewn.Mx:
                            v = -vz;
                            war_wi = wynStat.ListaSilWewn[pret.ID].Mxi;
                            war_wj = wynStat.ListaSilWewn[pret.ID].Mxj;
                            break;
                        case SilaWewn.My:
                            v = vz;
                            war_wi = wynStat.ListaSilWewn[pret.ID].Myi;
                            war_wj = wynStat.ListaSilWewn[pret.ID].Myj;
                            break;
                        case SilaWewn.Mz:
                            v = -vy;
                            war_wi = wynStat.ListaSilWewn[pret.ID].Mzi;
                            war_wj = wynStat.ListaSilWewn[pret.ID].Mzj;
                            break;
                    }
                    #endregion



                    // Returns through the ref arguments the rounded values (the j value negated),
                    // the offset vectors and the diagram end points pGi and pGj.
                    UstalPojedynczeDaneWykresu(
                        dane,
                        silaWewn,
                        pret,
                        war_wi,
                        war_wj,
                        v,
                        scale,
                        pcWi,
                        pcWj,
                        ref wartoscSil_wi,
                        ref wartoscSil_wj,
                        ref vi,
                        ref vj,
                        ref pGi,
                        ref pGj
                        );

                    #region rysowanie pretów

                    // A bar whose two rounded values are both zero adds no geometry.
                    if (wartoscSil_wi != 0 || wartoscSil_wj != 0)
                    {
                        HashSet<Edge> edges = new HashSet<Edge>();
                        Vector3D krokPreta, krokWykresu;

                        // v0 runs along the diagram line from the i-end tip to the j-end tip and
                        // is split into as many steps as the bar vector.
                        Vector3D v0 = new Vector3D(pGj.X - pGi.X, pGj.Y - pGi.Y, pGj.Z - pGi.Z);
                        if (wartoscSil_wi != 0)
                        {
                            geometry3Dall.AddPolygonEdges(edges, ust3D.wykresy_grubosc, pcWi, pGi);
                        }
                        if (wartoscSil_wj != 0)
                        {
                            geometry3Dall.AddPolygonEdges(edges, ust3D.wykresy_grubosc, pcWj, pGj);
                        }
                        if(wartoscSil_wi != 0 || wartoscSil_wj != 0)
                        {
                            geometry3Dall.AddPolygonEdges(edges, ust3D.wykresy_grubosc, pGi, pGj);
                        }

                        Point3D ptPosko, pt;
                        double n = 0.6;

                        // Hatching needs a bar vector at least 0.6 long. With
                        // wykresy_gestoscPodzialu = n the loop draws n − 1 lines, the k-th from
                        // pWj − k·vx/n on the bar to pGj − k·v0/n on the diagram line. Example: n
                        // = 4 gives lines at 1/4, 2/4 and 3/4 back from the j-end; n ≤ 1 draws
                        // none.
                        if (vx.Length >= n)
                        {
                            if (ust3D.wykresy_gestoscPodzialu > 0)
                            {
                                krokPreta = vx / ust3D.wykresy_gestoscPodzialu;
                                krokWykresu = v0 / ust3D.wykresy_gestoscPodzialu;
                            }
                            else
                            {
                                krokPreta = new Vector3D(0, 0, 0);
                                krokWykresu = krokPreta;
                            }

                            ptPosko = pGj - krokPreta - vj;
                            pt = pGj - krokWykresu;

                            for (int j = 0; j < ust3D.wykresy_gestoscPodzialu - 1; j++)
                            {
                                geometry3Dall.AddPolygonEdges(edges, ust3D.wykresy_grubosc, ptPosko, pt);
                                ptPosko -= krokPreta;
                                pt -= krokWykresu;
                            }
                        }
                    }
                    #endregion


                    #region tworzenie etykiet dla pretow

                    // Updates the element's "min" and "max" entries with both rounded end values
                    // (the j value already negated) and their diagram points. Both keys must
                    // already exist, or the Dictionary indexer throws. Min uses ≤ and max uses >,
                    // so a tie moves the min anchor but not the max anchor.
                    if (punktyLabeli != null && punktyLabeli.Count > 0)
                    {
                        Tuple<int, string> key_i = Tuple.Create<int, string>(pret.nrElementu, "min");
                        if (wartoscSil_wi <= punktyLabeli[key_i].war)
                            punktyLabeli[key_i].Aktualizuj(wartoscSil_wi, pGi);
                        if (wartoscSil_wj <= punktyLabeli[key_i].war)
                            punktyLabeli[key_i].Aktualizuj(wartoscSil_wj, pGj);

                        Tuple<int, string> key_a = Tuple.Create<int, string>(pret.nrElementu, "max");
                        if (wartoscSil_wi > punktyLabeli[key_a].war)
                            punktyLabeli[key_a].Aktualizuj(wartoscSil_wi, pGi);
                        if (wartoscSil_wj > punktyLabeli[key_a].war)
                            punktyLabeli[key_a].Aktualizuj(wartoscSil_wj, pGj);
                    }
                    #endregion
                }

                // Runs once after all bars, when every element's extremes are final.
                WeryfikujPunktyLabeliWykresow_iUtworzLabele(ref punktyLabeli, dane, silaWewn);

            }
            #endregion

            // The model is built even when nothing was drawn, so callers always get a non-null
            // geomModel3D.
            dane.geomModel3D = MeshExtensions.MakeModel(geometry3Dall, brush);

            return dane;
        }

        /// <summary>
        /// Rounds both ends to two decimals, negates the j-end value, and turns each into an offset
        /// of length scale·|value| along v, its sign choosing the side. Example: war_wi = 10.004,
        /// war_wj = −5, scale = 0.1, |v| = 1 give Sila_wi = 10.0, Sila_wj = 5.0, Vi = v and Vj =
        /// 0.5·v.
        /// </summary>
        private void UstalPojedynczeDaneWykresu(
            Dane3D.DaneWykresow dane,
            SilaWewn sila,
            ModelMES.Pret3D pret,
            double war_wi,
            double war_wj,
            Vector3D v,
            double scale,
            Point3D pWi,
            Point3D pWj,
            ref double Sila_wi,
            ref double Sila_wj,
            ref Vector3D Vi,
            ref Vector3D Vj,
            ref Point3D pGi,
            ref Point3D pGj)
        {
            Sila_wi = Math.Round(war_wi, 2);
            Sila_wj = Math.Round(war_wj, 2);

            // Dividing by v.Length makes the offset length independent of the length of the bar's
            // vy or vz.
            Vi = (v * scale) / v.Length * Sila_wi;

            // The j-end value is negated before its offset is built, and the negated value is what
            // callers compare for labels.
            Sila_wj = -Sila_wj;
            Vj = (v * scale) / v.Length * Sila_wj;

            pGi = pWi + Vi;
            pGj = pWj + Vj;
        }

        /// <summary>
        /// Fills points and labels in the dictionary's enumeration order; both arrays must already
        /// be sized to punktyLabeli.Count. Deformation labels use the deformation colour and
        /// opacity, diagram labels the colour of the force component; all show two decimals in
        /// black at normal weight.
        /// </summary>
        private void UtworzDynamiczneLabeleWykr_Deform(Dictionary<Tuple<int, string>, Dane3D.LabDaneTym> punktyLabeli, ref Point3D[] points, ref Label[] labels, SilaWewn sila, bool deform = false)
        {
            #region utworzenie dynamicznych etykiet
            {
                int i = 0;
                Label label;
                Brush background;
                double opacity;
                if (deform)
                {
                    background = ust3D.Deform_Labelbrush;
                    opacity = ust3D.Deform_opacity;
                }
                else
                {
                    background = ust3D.koloryWykresow[sila];
                    opacity = ust3D.Wykr_opacity;
                }

                // A value of exactly 0 would give an empty label, which is why callers remove zero
                // entries first.
                foreach (Dane3D.LabDaneTym LabDane in punktyLabeli.Values)
                {
                    points[i] = LabDane.pkt;
                    label = DajPojedynczegoLabela(LabDane.war, background, Brushes.Black, FontWeight.FromOpenTypeWeight(400), "{0:F2}", ust3D.Wykr_fontSize, opacity, 0);
                    labels[i] = label;
                    i++;
                }
            }
            #endregion
        }

        /// <summary>
        /// Drops entries whose value is still exactly zero, so elements never updated or with zero
        /// extremes get no label, then sizes the label arrays to what remains and fills them.
        /// </summary>
        private void WeryfikujPunktyLabeliWykresow_iUtworzLabele(ref Dictionary<Tuple<int, string>, Dane3D.LabDaneTym> punktyLabeli, Dane3D.DaneWykresow dane, SilaWewn silaWewn)
        {
            if (punktyLabeli != null && punktyLabeli.Count > 0)
            {
                #region usunięcie wszystkich par klucz-wartosc z war=0

                // ToList copies the matches first, because removing from a Dictionary while
                // enumerating it throws; the removals change the dictionary the caller passed in.
                foreach (var item in punktyLabeli.Where(mi => mi.Value.war == 0).ToList())
                {
                    punktyLabeli.Remove(item.Key);
                }
                #endregion

                int count = punktyLabeli.Count;
                dane.Labels_PointLocations = new Point3D[count];
                dane.Labels = new Label[count];
                UtworzDynamiczneLabeleWykr_Deform(punktyLabeli, ref dane.Labels_PointLocations, ref dane.Labels, silaWewn);

                punktyLabeli = null;
            }
        }

        /// <summary>
        /// First computes each node's displaced point and displacement size, keyed by node ID, then
        /// draws one edge per bar between its nodes' displaced points. With punktyLabeli given it
        /// keeps per element the largest absolute value ("max") and the value at the j-end of the
        /// element's last bar ("bottom"), then labels the non-zero entries.
        /// </summary>
        public Dane3D.DaneDeform DajDane3D_Deformacji(List<ModelMES.Wezel3D> listaWezlow, List<ModelMES.Pret3D> listaPretow, double scale, JednostkaDeform jedn, ModelMES.KreatorModelu kreator, ModelMES.WynikiMES.PretyWyniki wynStat, Dictionary<Tuple<int, string>, Dane3D.LabDaneTym> punktyLabeli = null)
        {
            #region wyliczenie wartosci z bazy na pręcie podzielonym

            Dane3D.DaneDeform dane = new Dane3D.DaneDeform();

            MeshGeometry3D geometry3Dall = new MeshGeometry3D();
            HashSet<Edge> edges = new HashSet<Edge>();

            Brush brush = ust3D.Deform_brush;
            double war; // Wartość liczebna w jednostkach przelicznika 
            CDMPunkt WersorDlaZwrotu;
            ModelMES.WynikiMES.WektorPrzemGlobWezla wynik;
            Point3D pGj = new Point3D();
            Vector3D vox = D3.XVector(scale);
            Vector3D voy = D3.YVector(scale);
            Vector3D voz = D3.ZVector(scale);
            Vector3D v1;


            // Factor 1 for m, 100 for cm and 1000 for any other unit.
            double przelicznik = DajMnoznikDefPoZmianieJedn(jedn);


            if (listaWezlow != null && wynStat.ListaPrzemGlobWezlow != null && wynStat.ListaPrzemGlobWezlow.Count > 0)
            {
                //wyliczenie wszystkich pkt konca deformacji dla wszystkich wezłów
                foreach (ModelMES.Wezel3D wezel in listaWezlow)
                {
                    WersorDlaZwrotu = wezel.pkt;
                    Point3D ptWezla = konwertujPunktNa3D(WersorDlaZwrotu, kreator);
                    wynik = wynStat.ListaPrzemGlobWezlow[wezel.ID];
                    // Maps the global displacement into view space the way konwertujPunktNa3D maps
                    // points: X stays, model Z goes to view Y and model Y to view −Z, each
                    // multiplied by vox, voy and voz.
                    v1 = vox * wynik.Vx + voy * wynik.Vz - voz * wynik.Vy;

                    //end point of deformation shown for each knot
                    pGj = ptWezla + v1;

                    //liczebna wartosc deformacji w [przyjętej jednostce]
                    war = Math.Round(v1.Length / scale * przelicznik, 3);

                    // war is |v1| divided by scale, times the unit factor, rounded to three
                    // places; example: |v1| = 0.5, scale = 100 and factor 1000 give 5.0. Add
                    // throws if a node ID repeats, and every bar's Wi and Wj must appear here for
                    // the lookups below.
                    dane._daneDef.Add(wezel.ID, new Dane3D.DaneDeform.daneDef() { pkt = pGj, wartosc = war });
                }

                //rysowanie elementów za pomocą uzyskanych punktów końca wektora w deformowanym stanie
                int licznik = 0;

                // Bars are read in list order, and the "bottom" logic below depends on that order.
                foreach (ModelMES.Pret3D pret in listaPretow)
                {
                    // Both lookups need every bar's end nodes in listaWezlow, otherwise the
                    // Dictionary indexer throws.
                    var pDefWi = dane._daneDef[pret.Wi.ID];
                    var pDefWj = dane._daneDef[pret.Wj.ID];

                    geometry3Dall.AddPolygonEdges(edges, ust3D.wykresy_grubosc, pDefWi.pkt, pDefWj.pkt);

                    // Bars with nrElementu −1 are left out of label tracking.
                    if (punktyLabeli != null && punktyLabeli.Count > 0 && pret.nrElementu != -1)
                    {
                        Tuple<int, string> key_a = Tuple.Create<int, string>(pret.nrElementu, "max");
                        if (Math.Abs(pDefWi.wartosc) >= Math.Abs(punktyLabeli[key_a].war))
                            punktyLabeli[key_a].Aktualizuj(pDefWi.wartosc, pDefWi.pkt);

                        if (Math.Abs(pDefWj.wartosc) >= Math.Abs(punktyLabeli[key_a].war))
                            punktyLabeli[key_a].Aktualizuj(pDefWj.wartosc, pDefWj.pkt);

                        // "bottom" takes the j-end of the last bar in an element's run, found when
                        // the list ends or the next bar has another nrElementu; this needs the
                        // bars of one element to be consecutive in listaPretow.
                        if (licznik == listaPretow.Count - 1)
                        {
                            Tuple<int, string> key_b = Tuple.Create<int, string>(pret.nrElementu, "bottom");
                            punktyLabeli[key_b].Aktualizuj(pDefWj.wartosc, pDefWj.pkt);
                        }
                        else
                        {
                            if (pret.nrElementu != listaPretow[licznik + 1].nrElementu)
                            {
                                Tuple<int, string> key_b = Tuple.Create<int, string>(pret.nrElementu, "bottom");
                                punktyLabeli[key_b].Aktualizuj(pDefWj.wartosc, pDefWj.pkt);
                            }
                        }
                    }
                    licznik++;
                }

                // Runs once after all bars, when every element's entries are final.
                WeryfikujPunktyLabeliDeform_iUtworzLabele(ref punktyLabeli, dane);

                dane.geomModel3D = MeshExtensions.MakeModel(geometry3Dall, brush);
                // Only the model and labels stay on the returned object; when results are missing
                // neither is set.
                dane._daneDef = null;

            }

            #endregion

            return dane;
        }

        /// <summary>
        /// m gives 1 and cm gives 100. Every other unit is treated as 1000.
        /// </summary>
        private double DajMnoznikDefPoZmianieJedn(JednostkaDeform jedn)
        {
            double przelicznik;

            if (jedn == JednostkaDeform.m)
                przelicznik = 1.0;
            else if (jedn == JednostkaDeform.cm)
                przelicznik = 100.0;
            else
                przelicznik = 1000.0;

            return przelicznik;
        }

        /// <summary>
        /// Same zero filtering and label creation as for diagrams, but on the deformation object
        /// and with deformation styling.
        /// </summary>
        private void WeryfikujPunktyLabeliDeform_iUtworzLabele(ref Dictionary<Tuple<int, string>, Dane3D.LabDaneTym> punktyLabeli, Dane3D.DaneDeform dane)
        {
            if (punktyLabeli != null && punktyLabeli.Count > 0)
            {
                #region usunięcie wszystkich par klucz-warosc z war=0

                foreach (var item in punktyLabeli.Where(mi => mi.Value.war == 0).ToList())
                {
                    punktyLabeli.Remove(item.Key);
                }
                #endregion

                int count = punktyLabeli.Count;
                dane.Labels_PointLocations = new Point3D[count];
                dane.Labels = new Label[count];
                // With deform set, the SilaWewn argument is not read.
                UtworzDynamiczneLabeleWykr_Deform(punktyLabeli, ref dane.Labels_PointLocations, ref dane.Labels, SilaWewn.Fx, deform: true);

                punktyLabeli = null;
            }
        }



        /// <summary>
        /// Returns the symbols of one load category in that category's colour; a null silka returns
        /// an object with no labels or model.
        /// </summary>
        public Dane3D.DaneObc DajDane3D_Obc(ModelMES.Silownia silka, Obc3D obc3D, ModelMES.KreatorModelu kreator)
        {
            Dane3D.DaneObc dane = new Dane3D.DaneObc();
            Brush brush = ust3D.koloryObciazen[obc3D];

            if (silka != null)
                DodajObciazenia(dane, silka, obc3D, kreator, brush);

            return dane;
        }

        /// <summary>
        /// Finds a point along a bar: a relative position is first turned into a distance by
        /// multiplying by DL, then distance / DL gives the fraction of vx added to the start node.
        /// Example: DL = 4 with relative 0.25, or with absolute 1.0, both give start + 0.25·vx.
        /// </summary>
        private Point3D DajPktNaPrecie_obcSkup(ModelMES.SilaSkupiona sila, ModelMES.KreatorModelu kreator)
        {
            ModelMES.Pret3D pret = kreator.KolPretowAll.Id(sila.IDpreta);
            Point3D pktWezlaPoczatk = konwertujPunktNa3D(pret.Wi.pkt, kreator);
            double deltaP = sila.CzyWzgledny ? sila.XlokPreta * pret.DL : sila.XlokPreta;
            return pktWezlaPoczatk + (deltaP / pret.DL) * kreator.ListaWektorowPreta[pret.ID].vx;
        }

        /// <summary>
        /// Same placement rule as for point forces, for a concentrated moment.
        /// </summary>
        private Point3D DajPktNaPrecie_obcMoment(ModelMES.MomentSkupiony sila, ModelMES.KreatorModelu kreator)
        {
            ModelMES.Pret3D pret = kreator.KolPretowAll.Id(sila.IDpreta);
            Point3D pktWezlaPoczatk = konwertujPunktNa3D(pret.Wi.pkt, kreator);
            double deltaP = sila.CzyWzgledny ? sila.XlokPreta * pret.DL : sila.XlokPreta;
            return pktWezlaPoczatk + (deltaP / pret.DL) * kreator.ListaWektorowPreta[pret.ID].vx;
        }

        /// <summary>
        /// Start or end point of a line load along its bar, applying the relative/absolute rule to
        /// _xlok_p or _xlok_k.
        /// </summary>
        private Point3D DajPktNaPrecie_obcLiniowe(ModelMES.SilaRozlozona sila, bool czyPoczatkowy, ModelMES.KreatorModelu kreator)
        {
            ModelMES.Pret3D pret = kreator.KolPretowAll.Id(sila.IDpreta);
            Point3D pktWezlaPoczatk = konwertujPunktNa3D(pret.Wi.pkt, kreator);

            double deltaP;
            if (czyPoczatkowy)
                deltaP = sila.czyWzgledne ? sila._xlok_p * pret.DL : sila._xlok_p;
            else
                deltaP = sila.czyWzgledne ? sila._xlok_k * pret.DL : sila._xlok_k;

            return pktWezlaPoczatk + (deltaP / pret.DL) * kreator.ListaWektorowPreta[pret.ID].vx;
        }

        /// <summary>
        /// Dispatches on the category and calls the matching builder only when the collection holds
        /// something of that kind; otherwise dane is left empty.
        /// </summary>
        private void DodajObciazenia(Dane3D.DaneObc dane, ModelMES.Silownia silka, Obc3D obc, ModelMES.KreatorModelu Kreator, Brush brush)
        {
            switch (obc)
            {
                case Obc3D.skupione:
                    if (silka.ZadaneObc.Count_S_doWrysowania_bezReakcjiGruntu() > 0) DodajObc_SilySkup(dane, silka, obc, Kreator, brush);
                    break;


                case Obc3D.momenty:
                    if (silka.ZadaneObc.Count_M > 0) { DodajObc_MomentySkup(dane, silka, obc, Kreator, brush); }
                    // The moment category also draws the point forces flagged zRozkladuMomentu,
                    // passing their count so the builder selects only those.
                    var sil = silka.ZadaneObc.Count_S_doWrysowania_zZamianyMomentu();
                    if (sil > 0)
                        DodajObc_SilySkup(dane, silka, obc, Kreator, brush, liczbaSilZMomentu: sil);
                    break;


                case Obc3D.liniowe:
                    if (silka.ZadaneObc.Count_R > 0) DodajObc_SilyRozlLiniowe(dane, silka, obc, Kreator, brush);
                    break;


                case Obc3D.powierzchniowe:
                    if (silka.ZadaneObc.Count_P > 0) DodajObc_SilyPow(dane, silka, obc, Kreator, brush);
                    break;


                case Obc3D.osiadanie:
                    if (silka.ZadaneObc.Count_O > 0) DodajObc_Osiadanie(dane, silka, obc, Kreator, brush);
                    break;


                case Obc3D.temperatura:
                    if (silka.ZadaneObc.Count_T > 0) DodajObc_Temp(dane, silka, obc, Kreator, brush);
                    break;
            }

            return;
        }



        /// <summary>
        /// Draws each non-zero force component as an arrow whose tip is at the load point, with one
        /// value label per component, in Z, Y, X order. With the defaults, dlGrota becomes 0.16 and
        /// dlLinii 2.
        /// </summary>
        private void DodajObc_SilySkup(
            Dane3D.DaneObc dane,
            ModelMES.Silownia silka,
            Obc3D obc,
            ModelMES.KreatorModelu Kreator,
            Brush brush,
            double dlGrota = 0.4,
            double dlLinii = 5,
            double grLinii = 0.05,
            double skalaR = 0.3,
            double skala = 0.4,
            int liczbaSilZMomentu = 0)
        {
            #region parametry
            // The count method must equal the number of non-zero components drawn below, since i
            // indexes these arrays.
            int count = liczbaSilZMomentu == 0 ? silka.ZadaneObc.Count_S_doWrysowania_bezReakcjiGruntu() : liczbaSilZMomentu;
            dane.Labels_PointLocations = new Point3D[count];
            dane.Labels = new Label[count];

            MeshGeometry3D geometry3D = new MeshGeometry3D();

            dlGrota *= skala;
            dlLinii *= skala;

            Point3D pWezla;
            Vector3D v1, v2, v3;
            double zwrot;
            int i = 0;

            List<ModelMES.SilaSkupiona> listaSil;
            // A non-zero liczbaSilZMomentu selects only forces produced from moments; otherwise
            // forces that are neither ground reactions nor from moments.
            if (liczbaSilZMomentu > 0)
                listaSil = silka.ZadaneObc.listaSilSkupionych.FindAll(p => p.zRozkladuMomentu);
            else
                listaSil = silka.ZadaneObc.listaSilSkupionych.FindAll(p => !p.czyReakcjaGruntu && !p.zRozkladuMomentu);


            #endregion

            // Forces matching neither branch are skipped and take no label slot.
            foreach (ModelMES.SilaSkupiona sila in listaSil)
            {
                // Nodal (always global), by-coordinate and bar-placed loads given in global axes all use fixed
                // world directions. Bar loads in bar axes are handled in the next branch.
                if (sila.typ == TypSily.wezlowa || (sila.typ == TypSily.pretowa_lok && sila.uklad == ObcUklad.glob) || sila.typ == TypSily.poWspolrz)
                {
                    // The first vector passed on is the arrow axis, so Z uses v2 (view up) and Y
                    // uses v3 (view depth) in the calls below.
                    v1 = D3.XVector(dlGrota);
                    v2 = D3.YVector(dlGrota);
                    v3 = D3.ZVector(dlGrota);

                    if (sila.typ == TypSily.wezlowa)
                    {
                        ModelMES.Wezel3D wezel = Kreator.KolWezlowAll.Id(sila.IDwezla);
                        pWezla = konwertujPunktNa3D(wezel.pkt, Kreator);
                    }
                    else if (sila.typ == TypSily.poWspolrz)
                    {
                        // Coordinate loads are placed from wspX and wspY only, through the
                        // two-argument CDMPunkt.
                        pWezla = konwertujPunktNa3D(new CDMPunkt(sila.wspX, sila.wspY), Kreator);
                    }
                    else
                    {
                        pWezla = DajPktNaPrecie_obcSkup(sila, Kreator);
                    }

                    if (sila.Z != 0)
                    {
                        zwrot = DajZwrotDoRysowaniaSil(sila.Z, "Z");
                        DodajDanePojedynczejSilySkupionej(true, sila.Z, "Z", zwrot, ref geometry3D, pWezla, v2, v1, v3, dlLinii, grLinii, skalaR, i, dane, obc: obc);
                        i++;
                    }

                    if (sila.Y != 0)
                    {
                        zwrot = DajZwrotDoRysowaniaSil(sila.Y, "Y");
                        DodajDanePojedynczejSilySkupionej(true, sila.Y, "Y", zwrot, ref geometry3D, pWezla, v3, v1, v2, dlLinii, grLinii, skalaR, i, dane, obc: obc);
                        i++;
                    }

                    if (sila.X != 0)
                    {
                        zwrot = DajZwrotDoRysowaniaSil(sila.X, "X");
                        DodajDanePojedynczejSilySkupionej(true, sila.X, "X", zwrot, ref geometry3D, pWezla, v1, v3, v2, dlLinii, grLinii, skalaR, i, dane, obc: obc);
                        i++;
                    }
                }
                else if (sila.typ == TypSily.pretowa_lok && sila.uklad == ObcUklad.lok)
                {
                    // Bar-axis loads use the bar's vectors rescaled to dlGrota, with Z drawn along
                    // −v3.
                    ModelMES.Pret3D pret = Kreator.KolPretowAll.Id(sila.IDpreta);

                    // The load point along the bar uses the same rule as the global bar case
                    // above.
                    pWezla = DajPktNaPrecie_obcSkup(sila, Kreator);
                    v1 = skalujWektor(Kreator.ListaWektorowPreta[pret.ID].vx, dlGrota);
                    v2 = skalujWektor(Kreator.ListaWektorowPreta[pret.ID].vy, dlGrota);
                    v3 = skalujWektor(Kreator.ListaWektorowPreta[pret.ID].vz, dlGrota);

                    if (sila.Z != 0)
                    {
                        zwrot = DajZwrotDoRysowaniaSil(sila.Z, "Z");
                        DodajDanePojedynczejSilySkupionej(true, sila.Z, "Z", zwrot, ref geometry3D, pWezla, -v3, v2, v1, dlLinii, grLinii, skalaR, i, dane, obc: obc);
                        i++;
                    }

                    if (sila.Y != 0)
                    {
                        zwrot = DajZwrotDoRysowaniaSil(sila.Y, "Y");
                        DodajDanePojedynczejSilySkupionej(true, sila.Y, "Y", zwrot, ref geometry3D, pWezla, v2, v3, v1, dlLinii, grLinii, skalaR, i, dane, obc: obc);
                        i++;
                    }

                    if (sila.X != 0)
                    {
                        zwrot = DajZwrotDoRysowaniaSil(sila.X, "X");
                        DodajDanePojedynczejSilySkupionej(true, sila.X, "X", zwrot, ref geometry3D, pWezla, v1, v3, v2, dlLinii, grLinii, skalaR, i, dane, obc: obc);
                        i++;
                    }
                }
                else continue;
            }

            dane.geomModel3D = MeshExtensions.MakeModel(geometry3D, brush);
        }

        /// <summary>
        /// Builds one arrow with its tip at pktWezla: head base pGrota1 sits zwrot·v1 away, the
        /// pyramid aims from there to the node, and a box shaft of width grLinii runs on along
        /// −zwrot·v1 for dlLinii·|v1|. v1 is the arrow axis; v2 and v3 span its cross-section. When
        /// requested and dane is given, label j is written.
        /// </summary>
        private void DodajDanePojedynczejSilySkupionej(bool czyDodacDaneLab, double sila, string typSily, double zwrot, ref MeshGeometry3D mesh, Point3D pktWezla, Vector3D v1, Vector3D v2, Vector3D v3, double dlLinii, double grLinii, double skalaR, int j, Dane3D.DaneObc dane = null,bool ReakcjaGruntu=false, Obc3D obc = Obc3D.skupione)
        {
            Point3D pGrota1 = new Point3D(), pGrota2 = new Point3D();

            int nboki = 6;
            double koefOdnWart = 1.2;

            // With zwrot = 1 the head sits on the −v1 side of the node; with −1 on the +v1 side.
            pGrota1 = pktWezla - zwrot * v1;
            Point3D[] polyPoints;

            // The order of v2 and v3 handed to G3.MakePolygonPoints swaps with the sign of sila.
            if (sila < 0)
                polyPoints = G3.MakePolygonPoints(nboki, pGrota1, skalaR * v2, skalaR * v3);
            else
                polyPoints= G3.MakePolygonPoints(nboki, pGrota1, skalaR * v3, skalaR * v2);

            Vector3D dirzwrotgrota = pktWezla - pGrota1;

            // Each case offsets the box corner by half the line width in the cross-section plane
            // and orders the edge vectors so the long edge lies along −zwrot·v1, away from the
            // node.
            switch (typSily)
            {
                case "Z":                                                       //pionowa skladowa od siły

                    pGrota2 = pGrota1 - ((grLinii * 0.5) * v2 + (grLinii * 0.5) * v3); //środek dla boxa

                    mesh.AddBox(pGrota2, grLinii * v2, -zwrot * v1 * dlLinii, grLinii * v3);    // dodanie startu sily
                    break;



                case "Y":                                                       //składowa pozioma [v3] od siły
                    pGrota2 = pGrota1 - ((grLinii * 0.5) * v2 + (grLinii * 0.5) * v3);

                    mesh.AddBox(pGrota2, grLinii * v3, grLinii * v2, -zwrot * v1 * dlLinii);
                    break;



                case "X":                                                       //składowa pozioma [v1] od siły
                    pGrota2 = pGrota1 - ((grLinii * 0.5) * v3 - (grLinii * 0.5) * v2);
                    mesh.AddBox(pGrota2, -zwrot * dlLinii * v1, grLinii * v3, -grLinii * v2);
                    break;
            }

            // The pyramid is added after the shaft in every case, aimed along pktWezla − pGrota1.
            mesh.AddPyramid(pGrota1, polyPoints, dirzwrotgrota);
            if (czyDodacDaneLab && dane != null)
            {
                // The factor 1.2 puts the label past the far end of the shaft, clear of the
                // symbol.
                dane.Labels_PointLocations[j] = pGrota2 - zwrot * v1 * dlLinii * koefOdnWart;
                Brush background = ReakcjaGruntu ? ust3D.ReakcjeGruntu_brush : ust3D.koloryObciazen[obc];
                Label label = DajPojedynczegoLabela(sila, background, Brushes.Black, FontWeight.FromOpenTypeWeight(400), "{0:F2}", ust3D.Obc_fontSize, ust3D.Obc_opacity, 0);
                dane.Labels[j] = label;
            }
        }

        /// <summary>
        /// Returns +1 or −1: for "Z" and "X" the sign of sila, for "Y" and any other text the
        /// opposite sign; zero counts as positive. Example: sila = −3 gives −1 with "Z" and +1 with
        /// "Y". Callers place the head at node − zwrot·v1, so this picks which side the arrow comes
        /// from.
        /// </summary>
        private double DajZwrotDoRysowaniaSil(double sila, string typSily)
        {
            double zwrot = 0;
            if (sila < 0)
                if (typSily == "Z" || typSily == "X")
                    zwrot = -1;
                else zwrot = 1;
            else
                if (typSily == "Z" || typSily == "X")
                zwrot = 1;
            else zwrot = -1;

            return zwrot;
        }

        /// <summary>
        /// Draws symbols for nodal moments and for bar moments given in global axes; bar moments in
        /// local axes are skipped. Each non-zero component gets one symbol built around the node
        /// and then given the angles chosen here, plus a label, in Mz, My, Mx order. With the
        /// defaults R becomes 0.2 and dlGrota 0.16.
        /// </summary>
        private void DodajObc_MomentySkup(
            Dane3D.DaneObc dane,
            ModelMES.Silownia silka,
            Obc3D obc,
            ModelMES.KreatorModelu Kreator,
            Brush brush,
            double R = 0.5,
            double dlGrota = 0.4,
            double skala = 0.4)
        {
            #region parametry
            // Must equal the number of symbols drawn below, since i indexes these arrays.
            int count = silka.ZadaneObc.Count_M_doWrysowania();
            dane.Labels_PointLocations = new Point3D[count];
            dane.Labels = new Label[count];

            MeshGeometry3D geometry3D = new MeshGeometry3D();

            R *= skala;
            dlGrota *= skala;

            Point3D pktWezlaPoczatk;
            double kat1, kat2, kat3;
            int i = 0;
            #endregion

            // Only nodal moments and global bar moments reach the drawing code; others fall
            // through and use no label slot.
            foreach (ModelMES.MomentSkupiony sila in silka.ZadaneObc.listaMomentowSkupionych)
            {
                if (sila.typ == TypSily.wezlowa || (sila.uklad == ObcUklad.glob && sila.typ == TypSily.pretowa_lok))
                {
                    if (sila.typ == TypSily.wezlowa)
                    {
                        ModelMES.Wezel3D wezel = Kreator.KolWezlowAll.Id(sila.IDwezla);
                        pktWezlaPoczatk = konwertujPunktNa3D(wezel.pkt, Kreator);
                    }
                    else
                    {
                        pktWezlaPoczatk = DajPktNaPrecie_obcMoment(sila, Kreator);
                    }

                    // Mz keeps the built orientation when negative and gets katZ = 180 when
                    // positive.
                    if (sila.Mz != 0)
                    {
                        //jeśli moment jest ujemny obracamy
                        kat1 = 0;
                        kat2 = 0;
                        kat3 = sila.Mz > 0 ? 180 : 0;

                        DodajDanePojedynczegoMomentuSkupionego(sila.Mz, ObcUklad.glob, ref geometry3D, pktWezlaPoczatk, kat1, kat2, kat3, R, dlGrota, i, dane);
                        i++;
                    }

                    // My and Mx both use katX = 90; the sign then selects katY: 0 or 180 for My,
                    // −90 or 90 for Mx.
                    if (sila.My != 0)
                    {
                        kat1 = 90;
                        kat3 = 0;
                        kat2 = sila.My > 0 ? 0 : 180;

                        DodajDanePojedynczegoMomentuSkupionego(sila.My, ObcUklad.glob, ref geometry3D, pktWezlaPoczatk, kat1, kat2, kat3, R, dlGrota, i, dane);
                        i++;
                    }

                    if (sila.Mx != 0)
                    {
                        kat1 = 90;
                        kat3 = 0;
                        kat2 = sila.Mx > 0 ? -90 : 90;

                        DodajDanePojedynczegoMomentuSkupionego(sila.Mx, ObcUklad.glob, ref geometry3D, pktWezlaPoczatk, kat1, kat2, kat3, R, dlGrota, i, dane);
                        i++;
                    }
                }
            }

            dane.geomModel3D = MeshExtensions.MakeModel(geometry3D, brush);
        }

        /// <summary>
        /// Builds a pyramid, a half torus of radius R and a thin post in a private mesh around
        /// pktWezla, applies the D3.Rotate transforms for katX, katY, katZ in that order (only the
        /// non-zero ones) about the node, then merges the result into mesh.
        /// </summary>
        private void DodajDanePojedynczegoMomentuSkupionego(double sila, ObcUklad uklad, ref MeshGeometry3D mesh, Point3D pktWezla, double katX, double katY, double katZ, double R, double dlGrota, int j, Dane3D.DaneObc dane)
        {
            MeshGeometry3D pojedynczy = new MeshGeometry3D();

            Point3D pGrota1 = new Point3D(), pGrota2 = new Point3D();

            int nboki = 6;
            double grTrojk = 0.05;
            double Hmom;
            Point3D[] polyPoints;
            Vector3D R1 = new Vector3D(R, 0, 0);
            Vector3D vx = D3.XVector(dlGrota);
            Vector3D vy = D3.YVector(dlGrota);
            Vector3D vz = D3.ZVector(dlGrota);

            // The head base uses the same −vz offset as the half-torus centre below, at distance R
            // from the node.
            pGrota1 = pktWezla + R1 - vz;
            Point3D vertexPiramid = pGrota1 + vz;
            polyPoints = G3.MakePolygonPoints(nboki, pGrota1, 0.3 * vy, 0.3 * vx);
            Vector3D dirzwrotgrota = vertexPiramid - pGrota1;


            pojedynczy.AddPyramid(pGrota1, polyPoints, dirzwrotgrota);



            // The arguments 0.005, 5 and 20 go to AddHalfTorus as given.
            pojedynczy.AddHalfTorus(pktWezla - vz, R, 0.005, 5, 20, flowerPattern: false);


            pGrota2 = pktWezla - ((grTrojk * 0.5) * vx + (grTrojk * 0.5) * vz);     // prostopadloscian środkowy


            Hmom = dlGrota + R;
            pojedynczy.AddBox(pGrota2, grTrojk * vx, vy * grTrojk, -Hmom * new Vector3D(0, 0, 1));

            // The transforms are applied only to the private mesh, so symbols already merged into
            // mesh are not moved.
            if (katX != 0)
                pojedynczy.ApplyTransformation(D3.Rotate(D3.XVector(1), pktWezla, katX));
            if (katY != 0)
                pojedynczy.ApplyTransformation(D3.Rotate(D3.YVector(1), pktWezla, katY));
            if (katZ != 0)
                pojedynczy.ApplyTransformation(D3.Rotate(D3.ZVector(1), pktWezla, katZ));

            mesh.Merge(pojedynczy);

            if (dane != null)
            {
                // The anchor is read after the transforms, so the label follows the transformed
                // symbol.
                dane.Labels_PointLocations[j] = pojedynczy.Positions[2];
                Label label = DajPojedynczegoLabela(sila, ust3D.koloryObciazen[Obc3D.momenty], Brushes.Black, FontWeight.FromOpenTypeWeight(400), "{0:F2}", ust3D.Obc_fontSize, ust3D.Obc_opacity, 0);
                dane.Labels[j] = label;
            }
        }

        /// <summary>
        /// Draws each line load as a row of arrows joined along their tails, one row and one label
        /// per non-zero component, in Z, Y, X order. Global loads use view axes turned in the
        /// horizontal plane by katX0Y; bar-axis loads use the bar's vectors; any other combination
        /// is skipped.
        /// </summary>
        private void DodajObc_SilyRozlLiniowe(
            Dane3D.DaneObc dane,
            ModelMES.Silownia silka,
            Obc3D obc,
            ModelMES.KreatorModelu Kreator,
            Brush brush,
            double dlGrota = 0.4,
            double dlLinii = 5,
            double grLinii = 0.05,
            double skala = 0.3,
            double skalaR = 0.2,
            double rozstawSilek = 0.5)
        {
            #region parametry
            int count = silka.ZadaneObc.Count_R_doWrysowania();
            dane.Labels_PointLocations = new Point3D[count];
            dane.Labels = new Label[count];

            var geometry3D = new MeshGeometry3D();

            dlGrota *= skala;
            dlLinii *= skala;

            Point3D pktPoczObc, pktKoncoObc;
            Vector3D vx, vy, vz, wektObc;
            double dlObc, deltaObc;
            int i = 0;
            #endregion

            foreach (ModelMES.SilaRozlozona sila in silka.ZadaneObc.listaSilRozlozonych)
            {
                // Loads other than poWspolrz take both ends from their bar; poWspolrz loads use
                // plan coordinates at model Z = 0.
                if (sila.typ != TypSily.poWspolrz)
                {
                    pktPoczObc = DajPktNaPrecie_obcLiniowe(sila, czyPoczatkowy: true, Kreator);
                    pktKoncoObc = DajPktNaPrecie_obcLiniowe(sila, czyPoczatkowy: false, Kreator);
                }
                else
                {
                    var pp = new CDMPunkt(sila.p_wspX, sila.p_wspY, 0);
                    var kk = new CDMPunkt(sila.k_wspX, sila.k_wspY, 0);

                    pktPoczObc = konwertujPunktNa3D(pp, Kreator);
                    pktKoncoObc = konwertujPunktNa3D(kk, Kreator);
                }

                // wektObc spans the whole load and is used as the box edge and for each step of
                // the arrow copies.
                wektObc = pktKoncoObc - pktPoczObc;
                dlObc = Math.Round(Math.Abs(wektObc.Length), 3);
                // Rounding the length to three places matches the three-place rounding of the
                // spacing and of the step counter.
                deltaObc = DajZweryfikowanyRozstawSil(dlObc, rozstawSilek);

                //siły są w jednostkach globalnych
                if (sila.uklad == ObcUklad.glob)
                {
                    //uwzględnienie obrotu względem osi Y tutaj

                    if (sila.katX0Y == 0)
                    {
                        // With no angle the arrow axes are the fixed view X and Z.
                        vx = D3.XVector(dlGrota);
                        vz = D3.ZVector(dlGrota);
                    }
                    else
                    {
                        // katX0Y is in degrees. Example: 90° gives vx = (0, 0, −dlGrota) and vz =
                        // (dlGrota, 0, 0); 0° would match the fixed axes.
                        double alfa = CDM.Deg_Rad(sila.katX0Y);

                        //a -> vx
                        vx = new Vector3D(dlGrota * Math.Cos(alfa), 0, -dlGrota * Math.Sin(alfa));

                        //b -> vz
                        vz = new Vector3D(dlGrota * Math.Sin(alfa), 0, dlGrota * Math.Cos(alfa));
                    }
                    // The vertical axis is the same in both cases.
                    vy = D3.YVector(dlGrota);

                    if (sila.qz != 0)
                    {
                        DodajDanePojedynczegoObcLiniowego(true, sila.qz, "Z", ref geometry3D, pktPoczObc, vy, vx,vz,wektObc, dlObc, deltaObc, dlLinii, grLinii, skalaR, i, dane);
                        i++;
                    }

                    if (sila.qy != 0)
                    {
                        DodajDanePojedynczegoObcLiniowego(true, sila.qy, "Y", ref geometry3D, pktPoczObc, vz,vx,vy, wektObc, dlObc, deltaObc, dlLinii, grLinii, skalaR, i, dane);
                        i++;
                    }

                    if (sila.qx != 0)
                    {
                        DodajDanePojedynczegoObcLiniowego(true, sila.qx, "X", ref geometry3D, pktPoczObc, vx,vz,vy, wektObc, dlObc, deltaObc, dlLinii, grLinii, skalaR, i, dane);
                        i++;
                    }
                }

                //siły są w jednostkach pręta
                else if (sila.typ == TypSily.pretowa_lok && sila.uklad == ObcUklad.lok)
                {
                     // The bar's vectors are rescaled to dlGrota so arrow sizes do not depend on
                     // bar length.
                     ModelMES.Pret3D pret = Kreator.KolPretowAll.Id(sila.IDpreta);
                     vx = skalujWektor(Kreator.ListaWektorowPreta[pret.ID].vx, dlGrota);
                     vy = skalujWektor(Kreator.ListaWektorowPreta[pret.ID].vy, dlGrota);
                    vz = skalujWektor(Kreator.ListaWektorowPreta[pret.ID].vz, dlGrota);

                    if (sila.qz != 0)
                    {
                        DodajDanePojedynczegoObcLiniowego(true, sila.qz, "Z", ref geometry3D, pktPoczObc, -vz, vy, vx,wektObc, dlObc, deltaObc, dlLinii, grLinii, skalaR, i, dane);
                        i++;
                    }

                    if (sila.qy != 0)
                    {
                        DodajDanePojedynczegoObcLiniowego(true, sila.qy, "Y", ref geometry3D, pktPoczObc, vy,vz, vx, wektObc, dlObc, deltaObc, dlLinii, grLinii, skalaR, i, dane);
                        i++;
                    }

                    if (sila.qx != 0)
                    {
                        DodajDanePojedynczegoObcLiniowego(true, sila.qx, "X", ref geometry3D, pktPoczObc, vx,vz,vy,wektObc, dlObc, deltaObc, dlLinii, grLinii, skalaR, i, dane);
                        i++;
                    }
                }

                else continue;
            }

            // One model for all line loads of this call, in the given brush.
            dane.geomModel3D = MeshExtensions.MakeModel(geometry3D, brush);
        }

        /// <summary>
        /// Draws one arrow at the start into SilySkupione and merges it, then a box of width
        /// grLinii along wektObc through the arrow tails. Each loop pass moves that same arrow mesh
        /// by wektObc·deltaObc/dlObc and merges it again, so copies accumulate. Example: dlObc =
        /// 2.0 and spacing 0.5 give deltaObc = 0.4 and copies at 0.4, 0.8, 1.2, 1.6 and 2.0, six
        /// arrows in all.
        /// </summary>
        private void DodajDanePojedynczegoObcLiniowego(bool czyDaneLabDlaLiniowego,double sila, string typSily, ref MeshGeometry3D mesh, Point3D pktPoczObc, Vector3D v1, Vector3D v2, Vector3D v3, Vector3D wektObc, double dlObc, double deltaObc, double dlLinii, double grLinii, double skalaR, int j, Dane3D.DaneObc dane)
        {
            double zwrot = DajZwrotDoRysowaniaSil(sila, typSily);
            double koefOdnWart = 1.1;

            Point3D A;
            var SilySkupione = new MeshGeometry3D();
            // zwrot is worked out here and passed on, so the single arrow and the tail line agree
            // on which side of the load they stand.
            DodajDanePojedynczejSilySkupionej(false, sila, typSily, zwrot, ref SilySkupione, pktPoczObc, v1, v2, v3, dlLinii, grLinii, skalaR, 0, null);
            mesh.Merge(SilySkupione);



            //rysowanie obciążenia liniowego
            double delta = deltaObc;

            // A is the tail line's corner: half a line width off in v2 and v3, then back past the
            // head (zwrot·v1) and the shaft (zwrot·v1·dlLinii).
            A = pktPoczObc - grLinii * 0.5 * v2
                           - grLinii * 0.5 * v3
                           - zwrot * v1;
            A = A - zwrot * v1 * dlLinii;
            mesh.AddBox(A, wektObc, grLinii * v1, grLinii * v2);    // dodanie startu sily

            // The 0.01 tolerance lets the last step land on the end despite rounding; a zero
            // deltaObc skips the loop and so avoids dividing by a zero dlObc.
            while (deltaObc > 0 && delta <= dlObc + 0.01)
            {
                //liniowe
                TranslateTransform3D tr = new TranslateTransform3D(wektObc * (deltaObc / dlObc));
                // The transform is applied to the already-moved mesh, so each pass shifts it one
                // more step.
                SilySkupione.ApplyTransformation(tr);

                //dodanie silki do geometrii
                mesh.Merge(SilySkupione);
                delta = Math.Round(delta + deltaObc, 3);
            }

            if (dane != null)
            {
                Label label;
                // Line-load labels sit at the middle of the load; surface-load edges label their
                // start, in the surface-load colour.
                if (czyDaneLabDlaLiniowego)
                {
                    dane.Labels_PointLocations[j] = A - zwrot * v1 * koefOdnWart + 0.5 * wektObc;
                    label = DajPojedynczegoLabela(sila, ust3D.koloryObciazen[Obc3D.liniowe], Brushes.Black, FontWeight.FromOpenTypeWeight(400), "{0:F2}", ust3D.Obc_fontSize, ust3D.Obc_opacity, 0);
                }
                else
                {
                    dane.Labels_PointLocations[j] = A - zwrot * v1 * koefOdnWart;

                    label = DajPojedynczegoLabela(sila, ust3D.koloryObciazen[Obc3D.powierzchniowe], Brushes.Black, FontWeight.FromOpenTypeWeight(400), "{0:F2}", ust3D.Obc_fontSize, ust3D.Obc_opacity, 0);
                }

                dane.Labels[j] = label;
            }
        }

        /// <summary>
        /// Turns a wanted spacing into one that divides the length evenly: ilosc = floor(length /
        /// spacing) + 1, and the step is length / ilosc rounded to three places. When ilosc ≤ 2 the
        /// step is the whole length, giving arrows at the two ends only.
        /// </summary>
        private double DajZweryfikowanyRozstawSil(double dlugosc, double rozstaw)
        {
            double zweryfinaw = 0;
            // Examples: 2.0 and 0.5 give ilosc = 5 and 0.4; 0.8 and 0.5 give ilosc = 2 and 0.8; a
            // zero length gives ilosc = 1 and 0.
            int ilosc = (int)(dlugosc / rozstaw) + 1;
            if (ilosc <= 2)
            {
                //sila rozłozona
                zweryfinaw = dlugosc;
            }
            else
            {
                zweryfinaw = Math.Round((dlugosc / ilosc), 3);
            }
            return zweryfinaw;
        }

        /// <summary>
        /// Draws each surface load as line loads along every edge of its outline kp, reusing
        /// DodajDanePojedynczegoObcLiniowego with fixed view axes. All edges and components of one
        /// surface write label slot i, so the slot keeps the last one written, and i advances once
        /// per surface.
        /// </summary>
        private void DodajObc_SilyPow(
            Dane3D.DaneObc dane,
            ModelMES.Silownia silka,
            Obc3D obc,
            ModelMES.KreatorModelu Kreator,
            Brush brush,
            double dlGrota = 0.4,
            double dlLinii = 5,
            double grLinii = 0.05,
            double skala = 0.3,
            double skalaR = 0.2,
            double rozstawSilek = 0.3)
        {
            #region parametry
            int count = silka.ZadaneObc.Count_P_doWrysowania();
            dane.Labels_PointLocations = new Point3D[count];
            dane.Labels = new Label[count];

            var geometry3D = new MeshGeometry3D();

            dlGrota *= skala;
            dlLinii *= skala;


            Point3D pktPoczObc;
            Vector3D vx, vy, vz, wektObc;
            double dlObc, deltaObc;
            int i = 0;
            #endregion
            // The axes do not depend on the surface, so they are the same fixed vectors on every
            // pass.
            foreach (ModelMES.SilaPowierzchniowa plate in silka.ZadaneObc.listaSilPowierzchniowych)
            {
                vx = D3.XVector(dlGrota);
                vy = D3.YVector(dlGrota);
                vz = D3.ZVector(dlGrota);

                // The first point is appended to close the outline, so the loop also covers the
                // last-to-first edge.
                plate.kp.Add(plate.kp.listaPkt[0]);

                for (int j = 0; j < plate.kp.Count - 1; j++)
                {
                    var pa = plate.kp.listaPkt[j];
                    var pb = plate.kp.listaPkt[j + 1];

                    pktPoczObc = konwertujPunktNa3D(pa, Kreator);
                    var pktKoncoObc = konwertujPunktNa3D(pb, Kreator);

                    wektObc = pktKoncoObc - pktPoczObc;
                    dlObc = Math.Round(Math.Abs(wektObc.Length), 3);
                    // Each edge gets its own spacing, so arrows are evenly spread per edge.
                    deltaObc = DajZweryfikowanyRozstawSil(dlObc, rozstawSilek);

                    //siły są w jednostkach globalnych
                    if (plate.qz != 0)
                        DodajDanePojedynczegoObcLiniowego(false, plate.qz, "Z", ref geometry3D, pktPoczObc, vy, vx, vz, wektObc, dlObc, deltaObc, dlLinii, grLinii, skalaR, i, dane);

                    if (plate.qy != 0)
                        DodajDanePojedynczegoObcLiniowego(false, plate.qy, "Y", ref geometry3D, pktPoczObc, vz, vx, vy, wektObc, dlObc, deltaObc, dlLinii, grLinii, skalaR, i, dane);

                    if (plate.qx != 0)
                        DodajDanePojedynczegoObcLiniowego(false, plate.qx, "X", ref geometry3D, pktPoczObc, vx, vz, vy, wektObc, dlObc, deltaObc, dlLinii, grLinii, skalaR, i, dane);

                }
                // Removes the appended closing point again so kp ends with the same points it had
                // before.
                plate.kp.listaPkt.RemoveAt(plate.kp.Count - 1);
                i++;
            }
            dane.geomModel3D = MeshExtensions.MakeModel(geometry3D, brush);
        }

        /// <summary>
        /// Draws one symbol and label per non-zero component of each entry at node id_wezla_podp,
        /// in Z, Y, X order; Count_O_doWrysowania must equal that number. With the defaults dlGrota
        /// becomes 0.16 and dlLinii 4.
        /// </summary>
        private void DodajObc_Osiadanie(
            Dane3D.DaneObc dane,
            ModelMES.Silownia silka,
            Obc3D obc,
            ModelMES.KreatorModelu Kreator,
            Brush brush,
            double dlGrota = 0.4,
            double dlLinii = 10,
            double grLinii = 0.05,
            double skalaR = 0.3,
            double skala = 0.4)
        {
            #region parametry
            int count = silka.ZadaneObc.Count_O_doWrysowania();
            dane.Labels_PointLocations = new Point3D[count];
            dane.Labels = new Label[count];

            MeshGeometry3D geometry = new MeshGeometry3D();


            dlGrota *= skala;
            dlLinii *= skala;


            Point3D pktWezla;
            Vector3D vx = D3.XVector(dlGrota);
            Vector3D vy = D3.YVector(dlGrota);
            Vector3D vz = D3.ZVector(dlGrota);

            int counter = 0;
            #endregion

            foreach (ModelMES.Osiadanie osiadanie in silka.ZadaneObc.listaOsiadan)
            {
                // The node comes from KolWezlowAll by id_wezla_podp.
                ModelMES.Wezel3D wezel = Kreator.KolWezlowAll.Id(osiadanie.id_wezla_podp);
                pktWezla = konwertujPunktNa3D(wezel.pkt, Kreator);

                if (osiadanie.z != 0)
                {
                    DodajDanePojedynczegoOsiadania(osiadanie.z, "Z", ref geometry, pktWezla, vy, vx, vz, dlLinii, grLinii, skalaR, counter, dane);
                    counter++;
                }

                if (osiadanie.y != 0)
                {
                    DodajDanePojedynczegoOsiadania(osiadanie.y, "Y", ref geometry, pktWezla, vz, vx, vy, dlLinii, grLinii, skalaR, counter, dane);
                    counter++;
                }

                if (osiadanie.x != 0)
                {
                    DodajDanePojedynczegoOsiadania(osiadanie.x, "X", ref geometry, pktWezla, vx, vz, vy, dlLinii, grLinii, skalaR, counter, dane);
                    counter++;
                }
            }

            dane.geomModel3D = MeshExtensions.MakeModel(geometry, brush);
        }

        /// <summary>
        /// Builds an arrow with its tip on the node plus two boxes from the node along ±v2, each
        /// 0.3·dlLinii long, then moves the whole symbol by zwrot·v1·(1 + dlLinii) so it stands off
        /// the node.
        /// </summary>
        private void DodajDanePojedynczegoOsiadania(double sila, string typSily, ref MeshGeometry3D mesh, Point3D pktWezla, Vector3D v1, Vector3D v2, Vector3D v3, double dlLinii, double grLinii, double skalaR, int j, Dane3D.DaneObc dane)
        {
            double zwrot = DajZwrotDoRysowaniaSil(sila, typSily);
            MeshGeometry3D meshSila = new MeshGeometry3D();

            DodajDanePojedynczejSilySkupionej(false, sila, typSily, zwrot, ref meshSila, pktWezla, v1, v2, v3, dlLinii, grLinii, skalaR, 0, null);
            // The two boxes run in opposite directions from the node, forming one bar across the
            // arrow tip.
            meshSila.AddBox(pktWezla, grLinii * v3, -zwrot * v2 * 0.3 * dlLinii, v1 * grLinii);
            meshSila.AddBox(pktWezla, grLinii * v3, zwrot * v2 * 0.3 * dlLinii, v1 * grLinii);

            // The offset is zwrot·v1 for the head plus zwrot·v1·dlLinii for the shaft.
            Point3D beginPoint = pktWezla + zwrot * v1;
            beginPoint = beginPoint + zwrot * v1 * dlLinii;
            TranslateTransform3D tr = new TranslateTransform3D(beginPoint - pktWezla);
            meshSila.ApplyTransformation(tr);

            mesh.Merge(meshSila);

            if (dane != null)
            {
                // The label uses four decimals, more than the other load labels.
                dane.Labels_PointLocations[j] = beginPoint - zwrot * v2 * 0.3 * dlLinii;
                Label label = DajPojedynczegoLabela(sila, ust3D.koloryObciazen[Obc3D.osiadanie], Brushes.Black, FontWeight.FromOpenTypeWeight(400), "{0:F4}", ust3D.Obc_fontSize, ust3D.Obc_opacity, 0);
                dane.Labels[j] = label;
            }
        }

        /// <summary>
        /// Draws a symbol per non-zero dT component on each bar near its start node, in Y, Z, X
        /// order, with one label each. zwrot is −1 for a positive value and +1 otherwise. With the
        /// defaults dlLinii becomes 0.2 and lines are 0.008 thick.
        /// </summary>
        private void DodajObc_Temp(
            Dane3D.DaneObc dane,
            ModelMES.Silownia silka,
            Obc3D obc,
            ModelMES.KreatorModelu Kreator,
            Brush brush,
            double dlLinii = 0.5,
            double grLinii = 0.008,
            double skala = 0.4)
        {
            #region parametry
            int count = silka.ZadaneObc.Count_T_doWrysowania();
            dane.Labels_PointLocations = new Point3D[count];
            dane.Labels = new Label[count];

            HashSet<Edge> edges = new HashSet<Edge>();
            MeshGeometry3D geometry = new MeshGeometry3D();

            dlLinii *= skala;

            ModelMES.Pret3D pret;
            Vector3D vx, vy, vz;
            int i = 0;
            #endregion

            foreach (ModelMES.Temperatura temp in silka.ZadaneObc.listaTemperatur)
            {
                double zwrot;
                // The bar's vectors and start node are read once and shared by its three symbols.
                pret = Kreator.KolPretowAll.Id(temp.IDpreta);
                vx = Kreator.ListaWektorowPreta[pret.ID].vx;
                vy = Kreator.ListaWektorowPreta[pret.ID].vy;
                vz = Kreator.ListaWektorowPreta[pret.ID].vz;

                CDMPunkt pktPreta = pret.Wi.pkt;
                Point3D punktStrzalki = konwertujPunktNa3D(pktPreta, Kreator);
                if (temp.dTY != 0)
                {
                    // A positive dTY gives zwrot = −1, which decides which side the zig-zag peak
                    // points to.
                    zwrot = temp.dTY > 0 ? -1 : 1;
                    DodajDanePojedynczejTemp(temp.dTY, "Y", zwrot, ref geometry, ref edges, punktStrzalki, vx, vy, vz, dlLinii, grLinii, i, dane);
                    i++;
                }

                if (temp.dTZ != 0)
                {
                    zwrot = temp.dTZ > 0 ? -1 : 1;
                    // For Z the vz and vy arguments are swapped, so its zig-zag is offset along vz
                    // instead of vy.
                    DodajDanePojedynczejTemp(temp.dTZ, "Z", zwrot, ref geometry, ref edges, punktStrzalki, vx, vz, vy, dlLinii, grLinii, i, dane);
                    i++;
                }

                if (temp.dTX != 0)
                {
                    zwrot = temp.dTX > 0 ? -1 : 1;
                    DodajDanePojedynczejTemp(temp.dTX, "X", zwrot, ref geometry, ref edges, punktStrzalki, vx, vy, vz, dlLinii, grLinii, i, dane);
                    i++;
                }
            }

            dane.geomModel3D = MeshExtensions.MakeModel(geometry, brush);
        }

        /// <summary>
        /// Draws one symbol as thin edges. k sets how far along v1 it starts (0.35, 0.4 or 0.6 of
        /// v1), so the Y, Z and X symbols on one bar do not overlap. The label goes to P, the peak
        /// or corner of the main shape.
        /// </summary>
        private void DodajDanePojedynczejTemp(double sila, string typSily, double zwrot, ref MeshGeometry3D mesh, ref HashSet<Edge> edges, Point3D pktWezla, Vector3D v1, Vector3D v2, Vector3D v3, double dlLinii, double grLinii, int i, Dane3D.DaneObc dane)
        {
            Point3D A, B, C, P;
            double k;

            // For Y and Z: a peak A–B–C offset by zwrot·v2, then a short stroke A–B beside it
            // crossed at its midpoint by a stroke C–D along v2.
            if (typSily == "Y")
                k = 0.35;
            else if (typSily == "Z")
                k = 0.4;
            else
                k = 0.6;

            if (typSily == "Y" || typSily == "Z")
            {
                // ustawienie strzałki 
                A = pktWezla + k * v1;

                // v1 and v2 are rescaled only after A is placed, so k uses the original v1.
                v1 = skalujWektor(v1, 0.5 * dlLinii);
                v2 = skalujWektor(v2, dlLinii);

                B = A + v1 + zwrot * v2;
                C = A + 2d * v1;

                mesh.AddPolygonEdges(edges, grLinii, A, B);       // tworzeie czerwonej linii strzałki
                mesh.AddPolygonEdges(edges, grLinii, B, C);

                P = B;

                // The second stroke starts halfway along the first segment, offset by a third of
                // v2.
                A = A + 0.5 * v1 + zwrot * 0.33 * v2;
                B = A + v1;

                mesh.AddPolygonEdges(edges, grLinii, A, B);

                C = A + 0.5 * v1 + zwrot * 0.25 * v2;

                Point3D D = C - zwrot * 0.5 * v2;

                mesh.AddPolygonEdges(edges, grLinii, C, D);

            }
            else
            {
                // For X: three sides of a rectangle A–B–C–D with vSum = v2 + v3, then a stroke
                // along v1, crossed by a stroke along vSum only for a positive value.
                A = pktWezla + k * v1;

                v1 = skalujWektor(v1, dlLinii);
                v2 = skalujWektor(v2, dlLinii);
                v3 = skalujWektor(v3, dlLinii);

                // vSum combines both cross directions so the X symbol sits diagonally off the bar.
                Vector3D vSum = v2 + v3;

                B = A + vSum;
                C = B + v1;
                Point3D D = C - vSum;

                mesh.AddPolygonEdges(edges, grLinii, A, B);
                mesh.AddPolygonEdges(edges, grLinii, B, C);
                mesh.AddPolygonEdges(edges, grLinii, C, D);

                P = C;

                A = A + 0.5 * vSum + 0.25 * v1;
                B = A + 0.5 * v1;

                mesh.AddPolygonEdges(edges, grLinii, A, B);

                // Negative values keep only the single stroke.
                if (sila > 0)
                {
                    C = A + 0.25 * v1 - 0.25 * vSum;
                    D = C + 0.5 * vSum;
                    mesh.AddPolygonEdges(edges, grLinii, C, D);
                }
            }

            // P was taken before A and B were reused, so it is still the peak or corner of the
            // first shape.
            if (dane != null)
            {
                dane.Labels_PointLocations[i] = P;
                Label label = DajPojedynczegoLabela(sila, ust3D.koloryObciazen[Obc3D.temperatura], Brushes.Black, FontWeight.FromOpenTypeWeight(400), "{0:F2}", ust3D.Obc_fontSize, ust3D.Obc_opacity, 0);
                dane.Labels[i] = label;
            }
        }



        /// <summary>
        /// Builds one text label per support of load case IDprzyp in rzad.FinalMESsupports, listing
        /// each reaction component whose magnitude exceeds 0.1. Returns null when the model, row or
        /// reactions are missing. Example for a support without jestLozyskiem with Fx = 12.34, Fz =
        /// −0.05 and My = 3: "Rx = 12.3; My = 3.0; ".
        /// </summary>
        public Dane3D.DaneLab DajDaneLab_Reakcji_pojElementu(ModelMES.KreatorModelu Kreator, Podpora.RzadPali rzad, ModelMES.WynikiMES.PretyWyniki wynStat, int IDprzyp)
        {
            Dane3D.DaneLab wynik = null;
            int wskLabel = 0;
            string kodReakcji = "";


            if (Kreator != null && rzad != null && wynStat.ListaReakcji != null && wynStat.ListaReakcji.Count > 0)
            {
                // The arrays are sized from the same list that the loop walks, so every support
                // gets one slot.
                int count = rzad.FinalMESsupports[IDprzyp].listaPodpor.Count;
                wynik = new Dane3D.DaneLab();
                wynik.Labels_PointLocations = new Point3D[count];
                wynik.Labels = new Label[count];

                foreach (ModelMES.Podpora pd in rzad.FinalMESsupports[IDprzyp].listaPodpor)
                {
                    kodReakcji = "";

                    CDMPunkt wezelPD = pd.wezel.pkt;
                    // Supports with jestLozyskiem get their label 0.7 lower; the others just below
                    // and beside the node.
                    Point3D ptPD = pd.jestLozyskiem ? konwertujPunktNa3D(wezelPD, Kreator) - new Vector3D(0, 0.7, 0) : konwertujPunktNa3D(wezelPD, Kreator) - new Vector3D(-0.05, 0.10, 0);
                    wynik.Labels_PointLocations[wskLabel] = ptPD;

                    // ListaReakcji is indexed by support ID, so every listed support needs an
                    // entry.
                    ModelMES.WynikiMES.Reakcje reakcja = wynStat.ListaReakcji[pd.ID];
                    // Supports with jestLozyskiem stack components on separate lines; the others
                    // keep one line separated by "; ". Mz is appended last with no separator.
                    string przeskok = pd.jestLozyskiem ? "\n" : "; ";

                    if (Math.Abs(reakcja.Fx) > 0.1)
                        kodReakcji = "Rx = " + string.Format("{0:F1}", reakcja.Fx) + przeskok;
                    if (Math.Abs(reakcja.Fy) > 0.1)
                        kodReakcji += "Ry = " + string.Format("{0:F1}", reakcja.Fy) + przeskok;
                    if (Math.Abs(reakcja.Fz) > 0.1)
                        kodReakcji += "Rz = " + string.Format("{0:F1}", reakcja.Fz) + przeskok;
                    if (Math.Abs(reakcja.Mx) > 0.1)
                        kodReakcji += "Mx = " + string.Format("{0:F1}", reakcja.Mx) + przeskok;
                    if (Math.Abs(reakcja.My) > 0.1)
                        kodReakcji += "My = " + string.Format("{0:F1}", reakcja.My) + przeskok;
                    if (Math.Abs(reakcja.Mz) > 0.1)
                        kodReakcji += "Mz = " + string.Format("{0:F1}", reakcja.Mz);

                    // Value 0 with the text as content: if no component exceeds 0.1, the label is
                    // empty.
                    Label label = DajPojedynczegoLabela(0, ust3D.ReakcjeBrush, ust3D.ReakcjeFontColor, FontWeight.FromOpenTypeWeight(400), "{0:F1}", ust3D.Reakcje_fontSize, ust3D.Reakcje_opacity, 0, kodReakcji);
                    wynik.Labels[wskLabel] = label;
                    wskLabel++;
                }
            }

            return wynik;
        }

        /// <summary>
        /// Draws the point forces flagged as ground reactions whose node is in row.MESknots, in the
        /// ground-reaction colour; nothing is built unless there is at least one point force.
        /// </summary>
        public Dane3D.DaneObc DajDane3D_ReakcjeGruntu(ModelMES.Silownia silka, ModelMES.KreatorModelu Kreator, Podpora.RzadPali row)
        {
            Dane3D.DaneObc dane = new Dane3D.DaneObc();
            Brush brush = ust3D.ReakcjeGruntu_brush;

            if (silka != null && silka.ZadaneObc.Count_S > 0)
                DodajSilySkupReakcjiGruntu(dane, silka, Kreator, brush, row);

            return dane;
        }

        /// <summary>
        /// Defaults give dlGrota 0.16 and dlLinii 2, the same arrow size as ordinary point forces.
        /// </summary>
        private void DodajSilySkupReakcjiGruntu(
            Dane3D.DaneObc dane,
            ModelMES.Silownia silka,
            ModelMES.KreatorModelu Kreator,
            Brush brush,
            Podpora.RzadPali row,
            double dlGrota = 0.4,
            double dlLinii = 5,
            double grLinii = 0.05,
            double skalaR = 0.3,
            double skala = 0.4)
        {
            #region parametry

            int count = 0;

            List<ModelMES.SilaSkupiona> listaSil = new List<ModelMES.SilaSkupiona>();
            foreach (ModelMES.SilaSkupiona sila in silka.ZadaneObc.listaSilSkupionych)
            {
                // Only forces on nodes of this row are kept, so other rows' reactions are not
                // drawn here.
                if (sila.czyReakcjaGruntu && (row.MESknots.listaWezlow3D.Find(wezel => wezel.ID == sila.IDwezla) != null))
                {
                    listaSil.Add(sila);
                    if (sila.X != 0) count++;
                    if (sila.Y != 0) count++;
                    if (sila.Z != 0) count++;
                }
            }

            // The count was summed with the same non-zero tests the drawing loop uses, so the
            // arrays match the components drawn.
            dane.Labels_PointLocations = new Point3D[count];
            dane.Labels = new Label[count];

            MeshGeometry3D geometry3D = new MeshGeometry3D();

            dlGrota *= skala;
            dlLinii *= skala;

            Vector3D v1, v2, v3;
            double zwrot;
            int i = 0;
            Point3D pWezla;

            #endregion

            foreach (ModelMES.SilaSkupiona sila in listaSil)
            {
                v1 = D3.XVector(dlGrota);
                v2 = D3.YVector(dlGrota);
                v3 = D3.ZVector(dlGrota);

                ModelMES.Wezel3D wezel = Kreator.KolWezlowAll.Id(sila.IDwezla);
                pWezla = konwertujPunktNa3D(wezel.pkt, Kreator);

                if (sila.Z != 0)
                {
                    zwrot = DajZwrotDoRysowaniaSil(sila.Z, "Z");
                    DodajDanePojedynczejSilySkupionej(true, sila.Z, "Z", zwrot, ref geometry3D, pWezla, v2, v1, v3, dlLinii, grLinii, skalaR, i, dane, ReakcjaGruntu: true);
                    i++;
                }

                if (sila.Y != 0)
                {
                    zwrot = DajZwrotDoRysowaniaSil(sila.Y, "Y");
                    DodajDanePojedynczejSilySkupionej(true, sila.Y, "Y", zwrot, ref geometry3D, pWezla, v3, v1, v2, dlLinii, grLinii, skalaR, i, dane, ReakcjaGruntu: true);
                    i++;
                }

                if (sila.X != 0)
                {
                    zwrot = DajZwrotDoRysowaniaSil(sila.X, "X");
                    DodajDanePojedynczejSilySkupionej(true, sila.X, "X", zwrot, ref geometry3D, pWezla, v1, v3, v2, dlLinii, grLinii, skalaR, i, dane, ReakcjaGruntu: true);
                    i++;
                }
            }

            dane.geomModel3D = MeshExtensions.MakeModel(geometry3D, brush);
        }

        /// <summary>
        /// Builds one combined model of the pile bodies in active rows of the current set's three
        /// row collections, each skipped when null.
        /// </summary>
        public GeometryModel3D DajGeomModelWizualizacji(Podpora.UstrojPalowy UP, List<Dane3D.PojElemDGV> listaElem, int aktywnyNrUkladuPali)
        {
            GeometryModel3D geomModel3D = new GeometryModel3D();
            // Positions and directions come from the kreator stored under aktywnyNrUkladuPali in
            // UP.RezultatyMES.
            ModelMES.KreatorModelu Kreator = UP.RezultatyMES[aktywnyNrUkladuPali].kreator; ;
            MeshGeometry3D mesh = new MeshGeometry3D();
            Brush brush = ust3D.PaleWizual3D_brush;


            if (UP.currentSet.rowsOfPiles_mF != null)
                DodajMeshWizualizacjiPaliPodCzesciaFund(UP, listaElem, UP.currentSet.rowsOfPiles_mF, Kreator, ref mesh);

            if (UP.currentSet.rowsOfPiles_cL != null)
                DodajMeshWizualizacjiPaliPodCzesciaFund(UP, listaElem, UP.currentSet.rowsOfPiles_cL, Kreator, ref mesh);

            if (UP.currentSet.rowsOfPiles_cP != null)
                DodajMeshWizualizacjiPaliPodCzesciaFund(UP, listaElem, UP.currentSet.rowsOfPiles_cP, Kreator, ref mesh);

            geomModel3D = MeshExtensions.MakeModel(mesh, brush);
            return geomModel3D;
        }
        /// <summary>
        /// For each row marked aktywny in listaElem, each pile is drawn along its first bar from
        /// that bar's start node for length pal.L: a 20-sided cylinder of radius fi/2, or a box B
        /// by H centred on the axis.
        /// </summary>
        private void DodajMeshWizualizacjiPaliPodCzesciaFund(Podpora.UstrojPalowy UP, List<Dane3D.PojElemDGV> listaElem, ObservableCollection<Podpora.RzadPali> rzedy, ModelMES.KreatorModelu Kreator, ref MeshGeometry3D mesh)
        {
            Vector3D vx, vy, vz;
            foreach (Podpora.RzadPali row in rzedy)
            {
                // Every row must have an entry in listaElem with the same nr, since Find's result
                // is used directly.
                if (listaElem.Find(el => el.nr == row.nr).aktywny)
                {
                    foreach (Podpora.Pal pal in row.piles)
                    {
                        // Each pile must have at least one bar; only the first one sets position
                        // and direction.
                        ModelMES.Pret3D pret = pal.MESbars.listaPretow3D[0];
                        Vector3D v1 = Kreator.ListaWektorowPreta[pret.ID].vx;
                        Vector3D v2 = Kreator.ListaWektorowPreta[pret.ID].vy;
                        Vector3D v3 = Kreator.ListaWektorowPreta[pret.ID].vz;
                        Point3D startPoint = konwertujPunktNa3D(pret.Wi.pkt, Kreator);

                        // Normalising and multiplying by pal.L makes the body length independent
                        // of the bar vector's own length.
                        vx = v1 / v1.Length * pal.L;

                        if (UP.crossSectionType == TypPrzekrPopPala.okragly)
                        {
                            // Half of fi in each cross direction gives the polygon its radius.
                            vy = v2 / v2.Length * 0.5 * UP.fi;
                            vz = v3 / v3.Length * 0.5 * UP.fi;

                            var polygon = G3.MakePolygonPoints(20, startPoint, vy, vz);
                            mesh.AddCylinder(polygon, vx, true);
                        }
                        else
                        {
                            vy = v2 / v2.Length * UP.B;
                            vz = v3 / v3.Length * UP.H;

                            // pa starts half B to one side and half H to the other, so the box
                            // edges −vy and vz span it symmetrically about the axis.
                            Point3D pa = startPoint + 0.5 * vy - 0.5 * vz;
                            mesh.AddBox(pa, -vy, vx, vz);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same bodies as DajGeomModelWizualizacji, but one model per pile keyed by pal.nr;
        /// Dictionary.Add throws on a repeated pile number.
        /// </summary>
        public Dictionary<int, GeometryModel3D> DajSlownikGeomModelWizualizacjiPali(Podpora.UstrojPalowy UP, List<Dane3D.PojElemDGV> listaElem, int aktywnyNrUkladuPali)
        {
            Dictionary<int, GeometryModel3D> slownikGF = new Dictionary<int, GeometryModel3D>();
            ModelMES.KreatorModelu Kreator = UP.RezultatyMES[aktywnyNrUkladuPali].kreator;
            Brush brush = ust3D.PaleWizual3D_brush;

            // Rows come from the set in UP.pilesSets whose nr equals aktywnyNrUkladuPali.
            var ukladPali = UP.pilesSets.ToList().Find(el => el.nr == aktywnyNrUkladuPali);
            if (UP.currentSet.rowsOfPiles_mF != null)
                DodajModelGeom3DWizualizacjiPaliPodCzesciaFund(slownikGF, UP, listaElem, ukladPali.rowsOfPiles_mF, Kreator, brush);

            // The two side collections are added only when the foundation type is ceowy.
            if (UP.fundPlate.fundType == TypFund.ceowy)
            {
                if (UP.currentSet.rowsOfPiles_cL != null)
                    DodajModelGeom3DWizualizacjiPaliPodCzesciaFund(slownikGF, UP, listaElem, ukladPali.rowsOfPiles_cL, Kreator, brush);

                if (UP.currentSet.rowsOfPiles_cP != null)
                    DodajModelGeom3DWizualizacjiPaliPodCzesciaFund(slownikGF, UP, listaElem, ukladPali.rowsOfPiles_cP, Kreator, brush);
            }

            return slownikGF;
        }

        /// <summary>
        /// Per-pile version of DodajMeshWizualizacjiPaliPodCzesciaFund: each pile gets its own mesh
        /// and model with the shared brush.
        /// </summary>
        private void DodajModelGeom3DWizualizacjiPaliPodCzesciaFund(Dictionary<int, GeometryModel3D> slownik, Podpora.UstrojPalowy UP, List<Dane3D.PojElemDGV> listaElem, ObservableCollection<Podpora.RzadPali> rzedy, ModelMES.KreatorModelu Kreator, Brush brush)
        {
            Vector3D vx, vy, vz;

            foreach (Podpora.RzadPali row in rzedy)
            {
                if (listaElem.Find(el => el.nr == row.nr).aktywny)
                {
                    foreach (Podpora.Pal pal in row.piles)
                    {
                        GeometryModel3D pojPalGFmodel3D = new GeometryModel3D();
                        MeshGeometry3D pojPalMesh = new MeshGeometry3D();

                        ModelMES.Pret3D pret = pal.MESbars.listaPretow3D[0];
                        Vector3D v1 = Kreator.ListaWektorowPreta[pret.ID].vx;
                        Vector3D v2 = Kreator.ListaWektorowPreta[pret.ID].vy;
                        Vector3D v3 = Kreator.ListaWektorowPreta[pret.ID].vz;
                        Point3D startPoint = konwertujPunktNa3D(pret.Wi.pkt, Kreator);

                        vx = v1 / v1.Length * pal.L;

                        if (UP.crossSectionType == TypPrzekrPopPala.okragly)
                        {
                            vy = v2 / v2.Length * 0.5 * UP.fi;
                            vz = v3 / v3.Length * 0.5 * UP.fi;

                            var polygon = G3.MakePolygonPoints(20, startPoint, vy, vz);
                            pojPalMesh.AddCylinder(polygon, vx, true);
                        }
                        else
                        {
                            vy = v2 / v2.Length * UP.B;
                            vz = v3 / v3.Length * UP.H;

                            Point3D pa = startPoint + 0.5 * vy - 0.5 * vz;
                            pojPalMesh.AddBox(pa, -vy, vx, vz);
                        }
                        pojPalGFmodel3D = MeshExtensions.MakeModel(pojPalMesh, brush);
                        // Piles are keyed by pal.nr, so numbers must be unique across all
                        // collections added to one dictionary.
                        slownik.Add(pal.nr, pojPalGFmodel3D);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a short body of height wys centred on the node along the pile's first bar: a
        /// cylinder of radius 0.6·fi, against 0.5·fi for the pile, or a box 1.1 times B and H, so
        /// it shows outside the pile body.
        /// </summary>
        private GeometryModel3D DajModelAktywnegoWezlaWizualizacjiPala(Podpora.Pal pal, ModelMES.Wezel3D wezel, Podpora.UstrojPalowy UP, ModelMES.KreatorModelu Kreator, Brush brush, double wys)
        {
            GeometryModel3D modelAoznWezlaPala = new GeometryModel3D();
            Vector3D vx, vy, vz;
            MeshGeometry3D oznPalMesh = new MeshGeometry3D();

            ModelMES.Pret3D pret = pal.MESbars.listaPretow3D[0];
            Vector3D v1 = Kreator.ListaWektorowPreta[pret.ID].vx;
            Vector3D v2 = Kreator.ListaWektorowPreta[pret.ID].vy;
            Vector3D v3 = Kreator.ListaWektorowPreta[pret.ID].vz;
            Point3D startPoint = konwertujPunktNa3D(wezel.pkt, Kreator);

            vx = v1 / v1.Length * wys;
            // Stepping back half of vx centres the marker on the node along the pile.
            startPoint = startPoint - 0.5 * vx;


            if (UP.crossSectionType == TypPrzekrPopPala.okragly)
            {
                // 0.6·fi against the pile's 0.5·fi makes the marker 20% wider.
                vy = v2 / v2.Length * 0.6 * UP.fi;
                vz = v3 / v3.Length * 0.6 * UP.fi;

                var polygon = G3.MakePolygonPoints(20, startPoint, vy, vz);
                oznPalMesh.AddCylinder(polygon, vx, true);
            }
            else
            {
                vy = v2 / v2.Length * 1.1 * UP.B;
                vz = v3 / v3.Length * 1.1 * UP.H;

                Point3D pa = startPoint + 0.5 * vy - 0.5 * vz;
                oznPalMesh.AddBox(pa, -vy, vx, vz);
            }

            return modelAoznWezlaPala = MeshExtensions.MakeModel(oznPalMesh, brush);
        }

        /// <summary>
        /// Stacks one box per soil layer downward from pLD, each L along view X, B along view Z and
        /// its thickness downward, with a text plate. Colours start at RGB (100, 150, 100) with
        /// alpha 150; each later layer adds 20 to red and green and subtracts 20 from blue.
        /// </summary>
        public List<GeometryModel3D> DajListeGeomModelWizualizacjiPodloza(Grunt.PodlozeGruntowe PG, ModelMES.KreatorModelu kreator, CDMPunkt pLD, double B, double L)
        {
            List<GeometryModel3D> listaModeliGruntu = new List<GeometryModel3D>();
            Point3D pt = konwertujPunktNa3D(pLD, kreator);
            Vector3D vx = new Vector3D(L, 0, 0);
            Vector3D vz = new Vector3D(0, 0, B);
            Vector3D vy;

            byte ALPHA = 150;
            byte xSzary = 100, zSzary = 100;


            if (PG != null)
            {
                foreach (Grunt.WarstwaGruntu warstwa in PG.soilLayers)
                {
                    GeometryModel3D geomModel3D = new GeometryModel3D();
                    MeshGeometry3D mesh = new MeshGeometry3D();


                    // Alpha is fixed at 150; ALPHA goes into the green channel.
                    var brush = new SolidColorBrush(Color.FromArgb(150, zSzary, ALPHA, xSzary));

                    // The layer's height vector points down, since view Y is model Z.
                    vy = new Vector3D(0, -warstwa.thickness, 0);

                    mesh.AddBox(pt, vx, vy, vz);

                    geomModel3D = MeshExtensions.MakeModel(mesh, brush);
                    listaModeliGruntu.Add(geomModel3D);


                    string tekst = $"Warstwa nr {warstwa.nr}. Miąższość {warstwa.thickness} m";
                    // The text uses the layer's nr and thickness as stored.
                    DodajTekstWarstwy(ref listaModeliGruntu, pt, vy, tekst, brush);

                    // Point3D is a struct, so this only moves the local anchor to the current
                    // layer's bottom for the next layer.
                    pt.Y -= warstwa.thickness;
                    zSzary += 20; ALPHA += 20; xSzary -= 20;
                }
            }

            return listaModeliGruntu;
        }

        /// <summary>
        /// Places a 3 by 0.3 text plate at the layer's bottom edge: pktLD plus the downward
        /// thickness vector passed as vz, 0.05 forward in Z.
        /// </summary>
        private void DodajTekstWarstwy(ref List<GeometryModel3D> lista, Point3D pktLD, Vector3D vz, string tekst, Brush bg)
        {
            MeshGeometry3D mesh = new MeshGeometry3D();

            // The 0.05 shift in Z keeps the plate just off the box face.
            Point3D pa = new Point3D(pktLD.X, pktLD.Y, pktLD.Z + 0.05) + vz;
            Point3D pb = new Point3D(pa.X + 3, pa.Y, pa.Z);
            Point3D pc = new Point3D(pa.X, pa.Y + 0.3, pa.Z);
            Point3D pd = new Point3D(pc.X + 3, pc.Y, pc.Z);

            // Corners are passed as bottom-left, bottom-right, top-right, top-left, and the model
            // AddFittedText returns is added to the list.
            lista.Add(mesh.AddFittedText(tekst, pa, pb, pd, pc, bg, Brushes.Black, TextAlignment.Center));
        }

        /// <summary>
        /// Replaces the node layer: the old group is first removed from the root, then a new group
        /// is built and shown; every Rysuj… method below follows this remove, rebuild, show order.
        /// </summary>
        public void RysujWezlyPoZmianieElem(List<GeometryModel3D> listaModeli)
        {
            // Removing first matters: the old group is still the one in modelGroupWezly, and after
            // reassignment it could no longer be removed.
            PokazUkryjWezly(false);

            modelGroupWezly = new Model3DGroup();
            foreach (var geomModel in listaModeli)
            {
                modelGroupWezly.Children.Add(geomModel);
            }

            PokazUkryjWezly(true);
        }

        /// <summary>
        /// Adds or removes the group in the root. Adding does not check whether it is already
        /// present, so a layer that is showing should not be shown again; removing an absent group
        /// leaves the root unchanged.
        /// </summary>
        public void PokazUkryjWezly(bool pokaz)
        {
            if (modelGroupWezly != null)
            {
                if (pokaz)
                    modelGroupGlowny.Children.Add(modelGroupWezly);
                else
                    modelGroupGlowny.Children.Remove(modelGroupWezly);
            }
        }

        /// <summary>
        /// Same replace pattern for the bar layer.
        /// </summary>
        public void RysujPretyPoZmianieElem(List<GeometryModel3D> listaModeli)
        {
            PokazUkryjPrety(false);

            modelGroupPrety = new Model3DGroup();
            foreach (var geomModel in listaModeli)
            {
                modelGroupPrety.Children.Add(geomModel);
            }

            PokazUkryjPrety(true);
        }

        /// <summary>
        /// Show or hide the bar layer, with the same rule as PokazUkryjWezly.
        /// </summary>
        public void PokazUkryjPrety(bool pokaz)
        {
            if (modelGroupPrety != null)
            {
                if (pokaz)
                    modelGroupGlowny.Children.Add(modelGroupPrety);
                else
                    modelGroupGlowny.Children.Remove(modelGroupPrety);
            }
        }

        /// <summary>
        /// Adds the global axes once; the Contains check stops repeated calls from adding another
        /// copy, and the group is rebuilt only when it is not in the root.
        /// </summary>
        public void DodajGlobalnyUkladWsp(ModelMES.KreatorModelu Kreator)
        {
            // On the first call the group is null, Contains is false and the group is created.
            if (!modelGroupGlowny.Children.Contains(modelGroupLUWglobalny))
            {
                modelGroupLUWglobalny = new Model3DGroup();
                CDMPunkt cdm0 = new CDMPunkt(0, 0, 0);
                // The origin goes through konwertujPunktNa3D, so the axes sit at the model origin
                // within the recentred scene.
                Point3D pt0 = konwertujPunktNa3D(cdm0, Kreator);

                MeshExtensions.AddAxes(modelGroupLUWglobalny, pt0, axisLength: 1.0, zOffset: 0.1, cross: 0.05);
                modelGroupGlowny.Children.Add(modelGroupLUWglobalny);
            }
        }

        /// <summary>
        /// Same replace pattern for the local-axis triads.
        /// </summary>
        public void RysujLUWyPoZmianieElem(List<GeometryModel3D> listaModeli)
        {
            PokazUkryjLUWy(false);

            modelGroupLUWyLok = new Model3DGroup();
            foreach (var geomModel in listaModeli)
            {
                modelGroupLUWyLok.Children.Add(geomModel);
            }

            PokazUkryjLUWy(true);
        }
        /// <summary>
        /// Show or hide the local-axis layer with the same no-duplicate rule.
        /// </summary>
        public void PokazUkryjLUWy(bool pokaz)
        {
            if (modelGroupLUWyLok != null)
            {
                if (pokaz)
                    modelGroupGlowny.Children.Add(modelGroupLUWyLok);
                else
                    modelGroupGlowny.Children.Remove(modelGroupLUWyLok);
            }
        }
        /// <summary>
        /// The mesh layer holds a single model, unlike the list-based layers.
        /// </summary>
        public void RysujSiatkeRusztuPoZmianieElem(GeometryModel3D model)
        {
            PokazUkryjSiatke(false);

            modelGroupSiatka = new Model3DGroup();
            modelGroupSiatka.Children.Add(model);

            PokazUkryjSiatke(true);
        }
        public void PokazUkryjSiatke(bool pokaz)
        {
            if (modelGroupSiatka != null)
            {
                if (pokaz)
                    modelGroupGlowny.Children.Add(modelGroupSiatka);
                else
                    modelGroupGlowny.Children.Remove(modelGroupSiatka);
            }
        }

        /// <summary>
        /// Same replace pattern for supports, used after element or phase changes.
        /// </summary>
        public void RysujPodporyPoZmianieElemLubFazy(List<GeometryModel3D> listaModeli)
        {
            PokazUkryjPodpory(false);
            modelGroupPodpory = new Model3DGroup();

            foreach (var geomModel in listaModeli)
            {
                modelGroupPodpory.Children.Add(geomModel);
            }

            PokazUkryjPodpory(true);
        }

        public void PokazUkryjPodpory(bool pokaz)
        {
            if (modelGroupPodpory != null)
            {
                if (pokaz)
                    modelGroupGlowny.Children.Add(modelGroupPodpory);
                else
                    modelGroupGlowny.Children.Remove(modelGroupPodpory);
            }
        }

        /// <summary>
        /// Creates a styled label. A non-empty wartosc2 is shown as it is; otherwise the value is
        /// formatted with stringFormat, except that exactly 0 gives empty text. Example: 12.345
        /// with "{0:F2}" gives 12.35 in the current culture's format.
        /// </summary>
        private Label DajPojedynczegoLabela(double wartosc, Brush LabBackground, Brush fontColor, FontWeight fw, string stringFormat, double fontSize, double opacity, double katLab, string wartosc2 = "")
        {
            Label label = new Label();

            // A non-zero katLab rotates through LayoutTransform, so the label's layout box turns
            // with it.
            if (katLab != 0)
                label.LayoutTransform = new RotateTransform(katLab);

            string contentNaLabelu;
            // Callers that pass a code string also pass value 0, so an empty code also gives an
            // empty label.
            if (wartosc2 == "")
                contentNaLabelu = ((wartosc == 0) ? "" : string.Format(stringFormat, wartosc));
            else
                contentNaLabelu = wartosc2;

            label.Content = contentNaLabelu;
            label.Background = LabBackground;
            label.Opacity = opacity;
            label.FontWeight = fw;
            label.FontSize = fontSize;
            label.Foreground = fontColor;

            return label;
        }

        /// <summary>
        /// Adds every label to the host canvas and then positions them; a WPF element already on a
        /// panel cannot be added again, so labels must be removed with CzyscWybraneLabeleCanvasa
        /// before re-adding.
        /// </summary>
        public void DodajIstniejaceLabeleDoCanvasa(Dane3D.DaneLab daneLab)
        {
            foreach (var lab in daneLab.Labels)
            {
                myCanvas3D.Children.Add(lab);
            }
            // Positioning right after adding puts labels in place before the first camera move.
            PositionLabels(daneLab.Labels_PointLocations, daneLab.Labels);
        }
        /// <summary>
        /// Removes the given labels from the canvas; a null array is ignored.
        /// </summary>
        public void CzyscWybraneLabeleCanvasa(Label[] labele)
        {
            if (labele != null)
            {
                foreach (var item in labele)
                {
                    myCanvas3D.Children.Remove(item);
                }
            }
        }

        /// <summary>
        /// Null entries are skipped, so callers can pass one slot per component even when some were
        /// not built.
        /// </summary>
        public void RysujWykresy(List<GeometryModel3D> listaModeli)
        {
            PokazUkryjWykresyAll(false);
            modelGroupWykresy = new Model3DGroup();
            foreach (var geomModel in listaModeli)
            {
                if (geomModel != null)
                    modelGroupWykresy.Children.Add(geomModel);
            }
            PokazUkryjWykresyAll(true);
        }

        public void PokazUkryjWykresyAll(bool pokaz)
        {
            if (modelGroupWykresy != null)
            {
                if (pokaz)
                    modelGroupGlowny.Children.Add(modelGroupWykresy);
                else
                    modelGroupGlowny.Children.Remove(modelGroupWykresy);
            }
        }

        /// <summary>
        /// Same replace pattern for deformations, also skipping null models.
        /// </summary>
        public void RysujDeformacje(List<GeometryModel3D> listaModeli)
        {
            PokazUkryjDeformacje(false);
            modelGroupDeformacje = new Model3DGroup();

            foreach (var geomModel in listaModeli)
            {
                if (geomModel != null)
                    modelGroupDeformacje.Children.Add(geomModel);
            }

            PokazUkryjDeformacje(true);
        }

        public void PokazUkryjDeformacje(bool pokaz)
        {
            if (modelGroupDeformacje != null)
            {
                if (pokaz)
                    modelGroupGlowny.Children.Add(modelGroupDeformacje);
                else
                    modelGroupGlowny.Children.Remove(modelGroupDeformacje);
            }
        }

        /// <summary>
        /// Same replace pattern for loads, skipping null models.
        /// </summary>
        public void RysujObciazenia(List<GeometryModel3D> listaModeli)
        {
            PokazUkryjObciazeniaAll(false);

            modelGroupObciazenia = new Model3DGroup();

            foreach (var geomModel in listaModeli)
            {
                if (geomModel != null)
                    modelGroupObciazenia.Children.Add(geomModel);
            }

            PokazUkryjObciazeniaAll(true);
        }

        public void PokazUkryjObciazeniaAll(bool pokaz)
        {
            if (modelGroupObciazenia != null)
            {
                if (pokaz)
                    modelGroupGlowny.Children.Add(modelGroupObciazenia);
                else
                    modelGroupGlowny.Children.Remove(modelGroupObciazenia);
            }
        }

        /// <summary>
        /// Same replace pattern for the reaction symbols, skipping null models.
        /// </summary>
        public void RysujReakcjeGraniczne(List<GeometryModel3D> listaModeli)
        {
            PokazUkryjReakcjeGraniczneAll(false);
            modelGroupReakcjeGraniczne = new Model3DGroup();

            foreach (var geomModel in listaModeli)
            {
                if (geomModel != null)
                    modelGroupReakcjeGraniczne.Children.Add(geomModel);
            }

            PokazUkryjReakcjeGraniczneAll(true);
        }
        public void PokazUkryjReakcjeGraniczneAll(bool pokaz)
        {
            if (modelGroupReakcjeGraniczne != null)
            {
                if (pokaz)
                    modelGroupGlowny.Children.Add(modelGroupReakcjeGraniczne);
                else
                    modelGroupGlowny.Children.Remove(modelGroupReakcjeGraniczne);
            }
        }

        /// <summary>
        /// Same arrow as DodajDanePojedynczejSilySkupionej without a label: tip at pktWezla, head
        /// base at pktWezla − zwrot·v1, box shaft along −zwrot·v1 of length dlLinii·|v1|. j is not
        /// read.
        /// </summary>
        private void DodajDanePojedynczejStrzalki(string os, double zwrot, ref MeshGeometry3D mesh, Point3D pktWezla, Vector3D v1, Vector3D v2, Vector3D v3, double dlLinii, double grLinii, double skalaR, int j, double sila = 0)
        {
            Point3D pGrota1 = new Point3D(), pGrota2 = new Point3D();

            int nboki = 6;

            pGrota1 = pktWezla - zwrot * v1;
            Point3D[] polyPoints;

            // With sila left at its default 0, the polygon takes v3 then v2.
            if (sila < 0)
                polyPoints =G3.MakePolygonPoints(nboki, pGrota1, skalaR * v2, skalaR * v3);
            else
                polyPoints = G3.MakePolygonPoints(nboki, pGrota1, skalaR * v3, skalaR * v2);

            pGrota2 = pGrota1 - ((grLinii * 0.5) * v2 + (grLinii * 0.5) * v3);

            Vector3D dirzwrotgrota = pktWezla - pGrota1;

            switch (os)
            {
                case "Z":                                                       //pionowa skladowa od siły
                    mesh.AddBox(pGrota2, grLinii * v2, -zwrot * v1 * dlLinii, grLinii * v3);    // dodanie startu sily
                    break;



                case "Y":                                                       //składowa pozioma [v3] od siły
                    mesh.AddBox(pGrota2, grLinii * v3, grLinii * v2, -zwrot * v1 * dlLinii);
                    break;



                case "X":                                                       //składowa pozioma [v1] od siły
                    mesh.AddBox(pGrota2, -zwrot * dlLinii * v1, grLinii * v3, grLinii * v2);
                    break;
            }
            mesh.AddPyramid(pGrota1, polyPoints, dirzwrotgrota);
        }

        /// <summary>
        /// Draws a zig-zag starting at pkt: a straight lead of 0.5·szer down view −Y, then
        /// liczbaSkokow − 1 diagonals alternating in X. Example: szer = 0.5 and 9 jumps give a 0.25
        /// lead, a first diagonal 0.25 wide dropping 0.075, then seven 0.5 wide dropping 0.15 each.
        /// </summary>
        private void DodajSprezynke(ref MeshGeometry3D mesh, Point3D pkt, Skladowa skladowa, double szer, int liczbaSkokow = 9, double wysJakoProcentSzer = 0.3, double thickness = 0.01)
        {

            HashSet<Edge> edges = new HashSet<Edge>();

            Point3D pkt1;
            // vek1 holds one full-width step; only its X is flipped each pass, so every step keeps
            // dropping.
            Vector3D vek1 = new Vector3D(-szer, -wysJakoProcentSzer * szer, 0);  //wektor o ktorego podaniu zmienia się górny ząbek

            var tmpMesh = new MeshGeometry3D();

            Vector3D vek = new Vector3D(0, -0.5 * szer, 0);

            pkt1 = pkt + vek;
            Point3D pkt3 = pkt + 0.5 * vek1 + vek;

            tmpMesh.AddPolygonEdges(edges, thickness, pkt, pkt1);

            // Starting at 1 gives liczbaSkokow − 1 diagonals; the first one uses half of vek1 from
            // pkt1.
            for (int i = 1; i < liczbaSkokow; i++)
            {
                tmpMesh.AddPolygonEdges(edges, thickness, pkt1, pkt3);
                pkt1 = pkt3;

                vek1.X = -vek1.X;
                pkt3 += vek1;
            }

            // A Z spring stays as built, vertical in view space; Y gets one D3.Rotate transform
            // about pkt and X gets two, applied in order.
            if (skladowa == Skladowa.Y)
            {
                tmpMesh.ApplyTransformation(D3.Rotate(D3.XVector(1), pkt, 90));
            }
            if (skladowa == Skladowa.X)
            {
                tmpMesh.ApplyTransformation(D3.Rotate(D3.ZVector(1), pkt, 90));
                tmpMesh.ApplyTransformation(D3.Rotate(D3.XVector(1), pkt, 90));
            }
            // Merged into the caller's mesh only after the transforms, so those affect this spring
            // alone.
            mesh.Merge(tmpMesh);
        }

        /// <summary>
        /// Same replace pattern for the pile bodies.
        /// </summary>
        public void RysujWizualizacjePali2(List<GeometryModel3D> listaModeli)
        {
            PokazUkryjWizualizacjePali(false);
            modelGroupWizualizacjaPali = new Model3DGroup();
            foreach (var geomModel in listaModeli)
            {
                modelGroupWizualizacjaPali.Children.Add(geomModel);
            }
            PokazUkryjWizualizacjePali(true);
        }

        public void PokazUkryjWizualizacjePali(bool pokaz)
        {
            if (modelGroupWizualizacjaPali != null)
            {
                if (pokaz)
                    modelGroupGlowny.Children.Add(modelGroupWizualizacjaPali);
                else
                    modelGroupGlowny.Children.Remove(modelGroupWizualizacjaPali);
            }
        }

        /// <summary>
        /// Replaces the marker of the active pile node with one freshly built marker.
        /// </summary>
        public void RysujWizualizacjeOznWezlaAktywnegoPala(Podpora.Pal pal, ModelMES.Wezel3D wezel, Podpora.UstrojPalowy UP, ModelMES.KreatorModelu Kreator, Brush brush, double wys)
        {
            PokazUkryjWizualizacjeOznWezlaAktywnegoPala(false);

            modelGroupWizualizacjaOznWezlaPala = new Model3DGroup();
            // Built with the caller's brush and height, not the pile brush.
            GeometryModel3D model = DajModelAktywnegoWezlaWizualizacjiPala(pal, wezel, UP, Kreator, brush, wys);
            modelGroupWizualizacjaOznWezlaPala.Children.Add(model);

            PokazUkryjWizualizacjeOznWezlaAktywnegoPala(true);
        }

        public void PokazUkryjWizualizacjeOznWezlaAktywnegoPala(bool pokaz)
        {
            if (modelGroupWizualizacjaOznWezlaPala != null)
            {
                if (pokaz)
                    modelGroupGlowny.Children.Add(modelGroupWizualizacjaOznWezlaPala);
                else
                    modelGroupGlowny.Children.Remove(modelGroupWizualizacjaOznWezlaPala);
            }
        }

        /// <summary>
        /// Same replace pattern for the soil layers and their text plates.
        /// </summary>
        public void RysujWizualizacjePodloza(List<GeometryModel3D> listaModeli)
        {
            PokazUkryjWizualizacjePodloza(false);
            modelGroupWizualizacjaPodloza = new Model3DGroup();
            foreach (var geomModel in listaModeli)
            {
                modelGroupWizualizacjaPodloza.Children.Add(geomModel);
            }
            PokazUkryjWizualizacjePodloza(true);
        }

        public void PokazUkryjWizualizacjePodloza(bool pokaz)
        {
            if (modelGroupWizualizacjaPodloza != null)
            {
                if (pokaz)
                    modelGroupGlowny.Children.Add(modelGroupWizualizacjaPodloza);
                else
                    modelGroupGlowny.Children.Remove(modelGroupWizualizacjaPodloza);
            }
        }

        /// <summary>
        /// Adds one randomly coloured polygon per entry of kreator.KolES.listaES to
        /// elementySkonczone, then adds that group to the root.
        /// </summary>
        public void RysujES(ModelMES.KreatorModelu kreator)
        {
            GeometryModel3D geomModel;
            Point3D[] points;
            Brush brush;
            Random r = new Random();

            foreach (var es in kreator.KolES.listaES)
            {
                // Points fill a fixed four-slot array, so each entry is expected to have four
                // points.
                points = new Point3D[4];
                int i = 0;
                foreach (var os_pk in es.punkty.listaPkt)
                {
                    Point3D pt1 = konwertujPunktNa3D(os_pk, kreator);
                    points[i] = pt1;
                    i++;
                }

                var mesh = new MeshGeometry3D();
                mesh.AddPolygon(points);
                // Random.Next excludes its upper bound, so red and green fall in 1–254 and blue in
                // 1–232.
                brush = new SolidColorBrush(Color.FromRgb((byte)r.Next(1, 255), (byte)r.Next(1, 255), (byte)r.Next(1, 233)));
                geomModel = MeshExtensions.MakeModel(mesh, brush);

                elementySkonczone.Children.Add(geomModel);
            }
            // The group is added to the root after all polygons are in it.
            modelGroupGlowny.Children.Add(elementySkonczone);
        }
    }
}
