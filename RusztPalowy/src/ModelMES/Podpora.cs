/*
 * Describes a support at one node: which translations and rotations it blocks, optional spring
 * stiffnesses for unblocked translations, and a bearing type derived from the X and Y blocks. The
 * translation blocks and stiffnesses are coupled through their setters: blocking a direction sets
 * its stiffness to -1, and setting a stiffness other than -1 unblocks that direction, so -1 means
 * no spring. Each constructor sets the blocks first, then the stiffnesses, then czyUtwierdzenie,
 * and finally typLozyska. That order matters because each later step reads the earlier values.
 */
using LC_CDM;
using System;
using System.Windows.Media.Media3D;

namespace RusztPalowy.ModelMES
{
    [Serializable]
    public class Podpora
    {
        private bool _blokada_Rx;
        private bool _blokada_Ry;
        private bool _blokada_Rz;
        private bool _blokada_Ux;
        private bool _blokada_Uy;
        private bool _blokada_Uz;
        private double _Kx;
        private double _Ky;
        private double _Kz;
        /// <summary>
        /// Backing field of CzySprezysta. It changes only by assignment and is never recomputed
        /// when Kx, Ky or Kz change.
        /// </summary>
        public bool _czySprezysta;

        public int ID { get; set; }
        public Wezel3D wezel { get; set; }
        public TypLozyska typLozyska { get; private set; }
        public string nazwa { get; set; }
        public int nrOsiPodparcia { get; set; }
        public bool czyOsiada { get; set; }
        /// <summary>
        /// Get-only, so it can be set only in a constructor. It is true only when all six blocks
        /// were on at that moment.
        /// </summary>
        public bool czyUtwierdzenie { get; }
        /// <summary>
        /// Defaults to true, so among the constructors only the one taking jestLozyskiem can
        /// produce a support of type brak.
        /// </summary>
        public bool jestLozyskiem { get; set; } = true;

        public bool Blokada_Rx
        {
            get { return _blokada_Rx; }
            set
            {
                _blokada_Rx = value;
            }
        }
        public bool Blokada_Ry
        {
            get { return _blokada_Ry; }
            set
            {
                _blokada_Ry = value;
            }
        }
        public bool Blokada_Rz
        {
            get { return _blokada_Rz; }
            set
            {
                _blokada_Rz = value;
            }
        }
        /// <summary>
        /// Blocking X also sets Kx to -1. Unblocking leaves Kx as it was.
        /// </summary>
        public bool Blokada_Ux
        {
            get { return _blokada_Ux; }
            set
            {
                _blokada_Ux = value;
                if (_blokada_Ux) { Kx = -1; }
            }
        }
        public bool Blokada_Uy
        {
            get { return _blokada_Uy; }
            set
            {
                _blokada_Uy = value;
                if (_blokada_Uy) { Ky = -1; }
            }
        }
        public bool Blokada_Uz
        {
            get { return _blokada_Uz; }
            set
            {
                _blokada_Uz = value;
                if (_blokada_Uz) { Kz = -1; }
            }
        }
        /// <summary>
        /// Any value other than -1 unblocks X, so a stiffness and a block are never both on; -1
        /// leaves the block unchanged. The two setters cannot loop, because Blokada_Ux writes Kx
        /// only when blocking and -1 triggers nothing here.
        /// </summary>
        public double Kx
        {
            get { return _Kx; }
            set
            {
                _Kx = value;
                if (_Kx != -1) { Blokada_Ux = false; }
            }
        }
        public double Ky
        {
            get { return _Ky; }
            set
            {
                _Ky = value;
                if (_Ky != -1) { Blokada_Uy = false; }
            }
        }
        public double Kz
        {
            get { return _Kz; }
            set
            {
                _Kz = value;
                if (_Kz != -1) { Blokada_Uz = false; }
            }
        }
        public bool CzySprezysta
        {
            get { return _czySprezysta; }
            set
            {
                _czySprezysta = value;
            }
        }
        public double KatObrNaXOY { get; set; }

