// Stand-in for the HMI runtime (Milavik.Ihmp.Data): the interfaces by which it loads and feeds
// the controls, its process variables and conditions, its data node and its XML readers.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Milavik.Collecteur;

namespace Milavik.Ihmp.Data
{
   /// <summary>Objet chargé depuis sa description XML</summary>
   public interface IIhmpXml
   {
      void LoadXml(XmlNode curNode, StringWriter strWr);
   }

   /// <summary>Contrôle nourri par le cycle de données de l'écran</summary>
   public interface IControlApi
   {
      IList<Condition> ListeConditions();
      IList<VariableDC> ListeVariablesDC();
      void UpdateConditions(List<Condition> passeAVrai, List<Condition> passeAFaux);
      void UpdateVariables(Dictionary<VariableDC, Evolution> variablesDCEvol);
      bool UseUpdateConditions();
      bool UseUpdateVariables();
   }

   public interface IControlApiOwnerCtrl
   {
      IControlApi GetControlApi();
   }

   /// <summary>Variable process, lue et écrite dans le fichier des variables</summary>
   public class VariableDC : IIhmpXml
   {
      public string Name { get; protected set; }

      public virtual void LoadXml(XmlNode curNode, StringWriter strWr)
      {
         Name = curNode.Attributes["Name"]?.Value;
      }

      public bool ReadValue(string reason, ref object value)
      {
         string text;
         if (!VariableStore.Read(Name, out text))
            return false;
         value = text;
         return true;
      }

      public void WriteValue(string reason, object value)
      {
         VariableStore.Write(Name, value.ToString());
      }
   }

   /// <summary>Condition : une variable process comparée à l'état attendu (attribut Etat)</summary>
   public class Condition : VariableDC
   {
      protected string _Etat;

      public override void LoadXml(XmlNode curNode, StringWriter strWr)
      {
         base.LoadXml(curNode, strWr);
         _Etat = curNode.Attributes["Etat"]?.Value;
      }

      public bool TestEtat(object value)
      {
         return value.ToString() == _Etat;
      }
   }

   /// <summary>Donnée d'un fichier de données : attributs DataName, DataText et DataCurrentValue</summary>
   public abstract class ClassDataNode
   {
      public string DataName { get; set; }
      public string DataText { get; set; }
      public string CurrentValue { get; set; }

      public void LoadDataNode(XmlNode curNode, CultureInfo culture)
      {
         DataName = curNode.Attributes["DataName"]?.Value;
         DataText = curNode.Attributes["DataText"]?.Value;
         CurrentValue = curNode.Attributes["DataCurrentValue"]?.Value;
      }

      public string GetValue()
      {
         return CurrentValue;
      }

      public abstract int SaveValueDataNode();
   }

   /// <summary>Création des objets décrits par les éléments trouvés sous un noeud (XPath relatif)</summary>
   public static class IhmpXmlDataTools
   {
      public static T ReadObject<T>(XmlNode curNode, string path, StringWriter strWr) where T : class, IIhmpXml, new()
      {
         List<T> objects = ReadObjects<T>(curNode, path, strWr);
         return objects.Count > 0 ? objects[0] : null;
      }

      public static List<T> ReadObjects<T>(XmlNode curNode, string path, StringWriter strWr) where T : IIhmpXml, new()
      {
         List<T> objects = new List<T>();
         foreach (XmlNode node in curNode.SelectNodes(path))
         {
            T obj = new T();
            obj.LoadXml(node, strWr);
            objects.Add(obj);
         }
         return objects;
      }
   }
}
