/*
 * Wraps a list of ids that XmlSerializer writes as repeated fi2_sysid elements; the constructor
 * starts the list empty rather than null.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Fi2NG.Fi2NGClasses;
using Fi2NG.Model.Classes;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fi2NG.Fi2NGClasses
{
    public class Fi2NGSysIdList
    {

        public Fi2NGSysIdList()
        {
            _Fi2NGSysIds = new List<Fi2NGId>();
        }

        private List<Fi2NGId> _Fi2NGSysIds;

        [XmlElement("fi2_sysid")]
        public List<Fi2NGId> Fi2NGSysIds
        {
            get { return _Fi2NGSysIds; }
            set { _Fi2NGSysIds = value; }
        }
    }

}