        /// <summary>
        /// Creates a default support with only the Z translation blocked, no springs and angle 0.
        /// typLozyska comes out as wielokPrzes because X and Y are free.
        /// </summary>
        public Podpora(int ID, Wezel3D W)
        {
            this.ID = ID;
            this.wezel = W;
            this.Blokada_Rx = false;
            this.Blokada_Ry = false;
            this.Blokada_Rz = false;

            this.Blokada_Ux = false;
            this.Blokada_Uy = false;
            this.Blokada_Uz = true;
            this.CzySprezysta = false;
            // Assigning -1 keeps the blocks set above, whereas any other value would clear them.
            this.Kx = -1;
            this.Ky = -1;
            this.Kz = -1;
            this.nrOsiPodparcia = -1;
            this.czyUtwierdzenie = this.CzyUtwierdzenie();
            this.KatObrNaXOY = 0;

            this.typLozyska = OkreslTypLozyskaNaPodstBlokadXY();
        }

        /// <summary>
        /// KatObrNaXOY is kept only when X or Y is free; with both blocked it is forced to 0. All
        /// six blocks true give czyUtwierdzenie and the type utwierdzenie.
        /// </summary>
        public Podpora(int ID, Wezel3D W, bool blok_ux, bool blok_uy, bool blok_uz, bool blok_rx, bool blok_ry, bool blok_rz, double KatObrNaXOY = 0)
        {
            this.ID = ID;
            this.wezel = W;
            this.Blokada_Rx = blok_rx;
            this.Blokada_Ry = blok_ry;
            this.Blokada_Rz = blok_rz;

            this.Blokada_Ux = blok_ux;
            this.Blokada_Uy = blok_uy;
            this.Blokada_Uz = blok_uz;
            this.CzySprezysta = false;
            this.Kx = -1;
            this.Ky = -1;
            this.Kz = -1;
            this.nrOsiPodparcia = -1;
            // Must run after all six blocks are set. It also writes utwierdzenie into typLozyska,
            // which the last line then sets again from the same flag.
            this.czyUtwierdzenie = this.CzyUtwierdzenie();
            if (Blokada_Ux == true & Blokada_Uy == true) this.KatObrNaXOY = 0;
            else this.KatObrNaXOY = KatObrNaXOY;

            this.typLozyska = OkreslTypLozyskaNaPodstBlokadXY();
        }

        public Podpora(int ID, Wezel3D W, bool blok_ux, bool blok_uy, bool blok_uz, bool blok_rx, bool blok_ry, bool blok_rz, bool jestLozyskiem, double Kx = -1, double Ky = -1, double Kz = -1, double KatObrNaXOY = 0)
        {
            this.ID = ID;
            this.wezel = W;
            this.Blokada_Rx = blok_rx;
            this.Blokada_Ry = blok_ry;
            this.Blokada_Rz = blok_rz;

            this.Blokada_Ux = blok_ux;
            this.Blokada_Uy = blok_uy;
            this.Blokada_Uz = blok_uz;
            // A stiffness given for a blocked direction is replaced by -1, so the block wins over
            // the spring.
            this.Kx = Blokada_Ux == true ? -1 : Kx;
            this.Ky = Blokada_Uy == true ? -1 : Ky;
            this.Kz = Blokada_Uz == true ? -1 : Kz;

            // Reads the parameters, not the properties: the support is elastic when some unblocked
            // direction got a stiffness other than -1. For example, blok_ux false with Kx 5000
            // gives CzySprezysta true, while blok_ux true with Kx 5000 gives false.
            if (blok_ux == false && Kx != -1 || blok_uy == false && Ky != -1 || blok_uz == false && Kz != -1) this.CzySprezysta = true;
            else this.CzySprezysta = false;

            
            this.nrOsiPodparcia = -1;
            this.czyUtwierdzenie = this.CzyUtwierdzenie();
            if (Blokada_Ux == true && Blokada_Uy == true) this.KatObrNaXOY = 0;
            else this.KatObrNaXOY = KatObrNaXOY;

            // Must be set before OkreslTypLozyskaNaPodstBlokadXY runs, since false makes it return
            // brak.
            this.jestLozyskiem = jestLozyskiem;

            this.typLozyska = OkreslTypLozyskaNaPodstBlokadXY();
        }


