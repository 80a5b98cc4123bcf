/*
 * Holds a concentrated force with components X, Y and Z, placed in one of four ways chosen by the
 * constructor: at a node, at a local x along a member, at a global coordinate along a beam, or at
 * a point given by global coordinates wspX and wspY. Each constructor sets typ for its placement
 * and puts -1 into the location fields it does not use. All constructors leave czyReakcjaGruntu
 * false, so only a later assignment can set it.
 */
namespace RusztPalowy.ModelMES {
	[System.Serializable]
	public class SilaSkupiona {


		public ObcUklad uklad { get; set; }
		public double X { get; set; }
		public double Y { get; set; }
		public double Z { get; set; }

		public int IDwezla { get; set; }
		public int IDpreta { get; set; }
		//opcjonalnie
		public int NRwezla { get; set; }
		public int NRpreta { get; set; }

		//lokalny wsp x, x lokalne dla pretow
		public double XlokPreta { get; set; }

		//glob wsp dla belek
		public double XglobUstroju { get; set; }


		public TypSily typ { get; set; }

		//tru -> xlok jest wzgledny
		//false -> xlok jest absolutny
		public bool CzyWzgledny { get; set; }

		//dla podłużnic
		public int nrPretaBelki { get; set; }

		//opis za pomoca wspolrzednych
		public double wspX { get; set; }
		//globala
		public double wspY { get; set; }
		//globala

		//dla zastosowania jej do belek, żmiszów
		public bool czyReakcjaGruntu { get; set; }

		//dla modelowania plyty, i szukania wspolrzednych globalnyuch dla osiadania
		public bool zRozkladuMomentu { get; set; }


		/// <summary>
		/// Nodal force: always in the global system with typ wezlowa, and CzyWzgledny is false.
		/// </summary>
		public SilaSkupiona(double X, double Y, double Z, int IDwezla, int NRwezla=-1) {
			this.uklad = ObcUklad.glob;
			this.X = X;
			this.Y = Y;
			this.Z = Z;
			this.IDwezla = IDwezla;
			this.NRwezla = NRwezla;

			this.IDpreta = -1;
			this.NRpreta = -1;
			this.XlokPreta = -1;
			this.XglobUstroju = -1;
			this.typ = TypSily.wezlowa;
			this.CzyWzgledny = false;

			nrPretaBelki = -1;

			wspX = -1;
			wspY = -1;

			czyReakcjaGruntu = false;

			zRozkladuMomentu = false;
		}

		/// <summary>
		/// Member force: CzyWzgledny decides whether XlokPreta is relative or absolute. The member
		/// number is optional and defaults to -1.
		/// </summary>
		public SilaSkupiona(ObcUklad uklad, double X, double Y, double Z, int IDpreta, double XlokPreta, 
			bool CzyWzgledny, int NRpreta=-1) {
			this.uklad = uklad;
			this.X = X;
			this.Y = Y;
			this.Z = Z;
			this.IDpreta = IDpreta;
			this.NRpreta = NRpreta;

			this.IDwezla = -1;
			this.NRwezla = -1;
			this.XlokPreta = XlokPreta;
			this.XglobUstroju = -1;
			this.typ = TypSily.pretowa_lok;
			this.CzyWzgledny = CzyWzgledny;

			nrPretaBelki = -1;

			wspX = -1;
			wspY = -1;

			czyReakcjaGruntu = false;

			zRozkladuMomentu = false;
		}

		/// <summary>
		/// Beam force: located by nrPretaBelki and XglobUstroju. CzyWzgledny is not assigned here,
		/// so it stays false.
		/// </summary>
		public SilaSkupiona(int nrPretaBelki, ObcUklad uklad, double X, double Y, double Z, double XglobUstroju) {
			this.uklad = uklad;
			this.X = X;
			this.Y = Y;
			this.Z = Z;

			this.IDwezla = -1;
			this.IDpreta = -1;
			this.NRwezla = -1;
			this.NRpreta = -1;
			this.XlokPreta = -1;
			this.XglobUstroju = XglobUstroju;
			this.typ = TypSily.pretowa_glob;
			this.nrPretaBelki = nrPretaBelki;
	
			wspX = -1;
			wspY = -1;

			czyReakcjaGruntu = false;

			zRozkladuMomentu = false;
		}


		/// <summary>
		/// Point force by global coordinates with typ poWspolrz. Only this constructor can set
		/// zRozkladuMomentu, defaulting to false. Note that the coordinates come before the force
		/// components in the parameter list.
		/// </summary>
		public SilaSkupiona(double wspX, double wspY, double X, double Y, double Z, bool zRozkladuMomentu=false) {
			this.uklad = ObcUklad.glob;
			this.X = X;
			this.Y = Y;
			this.Z = Z;

			this.IDwezla = -1;
			this.IDpreta = -1;
			this.NRwezla = -1;
			this.NRpreta = -1;
			this.XlokPreta = -1;
			this.XglobUstroju = -1;
			this.typ = TypSily.poWspolrz;
			this.CzyWzgledny = false;

			nrPretaBelki = -1;

			this.wspX = wspX;
			this.wspY = wspY;

			czyReakcjaGruntu = false;

			this.zRozkladuMomentu = zRozkladuMomentu;
		}
	}
}
