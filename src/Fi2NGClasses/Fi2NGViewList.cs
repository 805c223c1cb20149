/*
 * Holds one property view object, written as the fi2propertyview_006 element; the constructor
 * creates it, so the element is present unless the property is set to null.
 */
using Autodesk.Revit.UI;
using Fi2NG.Model.Classes;
using System.Xml.Serialization;

namespace Fi2NG.Fi2NGClasses
{
    public class Fi2NGViewList
    {
        public Fi2NGViewList()
        {
            _Fi2NGPropertyView06 = new Fi2NGPropertyView06();
        }

        private Fi2NGPropertyView06 _Fi2NGPropertyView06;

        [XmlElement("fi2propertyview_006")]
        public Fi2NGPropertyView06 Fi2NGPropertyView06
        {
            get { return _Fi2NGPropertyView06; }
            set { _Fi2NGPropertyView06 = value; }
        }

    }
}
