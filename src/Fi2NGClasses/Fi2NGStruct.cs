/*
 * XML-serializable data holders for structure records, covering a system id list, a structure with
 * its id attribute, id lists, name and usage, a pairing of a structure id with a floor item, and a
 * list of structures. XmlSerializer maps each property to the element or attribute name in its
 * attribute.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fi2NG.Fi2NGClasses
{
    public class Fi2NGStructSysIdList
    {
        public Fi2NGStructSysIdList()
        {
            // The list is created here so callers can add entries without creating it first.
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

    /// <summary>
    /// Fields start as null, and XmlSerializer leaves out any element whose property is still null.
    /// </summary>
    public class Fi2NGStructure
    {
        private Fi2NGIdList _Fi2NGIdList;
        private Fi2NGStructSysIdList _Fi2NGStructSysIdList;
        private string _Fi2NGStruct_Name;
        private string _Fi2NGStruct_Usage;
        private string _Id;

        /// <summary>
        /// Written as an id attribute on the owning element rather than as a child element.
        /// </summary>
        [XmlAttribute("id")]
        public string Id
        {
            get { return _Id; }
            set { _Id = value; }
        }

        [XmlElement("fi2struct_ids")]
        public Fi2NGIdList Fi2NGStructIdList
        {
            get { return _Fi2NGIdList; }
            set { _Fi2NGIdList = value; }
        }

        [XmlElement("fi2struct_sysids")]
        public Fi2NGStructSysIdList Fi2NGStructSysIdList
        {
            get { return _Fi2NGStructSysIdList; }
            set { _Fi2NGStructSysIdList = value; }
        }

        [XmlElement("fi2struct_name")]
        public string Fi2NGStruct_Name
        {
            get { return _Fi2NGStruct_Name; }
            set { _Fi2NGStruct_Name = value; }
        }

        [XmlElement("fi2struct_usage")]
        public string Fi2NGStruct_Usage
        {
            get { return _Fi2NGStruct_Usage; }
            set { _Fi2NGStruct_Usage = value; }
        }
    }

    /// <summary>
    /// Both members start as null and are left out of the XML until they are set.
    /// </summary>
    public class Fi2NGStructureItem
    {
        private Fi2NGItemId _Fi2NGStructureId;
        private Fi2NGFloorItem _Fi2NGFloorItem;


        [XmlElement("fi2structureid")]
        public Fi2NGItemId Fi2NGStructureId
        {
            get { return _Fi2NGStructureId; }
            set { _Fi2NGStructureId = value; }
        }

        [XmlElement("fi2flooritem")]
        public Fi2NGFloorItem Fi2NGFloorItem
        {
            get { return _Fi2NGFloorItem; }
            set { _Fi2NGFloorItem = value; }
        }
    }

    public class Fi2NGStructureList
    {
        public Fi2NGStructureList()
        {
            _Fi2NGStructures = new List<Fi2NGStructure>();
        }
        private List<Fi2NGStructure> _Fi2NGStructures;

        /// <summary>
        /// Each structure is written as its own fi2structure element directly inside the parent,
        /// with no wrapping list element.
        /// </summary>
        [XmlElement("fi2structure")]
        public List<Fi2NGStructure> Fi2NGStructures
        {
            get { return _Fi2NGStructures; }
            set { _Fi2NGStructures = value; }
        }
    }
}
