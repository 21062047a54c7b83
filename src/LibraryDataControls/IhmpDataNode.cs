/*
 * Makes ClassDataNode loadable through IIhmpXml, reading the element with the XmlDataTools default
 * culture. SaveValueDataNode is overridden to return 0 and do nothing else.
 */
using JalberexTools.xml;
using System.Xml;
using System.IO;

using Milavik.Collecteur;
using Milavik.Ihmp.Data;
using InterfacesControles;

namespace Jalberex.Ihmp.LibraryDataControls
{
   /// <summary>
   /// IhmpDataNode
   /// </summary>
   public class IhmpDataNode : ClassDataNode, IIhmpXml
   {
      #region implementation IIhmpXml
      public void LoadXml(XmlNode curNode, StringWriter strWr)
      {
         LoadDataNode( curNode, XmlDataTools.CultureParDéfaut);
      }
      #endregion

      public override int SaveValueDataNode()
      {
         return 0;
      }
   }
}
