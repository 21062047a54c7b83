/*
 * A WinForms control that shows one data node of a selected table row, with a label on the left
 * half and a UserCtrlDataXml editor on the right half. LoadXml builds both children, reads
 * position, size, row, node name, news name and the Enable, ConditionWrite and Animation settings,
 * and leaves the control disabled. Once UpdateConditions finds the screen mailbox it subscribes to
 * its news, and a matching IhmpDataNodeTable news then binds the named node of the selected row to
 * the editor. Edits go back through the row's UpdateDataNode, and a pulse of ConditionWrite writes
 * the node value into the Animation variable.
 */
using System;
using System.Xml;
using System.IO;
using InterfacesControles;
using Milavik.Ihmp.Data;
using Milavik.Collecteur;
using System.Windows.Forms;
using System.Drawing;
using JalberexTools.xml;

namespace Jalberex.Ihmp.LibraryDataControls
{
   /// <summary>
   /// Contrôleur d'affichage d'un dataNode DataSource
   /// </summary>
   public class IhmpCtrlDataNode : UserControl, IControlApi, IIhmpXml, IControlApiOwnerCtrl, InterfacesControles.IPropertyControl
   {

      #region Data

      protected string _Hauteur;
      protected string _Largeur;
      protected string _PosX;
      protected string _PosY;
      protected string _AlignY;
      protected string _AlignX;
      protected string _IDRow;
      /// <summary>
      /// Name of the news message this control waits for. It stays null when the element has no
      /// NewsName attribute.
      /// </summary>
      protected string _NewsName;
      /// <summary>
      /// DataName of the node to take from the selected row.
      /// </summary>
      protected string _DataNodeNameFromRow;

      // Etat précédent de la VdcAcquittement
      protected bool _EtatPrecedent = false;
      // Etat en cours de la VdcAcquittement
      protected bool _EtatenCours = false;
      // Front montant
      protected bool _FrontMontant = false;
      // Front descendant
      protected bool _FrontDescendant = false;
      protected bool _Enable = true;
      protected Label _LblDataNode;
      protected UserCtrlDataXml _uCtrlDataXml;
      protected IhmpDataNode _LocalDataNode;
      protected Condition _ConditionEnable;
      // Condition to write by click
      protected Milavik.Ihmp.Data.Condition _ConditionWrite;
      // Variable Animation
      protected Milavik.Ihmp.Data.VariableDC _VdcAnimation;
      /// <summary>
      /// Row taken from the latest matching news; null until then.
      /// </summary>
      private ClassDataNodeLevel _SelectRow;
      protected ClassNewsBoxEcran _MailBoxEcranParent = null;
      protected INews _NewsDataNode;

      #endregion //Data
      #region Properties

      public string Hauteur
      {
         get { return _Hauteur; }
      }

      public string Largeur
      {
         get { return _Largeur; }
      }

      public string PosX
      {
         get { return _PosX; }
      }

      public string PosY
      {
         get { return _PosY; }
      }

      public string AlignX
      {
         get { return _AlignX; }
      }

      public string AlignY
      {
         get { return _AlignY; }
      }

      public string IDRow
      {
         get { return _IDRow; }
      }

      public ClassDataNodeLevel DataNodeLevelSelect
      {
         get { return _SelectRow; }
      }

      public Milavik.Ihmp.Data.Condition ConditionEnable
      {
         set { _ConditionEnable = value; }
         get { return _ConditionEnable; }
      }
      #endregion //Properties
      #region Methodes

      /// <summary>
      /// Liste des conditions du contrôle
      /// </summary>
      public System.Collections.Generic.IList<Milavik.Ihmp.Data.Condition> ListeConditions()
      {
         // The list holds at most two entries, Enable first and then ConditionWrite, each only
         // when it was loaded. It is returned read-only.
         System.Collections.Generic.List<Milavik.Ihmp.Data.Condition> listeAretourner =
             new System.Collections.Generic.List<Milavik.Ihmp.Data.Condition>();

         if (_ConditionEnable != null)
            listeAretourner.Add(_ConditionEnable);
         if (_ConditionWrite != null)
            listeAretourner.Add(_ConditionWrite);

         return listeAretourner.AsReadOnly();
      }

