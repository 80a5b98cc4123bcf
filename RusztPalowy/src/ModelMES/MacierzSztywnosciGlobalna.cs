/*
 * Assembles the global sparse stiffness matrix of a 3D frame, six degrees of freedom per node, and
 * then modifies it in place for elastic supports, blocked degrees of freedom and support
 * settlement. Construction runs a fixed chain: number the degrees of freedom, build each bar's
 * local stiffness, rotation, global stiffness, allocation vector and topology matrix, then sum
 * every bar's contribution. The sum runs either in one loop or split into four bar groups on
 * separate tasks, and a BackgroundWorker can cancel it. The public modifier methods work on the
 * finished GlobMacierzSztywn, so they must run after construction.
 */
using System;
using System.Collections.Generic;
using CSparse.Double;
using CSparse.Storage;
using CSparse.Double.Factorization;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Linq;

namespace RusztPalowy.ModelMES
{
    [Serializable]
    public class MacierzSztywnosciGlobalna
    {
        /// <summary>
        /// Not serialized, so after deserialization this is null and only the sequential
        /// constructor path works without it.
        /// </summary>
        [NonSerialized]
        BackgroundWorker worker;
        public KreatorModelu Kreator;
        /// <summary>
        /// Total number of degrees of freedom (six per node); also the row and column count of the
        /// global matrix.
        /// </summary>
        public int LiczbaStopSwobUkladu;

        /// <summary>
        /// One entry per degree of freedom, in global order; an entry's index in this list is its
        /// row and column in the global matrix.
        /// </summary>
        public List<PrzemGlobWezla> ListaPrzemGlobUstroju;
        /// <summary>
        /// One global degree of freedom: its node, its displacement value U (created as 0) and its
        /// direction or rotation type.
        /// </summary>
        [Serializable]
        public struct PrzemGlobWezla
        {
            public int IDwezla;
            public double U;
            public TypPrzem Typ;
        }

        /// <summary>
        /// Per-bar dictionaries keyed by bar ID; each is filled in turn by the construction chain,
        /// and later ones read earlier ones by the same key.
        /// </summary>
        public Dictionary<int, MacierzSztywnosciPreta> ListaMacierzySztywnosciPretow_LOK;
        public Dictionary<int, MacierzTransformacji> ListaMacierzyTransformacji;
        public Dictionary<int, MacierzSztywnosciPreta> ListaMacierzySztywnosciPretow_GLOB;
        public Dictionary<int, WektorAlokacjiPreta> ListaWektorowAlokacji;
        public Dictionary<int, MacierzTopologiiPreta> ListaMacierzyTopologii;

        public CompressedColumnStorage<double> GlobMacierzSztywn;
        /// <summary>
        /// Partial sums from the four parallel groups, collected before they are added together;
        /// cleared after a successful threaded construction.
        /// </summary>
        List<CompressedColumnStorage<double>> globMacK_pomoc;
        /// <summary>
        /// Each of these holds the running sum for one bar group; it starts as an empty n×n matrix
        /// so a group with no bars still gives a non-null result, and it is set to null on
        /// cancellation.
        /// </summary>
        CompressedColumnStorage<double> macK0;
        CompressedColumnStorage<double> macK1;
        CompressedColumnStorage<double> macK2;
        CompressedColumnStorage<double> macK3;


        /// <summary>
        /// Rotation from local to global axes for one bar, with its transpose stored alongside for
        /// the T^T·K·T product.
        /// </summary>
        [Serializable]
        public struct MacierzTransformacji
        {
            public int IDpreta;
            public CompressedColumnStorage<double> macierz;
            public CompressedColumnStorage<double> macierzT;
        }

        [Serializable]
        public struct WektorAlokacjiPreta
        {
            public int IDpreta;
            public int[] wektor;
        }
        [Serializable]
        public struct MacierzTopologiiPreta
        {
            public int IDpreta;
            public CompressedColumnStorage<double> macierz;
            public CompressedColumnStorage<double> macierzT;
        }

        #region Konstruktory
        /// <summary>
        /// Sequential build: intermediates first, then the single-loop sum, with no cancellation
        /// checks.
        /// </summary>
        public MacierzSztywnosciGlobalna(KreatorModelu Kreator)
        {
            this.Kreator = Kreator;
            WyznaczWszystkieDanePosrednie();
            WyznaczGlobalnaMacierzSztywnosciUkladu();
        }
        /// <summary>
        /// Cancellable build; czyPrzerwanoObl is only ever set to true here, so the caller must
        /// pass it in as false.
        /// </summary>
        public MacierzSztywnosciGlobalna(KreatorModelu Kreator, BackgroundWorker worker, ref bool czyPrzerwanoObl,bool liczycNaWatkach)
        {
            this.Kreator = Kreator;
            this.worker = worker;
            WyznaczWszystkieDanePosrednie();
            // Cancellation is checked only once after the intermediates, and again through the
            // worker inside the parallel group loops.
            if (worker.CancellationPending)
            {
                czyPrzerwanoObl = true;
                return;
            }
            if (liczycNaWatkach == false)
            {
                WyznaczGlobalnaMacierzSztywnosciUkladu();
                return;
            }

            // The group count is fixed at four because ObliczMacierzK starts exactly four
            // hard-wired group methods.
            int liczbaWatkow = 4;
            globMacK_pomoc = new List<CompressedColumnStorage<double>>(liczbaWatkow);
            // Blocks until all four groups and their sum are done.
            ObliczMacierzK(liczbaWatkow).Wait();

            // A null partial sum can only come from a group that saw a cancellation request, since
            // each one starts as an empty matrix.
            if (globMacK_pomoc.Any(a => a == null))
            {
                czyPrzerwanoObl = true;
                return;
            }

            // Temporary partial sums are released once GlobMacierzSztywn holds their total.
            globMacK_pomoc = null;
            macK0 = null;
            macK1 = null;
            macK2 = null;
            macK3 = null;
        }

