// Stand-in for the HMI runtime's screen: loads the controls named by a screen file, nests each
// one four levels under it (screen -> Panel -> Panel -> TableLayoutPanel -> control), owns the
// mailbox, and runs the data cycle that feeds the controls with the process variables.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using InterfacesControles;
using Milavik.Collecteur;
using Milavik.Ihmp.Data;

namespace Milavik.Ihmp
{
   public class IhmpScreen : UserControl, IEchangesControles
   {
      private readonly ClassNewsBoxEcran _MailBox = new ClassNewsBoxEcran();
      private readonly Timer _Timer = new Timer();
      private readonly List<IControlApi> _Controles = new List<IControlApi>();
      private readonly Dictionary<IControlApi, IList<VariableDC>> _Variables = new Dictionary<IControlApi, IList<VariableDC>>();
      private readonly Dictionary<IControlApi, IList<Condition>> _Conditions = new Dictionary<IControlApi, IList<Condition>>();
      private readonly Dictionary<VariableDC, object> _Valeurs = new Dictionary<VariableDC, object>();
      private readonly Dictionary<Condition, bool> _Etats = new Dictionary<Condition, bool>();

      public ClassNewsBoxEcran GetMailBox()
      {
         return _MailBox;
      }

      /// <summary>
      /// Charge le fichier écran : attribut Variables (fichier des variables), un élément Control
      /// par contrôle (attribut Class : nom de la classe) ; puis premier cycle et démarrage du timer
      /// </summary>
      public void LoadScreen(string fileName)
      {
         XmlDocument doc = new XmlDocument();
         doc.Load(fileName);
         VariableStore.FilePath = doc.DocumentElement.GetAttribute("Variables");
         StringWriter strWr = new StringWriter();

         foreach (XmlElement element in doc.DocumentElement.SelectNodes("Control"))
         {
            object ctrl = Activator.CreateInstance(Type.GetType(element.GetAttribute("Class"), true));
            ((IIhmpXml)ctrl).LoadXml(element, strWr);
            Placer((IPropertyControl)ctrl);

            IControlApi api = ((IControlApiOwnerCtrl)ctrl).GetControlApi();
            _Controles.Add(api);
            _Variables[api] = api.ListeVariablesDC() ?? new List<VariableDC>();
            _Conditions[api] = api.ListeConditions() ?? new List<Condition>();
         }
         Console.Error.Write(strWr.ToString());

         Cycle();
         _Timer.Interval = 500;
         _Timer.Tick += (sender, e) => Cycle();
         _Timer.Start();
      }

      private void Placer(IPropertyControl prop)
      {
         prop.SetLocationControl(new Point(int.Parse(prop.GetPosXControl()), int.Parse(prop.GetPosYControl())));
         prop.SetWidthControl(int.Parse(prop.GetLargeurControl()));
         prop.SetHeightControl(int.Parse(prop.GetHauteurControl()));

         // Le cadre prend la place demandée ; le contrôle occupe la cellule du tableau
         Control ctrl = prop.GetControl();
         Panel cadre = new Panel();
         cadre.Bounds = ctrl.Bounds;
         Panel panel = new Panel();
         panel.Dock = DockStyle.Fill;
         TableLayoutPanel tableau = new TableLayoutPanel();
         tableau.Dock = DockStyle.Fill;
         ctrl.Margin = Padding.Empty;

         tableau.Controls.Add(ctrl);
         panel.Controls.Add(tableau);
         cadre.Controls.Add(panel);
         Controls.Add(cadre);
      }

      /// <summary>
      /// Un cycle de données : UpdateVariables avec les variables qui ont changé,
      /// UpdateConditions avec les conditions passées à vrai et à faux
      /// </summary>
      public void Cycle()
      {
         foreach (IControlApi api in _Controles)
         {
            Dictionary<VariableDC, Evolution> evolutions = new Dictionary<VariableDC, Evolution>();
            foreach (VariableDC vdc in _Variables[api])
            {
               object value = null, previous;
               if (vdc.ReadValue("cycle", ref value) && !(_Valeurs.TryGetValue(vdc, out previous) && Equals(previous, value)))
               {
                  _Valeurs[vdc] = value;
                  evolutions.Add(vdc, new Evolution(value));
               }
            }
            if (evolutions.Count > 0 && api.UseUpdateVariables())
               api.UpdateVariables(evolutions);

            List<Condition> passeAVrai = new List<Condition>(), passeAFaux = new List<Condition>();
            foreach (Condition condition in _Conditions[api])
            {
               object value = null;
               bool previous, etat = condition.ReadValue("cycle", ref value) && condition.TestEtat(value);
               if (!_Etats.TryGetValue(condition, out previous) || previous != etat)
               {
                  _Etats[condition] = etat;
                  (etat ? passeAVrai : passeAFaux).Add(condition);
               }
            }
            if (api.UseUpdateConditions())
               api.UpdateConditions(passeAVrai, passeAFaux);
         }
      }

      protected override void Dispose(bool disposing)
      {
         _Timer.Dispose();
         base.Dispose(disposing);
      }
   }
}
