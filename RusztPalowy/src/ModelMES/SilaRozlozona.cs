/*
 * Holds a distributed load qx, qy, qz in daN/m, placed in one of four ways chosen by the
 * constructor: on a whole member, on a part of a member given by local x, on a beam between two
 * global coordinates, or on a line between two points given by coordinates. Each constructor sets
 * typ for its placement and puts -1 into the position fields it does not use. In every constructor
 * a projected load is allowed only in a system other than global.
 */
using System;

namespace RusztPalowy.ModelMES {
	[Serializable]
	public class SilaRozlozona {
		public ObcUklad uklad { get; set; }

		//wymiar: [daN/m]
		public bool czyRzutowane { get; set; }
		public double qx { get; set; }
		public double qy { get; set; }
		public double qz { get; set; }

		public int IDpreta { get; set; }
		//opcjonalnie
		public int NRpreta { get; set; }

		//dla problemu pretowego
		public double _xlok_p { get; set; }
		public double _xlok_k { get; set; }

		/// <summary>
		/// Unlike the other members, this is a field rather than a property.
		/// </summary>
		public bool czyWzgledne;

		//dla podłużnicy(specyfikacja dotyczy wycinka ustroju przypisanego do danej belki)
		public double _xglob_p { get; set; }
		public double _xglob_k { get; set; }


		public TypSily typ { get; set; }

		//dla belek
		public int nrPretaBelki { get; set; }

		//opis za pomoca wspolrzednych
		public double p_wspX { get; set; }
		public double p_wspY { get; set; }
		public double k_wspX { get; set; }
		public double k_wspY { get; set; }
		public double katX0Y { get; set; }

		public SilaRozlozona(ObcUklad uklad, bool czyRzutowane, double qx, double qy, double qz, int IDpreta, int NRpreta=-1) {
			
			this.uklad = uklad;

			// Projection is dropped for the global system. For example, glob with czyRzutowane
			// true stores false.
			if(uklad== ObcUklad.glob && czyRzutowane) {
				this.czyRzutowane = false;
			}
			else
				this.czyRzutowane = czyRzutowane;


			this.qx = qx;
			this.qy = qy;
			this.qz = qz;
			this.IDpreta = IDpreta;
			this.NRpreta = NRpreta;

			// Together with czyWzgledne true, 0 to 1 covers the whole member.
			this._xlok_p = 0;
			this._xlok_k = 1;

			this.czyWzgledne = true;

			this._xglob_p = -1;
			this._xglob_k = -1;

			this.typ = TypSily.pretowa_lok;

			nrPretaBelki = -1;

			p_wspX = -1;
			p_wspY = -1;
			k_wspX = -1;
			k_wspY = -1;
			katX0Y = 0;
		}

		public SilaRozlozona(ObcUklad uklad, bool czyRzutowane, double qx, double qy, double qz, int IDpreta, 
			bool czyWzgledne, double xlok_p, double xlok_k, int NRpreta = -1) {
			this.uklad = uklad;
			if (uklad == ObcUklad.glob && czyRzutowane) {
				this.czyRzutowane = false;
			}
			else
				this.czyRzutowane = czyRzutowane;

			this.qx = qx;
			this.qy = qy;
			this.qz = qz;
			this.IDpreta = IDpreta;
			this.NRpreta = NRpreta;


			this.czyWzgledne = czyWzgledne;

			// Ends are stored in ascending order. For example, xlok_p 0.8 and xlok_k 0.2 are
			// stored as 0.2 and 0.8. A range of zero length is kept as given.
			if (xlok_p <= xlok_k) {
				this._xlok_p = xlok_p;
				this._xlok_k = xlok_k;
			}
			else {
				this._xlok_p = xlok_k;
				this._xlok_k = xlok_p;
			}

			this._xglob_p = -1;
			this._xglob_k = -1;

			this.typ = TypSily.pretowa_lok;

			nrPretaBelki = -1;

			p_wspX = -1;
			p_wspY = -1;
			k_wspX = -1;
			k_wspY = -1;
			katX0Y = 0;

		}

		public SilaRozlozona(ObcUklad uklad, bool czyRzutowane, double qx, double qy, double qz, 
			int nrPretaBelki, double xglob_p, double xglob_k, bool czyWzgledne) {
			this.uklad = uklad;

			if (uklad == ObcUklad.glob && czyRzutowane) {
				this.czyRzutowane = false;
			}
			else
				this.czyRzutowane = czyRzutowane;


			this.qx = qx;
			this.qy = qy;
			this.qz = qz;
			this.IDpreta = -1;
			this.NRpreta = -1;
			this.czyWzgledne = czyWzgledne;

			this._xlok_p = -1;
			this._xlok_k = -1;

			// The same ascending order applies to the global range. For example, 12 and 5 are
			// stored as 5 and 12.
			if (xglob_p <= xglob_k) {
				this._xglob_p = xglob_p;
				this._xglob_k = xglob_k;
			}
			else {
				this._xglob_p = xglob_k;
				this._xglob_k = xglob_p;
			}


			this.typ = TypSily.pretowa_glob;
			this.nrPretaBelki = nrPretaBelki;

			p_wspX = -1;
			p_wspY = -1;
			k_wspX = -1;
			k_wspY = -1;
			katX0Y = 0;
		}

		/// <summary>
		/// Coordinate-based load: always global and never projected. The line runs from point p to
		/// point k.
		/// </summary>
		public SilaRozlozona(double p_wspX, double p_wspY, double k_wspX, double k_wspY, double qx, double qy,
			double qz, double katX0Y) {
			this.uklad = ObcUklad.glob;
			this.czyRzutowane = false;

			this.qx = qx;
			this.qy = qy;
			this.qz = qz;
			this.IDpreta = -1;
			this.NRpreta = -1;

			_xlok_p = -1;
			_xlok_k = -1;

			this.czyWzgledne = false;

			_xglob_p = -1;
			_xglob_k = -1;

			this.typ = TypSily.poWspolrz;

			nrPretaBelki = -1;

			this.p_wspX = p_wspX;
			this.p_wspY = p_wspY;
			this.k_wspX = k_wspX;
			this.k_wspY = k_wspY;


			// An angle larger than 45 degrees in either direction is replaced by 0. For example,
			// 60 becomes 0, while -30 stays -30.
			if (Math.Abs(katX0Y) > 45)
				this.katX0Y = 0;
			else
				this.katX0Y = katX0Y;
		}
	}
}