      /// <summary>
      /// Liste des variables du contrôle
      /// </summary>
      public System.Collections.Generic.IList<Milavik.Ihmp.Data.VariableDC> ListeVariablesDC()
      {
         System.Collections.Generic.List<Milavik.Ihmp.Data.VariableDC> listeAretourner =
             new System.Collections.Generic.List<Milavik.Ihmp.Data.VariableDC>();

         if (_VdcAnimation != null)
            listeAretourner.Add(_VdcAnimation);

         return listeAretourner.AsReadOnly();
      }

      /// <summary>
      /// Mise à jour des conditions passées de vrai à faux, ou de faux à vrai.
      /// </summary>
      public void UpdateConditions(System.Collections.Generic.List<Milavik.Ihmp.Data.Condition> passeAVrai, System.Collections.Generic.List<Milavik.Ihmp.Data.Condition> passeAFaux)
      {
         // A hidden control ignores condition changes entirely, including the edge detection
         // below.
         if (Visible == true)
         {
            // Vérification de l'envoi de la news
            if (_MailBoxEcranParent == null)
            {
               // The mailbox is looked for exactly four parents up. While none is found the lookup
               // repeats on every visible call; once the field is set, the news handler has been
               // subscribed that one time only.
               object overObj = Parent.Parent.Parent.Parent;
               if (overObj is IEchangesControles)
               {
                  _MailBoxEcranParent = (overObj as IEchangesControles).GetMailBox();
                  _MailBoxEcranParent.UpdateNews += _MailBoxEcranParent_UpdateNews;
               }
            }

            // Mettre à jour etat affichage
            if (_ConditionEnable != null && _uCtrlDataXml.CtrlDataNode != null)
            {
               // If the condition appears in both lists the later test wins and the control ends
               // disabled.
               if (passeAVrai.Contains(_ConditionEnable) == true)
               {
                  Enabled = true;
               }
               if (passeAFaux.Contains(_ConditionEnable) == true)
               {
                  Enabled = false;
               }
            }

            // Mettre à jour Detection Front Montant/Descendant
            if (_ConditionWrite != null && _VdcAnimation != null)
            {
               // passeAVrai holds only conditions that changed to true in this call, so
               // _EtatenCours is true only on the call of the transition, not while the condition
               // stays true.
               if (passeAVrai.Contains(_ConditionWrite) == true)
               {
                  _EtatenCours = true;
               }
               else
               {
                  _EtatenCours = false;
               }

               // Worked case: the call where ConditionWrite turns true sets the rising flag. The
               // next call where it is absent from passeAVrai sets the falling flag, and the write
               // below happens in that same call. Until a node is bound, neither flag moves.
               if (_LocalDataNode != null)
               {
                  // Front Montant
                  if (_EtatenCours == true && _EtatPrecedent == false)
                  {
                     _FrontMontant = true;
                     _EtatPrecedent = true;
                  }

                  // Front Descendant
                  if (_EtatenCours == false && _EtatPrecedent == true && _FrontMontant == true)
                  {
                     _FrontDescendant = true;
                     _EtatPrecedent = false;
                  }

                  // Both flags are cleared before writing so the next pulse starts from a clean
                  // state.
                  if (_FrontMontant == true && _FrontDescendant == true)
                  {
                     _FrontDescendant = _FrontMontant = false;
                     _EtatPrecedent = false;
                     // Action à prendre : Appeler la méthode appelée ici
                     WriteDataToApi(_LocalDataNode.GetValue());
                  }
               }
            }
         }
      }

      /// <summary>
      /// Writes the value and reads it back, up to 10 attempts, and each attempt writes again even
      /// when the read fails. It stops on the first read-back whose text equals the value, then
      /// sleeps 200 ms; after 10 mismatches it returns without reporting. Example: a match on the
      /// second try gives two writes and one sleep.
      /// </summary>
      private void WriteDataToApi(string value)
      {
         object obj = null;
         int Ntry = 10;
         bool IsValueRefrech = false;
         while (!IsValueRefrech && Ntry>0)
         {
            _VdcAnimation.WriteValue(@"Write DataNode " + _VdcAnimation.Name, value);
            
            if (_VdcAnimation.ReadValue(@"Read Value _VdcAnimation DataNode", ref obj))
            {
               if (obj != null)
               {
                  if (obj.ToString() == value)
                  {
                     IsValueRefrech = true;
                     System.Threading.Thread.Sleep(200);
                  }
               }
            }
            Ntry--;
         }
      }