        #endregion

        #region metody 

        /// <summary>
        /// Order matters: each step reads what the previous ones stored, e.g. topology needs
        /// allocation vectors, which need the degree-of-freedom list.
        /// </summary>
        void WyznaczWszystkieDanePosrednie()
        {
            WyznaczLiczbePrzemGlobalnychIPrzypiszJeWezlom();
            WyznaczMacierzeSztywnosciPretowWUkladzieLOK();
            WyznaczMacierzeTransformacjiPretow();
            WyznaczMacierzeSztywnosciPretowWUkladzieGLOB();
            WyznaczWektoryAlokacjiPretow();
            WyznaczMacierzeTopologiiPretow();
        }

        /// <summary>
        /// Variant of the parallel sum with one task per group of Count/liczbaWatkow bars, each
        /// appending its group sum to globMacK_pomoc; the results are then added in list order.
        /// </summary>
        private async Task ObliczMacierzK2(int liczbaWatkow)
        {
            int size = Kreator.KolPretowAll.listaPretow3D.Count / liczbaWatkow;
            List<List<Pret3D>> grupyPretow = PodzielPrety(Kreator.KolPretowAll.listaPretow3D, size);

            await Task.Run(() =>
            {
                Task[] tasks = new Task[grupyPretow.Count];
                int j = 0;
                foreach (List<Pret3D> grupa in grupyPretow)
                {
                    tasks[j] = AgregujMacierzDlaCzesciPretow(grupa);
                    j++;
                }
                Task.WaitAll(tasks);
                for (int i = 0; i < globMacK_pomoc.Count; i++)
                {
                    if (i == 0)
                    {
                        GlobMacierzSztywn = globMacK_pomoc[i];
                    }
                    else
                    {
                        GlobMacierzSztywn = GlobMacierzSztywn.Add(globMacK_pomoc[i]);
                    }
                }
            });
        }
        /// <summary>
        /// Sums K_top·K_glob·K_topT for each bar of the group and appends the sum to
        /// globMacK_pomoc; an empty group appends null.
        /// </summary>
        private async Task AgregujMacierzDlaCzesciPretow(List<Pret3D> grupa)
        {
            CompressedColumnStorage<double> macK_grupy = null;
            await Task.Run(() =>
            {
                int i = 0;
                CompressedColumnStorage<double> macK_pret;
                foreach (Pret3D pret in grupa)
                {
                    macK_pret = ListaMacierzyTopologii[pret.ID].macierz.
                    Multiply(ListaMacierzySztywnosciPretow_GLOB[pret.ID].MacierzSztywnosciElementu).
                    Multiply(ListaMacierzyTopologii[pret.ID].macierzT);
                    if (i == 0)
                    {
                        macK_grupy = macK_pret;
                    }
                    else
                    {
                        macK_grupy = macK_grupy.Add(macK_pret);
                    }
                    i++;
                }
                globMacK_pomoc.Add(macK_grupy);
            });
        }

        /// <summary>
        /// Group size is Count/4 + 1, so there are at most four groups; e.g. 10 bars gives size 3
        /// and groups of 3, 3, 3, 1, while 2 bars gives two single-bar groups padded with two empty
        /// ones.
        /// </summary>
        private async Task ObliczMacierzK(int liczbaWatkow)
        {
            int size = (Kreator.KolPretowAll.listaPretow3D.Count / liczbaWatkow)+1;
            List<List<Pret3D>> grupyPretow = PodzielPrety(Kreator.KolPretowAll.listaPretow3D, size);
            while (grupyPretow.Count < liczbaWatkow) grupyPretow.Add(new List<Pret3D>());
            // Empty n×n starting matrices, kept when a group has no bars.
            macK0 = new SparseMatrix(LiczbaStopSwobUkladu, LiczbaStopSwobUkladu);
            macK1 = new SparseMatrix(LiczbaStopSwobUkladu, LiczbaStopSwobUkladu);
            macK2 = new SparseMatrix(LiczbaStopSwobUkladu, LiczbaStopSwobUkladu);
            macK3 = new SparseMatrix(LiczbaStopSwobUkladu, LiczbaStopSwobUkladu);

            await Task.Run(() =>
            {
                // The array length is always 4 after the padding above, matching the four indexed
                // assignments.
                Task[] tasks = new Task[grupyPretow.Count];
                tasks[0] = AgregujMacierzDlaCzesciPretow0(grupyPretow[0]);
                tasks[1] = AgregujMacierzDlaCzesciPretow1(grupyPretow[1]);
                tasks[2] = AgregujMacierzDlaCzesciPretow2(grupyPretow[2]);
                tasks[3] = AgregujMacierzDlaCzesciPretow3(grupyPretow[3]);

                Task.WaitAll(tasks);

                // Added in fixed order 0..3, so the summation order does not depend on which task
                // finished first.
                globMacK_pomoc.Add(macK0);
                globMacK_pomoc.Add(macK1);
                globMacK_pomoc.Add(macK2);
                globMacK_pomoc.Add(macK3);

                // On cancellation the method returns without touching GlobMacierzSztywn; the
                // constructor sees the null and reports the interruption.
                if (globMacK_pomoc.Any(a => a == null)) return;


                for (int i = 0; i < globMacK_pomoc.Count; i++)
                {
                    if (i == 0)
                    {
                        GlobMacierzSztywn = globMacK_pomoc[i];
                    }
                    else
                    {
                        GlobMacierzSztywn = GlobMacierzSztywn.Add(globMacK_pomoc[i]);
                    }
                }
            });
        }

