/*
 * Describes one vertex with string values written as the unit, x, y, z and bulge attributes of its
 * element. Values are stored and written exactly as given, with no parsing or unit conversion, and
 * any value left null is omitted from the XML.
 */
using System.Xml.Serialization;

namespace Fi2NG.Fi2NGClasses
{
    public class Fi2NGVertex
    {
        private string _Unit;
        private string _X;
        private string _Y;
        private string _Z;
        private string _Bulge;

        [XmlAttribute("unit")]
        public string Unit
        {
            get { return _Unit; }
            set { _Unit = value; }
        }

        [XmlAttribute("x")]
        public string X
        {
            get { return _X; }
            set { _X = value; }
        }

        [XmlAttribute("y")]
        public string Y
        {
            get { return _Y; }
            set { _Y = value; }
        }

        [XmlAttribute("z")]
        public string Z
        {
            get { return _Z; }
            set { _Z = value; }
        }

        [XmlAttribute("bulge")]
        public string Bulge
        {
            get { return _Bulge; }
            set { _Bulge = value; }
        }
    }
}
