/*
 * Holds a code and a value as strings, which XmlSerializer writes as fi2value_code and
 * fi2value_value child elements; either element is left out of the XML while its value is null.
 */
using System.Xml.Serialization;

namespace Fi2NG.Fi2NGClasses
{
    public class Fi2NGValue
    {
        private string fi2value_codeField;

        private string fi2value_valueField;

        [System.Xml.Serialization.XmlElement("fi2value_code")]
        public string Code
        {
            get
            {
                return this.fi2value_codeField;
            }
            set
            {
                this.fi2value_codeField = value;
            }
        }

        [System.Xml.Serialization.XmlElement("fi2value_value")]
        public string Value
        {
            get
            {
                return this.fi2value_valueField;
            }
            set
            {
                this.fi2value_valueField = value;
            }
        }
    }

}