        /// <summary>
        /// Sums the contributions of one bar group into macK0; the three methods below do the same
        /// into macK1, macK2 and macK3.
        /// </summary>
        private async Task AgregujMacierzDlaCzesciPretow0(List<Pret3D> grupa)
        {
            await Task.Run(() =>
            {
                int i = 0;
                CompressedColumnStorage<double> macK_pret;
                foreach (Pret3D pret in grupa)
                {
                    // A cancellation request stops the loop early, leaving macK0 null.
                    if (worker.CancellationPending) { macK0 = null; return; }

                    // P·Ke·P^T places the bar's 12×12 global stiffness at the rows and columns
                    // given by its allocation vector, in an n×n matrix.
                    macK_pret = ListaMacierzyTopologii[pret.ID].macierz.
                    Multiply(ListaMacierzySztywnosciPretow_GLOB[pret.ID].MacierzSztywnosciElementu).
                    Multiply(ListaMacierzyTopologii[pret.ID].macierzT);
                    // The first bar's matrix replaces the empty starting matrix; the following
                    // ones are added.
                    if (i == 0)
                    {
                        macK0 = macK_pret;
                    }
                    else
                    {
                        macK0 = macK0.Add(macK_pret);
                    }
                    i++;
                }
            });
        }
        private async Task AgregujMacierzDlaCzesciPretow1(List<Pret3D> grupa)
        {
            await Task.Run(() =>
            {
                int i = 0;
                CompressedColumnStorage<double> macK_pret;
                foreach (Pret3D pret in grupa)
                {
                    // Same cancellation rule as in group 0: macK1 becomes null and the loop stops.
                    if (worker.CancellationPending) { macK1 = null; return; }

                    macK_pret = ListaMacierzyTopologii[pret.ID].macierz.
                    Multiply(ListaMacierzySztywnosciPretow_GLOB[pret.ID].MacierzSztywnosciElementu).
                    Multiply(ListaMacierzyTopologii[pret.ID].macierzT);
                    if (i == 0)
                    {
                        macK1 = macK_pret;
                    }
                    else
                    {
                        macK1 = macK1.Add(macK_pret);
                    }
                    i++;
                }
            });
        }
        private async Task AgregujMacierzDlaCzesciPretow2(List<Pret3D> grupa)
        {
            await Task.Run(() =>
            {
                int i = 0;
                CompressedColumnStorage<double> macK_pret;
                foreach (Pret3D pret in grupa)
                {
                    // Same cancellation rule as in group 0: macK2 becomes null and the loop stops.
                    if (worker.CancellationPending) { macK2 = null; return; }

                    macK_pret = ListaMacierzyTopologii[pret.ID].macierz.
                    Multiply(ListaMacierzySztywnosciPretow_GLOB[pret.ID].MacierzSztywnosciElementu).
                    Multiply(ListaMacierzyTopologii[pret.ID].macierzT);
                    if (i == 0)
                    {
                        macK2 = macK_pret;
                    }
                    else
                    {
                        macK2 = macK2.Add(macK_pret);
                    }
                    i++;
                }
            });
        }
        private async Task AgregujMacierzDlaCzesciPretow3(List<Pret3D> grupa)
        {
            await Task.Run(() =>
            {
                int i = 0;
                CompressedColumnStorage<double> macK_pret;
                foreach (Pret3D pret in grupa)
                {
                    // Same cancellation rule as in group 0: macK3 becomes null and the loop stops.
                    if (worker.CancellationPending) { macK3 = null; return; }

                    macK_pret = ListaMacierzyTopologii[pret.ID].macierz.
                    Multiply(ListaMacierzySztywnosciPretow_GLOB[pret.ID].MacierzSztywnosciElementu).
                    Multiply(ListaMacierzyTopologii[pret.ID].macierzT);
                    if (i == 0)
                    {
                        macK3 = macK_pret;
                    }
                    else
                    {
                        macK3 = macK3.Add(macK_pret);
                    }
                    i++;
                }
            });
        }


