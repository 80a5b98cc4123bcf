/*
 * Defines the object tree that XmlSerializer reads and writes for one saved project, rooted at
 * BAdane under the element BestAbut. The root has two branches. GEOMETRIA groups the KORPUSY value
 * sets for KORPUS_A, KORPUS_B and KORPUS_C together with the matching RZUT_Z_GORY data.
 * RUSZT_PALOWY holds the pile rows. Every nested object and list is created by a property
 * initializer, so a new BAdane, or one read from a file that lacks a branch, still has non-null
 * children whose numbers are zero. The XmlElement attributes fix the element names, so renaming a
 * property that has one leaves the file format unchanged.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RusztPalowy
{
    #region GEOMETRIA KORPUSÓW

    #region KORPUSY OBCIĄŻENIOWE

    /// <summary>
    /// Files store the short names k0–k9 and f1–f5; the TB_kA_ property names never appear in the
    /// XML.
    /// </summary>
    public class KorpusA_Dane
    {
        [XmlElement("k0")] public double TB_kA_k0 { get; set; }
        [XmlElement("k1")] public double TB_kA_k1 { get; set; }
        [XmlElement("k2")] public double TB_kA_k2 { get; set; }
        [XmlElement("k3")] public double TB_kA_k3 { get; set; }
        [XmlElement("k4")] public double TB_kA_k4 { get; set; }
        [XmlElement("k5")] public double TB_kA_k5 { get; set; }
        [XmlElement("k6")] public double TB_kA_k6 { get; set; }
        [XmlElement("k7")] public double TB_kA_k7 { get; set; }
        [XmlElement("k8")] public double TB_kA_k8 { get; set; }
        [XmlElement("k9")] public double TB_kA_k9 { get; set; }

        [XmlElement("f1")] public double TB_kA_f1 { get; set; }
        [XmlElement("f2")] public double TB_kA_f2 { get; set; }
        [XmlElement("f3")] public double TB_kA_f3 { get; set; }
        [XmlElement("f4")] public double TB_kA_f4 { get; set; }
        [XmlElement("f5")] public double TB_kA_f5 { get; set; }
    }

    /// <summary>
    /// There are no k4, k8 or k9 members here, so such elements inside KORPUS_B are not read; by
    /// default XmlSerializer skips unknown elements rather than failing.
    /// </summary>
    public class KorpusB_Dane
    {
        [XmlElement("k0")] public double TB_kB_k0 { get; set; }
        [XmlElement("k1")] public double TB_kB_k1 { get; set; }
        [XmlElement("k2")] public double TB_kB_k2 { get; set; }
        [XmlElement("k3")] public double TB_kB_k3 { get; set; }
        [XmlElement("k5")] public double TB_kB_k5 { get; set; }
        [XmlElement("k6")] public double TB_kB_k6 { get; set; }
        [XmlElement("k7")] public double TB_kB_k7 { get; set; }

        [XmlElement("f1")] public double TB_kB_f1 { get; set; }
        [XmlElement("f2")] public double TB_kB_f2 { get; set; }
        [XmlElement("f3")] public double TB_kB_f3 { get; set; }
        [XmlElement("f4")] public double TB_kB_f4 { get; set; }
        [XmlElement("f5")] public double TB_kB_f5 { get; set; }
    }

    #endregion

    #region KORPUS GŁÓWNY

    /// <summary>
    /// Carries k0–k11, k13 and k14 but no k12; reusing the same short names as the other sets is
    /// fine because each class maps only its own element.
    /// </summary>
    public class KorpusC_Dane
    {
        [XmlElement("k0")] public double TB_kC_k0 { get; set; }
        [XmlElement("k1")] public double TB_kC_k1 { get; set; }
        [XmlElement("k2")] public double TB_kC_k2 { get; set; }
        [XmlElement("k3")] public double TB_kC_k3 { get; set; }
        [XmlElement("k4")] public double TB_kC_k4 { get; set; }
        [XmlElement("k5")] public double TB_kC_k5 { get; set; }
        [XmlElement("k6")] public double TB_kC_k6 { get; set; }
        [XmlElement("k7")] public double TB_kC_k7 { get; set; }
        [XmlElement("k8")] public double TB_kC_k8 { get; set; }
        [XmlElement("k9")] public double TB_kC_k9 { get; set; }
        [XmlElement("k10")] public double TB_kC_k10 { get; set; }
        [XmlElement("k11")] public double TB_kC_k11 { get; set; }
        [XmlElement("k13")] public double TB_kC_k13 { get; set; }
        [XmlElement("k14")] public double TB_kC_k14 { get; set; }

        [XmlElement("f1")] public double TB_kC_f1 { get; set; }
        [XmlElement("f2")] public double TB_kC_f2 { get; set; }
        [XmlElement("f3")] public double TB_kC_f3 { get; set; }
        [XmlElement("f4")] public double TB_kC_f4 { get; set; }
        [XmlElement("f5")] public double TB_kC_f5 { get; set; }
    }

    #endregion

    /// <summary>
    /// Each value set starts as an empty instance, so callers can write Korp.KorpA.TB_kA_k0 without
    /// null checks.
    /// </summary>
    public class Korpusy_Dane
    {
        [XmlElement("KORPUS_A")] public KorpusA_Dane KorpA { get; set; } = new KorpusA_Dane();
        [XmlElement("KORPUS_B")] public KorpusB_Dane KorpB { get; set; } = new KorpusB_Dane();
        [XmlElement("KORPUS_C")] public KorpusC_Dane KorpC { get; set; } = new KorpusC_Dane();

        /// <summary>
        /// Without an XmlElement attribute it is written under its own name TypKorpusu; a null
        /// string is left out on writing and stays null on reading.
        /// </summary>
        public string TypKorpusu { get; set; }
    }

    public class Rzut_KorpA_Dane
    {
        [XmlElement("Lk")] public double TB_rzA_Lk { get; set; }
        [XmlElement("odsL")] public double TB_rzA_odsL { get; set; }
        [XmlElement("odsP")] public double TB_rzA_odsP { get; set; }
        [XmlElement("alfa")] public double TB_rzA_alfa { get; set; }
        /// <summary>
        /// The enum is written as the text of its member name, so renaming a member makes files
        /// that hold the old name fail to load.
        /// </summary>
        [XmlElement("typFundA")] public TypFundamentu typFundA { get; set; }
        [XmlElement("fcL")] public double TB_rzA_fcL { get; set; }
        [XmlElement("LcL")] public double TB_rzA_LcL { get; set; }
        [XmlElement("fcP")] public double TB_rzA_fcP { get; set; }
        [XmlElement("LcP")] public double TB_rzA_LcP { get; set; }
    }

    public class Rzut_KorpB_Dane
    {
        [XmlElement("Lk")] public double TB_rzB_Lk { get; set; }
        [XmlElement("odsL")] public double TB_rzB_odsL { get; set; }
        [XmlElement("odsP")] public double TB_rzB_odsP { get; set; }
        [XmlElement("alfa")] public double TB_rzB_alfa { get; set; }
        [XmlElement("typFundB")] public TypFundamentu typFundB { get; set; }
        [XmlElement("fcL")] public double TB_rzB_fcL { get; set; }
        [XmlElement("LcL")] public double TB_rzB_LcL { get; set; }
        [XmlElement("fcP")] public double TB_rzB_fcP { get; set; }
        [XmlElement("LcP")] public double TB_rzB_LcP { get; set; }
    }

    /// <summary>
    /// Unlike the A and B classes it has no odsL, odsP, fcL, LcL, fcP or LcP values, and it adds
    /// Lf, ns, Ss and bs.
    /// </summary>
    public class Rzut_KorpC_Dane
    {
        [XmlElement("Lk")] public double TB_rzC_Lk { get; set; }
        [XmlElement("Lf")] public double TB_rzC_Lf { get; set; }
        [XmlElement("alfa")] public double TB_rzC_alfa { get; set; }
        [XmlElement("ns")] public double TB_rzC_ns { get; set; }
        [XmlElement("Ss")] public double TB_rzC_Ss { get; set; }
        [XmlElement("bs")] public double TB_rzC_bs { get; set; }
        [XmlElement("typFundC")] public TypFundamentu typFundC { get; set; }
    }

    public class RzutZGory_Dane
    {
        [XmlElement("RZUT_Z_GORY_KORP_A")] public Rzut_KorpA_Dane RzutKorpA { get; set; } = new Rzut_KorpA_Dane();
        [XmlElement("RZUT_Z_GORY_KORP_B")] public Rzut_KorpB_Dane RzutKorpB { get; set; } = new Rzut_KorpB_Dane();
        [XmlElement("RZUT_Z_GORY_KORP_C")] public Rzut_KorpC_Dane RzutKorpC { get; set; } = new Rzut_KorpC_Dane();
    }

    public class Geometria_Dane
    {
        [XmlElement("KORPUSY")]
        public Korpusy_Dane Korp { get; set; } = new Korpusy_Dane();

        [XmlElement("RZUT_Z_GORY")]
        public RzutZGory_Dane Rzut { get; set; } = new RzutZGory_Dane();
    }

    #endregion GEOMETRIA KORPUSÓW

    #region RUSZT PALOWY

    /// <summary>
    /// nr and liczba are ints, so an XML value with a fractional part cannot be read into them; the
    /// four double members accept any number.
    /// </summary>
    public class RzadPali_Dane
    {
        [XmlElement("nrRzeduPali")] public int nr { get; set; }
        [XmlElement("odlOdGrnKraw")] public double A { get; set; }
        [XmlElement("odlOdLewKraw")] public double BL { get; set; }
        [XmlElement("fiPala")] public double fi { get; set; }
        [XmlElement("rozstawPali")] public double S { get; set; }
        [XmlElement("liczPaliWRzedzie")] public int liczba { get; set; }
    }

    public class ZapisaneRzedyPali_Dane
    {
        /// <summary>
        /// Because XmlElement sits on a list, each row is written as a RZAD_PALI element directly
        /// inside its layout element, with no extra wrapper.
        /// </summary>
        [XmlElement("RZAD_PALI")] public List<RzadPali_Dane> zapisaneRzedyPali { get; set; } = new List<RzadPali_Dane> { };
    }

    public class RusztPalowy_Dane
    {
        [XmlElement("SREDNICA_PALI")] public double SrednicaPali { get; set; }

        /// <summary>
        /// Each row of the current grid becomes its own RZAD_PALI_GRID element directly under
        /// RUSZT_PALOWY; an empty list writes nothing and reads back empty.
        /// </summary>
        [XmlElement("RZAD_PALI_GRID")] public List<RzadPali_Dane> UkladPali { get; set; } = new List<RzadPali_Dane> { };

        /// <summary>
        /// One ZAPISANE_UKLADY_PALI element per saved layout, each with its own rows. Rows shared
        /// by reference between UkladPali and a saved layout would show each other's edits.
        /// </summary>
        [XmlElement("ZAPISANE_UKLADY_PALI")] public List<ZapisaneRzedyPali_Dane> zapisaneUkladyPali { get; set; } = new List<ZapisaneRzedyPali_Dane> { };
    }

    #endregion RUSZT PALOWY

    #region KONTENER GŁÓWNY

    /// <summary>
    /// XmlSerializer throws when the document's root element has a name other than BestAbut.
    /// </summary>
    [XmlRoot("BestAbut")]
    public class BAdane
    {
        [XmlElement("GEOMETRIA")] public Geometria_Dane Geometria { get; set; } = new Geometria_Dane();

        [XmlElement("RUSZT_PALOWY")] public RusztPalowy_Dane RusztPalowy { get; set; } = new RusztPalowy_Dane();
    }

    #endregion KONTENER GŁÓWNY
}
