/*
 * Converts operator-entered loads into what the solver uses: point forces, moments, line loads,
 * surface loads, settlements and temperatures. The public Dodaj* methods append loads to
 * KolObciazen. When a constructor gets weryfikacja true, WeryfikujPrzylozoneSily runs a fixed
 * pipeline: it resolves entered numbers to IDs and moves invalid loads into
 * listaNieprawidlowychSil. It then binds beam-global loads to single bars, clones the cleaned set
 * into ZadaneObc and sums its Z, and splits coordinate-placed loads onto ES nodes or edge bars.
 * Finally it re-expresses globally oriented bar loads in bar-local axes. All geometry comes from
 * Kreator and must exist before verification. KolObciazen is rewritten in place, and line and
 * surface splits are checked against their expected totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using LC_CDM;
using RusztPalowy;
using RusztPalowy.Podpora;

namespace RusztPalowy.ModelMES {
	/// <summary>
	/// Klasa abstrakcji sił działających na model MES. Konstruktor klasy po podaniu
	/// parametru "weryfikacja" jako true zamienia przyłożone siły na siły współpracujące
	/// z wezłami modelu
	/// </summary>	
	[Serializable()]
	public class Silownia {
		/// <summary>
		/// Source of all geometry this class reads: bars (KolPretowAll), nodes (KolWezlowAll), ES
		/// objects (KolES), per-bar direction vectors and the deck outline points. Every lookup by
		/// ID or Nr goes through it.
		/// </summary>
		private KreatorModelu Kreator;
		/// <summary>
		/// Stays null when the first constructor is used. UsunNieprawidloweSilyZListy then falls
		/// back to dl_UN, and DodajSileSkupionaDoBelkiGlownej applies no skew shift.
		/// </summary>
		private UstrojPalowy UstrojPal;
		/// <summary>
		/// Working load set. Verification adds, rewrites and removes entries in place, so after a
		/// verifying constructor it no longer matches what the operator entered. ZadaneObc keeps
		/// that copy.
		/// </summary>
		public KolekcjaObciazen KolObciazen;
		//----------------
		private List<Object> listaNieprawidlowychSil;
		/// <summary>
		/// Decimal places used when rounding before exact equality tests. Two values that differ
		/// only after the third decimal then compare equal.
		/// </summary>
		private const int doklLiczbPoPrzecinku = 3;

		//----------------
		public double sumaObcKier_Z { get; private set; }
		/// <summary>
		/// Read as the fallback length in UsunNieprawidloweSilyZListy when no pile structure is
		/// attached.
		/// </summary>
		private double dl_UN { get; set; }
		// pomocnicza kolekcja zachowująca dane sił zadanych i zmienianych w programie
		// potrzebna do celów wizualizacji
		public KolekcjaObciazen ZadaneObc = new KolekcjaObciazen();

		//=================================================

		/// <summary>
		/// Konstruktor klasy bez ustroju palowego
		/// </summary>
		/// <param name="Kreator"></param>
		/// <param name="weryfikacja"></param>
		public Silownia(KreatorModelu Kreator, bool weryfikacja = false) {
			// This constructor starts from a fresh, empty KolObciazen, so a verification requested
			// here has no loads to process.
			this.Kreator = Kreator;
			KolObciazen = new KolekcjaObciazen();
			// weryfikacja działania sił i tworzenie tablicy sił współdziałających z węzłami 
			// modelu musi nastąpić po zdefiniowaniu geometrii modelu
			if (weryfikacja) {
				// pomocnicza kolekcja z elementami, które są błędne i je usunie
				WeryfikujPrzylozoneSily();
			}
		}

		/// <summary>
		/// Konstruktor klasy z ustrojem palowym
		/// </summary>
		/// <param name="Kreator"></param>
		/// <param name="UstrojPal"></param>
		/// <param name="KolObciazen"></param>
		/// <param name="weryfikacja"></param>
		public Silownia(KreatorModelu Kreator, UstrojPalowy UstrojPal, KolekcjaObciazen KolObciazen, bool weryfikacja) {
			// The caller's collection is stored by reference, not copied. The verification below
			// therefore changes the caller's own KolObciazen.
			this.Kreator = Kreator;
			this.UstrojPal = UstrojPal;
			this.KolObciazen = KolObciazen;
			// weryfikacja działania sił i tworzenie tablicy sił współdziałających z węzłami 
			// modelu musi nastąpić po zdefiniowaniu geometrii modelu
			if (weryfikacja) {
				// pomocnicza kolekcja z elementami, które są błędne i je usunie
				WeryfikujPrzylozoneSily();
			}
		}

		//--------------------

		private void WeryfikujPrzylozoneSily() {

			// A fresh list on every run, so rejects from an earlier verification never mix in.
			listaNieprawidlowychSil = new List<Object>();

			// Number-to-ID resolution must come first because every validity test below checks
			// existence by ID, not by number.
			PrzypiszSilomIDelementowGdyPodanoNR();
			// Validation runs before the beam-binding steps, so those steps only see loads whose
			// bars, nodes or ranges passed the checks. Out-of-range line loads have also been
			// clamped or trimmed to the deck by then.
			UsunNieprawidloweSilyZListy();

			// These three calls turn pretowa_glob loads (given by beam number and position along
			// the whole beam) into loads on the single bar covering that position. Point forces
			// and moments get type pretowa_lok in place. Line loads are replaced by new per-bar
			// pieces.
			PrzypiszSilySkupDoPretowGdyWstawionoJeGlobalnieDoBelki();
			PrzypiszMomentySkupDoPretowGdyWstawionoJeGlobalnieDoBelki();
			PrzypiszSilyRozlozoneDoPretowGdyWstawionoJeGlobalnieDoBelki();
			// Scaling of projected line loads happens before the clone, so ZadaneObc and
			// sumaObcKier_Z already hold the scaled values.
			TransformujSilyRozlozneRzutowaneNaNierzutowane();
			// musimy przypiać 'przepisać') zawartość kolekcji 'KolObciazen' do kolekcji 'ZadaneObc', bo to będzie
			// kolekcja mająca sily ze wszystkimi iteracjami (ESnarzne, dzielenie sił na mniejsze).
			// ZamienSilySkupioneWstawionePoWspolrzNaSilyWezloweES zmodyfikuje listę 'KolObciazen' i zmodyfikowana kolekcja
			// posluzy do obliczen. Zatem trzeba mieć zachować kolekcję z wszytkimi siłami wprowadzonymi przez operatora.
			this.ZadaneObc = (KolekcjaObciazen) FO.DeepClone(this.KolObciazen);
			// ponieważ modyfikujemy listę przyłożonych obciążeń to wstawimy wartość bez modyfikacji do pomocniczej składowej klasy
			// mówiącej o całościowej wartości sił działających na gorę w tym modelu
			this.sumaObcKier_Z = this.DajSumeObciazenNaKier_Z();
			// The clone and the Z sum just above must come before these calls. These calls consume
			// the poWspolrz loads and replace them with many small nodal forces, which would make
			// the entered set unrecoverable.
			ZamienSilySkupioneWstawionePoWspolrzNaSilyWezloweES();
			ZamienSilyRozlozLinioweWstawionePoWspolrzNaSilyWezloweES();
			ZamienSilyPowierzchnioweWstawionePoWspolrzNaSilyWezloweES();
			// These two run after the ES splitting because that splitting can add point forces
			// bound to bars in glob orientation. Any of those sitting exactly at a bar end are
			// turned into nodal loads here.
			ZamienSilySkupPretNaWezlGdySaNaPoczLubKoncuPretaIwUklGlob();
			// After this call, RozlozObcPretoweWuklGlobNaUklLok rewrites the remaining
			// glob-oriented bar loads in local axes. It must run last so it also catches loads
			// created by the earlier steps.
			ZamienMomentySkupPretNaWezlGdySaNaPoczLubKoncuPretaIwUklGlob();
			// Ostatnia operacja musi zostać wykonana. Mieszczą się tu siły pretowe zadane w global wzgl. w lok
			// na ich podstawie program musi stworzyć siły pretowe w ukladzie lok w prętach belek głównych, aby gdy operator kiedyś chciał
			// zobaczyć jakie siły tam działają to je zobaczył. Polega to na utworzeniu nowego OBC przyłożonego wg nowych danych, a starego
			// należy wywalić (co zrobi metoda)
			RozlozObcPretoweWuklGlobNaUklLok();


		}

		/// <summary>
		/// Sums Z load over ZadaneObc: A times qz for each surface load, Z for each point force,
		/// and qz times the loaded length for line loads of type poWspolrz or pretowa_lok. Other
		/// line-load types and all moments add nothing. For example, qz = -10 from (0,0) to (4,0)
		/// contributes -40.
		/// </summary>
		private double DajSumeObciazenNaKier_Z() {
			double wartoscKierZ = 0;

			// dla sil powierzchniowych
			foreach (SilaPowierzchniowa sp in ZadaneObc.listaSilPowierzchniowych) {
				// The product is taken as entered; nothing here checks the surface outline.
				wartoscKierZ = wartoscKierZ + sp.A * sp.qz;
			}

			// dla sil skupionych
			foreach (SilaSkupiona ss in ZadaneObc.listaSilSkupionych) {
				// Nodal, bar and coordinate point forces are all added the same way, whatever
				// their position.
				wartoscKierZ = wartoscKierZ + ss.Z;
			}

			// dla sil liniowych rozlozonych
			foreach (SilaRozlozona sr in ZadaneObc.listaSilRozlozonych) {
				double dlugoscObcie;
				// Coordinate line loads use the plan distance between their end points as the
				// loaded length.
				if (sr.typ == TypSily.poWspolrz) {
					// For example, ends (1,1) and (4,5) give 5, so qz = 2 adds 10.
					dlugoscObcie = LC_CDM.CDM.Dist(sr.p_wspX, sr.p_wspY, sr.k_wspX, sr.k_wspY);
					wartoscKierZ = wartoscKierZ + sr.qz * dlugoscObcie;
				} else if (sr.typ == TypSily.pretowa_lok) {
					// Looked up by ID, so IDs must already be resolved. That holds because
					// ZadaneObc is cloned after PrzypiszSilomIDelementowGdyPodanoNR and the
					// validation.
					Pret3D pret = Kreator.KolPretowAll.Id(sr.IDpreta);
					// Relative positions are scaled by the bar's DL. For example, _xlok_p = 0.25,
					// _xlok_k = 0.75 and DL = 8 give a loaded length of 4.
					if (sr.czyWzgledne) {
						dlugoscObcie = (sr._xlok_k - sr._xlok_p) * pret.DL;
					} else {
						// w tym przypadku _xlok_k jest wartoscia bezwzgledna, ktora wyznacza dl obciazenia poczawszy od _xlok_p
						// nie mozna go jednak ujac bazujac od poczatku pret, gdyz moze to wynikac z obciazenia przylozonego do belki gl.
						// potem na jej podstawie zostanie zrobione polozenie sil na pretach podpór pala. Faktycznie jest to rozwadzenie
						// sil wg mierzenia od pczatku UW
						dlugoscObcie = sr._xlok_k - sr._xlok_p;
					}
					// Absolute positions give the length directly as end minus start.
					wartoscKierZ = wartoscKierZ + sr.qz * dlugoscObcie;
				}
			}
			// Returns 0 when the clone holds no loads.
			return wartoscKierZ;
		}

		/// <summary>
		/// Przypisuje sile do wezla na podstawie numerów zadanych Node'ów i sile do preta na podstawie numeru zadanego pret'a.
		/// Ta sytuacja strzeala podczas wprowadzania sil przez plik Excella lub musuwane( 
		/// </summary>
		private void PrzypiszSilomIDelementowGdyPodanoNR() {
			// ten fragment jest dodany wtedy gdy podczas odczytu sil i obciazen z pliku zostal podany numer preta/wezla a nie jego ID oraz zeby mozna bylo
			// uzupelnic te ID na podstawie nru pretow/wezlow.
			foreach (SilaSkupiona ss in KolObciazen.listaSilSkupionych) {
				// -1 means no number was entered. Only nodal forces resolve a node number and only
				// pretowa_lok forces resolve a bar number; a number given for any other type is
				// left untouched.
				if (ss.typ == TypSily.wezlowa && ss.NRwezla != -1) {
					ss.IDwezla = Kreator.KolWezlowAll.Nr(ss.NRwezla).ID;
				}
				// Nr looks the bar up by its number, and its ID then overwrites whatever IDpreta
				// held.
				if (ss.typ == TypSily.pretowa_lok && ss.NRpreta != -1) {
					ss.IDpreta = Kreator.KolPretowAll.Nr(ss.NRpreta).ID;
				}
			}

			// podobnie jak wyzej dla momentow skupionych
			foreach (MomentSkupiony mom in KolObciazen.listaMomentowSkupionych) {
				if (mom.typ == TypSily.wezlowa && mom.NRwezla != -1) {
					mom.IDwezla = Kreator.KolWezlowAll.Nr(mom.NRwezla).ID;
				}
				if (mom.typ == TypSily.pretowa_lok && mom.NRpreta != -1) {
					mom.IDpreta = Kreator.KolPretowAll.Nr(mom.NRpreta).ID;
				}
			}

			// to i jest dla sil liniowych
			foreach (SilaRozlozona sr in KolObciazen.listaSilRozlozonych) {
				// Unlike point loads, line loads resolve the bar number whatever their typ.
				if (sr.NRpreta != -1) {
					sr.IDpreta = Kreator.KolPretowAll.Nr(sr.NRpreta).ID;
				}
			}

			// to i jest dla temperatur
			foreach (Temperatura tr in KolObciazen.listaTemperatur) {
				// Temperatures are always bar-bound, so a given number is the only condition.
				if (tr.NRpreta != -1) {
					tr.IDpreta = Kreator.KolPretowAll.Nr(tr.NRpreta).ID;
				}
			}
		}

		/// <summary>
		/// Metoda ta odpowiada za zamiane wszytkich sil zadanych globalnie na pret do sil zadanych lokalnie w tym pret (tylko stworzenie !lokalnych! sil w
		/// tym pret. Stare siły zostają nadal w UKŁADZIE GLOBALNYM CALEGO USTROJU. [operacja ta odbywa się przy kazdej próbie wstawienia nowych obciążeń
		/// lub momentów]
		/// </summary>
		private void RozlozObcPretoweWuklGlobNaUklLok() {
			// The reference vectors are taken from D3 in X, Z, Y order for vecX, vecY and vecZ.
			// Every sign in the three projections below depends on this pairing.
			Vector3D vecX = D3.XVector(1);
			Vector3D vecY = D3.ZVector(1);
			Vector3D vecZ = D3.YVector(1);
			Vector3D ex, ey, ez;

			double katEX, katEY, katEZ;
			Pret3D pretZ;

			double sumX, sumY, sumZ;

			// Walks backwards from the count taken at loop start. New local loads are appended
			// past that index and are never revisited; the originals are only removed afterwards,
			// in UsunZamienioneNaUklLokObcPretowe.
			for (int i = KolObciazen.Count_S - 1; i > -1; i--) {
				SilaSkupiona sila = KolObciazen.listaSilSkupionych[i];
				// Only bar loads whose values were given in global orientation are converted.
				if (sila.typ == TypSily.pretowa_lok && sila.uklad == ObcUklad.glob) {
					sumX = 0;
					sumY = 0;
					sumZ = 0;

					// The bar's ID also keys ListaWektorowPreta, so a missing entry there would
					// stop the loop.
					pretZ = Kreator.KolPretowAll.Id(sila.IDpreta);

					// wektory kerunkowe pret
					ex = Kreator.ListaWektorowPreta[pretZ.ID].vx;
					// The bar's three direction vectors receive the projected values as sumX, sumY
					// and sumZ.
					ey = Kreator.ListaWektorowPreta[pretZ.ID].vy;
					ez = Kreator.ListaWektorowPreta[pretZ.ID].vz;

					// sila Z
					if (sila.Z != 0) {
						// Vector3D.AngleBetween returns degrees. They are rounded to three
						// decimals so that a perpendicular axis yields exactly 90 and is skipped,
						// rather than adding a tiny cosine residue.
						katEX = Math.Round(Vector3D.AngleBetween(vecZ, ex), 3);
						katEY = Math.Round(Vector3D.AngleBetween(vecZ, ey), 3);
						katEZ = Math.Round(Vector3D.AngleBetween(vecZ, ez), 3);
						// Each global value adds value times cosine(angle) to every bar axis not
						// perpendicular to it. For example, Z = 10 with ez parallel to vecZ gives
						// sumZ = -10 through the sign on that term.
						if (katEX != 90) {
							sumX = sumX + sila.Z * Math.Cos(CDM.Deg_Rad(katEX));
						}

						if (katEY != 90) {
							sumY = sumY + sila.Z * Math.Cos(CDM.Deg_Rad(katEY));
						}

						if (katEZ != 90) {
							// The minus signs differ per pair of global and bar axis. Together
							// they fix the sign convention between the global and local systems,
							// so they must change together.
							sumZ = sumZ + -sila.Z * Math.Cos(CDM.Deg_Rad(katEZ));
						}

					}
					// sila Y
					if (sila.Y != 0) {
						katEX = Math.Round(Vector3D.AngleBetween(vecY, ex), 3);
						katEY = Math.Round(Vector3D.AngleBetween(vecY, ey), 3);
						katEZ = Math.Round(Vector3D.AngleBetween(vecY, ez), 3);
						if (katEX != 90) {
							sumX = sumX + -sila.Y * Math.Cos(CDM.Deg_Rad(katEX));
						}

						if (katEY != 90) {
							sumY = sumY + sila.Y * Math.Cos(CDM.Deg_Rad(katEY));
						}

						if (katEZ != 90) {
							sumZ = sumZ + sila.Y * Math.Cos(CDM.Deg_Rad(katEZ));
						}
					}

					// sila X
					if (sila.X != 0) {
						katEX = Math.Round(Vector3D.AngleBetween(vecX, ex), 3);
						katEY = Math.Round(Vector3D.AngleBetween(vecX, ey), 3);
						katEZ = Math.Round(Vector3D.AngleBetween(vecX, ez), 3);
						if (katEX != 90) {
							sumX = sumX + sila.X * Math.Cos(CDM.Deg_Rad(katEX));
						}

						if (katEY != 90) {
							sumY = sumY + -sila.X * Math.Cos(CDM.Deg_Rad(katEY));
						}

						if (katEZ != 90) {
							sumZ = sumZ + -sila.X * Math.Cos(CDM.Deg_Rad(katEZ));
						}
					}

					// stworzenie nowej siły dla pręta zadanej lok
					SilaSkupiona silaPokop = new SilaSkupiona(ObcUklad.lok, sumX, sumY, sumZ, pretZ.ID, sila.XlokPreta, sila.CzyWzgledny);
					// The local copy keeps the original position and its relative flag; only the
					// values and orientation change.
					KolObciazen.Add(silaPokop);
				}

			}

			// dla momentów skupionych
			for (int i = KolObciazen.Count_M - 1; i > -1; i--) {
				// Moments use the same axis pairing and sign pattern as forces, with Mz, My and Mx
				// in place of Z, Y and X.
				MomentSkupiony moment = KolObciazen.listaMomentowSkupionych[i];
				if (moment.typ == TypSily.pretowa_lok && moment.uklad == ObcUklad.glob) {
					sumX = 0;
					sumY = 0;
					sumZ = 0;

					// The bar ID must exist in both KolPretowAll and ListaWektorowPreta.
					pretZ = Kreator.KolPretowAll.Id(moment.IDpreta);

					// wektory kerunkowe pret
					ex = Kreator.ListaWektorowPreta[pretZ.ID].vx;
					ey = Kreator.ListaWektorowPreta[pretZ.ID].vy;
					ez = Kreator.ListaWektorowPreta[pretZ.ID].vz;

					// sila Z
					if (moment.Mz != 0) {
						katEX = Math.Round(Vector3D.AngleBetween(vecZ, ex), 3);
						katEY = Math.Round(Vector3D.AngleBetween(vecZ, ey), 3);
						katEZ = Math.Round(Vector3D.AngleBetween(vecZ, ez), 3);
						if (katEX != 90) {
							sumX = sumX + moment.Mz * Math.Cos(CDM.Deg_Rad(katEX));
						}

						if (katEY != 90) {
							sumY = sumY + moment.Mz * Math.Cos(CDM.Deg_Rad(katEY));
						}

						if (katEZ != 90) {
							sumZ = sumZ + -moment.Mz * Math.Cos(CDM.Deg_Rad(katEZ));
						}

					}
					// sila Y
					if (moment.My != 0) {
						katEX = Math.Round(Vector3D.AngleBetween(vecY, ex), 3);
						katEY = Math.Round(Vector3D.AngleBetween(vecY, ey), 3);
						katEZ = Math.Round(Vector3D.AngleBetween(vecY, ez), 3);
						if (katEX != 90) {
							sumX = sumX + -moment.My * Math.Cos(CDM.Deg_Rad(katEX));
						}

						if (katEY != 90) {
							sumY = sumY + moment.My * Math.Cos(CDM.Deg_Rad(katEY));
						}

						if (katEZ != 90) {
							sumZ = sumZ + moment.My * Math.Cos(CDM.Deg_Rad(katEZ));
						}
					}

					// sila X
					if (moment.Mx != 0) {
						katEX = Math.Round(Vector3D.AngleBetween(vecX, ex), 3);
						katEY = Math.Round(Vector3D.AngleBetween(vecX, ey), 3);
						katEZ = Math.Round(Vector3D.AngleBetween(vecX, ez), 3);
						if (katEX != 90) {
							sumX = sumX + moment.Mx * Math.Cos(CDM.Deg_Rad(katEX));
						}

						if (katEY != 90) {
							sumY = sumY + -moment.Mx * Math.Cos(CDM.Deg_Rad(katEY));
						}

						if (katEZ != 90) {
							sumZ = sumZ + -moment.Mx * Math.Cos(CDM.Deg_Rad(katEZ));
						}
					}
					// stworzenie nowego momentu dla pręta zadanej lok
					MomentSkupiony        momPokop = new MomentSkupiony(ObcUklad.lok, sumX, sumY, sumZ, pretZ.ID, moment.XlokPreta, moment.CzyWzgledny);
					KolObciazen.Add(momPokop);
				}

			}

			// dla sił rozłożonych linowo
			for (int i = KolObciazen.Count_R - 1; i > -1; i--) {
				// Line loads are projected per unit length the same way. Their range _xlok_p to
				// _xlok_k and flags czyRzutowane and czyWzgledne carry over unchanged.
				SilaRozlozona sila = KolObciazen.listaSilRozlozonych[i];
				if (sila.typ == TypSily.pretowa_lok && sila.uklad == ObcUklad.glob) {
					sumX = 0;
					sumY = 0;
					sumZ = 0;
					pretZ = Kreator.KolPretowAll.Id(sila.IDpreta);

					// wektory kerunkowe pret
					ex = Kreator.ListaWektorowPreta[pretZ.ID].vx;
					ey = Kreator.ListaWektorowPreta[pretZ.ID].vy;
					ez = Kreator.ListaWektorowPreta[pretZ.ID].vz;

					// sila Z
					if (sila.qz != 0) {
						katEX = Math.Round(Vector3D.AngleBetween(vecZ, ex), 3);
						katEY = Math.Round(Vector3D.AngleBetween(vecZ, ey), 3);
						katEZ = Math.Round(Vector3D.AngleBetween(vecZ, ez), 3);
						if (katEX != 90) {
							sumX = sumX + sila.qz * Math.Cos(CDM.Deg_Rad(katEX));
						}

						if (katEY != 90) {
							sumY = sumY + sila.qz * Math.Cos(CDM.Deg_Rad(katEY));
						}

						if (katEZ != 90) {
							sumZ = sumZ + -sila.qz * Math.Cos(CDM.Deg_Rad(katEZ));
						}

					}
					// sila Y
					if (sila.qy != 0) {
						katEX = Math.Round(Vector3D.AngleBetween(vecY, ex), 3);
						katEY = Math.Round(Vector3D.AngleBetween(vecY, ey), 3);
						katEZ = Math.Round(Vector3D.AngleBetween(vecY, ez), 3);
						if (katEX != 90) {
							sumX = sumX + -sila.qy * Math.Cos(CDM.Deg_Rad(katEX));
						}

						if (katEY != 90) {
							sumY = sumY + sila.qy * Math.Cos(CDM.Deg_Rad(katEY));
						}

						if (katEZ != 90) {
							sumZ = sumZ + sila.qy * Math.Cos(CDM.Deg_Rad(katEZ));
						}
					}

					// sila X
					if (sila.qx != 0) {
						katEX = Math.Round(Vector3D.AngleBetween(vecX, ex), 3);
						katEY = Math.Round(Vector3D.AngleBetween(vecX, ey), 3);
						katEZ = Math.Round(Vector3D.AngleBetween(vecX, ez), 3);
						if (katEX != 90) {
							sumX = sumX + sila.qx * Math.Cos(CDM.Deg_Rad(katEX));
						}

						if (katEY != 90) {
							sumY = sumY + -sila.qx * Math.Cos(CDM.Deg_Rad(katEY));
						}

						if (katEZ != 90) {
							sumZ = sumZ + -sila.qx * Math.Cos(CDM.Deg_Rad(katEZ));
						}
					}

					// stworzenie nowej siły dla pręta zadanej lok
					SilaRozlozona silaPokop = new SilaRozlozona(ObcUklad.lok, sila.czyRzutowane, sumX, sumY, sumZ, pretZ.ID, sila.czyWzgledne, sila._xlok_p, sila._xlok_k);
					// Appended after the loop's start index, so it is not reprocessed.
					KolObciazen.Add(silaPokop);
				}

			}

			// wysypuje wszystkie sily wczesniej zadane w układzie globalnym
			this.UsunZamienioneNaUklLokObcPretowe();

		}
		/// <summary>
		/// Metoda usuwa wszystkie siły belkowe napisane w uklg glob. po uprzednim przypisaniu im sił w lokalu w prętach
		/// </summary>
		private void UsunZamienioneNaUklLokObcPretowe() {
			// Removes every pretowa_lok load still marked glob. These are exactly the ones that
			// just received local copies, so running this without the conversion first would lose
			// those loads. Backward loops keep Remove from shifting entries not yet visited.
			for (int i = KolObciazen.Count_S - 1; i > -1; i--) {
				SilaSkupiona sila = KolObciazen.listaSilSkupionych[i];
				if (sila.typ == TypSily.pretowa_lok && sila.uklad == ObcUklad.glob) {
					KolObciazen.listaSilSkupionych.Remove(sila);
				}
			}

			// Same rule for moments.
			for (int i = KolObciazen.Count_M - 1; i > -1; i--) {
				MomentSkupiony moment = KolObciazen.listaMomentowSkupionych[i];
				if (moment.typ == TypSily.pretowa_lok && moment.uklad == ObcUklad.glob) {
					KolObciazen.listaMomentowSkupionych.Remove(moment);
				}
			}

			// Same rule for line loads.
			for (int i = KolObciazen.Count_R - 1; i > -1; i--) {
				SilaRozlozona sila = KolObciazen.listaSilRozlozonych[i];
				if (sila.typ == TypSily.pretowa_lok && sila.uklad == ObcUklad.glob) {
					KolObciazen.listaSilRozlozonych.Remove(sila);
				}
			}
		}

		/// <summary>
		/// Metoda zwraca długość belki (domyślnie używana dla sił rozłożonych operujących na belkach głównych)
		/// </summary>
		/// <param name="listaPotencjalnychPretow">kolekcja obiektów 'Pret3D'</param>
		/// <param name="katObc">Kąt obciazenia</param>
		/// <param name="pP">Pnkt poczatkow</param>
		/// <param name="pK">Punkt koncowy</param>
		/// <returns></returns>
		private double DajDlugoscBelkiZListyPretow_naKierXlubY(List<Pret3D> listaPotencjalnychPretow, double katObc, ref CDMPunkt pP, ref CDMPunkt pK) {
			// Needs a non-empty list because First and Last throw on an empty one. The list is
			// expected in beam order, so the start comes from the first bar and the end from the
			// last.
			Pret3D p1 = listaPotencjalnychPretow.First();
			Pret3D p2 = listaPotencjalnychPretow.Last();
			CDMPunkt p1pkt = p1.Wi.pkt;
			// Both candidates for the start point come from the first bar (its Wi and Wj), and
			// both candidates for the end point come from the last bar.
			CDMPunkt p2pkt = p1.Wj.pkt;
			CDMPunkt ostpkt1 = p2.Wi.pkt;
			CDMPunkt ostpkt2 = p2.Wj.pkt;
			// For angles 0 and 180 the smaller X is taken as start and the larger as end; for any
			// other angle the Y values decide the same way.
			if (katObc == 0 || katObc == 180) {
				pP = p1pkt.X < p2pkt.X ? p1pkt : p2pkt;
				pK = ostpkt2.X > ostpkt1.X ? ostpkt2 : ostpkt1;
			} else {
				pP = p1pkt.Y < p2pkt.Y ? p1pkt : p2pkt;
				pK = ostpkt2.Y > ostpkt1.Y ? ostpkt2 : ostpkt1;
			}
			// The start and end are also written back through the ref parameters, so callers get
			// the beam ends as well as the distance.
			return LC_CDM.CDM.Dist(pK, pP);
		}

		/// <summary>
		/// Each of these four helpers records the item in listaNieprawidlowychSil before removing
		/// it from its list, so nothing rejected is silently lost.
		/// </summary>
		private void UsunNieprawidlowaPojedynczaSileSkupionaZListy(SilaSkupiona sila) {
			listaNieprawidlowychSil.Add(sila);
			KolObciazen.listaSilSkupionych.Remove(sila);
		}

		private void UsunNieprawidlowyPojedynczyMomentSkupionyZListy(MomentSkupiony moment) {
			listaNieprawidlowychSil.Add(moment);
			KolObciazen.listaMomentowSkupionych.Remove(moment);
		}

		private void UsunNieprawidlowaPojedynczaSileRozlozonaZListy(SilaRozlozona sila) {
			listaNieprawidlowychSil.Add(sila);
			KolObciazen.listaSilRozlozonych.Remove(sila);
		}

		private void UsunNieprawidlowaPojedynczaSilePowierzchniowaZListy(SilaPowierzchniowa sila) {
			listaNieprawidlowychSil.Add(sila);
			KolObciazen.listaSilPowierzchniowych.Remove(sila);
		}

		/// <summary>
		/// Validates every load kind. Invalid loads are removed, and some line-load ranges are
		/// clamped or trimmed to the deck. Counts are taken before the loops and each loop runs
		/// backwards, so removing the current item is safe.
		/// </summary>
		private void UsunNieprawidloweSilyZListy() {
			double dlUN;
			// With a pile structure the plate length is rounded to doklLiczbPoPrzecinku decimals;
			// without one, dl_UN is used.
			if (UstrojPal != null) {
				dlUN = Math.Round(UstrojPal.fundPlate.L, doklLiczbPoPrzecinku);
			} else {
				dlUN = dl_UN;
			}
			int countSili = KolObciazen.Count_S;
			int countMomentow = KolObciazen.Count_M;
			int countRozlozonych = KolObciazen.Count_R;
			int countPowierzchniowych = KolObciazen.Count_P;

			int countOsiadan = KolObciazen.Count_O;
			int countTemperatur = KolObciazen.Count_T;

			// Point forces fall into three cases: bar-bound, node-bound, and placed by
			// coordinates.
			for (int i = countSili - 1; i > -1; i--) {
				SilaSkupiona sila = KolObciazen.listaSilSkupionych[i];
				if (sila.typ == TypSily.pretowa_lok) {
					// An absolute position must lie in [0, DL] of an existing bar. For example, on
					// a bar with DL 6, XlokPreta = 6.2 rejects the force.
					if (!Kreator.KolPretowAll.CzyIstnieje(sila.IDpreta) || !sila.CzyWzgledny && (sila.XlokPreta < 0 || sila.XlokPreta > this.Kreator.KolPretowAll.Id(sila.IDpreta).DL)) {
						UsunNieprawidlowaPojedynczaSileSkupionaZListy(sila);
					}
					// A relative position must lie in [0, 1]. A missing bar also rejects here.
					if (sila.CzyWzgledny && (sila.XlokPreta < 0 || sila.XlokPreta > 1) || !Kreator.KolPretowAll.CzyIstnieje(sila.IDpreta)) {
						UsunNieprawidlowaPojedynczaSileSkupionaZListy(sila);
					}
				} else if (sila.typ == TypSily.wezlowa) {
					// A nodal force needs its node ID to exist.
					if (!Kreator.KolWezlowAll.CzyIstnieje(sila.IDwezla)) {
						UsunNieprawidlowaPojedynczaSileSkupionaZListy(sila);
					}
				} else if (sila.typ == TypSily.poWspolrz && !czySilaSkupionaWObrebiePomostu(sila.wspX, sila.wspY)) {
					UsunNieprawidlowaPojedynczaSileSkupionaZListy(sila);
				}
			}

			// Moments follow the same bar and node rules as forces; the class has no coordinate
			// check for moments.
			for (int i = countMomentow - 1; i > -1; i--) {
				MomentSkupiony moment = KolObciazen.listaMomentowSkupionych[i];
				if (moment.typ == TypSily.pretowa_lok) {
					if (!Kreator.KolPretowAll.CzyIstnieje(moment.IDpreta) || !moment.CzyWzgledny && (moment.XlokPreta < 0 || moment.XlokPreta > this.Kreator.KolPretowAll.Id(moment.IDpreta).DL)) {
						UsunNieprawidlowyPojedynczyMomentSkupionyZListy(moment);
					}
					if (moment.CzyWzgledny && (moment.XlokPreta < 0 || moment.XlokPreta > 1) || !Kreator.KolPretowAll.CzyIstnieje(moment.IDpreta)) {
						UsunNieprawidlowyPojedynczyMomentSkupionyZListy(moment);
					}
				} else if (moment.typ == TypSily.wezlowa) {
					if (!Kreator.KolWezlowAll.CzyIstnieje(moment.IDwezla)) {
						UsunNieprawidlowyPojedynczyMomentSkupionyZListy(moment);
					}
				}
			}

			// Line loads are checked by type; poWspolrz loads are trimmed rather than rejected.
			for (int i = countRozlozonych - 1; i > -1; i--) {
				SilaRozlozona sila = KolObciazen.listaSilRozlozonych[i];
				// A beam load needs an existing beam bar number. If relative, it needs 0 <= start
				// < end <= 1.
				if (sila.typ == TypSily.pretowa_glob) {
					if (!Kreator.KolPretowAll.listaPretow3D.Exists(a => a.Nr == sila.nrPretaBelki) || (sila.czyWzgledne && (sila._xglob_p >= sila._xglob_k || sila._xglob_k < 0 || sila._xglob_k > 1 || sila._xglob_p < 0 || sila._xglob_p >= 1))) {
						UsunNieprawidlowaPojedynczaSileRozlozonaZListy(sila);
					} else if (!sila.czyWzgledne && sila._xglob_p < 0) {
						sila._xglob_p = 0;
					}

				} else if (sila.typ == TypSily.pretowa_lok) {
					// A relative bar load needs a start in [0, 1), an end in [0, 1] and a non-zero
					// span.
					if (sila.czyWzgledne && (sila._xlok_p < 0 || sila._xlok_p >= 1 || sila._xlok_k < 0 || sila._xlok_k > 1 || sila._xlok_p == sila._xlok_k) || !Kreator.KolPretowAll.CzyIstnieje(sila.IDpreta)) {
						UsunNieprawidlowaPojedynczaSileRozlozonaZListy(sila);
					} else if (!sila.czyWzgledne && (sila._xlok_p > this.Kreator.KolPretowAll.Id(sila.IDpreta).DL || sila._xlok_k < 0) || !Kreator.KolPretowAll.CzyIstnieje(sila.IDpreta)) {
						UsunNieprawidlowaPojedynczaSileRozlozonaZListy(sila);
					} else if (!sila.czyWzgledne && (sila._xlok_p < 0)) {
						sila._xlok_p = 0;
					} else if (!sila.czyWzgledne && sila._xlok_k > this.Kreator.KolPretowAll.Id(sila.IDpreta).DL) {
						sila._xlok_k = this.Kreator.KolPretowAll.Id(sila.IDpreta).DL;
					}

				} else if (sila.typ == TypSily.poWspolrz) {
					this.ObetnijSileRozlozonaGdyWystajePozaPomost(sila);
				}
			}

			for (int i = countPowierzchniowych - 1; i > -1; i--) {
				SilaPowierzchniowa sila = KolObciazen.listaSilPowierzchniowych[i];
				// A surface load is rejected if its outline crosses itself, if szer or dl is not
				// positive (unless katDeg equals 10000), or if pLG is null.
				if (LC_CDM.CDM.IsPolygonSelfCrossing(sila.kp) || ((sila.szer <= 0 || sila.dl <= 0) && sila.katDeg != 10000) || sila.pLG == null) {
					this.UsunNieprawidlowaPojedynczaSilePowierzchniowaZListy(sila);
				}
			}

			// A settlement without a support node (id_wezla_podp of -1) is dropped.
			for (int i = countOsiadan - 1; i > -1; i--) {
				Osiadanie osid = KolObciazen.listaOsiadan[i];
				if (osid.id_wezla_podp == -1) {
					KolObciazen.listaOsiadan.Remove(osid);
					listaNieprawidlowychSil.Add(osid);	
				}
			}

			// A temperature on a bar ID that does not exist is dropped.
			for (int i = countTemperatur - 1; i > -1; i--) {
				Temperatura temp = KolObciazen.listaTemperatur[i];
				if (!Kreator.KolPretowAll.CzyIstnieje(temp.IDpreta)) {
					KolObciazen.listaTemperatur.Remove(temp);
					listaNieprawidlowychSil.Add(temp);
				}
			}
		}

		/// <summary>
		/// Metoda odpowiada za przypisanie momentów skupionych, zadanych globalnie w UCL (AKA UKLAD CALEGO USTROJU) do konkretnaych pretów w klasie uzywającej
		/// SILNIKA. Ma zastosowanie dla pretów głównych belek oraz dla prawidłowo zmierzonej pozycji XgLoc względem początku pret'a.
		/// </summary>
		private void PrzypiszMomentySkupDoPretowGdyWstawionoJeGlobalnieDoBelki() {
			// Binds beam-global moments to the bar under XglobUstroju. The loop runs backwards so
			// rejecting the current moment is safe.
			int howZbedne;
			for (int w = KolObciazen.listaMomentowSkupionych.Count - 1; w > -1; w--) {
				MomentSkupiony mom = KolObciazen.listaMomentowSkupionych[w];
				if (mom.typ == TypSily.pretowa_glob && mom.nrPretaBelki != -1) {
					// Nr returns the entered beam bar; only its Wi node's Y matters below.
					Pret3D pNrBelki = Kreator.KolPretowAll.Nr(mom.nrPretaBelki);
					if (pNrBelki != null) {
						Wezel3D w1 = pNrBelki.Wi;
						// Both the position and the bar ends are rounded to doklLiczbPoPrzecinku
						// decimals before comparing, so a moment placed at a bar joint within
						// rounding still finds a bar.
						double xGlobSily = Math.Round(mom.XglobUstroju, doklLiczbPoPrzecinku);
						// Finds the first bar in list order on the same Y as the beam bar whose
						// rounded Wi X and Wj X enclose the position. At a joint, both adjoining
						// bars match and the earlier one in the list wins. The test assumes Wi X
						// is not greater than Wj X.
						howZbedne = Kreator.KolPretowAll.listaPretow3D.FindIndex(a => a.Wi.pkt.Y == w1.pkt.Y && Math.Round(a.Wi.pkt.X, doklLiczbPoPrzecinku) <= xGlobSily && Math.Round(a.Wj.pkt.X, doklLiczbPoPrzecinku) >= xGlobSily);
						if (howZbedne != -1) {
							Pret3D p1 = Kreator.KolPretowAll.listaPretow3D[howZbedne];
							mom.IDpreta = p1.ID;
							// The result is absolute, measured from Wi. For example, bars from X 0
							// to 5 and 5 to 10 with XglobUstroju 7 give the second bar and
							// XlokPreta 2.
							mom.XlokPreta = mom.XglobUstroju - p1.Wi.pkt.X;
							mom.typ = TypSily.pretowa_lok;
						} else {
							// No bar covers the position, so the moment is rejected.
							UsunNieprawidlowyPojedynczyMomentSkupionyZListy(mom);
						}
					} else {
						UsunNieprawidlowyPojedynczyMomentSkupionyZListy(mom);
					}
				}
			}
		}

		/// <summary>
		/// Metoda odpowiada za zmianę sił ze 'skupionych pretowo w uklg calego ustoju' na 'wezlowa'. Wykonywana tutaj w przypadku,
		/// gdy siła została przypisana do pret w ukl. GLOB. (gdy zadana bezpośrednio przez operatora siły przylegajace do podpór mospaczkowych
		/// powinny zostać zadane jako 'sile wezlowo w LOK
		/// </summary>
		private void ZamienMomentySkupPretNaWezlGdySaNaPoczLubKoncuPretaIwUklGlob() {
			double dlPreta = 0;
			foreach (MomentSkupiony mom in KolObciazen.listaMomentowSkupionych
				.Where(a => a.uklad == ObcUklad.glob && a.typ == TypSily.pretowa_lok).ToList()) {
				// Moves glob-oriented bar moments sitting exactly at a bar end onto the end node.
				// ToList fixes the set before any item's typ changes. Equality is exact, so 0.0001
				// away from an end stays a bar load.
				dlPreta = Kreator.KolPretowAll.Id(mom.IDpreta).DL;
				// The end is 0; relative 1; or absolute equal to DL.
				if ((mom.XlokPreta == 0) || (mom.CzyWzgledny && mom.XlokPreta == 1) || (!mom.CzyWzgledny && mom.XlokPreta == dlPreta)) {
					if (mom.XlokPreta == 0) {
						mom.IDwezla = Kreator.KolPretowAll.Id(mom.IDpreta).Wi.ID;
					}

					if ((mom.CzyWzgledny && mom.XlokPreta == 1) || (!mom.CzyWzgledny && mom.XlokPreta == dlPreta)) {
						mom.IDwezla = Kreator.KolPretowAll.Id(mom.IDpreta).Wj.ID;
					}

					// All bar-specific fields are reset, so later code sees a pure nodal moment
					// with no leftover position.
					mom.XlokPreta = -1;
					mom.typ = TypSily.wezlowa;
					mom.IDpreta = -1;
					mom.XglobUstroju = -1;
					mom.CzyWzgledny = false;
				}
			}
		}

		/// <summary>
		/// Metoda odpowiada za przypisanie sił skupionych, zadanych globalnie w UCL (AKA UKLAD CALEGO USTROJU) do konkretnaych pretów w klasie uzywającej
		/// SILNIKA. Ma zastosowanie dla pretów głównych belek oraz dla prawidłowo zmierzonej pozycji XgLoc względem początku pret'a.
		/// </summary>
		private void PrzypiszSilySkupDoPretowGdyWstawionoJeGlobalnieDoBelki() {
			// Same binding as for moments, but the position test uses unrounded X values. A force
			// a rounding error past a joint can therefore find no bar and be rejected.
			int howZbedne;
			for (int w = KolObciazen.listaSilSkupionych.Count - 1; w > -1; w--) {
				SilaSkupiona sila = KolObciazen.listaSilSkupionych[w];
				if (sila.typ == TypSily.pretowa_glob && sila.nrPretaBelki != -1) {
					Pret3D pNrBelki = Kreator.KolPretowAll.Nr(sila.nrPretaBelki);
					if (pNrBelki != null) {
						Wezel3D w1 = pNrBelki.Wi;
						// The first bar on the beam's Y line whose Wi X to Wj X span holds
						// XglobUstroju is taken.
						howZbedne = Kreator.KolPretowAll.listaPretow3D.FindIndex(a => a.Wi.pkt.Y == w1.pkt.Y && a.Wi.pkt.X <= sila.XglobUstroju && a.Wj.pkt.X >= sila.XglobUstroju);
						if (howZbedne != -1) {
							Pret3D p1 = Kreator.KolPretowAll.listaPretow3D[howZbedne];
							sila.IDpreta = p1.ID;
							// For example, a bar from X 4 to 9 and XglobUstroju 5.5 give an
							// absolute XlokPreta of 1.5.
							sila.XlokPreta = sila.XglobUstroju - p1.Wi.pkt.X;
							sila.typ = TypSily.pretowa_lok;
						} else {
							UsunNieprawidlowaPojedynczaSileSkupionaZListy(sila);
						}
					} else {
						UsunNieprawidlowaPojedynczaSileSkupionaZListy(sila);
					}
				}
			}
		}

		/// <summary>
		/// Metoda odpowiada za zmianę sił ze 'skupionych pretowo w uklg calego ustoju' na 'wezlowa'. Wykonywana tutaj w przypadku
		/// gdy siła została przypisana ona do pret w ukl. GLOB. (gdy zadana bezpośrednio przez operatora siły przylegajace do podpór mospaczkowych
		/// powinny zostać zadane jako 'sile wezlowo w LOK
		/// </summary>
		private void ZamienSilySkupPretNaWezlGdySaNaPoczLubKoncuPretaIwUklGlob() {
			double dlPreta = 0;
			// Turns glob-oriented bar forces at exactly 0, relative 1 or absolute DL into nodal
			// forces on the bar's Wi or Wj node.
			foreach (SilaSkupiona sila in KolObciazen.listaSilSkupionych.Where(a => a.uklad == ObcUklad.glob && a.typ == TypSily.pretowa_lok).ToList()) {
				dlPreta = Kreator.KolPretowAll.Id(sila.IDpreta).DL;
				// With a relative flag, XlokPreta 1 means the Wj end; without it, the value must
				// equal DL exactly.
				if ((sila.XlokPreta == 0) || (sila.CzyWzgledny && sila.XlokPreta == 1) || (!sila.CzyWzgledny && sila.XlokPreta == dlPreta)) {
					if (sila.XlokPreta == 0) {
						sila.IDwezla = Kreator.KolPretowAll.Id(sila.IDpreta).Wi.ID;
					}
					if ((sila.CzyWzgledny && sila.XlokPreta == 1) || (!sila.CzyWzgledny && sila.XlokPreta == dlPreta)) {
						sila.IDwezla = Kreator.KolPretowAll.Id(sila.IDpreta).Wj.ID;
					}

					// Resetting to -1 and false leaves only IDwezla meaningful, as
					// UsunNieprawidloweSilyZListy expects for nodal forces.
					sila.XlokPreta = -1;
					sila.typ = TypSily.wezlowa;
					sila.IDpreta = -1;
					sila.XglobUstroju = -1;
					sila.CzyWzgledny = false;
				}
			};
		}

		/// <summary>
		/// Metoda odpowiada za zamiane sił zadanych punktowo na punkty współdziałające z węzłami danego elementu skończonego
		/// </summary>
		private void ZamienSilySkupioneWstawionePoWspolrzNaSilyWezloweES() {
			// Four decimals are used for the point-in-polygon, point-on-segment and
			// node-coincidence tests in this method.
			const int occpp = 4;
			//--------------
			List<SilaSkupiona> listaSilSkupionychOrygin = KolObciazen.listaSilSkupionych.Where(a => a.typ == TypSily.poWspolrz).ToList();
			// Iterates a snapshot of the poWspolrz forces, so nodal or bar forces added inside the
			// loop are not revisited. When this method is called again from
			// ZamienSilePowierzchniowaNaSiatkeSilSkupionych, the snapshot holds the grid forces
			// created there.
			for (int i = 0; i < listaSilSkupionychOrygin.Count; i++) {
				SilaSkupiona siła = listaSilSkupionychOrygin[i];
				// Finds the ES containing the force point; the split below depends on where inside
				// it the point sits.
				ES elementZawierajacySiłę = ZnajdzESDlaPunktuNaPomoscie(siła.wspX, siła.wspY, Kreator.KolES.listaES);
				bool czyPrzeszloWarunki = false;
				bool czyZnalezionoWezel = false;
				CDMPunkt punktSily = new CDMPunkt(siła.wspX, siła.wspY);
				// The polygon test fills this collection. The loop below walks it as a chain of
				// edges when the point is not strictly inside.
				CDMKolekcjaPunktow przejseWarunkoweES = new CDMKolekcjaPunktow();
				// Strictly inside: the force is shared among the four ES nodes by inverse
				// distance.
				if (LC_CDM.CDM.CzyPunktLezyWewnatrzPoligonu2(elementZawierajacySiłę.punkty, ref przejseWarunkoweES, punktSily, occpp, false)) {
					// On the outline: the edge carrying the point is searched, and the force goes
					// to a node or to the bar along that edge.
					RozbijSileSkupionaNaWezlyES(siła, elementZawierajacySiłę);
				} else {
					czyPrzeszloWarunki = false;
					czyZnalezionoWezel = false;
					// Edge j runs from point j to j+1 of the filled collection. Its nodes are
					// taken from listaWezlow at the same index, so both must list the corners in
					// the same order.
					for (int j = 0; j < przejseWarunkoweES.Count - 1; j++) {
						if (LC_CDM.CDM.czyPunktPrzynalezyDoOdcinkaAB(punktSily, przejseWarunkoweES.listaPkt[j], przejseWarunkoweES.listaPkt[j + 1], occpp)) {
							// The start node of edge j; the end node wraps to listaWezlow[0] on
							// the closing edge.
							Wezel3D wezPoczodcinka = elementZawierajacySiłę.listaWezlow[j];
							Wezel3D wezelKonOdcinka;
							if (j < przejseWarunkoweES.Count - 2) {
								wezelKonOdcinka = elementZawierajacySiłę.listaWezlow[j + 1];
							} else {
								wezelKonOdcinka = elementZawierajacySiłę.listaWezlow[0];
							}
							// If the point coincides with the start node to four decimals, the
							// whole force goes to that node.
							if (Math.Round(punktSily.X, occpp) == Math.Round(wezPoczodcinka.pkt.X, occpp) && Math.Round(punktSily.Y, occpp) == Math.Round(wezPoczodcinka.pkt.Y, occpp)) {
								czyZnalezionoWezel = true;
								this.DodajSileSkupionaDoWezla(siła.X, siła.Y, siła.Z, wezPoczodcinka.ID);
								break;
							} 
							// The same test for the end node of the edge.
							if (Math.Round(punktSily.X, occpp) == Math.Round(wezelKonOdcinka.pkt.X, occpp) && Math.Round(punktSily.Y, occpp) == Math.Round(wezelKonOdcinka.pkt.Y, occpp)) {
								czyZnalezionoWezel = true;
								DodajSileSkupionaDoWezla(siła.X, siła.Y, siła.Z, wezelKonOdcinka.ID);
								break;
							} else {
								// Otherwise the point lies between two nodes, and the force goes
								// to the bar joining them.
								czyPrzeszloWarunki = true;
								// IdWezlow looks the bar up by its two node IDs.
								Pret3D p = this.Kreator.KolPretowAll.IdWezlow(wezPoczodcinka.ID, wezelKonOdcinka.ID);
								// The position is relative: distance from the bar's Wi node
								// divided by DL. For example, 1 along a bar with DL 4 gives 0.25.
								// Being glob-oriented, it is later moved to a node if it lands on
								// an end, or otherwise made local.
								double xlok_p = LC_CDM.CDM.Dist(p.Wi.pkt, punktSily) / p.DL;
								DodajSileSkupionaDoPreta(ObcUklad.glob, siła.X, siła.Y, siła.Z, p.ID,
									xlok_p, true);
								break;
							}

						} else if ((j == 2 || j == 3 || j == 4) && czyPrzeszloWarunki) {
							break;
						}
						//-----------------------
					}
				}
			}
			// Removes every poWspolrz force, including any not placed on a node above.
			this.UsunSilySkupioneWstawPoWspolrzZlistyPoIchPrzypisaniuDoWezlowES();
		}
		/// <summary>
		/// Splits a point force over the four nodes of an ES. By default each node gets a share
		/// proportional to the inverse of its distance from the point; with poRowno each node gets
		/// exactly a quarter.
		/// </summary>
		private void RozbijSileSkupionaNaWezlyES(SilaSkupiona sila, ES el, bool poRowno = false) {
			// Only wspX and wspY locate the force; X, Y and Z are the values split.
			CDMPunkt pkt = new CDMPunkt(sila.wspX, sila.wspY);
			double[] wsp1 = new double[4];
			double wspXobc, wspYobc, wspZobc;
			// Inverse-distance branch. If the point sits on a node, that node takes the whole
			// force.
			if (!poRowno) {
				double d1, d2, d3, d4, d5, d6, d7, d8;
				d1 = CDM.Dist(pkt, el.w1.pkt);
				d2 = CDM.Dist(pkt, el.w2.pkt);
				d3 = CDM.Dist(pkt, el.w3.pkt);
				d4 = CDM.Dist(pkt, el.w4.pkt);
				// The smallest of the four distances normalises the weights, so the nearest node
				// has weight 1.
				d5 = Math.Min(d1, Math.Min(d2, Math.Min(d3, d4)));
				// A zero minimum means the point is on a node. That case skips the weights, which
				// would otherwise divide by zero.
				if (d5 != 0) {
					d6 = d1 != 0 ? d5 / d1 : 0;
					d7 = d2 != 0 ? d5 / d2 : 0;
					d8 = d3 != 0 ? d5 / d3 : 0;
					d5 = d4 != 0 ? d5 / d4 : 0;
					wsp1[0] = d6;
					wsp1[1] = d7;
					wsp1[2] = d8;
					wsp1[3] = d5;
					double sumaWsp1 = 0;
					for (int j = 0; j < 4; j++) {
						sumaWsp1 = sumaWsp1 + wsp1[j];
					}

					// Each value is divided by the sum of the weights so the shares add back to
					// the full force. For example, distances 1, 1, 3, 3 give weights 1, 1, 1/3,
					// 1/3 (sum 8/3), and Z = -80 becomes -30, -30, -10, -10.
					wspXobc = sila.X / sumaWsp1;
					wspYobc = sila.Y / sumaWsp1;
					wspZobc = sila.Z / sumaWsp1;
					int i = 0;
					// The weights were stored in w1..w4 order but are applied in listaWezlow
					// order, which must therefore be the same order.
					foreach (Wezel3D w in el.listaWezlow) {
						double wspX = wspXobc * wsp1[i];
						double wspY = wspYobc * wsp1[i];
						double wspZ = wspZobc * wsp1[i];

						DodajSileSkupionaDoWezla(wspX, wspY, wspZ, w.ID);

						i++;
					}


				} else {
					// The node is found by exact zero distance, matching the zero minimum that
					// sent the code here.
					Wezel3D wez = el.listaWezlow.Find(a => CDM.Dist(pkt, a.pkt) == 0);
					DodajSileSkupionaDoWezla(sila.X, sila.Y, sila.Z, wez.ID);
					return;
				}
			} else {
				// Quarter split, used by the surface-load code, which has already placed its force
				// at the centroid of the loaded part.
				const double cwiec = 0.25;
				wspXobc = sila.X * cwiec;
				wspYobc = sila.Y * cwiec;
				wspZobc = sila.Z * cwiec;
				foreach (Wezel3D w in el.listaWezlow) {
					double wspX = wspXobc;
					double wspY = wspYobc;
					double wspZ = wspZobc;

					DodajSileSkupionaDoWezla(wspX, wspY, wspZ, w.ID);

				}
			}



		}

		/// <summary>
		/// Metoda usuwa sily punktowe, które zostały podzielone na sily działające punktowo na wezly, z listy.
		/// nie zostaną wysłane do solvera dzięki temu
		/// </summary>
		private void UsunSilySkupioneWstawPoWspolrzZlistyPoIchPrzypisaniuDoWezlowES() {
			// Removes every poWspolrz point force by walking backwards. It runs after they have
			// been turned into nodal or bar forces, so the same load is not also sent on as a
			// coordinate force.
			for (int i = KolObciazen.Count_S - 1; i > -1; i--) {
				SilaSkupiona siła = KolObciazen.listaSilSkupionych[i];
				if (siła.typ == TypSily.poWspolrz) {
					this.KolObciazen.Remove(siła);
				}
			}
		}

		/// <summary>
		/// Cuts a coordinate line load to the deck outline. An end outside the outline is moved to
		/// where the load line crosses the outline; a load with both ends inside is left unchanged.
		/// </summary>
		private void ObetnijSileRozlozonaGdyWystajePozaPomost(SilaRozlozona sila) {
			CDMPunkt[] sp;
			sp = new CDMPunkt[2];
			sp[0] = new CDMPunkt(sila.p_wspX, sila.p_wspY);
			sp[1] = new CDMPunkt(sila.k_wspX, sila.k_wspY);
			bool b;
			bool czyPrzeszloInneWarunki = false;
			// Each end is tested against the deck outline to three decimals.
			b = CDM.CzyPunktLezyWewnatrzPoligonu(this.Kreator._kolPunktowSkrajnychPomostu, sp[0], 3,
				ref czyPrzeszloInneWarunki);
			bool f = CDM.CzyPunktLezyWewnatrzPoligonu(this.Kreator._kolPunktowSkrajnychPomostu, sp[1], 3,
				ref czyPrzeszloInneWarunki);
			// Nothing is done when both ends lie inside.
			if (!b || !f) {
				CDMKolekcjaPunktow kolPunktowSkrajneZmodyf = new CDMKolekcjaPunktow();
				foreach (CDMPunkt p in Kreator._kolPunktowSkrajnychPomostu) {
					CDMPunkt punkt = new CDMPunkt(p.X, p.Y, p.Z);
					kolPunktowSkrajneZmodyf.Add(punkt);
				}
				// A copy of the outline is closed by repeating its first point, so the
				// last-to-first edge is tested too. The shared outline itself is left unchanged.
				kolPunktowSkrajneZmodyf.Add(kolPunktowSkrajneZmodyf.listaPkt[0]);
				CDMPunkt pktPrzec = new CDMPunkt();
				// sprawdzam czy jest jakiekolwiek przeciecie p1p2 z poligonem
				for (int i = 0; i < kolPunktowSkrajneZmodyf.Count - 1; i++) {
					// Intersection of the load line with edge i. The loop stops at the first edge
					// where the two segments truly cross, leaving that point in pktPrzec.
					pktPrzec = CDM.PunktPrzecieciaDwochProstych(sp[0], sp[1], kolPunktowSkrajneZmodyf.listaPkt[i], kolPunktowSkrajneZmodyf.listaPkt[i + 1], 3);
					if (CDM.CzyDwaOdcinkiSiePrzecinaja(pktPrzec, sp[0], sp[1], kolPunktowSkrajneZmodyf.listaPkt[i], kolPunktowSkrajneZmodyf.listaPkt[i + 1], 3, true)) {
						break;
					}

				}
				// Only the start was outside, so it moves to the crossing.
				if (!b && f) {
					sila.p_wspX = pktPrzec.X;
					sila.p_wspY = pktPrzec.Y;
				} else if (b && !f) {
					sila.k_wspX = pktPrzec.X;
					sila.k_wspY = pktPrzec.Y;
				} else {
					// Both ends were outside: the first crossing becomes the start, and a second
					// crossing with different values becomes the end.
					sila.p_wspX = pktPrzec.X;
					sila.p_wspY = pktPrzec.Y;
					CDMPunkt pp2 = new CDMPunkt();
					// Rescans the edges for a crossing that differs from the first one.
					for (int i = 0; i < kolPunktowSkrajneZmodyf.Count - 1; i++) {
						pp2 = CDM.PunktPrzecieciaDwochProstych(sp[0], sp[1],
							kolPunktowSkrajneZmodyf.listaPkt[i], kolPunktowSkrajneZmodyf.listaPkt[i + 1], 3);
						if (CDM.CzyDwaOdcinkiSiePrzecinaja(pp2, sp[0], sp[1], kolPunktowSkrajneZmodyf.listaPkt[i],
							    kolPunktowSkrajneZmodyf.listaPkt[i + 1], 3, true)) {
							// A crossing equal to the first one is skipped; the scan stops at a
							// different one.
							if (pp2.X != pktPrzec.X || pp2.Y != pktPrzec.Y) {
								break;
							}
						}
					}
					// The end is set to the last point computed by the rescan.
					sila.k_wspX = pp2.X;
					sila.k_wspY = pp2.Y;
				}
			}
		}

		/// <summary>
		/// Gathers the bars forming the beam that holds the given bar, its angle and length, and
		/// the load range in beam coordinates. Results return through ref parameters.
		/// </summary>
		private void WyznaczListePretowIDaneObcRozDoBelki(SilaRozlozona sila, ref List<Pret3D> listaPotencjalnychPretow, ref double katBelki, ref double DLbelki, ref double xglob_p, ref double xglob_k) {
			// znadujemy belkę
			Pret3D pret = Kreator.KolPretowAll.Nr(sila.nrPretaBelki);
			// The entered bar's Wi node sets the line (Y, or X for vertical beams) that the other
			// beam bars must share.
			Wezel3D wez = pret.Wi;
			double WiX = Math.Round(wez.pkt.X, doklLiczbPoPrzecinku);
			double WiY = Math.Round(wez.pkt.Y, doklLiczbPoPrzecinku);
			// jako że belki mogą składać się z wielu pretów musimy znaleźć pozostałe, zaynajac od zadankowego
			double katObc = pret.katXY;
			// The bar's katXY decides the search: along X for 0/180, along Y for 90/270, or
			// following a chain for any other angle.
			katBelki = katObc;
			// Horizontal beam: every bar with both ends on the same rounded Y and at Z = 0, sorted
			// by Wi X so the first bar is the start.
			if (katObc == 0 || katObc == 180) {
				listaPotencjalnychPretow = Kreator.KolPretowAll.listaPretow3D.FindAll(a => Math.Round(a.Wi.pkt.Y, doklLiczbPoPrzecinku) == WiY
				&& Math.Round(a.Wj.pkt.Y, doklLiczbPoPrzecinku) == WiY
				&& Math.Round(a.Wi.pkt.Z, doklLiczbPoPrzecinku) == 0
				&& Math.Round(a.Wj.pkt.Z, doklLiczbPoPrzecinku) == 0);
				// The sort puts bars in beam order, which DajDlugoscBelkiZListyPretow_naKierXlubY
				// relies on.
				listaPotencjalnychPretow = listaPotencjalnychPretow.OrderBy(a => a.Wi.pkt.X).ToList();
			} else if (katObc == 90 || katObc == 270) {
				// Vertical beam: the same search on X, sorted by Wi Y.
				listaPotencjalnychPretow = Kreator.KolPretowAll.listaPretow3D.FindAll(a => Math.Round(a.Wi.pkt.X, doklLiczbPoPrzecinku) == WiX
				&& Math.Round(a.Wj.pkt.X, doklLiczbPoPrzecinku) == WiX
				&& Math.Round(a.Wi.pkt.Z, doklLiczbPoPrzecinku) == 0
				&& Math.Round(a.Wj.pkt.Z, doklLiczbPoPrzecinku) == 0);
				listaPotencjalnychPretow = listaPotencjalnychPretow.OrderBy(a => a.Wi.pkt.Y).ToList();
			} else {
				// Any other angle: the chain is followed from the entered bar. Each next bar
				// starts at the previous bar's Wj node and has the same katXY, and DL values are
				// summed along the way.
				listaPotencjalnychPretow = new List<Pret3D>();
				Pret3D pretPoprz = pret;
				DLbelki = pret.DL;
				// Only bars after the entered one are found, so the chain starts at that bar, not
				// at the beam's first bar.
				Pret3D pret2 = Kreator.KolPretowAll.listaPretow3D.Find(a => a.Wi.ID == pretPoprz.Wj.ID && a.katXY == katObc);
				listaPotencjalnychPretow.Add(pret);
				while (pret2 != null) {
					DLbelki = DLbelki + pret2.DL;
					listaPotencjalnychPretow.Add(pret2);
					pretPoprz = pret2;
					pret2 = Kreator.KolPretowAll.listaPretow3D.Find(a => a.Wi.ID == pretPoprz.Wj.ID && a.katXY == katObc);
				}

			}
			CDMPunkt p1 = new CDMPunkt();
			CDMPunkt p2 = new CDMPunkt();
			// The beam length is recomputed from the end bars, replacing the summed value for
			// inclined chains.
			DLbelki = DajDlugoscBelkiZListyPretow_naKierXlubY(listaPotencjalnychPretow, katObc, ref p1, ref p2);
			double px = 0;
			if (katObc == 0 || katObc == 180) {
				px = p1.X;
			} else if (katObc == 90 || katObc == 270) {
				px = p1.Y;
			}
			// On axis-aligned beams, positions become beam coordinates. For example, a beam from X
			// 2 to X 12 (length 10) with a relative load from 0.1 to 0.5 gives xglob 3 to 7.
			if (katObc == 0 || katObc == 90 || katObc == 180 || katObc == 270) {
				// Relative values are scaled by the beam length and offset by the beam start px.
				if (sila.czyWzgledne) {
					xglob_p = sila._xglob_p * DLbelki + px;
					xglob_k = sila._xglob_k * DLbelki + px;
				} else {
					if (katObc == 0 || katObc == 180) {
						xglob_p = sila._xglob_p + p1.X;
						xglob_k = sila._xglob_k + p1.X;
					} else {
						xglob_p = sila._xglob_p + p1.Y;
						xglob_k = sila._xglob_k + p1.Y;
					}
				}
			} else {
				// On inclined beams the entered values are passed through as distances along the
				// chain.
				xglob_p = sila._xglob_p;
				xglob_k = sila._xglob_k;
			}

		}

		/// <summary>
		/// Metoda odpowiada za przypisanie silo rozłożonych liniowo, zadanych globalnie w UCL (AKA UKLAD CALEGO USTROJU) do konkretnaych pretów w klasie uzywającej
		/// SILNIKA. Ma zastosowanie dla pretów głównych belek oraz dla prawidłowo zmierzonej pozycji XgLoc względem początku pret'a.
		/// </summary>
		private void PrzypiszSilyRozlozoneDoPretowGdyWstawionoJeGlobalnieDoBelki() {
			// Splits each beam-global line load into one load per bar it covers. The loop is
			// bounded by the count taken before it, so pieces appended inside are not reprocessed.
			double xglob_p;
			double xglob_k;
			double xlok_p;
			double xlok_k;
			double dlPreta = 0;
			List<Pret3D> listaPotencjalnychPretow = new List<Pret3D>();
			SilaRozlozona nowa;
			double katBelki = 0;
			// Count fixed at entry; the new per-bar loads go to the end of the same list.
			int liczbaSil = KolObciazen.Count_R;
			for (int v = 0; v < liczbaSil; v++) {
				xlok_p = 0;
				xlok_k = 0;
				xglob_p = 0;
				xglob_k = 0;
				SilaRozlozona sila = KolObciazen.listaSilRozlozonych[v];
				// Only beam-global loads with a beam bar number are split.
				if (sila.typ == TypSily.pretowa_glob && sila.nrPretaBelki != -1) {
					// Fills the bar list, beam angle and xglob range for this load.
					WyznaczListePretowIDaneObcRozDoBelki(sila, ref listaPotencjalnychPretow, ref katBelki, ref dlPreta, ref xglob_p, ref xglob_k);
					//=========== usuwam belki od XG wiekszego niz wynika z obciazenia
					if (katBelki == 0 || katBelki == 180) {
						// Keeps bars whose X span overlaps [xglob_p, xglob_k]; the next line does
						// the same on Y.
						listaPotencjalnychPretow = listaPotencjalnychPretow.FindAll(a => Math.Max(a.Wi.pkt.X, a.Wj.pkt.X) >= xglob_p && Math.Min(a.Wi.pkt.X, a.Wj.pkt.X) <= xglob_k);
					} else if (katBelki == 90 || katBelki == 270) {
						listaPotencjalnychPretow = listaPotencjalnychPretow.FindAll(a => Math.Max(a.Wi.pkt.Y, a.Wj.pkt.Y) >= xglob_p && Math.Min(a.Wi.pkt.Y, a.Wj.pkt.Y) <= xglob_k);
					}
					//=============
					double dlBelki1 = 0;
					// For inclined beams the loop below accumulates running distances, starting
					// from 0 via dlBelki2.
					double dlBelki2 = 0;
					// Each remaining bar has a span dlBelki1 to dlBelki2. The four overlap cases
					// below assume dlBelki1 is the smaller, so Wi lies before Wj.
					foreach (Pret3D p in listaPotencjalnychPretow) {
						// Axis-aligned beams use the bar end values directly as their span.
						if (katBelki == 0 || katBelki == 180) {
							dlBelki1 = p.Wi.pkt.X;
							dlBelki2 = p.Wj.pkt.X;
						} else if (katBelki == 90 || katBelki == 270) {
							dlBelki1 = p.Wi.pkt.Y;
							dlBelki2 = p.Wj.pkt.Y;
						} else {
							// Inclined beams use cumulative distance: the previous end plus DL.
							dlBelki1 = dlBelki2;
							dlBelki2 = dlBelki1 + p.DL;
						}
						// For example, bars from 0 to 5 and 5 to 10 with a load from 3 to 8. The
						// first bar takes local 3 to 5 (the load runs past its right end). The
						// second takes local 0 to 3 (the load starts before its left end).
						if (xglob_p <= dlBelki1 && xglob_k >= dlBelki2) { //wystaje lewy i prawy punkt
							xlok_p = 0;
							xlok_k = p.DL;
						} else if (xglob_p <= dlBelki1 && xglob_k > dlBelki1 && xglob_k < dlBelki2) { //wystaje tylko lewy punkt
							xlok_p = 0;
							xlok_k = xglob_k - dlBelki1;
						} else if (xglob_p > dlBelki1 && xglob_p < dlBelki2 && xglob_k >= dlBelki2) { //wystaje tylko prawy punkt
							xlok_p = xglob_p - dlBelki1;
							xlok_k = p.DL;
						} else if (xglob_p > dlBelki1 && xglob_k < dlBelki2) { //wszystko miesci sie w danym pret'cie
							xlok_p = xglob_p - dlBelki1;
							xlok_k = xglob_k - dlBelki1;
						} else {
							xlok_p = -1;
							xlok_k = -1;
						}
						// -1 marks a bar the load does not actually cover; no piece is made for
						// it.
						if (xlok_p != -1 && xlok_k != -1) {
							// Each piece keeps the load's orientation, projection flag and values,
							// with an absolute local range on bar p.
							nowa = new SilaRozlozona(sila.uklad, sila.czyRzutowane, sila.qx, sila.qy, sila.qz, p.ID, false, xlok_p, xlok_k);
							KolObciazen.listaSilRozlozonych.Add(nowa);
						}
					}
				}
			}
			// Removes the original beam-global loads now that their pieces exist.
			this.UsunGlobalneSilyRozlozoneZlistyPoIchPrzypisaniuDoPretow();
		}

		/// <summary>
		/// Metoda odpowiada za przetransformowanie sil poWspolrz w ukladzie GLOB (odniesienie kierunkow wzgedlem UW) - rzutowanych do
		/// odpowiednich sił obróconych w przestrzeni w sily nierzutowane (operator odnosi kierunki wzgedlem tego pret ktory zadał)
		/// </summary>
		private void TransformujSilyRozlozneRzutowaneNaNierzutowane() {
			// Scales projected glob line loads on a bar. Each value is multiplied by the ratio of
			// the bar's length projected across that axis to its full length.
			CDMWektor3D     wekSily;
			CDMWektor3D     wekRzutKierX;
			CDMWektor3D     wekRzutKierY;
			CDMWektor3D     wekRzutKierZ;
			double katX, katY, katZ;
			double dlWekSily, dlRzutKierX, dlRzutKierY, dlRzutKierZ;
			// Snapshot via ToList, so changing values while iterating is safe.
			foreach (SilaRozlozona sila in KolObciazen.listaSilRozlozonych.ToList().Where(a => a.uklad == ObcUklad.glob && a.czyRzutowane)) {
				// Needs a valid IDpreta; validation has already removed loads on missing bars.
				Pret3D p_zad = this.Kreator.KolPretowAll.Id(sila.IDpreta);
				CDMPunkt pp = p_zad.Wi.pkt;
				// A vector between the bar's two end points; only its lengths are used below.
				wekSily = new CDMWektor3D(p_zad.Wj.pkt, pp);
				// Zeroing one value gives the projection onto the plane across that axis.
				wekRzutKierX = new CDMWektor3D(0, wekSily.Y, wekSily.Z);
				wekRzutKierY = new CDMWektor3D(wekSily.X, 0, wekSily.Z);
				wekRzutKierZ = new CDMWektor3D(wekSily.X, wekSily.Y, 0);
				dlWekSily = wekSily.Dlugosc;
				dlRzutKierX = wekRzutKierX.Dlugosc;
				dlRzutKierY = wekRzutKierY.Dlugosc;
				dlRzutKierZ = wekRzutKierZ.Dlugosc;

				// For example, a bar vector (3, 0, 4) of length 5: katZ = |(3,0,0)| / 5 = 0.6, so
				// qz is scaled by 0.6, while katX = 4/5 and katY = 1.
				katX = dlRzutKierX / dlWekSily;
				katY = dlRzutKierY / dlWekSily;
				katZ = dlRzutKierZ / dlWekSily;
				// A zero ratio (bar parallel to that axis) leaves the value as it was.
				if (katX != 0) {
					double h = Math.Round(sila.qx = sila.qx * katX, 2);
				}

				if (katY != 0) {
					double h = Math.Round(sila.qy = sila.qy * katY, 2);
				}

				if (katZ != 0) {
					double h = Math.Round(sila.qz = sila.qz * katZ, 2);
				}
			}
		}
		/// <summary>
		/// Removes every pretowa_glob line load, walking backwards.
		/// </summary>
		private void UsunGlobalneSilyRozlozoneZlistyPoIchPrzypisaniuDoPretow() {

			for (int i = KolObciazen.Count_R - 1; i > -1; i--) {
				SilaRozlozona sila = KolObciazen.listaSilRozlozonych[i];
				if (sila.typ == TypSily.pretowa_glob) {
					KolObciazen.Remove(sila);
				}
			}
		}

		/// <summary>
		/// Distributes each coordinate line load. One that lies along a beam bar line becomes a
		/// beam load. Any other is cut into segments per ES, each applied as a point force at its
		/// middle and shared over the ES nodes. Non-beam splits are then checked against the
		/// expected totals.
		/// </summary>
		private void ZamienSilyRozlozLinioweWstawionePoWspolrzNaSilyWezloweES() {
			int rowMin, rowMax, colMin, colMax;
			// Snapshot of the poWspolrz loads taken before processing; they are all removed at the
			// end.
			List<SilaRozlozona> listaSilRozlorzonychOrygin = KolObciazen.listaSilRozlozonych.Where(a => a.typ == TypSily.poWspolrz).ToList();
			// Holds the beam bars found for the current load; its name does not match that use.
			List<Pret3D> listaSilRozlPoprzesuwananychNaKonPretowejSilyWezlowej = new List<Pret3D>();
			double qxSkladowa;
			double qySkladowa;
			double qzSkladowa;
			bool czySilaDotyczyPoprawWspolrz = false;
			// Used only as a flag: any entry means some load became a beam load, which triggers a
			// second pass of PrzypiszSilyRozlozoneDoPretowGdyWstawionoJeGlobalnieDoBelki.
			List<Boolean> czySila4zModyfikowanaBeldaGlowna = new List<bool>();
			// Each load is handled independently; the control sums restart per load.
			for (int i = 0; i < listaSilRozlorzonychOrygin.Count; i++) {
				SilaRozlozona siła = listaSilRozlorzonychOrygin[i];
				// Only plan values of the ends are used.
				CDMPunkt pp = new CDMPunkt(siła.p_wspX, siła.p_wspY);
				CDMPunkt pk = new CDMPunkt(siła.k_wspX, siła.k_wspY);
				double dl = CDM.Dist(pp, pk);
				// Expected totals are intensity times length, rounded to two decimals. For
				// example, qz = -5 over 6 gives -30.
				qzSkladowa = Math.Round(siła.qz * dl, 2);
				// With a non-zero katX0Y, the qx and qy resultants are rotated by that angle.
				if (siła.katX0Y == 0) {
					qxSkladowa = Math.Round(siła.qx * dl, 2);
					qySkladowa = Math.Round(siła.qy * dl, 2);
				} else {
					// The rotation is the standard 2D one: x' = x cos - y sin, y' = y cos + x sin.
					double kat = CDM.Deg_Rad(siła.katX0Y);
					qxSkladowa = Math.Round(siła.qx * dl * Math.Cos(kat) - siła.qy * dl * Math.Sin(kat), 2);
					qySkladowa = Math.Round(siła.qy * dl * Math.Cos(kat) + siła.qx * dl * Math.Sin(kat), 2);
				}
				double warKontrolna_qz = 0;
				double warKontrolna_qx = 0;
				double warKontrolna_qy = 0;
				czySilaDotyczyPoprawWspolrz = false;
				// Beam detection is only tried for unrotated loads.
				if (siła.katX0Y == 0) {
					// jezeli jakas z bez sprawdzenie ze reszta wspolrzednych takze ze sobu pokrywaja to program
					// bedzie poszukiwal belek glownych tylko przykladajac sile prostopadla. Stad ten IF
					if (Math.Round(pp.Y, doklLiczbPoPrzecinku) == Math.Round(pk.Y, doklLiczbPoPrzecinku)) {
						// A horizontal load whose Y matches (exactly) a line of bars is treated as
						// a beam load.
						listaSilRozlPoprzesuwananychNaKonPretowejSilyWezlowej = Kreator.KolPretowAll.listaPretow3D
							.FindAll(a => a.Wi.pkt.Y == pp.Y && a.Wj.pkt.Y == pp.Y);
						if (listaSilRozlPoprzesuwananychNaKonPretowejSilyWezlowej != null && listaSilRozlPoprzesuwananychNaKonPretowejSilyWezlowej.Count > 0) {
							czySilaDotyczyPoprawWspolrz = true;
						} else {
							czySilaDotyczyPoprawWspolrz = false;
						}
					}
					else if (Math.Round(pp.X, doklLiczbPoPrzecinku) == Math.Round(pk.X, doklLiczbPoPrzecinku) && UstrojPal.fundPlate.fundAngle == 90) {
						// A vertical load is treated as a beam load only when fundAngle is 90.
						listaSilRozlPoprzesuwananychNaKonPretowejSilyWezlowej = Kreator.KolPretowAll.listaPretow3D
							.FindAll(a => a.Wi.pkt.X == pp.X && a.Wj.pkt.X == pp.X);
						if (listaSilRozlPoprzesuwananychNaKonPretowejSilyWezlowej != null && listaSilRozlPoprzesuwananychNaKonPretowejSilyWezlowej.Count > 0) {
							czySilaDotyczyPoprawWspolrz = true;
						} else {
							czySilaDotyczyPoprawWspolrz = false;
						}
					} else {
						czySilaDotyczyPoprawWspolrz = false;
					}
					// The flag list is updated here for the first beam-detection path.
					if (czySilaDotyczyPoprawWspolrz) czySila4zModyfikowanaBeldaGlowna.Add(czySilaDotyczyPoprawWspolrz);
				} else {
					czySilaDotyczyPoprawWspolrz = false;
				}
				// The load does not lie on a beam line, so it is split over ES nodes.
				if (!czySilaDotyczyPoprawWspolrz) { //to oznacza ze siła nie dotyczy aby belki glownej

					// ES holding the start and end points; their row and col decide the splitting
					// path.
					ES el1 = ZnajdzESDlaPunktuNaPomoscie(siła.p_wspX, siła.p_wspY, Kreator.KolES.listaES);
					ES el2 = ZnajdzESDlaPunktuNaPomoscie(siła.k_wspX, siła.k_wspY, Kreator.KolES.listaES);
					// Row and col bounds of the rectangle of ES the load can cross.
					rowMin = Math.Min(el1.row, el2.row);
					rowMax = Math.Max(el1.row, el2.row);
					colMin = Math.Min(el1.col, el2.col);
					colMax = Math.Max(el1.col, el2.col);
					// Same row, different ES: split along that row.
					if (el1.row == el2.row && el1.ID != el2.ID) {
						RozbijObcLinioweGdyRowLubCol(siła, el1, el2, pp, pk, true, ref warKontrolna_qz, ref warKontrolna_qx, ref warKontrolna_qy);
					} else if (el1.col == el2.col) {
						// Same column: first test whether the load runs along one ES edge line,
						// which would make it a beam load.
						ES elemPocz;
						Wezel3D w1, w2, w3, w4;
						Pret3D noweESzPret = new Pret3D();

						bool pp_na_pocpr = false;
						bool pp_na_kon = false;
						bool pk_na_ppr = false;
						bool pk_na_kon = false;

						// The edge tests are only done for unrotated loads.
						if (siła.katX0Y == 0) {
							// The lower ES by middle Y supplies w1 and w2; the other ES supplies
							// w3 and w4.
							if (el2.srodek.Y >= el1.srodek.Y) {
								w1 = el1.w1;
								w2 = el1.w4;
								w3 = el2.w2;
								w4 = el2.w3;
								elemPocz = el1;
							} else {
								w1 = el2.w1;
								w2 = el2.w4;
								w3 = el1.w2;
								w4 = el1.w3;
								elemPocz = el2;
							}
							// Tests whether both ends lie on the line from w1 to w3.
							pp_na_pocpr = CDM.czyPunktPrzynalezyDoOdcinkaAB(pp, w1.pkt, w3.pkt, doklLiczbPoPrzecinku);
							pk_na_ppr = CDM.czyPunktPrzynalezyDoOdcinkaAB(pk, w1.pkt, w3.pkt, doklLiczbPoPrzecinku);
							if (pp_na_pocpr && pk_na_ppr) {
								// If they do, the bar joining the lower ES's w1 and w2, in either
								// direction, takes the load.
								noweESzPret = Kreator.KolPretowAll.listaPretow3D
								.Find(a => (a.Wi.ID == elemPocz.w1.ID && a.Wj.ID == elemPocz.w2.ID) || a.Wi.ID == elemPocz.w2.ID && a.Wj.ID == elemPocz.w1.ID);
							} else {
								// Otherwise the same test is done for the w2 to w4 line, with the
								// bar between w4 and w3.
								pp_na_kon = CDM.czyPunktPrzynalezyDoOdcinkaAB(pp, w2.pkt, w4.pkt, doklLiczbPoPrzecinku);
								pk_na_kon = CDM.czyPunktPrzynalezyDoOdcinkaAB(pk, w2.pkt, w4.pkt, doklLiczbPoPrzecinku);
								if (pp_na_kon && pk_na_kon) {
									noweESzPret = Kreator.KolPretowAll.listaPretow3D
									.Find(a => (a.Wi.ID == elemPocz.w4.ID && a.Wj.ID == elemPocz.w3.ID) || a.Wi.ID == elemPocz.w3.ID && a.Wj.ID == elemPocz.w4.ID);
								}
							}
						} else {
							pp_na_pocpr = false;
							pp_na_kon = false;
							pk_na_ppr = false;
							pk_na_kon = false;
						}
						// An edge match makes this a beam load. It is added as a pretowa_glob load
						// on that bar's number and flagged for the second pass.
						if (pp_na_pocpr && pk_na_ppr || pp_na_kon && pk_na_kon) {
							czySilaDotyczyPoprawWspolrz = true;
							czySila4zModyfikowanaBeldaGlowna.Add(czySilaDotyczyPoprawWspolrz);
							CDMPunkt pktWpretBelki = noweESzPret.Wi.pkt;
							CDMPunkt pktWjBelki = noweESzPret.Wj.pkt;
							CDMPunkt ppPret;
							// Measured from the lower-Y end of the bar, so the load and the beam
							// point the same way.
							if (pktWpretBelki.Y > pktWjBelki.Y) { //korzystam z kW pret pp - zapewniajac ze kierunek
								ppPret = pktWjBelki; //obciazenia i osi belki beda kierunkowo takie same
							} else ppPret = pktWpretBelki;
							// Absolute offsets along the bar. WyznaczListePretowIDaneObcRozDoBelki
							// later adds the beam start back.
							double xlok_p = CDM.Dist(pp, ppPret);
							double xlok_k = CDM.Dist(pk, ppPret);
							// Added with czyWzgledne false, so the offsets are read as absolute.
							DodajSileRozlozonaLiniowaDoKonkretnejBelkiPodPop(siła.uklad, siła.czyRzutowane, siła.qx, siła.qy, siła.qz, noweESzPret.Nr, xlok_p, xlok_k, false);
						} else if (el1.ID == el2.ID) {
							// Both ends in one ES: the whole load becomes a single point force at
							// the midpoint, shared by inverse distance.
							CDMPunkt pktPrzec = CDM.Symetria(pp, pk);
							double qxRozlozone;
							double qyRozlozone;
							if (siła.katX0Y == 0) {
								qxRozlozone = siła.qx * dl;
								qyRozlozone = siła.qy * dl;
							} else {
								double kat = CDM.Deg_Rad(siła.katX0Y);
								qxRozlozone = Math.Round(siła.qx * dl * Math.Cos(kat) - siła.qy * dl * Math.Sin(kat), 3);
								qyRozlozone = Math.Round(siła.qy * dl * Math.Cos(kat) + siła.qx * dl * Math.Sin(kat), 3);
							}
							double qzRozlozone = siła.qz * dl;
							// The point force carries the full resultants, and the control sums
							// are set to them directly.
							SilaSkupiona silaSkupiona = new SilaSkupiona(pktPrzec.X, pktPrzec.Y, qxRozlozone, qyRozlozone, qzRozlozone, false);
							RozbijSileSkupionaNaWezlyES(silaSkupiona, el1);
							warKontrolna_qz = qzRozlozone;
							warKontrolna_qx = qxRozlozone;
							warKontrolna_qy = qyRozlozone;

						} else {
							// Different ES in the same column: split along the column.
							RozbijObcLinioweGdyRowLubCol(siła, el1, el2, pp, pk, false, ref warKontrolna_qz, ref warKontrolna_qx, ref warKontrolna_qy);

						}
					} else {
						// Diagonal load crossing several rows and columns.
						CDMPunkt ft;
						// The ends are swapped so pp lies in the ES with the lower ID.
						if (el1.ID > el2.ID) {
							ft = pp;
							pp = pk;
							pk = ft;
						}
						// Every ES in the row and col rectangle is a candidate.
						List<ES> listaESnaProstokacie = Kreator.KolES.listaES.FindAll(a => a.row >= rowMin && a.row <= rowMax && a.col >= colMin && a.col <= colMax);
						List<ES> listaESnaLinicyObciazenia = new List<ES>();

						// Load slope from pp, from DajTan, rounded to four decimals.
						double tanOdEl2DopP = Math.Round(DajTan(pp, pk), 4);
						double tanOdel1DoPunktu;
						List<double> listaTaniniOdEl1DoPunktow = new List<double>();
						CDMKolekcjaPunktow krawedzObc = new CDMKolekcjaPunktow();
						CDMPunkt pktPrzec = new CDMPunkt();
						/**algorytm ten dzieli obciazenie na mniejsze czesci, przylegajace kolejno do ES na jakich jest przylozone obciazenie, po czym
						 * po wyznaczeniu tan dzieli pierwotna sile na mniejsze zaczynajace sie od punktu poczatkowego obciazenia, a nie tak jak dzialałby
						 * program bez tego algorytmu - liczylby siły od środków ES na jakich byłaby zadana sila poczatkowa
						 */
						foreach (ES l in listaESnaProstokacie) {
							// An ES lies on the load line when the load slope falls between the
							// smallest and largest slopes from pp to its corners.
							listaTaniniOdEl1DoPunktow = new List<double>();
							foreach (CDMPunkt punkt in l.punkty) {
								tanOdel1DoPunktu = DajTan(pp, punkt);
								listaTaniniOdEl1DoPunktow.Add(tanOdel1DoPunktu);
							}
							// Corner slopes are rounded the same way as the load slope, so equal
							// values compare equal.
							double minTan = Math.Round(listaTaniniOdEl1DoPunktow.Min(), 4);
							double maxTan = Math.Round(listaTaniniOdEl1DoPunktow.Max(), 4);
							// For example, corner slopes -0.2 to 0.8 and a load slope of 0.5 keep
							// the ES.
							if (tanOdEl2DopP >= minTan && tanOdEl2DopP <= maxTan) {
								listaESnaLinicyObciazenia.Add(l);
							}

						}
						// The segment break points start at pp.
						krawedzObc.Add(pp);
						// One crossing with the load line is taken from each kept ES.
						foreach (ES l in listaESnaLinicyObciazenia) {
							#region
							// The ES outline is closed temporarily by repeating its first point;
							// RemoveAt(4) below restores it. The outline is therefore assumed to
							// have four points.
							l.punkty.Add(l.punkty.listaPkt[0]);
							// The first edge that really crosses the load line supplies the break
							// point.
							for (int m = 0; m < l.punkty.Count - 1; m++) {
								pktPrzec = CDM.PunktPrzecieciaDwochProstych(pp, pk, l.punkty.listaPkt[m],
									l.punkty.listaPkt[m + 1], 3);
								if (CDM.CzyDwaOdcinkiSiePrzecinaja(pktPrzec, pp, pk, l.punkty.listaPkt[m],
									    l.punkty.listaPkt[m + 1], 3, true)) {
									break;
								}

							}
							// Removes the temporary closing point from the shared ES outline.
							l.punkty.listaPkt.RemoveAt(4);
							// A crossing already recorded, such as a corner shared by two ES, is
							// not added twice.
							if (!krawedzObc.listaPkt.Exists(a => a.X == pktPrzec.X && a.Y == pktPrzec.Y)) {
								krawedzObc.Add(pktPrzec);
							}
							#endregion
						}
						// Adds pk unless a crossing already equals it.
						if (!krawedzObc.listaPkt.Exists(a => a.X == pk.X && a.Y == pk.Y)) {
							krawedzObc.Add(pk);
						}
						// Sorting by distance from pp puts the break points in order along the
						// load.
						krawedzObc.listaPkt = krawedzObc.listaPkt.OrderBy(a => CDM.Dist(pp, a)).ToList();

						// Each consecutive pair forms one segment; its element is found by its
						// midpoint (czyRowCol false).
						for (int a = 0; a < krawedzObc.Count-1; a++) {
							WyznaczDaneSilySkupionejDoRozbicia(a, krawedzObc, siła, listaESnaLinicyObciazenia, false, ref warKontrolna_qz, ref warKontrolna_qx, ref warKontrolna_qy);
						}
					}
					// Loads turned into beam loads are checked later, when their bar pieces are
					// made; only split loads are checked here.
					if (!czySilaDotyczyPoprawWspolrz) {
						if (qzSkladowa != 0) {
							// Each non-zero total must be matched within 1%, or a message box
							// reports the percentage.
							this.SprawdzCzyRozlozonoPoprawnie(qzSkladowa, warKontrolna_qz, 1d);
						}
						if (qxSkladowa != 0) {
							this.SprawdzCzyRozlozonoPoprawnie(qxSkladowa, warKontrolna_qx, 1d);
						}

						if (qySkladowa != 0) {
							this.SprawdzCzyRozlozonoPoprawnie(qySkladowa, warKontrolna_qy, 1d);
						}
					}
				} else {
					// Beam-line branch: the load is placed on the beam found earlier, measured
					// from the beam start.
					CDMPunkt pocpp = new CDMPunkt();
					CDMPunkt konpp = new CDMPunkt();
					// Load direction in degrees, rounded to two decimals: 0, 90, 180 or 270 for
					// the loads sent here.
					double katBelki = Math.Round(CDM.Rad_Deg(CDM.angle(pp, pk)), 2);
					// Gets the beam start into pocpp; the returned length is not used.
					this.DajDlugoscBelkiZListyPretow_naKierXlubY(listaSilRozlPoprzesuwananychNaKonPretowejSilyWezlowej, katBelki, ref pocpp, ref konpp);
					double xlok_p, xlok_k;
					// For direction 0 the offsets are pp and pk minus the beam start. For 180 the
					// ends are swapped so the start offset stays the smaller.
					if (katBelki == 0) {
						xlok_p = pp.X - pocpp.X;
						xlok_k = pk.X - pocpp.X;
					} else if (katBelki == 180) {
						xlok_p = pk.X - pocpp.X;
						xlok_k = pp.X - pocpp.X;
					} else if (katBelki == 90) {
						xlok_p = pp.Y - pocpp.Y;
						xlok_k = pk.Y - pocpp.Y;
					} else {
						xlok_p = pk.Y - pocpp.Y;
						xlok_k = pp.Y - pocpp.Y;
					}
					// Bound to the number of the first bar found on the line, with absolute
					// offsets.
					DodajSileRozlozonaLiniowaDoKonkretnejBelkiPodPop(siła.uklad, siła.czyRzutowane, siła.qx, siła.qy, siła.qz, listaSilRozlPoprzesuwananychNaKonPretowejSilyWezlowej.First().Nr, xlok_p, xlok_k, false);
				}
			}
			// Removes all poWspolrz line loads after processing.
			this.UsunSilyRozlozLinioweWstawPoWspolrzZlistyPoIchPrzypisaniuDoWezlowES();
			// A second pass turns the beam loads added here into per-bar pieces. It must follow
			// the removal so only those loads are handled.
			if (czySila4zModyfikowanaBeldaGlowna.Count > 0) { //jezeli jakas sila zostala przypisana do belki glownej
				this.PrzypiszSilyRozlozoneDoPretowGdyWstawionoJeGlobalnieDoBelki();
			}

		}

		/// <summary>
		/// Splits a line load whose ends lie in the same row (czyRow) or the same column of ES. It
		/// cuts the load at each shared ES edge and passes each segment on with the matching ES.
		/// </summary>
		private void RozbijObcLinioweGdyRowLubCol(SilaRozlozona sila, ES elemPoczObc, ES elemKoncaObc, CDMPunkt pp, CDMPunkt pk, bool czyRow, ref double warKontrolna_qz, ref double warKontrolna_qx, ref double warKontrolna_qy) {
			List<ES> lista_ES_do_slupkowania_lub_do_rowkowania;
			CDMPunkt pktPrzec = new CDMPunkt();
			CDMPunkt ft;
			CDMKolekcjaPunktow krawedzObc = new CDMKolekcjaPunktow();

			// Orders the two ES by ID and swaps pp and pk with them, so the walk goes from lower
			// to higher ID.
			if (elemPoczObc.ID > elemKoncaObc.ID) {
				ES el_ft;
				el_ft = elemPoczObc;
				elemPoczObc = elemKoncaObc;
				elemKoncaObc = el_ft;
				ft = pp;
				pp = pk;
				pk = ft;
			}
			// Takes the ES from the start ID up to but not including the end ID in that row or
			// column. This assumes IDs increase along it.
			if (czyRow) {
				lista_ES_do_slupkowania_lub_do_rowkowania = Kreator.KolES.listaES.FindAll(a => a.ID >= elemPoczObc.ID && a.ID < elemKoncaObc.ID && a.row == elemPoczObc.row);
			} else {
				lista_ES_do_slupkowania_lub_do_rowkowania = Kreator.KolES.listaES.FindAll(a => a.ID >= elemPoczObc.ID && a.ID < elemKoncaObc.ID && a.col == elemPoczObc.col);
			}
			// Break points start at pp.
			krawedzObc.Add(pp);
			// Each listed ES adds the crossing of the load with its far edge, so N ES in between
			// give N inner break points.
			foreach (ES l in lista_ES_do_slupkowania_lub_do_rowkowania) {
				// Rows are cut at the w3 to w4 edge, columns at the w2 to w4 edge.
				if (czyRow) {
					pktPrzec = CDM.PunktPrzecieciaDwochProstych(pp, pk, l.w3.pkt, l.w4.pkt, 3);
				} else {
					pktPrzec = CDM.PunktPrzecieciaDwochProstych(pp, pk, l.w2.pkt, l.w3.pkt, 3);
				}

				krawedzObc.Add(pktPrzec);
			}
			// pk closes the list unless the last crossing already equals it.
			if (!krawedzObc.listaPkt.Exists(a => a.X == pk.X && a.Y == pk.Y)) {
				krawedzObc.Add(pk);
			}
			// Appending the end ES makes listaES[k] the ES for segment k. For example, ES A, B and
			// C give points pp, c1, c2, pk and segments matched to A, B and C.
			lista_ES_do_slupkowania_lub_do_rowkowania.Add(elemKoncaObc);

			// Each segment is passed with czyRowCol true, so its ES is taken by index.
			for (int f = 0; f < krawedzObc.Count - 1; f++) {
				WyznaczDaneSilySkupionejDoRozbicia(f, krawedzObc, sila, lista_ES_do_slupkowania_lub_do_rowkowania, true, ref warKontrolna_qz, ref warKontrolna_qx, ref warKontrolna_qy);
			}
		}

		/// <summary>
		/// Turns segment k of a split line load into a point force at its midpoint. It adds the
		/// force's values to the control sums, then shares it over an ES by inverse distance.
		/// </summary>
		private void WyznaczDaneSilySkupionejDoRozbicia(int k, CDMKolekcjaPunktow kpPrzeciec, SilaRozlozona sila, List<ES> listaES, bool czyRowCol, ref double warKontrolna_qz, ref double warKontrolna_qx, ref double warKontrolna_qy) {
			CDMPunkt punktPocz = kpPrzeciec.listaPkt[k];
			ES elementZawierajacschwalePPunkt;
			CDMPunkt punktK = kpPrzeciec.listaPkt[k + 1];
			// Midpoint of the segment, where the point force is placed.
			CDMPunkt punktSrodkowPZ = CDM.Symetria(punktPocz, punktK);
			double dl = CDM.Dist(punktPocz, punktK);
			double qxRozlozone;
			double qyRozlozone;
			// Segment resultants are intensity times length, rotated by katX0Y when it is
			// non-zero, as in the total check.
			if (sila.katX0Y == 0) {
				qxRozlozone = sila.qx * dl;
				qyRozlozone = sila.qy * dl;
			} else {
				double kat = CDM.Deg_Rad(sila.katX0Y);
				qxRozlozone = Math.Round(sila.qx * dl * Math.Cos(kat) - sila.qy * dl * Math.Sin(kat), 3);
				qyRozlozone = Math.Round(sila.qy * dl * Math.Cos(kat) + sila.qx * dl * Math.Sin(kat), 3);
			}

			// The Z value is never rotated.
			double qzRozlozone = sila.qz * dl;
			SilaSkupiona silaSkupiona = new SilaSkupiona(punktSrodkowPZ.X, punktSrodkowPZ.Y, qxRozlozone, qyRozlozone, qzRozlozone, false);
			warKontrolna_qz = warKontrolna_qz + qzRozlozone;
			warKontrolna_qx = warKontrolna_qx + qxRozlozone;
			warKontrolna_qy = warKontrolna_qy + qyRozlozone;
			// With czyRowCol the ES is taken by index; otherwise it is found from the midpoint.
			if (czyRowCol) {
				elementZawierajacschwalePPunkt = listaES[k];
			} else {
				elementZawierajacschwalePPunkt = ZnajdzESDlaPunktuNaPomoscie(punktSrodkowPZ.X, punktSrodkowPZ.Y, listaES);
			}
			RozbijSileSkupionaNaWezlyES(silaSkupiona, elementZawierajacschwalePPunkt);
		}

		/// <summary>
		/// Metoda odpowiada za modyfikacje siły powierzchniowej poprzez modyfikacje punktów współ. danej siły jezeli wychodzą
		/// poza kontur pomostu dzięki czemu siła będzie zawsze uwzględniona na ustroju (nie obetnie się)
		/// </summary>
		/// <param name="sila"></param>
		private void ModyfikujSilePowierzchniowaGdyWystajePozaPomost(SilaPowierzchniowa sila) {
			// For each outline point of the surface load outside the deck, the point is replaced
			// by the nearest deck perimeter node.
			bool czyPrzeszloInneWarunki = false;
			// Points inside are kept; the test uses three decimals.
			for (int i = 0; i < sila.kp.Count; i++) {
				CDMPunkt pkt = sila.kp.listaPkt[i];
				// Sorting perimeter nodes by distance and taking the first gives the nearest one.
				if (!CDM.CzyPunktLezyWewnatrzPoligonu(Kreator._kolPunktowSkrajnychPomostu, pkt, 3, ref czyPrzeszloInneWarunki)) {
					Wezel3D najbliszyWezel = Kreator.ListaWezlowPoObwodziePomostu
						.OrderBy(a => CDM.Dist(a.pkt, pkt)).First();
					sila.kp.listaPkt[i] = najbliszyWezel.pkt;
				}
			}
			// Refreshes the load's derived points after its outline changed.
			sila.aktualizujPunktyPoZmianieKP();

		}
		/// <summary>
		/// Metoda odpowiada za zamianę sił powierzchniowych zadanych punktowo na siły punktowe przypisane do węzłów elementów skończonych
		/// </summary>
		private void ZamienSilyPowierzchnioweWstawionePoWspolrzNaSilyWezloweES() {
			// Distributes each surface load onto ES nodes. A non-zero maxWymES means a grid of
			// point forces. Otherwise the ES inside the load's rectangle are grouped by how many
			// of their nodes lie inside the outline, and each group is split by its own rule.
			// Every load is checked against qz times A within 1%, then all surface loads are
			// removed.
			int ileSilPowZadanych = KolObciazen.listaSilPowierzchniowych.Count;
			double qzypPrzezPowerzchnie;
			double wartoscKontrolna;
			int rowMin;
			int rowMax;
			int colMin;
			int colMax;

			// The count is taken once; loads are read by index, not removed, during the loop.
			for (int i = 0; i < ileSilPowZadanych; i++) {
				SilaPowierzchniowa siła = KolObciazen.listaSilPowierzchniowych[i];
				// Expected Z total for the 1% check.
				qzypPrzezPowerzchnie = siła.qz * siła.A;
				wartoscKontrolna = 0;
				// Grid path: the load is divided into patches of about maxWymES.
				if (siła.maxWymES != 0) {
					ZamienSilePowierzchniowaNaSiatkeSilSkupionych(siła, ref wartoscKontrolna);
				} else {
					// ES holding each of the four corners; their rows and columns bound the
					// candidate ES.
					ES ES_pLD = ZnajdzESDlaPunktuNaPomoscie(siła.pLD.X, siła.pLD.Y, Kreator.KolES.listaES);
					ES ES_pLG = ZnajdzESDlaPunktuNaPomoscie(siła.pLG.X, siła.pLG.Y, Kreator.KolES.listaES);
					ES ES_pPG = ZnajdzESDlaPunktuNaPomoscie(siła.pPG.X, siła.pPG.Y, Kreator.KolES.listaES);
					ES ES_pPD = ZnajdzESDlaPunktuNaPomoscie(siła.pPD.X, siła.pPD.Y, Kreator.KolES.listaES);
					// The row range comes from the lower and upper corners, the column range from
					// the left and right corners.
					rowMin = Math.Min(ES_pLD.row, ES_pPD.row);
					rowMax = Math.Max(ES_pLG.row, ES_pPG.row);
					colMin = Math.Min(ES_pLD.col, ES_pLG.col);
					colMax = Math.Max(ES_pPD.col, ES_pPG.col);
					// Candidate ES whose row and col fall in that rectangle.
					List<ES> listaESnaProstokacieZajmowanym = Kreator.KolES.listaES.FindAll(a => a.row >= rowMin && a.row <= rowMax && a.col >= colMin && a.col <= colMax);
					// Each candidate node is listed once, even when shared by up to four ES.
					List<Wezel3D> listaNajadnegoESnaProst = new List<Wezel3D>();
					foreach (ES e in listaESnaProstokacieZajmowanym) {
						foreach (Wezel3D w in e.listaWezlow) {
							if (!listaNajadnegoESnaProst.Contains(w)) listaNajadnegoESnaProst.Add(w);
						}
					}
					List<Wezel3D> listaWezlowWspArealu = new List<Wezel3D>();
					CDMKolekcjaPunktow krawedź = new CDMKolekcjaPunktow();
					// Keeps the nodes lying inside the load outline, tested to three decimals.
					foreach (Wezel3D w in listaNajadnegoESnaProst) {
						const int dokladnosc = 3;
						bool przeszloin = false;
						if (CDM.CzyPunktLezyWewnatrzPoligonu(siła.kp, w.pkt, dokladnosc, ref przeszloin)) {
							listaWezlowWspArealu.Add(w);
						}
					}
					// At least one node inside: each ES is grouped by how many of its nodes are
					// inside.
					if (listaWezlowWspArealu.Count > 0) { //czyli sie któryś mieści wewnątrz areału
						var lESReadyToDzialanie = new List<DaneES>();
						var lthen3w = new List<DaneES>();
						var lES2w = new List<DaneES>();
						var lES1w = new List<DaneES>();
						var lESnar0w = new List<DaneES>();
						// A DaneES holds the ES and its list of inside nodes.
						foreach (ES e in listaESnaProstokacieZajmowanym) {
							List<Wezel3D> roboczaL = new List<Wezel3D>();
							foreach (Wezel3D w in e.listaWezlow) {
								if (listaWezlowWspArealu.Contains(w)) roboczaL.Add(w);
							}
							// Groups 0 to 4 are handled by different methods below.
							switch (roboczaL.Count) {
								case 0:
									lESnar0w.Add(new DaneES {Es = e, wezly = roboczaL});
									break;
								case 1:
									lES1w.Add(new DaneES {Es = e, wezly = roboczaL});
									break;
								case 2:
									lES2w.Add(new DaneES {Es = e, wezly = roboczaL});
									break;
								case 3:
									lthen3w.Add(new DaneES {Es = e, wezly = roboczaL});
									break;
								case 4:
									lESReadyToDzialanie.Add(new DaneES {Es = e, wezly = roboczaL});
									break;
							}
						}
						// Fully covered ES first, then ES with three, two and one inside nodes,
						// then corner ES with none. Each call adds its Z part to wartoscKontrolna.
						RozbijObcPowNaWezlyES_4w(lESReadyToDzialanie, siła, ref wartoscKontrolna);
						RozbijObcPowNaWezlyES_3w(lthen3w, siła, ref wartoscKontrolna);
						RozbijObcPowNaWezlyES_2w(lES2w, siła, ref wartoscKontrolna);
						RozbijObcPowNaWezlyES_1w(lES1w, siła, ref wartoscKontrolna);
						// Of the ES with no inside nodes, only the corner ES are handled, by
						// clipping a triangle at a load corner.
						RozbijObcNaESnarozneGdySaNaLiscie0w(ES_pLD, ES_pLG, ES_pPG, ES_pPD, lESnar0w, siła, ref wartoscKontrolna);
					} else {
						// No node inside: the load fits within one ES or a single row or column of
						// them.
						int rowES1 = listaESnaProstokacieZajmowanym[0].row;
						int colES1 = listaESnaProstokacieZajmowanym[0].col;
						int countListyEs = listaESnaProstokacieZajmowanym.Count;
						// One ES: the whole outline is applied as a single polygon.
						if (countListyEs == 1) {
							CDMKolekcjaPunktow kp = siła.kp;
							DaneES daneESSSS = new DaneES { Es = listaESnaProstokacieZajmowanym[0], wezly = listaESnaProstokacieZajmowanym[0].listaWezlow };
							WyznaczIPrzylozCzescObcPowDoWezlowES(kp, siła, daneESSSS, ref wartoscKontrolna);
						} else if (listaESnaProstokacieZajmowanym.All(a => a.row == rowES1)) {
							//ta kolumna ma pierwszy wiersz pretów wspołrzednych pocz sila
							listaESnaProstokacieZajmowanym = listaESnaProstokacieZajmowanym.OrderBy(a => a.col).ToList();
							// Corners pair up on both sides, so the load can be cut into strips
							// along the ES boundary edges.
							if(ES_pLD.ID == ES_pLG.ID && ES_pPD.ID == ES_pPG.ID) { //areał pow można równo podzielić na sily zaczepione w wezlach ES
								CDMPunkt pktPpIpkpWszystko = siła.pLD, pknIpknWszystko = siła.pLG;
								// Strip j runs from the current left cut to the next cut, where
								// the load's top and bottom edges cross the ES's w3 to w4 edge.
								for (int j = 0; j < countListyEs; j++) {
									CDMKolekcjaPunktow cdmKolekcjaPunktow = new CDMKolekcjaPunktow();
									CDMPunkt pp = new CDMPunkt(pktPpIpkpWszystko.X, pktPpIpkpWszystko.Y);
									CDMPunkt pk = new CDMPunkt(pknIpknWszystko.X, pknIpknWszystko.Y);
									// The last strip ends at the load's right corners pPG and pPD.
									if (j < countListyEs - 1) {
										// PunktPrzecieciaDwochOdcinkow gives the next cut point on
										// the top edge (pLG to pPG).
										pknIpknWszystko = CDM.PunktPrzecieciaDwochOdcinkow(siła.pLG, siła.pPG, listaESnaProstokacieZajmowanym[j].w3.pkt, listaESnaProstokacieZajmowanym[j].w4.pkt, 3, true);
										pktPpIpkpWszystko = CDM.PunktPrzecieciaDwochOdcinkow(siła.pLD, siła.pPD, listaESnaProstokacieZajmowanym[j].w3.pkt, listaESnaProstokacieZajmowanym[j].w4.pkt, 3, true);
									} else {
										pknIpknWszystko = new CDMPunkt(siła.pPG.X, siła.pPG.Y);
										pktPpIpkpWszystko = new CDMPunkt(siła.pPD.X, siła.pPD.Y);
									}
									// Polygon order: bottom-left, top-left, top-right,
									// bottom-right of the strip.
									cdmKolekcjaPunktow.Add(pp);
									cdmKolekcjaPunktow.Add(pk);
									cdmKolekcjaPunktow.Add(pknIpknWszystko);
									cdmKolekcjaPunktow.Add(pktPpIpkpWszystko);
									// Each strip is applied whole to its ES.
									DaneES ESKtoryZawieraObcPow = new DaneES { Es = listaESnaProstokacieZajmowanym[j], wezly = listaESnaProstokacieZajmowanym[j].listaWezlow };
									WyznaczIPrzylozCzescObcPowDoWezlowES(cdmKolekcjaPunktow, siła, ESKtoryZawieraObcPow, ref wartoscKontrolna);
								}

							} else {
								// Corners not paired: the generic row or column clip is used.
								RozbijObcNaESGdy1rzadLub1kolOrazRozneESstartowe(true, siła, listaESnaProstokacieZajmowanym, ref wartoscKontrolna);
							}
						} else if (listaESnaProstokacieZajmowanym.All(a => a.col == colES1)) {
							//ta kolumna ma pierwszy wiersz pretów wspołrzednych pocz sila
							listaESnaProstokacieZajmowanym =
								listaESnaProstokacieZajmowanym.OrderBy(a => a.row).ToList();
							// Column version: strips are cut where the left and right edges cross
							// the ES's w2 to w3 edge.
							if(ES_pLD.ID == ES_pPD.ID && ES_pLG.ID == ES_pPG.ID) { //areał pow można równo podzielić na sily zaczepione w wezlach ES
								CDMPunkt pp = siła.pLD;
								CDMPunkt pk = siła.pPD;
								// Strips advance in row order from pLD and pPD to pLG and pPG.
								for (int j = 0; j < countListyEs; j++) {
									CDMKolekcjaPunktow cdmKolekcjaPunktow = new CDMKolekcjaPunktow();
									CDMPunkt kolPktDoZmiany1 = new CDMPunkt(pp.X, pp.Y);
									CDMPunkt kolPktDoZmiany2 = new CDMPunkt(pk.X, pk.Y);
									// The cut points on the next boundary become the far side of
									// this strip.
									if (j < countListyEs - 1) {
										pp = CDM.PunktPrzecieciaDwochOdcinkow(siła.pLD, siła.pLG, listaESnaProstokacieZajmowanym[j].w2.pkt, listaESnaProstokacieZajmowanym[j].w3.pkt, 3, true);
										pk = CDM.PunktPrzecieciaDwochOdcinkow(siła.pPD, siła.pPG, listaESnaProstokacieZajmowanym[j].w2.pkt, listaESnaProstokacieZajmowanym[j].w3.pkt, 3, true);
									} else {
										pp = new CDMPunkt(siła.pLG.X, siła.pLG.Y);
										pk = new CDMPunkt(siła.pPG.X, siła.pPG.Y);
									}
									// Strip polygon: previous left, next left, next right,
									// previous right.
									cdmKolekcjaPunktow.Add((kolPktDoZmiany1));
									cdmKolekcjaPunktow.Add((pp));
									cdmKolekcjaPunktow.Add((pk));
									cdmKolekcjaPunktow.Add((kolPktDoZmiany2));

									DaneES ESKtoryZawieraObcPow = new DaneES { Es = listaESnaProstokacieZajmowanym[j], wezly = listaESnaProstokacieZajmowanym[j].listaWezlow };
									WyznaczIPrzylozCzescObcPowDoWezlowES(cdmKolekcjaPunktow, siła, ESKtoryZawieraObcPow, ref wartoscKontrolna);
								}

							} else {
								// Generic column clip.
								RozbijObcNaESGdy1rzadLub1kolOrazRozneESstartowe(false, siła, listaESnaProstokacieZajmowanym, ref wartoscKontrolna);
							}
						}
					}
				}
				// The check uses only qz; qx and qy are not verified here.
				this.SprawdzCzyRozlozonoPoprawnie(qzypPrzezPowerzchnie, wartoscKontrolna, 1);
			}
			// Removes every surface load, since all were distributed above.
			UsunSilyPowierzchnioweWstawPoWspolrzZlistyPoIchPrzypisaniuDoWezlowES();
		}

		/// <summary>
		/// Covers a four-corner surface load with a grid of about maxWymES patches. Each patch
		/// becomes a coordinate point force at its centroid, and the point-force splitter then
		/// moves those forces onto ES nodes.
		/// </summary>
		private void ZamienSilePowierzchniowaNaSiatkeSilSkupionych(SilaPowierzchniowa sila, ref double wartoscKontrolna) {
			double maxDl = sila.maxWymES;

			// Side lengths: the two side edges (left and right) and the two long edges (bottom and
			// top).
			double dlLG = CDM.Dist(sila.pLD, sila.pLG);
			double dlPP;
			double dlLP = CDM.Dist(sila.pLG, sila.pPG);
			dlPP = CDM.Dist(sila.pPG, sila.pPD);
			double dlPD = CDM.Dist(sila.pLD, sila.pPD);
			// The longer of each pair of opposite sides sets the division count, so no patch side
			// exceeds maxWymES.
			double dlLGiPP = Math.Max(dlLG, dlPP);
			double dlLPiPD = Math.Max(dlPD, dlLP);
			// For example, sides of 10 and 7 with maxWymES 3 give 4 and 3 divisions.
			int ilebocznych = DajLiczbeElPodzialu(dlLGiPP, maxDl);
			int ilepodluznych = DajLiczbeElPodzialu(dlLPiPD, maxDl);
			// Division points along each side, both ends included.
			CDMKolekcjaPunktow listaPktPodBoczny1 = DajListePunktowNaOdcinku(sila.pLD, sila.pLG, ilebocznych);
			CDMKolekcjaPunktow listaPktPodBoczny2 = DajListePunktowNaOdcinku(sila.pPD, sila.pPG, ilebocznych);
			CDMKolekcjaPunktow listaPktPodPodluzny1 = DajListePunktowNaOdcinku(sila.pLD, sila.pPD, ilepodluznych);
			CDMKolekcjaPunktow listaPktPodPodluzny2 = DajListePunktowNaOdcinku(sila.pLG, sila.pPG, ilepodluznych);
			// Sorting orders side points by Y and long-edge points by X, so index i on opposite
			// sides matches.
			listaPktPodBoczny1.listaPkt = listaPktPodBoczny1.listaPkt.OrderBy(a => a.Y).ToList();
			listaPktPodBoczny2.listaPkt = listaPktPodBoczny2.listaPkt.OrderBy(a => a.Y).ToList();
			listaPktPodPodluzny1.listaPkt = listaPktPodPodluzny1.listaPkt.OrderBy(a => a.X).ToList();
			listaPktPodPodluzny2.listaPkt = listaPktPodPodluzny2.listaPkt.OrderBy(a => a.X).ToList();

			// Cross lines: index 0 is the bottom edge, the last is the top edge, and the ones
			// between join matching side points.
			List<KrawedzPozObcPow> listakregowPlachetki = new List<KrawedzPozObcPow>();
			KrawedzPozObcPow krawedzPlachetki;
			//oznaczenia przeciec niebardzo - poczatkowe hipotetyczne przeciecie rownolegle
			#region
			for (int i = 0; i < ilebocznych + 1; i++) {
				// Each cross line holds its intersections with every long-direction line, end
				// points included, so it has ilepodluznych + 1 points.
				krawedzPlachetki = new KrawedzPozObcPow(listaPktPodBoczny1.listaPkt[i], listaPktPodBoczny2.listaPkt[i]);
				// The outer cross lines reuse the long-edge division points.
				if (i == 0) {
					krawedzPlachetki.punktyPrzeciecia = listaPktPodPodluzny1;
				} else if (i == ilebocznych) {
					krawedzPlachetki.punktyPrzeciecia = listaPktPodPodluzny2;
				} else {
					// Inner cross lines: their side point, the crossings with each inner
					// long-direction line, then the other side point.
					krawedzPlachetki.punktyPrzeciecia = new CDMKolekcjaPunktow();
					krawedzPlachetki.punktyPrzeciecia.Add(listaPktPodBoczny1.listaPkt[i]);
					// Long-direction line j joins point j of the bottom edge to point j of the top
					// edge.
					for (int j = 1; j < ilepodluznych; j++) {
						CDMPunkt pktzPrzeciecia = CDM.PunktPrzecieciaDwochProstych(krawedzPlachetki.p1, krawedzPlachetki.p2, listaPktPodPodluzny1.listaPkt[j], listaPktPodPodluzny2.listaPkt[j], 3);
						krawedzPlachetki.punktyPrzeciecia.Add(pktzPrzeciecia);
					}
					krawedzPlachetki.punktyPrzeciecia.Add(listaPktPodBoczny2.listaPkt[i]);
				}
				listakregowPlachetki.Add(krawedzPlachetki);
			}
			#endregion
			// Patch i,j lies between cross lines i and i+1 and points j and j+1. For example, 2 by
			// 3 divisions give 6 patches.
			for (int i = 0; i < listakregowPlachetki.Count - 1; i++) {
				KrawedzPozObcPow startowaKrawedz = listakregowPlachetki[i];
				KrawedzPozObcPow nasteponaKrawedz = listakregowPlachetki[i + 1];
				// Corners are taken in order around the patch, so PolygonArea and
				// PolygonCentrePoint see a simple quadrilateral.
				for (int j = 0; j < ilepodluznych; j++) {
					CDMKolekcjaPunktow roboczaListka = new CDMKolekcjaPunktow();
					CDMPunkt startowypp = startowaKrawedz.punktyPrzeciecia.listaPkt[j];
					CDMPunkt startowypk = nasteponaKrawedz.punktyPrzeciecia.listaPkt[j];
					CDMPunkt konczacypp = nasteponaKrawedz.punktyPrzeciecia.listaPkt[j + 1];
					CDMPunkt konczacypk = startowaKrawedz.punktyPrzeciecia.listaPkt[j + 1];
					roboczaListka.Add(startowypp);
					roboczaListka.Add(startowypk);
					roboczaListka.Add(konczacypp);
					roboczaListka.Add(konczacypk);
					double pow = CDM.PolygonArea(roboczaListka);
					CDMPunkt pktsocodka = CDM.PolygonCentrePoint(roboczaListka, pow);
					// Patch force is intensity times patch area.
					double qxSkladowa = sila.qx * pow;
					double qySkladowa = sila.qy * pow;
					double qzSkladowa = sila.qz * pow;
					// Only the Z part goes into the control sum.
					wartoscKontrolna = wartoscKontrolna + qzSkladowa;
					this.DodajSileSkupionaPoWspolrzednych(pktsocodka.X, pktsocodka.Y, qxSkladowa, qySkladowa, qzSkladowa, false);
				}
			}
			// This pass converts the grid forces just added, and at this stage also any other
			// coordinate point forces still in the list.
			this.ZamienSilySkupioneWstawionePoWspolrzNaSilyWezloweES();
		}

		/// <summary>
		/// Returns 0 when either length is 0. Otherwise it returns the rounded ratio, at least 1,
		/// plus one more if a piece would still exceed the maximum. For example, 10 with 3: 3.33
		/// rounds to 3, 10/3 &gt; 3 gives 4.
		/// </summary>
		private int DajLiczbeElPodzialu(double dlOdc, double maxDlPodzialu) {
			if (dlOdc == 0 || maxDlPodzialu == 0) {
				return 0;
			}
			// For example, 7 with 3: 2.33 rounds to 2, and 7/2 = 3.5 > 3 bumps it to 3.
			int ilepodzialu = (int)Math.Round(dlOdc / maxDlPodzialu);
			if (ilepodzialu == 0) {
				ilepodzialu = 1;
			} else if (dlOdc / ilepodzialu > maxDlPodzialu) {
				ilepodzialu++;
			}
			return ilepodzialu;

		}
		/// <summary>
		/// Returns podzial + 1 points from p1 to p2 in equal steps; the ends are the exact inputs.
		/// </summary>
		private CDMKolekcjaPunktow DajListePunktowNaOdcinku(CDMPunkt p1, CDMPunkt p2, int podzial) {
			CDMKolekcjaPunktow doZwrotu = new CDMKolekcjaPunktow();
			// Step length; podzial must be non-zero.
			double dl2 = CDM.Dist(p1, p2) / podzial;
			double angle = CDM.angle(p1, p2);
			CDMPunkt roboczyPkt = p1;
			// The first point is p1 itself.
			doZwrotu.Add(p1);
			// Each inner point is placed one step from the last along the p1 to p2 angle via
			// CDM.Polar.
			for (int i = 0; i < podzial - 1; i++) {
				roboczyPkt = CDM.Polar(roboczyPkt, angle, dl2, false, "");
				doZwrotu.Add(roboczyPkt);
			}
			// The last point is p2 itself, not the last step, so rounding does not move the end.
			doZwrotu.Add(p2);
			return doZwrotu;
		}

		/// <summary>
		/// Pairs an ES with the subset of its nodes lying inside a surface load outline.
		/// </summary>
		private struct DaneES {
			public ES Es;
			public List<Wezel3D> wezly;
		}
		/// <summary>
		/// For corner ES with no inside nodes, clips the triangle formed by the load corner in that
		/// ES and the crossings of its two adjacent outline edges with the ES edges. The triangle
		/// is then applied to the ES.
		/// </summary>
		private void RozbijObcNaESnarozneGdySaNaLiscie0w(ES ES_pLD, ES ES_pLG, ES ES_pPG, ES ES_pPD, List<DaneES> listaES_0w, SilaPowierzchniowa sila, ref double warKontrolna) {
			// The four corner ES in pLD, pLG, pPG, pPD order; the same ES can appear more than
			// once.
			List<ES> liste = new List<ES>();
			liste.Add(ES_pLD);
			liste.Add(ES_pLG);
			liste.Add(ES_pPG);
			liste.Add(ES_pPD);
			CDMPunkt pkt1 = new CDMPunkt();
			CDMPunkt pkt2 = new CDMPunkt();
			CDMPunkt p = new CDMPunkt();
			// Index of the load corner found in the ES; it starts at 1 and keeps its last value if
			// none is found.
			int iterNajbliszegoWezla = 1;
			int iterPoprzedniegoWezla, iterNastepnegowezla;
			CDMKolekcjaPunktow roboczaListkaPkt = new CDMKolekcjaPunktow();
			int ileWezSila = sila.kp.Count;
			bool przeszloin = false;
			// Only corner ES present in the no-inside-node group are handled.
			foreach (ES roboczyES in liste) {
				int indexxxElResult = listaES_0w.FindIndex(a => a.Es.ID == roboczyES.ID);
				if (indexxxElResult != -1) {
					// The first load outline vertex inside this ES becomes the triangle apex.
					for (int i = 0; i < ileWezSila; i++) {
						if (CDM.CzyPunktLezyWewnatrzPoligonu(roboczyES.punkty, sila.kp.listaPkt[i], 3, ref przeszloin)) {
							p = sila.kp.listaPkt[i];
							iterNajbliszegoWezla = i;
							break;
						}
					}
					// The neighbours of that vertex wrap around the outline, for example index 0's
					// previous is the last.
					if (iterNajbliszegoWezla == ileWezSila - 1) {
						iterNastepnegowezla = 0;
						iterPoprzedniegoWezla = iterNajbliszegoWezla - 1;
					} else if (iterNajbliszegoWezla == 0) {
						iterNastepnegowezla = iterNajbliszegoWezla + 1;
						iterPoprzedniegoWezla = ileWezSila - 1;
					} else {
						iterNastepnegowezla = iterNajbliszegoWezla + 1;
						iterPoprzedniegoWezla = iterNajbliszegoWezla - 1;
					}
					// Closes the ES outline temporarily so its last edge is tested; RemoveAt(4)
					// below restores it.
					roboczyES.punkty.Add(roboczyES.punkty.listaPkt[0]);
					// Finds the first ES edge crossed by both outline edges leaving the apex.
					for (int i = 0; i < roboczyES.punkty.Count - 1; i++) {
						pkt1 = CDM.PunktPrzecieciaDwochOdcinkow(roboczyES.punkty.listaPkt[i], roboczyES.punkty.listaPkt[i + 1], p, sila.kp.listaPkt[iterPoprzedniegoWezla], 3, true);
						pkt2 = CDM.PunktPrzecieciaDwochOdcinkow(roboczyES.punkty.listaPkt[i], roboczyES.punkty.listaPkt[i + 1], p, sila.kp.listaPkt[iterNastepnegowezla], 3, true);
						if (pkt1 != null && pkt2 != null) {
							break;
						}

					}
					// Triangle: the two crossings and the apex.
					roboczaListkaPkt = new CDMKolekcjaPunktow();
					roboczaListkaPkt.Add(pkt1);
					roboczaListkaPkt.Add(pkt2);
					roboczaListkaPkt.Add(p);
					roboczyES.punkty.listaPkt.RemoveAt(4);
					// Applied whole to the ES's nodes by quarters via
					// WyznaczIPrzylozCzescObcPowDoWezlowES.
					WyznaczIPrzylozCzescObcPowDoWezlowES(roboczaListkaPkt, sila, listaES_0w[indexxxElResult], ref warKontrolna);
				}
			}

		}
		/// <summary>
		/// Handles ES with exactly one node inside the load. Each builds the part of the load
		/// inside the ES as a polygon from that node, the outline crossings on its two edges and
		/// any outline vertices inside, then applies it.
		/// </summary>
		private void RozbijObcPowNaWezlyES_1w(List<DaneES> listaES, SilaPowierzchniowa sila, ref double warKontrolna) {
			// The group is skipped when empty or when its entries do not have one inside node.
			if (listaES != null && listaES.Count > 0 && listaES[0].wezly.Count == 1) {
				// The load outline is closed temporarily by repeating its first point, removed
				// again at the end by index.
				sila.kp.Add(sila.kp.listaPkt[0]);
				int countListypkt = sila.kp.Count;
				CDMPunkt punktPrzec1 = new CDMPunkt();
				CDMPunkt punktPrzec2 = new CDMPunkt();
				foreach (DaneES dane in listaES) {
					Wezel3D wez = dane.wezly[0];
					// Neighbours of the inside node, one each way round the ES.
					Wezel3D wezPoprz = DajPoprzedniWezES(wez, dane.Es);
					Wezel3D wezNast = DajNastepnyWezES(wez, dane.Es);
					CDMKolekcjaPunktow roboczaListkaPktDanegoES = new CDMKolekcjaPunktow();
					bool czyPunktyNaJednejLinii = false;
					bool czyDwaPunktyObrysuObcWewnES = false;
					int roboczyIter1 = 0, roboczyIter2 = 0;
					// Finds where the two ES edges leaving the node cross the load outline, and on
					// which outline segments.
					this.WyznaczIteracjeOrazPktPrzeciec(sila, wez, wezPoprz, wezNast, ref punktPrzec1, ref punktPrzec2,
					ref roboczyIter1, ref roboczyIter2, ref czyPunktyNaJednejLinii, ref czyDwaPunktyObrysuObcWewnES);
					// Both crossings on one outline segment: the part is a triangle.
					if (czyPunktyNaJednejLinii) {
						roboczaListkaPktDanegoES.Add(punktPrzec1);
						roboczaListkaPktDanegoES.Add(wez.pkt);
						roboczaListkaPktDanegoES.Add(punktPrzec2);
					} else if (czyDwaPunktyObrysuObcWewnES) {
						// Crossing segments two apart: the two outline vertices between them lie
						// inside, giving a pentagon.
						List<CDMPunkt> listaReal2przeciecia = DajDwaPunktyObrysuObcWewnES(dane, sila, roboczyIter1, roboczyIter2);
						roboczaListkaPktDanegoES.Add(punktPrzec1);
						roboczaListkaPktDanegoES.Add(wez.pkt);
						roboczaListkaPktDanegoES.Add(punktPrzec2);
						roboczaListkaPktDanegoES.Add(listaReal2przeciecia[1]);
						roboczaListkaPktDanegoES.Add(listaReal2przeciecia[0]);
					} else {
						// Otherwise an outline vertex inside the ES, among the first four,
						// completes a quadrilateral.
						bool czyPktObrisuObcWewnetrzESovChodzi = false;
						// nie ma przypadków żadnych zupełnie - ustawiam do przodu
						bool czyPrzeszloINneWarunki = false;
						// Only the first four outline vertices are tested, matching a four-corner
						// load.
						for (int i = 0; i < 4; i++) {
							czyPktObrisuObcWewnetrzESovChodzi = CDM.CzyPunktLezyWewnatrzPoligonu(dane.Es.punkty,
							    sila.kp.listaPkt[i], 3, ref czyPrzeszloINneWarunki);
							if (czyPktObrisuObcWewnetrzESovChodzi) {
								roboczaListkaPktDanegoES.Add(punktPrzec1);
								roboczaListkaPktDanegoES.Add(wez.pkt);
								roboczaListkaPktDanegoES.Add(punktPrzec2);
								roboczaListkaPktDanegoES.Add(sila.kp.listaPkt[i]);
								break;
							}
						}
						//wyżej żaden wierzchołek punkt3D krawędzi poligonu obciążenia nie leżał wewnątrz elementu ES
						if (!czyPktObrisuObcWewnetrzESovChodzi) {
							// No vertex inside: the polygon is closed with crossings on the far ES
							// edges instead.
							Wezel3D wezPrzedpoczatkiemObsPow = DajPoprzedniWezES(wezPoprz, dane.Es);
							// Tries the edge from wezPoprz to the node before it; if there is no
							// crossing there, the diagonal to wezNast is used.
							CDMPunkt pptemp = LC_CDM.CDM.PunktPrzecieciaDwochOdcinkow(wezPoprz.pkt, wezPrzedpoczatkiemObsPow.pkt, sila.kp.listaPkt[roboczyIter1], sila.kp.listaPkt[roboczyIter1 + 1], 3, true);
							CDMPunkt pk;
							if (pptemp == null) {
								pptemp = LC_CDM.CDM.PunktPrzecieciaDwochOdcinkow(wezPrzedpoczatkiemObsPow.pkt, wezNast.pkt, sila.kp.listaPkt[roboczyIter1], sila.kp.listaPkt[roboczyIter1 + 1], 3, true);
								pk = LC_CDM.CDM.PunktPrzecieciaDwochOdcinkow(wezPrzedpoczatkiemObsPow.pkt, wezNast.pkt, sila.kp.listaPkt[roboczyIter2], sila.kp.listaPkt[roboczyIter2 + 1], 3, true);
							} else {
								pk = LC_CDM.CDM.PunktPrzecieciaDwochOdcinkow(wezPoprz.pkt, wezPrzedpoczatkiemObsPow.pkt, sila.kp.listaPkt[roboczyIter2], sila.kp.listaPkt[roboczyIter2 + 1], 3, true);
							}
							roboczaListkaPktDanegoES.Add(punktPrzec1);
							roboczaListkaPktDanegoES.Add(wez.pkt);
							roboczaListkaPktDanegoES.Add(punktPrzec2);
							roboczaListkaPktDanegoES.Add(pk);
							roboczaListkaPktDanegoES.Add(pptemp);
						}
					}

					// Duplicate points, for example a crossing equal to a node, are removed before
					// the area is computed.
					roboczaListkaPktDanegoES = CDM.DajKolekcjePktBezPowtorzonychWspolrz(roboczaListkaPktDanegoES);
					//teraz jak już podzielona sila na bardziej skupione to uwspolrzednie w odpowiednich elementach do dziala wezlowo
					//czyli obliczenia pow element, ew modyfels zeby kropa byla w nim - potem obciazenie skupione jako plev.qpz*powierzchnia;
					// trzeba tez wspolrzedne skupionej wstawic
					WyznaczIPrzylozCzescObcPowDoWezlowES(roboczaListkaPktDanegoES, sila, dane, ref warKontrolna);
				}
				// Removes the temporary closing point.
				sila.kp.listaPkt.RemoveAt(countListypkt - 1);
			}
		}
		/// <summary>
		/// Handles ES with two inside nodes. The polygon runs along the inside ES edge between them
		/// to the crossings on the edges leading out.
		/// </summary>
		private void RozbijObcPowNaWezlyES_2w(List<DaneES> listaES, SilaPowierzchniowa sila, ref double warKontrolna) {
			// Runs only for a non-empty group whose entries have two inside nodes.
			if (listaES != null && listaES.Count > 0 && listaES[0].wezly.Count == 2) {
				sila.kp.Add(sila.kp.listaPkt[0]);
				int countListypkt = sila.kp.Count;
				CDMPunkt punktPrzec1 = new CDMPunkt();
				CDMPunkt punktPrzec2 = new CDMPunkt();
				bool czyPunktyNaJednejLinii = false;
				foreach (DaneES dane in listaES) {
					// The two inside nodes are adjacent around the ES.
					Wezel3D wez = dane.wezly[0];
					Wezel3D wezDrugi = dane.wezly[1];
					Wezel3D wezPoprz = DajPoprzedniWezES(wez, dane.Es);
					Wezel3D wezNast;
					// If the previous node of the first inside node is the second one, the
					// directions are swapped, so wezPoprz and wezNast are the outside neighbours.
					if (wezPoprz.ID == wezDrugi.ID) {
						wezPoprz = DajNastepnyWezES(wez, dane.Es);
						wezNast = DajPoprzedniWezES(wezDrugi, dane.Es);
					} else {
						wezNast = DajNastepnyWezES(wezDrugi, dane.Es);
					}
					CDMKolekcjaPunktow roboczaListkaPktDanegoES = new CDMKolekcjaPunktow();
					czyPunktyNaJednejLinii = false;
					bool czyDwaPunktyObrysuObcWewnES = false;
					int roboczyIter1 = 0, roboczyIter2 = 0;
					// Crossings are searched on the edges from wez to wezPoprz and from wezDrugi
					// to wezNast.
					this.WyznaczIteracjeOrazPktPrzeciec(sila, wez, wezPoprz, wezNast, ref punktPrzec1, ref punktPrzec2,
						ref roboczyIter1, ref roboczyIter2, ref czyPunktyNaJednejLinii, ref czyDwaPunktyObrysuObcWewnES, wezDrugi);
					// Same segment: a quadrilateral of both nodes and both crossings.
					if (czyPunktyNaJednejLinii) {
						roboczaListkaPktDanegoES.Add(wez.pkt);
						roboczaListkaPktDanegoES.Add(wezDrugi.pkt);
						roboczaListkaPktDanegoES.Add(punktPrzec2);
						roboczaListkaPktDanegoES.Add(punktPrzec1);
					} else if (czyDwaPunktyObrysuObcWewnES) {
						// Two segments apart: the inside outline vertices are added between the
						// crossings.
						List<CDMPunkt> listaReal2przeciecia = DajDwaPunktyObrysuObcWewnES(dane, sila, roboczyIter1, roboczyIter2);
						roboczaListkaPktDanegoES.Add(wez.pkt);
						roboczaListkaPktDanegoES.Add(wezDrugi.pkt);
						roboczaListkaPktDanegoES.Add(punktPrzec2);
						roboczaListkaPktDanegoES.Add(listaReal2przeciecia[1]);
						roboczaListkaPktDanegoES.Add(listaReal2przeciecia[0]);
						roboczaListkaPktDanegoES.Add(punktPrzec1);
					} else {
						// Otherwise an outline vertex inside the ES, among the first four, is
						// added.
						bool czyPktObrisuObcWewnetrzESovChodzi = false;
						bool przeszlowarunki = false;
						for (int i = 0; i < 4; i++) {
							czyPktObrisuObcWewnetrzESovChodzi = CDM.CzyPunktLezyWewnatrzPoligonu(dane.Es.punkty, sila.kp.listaPkt[i], 3, ref przeszlowarunki);
							if (czyPktObrisuObcWewnetrzESovChodzi) {
								roboczaListkaPktDanegoES.Add(wez.pkt);
								roboczaListkaPktDanegoES.Add(wezDrugi.pkt);
								roboczaListkaPktDanegoES.Add(punktPrzec2);
								roboczaListkaPktDanegoES.Add(sila.kp.listaPkt[i]);
								roboczaListkaPktDanegoES.Add(punktPrzec1);
								break;
							}
						}
						//wyżej żaden wierzchołek punkt3D krawędzi poligonu obciążania nie leżał wewnątrz elementu ES
						if (!czyPktObrisuObcWewnetrzESovChodzi) {
							// Fallback: crossings on the far edge from wezPoprz to wezNast close
							// the polygon.
							CDMPunkt pp = LC_CDM.CDM.PunktPrzecieciaDwochOdcinkow(wezPoprz.pkt, wezNast.pkt, sila.kp.listaPkt[roboczyIter1], sila.kp.listaPkt[roboczyIter1 + 1], 3, true);
							CDMPunkt pkk = LC_CDM.CDM.PunktPrzecieciaDwochOdcinkow(wezPoprz.pkt, wezNast.pkt, sila.kp.listaPkt[roboczyIter2], sila.kp.listaPkt[roboczyIter2 + 1], 3, true);
							roboczaListkaPktDanegoES.Add(wez.pkt);
							roboczaListkaPktDanegoES.Add(wezDrugi.pkt);
							roboczaListkaPktDanegoES.Add(punktPrzec2);
							roboczaListkaPktDanegoES.Add(pkk);
							roboczaListkaPktDanegoES.Add(pp);
							roboczaListkaPktDanegoES.Add(punktPrzec1);
						}
					}
					// Duplicates are removed before the area is computed.
					roboczaListkaPktDanegoES = CDM.DajKolekcjePktBezPowtorzonychWspolrz(roboczaListkaPktDanegoES);
					WyznaczIPrzylozCzescObcPowDoWezlowES(roboczaListkaPktDanegoES, sila, dane, ref warKontrolna);
				}
				// Removes the temporary closing point.
				sila.kp.listaPkt.RemoveAt(countListypkt - 1);
			}
		}
		/// <summary>
		/// Handles ES with three inside nodes. The one outside node is cut off by the outline, and
		/// the polygon is built so its point order follows the ES node order.
		/// </summary>
		private void RozbijObcPowNaWezlyES_3w(List<DaneES> listaES, SilaPowierzchniowa sila, ref double warKontrolna) {
			if (listaES != null && listaES.Count > 0 && listaES[0].wezly.Count == 3) {
				sila.kp.Add(sila.kp.listaPkt[0]);
				int countListypkt = sila.kp.Count;
				CDMPunkt punktPrzec1 = new CDMPunkt();
				CDMPunkt punktPrzec2 = new CDMPunkt();
				CDMPunkt pptempTemp, pptemp22, pptemp3;
				CDMKolekcjaPunktow roboczaListkaPktDanegoES;
				bool czyPunktyNaJednejLinii, czyDwaPunktyObrysuObcWewnES;
				foreach (DaneES dane in listaES) {
					// węzeł ES leżący poza obciążeniem
					Wezel3D wezBr = dane.Es.listaWezlow.Except(dane.wezly).ToList().First();
					// The outside node's neighbours are both inside nodes.
					Wezel3D wezPoprz = DajPoprzedniWezES(wezBr, dane.Es);
					Wezel3D wezNast = DajNastepnyWezES(wezBr, dane.Es);
					roboczaListkaPktDanegoES = new CDMKolekcjaPunktow();
					czyPunktyNaJednejLinii = false;
					czyDwaPunktyObrysuObcWewnES = false;
					int robItPoprz = 0, robItNast = 0;

					// Crossings on the two ES edges leaving the outside node.
					this.WyznaczIteracjeOrazPktPrzeciec(sila, wezBr, wezPoprz, wezNast, ref punktPrzec1, ref punktPrzec2, 
						ref robItPoprz, ref robItNast, ref czyPunktyNaJednejLinii, ref czyDwaPunktyObrysuObcWewnES);
					pptempTemp = null;
					pptemp22 = null;
					pptemp3 = null;
					// Crossings on different segments: the outline corner between them is added.
					if (!czyPunktyNaJednejLinii) {
						if (czyDwaPunktyObrysuObcWewnES) {
							List<CDMPunkt> listaReal2przeciecia = DajDwaPunktyObrysuObcWewnES(dane, sila, robItPoprz, robItNast);
							pptemp22 = listaReal2przeciecia[0];
							pptemp3 = listaReal2przeciecia[1];
						} else {
							// For adjacent segments the corner is where the two outline lines
							// meet.
							pptempTemp = CDM.PunktPrzecieciaDwochProstych(sila.kp.listaPkt[robItPoprz], sila.kp.listaPkt[robItPoprz + 1], sila.kp.listaPkt[robItNast], sila.kp.listaPkt[robItNast + 1], 3);
						}
					}

					// The outside node's position in listaWezlow decides where the cut points go
					// in the polygon, so the order stays around the ES without self-crossing.
					int index = dane.Es.listaWezlow.FindIndex(a => a.ID == wezBr.ID);
					// At index 0 or 3, the three inside nodes come first, then the cut points.
					if (index == 0 || index == 3) {
						foreach (Wezel3D w in dane.wezly) {
							roboczaListkaPktDanegoES.Add(w.pkt);
						}
						roboczaListkaPktDanegoES.Add(punktPrzec1);
						if (pptempTemp != null) roboczaListkaPktDanegoES.Add(pptempTemp);
						if (pptemp22 != null) roboczaListkaPktDanegoES.Add(pptemp22);
						if (pptemp3 != null) roboczaListkaPktDanegoES.Add(pptemp3);
						roboczaListkaPktDanegoES.Add(punktPrzec2);
					} else if (index == 1) {
						// At index 1 the cut points sit between the first inside node and the
						// other two.
						roboczaListkaPktDanegoES.Add(dane.wezly[0].pkt);
						roboczaListkaPktDanegoES.Add(punktPrzec1);
						if (pptempTemp != null) roboczaListkaPktDanegoES.Add(pptempTemp);
						if (pptemp22 != null) roboczaListkaPktDanegoES.Add(pptemp22);
						if (pptemp3 != null) roboczaListkaPktDanegoES.Add(pptemp3);
						roboczaListkaPktDanegoES.Add(punktPrzec2);
						roboczaListkaPktDanegoES.Add(dane.wezly[1].pkt);
						roboczaListkaPktDanegoES.Add(dane.wezly[2].pkt);
					} else {
						roboczaListkaPktDanegoES.Add(dane.wezly[0].pkt);
						roboczaListkaPktDanegoES.Add(dane.wezly[1].pkt);
						roboczaListkaPktDanegoES.Add(punktPrzec1);
						if (pptempTemp != null) roboczaListkaPktDanegoES.Add(pptempTemp);
						if (pptemp22 != null) roboczaListkaPktDanegoES.Add(pptemp22);
						if (pptemp3 != null) roboczaListkaPktDanegoES.Add(pptemp3);
						roboczaListkaPktDanegoES.Add(punktPrzec2);
						roboczaListkaPktDanegoES.Add(dane.wezly[2].pkt);
					}
					// Duplicates removed before the area is computed.
					roboczaListkaPktDanegoES = CDM.DajKolekcjePktBezPowtorzonychWspolrz(roboczaListkaPktDanegoES);
					//teraz jako już podzielona sila na bardziej skupione to uwspolrzednie w odpowiednich elementach do dziala wezlowo
					//czyli obliczenia pow element, ew modyfels zeby kropa byla w nim - potem obciazenie skupione jako plev.qpz*powierzchnia;
					// trzeba tez wspolrzedne skupionej wstawic

					WyznaczIPrzylozCzescObcPowDoWezlowES(roboczaListkaPktDanegoES, sila, dane, ref warKontrolna);
				}
				// Removes the temporary closing point.
				sila.kp.listaPkt.RemoveAt(countListypkt - 1);
			}
		}
		/// <summary>
		/// Handles fully covered ES. Each gets intensity times its A value as a point force at its
		/// middle, split equally over its four nodes.
		/// </summary>
		private void RozbijObcPowNaWezlyES_4w(List<DaneES> listaES, SilaPowierzchniowa sila, ref double warKontrolna) {
			// Runs only for a non-empty group whose entries have four inside nodes.
			if (listaES != null && listaES.Count > 0 && listaES[0].wezly.Count == 4) {
				foreach (DaneES dane in listaES) {
					double qxSkladowa = sila.qx * dane.Es.A;
					double qySkladowa = sila.qy * dane.Es.A;
					double qzSkladowa = sila.qz * dane.Es.A;

					// The middle point is carried only for consistency; with the equal split its
					// position does not change the node shares.
					SilaSkupiona silaSkupiona = new SilaSkupiona(dane.Es.srodek.X, dane.Es.srodek.Y, qxSkladowa, qySkladowa, qzSkladowa, false);
					RozbijSileSkupionaNaWezlyES(silaSkupiona, dane.Es, true);
					warKontrolna = warKontrolna + qzSkladowa;
				}
			}
		}

		/// <summary>
		/// Metoda wyznacza punkty przecięcia obrysu siły powierzchniowej z bokami ES wychodzącymi z danego węzła oraz numery odcinków
		/// obrysu, na których te punkty leżą
		/// </summary>
		/// <param name="wez">Węzeł będący 'klinem' dla areału powierzchniowego</param>
		/// <param name="wezPoprz">Węzeł alfa odcinka na którym znajduje się wez</param>
		/// <param name="wezNast">Węzeł beta odcinka na któtnym znajduje się wez</param>
		/// <param name="pp_poprz">punkt poczatkowy utorzony poprzez przecięcie pływające w lukach okienek siatki obciążenia (także za ES)</param>
		/// <param name="pp_nast">punkt koncowy utorzony poprzez przecięcie pływające w lukach okienek siatki obciążenia (także za ES)</param>
		/// <param name="iteracja_poprz">Liczba określająca na którym miejscu w kolekcji 'sila.kp' znajduje się odcinek krawedzi powierzchni z punktem pp_poprz</param>
		/// <param name="iteracja_nast">Liczba określająca na którym miejscu w kolekcji 'sila.kp' znajduje się odcinek krawedzi powierzchni z punktem pp_nast</param>
		/// <param name="czyPunktyNaJednejLinii">odpowiada czy punkty wyglądają w uk lokalnym ES tak po sobie: wezPoczOdcinka, przec1, przec2, wezKonOdcinka</param>
		/// <param name="wez2">Drugi węzeł, z którego wychodzi odcinek do wezNast (gdy podany)</param>
		private void WyznaczIteracjeOrazPktPrzeciec(SilaPowierzchniowa sila, Wezel3D wez, Wezel3D wezPoprz, Wezel3D wezNast, ref CDMPunkt pp_poprz, ref CDMPunkt pp_nast, ref int iteracja_poprz, ref int iteracja_nast, ref bool czyPunktyNaJednejLinii, ref bool czyDwaPunktyObrysuObcWewnES, Wezel3D wez2 = null) {
			// Scans the load outline segments (the caller has closed it, so Count - 1 segments)
			// for the first crossing with each of the two ES edges. It records the crossing points
			// and segment indices, and sets the flags the callers branch on.
			int il_odc = sila.kp.Count;
			// Each side stops searching once its crossing is found.
			bool czy1_rob = false, czy2_rob = false;
			for (int roboczyIterR = 0; roboczyIterR < il_odc - 1; roboczyIterR++) {
				// First side: the edge from wez to wezPoprz.
				if (czy1_rob == false) {
					pp_poprz = LC_CDM.CDM.PunktPrzecieciaDwochOdcinkow(wez.pkt, wezPoprz.pkt, sila.kp.listaPkt[roboczyIterR], sila.kp.listaPkt[roboczyIterR + 1], 3, true);
					if (pp_poprz != null) {
						czy1_rob = true;
						iteracja_poprz = roboczyIterR;
					}
				}
				// Second side: the edge from wez2 to wezNast when wez2 is given, otherwise from
				// wez to wezNast.
				if (czy2_rob == false) {
					if (wez2 == null) {
						pp_nast = LC_CDM.CDM.PunktPrzecieciaDwochOdcinkow(wez.pkt, wezNast.pkt, sila.kp.listaPkt[roboczyIterR], sila.kp.listaPkt[roboczyIterR + 1], 3, true);
					} else {
						pp_nast = LC_CDM.CDM.PunktPrzecieciaDwochOdcinkow(wez2.pkt, wezNast.pkt, sila.kp.listaPkt[roboczyIterR], sila.kp.listaPkt[roboczyIterR + 1], 3, true);
					}
					// pp_nast is null when this segment has no crossing.
					if (pp_nast != null) {
						czy2_rob = true;
						iteracja_nast = roboczyIterR;
					}
				}

				// Same segment sets czyPunktyNaJednejLinii; indices two apart set
				// czyDwaPunktyObrysuObcWewnES.
				if (czy1_rob && czy2_rob) {
					if (iteracja_poprz == iteracja_nast) {
						czyPunktyNaJednejLinii = true;
						break;
					} else if (Math.Abs(iteracja_nast - iteracja_poprz) == 2) {
						czyDwaPunktyObrysuObcWewnES = true;
						break;
					}
				}
			}
		}

		/// <summary>
		/// For each of the two crossing segments, returns its end point lying inside the ES: the
		/// start if inside, otherwise the end.
		/// </summary>
		private List<CDMPunkt> DajDwaPunktyObrysuObcWewnES(DaneES dane, SilaPowierzchniowa sila, int iteracja_poprz, int iteracja_nast) {
			List<CDMPunkt> doZwrotu = new List<CDMPunkt>();
			bool przeszloInneWarunki = false;
			CDMPunkt obcPoprz;
			// Tested to three decimals against the ES outline.
			if (LC_CDM.CDM.CzyPunktLezyWewnatrzPoligonu(dane.Es.punkty, sila.kp.listaPkt[iteracja_poprz], 3, ref przeszloInneWarunki)) {
				obcPoprz = sila.kp.listaPkt[iteracja_poprz];
			} else {
				obcPoprz = sila.kp.listaPkt[iteracja_poprz + 1];

			}
			CDMPunkt obcNast;
			if (LC_CDM.CDM.CzyPunktLezyWewnatrzPoligonu(dane.Es.punkty, sila.kp.listaPkt[iteracja_nast], 3, ref przeszloInneWarunki)) {
				obcNast = sila.kp.listaPkt[iteracja_nast];
			} else {
				obcNast = sila.kp.listaPkt[iteracja_nast + 1];
			}
			doZwrotu.Add(obcPoprz);
			doZwrotu.Add(obcNast);
			return doZwrotu;
		}

		/// <summary>
		/// Applies one clipped polygon of a surface load to an ES. The force is intensity times the
		/// polygon area, placed at the polygon's centre and split equally over the four nodes. The
		/// Z part is added to the running check.
		/// </summary>
		private void WyznaczIPrzylozCzescObcPowDoWezlowES(CDMKolekcjaPunktow kpObc, SilaPowierzchniowa sila, DaneES dane, ref double warKontrolna) {
			// The area must be positive for the force to have the load's sign; duplicate points
			// have been removed by the callers.
			double pow = CDM.PolygonArea(kpObc);
			CDMPunkt srodek = CDM.PolygonCentrePoint(kpObc, pow);
			double qxSkladowa = sila.qx * pow;
			double qySkladowa = sila.qy * pow;
			double qzSkladowa = sila.qz * pow;
			SilaSkupiona silaSkupiona = new SilaSkupiona(srodek.X, srodek.Y, qxSkladowa, qySkladowa, qzSkladowa, false);
			RozbijSileSkupionaNaWezlyES(silaSkupiona, dane.Es, true);
			// The running Z total that is later compared with qz times A.
			warKontrolna = warKontrolna + qzSkladowa;
		}

		/// <summary>
		/// Cyclic previous node among four: index 0 wraps to 3, and a node not in the ES also
		/// returns index 3.
		/// </summary>
		private Wezel3D DajPoprzedniWezES(Wezel3D wez, ES el) {
			int index = el.listaWezlow.IndexOf(wez);
			if (index == 1 || index == 2 || index == 3) {
				return el.listaWezlow[index - 1];
			} else {
				return el.listaWezlow[3];
			}
		}

		/// <summary>
		/// Cyclic next node among four: index 3 wraps to 0, and a node not in the ES also returns
		/// index 0.
		/// </summary>
		private Wezel3D DajNastepnyWezES(Wezel3D wez, ES el) {
			int index = el.listaWezlow.IndexOf(wez);
			if (index == 0 || index == 1 || index == 2) {
				return el.listaWezlow[index + 1];
			} else {
				return el.listaWezlow[0];
			}
		}

		/// <summary>
		/// Metoda odpowiada za rozbicie siły powierzchniowej na części przypadające na ES leżące w jednym rzędzie lub w jednej kolumnie
		/// </summary>
		private void RozbijObcNaESGdy1rzadLub1kolOrazRozneESstartowe(bool czyRow, SilaPowierzchniowa sila, List<ES> listaESnaProstokacie, ref double warKontrolna) {
			// Generic split for a load lying in one row or column of ES without inside nodes. Each
			// ES gets the outline vertices inside it plus the outline crossings with its two cross
			// edges.
			sila.kp.Add(sila.kp.listaPkt[0]);
			// Marks each of the four outline vertices once claimed, so a vertex on a shared ES
			// edge is not counted in two ES.
			bool[] czyPktObrisuZostranslowanyWSziatke = new bool[4];
			foreach (ES roboczyES in listaESnaProstokacie) {
				bool przeszlowarunki = false;
				DaneES dane;
				CDMKolekcjaPunktow roboczaKPkt = new CDMKolekcjaPunktow();
				CDMPunkt pktPrzec;
				// Walks every outline segment, including the temporary closing one.
				for (int i = 0; i < sila.kp.Count - 1; i++) {
					// An unclaimed vertex inside this ES joins its polygon.
					if (czyPktObrisuZostranslowanyWSziatke[i] == false && LC_CDM.CDM.CzyPunktLezyWewnatrzPoligonu(roboczyES.punkty,
						    sila.kp.listaPkt[i], 3, ref przeszlowarunki) == true) {
						czyPktObrisuZostranslowanyWSziatke[i] = true;
						roboczaKPkt.Add(sila.kp.listaPkt[i]);
					}

					// Row: the cross edges are w1 to w2 and w3 to w4. Column: they are w1 to w4
					// and w2 to w3.
					if (czyRow) {
						pktPrzec = LC_CDM.CDM.PunktPrzecieciaDwochOdcinkow(sila.kp.listaPkt[i],
							sila.kp.listaPkt[i + 1], roboczyES.w1.pkt, roboczyES.w2.pkt, 3, true);
					} else {
						pktPrzec = LC_CDM.CDM.PunktPrzecieciaDwochOdcinkow(sila.kp.listaPkt[i],
							sila.kp.listaPkt[i + 1], roboczyES.w1.pkt, roboczyES.w4.pkt, 3, true);
					}

					// A null result means no crossing on that segment.
					if (pktPrzec != null) roboczaKPkt.Add(pktPrzec);

					if (czyRow) {
						pktPrzec = LC_CDM.CDM.PunktPrzecieciaDwochOdcinkow(sila.kp.listaPkt[i],
							sila.kp.listaPkt[i + 1], roboczyES.w3.pkt, roboczyES.w4.pkt, 3, true);
					} else {
						pktPrzec = LC_CDM.CDM.PunktPrzecieciaDwochOdcinkow(sila.kp.listaPkt[i],
							sila.kp.listaPkt[i + 1], roboczyES.w2.pkt, roboczyES.w3.pkt, 3, true);
					}

					if (pktPrzec != null) roboczaKPkt.Add(pktPrzec);
				}
				// The points are collected in walk order, not around the polygon, so a
				// self-crossing result is rebuilt into a valid polygon.
				if (CDM.IsPolygonSelfCrossing(roboczaKPkt)) roboczaKPkt = LC_CDM.CDM.MakeCorrectPolygonFromSelfIntersecting(roboczaKPkt);
				dane = new DaneES {Es = roboczyES, wezly = roboczyES.listaWezlow};
				WyznaczIPrzylozCzescObcPowDoWezlowES(roboczaKPkt, sila, dane, ref warKontrolna);
			}
			// Removes the temporary closing point.
			sila.kp.listaPkt.RemoveAt(sila.kp.Count - 1);
		}

		/// <summary>
		/// Slope dy / |dx|, so a target to the left gives the same value as its mirror on the
		/// right. For example, (0,0) to (2,1) and to (-2,1) both give 0.5. Vertical gives ±100000.
		/// </summary>
		private double DajTan(CDMPunkt p1, CDMPunkt p2) {
			double xx = p2.X - p1.X;
			double yy = p2.Y - p1.Y;
			if (xx != 0) {
				return yy / (Math.Abs(xx));
			} else {
				// Zero dx and zero dy give -100000.
				if (yy > 0) return 100000;
				else return -100000;
			}
		}

		/// <summary>
		/// Passes when the obtained value lies within dopProcRoznicy percent of the expected one;
		/// otherwise it shows a message box with the obtained value as a percentage of the
		/// expected. The band uses the absolute value, so negatives work. For example, -30 at 1%
		/// accepts -30.3 to -29.7.
		/// </summary>
		private void SprawdzCzyRozlozonoPoprawnie(double wartoscSpodziewana, double wartoscUzyskana, double dopProcRoznicy) {
			// An expected value of 0 gives an empty band, so only exactly 0 passes, and the
			// percentage then divides by zero.
			double war_szkodaowe = Math.Abs(dopProcRoznicy / 100 * wartoscSpodziewana);
			double x = wartoscSpodziewana - war_szkodaowe;
			double y = wartoscSpodziewana + war_szkodaowe;
			bool czyPrawidlowo = false;
			if (wartoscUzyskana >= x && wartoscUzyskana <= y) {
				czyPrawidlowo = true;
			}
			if (czyPrawidlowo == false) {
				// The percentage is rounded to one decimal.
				double procent = Math.Round(wartoscUzyskana / wartoscSpodziewana * 100, 1);
				MessageBox.Show("Coś żem spinkolił! " +
					"Wejrzyj synek na rozłożenie sił." +
					"\nWartość uzyskana stanowi " + Convert.ToString(procent) + "% wartości spodziewanej");
			}
		}
		/// <summary>
		/// Finds the first ES in the given list containing the point. The point is rounded to
		/// doklLiczbPoPrzecinku decimals, prefiltered by a box from the corner nodes, then tested
		/// against the outline. If none contains it, a new default ES is returned, never null.
		/// </summary>
		private ES ZnajdzESDlaPunktuNaPomoscie(double wspX, double wspY, List<ES> listaDoPrzeszukania) {
			wspX = Math.Round(wspX, doklLiczbPoPrzecinku);
			wspY = Math.Round(wspY, doklLiczbPoPrzecinku);
			ES elementZawierajacySiłę = new ES();
			// The box assumes w1 and w2 are on the low X side, w3 and w4 on the high X side, w1
			// and w4 on the low Y side, and w2 and w3 on the high Y side.
			List<ES> drzewoElementowKtoreMajaCosWspolnegoZel1 = listaDoPrzeszukania.FindAll(a => wspX >= Math.Round(Math.Min(a.w1.pkt.X, a.w2.pkt.X), doklLiczbPoPrzecinku) && wspX <= Math.Round(Math.Max(a.w3.pkt.X, a.w4.pkt.X), doklLiczbPoPrzecinku)
			&& wspY >= Math.Round(Math.Min(a.w1.pkt.Y, a.w4.pkt.Y), doklLiczbPoPrzecinku) && wspY <= Math.Round(Math.Max(a.w2.pkt.Y, a.w3.pkt.Y), doklLiczbPoPrzecinku));

			CDMPunkt punkt = new CDMPunkt(wspX, wspY);
			// A point on a shared edge passes for several ES; the first in list order wins.
			foreach (ES e in drzewoElementowKtoreMajaCosWspolnegoZel1) {
				bool przeszloInneWarunki = false;
				if (CDM.CzyPunktLezyWewnatrzPoligonu(e.punkty, punkt, 3, ref przeszloInneWarunki)) {
					elementZawierajacySiłę = e;
					break;
				}
			}
			// Callers use row, col, ID and nodes of the result directly.
			return elementZawierajacySiłę;
		}

		/// <summary>
		/// Metoda usuwa sily punktowe, które zostały podzielone na sily działające powierzchniowo na wezly, z listy.
		/// nie zostaną wysłane do solvera dzięki temu
		/// </summary>
		private void UsunSilyPowierzchnioweWstawPoWspolrzZlistyPoIchPrzypisaniuDoWezlowES() {
			// Removes every surface load regardless of type, walking backwards.
			for (int i = KolObciazen.Count_P - 1; i > -1; i--) {
				SilaPowierzchniowa siła = KolObciazen.listaSilPowierzchniowych[i];
				this.KolObciazen.Remove(siła);
			}
		}
		/// <summary>
		/// Metoda usuwa sily rozlozone lniowo, które zostały podzielone na sily działające w wezlach ES, z listy. nie zostaną wysłane do solvera dzięki temu
		/// </summary>
		private void UsunSilyRozlozLinioweWstawPoWspolrzZlistyPoIchPrzypisaniuDoWezlowES() {
			// Removes only poWspolrz line loads; bar and beam loads stay.
			for (int i = KolObciazen.Count_R - 1; i > -1; i--) {
				SilaRozlozona siła = KolObciazen.listaSilRozlozonych[i];
				if (siła.typ == TypSily.poWspolrz) {
					this.KolObciazen.Remove(siła);
				}
			}
		}

		//==============================================
		#region Metody dodajace rozne obciazenia do kolekcji KolObciążen

		/// <summary>
		/// Metoda dodająca siłę skupioną przypisaną do konkretnego węzła
		/// </summary>
		/// <param name="X">wartość X</param>
		/// <param name="Y">wartość Y</param>
		/// <param name="Z">wartość Z</param>
		/// <param name="IDwezla">identyfikator wezła</param>
		public void DodajSileSkupionaDoWezla(double X, double Y, double Z, int IDwezla, int NRwezla = -1) {
			// Stores a nodal force; the number, when given, is resolved to an ID during
			// verification.
			SilaSkupiona siła = new SilaSkupiona(X, Y, Z, IDwezla, NRwezla);
			KolObciazen.listaSilSkupionych.Add(siła);
		}

		/// <summary>
		/// Metoda dodająca siłę skupioną przypisaną do konkretnego pręta - tu podajemy udział procentowy od początku pręta
		/// </summary>
		/// <param name="uklad">układ względem którego operujemy</param>
		/// <param name="X">wartość X</param>
		/// <param name="Y">wartość Y</param>
		/// <param name="Z">wartość Z</param>
		/// <param name="IDpreta">identyfikator pręta</param>
		/// <param name="XlokPreta">lokalizacja siły skupionej w pręcie (xLOK od początku pręta)</param>
		public void DodajSileSkupionaDoPreta(ObcUklad uklad, double X, double Y, double Z, int IDpreta, double XlokPreta, bool CzyWzgledny, int NRpreta = -1) {
			// XlokPreta is relative when CzyWzgledny is true, otherwise absolute from the bar's Wi
			// node.
			SilaSkupiona siła = new SilaSkupiona(uklad, X, Y, Z, IDpreta, XlokPreta, CzyWzgledny, NRpreta);
			KolObciazen.listaSilSkupionych.Add(siła);
		}

		/// <summary>
		/// Metoda odpowiada za dodawanie sły skupionej w układzie ucl - ta metoda jest niweluje błąd dzielenia sił skupionych pomiędzy pręty w prawo i lewo od
		/// miejjsca przyłożenia (używa stworzenia nowego typu silaskupiona)
		/// </summary>
		/// <param name="nrPretaBelki">Nr pręta belki do którego ma zostać przypisana siła</param>
		/// <param name="uklad">Uklad względem którego operujemy</param>
		/// <param name="X">wart X</param>
		/// <param name="Y">wart Y</param>
		/// <param name="Z">wart Z</param>
		/// <param name="XglobUstroju">Lokalizacja siły względem początku UCL</param>
		public void DodajSileSkupionaDoBelkiGlownej(int nrPretaBelki, ObcUklad uklad, double X, double Y, double Z, double XglobUstroju, bool czyMierzoneOdPoczUW) {
			// Nothing is added when no bar has that number.
			if (Kreator.KolPretowAll.listaPretow3D.Exists(a => a.Nr == nrPretaBelki)) {
				double przesuniecie;
				Wezel3D w1 = Kreator.KolPretowAll.Nr(nrPretaBelki).Wi;
				// Positions already measured from the start need no shift.
				if (czyMierzoneOdPoczUW == true) {
					przesuniecie = 0;
				} else if (this.UstrojPal != null && UstrojPal.fundPlate.fundAngle != 90) {
					// On a skewed plate (fundAngle not 90) the position is shifted by Y /
					// tan(angle). For example, 60° and Y = 3 shift it by about 1.732.
					przesuniecie = w1.pkt.Y / Math.Tan(UstrojPal.fundPlate.fundAngle * Math.PI / 180);
				} else {
					przesuniecie = 0;
				}
				// Stored as a pretowa_glob force by beam number, bound to a bar during
				// verification.
				SilaSkupiona siła = new SilaSkupiona(nrPretaBelki, uklad, X, Y, Z, XglobUstroju + przesuniecie);
				KolObciazen.listaSilSkupionych.Add(siła);
			}
		}

		/// <summary>
		/// Metoda dodająca siłę skupioną podając współrzędne
		/// </summary>
		/// <param name="wspX">współrzędna X</param>
		/// <param name="wspY">współrzędna Y</param>
		/// <param name="X">wartość X</param>
		/// <param name="Y">wartość Y</param>
		/// <param name="Z">wartość Z</param>		
		public void DodajSileSkupionaPoWspolrzednych(double wspX, double wspY, double X, double Y, double Z, bool zRozkladuMomentu = false) {
			// The flag zRozkladuMomentu marks forces generated from a moment; this method itself
			// does nothing else with it.
			SilaSkupiona siła = new SilaSkupiona(wspX, wspY, X, Y, Z, zRozkladuMomentu);
			KolObciazen.listaSilSkupionych.Add(siła);
		}
		/// <summary>
		/// True when the point lies inside the deck outline to three decimals.
		/// </summary>
		public bool czySilaSkupionaWObrebiePomostu(double wspx, double wspy) {
			bool czyPrzeszloINneWarunki = false;
			CDMPunkt sala = new CDMPunkt(wspx, wspy);
			return CDM.CzyPunktLezyWewnatrzPoligonu(this.Kreator._kolPunktowSkrajnychPomostu, sala, 3,
				ref czyPrzeszloINneWarunki);
		}
		/// <summary>
		/// Metoda dodająca siłę rozłożoną liniowo do konkretnego pręta (obciąża cały pręt)
		/// </summary>
		/// <param name="uklad">układ współrzędnycj sił</param>
		/// <param name="IDpreta">identyfikator pręta</param>
		/// <param name="qx">wartość w kN</param>
		/// <param name="qy">wartość w kN</param>
		/// <param name="qz">wartość w kN</param>
		public void DodajSileRozlozonaLiniowaDoCalegoPreta(ObcUklad uklad, bool czyRzutowane, double qx, double qy, double qz, int IDpreta, int NRpreta = -1) {
			// Whole-bar line load; the number, if given, is resolved during verification.
			SilaRozlozona siła = new SilaRozlozona(uklad, czyRzutowane, qx, qy, qz, IDpreta, NRpreta);
			KolObciazen.listaSilRozlozonych.Add(siła);
		}

		/// <summary>
		/// Metoda dodająca siłę rozłożoną liniowo do konkretnego pręta (obciąża część pręta)
		/// </summary>
		/// <param name="uklad">układ współrzędnych sił</param>
		/// <param name="IDpreta">identyfikator pręta</param>
		/// <param name="qx">wartość w kN</param>
		/// <param name="qy">wartość w kN</param>
		/// <param name="qz">wartość w kN</param>
		/// <param name="czyWzgledne">jeśli true to xlok_p i xlok_k oznaczają procent względnie od długości pręta</param>
		/// <param name="xlok_p">punkt xlok oznaczający początek działania obciążenia</param>
		/// <param name="xlok_k">punkt xlok oznaczający koniec działania obciążenia</param>
		public void DodajSileRozlozonaLiniowaDoCzesciPreta(ObcUklad uklad, bool czyRzutowane, double qx, double qy, double qz, int IDpreta, bool czyWzgledne, double xlok_p, double xlok_k, int NRpreta = -1) {
			// czyWzgledne chooses relative (0 to 1) or absolute positions; validation checks and
			// clamps them.
			SilaRozlozona siła = new SilaRozlozona(uklad, czyRzutowane, qx, qy, qz, IDpreta, czyWzgledne, xlok_p, xlok_k, NRpreta);
			KolObciazen.listaSilRozlozonych.Add(siła);
		}

		/// <summary>
		/// Metoda odpowiada za dodanie siły rozłożonej liniowo na konkretny pręt belki głównej. xGLob_x oznaczają odpowiednio 'początek' - dla lewego pręta
		/// oznacza to iż pret ma długość podstawową, w przeciwnym wypadku (prawy pret belki - xGlob_p oznacza albo odległość najlewszego punktu od początku
		/// UW lub względny (0-1) punkt od miejsca swojego oddalenia od początku UW - róznica
		/// xGlob_k oznacza albo bezwyględny punkt końca obciązenia, przy czym musi on wykraczać poza prawy pręt belki lub nie istnieć (zostanie obcięty), lub
		/// nie istnieć
		/// </summary>
		/// <param name="uklad"></param>
		/// <param name="qx"></param>
		/// <param name="qy"></param>
		/// <param name="qz"></param>
		/// <param name="nrPretaBelki">pret za pomoca którego można oszacować ktory tak naprawde pret belki głównej ma przyjąć siłę</param>
		/// <param name="xglob_p"></param>
		/// <param name="xglob_k"></param>
		/// <param name="czyWzgledne"></param>
		public void DodajSileRozlozonaLiniowaDoKonkretnejBelkiPodPop(ObcUklad uklad, bool czyRzutowane, double qx, double qy, double qz, int nrPretaBelki, double xglob_p, double xglob_k, bool czyWzgledne) {
			// Beam line load by beam bar number, split into per-bar pieces during verification.
			SilaRozlozona siła = new SilaRozlozona(uklad, czyRzutowane, qx, qy, qz, nrPretaBelki, xglob_p, xglob_k, czyWzgledne);
			KolObciazen.listaSilRozlozonych.Add(siła);
		}
		/// <summary>
		/// Metoda odpowiada za dodanie sił rozlozonych liniowych obcieazen poprzez podawanie wspolrzednych - obc jest liniowe - składowa kąt pozwala ustalic
		/// kat do poziomu wzgledem poziomu (XG)
		/// </summary>
		/// <param name="p_wspX"></param>
		/// <param name="p_wspY"></param>
		/// <param name="k_wspX"></param>
		/// <param name="k_wspY"></param>
		/// <param name="qx"></param>
		/// <param name="qy"></param>
		/// <param name="qz"></param>
		/// <param name="katX0Y">Składowa kątowa zewnętrznego linowego obciążenia. Na podstawie tego algorytm sam wyliczy wektory
		/// składowe wartości obciążenia</param>
		public void DodajSileRozlozonaLiniowaPoWspolrzednych(double p_wspX, double p_wspY, double k_wspX, double k_wspY,
			double qx, double qy, double qz, double katX0Y) {
			// Coordinate line load; katX0Y rotates its qx and qy when it is distributed.
			SilaRozlozona siła = new SilaRozlozona(p_wspX, p_wspY, k_wspX, k_wspY, qx, qy, qz, katX0Y);
			KolObciazen.listaSilRozlozonych.Add(siła);
		}

		/// <summary>
		/// Approximates a distributed moment by equal point moments spaced about przyblizonyRozstaw
		/// apart along the beam.
		/// </summary>
		public void DodajMomentRozlozonyLiniowyDoKonkretnejBelkiPod(int nrPretaBelki, ObcUklad uklad,
			double Mx, double My, double Mz, double XglobPoczObc, double Lobc, double przyblizonyRozstaw=1) {
			double podzial;
			// Point count is the rounded span count plus one, so both ends get a moment. For
			// example, Lobc = 6 with spacing 1 gives 7.
			if (przyblizonyRozstaw > 0)
				podzial = Math.Round(Lobc / przyblizonyRozstaw, 0) + 1;
			else podzial = 0;
			if (podzial > 0) {
				// With a single point the spacing is 0.
				double odl = podzial > 1 ? Lobc / (podzial - 1) : 0;
				double d2 = XglobPoczObc;
				// Each share is rounded to two decimals, so the sum can differ slightly from the
				// total.
				double Mx2 = Math.Round(Mx / podzial, 2);
				double My2 = Math.Round(My / podzial, 2);
				double Mz2 = Math.Round(Mz / podzial, 2);
				// Positions run from XglobPoczObc in steps of odl; each becomes a pretowa_glob
				// moment.
				for (int j = 0; j < podzial; j++) {
					MomentSkupiony mom = new MomentSkupiony(nrPretaBelki, uklad, Mx2, My2, Mz2, d2);
					KolObciazen.listaMomentowSkupionych.Add(mom);
					d2 = d2 + odl;
				}
			}
		}

		/// <summary>
		/// Spreads a moment over a bar: with one division the whole moment goes to the bar's Wj
		/// node, otherwise podzial equal shares go at relative positions.
		/// </summary>
		public void DodajMomentRozlozonyLiniowyDoPreta(double Mx, double My, double Mz, Pret3D pret, int podzial) {
			if (podzial > 0) {
				// podzial 0 or below adds nothing.
				if (podzial == 1) {
					MomentSkupiony mom = new MomentSkupiony(Mx, My, Mz, pret.Wj.ID, -1); // -1 oznacza ze wartosci initial nie sa nadplisywane przez te wartosc
					KolObciazen.listaMomentowSkupionych.Add(mom);
				} else {
					// Positions start at 1/podzial and end at 1. For example, 4 gives 0.25, 0.5,
					// 0.75, 1.
					double odl = 1.0 / podzial;
					double Mx2 = Math.Round(Mx / podzial, 2);
					double My2 = Math.Round(My / podzial, 2);
					double Mz2 = Math.Round(Mz / podzial, 2);
					for (int j = 0; j < podzial; j++) {
						// Relative, glob-oriented bar moments on the given bar.
						MomentSkupiony mom = new MomentSkupiony(ObcUklad.glob, Mx2, My2, Mz2, pret.ID, odl, true);
						KolObciazen.listaMomentowSkupionych.Add(mom);
						// Rounded to five decimals so the last position reaches 1 exactly.
						odl = Math.Round(odl + (1.0 / (double)podzial), 5);
					}
				}
			}
		}

		/// <summary>
		/// Nodal moment; the number, when given, is resolved during verification.
		/// </summary>
		public void DodajMomentSkupionyDoWezla(double Mx, double My, double Mz, int IDwezla, int NRwezla = -1) {
			MomentSkupiony mom = new MomentSkupiony(Mx, My, Mz, IDwezla, NRwezla);
			KolObciazen.listaMomentowSkupionych.Add(mom);
		}

		//=======================
		public void DodajMomentSkupionyNaPowierzchniWFormieSilSkupionych(double wspX, double wspY, Skladowa os, double katObrotu, double M,
			double Hprost, double Bprost, int nH, int nB) {
			// Represents a moment about X or Y as pairs of opposite vertical point forces over a
			// Hprost by Bprost rectangle, optionally rotated. Z moments add nothing.
			if (os != Skladowa.Z) {
				CDMPunkt srodek = new CDMPunkt(wspX, wspY);
				// Each of the nB lines carries M / nB. Zero nB or zero M adds nothing.
				double ilemomentPrzypadaWZewnetrzneSily = nB != 0 ? M / nB : 0;
				if (ilemomentPrzypadaWZewnetrzneSily == 0) return;
				// Pairs sit at ±d, ±2d, … ±nH·d from the centre line, with d = Hprost / 2 / nH.
				double polowaHprost = 0.5 * Hprost;
				double polowaIlemomentPrzypadaWZewnetrzneSily = 0.5 * ilemomentPrzypadaWZewnetrzneSily;
				// nH must be positive.
				double odlegloscPrzyzoZew = polowaHprost / nH;
				List<double> lamdaZewn = new List<double>();
				double sumaMiedzygalamada = 0;
				double odlegloscPrzyzoZewDoLambdyI = odlegloscPrzyzoZew;

				// Force in pair i grows with lambda = (i+1) / nH, and the sum of distance times
				// lambda normalises the forces.
				for (int i = 0; i < nH; i++) {
					double lambda = (double)(i + 1) / (double)nH;
					double MiZewnetrzne = odlegloscPrzyzoZewDoLambdyI * lambda;
					lamdaZewn.Add(lambda);
					sumaMiedzygalamada = sumaMiedzygalamada + MiZewnetrzne;
					odlegloscPrzyzoZewDoLambdyI = odlegloscPrzyzoZewDoLambdyI + odlegloscPrzyzoZew;
				}

				// Pair i gives a moment Mi·2(i+1)d, and summing over the pairs yields exactly M /
				// nB per line. For example, nH = 1, Hprost = 2 and nB = 1 give ±M/2 at ±1.
				double ilemomentPrzypadaWZewnetrzneSilyIlambda = polowaIlemomentPrzypadaWZewnetrzneSily / sumaMiedzygalamada;
				// Lines are spaced evenly across Bprost; a single line sits on the centre.
				double odl = nB == 1 ? 0 : Bprost / (double)(nB - 1);
				double wspYwykorzCalCzas = 0;
				double wspXwykorzCalCzas = 0;
				// Start offsets one step either side of the centre, growing outwards each pair.
				double wspYjednorazowo = wspY + odlegloscPrzyzoZew;
				double wspYjednorazowo2 = wspY - odlegloscPrzyzoZew;
				double wspXjednorazowo = wspX + odlegloscPrzyzoZew;
				double wspXjednorazowo2 = wspX - odlegloscPrzyzoZew;
				// Each pair value is rounded to two decimals.
				for (int i = 0; i < nH; i++) {
					double Mi = Math.Round(ilemomentPrzypadaWZewnetrzneSilyIlambda * lamdaZewn[i], 2);
					// For X the pairs are offset in Y and the lines run along X; the Y case swaps
					// these and reverses the sign.
					if (os == Skladowa.X) {
						// Lines start at half the width before the centre when there is more than
						// one.
						wspYwykorzCalCzas = nB > 1 ? wspX - 0.5 * Bprost : wspX;
						for (int varB = 0; varB < nB; varB++) {
							CDMPunkt pktCalc = new CDMPunkt(wspYwykorzCalCzas, wspYjednorazowo);
							CDMPunkt pktCalc2 = new CDMPunkt(wspYwykorzCalCzas, wspYjednorazowo2);
							// A non-zero angle rotates both points about the centre.
							if (katObrotu != 0) {
								pktCalc = pktCalc.Rotacja(srodek, katObrotu);
								pktCalc2 = pktCalc2.Rotacja(srodek, katObrotu);
							}
							// The forces are stored as coordinate forces with zRozkladuMomentu
							// set, then split onto ES nodes during verification.
							this.DodajSileSkupionaPoWspolrzednych(pktCalc.X, pktCalc.Y, 0, 0, Mi, true);
							this.DodajSileSkupionaPoWspolrzednych(pktCalc2.X, pktCalc2.Y, 0, 0, -Mi, true);
							wspYwykorzCalCzas = wspYwykorzCalCzas + odl;
						}
						wspYjednorazowo = wspYjednorazowo + odlegloscPrzyzoZew;
						wspYjednorazowo2 = wspYjednorazowo2 - odlegloscPrzyzoZew;
					} else {
						// Y case: the pairs are offset in X and the lines run along Y.
						wspXwykorzCalCzas = nB > 1 ? wspY - 0.5 * Bprost : wspY;
						for (int varB = 0; varB < nB; varB++) {
							CDMPunkt pktCalc = new CDMPunkt(wspXjednorazowo, wspXwykorzCalCzas);
							CDMPunkt pktCalc2 = new CDMPunkt(wspXjednorazowo2, wspXwykorzCalCzas);
							if (katObrotu != 0) {
								pktCalc = pktCalc.Rotacja(srodek, katObrotu);
								pktCalc2 = pktCalc2.Rotacja(srodek, katObrotu);
							}
							// The signs are reversed relative to the X case.
							this.DodajSileSkupionaPoWspolrzednych(pktCalc.X, pktCalc.Y, 0, 0, -Mi, true);
							this.DodajSileSkupionaPoWspolrzednych(pktCalc2.X, pktCalc2.Y, 0, 0, Mi, true);
							wspXwykorzCalCzas = wspXwykorzCalCzas + odl;
						}
						wspXjednorazowo = wspXjednorazowo + odlegloscPrzyzoZew;
						wspXjednorazowo2 = wspXjednorazowo2 - odlegloscPrzyzoZew;
					}
				}
			}
		}
		/// <summary>
		/// Stores a four-corner surface load with its corners rounded to three decimals. This
		/// matches the three-decimal tests used when the load is split.
		/// </summary>
		public void DodajSilePowierzchniowaPoWspolrzednych(CDMPunkt pLD, CDMPunkt pLG, CDMPunkt pPG, CDMPunkt pPD,
			double qx, double qy, double qz, double maxWymES = 0) {
			// Only the corner values are rounded; qx, qy and qz are kept as given.
			const int occpp = 3;
			CDMPunkt sila_pLD = new CDMPunkt(Math.Round(pLD.X, occpp), Math.Round(pLD.Y, occpp));
			CDMPunkt sila_pLG = new CDMPunkt(Math.Round(pLG.X, occpp), Math.Round(pLG.Y, occpp));
			CDMPunkt sila_pPG = new CDMPunkt(Math.Round(pPG.X, occpp), Math.Round(pPG.Y, occpp));
			CDMPunkt sila_pPD = new CDMPunkt(Math.Round(pPD.X, occpp), Math.Round(pPD.Y, occpp));
			// A maxWymES of 0 selects the ES-group split, and a non-zero value selects the grid
			// split.
			SilaPowierzchniowa siła = new SilaPowierzchniowa(sila_pLD, sila_pLG, sila_pPG, sila_pPD, qx, qy, qz, maxWymES);
			KolObciazen.listaSilPowierzchniowych.Add(siła);
		}

		/// <summary>
		/// Builds the load from its pLD corner, dl, szer and katDeg; validation rejects
		/// non-positive dl or szer unless katDeg is 10000.
		/// </summary>
		public void DodajSilePowierzchniowaPoDlugosciach(CDMPunkt pLD, double dl, double szer, double katDeg, double qx,
			double qy, double qz, double maxWymES = 0) {
			SilaPowierzchniowa siła = new SilaPowierzchniowa(pLD, dl, szer, katDeg, qx, qy, qz, maxWymES);
			KolObciazen.listaSilPowierzchniowych.Add(siła);
		}

		// metoda dodaje osiadanie danej podpory
		public void DodajOsiadaniePojedynczejPodpory(Podpora podpora,
			double z, double y = 0, double x = 0) {
			// Validation drops a settlement whose id_wezla_podp is -1.
			Osiadanie osid = new Osiadanie(podpora, z, y, x);
			KolObciazen.Add(osid);
		}

		// metoda dodaje temperaturę do konktretnego pręta
		public void DodajTemperatureDoKonkretnegoPreta(int IDpreta, double dTX, double dTY, double dTZ, int NRpreta = -1) {
			// Validation drops a temperature whose bar ID does not exist.
			Temperatura temp = new Temperatura(IDpreta, dTX, dTY, dTZ, NRpreta);
			KolObciazen.listaTemperatur.Add(temp);
		}

		//==============
		#endregion
		// prywatna klasa pomocnicza dla metody ZamienSilePowierzchniowaNaSiatkeSilSkupionych
		private class KrawedzPozObcPow {
			/// <summary>
			/// One cross line of the surface grid, from p1 on one side to p2 on the other. Its
			/// points are filled in ZamienSilePowierzchniowaNaSiatkeSilSkupionych.
			/// </summary>
			public KrawedzPozObcPow(CDMPunkt p1, CDMPunkt p2) {
				this.p1 = p1;
				this.p2 = p2;
			}
			/// <summary>
			/// p1 and p2 are used to compute the inner crossings; the patch corners come from
			/// punktyPrzeciecia.
			/// </summary>
			internal CDMPunkt p1 { get; set; }
			internal CDMPunkt p2 { get; set; }
			//pozostałe parametry do obliczen - nie trzeba ich dawac w konstruktorze
			internal CDMKolekcjaPunktow punktyPrzeciecia;
		}
	}




}
