/*
 * Holds a concentrated moment with components Mx, My and Mz, placed in one of three ways chosen by
 * the constructor: at a node, at a point along a member given by a local x, or along a beam given
 * by a global coordinate. Each constructor sets typ to match its placement and puts -1 into the
 * location fields it does not use, so typ tells which location fields carry data.
 */
using LC_CDM;

namespace RusztPalowy.ModelMES {
	[System.Serializable]
	public class MomentSkupiony {
		

		public ObcUklad uklad { get; set; }
		public double Mx { get; set; }
		public double My { get; set; }
		public double Mz { get; set; }

	
		public int IDwezla { get; set; }
		public int IDpreta { get; set; }
		//opcjonalnie:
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

		//dla belek
		public int nrPretaBelki { get; set; }

		/// <summary>
		/// Nodal moment: the coordinate system is always global and typ is wezlowa. CzyWzgledny is
		/// not assigned here, so it stays false.
		/// </summary>
		public MomentSkupiony(double Mx, double My, double Mz, int IDwezla, int NRwezla=-1) {
			this.uklad = ObcUklad.glob;
			this.Mx = Mx;
			this.My = My;
			this.Mz = Mz;
			this.IDwezla = IDwezla;
			this.NRwezla = NRwezla;

			this.IDpreta = -1;
			this.NRpreta = -1;
			this.XlokPreta = -1;
			this.XglobUstroju = -1;
			this.typ = TypSily.wezlowa;
			nrPretaBelki = -1;
		}

		/// <summary>
		/// Member moment: XlokPreta is read as relative when CzyWzgledny is true and as absolute
		/// otherwise. NRpreta is optional and defaults to -1.
		/// </summary>
		public MomentSkupiony(ObcUklad uklad, double Mx, double My, double Mz, int IDpreta, double XlokPreta,
			bool CzyWzgledny, int NRpreta=-1) {
			this.uklad = uklad;
			this.Mx = Mx;
			this.My = My;
			this.Mz = Mz;
			this.IDpreta = IDpreta;
			this.NRpreta = NRpreta;

			this.IDwezla = -1;
			this.NRwezla = -1;
			this.XlokPreta = XlokPreta;
			this.XglobUstroju = -1;
			this.typ = TypSily.pretowa_lok;
			this.CzyWzgledny = CzyWzgledny;
			nrPretaBelki = -1;
		}

		/// <summary>
		/// Beam moment: located by nrPretaBelki and XglobUstroju instead of a member ID, with typ
		/// set to pretowa_glob. CzyWzgledny stays false.
		/// </summary>
		public MomentSkupiony(int nrPretaBelki, ObcUklad uklad, double Mx, double My, double Mz, double XglobUstroju) {
			this.uklad = uklad;
			this.Mx = Mx;
			this.My = My;
			this.Mz = Mz;

			this.IDwezla = -1;
			this.IDpreta = -1;
			this.XlokPreta = -1;
			this.NRwezla = -1;
			this.NRpreta = -1;
			this.XglobUstroju=XglobUstroju;
			this.typ = TypSily.pretowa_glob;
			this.nrPretaBelki = nrPretaBelki;
		}
	}
}
