using System.Globalization;
using System.IO;
using System.Xml;

namespace JalberexTools.xml
{
   /// <summary>
   /// Lecture des valeurs des descriptions XML
   /// </summary>
   public static class XmlDataTools
   {
      // Culture des valeurs des fichiers de données
      public static readonly CultureInfo CultureParDéfaut = CultureInfo.InvariantCulture;

      /// <summary>
      /// Valeur de l'attribut ; null, et signalé dans strWr, s'il manque
      /// </summary>
      public static string ReadAttributeTextValue(XmlNode curNode, string name, StringWriter strWr)
      {
         XmlAttribute attr = curNode.Attributes[name];
         if (attr == null)
         {
            strWr.WriteLine("<" + curNode.Name + "> : attribut " + name + " absent");
            return null;
         }
         return attr.Value;
      }

      /// <summary>
      /// Texte de l'élément fils ; null, et signalé dans strWr, s'il manque
      /// </summary>
      public static string ReadNodeTextValue(XmlNode curNode, string name, StringWriter strWr)
      {
         XmlElement child = curNode[name];
         if (child == null)
         {
            strWr.WriteLine("<" + curNode.Name + "> : élément " + name + " absent");
            return null;
         }
         return child.InnerText;
      }
   }
}
