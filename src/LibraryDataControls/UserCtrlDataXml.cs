/*
 * Edits one data node's value in a text box that fills the control: InitControl binds the node and
 * shows its current value, and pressing Enter writes changed text back to the node and then raises
 * OnDataChange with this control as argument. Keys pressed before InitControl are ignored.
 */
using System.Windows.Forms;

namespace Jalberex.Ihmp.LibraryDataControls
{
   /// <summary>
   /// Editeur de la valeur d'un dataNode : la saisie est validée par la touche Entrée
   /// </summary>
   public class UserCtrlDataXml : UserControl
   {
      #region Data
      protected TextBox _TxtValue = new TextBox();
      protected IhmpDataNode _CtrlDataNode;
      #endregion  // Data

      #region Events
      public event EventDataChange OnDataChange;
      #endregion //Events

      #region Properties
      public IhmpDataNode CtrlDataNode
      {
         get { return _CtrlDataNode; }
      }
      #endregion //Properties

      #region Methodes
      public UserCtrlDataXml()
      {
         _TxtValue.Dock = DockStyle.Fill;
         _TxtValue.KeyDown += new KeyEventHandler(_TxtValue_KeyDown);
         Controls.Add(_TxtValue);
      }

      public void InitControl(IhmpDataNode dataNode)
      {
         _CtrlDataNode = dataNode;
         _TxtValue.Text = dataNode.CurrentValue;
      }

      private void _TxtValue_KeyDown(object sender, KeyEventArgs e)
      {
         // Enter with unchanged text writes nothing and raises no event.
         if (e.KeyCode == Keys.Enter && _CtrlDataNode != null && _TxtValue.Text != _CtrlDataNode.CurrentValue)
         {
            _CtrlDataNode.CurrentValue = _TxtValue.Text;
            // Raised only after the node holds the new value.
            OnDataChange?.Invoke(this);
         }
      }
      #endregion //Methodes
   }
}