        /// <summary>
        /// Splits the list into consecutive chunks of at most size bars, keeping the input order;
        /// the last chunk is always added, so an empty input yields one empty chunk.
        /// </summary>
        List<List<Pret3D>> PodzielPrety(List<Pret3D> lista, int size)
        {
            List<List<Pret3D>> toReturn = new List<List<Pret3D>>();

            int nr = 0;
            List<Pret3D> grupa = new List<Pret3D>();
            foreach (Pret3D pret in lista)
            {
                // nr counts bars in the current chunk; when it reaches size the chunk is closed
                // and the current bar starts a new one.
                if (nr < size)
                {
                    grupa.Add(pret);
                }
                else
                {
                    toReturn.Add(grupa);
                    grupa = new List<Pret3D>();
                    nr = 0;
                    grupa.Add(pret);
                }
                nr++;
            }
            toReturn.Add(grupa);
            return toReturn;
        }
        /// <summary>
        /// Groups items into chunks of size; full chunks are yielded as copies because the working
        /// list is cleared and reused.
        /// </summary>
        public IEnumerable<IEnumerable<T>> Partition<T>(IEnumerable<T> source, int size)
        {
            var partition = new List<T>(size);
            var counter = 0;
            foreach (var item in source)
            {
                partition.Add(item);
                counter++;
                if (counter % size == 0)
                {
                    yield return partition.ToList();
                    partition.Clear();
                    counter = 0;
                }
            }
            // A final partial chunk is yielded as the working list itself.
            if (counter != 0)
            {
                yield return partition;
            }

        }
        /// <summary>
        /// Lazy chunking: each chunk re-enumerates source with Skip(index·size).Take(size), and
        /// iteration stops at the first empty chunk.
        /// </summary>
        public IEnumerable<IEnumerable<T>> Partition2<T>(IEnumerable<T> source, int size)
        {
            if (source == null) throw new ArgumentNullException("list");
            if (size < 1) throw new ArgumentOutOfRangeException("size");

            int index = 1;
            IEnumerable<T> partition = source.Take(size).AsEnumerable();
            while (partition.Any())
            {
                yield return partition;
                partition = source.Skip(index++ * size).Take(size).AsEnumerable();
            }
        }

        /// <summary>
        /// Numbers the degrees of freedom node by node in the order Vx, Vy, Vz, Rx, Ry, Rz, so the
        /// node at list position k gets indices 6k..6k+5.
        /// </summary>
        void WyznaczLiczbePrzemGlobalnychIPrzypiszJeWezlom()
        {
            // With no nodes the method returns before creating the list and leaves
            // LiczbaStopSwobUkladu unchanged.
            if (Kreator.KolWezlowAll.listaWezlow3D.Count == 0) return;

            ListaPrzemGlobUstroju = new List<PrzemGlobWezla>();

            foreach (var wezel in Kreator.KolWezlowAll.listaWezlow3D)
            {
                PrzemGlobWezla przemUx = new PrzemGlobWezla();
                przemUx.IDwezla = wezel.ID;
                przemUx.U = 0;
                przemUx.Typ = TypPrzem.Vx;
                ListaPrzemGlobUstroju.Add(przemUx);

                PrzemGlobWezla przemUy = new PrzemGlobWezla();
                przemUy.IDwezla = wezel.ID;
                przemUy.U = 0;
                przemUy.Typ = TypPrzem.Vy;
                ListaPrzemGlobUstroju.Add(przemUy);

                PrzemGlobWezla przemUz = new PrzemGlobWezla();
                przemUz.IDwezla = wezel.ID;
                przemUz.U = 0;
                przemUz.Typ = TypPrzem.Vz;
                ListaPrzemGlobUstroju.Add(przemUz);

                PrzemGlobWezla przemRx = new PrzemGlobWezla();
                przemRx.IDwezla = wezel.ID;
                przemRx.U = 0;
                przemRx.Typ = TypPrzem.Rx;
                ListaPrzemGlobUstroju.Add(przemRx);

                PrzemGlobWezla przemRy = new PrzemGlobWezla();
                przemRy.IDwezla = wezel.ID;
                przemRy.U = 0;
                przemRy.Typ = TypPrzem.Ry;
                ListaPrzemGlobUstroju.Add(przemRy);

                PrzemGlobWezla przemRz = new PrzemGlobWezla();
                przemRz.IDwezla = wezel.ID;
                przemRz.U = 0;
                przemRz.Typ = TypPrzem.Rz;
                ListaPrzemGlobUstroju.Add(przemRz);
            }
            LiczbaStopSwobUkladu = this.ListaPrzemGlobUstroju.Count;
        }

