/*
 * Describes, from XML, how nested levels of data nodes are named and located: a level id, a data
 * node name and a path, plus an optional description of the next level down. LoadXml reads the
 * three attributes, then turns a child DataNodeLevel element into another instance of this class.
 * A chain of any depth is built this way and ends at an element with no such child.
 */
using System.IO;
using System.Xml;
using JalberexTools.xml;
using Milavik.Collecteur;
using Milavik.Ihmp.Data;

namespace Jalberex.Ihmp.LibraryDataControls
{
    public class ClassDataNodeLevelDescription : IIhmpXml
    {
        #region Data
        // Identifiant du niveau
        protected string _IdLevel = "0";
        // Nom de la dataNode
        protected string _DataNodeName = "";
        // Chemin de la dataNode
        protected string _DataNodePath = "";
        // Classe DataNodeLevel (Recursive)
        protected ClassDataNodeLevelDescription _DataNodeLevelDescription;

        #endregion


        #region Properties
        public string IdLevel
        {
            get { return _IdLevel; }
        }
        public string DataNodeName
        {
            get { return _DataNodeName; }
        }
        public string DataNodePath
        {
            get { return _DataNodePath; }
        }
        /// <summary>
        /// This is null when the element had no DataNodeLevel child.
        /// </summary>
        public ClassDataNodeLevelDescription DataNodeLevelDescription
        {
            get { return _DataNodeLevelDescription; }
        }

        #endregion
        #region Methodes

        /// <summary>
        /// Chargement de la description du niveau depuis le XML
        /// </summary>
        public void LoadXml(XmlNode curNode, StringWriter strWr)
        {
            _IdLevel = XmlDataTools.ReadAttributeTextValue(curNode, "IdLevel", strWr);
            _DataNodeName = XmlDataTools.ReadAttributeTextValue(curNode, "DataNodeName", strWr);
            _DataNodePath = XmlDataTools.ReadAttributeTextValue(curNode, "DataNodePath", strWr);

            // ReadObject receives the parent element and the tag name, so the loop only decides
            // whether the call happens. With several DataNodeLevel children the read repeats and
            // the last result is kept.
            foreach (XmlNode curChildNode in curNode.ChildNodes)
            {
                // Dans le cas où il existe une balise DataNodeLevel
                if (curChildNode.Name == "DataNodeLevel")
                {
                    // Appel récursif
                    _DataNodeLevelDescription = IhmpXmlDataTools.ReadObject<ClassDataNodeLevelDescription>(curNode, "DataNodeLevel", strWr);
                }

            }
        }
        #endregion
    }
}
