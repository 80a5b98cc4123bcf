/*
 * Holds an area load qx, qy, qz over a four-cornered region. The corners come either as four
 * points or from corner pLD plus length, width and angle. Corners are also kept in kp in the order
 * pLD, pLG, pPG, pPD, and A holds the area. Both constructors set typ to poWspolrz.
 */
using System;
using LC_CDM;

namespace RusztPalowy.ModelMES {
	[Serializable]
	public class SilaPowierzchniowa {


		//wymiary:daN/m2
		public double qx { get; set; }
		public double qy { get; set; }
		public double qz { get; set; }

		//opis za pomocą 4 współrzędnych globalnych
		public CDMPunkt pLD { get; set; }
		public CDMPunkt pLG { get; set; }
		public CDMPunkt pPD { get; set; }
		public CDMPunkt pPG { get; set; }


		//opis za pomocą kąta, szerokości i długości
		public double katDeg { get; set; }
		public double dl { get; set; }
		public double szer { get; set; }
		public TypSily typ { get; set; }
		//opis za pomocą wektora wierzcholkow, zgodnie z ruchem wskazowek zegara
		public CDMKolekcjaPunktow kp { get; }
		public double A { get; set; }

		public double maxWymES { get; set; }


		public SilaPowierzchniowa(CDMPunkt pLD, CDMPunkt pLG, CDMPunkt pPG, CDMPunkt pPD, double qx, double qy, double qz, double maxWymES=0) {
			this.pLD = pLD;
			this.pLG = pLG;
			this.pPD = pPD;
			this.pPG = pPG;
			this.qx = qx;
			this.qy = qy;
			this.qz = qz;
			// The shape comes from the points, so dl and szer are -1 and katDeg gets a fixed
			// value.
			katDeg = 10000.0;
			dl = -1.0;
			szer = -1.0;
			typ = TypSily.poWspolrz;
			kp = new CDMKolekcjaPunktow();
			kp.Add(pLD); kp.Add(pLG); kp.Add(pPG); kp.Add(pPD);
			// Area is computed from the polygon here, but as szer*dl in the other constructor.
			A = CDM.PolygonArea(kp);
			this.maxWymES = maxWymES;
		}

		public SilaPowierzchniowa(CDMPunkt pLD, double dl, double szer, double katDeg, double qx, double qy, double qz, double maxWymES = 0) {
			this.pLD = pLD;
			this.dl = dl;
			this.szer = szer;
			this.katDeg = katDeg;
			this.qx = qx;
			this.qy = qy;
			this.qz = qz;
			typ = TypSily.poWspolrz;

			// pLG must exist before pPD and pPG, because pPG is derived from it.
			this.pLG = wyznaczPLG();

			// At 0, 180 or 360 degrees no pLG exists, so all three derived corners are null and kp
			// then holds nulls.
			if (pLG != null) {
				pPD = pLD.PolarP(dl, false);
				pPG = pLG.PolarP(dl, false);
			}
			else {
				pPD = null;
				pPG = null;
			}

			kp = new CDMKolekcjaPunktow();
			kp.Add(pLD); kp.Add(pLG); kp.Add(pPG); kp.Add(pPD);

			A = (szer*dl);

			this.maxWymES = maxWymES;
		}


		private CDMPunkt wyznaczPLG() {
			CDMPunkt p2 = new CDMPunkt();

			if (katDeg == 0 || katDeg == 180 || katDeg == 360)
				p2 = null;
			else {
				double alfaRad = CDM.Deg_Rad(this.katDeg);
				// Dividing by sin keeps the perpendicular offset equal to szer: at 90 degrees d
				// equals szer, at 30 degrees d is 2*szer.
				double d = this.szer / Math.Sin(alfaRad);
				p2 = CDM.Polar(this.pLD, alfaRad, d, false);
			}

			return p2;
		}

		/// <summary>
		/// Call after editing kp in place to copy its corners back by index and recompute A. An
		/// index above 3 also goes to pPD, so the last one wins.
		/// </summary>
		public void aktualizujPunktyPoZmianieKP() {
			for(int i=0; i<kp.Count; i++) {
				if (i == 0)
					pLD = kp.listaPkt[i];
				else if (i == 1)
					pLG = kp.listaPkt[i];
				else if (i == 2)
					pPG = kp.listaPkt[i];
				else
					pPD = kp.listaPkt[i];
			}
			A = CDM.PolygonArea(kp);

		}
	}
}