        void WyznaczMacierzeSztywnosciPretowWUkladzieLOK()
        {
            ListaMacierzySztywnosciPretow_LOK = new Dictionary<int, MacierzSztywnosciPreta>();

            foreach (Pret3D pret in Kreator.KolPretowAll.listaPretow3D)
            {
                // Local 12×12 bar stiffness from the section's E, G, A, Iy, Iz, Ix and the bar
                // length DL.
                MacierzSztywnosciPreta macSztywnPreta =
                    new MacierzSztywnosciPreta(pret.przekroj.E, pret.przekroj.G,
                    pret.przekroj.A, pret.przekroj.Iy, pret.przekroj.Iz, pret.przekroj.Ix, pret.DL);

                macSztywnPreta.IDpreta = pret.ID;
                ListaMacierzySztywnosciPretow_LOK.Add(pret.ID, macSztywnPreta);
            }
        }

        /// <summary>
        /// Builds a 12×12 block-diagonal rotation from the bar's end coordinates and its roll angle
        /// katGamma given in degrees.
        /// </summary>
        void WyznaczMacierzeTransformacjiPretow()
        {
            ListaMacierzyTransformacji = new Dictionary<int, MacierzTransformacji>();
            int wiersze = 12;

            foreach (Pret3D pret in Kreator.KolPretowAll.listaPretow3D)
            {
                Wezel3D Wi = pret.Wi;
                Wezel3D Wj = pret.Wj;
                MacierzTransformacji macTrans = new MacierzTransformacji();
                macTrans.IDpreta = pret.ID;

                double lx = Wj.pkt.X - Wi.pkt.X;
                double ly = Wj.pkt.Y - Wi.pkt.Y;
                double lz = Wj.pkt.Z - Wi.pkt.Z;
                // lxy is the length projected on the XY plane; it is zero for a vertical bar.
                double lxy = Math.Sqrt(Math.Pow(lx, 2) + Math.Pow(ly, 2));
                double dl = Math.Sqrt(Math.Pow(lx, 2) + Math.Pow(ly, 2) + Math.Pow(lz, 2));

                // For a vertical bar the horizontal cosines default to Cx=1, Cy=0, and Sz becomes
                // 0 (or 1 if both ends coincide) to avoid dividing by zero.
                double Cx = lxy == 0 ? 1 : lx / lxy;
                double Cy = lxy == 0 ? 0 : ly / lxy;
                double Sz = dl == 0 ? 1 : lxy / dl;
                double Cz = dl == 0 ? 0 : lz / dl;

                double Cg = Math.Cos(pret.katGamma * Math.PI / 180);
                double Sg = Math.Sin(pret.katGamma * Math.PI / 180);
                // T1, T2, T3 reduce to lx/dl, ly/dl, lz/dl, the bar axis direction. For a bar from
                // (0,0,0) to (3,4,0) with gamma 0: T1..T3 = 0.6, 0.8, 0; T4..T6 = -0.8, 0.6, 0;
                // T7..T9 = 0, 0, 1.
                double T1 = Cx * Sz;
                double T2 = Cy * Sz;
                double T3 = Cz;
                double T4 = -Cx * Cz * Sg - Cy * Cg;
                double T5 = Cg * Cx - Cy * Cz * Sg;
                double T6 = Sz * Sg;
                double T7 = -Cx * Cz * Cg + Cy * Sg;
                double T8 = -Cg * Cz * Cy - Cx * Sg;
                double T9 = Sz * Cg;

                //macierz złożona z czterech jednakowych bloków 3x3 na przekątnej
                double[] wartosci = new double[]{
                    T1, T4, T7,
                    T2, T5, T8,
                    T3, T6, T9,

                    T1, T4, T7,
                    T2, T5, T8,
                    T3, T6, T9,

                    T1, T4, T7,
                    T2, T5, T8,
                    T3, T6, T9,

                    T1, T4, T7,
                    T2, T5, T8,
                    T3, T6, T9
                };
                // Values are stored column by column, so each 3×3 block has rows (T1,T2,T3),
                // (T4,T5,T6), (T7,T8,T9); the row indices repeat the block at offsets 0, 3, 6 and
                // 9.
                int[] row_indices = new int[]{
                    0, 1, 2,
                    0, 1, 2,
                    0, 1, 2,
                    3, 4, 5,
                    3, 4, 5,
                    3, 4, 5,
                    6, 7, 8,
                    6, 7, 8,
                    6, 7, 8,
                    9, 10, 11,
                    9, 10, 11,
                    9, 10, 11
                };
                // Three nonzeros per column, 36 in total.
                int[] colPtr = new int[]{
                    0,3,6,9,12,15,18,21,24,27,30,33,36
                };
                macTrans.macierz = new SparseMatrix(wiersze, wiersze, wartosci, row_indices, colPtr);
                macTrans.macierzT = macTrans.macierz.Transpose();
                ListaMacierzyTransformacji.Add(pret.ID, macTrans);
            }
        }

        /// <summary>
        /// Rotates each local stiffness to global axes as T^T·K_loc·T; it needs the local and
        /// transformation dictionaries filled first.
        /// </summary>
        void WyznaczMacierzeSztywnosciPretowWUkladzieGLOB()
        {
            ListaMacierzySztywnosciPretow_GLOB = new Dictionary<int, MacierzSztywnosciPreta>();

            foreach (Pret3D pret in Kreator.KolPretowAll.listaPretow3D)
            {
                MacierzSztywnosciPreta macSztywn = new MacierzSztywnosciPreta();
                macSztywn.IDpreta = pret.ID;
                macSztywn.MacierzSztywnosciElementu =
                    ListaMacierzyTransformacji[pret.ID].macierzT.
                    Multiply(ListaMacierzySztywnosciPretow_LOK[pret.ID].MacierzSztywnosciElementu).
                    Multiply(ListaMacierzyTransformacji[pret.ID].macierz);

                ListaMacierzySztywnosciPretow_GLOB.Add(pret.ID, macSztywn);
            }
        }


