// Stand-in for the HMI runtime (Milavik.Collecteur): the evolution of a process variable,
// and the store of process variables, a plain text file of "Name=Value" lines whose path the host sets.
using System.Collections.Generic;
using System.IO;

namespace Milavik.Collecteur
{
   /// <summary>Nouvelle valeur d'une variable du cycle de données</summary>
   public class Evolution
   {
      public object value;

      public Evolution(object newValue)
      {
         value = newValue;
      }
   }

   /// <summary>Fichier des variables process, une ligne "Nom=Valeur" par variable</summary>
   public static class VariableStore
   {
      // Chemin du fichier, fixé par l'hôte
      public static string FilePath;

      public static bool Read(string name, out string value)
      {
         foreach (string line in File.ReadAllLines(FilePath))
         {
            string[] pair = line.Split(new char[] { '=' }, 2);
            if (pair.Length == 2 && pair[0].Trim() == name)
            {
               value = pair[1].Trim();
               return true;
            }
         }
         value = null;
         return false;
      }

      public static void Write(string name, string value)
      {
         List<string> lines = new List<string>(File.ReadAllLines(FilePath));
         int index = lines.FindIndex(line => line.Split('=')[0].Trim() == name);
         if (index < 0)
            lines.Add(name + "=" + value);
         else
            lines[index] = name + "=" + value;
         File.WriteAllLines(FilePath, lines);
      }
   }
}
