/*
 * Defines the object tree that XmlSerializer maps to and from a file whose root element is
 * BestAbut. BAdata holds four sections: information with a version string, geometry made of three
 * body blocks and three top-view blocks, the pile grid with its current and saved rows, and a list
 * of named combinations. Each nested object and list is created by its property initializer. A new
 * BAdata can therefore be filled and saved without null checks, and sections missing from a read
 * file keep these empty defaults. The XmlElement names, not the property names, form the file
 * format, so renaming a tag breaks reading older files.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

namespace RusztPalowy.BAkonektor
{
    /// <summary>
    /// XmlSerializer writes the member name as text, so renaming a member breaks files that hold
    /// the old name; Prostokatny, being value 0, is what an absent element yields.
    /// </summary>
    public enum TypFundamentu { Prostokatny, Ceowy}

    /// <summary>
    /// KorpusA_Dane, KorpusB_Dane and KorpusC_Dane use the same tags k0 to f5, so in the file they
    /// differ only by their parent element KORPUS_A, KORPUS_B or KORPUS_C.
    /// </summary>
    public class KorpusA_Dane
    {

        [XmlElement("k0")]
        public double TB_kA_k0 { get; set; }

        [XmlElement("k1")]
        public double TB_kA_k1 { get; set; }

        [XmlElement("f1")]
        public double TB_kA_f1 { get; set; }

        [XmlElement("f2")]
        public double TB_kA_f2 { get; set; }

        [XmlElement("f3")]
        public double TB_kA_f3 { get; set; }

        [XmlElement("f4")]
        public double TB_kA_f4 { get; set; }

        [XmlElement("f5")]
        public double TB_kA_f5 { get; set; }

    }

    public class KorpusB_Dane
    {

        [XmlElement("k0")]
        public double TB_kB_k0 { get; set; }

        [XmlElement("k1")]
        public double TB_kB_k1 { get; set; }

        [XmlElement("f1")]
        public double TB_kB_f1 { get; set; }

        [XmlElement("f2")]
        public double TB_kB_f2 { get; set; }

        [XmlElement("f3")]
        public double TB_kB_f3 { get; set; }

        [XmlElement("f4")]
        public double TB_kB_f4 { get; set; }

        [XmlElement("f5")]
        public double TB_kB_f5 { get; set; }

    }

    public class KorpusC_Dane
    {

        [XmlElement("k0")]
        public double TB_kC_k0 { get; set; }

        [XmlElement("k1")]
        public double TB_kC_k1 { get; set; }

        [XmlElement("f1")]
        public double TB_kC_f1 { get; set; }

        [XmlElement("f2")]
        public double TB_kC_f2 { get; set; }

        [XmlElement("f3")]
        public double TB_kC_f3 { get; set; }

        [XmlElement("f4")]
        public double TB_kC_f4 { get; set; }

        [XmlElement("f5")]
        public double TB_kC_f5 { get; set; }
    }

    public class Korpusy_Dane
    {

        /// <summary>
        /// With no XmlElement attribute the tag is the property name TypKorpusu, and a null value
        /// writes no element at all.
        /// </summary>
        public string TypKorpusu { get; set; }

        [XmlElement("KORPUS_A")]
        public KorpusA_Dane KorpA { get; set; } = new KorpusA_Dane();

        [XmlElement("KORPUS_B")]
        public KorpusB_Dane KorpB { get; set; } = new KorpusB_Dane();

        [XmlElement("KORPUS_C")]
        public KorpusC_Dane KorpC { get; set; } = new KorpusC_Dane();

    }


    /// <summary>
    /// Rzut_KorpA_Dane and Rzut_KorpB_Dane share every tag except the enum one, typFundA against
    /// typFundB, while Rzut_KorpC_Dane has its own set.
    /// </summary>
    public class Rzut_KorpA_Dane
    {
        //XmlElement: nazwy znaczników nie mogą zaczynaś się od liter xml
        [XmlElement("Lk")]
        public double TB_rzA_Lk { get; set; }

        [XmlElement("odsL")]
        public double TB_rzA_odsL { get; set; }

        [XmlElement("odsP")]
        public double TB_rzA_odsP { get; set; }

        [XmlElement("alfa")]
        public double TB_rzA_alfa { get; set; }

        [XmlElement("typFundA")]
        public TypFundamentu typFundA { get; set; }

        [XmlElement("fcL")]
        public double TB_rzA_fcL { get; set; }

        [XmlElement("LcL")]
        public double TB_rzA_LcL { get; set; }

        [XmlElement("fcP")]
        public double TB_rzA_fcP { get; set; }

        [XmlElement("LcP")]
        public double TB_rzA_LcP { get; set; }
    }

    public class Rzut_KorpB_Dane
    {
        [XmlElement("Lk")]
        public double TB_rzB_Lk { get; set; }

        [XmlElement("odsL")]
        public double TB_rzB_odsL { get; set; }

        [XmlElement("odsP")]
        public double TB_rzB_odsP { get; set; }

        [XmlElement("alfa")]
        public double TB_rzB_alfa { get; set; }

        [XmlElement("typFundB")]
        public TypFundamentu typFundB { get; set; }

        [XmlElement("fcL")]
        public double TB_rzB_fcL { get; set; }

        [XmlElement("LcL")]
        public double TB_rzB_LcL { get; set; }

        [XmlElement("fcP")]
        public double TB_rzB_fcP { get; set; }

        [XmlElement("LcP")]
        public double TB_rzB_LcP { get; set; }
    }

    public class Rzut_KorpC_Dane
    {
        [XmlElement("Lk")]
        public double TB_rzC_Lk { get; set; }

        [XmlElement("Lf")]
        public double TB_rzC_Lf { get; set; }

        [XmlElement("alfa")]
        public double TB_rzC_alfa { get; set; }

        [XmlElement("ns")]
        public double TB_rzC_ns { get; set; }

        [XmlElement("Ss")]
        public double TB_rzC_Ss { get; set; }

        [XmlElement("bs")]
        public double TB_rzC_bs { get; set; }

        [XmlElement("typFundC")]
        public TypFundamentu typFundC { get; set; }
    }

    public class RzutZGory_Dane
    {
        [XmlElement("RZUT_Z_GORY_KORP_A")]
        public Rzut_KorpA_Dane RzutKorpA { get; set; } = new Rzut_KorpA_Dane();

        [XmlElement("RZUT_Z_GORY_KORP_B")]
        public Rzut_KorpB_Dane RzutKorpB { get; set; } = new Rzut_KorpB_Dane();

        [XmlElement("RZUT_Z_GORY_KORP_C")]
        public Rzut_KorpC_Dane RzutKorpC { get; set; } = new Rzut_KorpC_Dane();
    }


    public class Geometria_Dane
    {
        [XmlElement("KORPUSY")]
        public Korpusy_Dane Korp { get; set; } = new Korpusy_Dane();

        [XmlElement("RZUT_Z_GORY")]
        public RzutZGory_Dane Rzut { get; set; } = new RzutZGory_Dane();
    }

    public class RzadPali_Dane
    {
        /// <summary>
        /// A non-numeric value in nrRzeduPali or liczPaliWRzedzie makes XmlSerializer throw while
        /// reading, since both map to int.
        /// </summary>
        [XmlElement("nrRzeduPali")]
        public int nr { get; set; }

        [XmlElement("odlOdGrnKraw")]
        public double A { get; set; }

        [XmlElement("odlOdLewKraw")]
        public double BL { get; set; }

        [XmlElement("fiPala")]
        public double fi { get; set; }

        [XmlElement("rozstawPali")]
        public double S { get; set; }

        [XmlElement("liczPaliWRzedzie")]
        public int liczba { get; set; }
    }

    public class ZapisaneRzedyPali_Dane
    {
        /// <summary>
        /// XmlElement on a list writes each item as its own RZAD_PALI element directly inside the
        /// parent, with no wrapper, and reading adds items to the list created here.
        /// </summary>
        [XmlElement("RZAD_PALI")]
        public List<RzadPali_Dane> zapisaneRzedyPali { get; set; } = new List<RzadPali_Dane>();
    }

    public class RusztPalowy_Dane
    {
        [XmlElement("SREDNICA_PALI")]
        public double SrednicaPali { get; set; }

        /// <summary>
        /// Each row becomes a separate RZAD_PALI_GRID element beside SREDNICA_PALI, for example
        /// three rows give three sibling RZAD_PALI_GRID elements.
        /// </summary>
        [XmlElement("RZAD_PALI_GRID")]
        public List<RzadPali_Dane> UkladPali { get; set; } = new List<RzadPali_Dane>();

        /// <summary>
        /// Each ZAPISANE_UKLADY_PALI element is one saved layout, itself holding a run of RZAD_PALI
        /// elements, so saved layouts nest two levels deep.
        /// </summary>
        [XmlElement("ZAPISANE_UKLADY_PALI")]
        public List<ZapisaneRzedyPali_Dane> zapisaneUkladyPali { get; set; } = new List<ZapisaneRzedyPali_Dane>();
    }

    public class Informacje_Dane
    {
        /// <summary>
        /// A null version string is left out of the written file, and reading such a file leaves it
        /// null.
        /// </summary>
        [XmlElement("WersjaPlikuZapisu")]
        public string WersjaPliku {get;set;}
    }


    /// <summary>
    /// XmlRootAttribute names the root element BestAbut, and XmlSerializer for this type rejects a
    /// file whose root element has any other name.
    /// </summary>
    [XmlRootAttribute("BestAbut")]
    public class BAdata
    {
        [XmlElement("INFORMACJE")]
        public Informacje_Dane Informacje { get; set; } = new Informacje_Dane();

        [XmlElement("GEOMETRIA")]
        public Geometria_Dane Geometria { get; set; } = new Geometria_Dane();

        [XmlElement("RUSZT_PALOWY")]
        public RusztPalowy_Dane RusztPalowy { get; set; } = new RusztPalowy_Dane();

        [XmlElement("KOMBINACJE")]
        public KombinacjeWyniki KombWyniki { get; set; } = new KombinacjeWyniki();
    }

    public class PojKomb_dane
    {
        [XmlElement("Nazwa")]
        public string nazwa { get; set; }

        [XmlElement("Fx")]
        public double Fx { get; set; }
        [XmlElement("Fy")]
        public double Fy { get; set; }
        [XmlElement("Fz")]
        public double Fz { get; set; }

        [XmlElement("Mx")]
        public double Mx { get; set; }
        [XmlElement("My")]
        public double My { get; set; }
    }

    public class KombinacjeWyniki
    {
        /// <summary>
        /// Each combination is one KOMBINACJA_OBL element inside KOMBINACJE, so an empty list
        /// writes an empty KOMBINACJE element.
        /// </summary>
        [XmlElement("KOMBINACJA_OBL")]
        public List<PojKomb_dane> wyniki { get; set; } = new List<PojKomb_dane>();

    }
}