        /// <summary>
        /// For each bar, finds the global index of each of the 12 end degrees of freedom by
        /// searching the degree-of-freedom list; e.g. a bar from the node at list position 0 to the
        /// node at position 2 gets [0..5, 12..17].
        /// </summary>
        void WyznaczWektoryAlokacjiPretow()
        {
            ListaWektorowAlokacji = new Dictionary<int, WektorAlokacjiPreta>();
            foreach (Pret3D pret in Kreator.KolPretowAll.listaPretow3D)
            {
                int idWezWi = pret.Wi.ID;
                int idWezWj = pret.Wj.ID;

                int wiUx = ListaPrzemGlobUstroju.FindIndex(c => c.IDwezla == idWezWi && c.Typ == TypPrzem.Vx);
                int wiUy = ListaPrzemGlobUstroju.FindIndex(c => c.IDwezla == idWezWi && c.Typ == TypPrzem.Vy);
                int wiUz = ListaPrzemGlobUstroju.FindIndex(c => c.IDwezla == idWezWi && c.Typ == TypPrzem.Vz);
                int wiRx = ListaPrzemGlobUstroju.FindIndex(c => c.IDwezla == idWezWi && c.Typ == TypPrzem.Rx);
                int wiRy = ListaPrzemGlobUstroju.FindIndex(c => c.IDwezla == idWezWi && c.Typ == TypPrzem.Ry);
                int wiRz = ListaPrzemGlobUstroju.FindIndex(c => c.IDwezla == idWezWi && c.Typ == TypPrzem.Rz);

                int wjUx = ListaPrzemGlobUstroju.FindIndex(c => c.IDwezla == idWezWj && c.Typ == TypPrzem.Vx);
                int wjUy = ListaPrzemGlobUstroju.FindIndex(c => c.IDwezla == idWezWj && c.Typ == TypPrzem.Vy);
                int wjUz = ListaPrzemGlobUstroju.FindIndex(c => c.IDwezla == idWezWj && c.Typ == TypPrzem.Vz);
                int wjRx = ListaPrzemGlobUstroju.FindIndex(c => c.IDwezla == idWezWj && c.Typ == TypPrzem.Rx);
                int wjRy = ListaPrzemGlobUstroju.FindIndex(c => c.IDwezla == idWezWj && c.Typ == TypPrzem.Ry);
                int wjRz = ListaPrzemGlobUstroju.FindIndex(c => c.IDwezla == idWezWj && c.Typ == TypPrzem.Rz);

                WektorAlokacjiPreta wektorPreta = new WektorAlokacjiPreta();
                wektorPreta.IDpreta = pret.ID;
                wektorPreta.wektor = new int[]
                {
                    wiUx,
                    wiUy,
                    wiUz,
                    wiRx,
                    wiRy,
                    wiRz,
                    wjUx,
                    wjUy,
                    wjUz,
                    wjRx,
                    wjRy,
                    wjRz
                };
                ListaWektorowAlokacji.Add(pret.ID, wektorPreta);
            }
        }


        /// <summary>
        /// macierze topologii są kwadratowe o stałej wielkości rozmiaru wektora alokacji pręta 
        /// </summary>
        void WyznaczMacierzeTopologiiPretow()
        {
            // One struct variable is reused for all bars; adding it to the dictionary copies the
            // struct value, so every entry keeps its own matrices.
            ListaMacierzyTopologii = new Dictionary<int, MacierzTopologiiPreta>();

            MacierzTopologiiPreta macierzTopologiiPreta = new MacierzTopologiiPreta();
            int wiersze = 12; // LiczbaStopSwobElementu
            int kolumny = LiczbaStopSwobUkladu;

            double[] wartosci = new double[]{1,1,1,1,1,1,1,1,1,1,1,1};
            int[] row_indices;
            int[] colPtr = new int[] { 0,1,2,3,4,5,6,7,8,9,10,11,12 };

            foreach (Pret3D pret in Kreator.KolPretowAll.listaPretow3D)
            {
                WektorAlokacjiPreta wektPreta = ListaWektorowAlokacji[pret.ID];

                macierzTopologiiPreta.IDpreta = pret.ID;
                row_indices = wektPreta.wektor;
                // With CSparse's (rows, columns, values, rowIndices, columnPointers) order this
                // matrix has n rows and 12 columns, and column j has a single 1 at row wektor[j].
                macierzTopologiiPreta.macierz = new SparseMatrix(kolumny, wiersze, wartosci, row_indices, colPtr);
                macierzTopologiiPreta.macierzT = macierzTopologiiPreta.macierz.Transpose();

                ListaMacierzyTopologii.Add(pret.ID, macierzTopologiiPreta);
            }
        }

