/*
 * Represents one row of data nodes: the XML element it came from, the IhmpDataNode list read from
 * it and a settable list of child levels. LoadXml only keeps the element, and the nodes are read
 * by a separate LoadDataNodeXml call that names the elements to read. UpdateDataNode hands a
 * changed node on to OnChangedDataNode subscribers.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using JalberexTools.xml;
using Milavik.Collecteur;
using Milavik.Ihmp.Data;

namespace Jalberex.Ihmp.LibraryDataControls
{
   public class ClassDataNodeLevel : IIhmpXml
   {
      #region Data
      /// <summary>
      /// This field has no initializer, so it stays null until a caller assigns DataNodeLevels.
      /// </summary>
      protected List<ClassDataNodeLevel> _DataNodeLevels;

      // Liste de dataNode
      protected List<IhmpDataNode> _IhmpDataNodes = new List<IhmpDataNode>();

      // Node XML
      protected XmlNode _CurNode;
      #endregion  // Data

      #region Events
      public event EventIhmpDataNodeChanged OnChangedDataNode;
      #endregion //Events

      #region Properties
      public List<ClassDataNodeLevel> DataNodeLevels
      {
         set { _DataNodeLevels = value; }
         get { return _DataNodeLevels; }
      }

      public List<IhmpDataNode> IhmpDataNodes
      {
         set { _IhmpDataNodes = value; }
         get { return _IhmpDataNodes; }
      }

      public XmlNode CurNode
      {
         get { return _CurNode; }
      }
      #endregion //Properties

      #region Methodes
      public void LoadXml(XmlNode curNode, StringWriter strWr)
      {
         // Recuperation du Node
         _CurNode = curNode;
      }

      /// <summary>
      /// An empty name skips the read and keeps the current list, which starts empty.
      /// </summary>
      public void LoadDataNodeXml(XmlNode curNode, string DataNodeName, StringWriter strWr)
      {
         // Recuperation des dataNodes
         if (DataNodeName != "")
         {
            _IhmpDataNodes = IhmpXmlDataTools.ReadObjects<IhmpDataNode>(curNode, DataNodeName, strWr);
         }
      }

      public void UpdateDataNode(IhmpDataNode newvalue)
      {
         OnChangedDataNode(newvalue);
      }
      #endregion //Methodes
   }
}
