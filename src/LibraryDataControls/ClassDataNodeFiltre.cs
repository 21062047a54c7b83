/*
 * Describes one step of a data node filter read from XML: its level, the data node name, the value
 * type and the value to match. A value of type "Text" is read as a plain attribute, and any other
 * type is loaded by the VariableDC base. A child DataNodeFiltre element becomes another instance
 * of this class, so nested filters form a chain built recursively.
 */
using System;
using System.IO;
using System.Xml;
using JalberexTools.xml;
using Milavik.Collecteur;
using Milavik.Ihmp.Data;

namespace Jalberex.Ihmp.LibraryDataControls
{
   public class ClassDataNodeFiltre : VariableDC
   {
      #region Data

      // Niveau du filtre
      protected string _FiltreLevel = "";

      // Nom de la dataNode
      protected string _KeyString = "";

      // Type de la dataNodeValue
      protected string _KeyValueType = "";

      // Valeur de la dataNode
      protected string _KeyValue = "";

      // Classe DataNode (Recursive)
      protected ClassDataNodeFiltre _DataNodeFiltre;

      #endregion  // Data

      #region Properties
      public string FiltreLevel
      {
         get { return _FiltreLevel; }
      }
      public string KeyString
      {
         get { return _KeyString; }
      }
      public string KeyValueType
      {
         get { return _KeyValueType; }
      }

      public string KeyValue
      {
         get { return _KeyValue; }
      }
      public ClassDataNodeFiltre DataNodeFiltre
      {
         get { return _DataNodeFiltre; }
      }
      #endregion //Properties

      #region Methodes
      public void UpdateKeyValue(string Value)
      {
         _KeyValue = Value;
      }
       public override void LoadXml(XmlNode curNode, StringWriter strWr)
       {
           _FiltreLevel = XmlDataTools.ReadAttributeTextValue(curNode, "FiltreLevel", strWr);
           _KeyString = XmlDataTools.ReadAttributeTextValue(curNode, "DataNodeName", strWr);
           _KeyValueType = XmlDataTools.ReadAttributeTextValue(curNode, "ValueType", strWr);

           // This is an exact, case-sensitive match. For any other type _KeyValue is not set here
           // and keeps its empty start value on a first load.
           if (_KeyValueType != "Text")
           {
               base.LoadXml(curNode, strWr);
           }
           else
           {
               _KeyValue = XmlDataTools.ReadAttributeTextValue(curNode, "DataNodeValue", strWr);
           }

           // Récuperation du Node DataNode Filtre
           foreach (XmlNode curChildNode in curNode.ChildNodes)
           {
               // Dans le cas où il existe une balise DataNodeFiltre
               if (curChildNode.Name == "DataNodeFiltre")
               {
                   // ReadObject gets the parent element and the tag name, so the loop only decides
                   // whether the call happens. With several such children the read repeats and the
                   // last result is kept.
                   _DataNodeFiltre = IhmpXmlDataTools.ReadObject<ClassDataNodeFiltre>(curNode, "DataNodeFiltre", strWr);
               }
           }

       }

      #endregion
   }
}