      /// <summary>
      /// Runs on each news from the screen mailbox. Only the news named by NewsName and of type
      /// IhmpDataNodeTable is used.
      /// </summary>
      void _MailBoxEcranParent_UpdateNews(INews NewsUpdated)
      {

         if (NewsUpdated.getName() == _NewsName)
         {
            _NewsDataNode = NewsUpdated;
            if (_NewsDataNode is IhmpDataNodeTable)
            {
               _SelectRow = (_NewsDataNode as IhmpDataNodeTable).DataNodeLevelSelect;
               // _SelectRow is replaced even when no node matches, and _LocalDataNode then keeps
               // its earlier value. If several nodes share the name, each is bound in turn and the
               // last one stays.
               foreach (IhmpDataNode curIhmpDataNode in _SelectRow.IhmpDataNodes)
               {
                  if (curIhmpDataNode.DataName == _DataNodeNameFromRow)
                  {
                     _LocalDataNode = curIhmpDataNode;

                     _uCtrlDataXml.InitControl(curIhmpDataNode);

                     UpdateControlState();
                  }
               }
            }
         }
      }


      /// <summary>
      /// Sets Enabled from the current value of the Enable condition. When there is no condition or
      /// the read yields null, Enabled is left as it was.
      /// </summary>
      private void UpdateControlState()
      {
         object value = null;
         if (_ConditionEnable != null)
         {
            _ConditionEnable.ReadValue("read value IhmpCtrlDataNode state", ref value);
            if (value != null)
            {
               if (_ConditionEnable.TestEtat(value) == true)
               {
                  Enabled = true;
               }
               else
               {
                  Enabled = false;
               }
            }
         }
      }
      /// <summary>
      /// Mise à jour des variables passées en paramêtres.
      /// </summary>
      public void UpdateVariables(System.Collections.Generic.Dictionary<Milavik.Ihmp.Data.VariableDC, Evolution> _VariablesDCEvol)
      {
      }


      /// <summary>
      /// True si la méthode UpdateConditions doit être appeler dans le thread IhmpCircularData
      /// </summary>
      public bool UseUpdateConditions()
      {
         return true;
      }

      /// <summary>
      /// True si la méthode UpdateVariables doit être appeler dans le thread IhmpCircularData
      /// </summary>
      public bool UseUpdateVariables()
      {
         return false;
      }

      /// <summary>
      /// This must run before any sizing call, since it creates the label and the editor that
      /// fConstruireControle lays out.
      /// </summary>
      public void LoadXml(XmlNode curNode, StringWriter strWr)
      {
         //create objects
         _LblDataNode = new Label();
         _LblDataNode.Text = "......";
         _LblDataNode.TabIndex = 1;

         _uCtrlDataXml = new UserCtrlDataXml();
         _uCtrlDataXml.TabIndex = 2;

         // Coordonnées du champs 
         _PosX = XmlDataTools.ReadAttributeTextValue(curNode, "PosX", strWr);
         _PosY = XmlDataTools.ReadAttributeTextValue(curNode, "PosY", strWr);
         _Hauteur = XmlDataTools.ReadAttributeTextValue(curNode, "Height", strWr);
         _Largeur = XmlDataTools.ReadAttributeTextValue(curNode, "Width", strWr);

         // Récupération de la condition pour l'affichage du controle
         _IDRow = XmlDataTools.ReadAttributeTextValue(curNode, "Row", strWr);
         _DataNodeNameFromRow = XmlDataTools.ReadAttributeTextValue(curNode, "DataNodeNameFromRow", strWr);

         // Enable is read straight from the element, while ConditionWrite and Animation are read
         // only when a child of that name exists.
         _ConditionEnable = IhmpXmlDataTools.ReadObject<Condition>(curNode, "Enable", strWr);

         // Recherche des paramêtres spécifiques au composant
         foreach (XmlNode curChildNode in curNode.ChildNodes)
         {
            switch (curChildNode.Name)
            {
               case "ConditionWrite": _ConditionWrite = IhmpXmlDataTools.ReadObject<Condition>(curNode, "ConditionWrite", strWr);
                  break;
               case "Animation": _VdcAnimation = IhmpXmlDataTools.ReadObject<VariableDC>(curNode, "Animation", strWr);
                  break;
            }
         }

         // Recherche de la newsName
         foreach (XmlAttribute curAttribute in curNode.Attributes)
         {
            if (curAttribute.Name == "NewsName")
               _NewsName = XmlDataTools.ReadAttributeTextValue(curNode, "NewsName", strWr);
         }
 
         // Add controls to group
         Controls.Add(_LblDataNode);
         Controls.Add(_uCtrlDataXml);

         _uCtrlDataXml.OnDataChange += _uCtrlDataXml_OnDataChange;

         // The control starts disabled. Enabled turns true only through the Enable condition, in
         // UpdateConditions or UpdateControlState.
         Enabled = false;

      }