        /// <summary>
        /// Builds the blocks from a given bearing type: Z is always blocked and no rotation is, so
        /// czyUtwierdzenie stays false. For any type not listed in the switch, neither X/Y setter
        /// runs and both directions stay free. typLozyska keeps the value passed in and is not
        /// recomputed from the blocks.
        /// </summary>
        public Podpora(int ID, Wezel3D W, TypLozyska typLozyska, string nazwa, int nrOsiPodparcia, double KatObrNaXOY = 0)
        {
            this.ID = ID;
            this.wezel = W;
            this.nazwa = nazwa;
            this.typLozyska = typLozyska;
            this.Blokada_Rx = false;
            this.Blokada_Ry = false;
            this.Blokada_Rz = false;
            this.Blokada_Uz = true;
            switch (typLozyska)
            {
                case TypLozyska.wielokPrzes:
                    {
                        this.Blokada_Ux = false;
                        this.Blokada_Uy = false;
                        break;
                    }
                case TypLozyska.stale:
                    {
                        this.Blokada_Ux = true;
                        this.Blokada_Uy = true;
                        break;
                    };
                case TypLozyska.jednokPrzesNaX:
                    {
                        this.Blokada_Ux = false;
                        this.Blokada_Uy = true;
                        break;
                    };
                case TypLozyska.jednokPrzesNaY:
                    {
                        this.Blokada_Ux = true;
                        this.Blokada_Uy = false;
                        break;
                    };
            }
            this.CzySprezysta = false;
            this.Kx = -1;
            this.Ky = -1;
            this.Kz = -1;
            this.nrOsiPodparcia = nrOsiPodparcia;
            this.czyUtwierdzenie = this.CzyUtwierdzenie();
            if (Blokada_Ux == true & Blokada_Uy == true) this.KatObrNaXOY = 0;
            else this.KatObrNaXOY = KatObrNaXOY;
        }

        /// <summary>
        /// As a side effect, when all six blocks are on it also sets typLozyska to utwierdzenie.
        /// </summary>
        private bool CzyUtwierdzenie()
        {
            if (this.Blokada_Rx == true & this.Blokada_Ry == true & this.Blokada_Rz == true & this.Blokada_Ux == true & this.Blokada_Uy == true & this.Blokada_Uz == true)
            {
                this.typLozyska = TypLozyska.utwierdzenie;
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Maps the X and Y blocks to a type: both blocked gives stale, only X blocked gives
        /// jednokPrzesNaY, only Y blocked gives jednokPrzesNaX, and neither gives wielokPrzes. A
        /// full fixation overrides that with utwierdzenie, and jestLozyskiem false returns brak
        /// before any of this.
        /// </summary>
        private TypLozyska OkreslTypLozyskaNaPodstBlokadXY()
        {
            if (jestLozyskiem == false) return TypLozyska.brak;
            else
            {
                TypLozyska typLoz;
                if (Blokada_Ux == true && Blokada_Uy == true) typLoz = TypLozyska.stale;
                else if (Blokada_Ux == true && Blokada_Uy == false) typLoz = TypLozyska.jednokPrzesNaY;
                else if (Blokada_Ux == false && Blokada_Uy == true) typLoz = TypLozyska.jednokPrzesNaX;
                else typLoz = TypLozyska.wielokPrzes;
                if (this.czyUtwierdzenie == true) typLoz = TypLozyska.utwierdzenie;
                this.jestLozyskiem = true;
                return typLoz;
            }
        }
    }
}