        /// <summary>
        /// Single-loop sum of P·Ke·P^T over all bars; with no bars the result stays an empty n×n
        /// matrix.
        /// </summary>
        void WyznaczGlobalnaMacierzSztywnosciUkladu()
        {
            GlobMacierzSztywn = new SparseMatrix(LiczbaStopSwobUkladu, LiczbaStopSwobUkladu);
            CompressedColumnStorage<double> macPretowGlob_iTop;
            int i = 0;
            foreach (Pret3D pret in Kreator.KolPretowAll.listaPretow3D)
            {
                macPretowGlob_iTop = ListaMacierzyTopologii[pret.ID].macierz.
                    Multiply(ListaMacierzySztywnosciPretow_GLOB[pret.ID].MacierzSztywnosciElementu).
                    Multiply(ListaMacierzyTopologii[pret.ID].macierzT);
                if (i == 0)
                {
                    // The first product replaces the empty starting matrix; later ones are added.
                    GlobMacierzSztywn = macPretowGlob_iTop;
                }
                else
                {
                    GlobMacierzSztywn = GlobMacierzSztywn.Add(macPretowGlob_iTop);
                }
                i++;
            }
        }


        /// <summary>
        /// wyokrąglanie macierzy sztywności może dawać sztuczne siły gdy współczynnik jest za mały 
        /// </summary>
        public void WprowadzDoMacierzySztywnosciEwentualnaPodatnoscPodparcia(bool cofnijSprezystosc = false)
        {
            // Adds each elastic support's spring constants Kx, Ky, Kz to the diagonal of the
            // matching translation; a value of -1 means no spring in that direction. Calling again
            // with cofnijSprezystosc true subtracts the same amounts.
            List<Podpora> sprezystePodpory = Kreator.KolPodpor.listaPodpor.Where(p => p.CzySprezysta).ToList();

            int pozycja;

            // Positions of the diagonal entries in Values, found once; they stay valid because
            // only values change here, not the sparsity pattern.
            int[] diagonalIndices = GlobMacierzSztywn.FindDiagonalIndices(false);

            int globVal_k;
            foreach (var podpora in sprezystePodpory)
            {
                Wezel3D wezel = podpora.wezel;
                if (podpora.Kz != -1)
                {
                    pozycja = ListaPrzemGlobUstroju.FindIndex(c => c.IDwezla == wezel.ID && c.Typ == TypPrzem.Vz);
                    globVal_k = diagonalIndices[pozycja];
                    if (!cofnijSprezystosc)
                    {
                        // E.g. a diagonal of 2.0e5 with Kz = 5.0e3 becomes 2.05e5, and the undo
                        // call brings it back to 2.0e5.
                        GlobMacierzSztywn.Values[globVal_k] += podpora.Kz;
                    }
                    else
                    {
                        GlobMacierzSztywn.Values[globVal_k] -= podpora.Kz;
                    }
                }
                if (podpora.Kx != -1)
                {
                    pozycja = ListaPrzemGlobUstroju.FindIndex(c => c.IDwezla == wezel.ID && c.Typ == TypPrzem.Vx);
                    globVal_k = diagonalIndices[pozycja];
                    if (!cofnijSprezystosc)
                    {
                        GlobMacierzSztywn.Values[globVal_k] += podpora.Kx;
                    }
                    else
                    {
                        GlobMacierzSztywn.Values[globVal_k] -= podpora.Kx;
                    }
                }
                if (podpora.Ky != -1)
                {
                    pozycja = ListaPrzemGlobUstroju.FindIndex(c => c.IDwezla == wezel.ID && c.Typ == TypPrzem.Vy);
                    globVal_k = diagonalIndices[pozycja];
                    if (!cofnijSprezystosc)
                    {
                        GlobMacierzSztywn.Values[globVal_k] += podpora.Ky;
                    }
                    else
                    {
                        GlobMacierzSztywn.Values[globVal_k] -= podpora.Ky;
                    }
                }
            }
        }