      /// <summary>
      /// Relies on a news update having selected a row and bound a node. The edited node is
      /// forwarded to the row's OnChangedDataNode subscribers.
      /// </summary>
      void _uCtrlDataXml_OnDataChange(object sender)
      {
         _SelectRow.UpdateDataNode(_LocalDataNode);
      }

      /// <summary>
      /// Retourner l'objet ControlApi utilisé.
      /// </summary>
      public Milavik.Ihmp.Data.IControlApi GetControlApi()
      {
         return this;
      }
      /// <summary>
      /// Font size in points is 0.30 times the height in pixels, so a 40-pixel control gives 12 pt.
      /// </summary>
      private Font CalculFont(int HauteurControl)
      {
         Font MaPolice;
         float fs;

         fs = 0.30f * HauteurControl;
         MaPolice = new Font("Microsoft Sans Serif", fs, FontStyle.Regular, GraphicsUnit.Point, 0);
         return MaPolice;
      }
      public string GetLargeurControl()
      {
         return _Largeur;
      }

      public string GetHauteurControl()
      {
         return _Hauteur;
      }

      public int GetWidthControl()
      {
         return Width;
      }

      public int GetHeightControl()
      {
         return Height;
      }

      public string GetIDRowControl()
      {
         return _IDRow;
      }

      public string GetAlignXControl()
      {
         return _AlignX;
      }

      public string GetPosXControl()
      {
         return _PosX;
      }

      public string GetPosYControl()
      {
         return _PosY;
      }

      public Control GetControl()
      {
         return this;
      }

      public string GetNameControl()
      {
         return "";
      }

      /// <summary>
      /// Each resize lays out both children again, so setting both height and width runs the layout
      /// twice.
      /// </summary>
      public void SetHeightControl(int valeur)
      {
         Height = valeur;
         fConstruireControle();
      }

      public void SetWidthControl(int valeur)
      {
         Width = valeur;
         fConstruireControle();
      }

      public void SetLocationControl(Point p)
      {
         Location = p;
      }

      public void SetPosZ()
      {
         BringToFront();
      }

      /// <summary>
      /// Splits the width in two with integer division: for Width 201 both children get 100 and the
      /// editor starts at x 100, leaving one column uncovered. Both take the full height and a font
      /// scaled to it.
      /// </summary>
      private void fConstruireControle()
      {
         Width = Width;
         _LblDataNode.Height = Height;
         _uCtrlDataXml.Height = Height;
         _LblDataNode.Width = Width / 2;
         _uCtrlDataXml.Width = Width / 2;
         _LblDataNode.Location = new Point(0, 0);
         _uCtrlDataXml.Location = new Point(_LblDataNode.Width, 0);

         _LblDataNode.Font = CalculFont(_LblDataNode.Height);
         _uCtrlDataXml.Font = CalculFont(_uCtrlDataXml.Height);
      }
      #endregion //Methodes
   }
}
