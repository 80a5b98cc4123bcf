/*
 * Defines an object model that XmlSerializer can write and read: a root element Data holds a list
 * of Odwiert, each with a name and an untyped ArrayList of Warstwa records. Warstwa is a set of
 * plain get/set properties over private fields, and the only setter with a side effect is
 * CZYTARCIE, which also overwrites tn. Every class has a public parameterless constructor, which
 * XmlSerializer needs in order to create instances while reading.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;


namespace RusztPalowy
{
    [XmlRoot("Data")]
    public class BPdata
    {
        /// <summary>
        /// Because XmlElement is applied to a list, the serializer writes each item as its own
        /// Odwierty element directly under Data, with no wrapping element around the list.
        /// </summary>
        [XmlElement("Odwierty")]
        public List<Odwiert> odwierty;

        public BPdata()
        {
            // Created here so that a newly constructed or deserialized BPdata starts with a usable
            // list rather than null.
            this.odwierty = new List<Odwiert>();
        }

    }

    /// <summary>
    /// KolekcjaWarstw is an ArrayList of plain objects, so the serializer cannot infer the item
    /// type. XmlInclude registers Warstwa so that its instances in that list can be written and
    /// read back.
    /// </summary>
    [XmlInclude(typeof(Warstwa))]
    public class Odwiert
    {
        public string Nazwa { get; set; }
        /// <summary>
        /// The constructor does not initialize this field, so it is null until it is assigned or
        /// filled by deserialization.
        /// </summary>
        public KolekcjaWarstw _listaWarstwWOdw;

        public Odwiert()  {   }
    }

    public class KolekcjaWarstw : ArrayList
    {
        public KolekcjaWarstw() { }
    }

    public class Warstwa
    {
        //atrybuty grunt-----------------------------
        private string _nazwaGruntu;
        public string GRUNT
        {
            get { return this._nazwaGruntu; }
            set { this._nazwaGruntu = value; }
        }

        private double _ID;
        public double ID
        {
            get { return this._ID; }
            set { this._ID = value; }
        }

        private double _IL;
        public double IL
        {
            get { return this._IL; }
            set { this._IL = value; }
        }

        private double _ID_IL;
        public double ID_IL
        {
            get { return this._ID_IL; }
            set { this._ID_IL = value; }
        }
        //atrybuty wywoływane w zależności od typu odwiertu-------------------------------
        private double _miazszosc;
        public double Z
        {
            get { return this._miazszosc; }
            set { this._miazszosc = value; }
        }

        private double _wspMater;
        public double WSPMAT
        {
            get { return this._wspMater; }
            set { this._wspMater = value; }
        }

        private bool _czyNosna;
        public bool CZYNOSNA
        {
            get { return this._czyNosna; }
            set { this._czyNosna = value; }
        }

        private bool _czyTarcieNeg;
        public bool CZYTARCIE
        {
            get { return this._czyTarcieNeg; }
            set 
            {
                this._czyTarcieNeg = value;
                // Setting the flag also replaces tn with 10.0 when true or 0.0 when false, and any
                // earlier tn value is discarded. Only an assignment to tn made after this one
                // keeps its value.
                if (_czyTarcieNeg) this._tn = 10.0;
                else this._tn = 0.0;
            }
        }

        /// <summary>
        /// Read-only; it returns the stored flag czySPOISTYZapis.
        /// </summary>
        private bool _czySpoisty;
        /// <summary>
        /// XmlSerializer skips get-only properties, so this value is persisted only through
        /// czySPOISTYZapis.
        /// </summary>
        public bool CZYSPOISTY
        {
            get { return this._czySpoistyZapis; }
        }

        private bool _czySpoistyZapis;
        public bool czySPOISTYZapis
        {
            get { return this._czySpoistyZapis; }
            set { this._czySpoistyZapis = value; }
        }
        //atrybuty nowe---------------------------------------------------------
        private double _gama;
        public double gama
        {
            get { return this._gama; }
            set { this._gama = value; }
        }

        private double _gamaprim;
        public double gamaprim
        {
            get { return this._gamaprim; }
            set { this._gamaprim = value; }
        }

        private double _q_5m;
        public double q
        {
            get { return this._q; }
            set { this._q = value; }
        }

        private double _q;
        public double q_5m
        {
            get { return this._q_5m; }
            set { this._q_5m = value; }
        }

        private double _t;
        public double t
        {
            get { return this._t; }
            set { this._t = value; }
        }

        private double _tn;
        public double tn
        {
            get { return this._tn; }
            set { this._tn = value; }
        }

        private double _Sp;
        public double Sp
        {
            get { return this._Sp; }
            set { this._Sp = value; }
        }

        private double _Ss;
        public double Ss
        {
            get { return this._Ss; }
            set { this._Ss = value; }
        }

        private double _Sw;
        public double Sw
        {
            get { return this._Sw; }
            set { this._Sw = value; }
        }
    }

}