        /// <summary>
        /// ustawia sztywnosc rozwazana jako kolumna jako 0
        /// i ustawia jej wszystkie wystapienia w pozostałych kolumnach jako 0 
        /// i kładzie 1 na przekatnej
        /// </summary>
        public void ZmodyfikujMacierzSztywnosciZeWzgleduNaOsiadaniePodporyNiesprezystej(
            int pozycja, double wartoscOsiad, ref double[] zmodyfikowanaKolumna)
        {
            // Prescribes displacement wartoscOsiad at global index pozycja: the column scaled by
            // minus the settlement is returned as the load correction, then row and column are
            // cleared and the diagonal is set to 1.
            zmodyfikowanaKolumna = GlobMacierzSztywn.Column(pozycja);
            for (int i = 0; i < zmodyfikowanaKolumna.Length; i++)
            {
                // The column must be copied before the zeroing below; e.g. a column entry 4.0e4
                // with settlement 0.01 gives -400.
                zmodyfikowanaKolumna[i] = -(zmodyfikowanaKolumna[i] * wartoscOsiad);
            }

            //przypisuje kolumne i wiersz wartosciami 0
            //dla wiersza
            int size = GlobMacierzSztywn.RowIndices.Length;
            for (int i = 0; i < size; i++)
            {
                if (GlobMacierzSztywn.RowIndices[i] == pozycja)
                {
                    GlobMacierzSztywn.Values[i] = 0d;
                }
            }
            //dla kolumny
            int beg = GlobMacierzSztywn.ColumnPointers[pozycja];
            int end = -1;
            // For the last column there is no next pointer read here, so the column is taken to
            // run to the end of the stored entries.
            if (pozycja < LiczbaStopSwobUkladu - 1) end = GlobMacierzSztywn.ColumnPointers[pozycja + 1];
            if (end != -1)
            {
                for (int i = beg; i < end; i++)
                {
                    GlobMacierzSztywn.Values[i] = 0d;
                }
            }
            else
            {
                for (int i = beg; i < GlobMacierzSztywn.RowIndices.Count(); i++)
                {
                    GlobMacierzSztywn.Values[i] = 0d;
                }
            }


            // Diagonal positions are looked up after zeroing but before DropZeros, so the diagonal
            // entry still exists and its 1 survives the cleanup.
            int indexOfDiagonal = GlobMacierzSztywn.FindDiagonalIndices(false)[pozycja];
            GlobMacierzSztywn.Values[indexOfDiagonal] = 1d;

            //na koniec czyszczenie rzadkiej macierzy aby mnożenie nie poszło przez sumę zer
            GlobMacierzSztywn.DropZeros();
        }


        /// <summary>
        /// przemnożenie przekątnej macierzy sztywności dla stopni swody blokowanych przez warunki brzegowe
        /// współczynnikiem, aby móc uwzględnić WB bez zmieniania wielkości macierzy 
        /// </summary>
        public void WprowadzWarunkiBrzegowe(bool usunWarunkiBrzegowe = false)
        {
            //Wartość na przekątnej powinna być kilka rzędów wyższa niż największy element macierzy sztywności,
            //współczynnik 10^7 daje bardzo dobre wyniki
            List<int> pozycjeDoUstawienia = new List<int>();

            // Collects the global indices of every blocked degree of freedom over all supports; a
            // vertical translation blocked on a settling support is left out, since its settlement
            // goes through the row and column modification above.
            int pozycja;

            foreach (var podpora in Kreator.KolPodpor.listaPodpor)
            {
                Wezel3D wezel = podpora.wezel;
                if (podpora.Blokada_Ux)
                {
                    pozycja = ListaPrzemGlobUstroju.FindIndex(c => c.IDwezla == wezel.ID && c.Typ == TypPrzem.Vx);
                    pozycjeDoUstawienia.Add(pozycja);
                }
                if (podpora.Blokada_Uy)
                {
                    pozycja = ListaPrzemGlobUstroju.FindIndex(c => c.IDwezla == wezel.ID && c.Typ == TypPrzem.Vy);
                    pozycjeDoUstawienia.Add(pozycja);
                }
                if (podpora.Blokada_Uz && !podpora.czyOsiada)
                {
                    pozycja = ListaPrzemGlobUstroju.FindIndex(c => c.IDwezla == wezel.ID && c.Typ == TypPrzem.Vz);
                    pozycjeDoUstawienia.Add(pozycja);
                }
                if (podpora.Blokada_Rx)
                {
                    pozycja = ListaPrzemGlobUstroju.FindIndex(c => c.IDwezla == wezel.ID && c.Typ == TypPrzem.Rx);
                    pozycjeDoUstawienia.Add(pozycja);
                }
                if (podpora.Blokada_Ry)
                {
                    pozycja = ListaPrzemGlobUstroju.FindIndex(c => c.IDwezla == wezel.ID && c.Typ == TypPrzem.Ry);
                    pozycjeDoUstawienia.Add(pozycja);
                }
                if (podpora.Blokada_Rz)
                {
                    pozycja = ListaPrzemGlobUstroju.FindIndex(c => c.IDwezla == wezel.ID && c.Typ == TypPrzem.Rz);
                    pozycjeDoUstawienia.Add(pozycja);
                }
            }

            // The penalty multiplies each blocked diagonal entry by 1e7, e.g. 2.5e5 becomes
            // 2.5e12; calling with usunWarunkiBrzegowe true divides by the same factor.
            int[] diagonalIndices = GlobMacierzSztywn.FindDiagonalIndices(false);
            int globVal_k;
            if (!usunWarunkiBrzegowe)
            {
                // An index listed twice, e.g. by two supports on one node, is multiplied twice,
                // and the removal divides twice, so the pair still cancels.
                foreach (var poz in pozycjeDoUstawienia)
                {
                    globVal_k = diagonalIndices[poz];
                    GlobMacierzSztywn.Values[globVal_k] *= 10000000;
                }
            }
            else
            {
                foreach (var poz in pozycjeDoUstawienia)
                {
                    globVal_k = diagonalIndices[poz];
                    GlobMacierzSztywn.Values[globVal_k] /=10000000;
                }
            }
        }
        #endregion
    }
}
