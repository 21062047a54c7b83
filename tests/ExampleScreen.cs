/*
 * Builds the example's form on a private copy of the example folder, so a test can change the
 * variables and data files without touching the originals. The constructor copies the files and
 * makes the copy the current directory, so that "screen.xml" and the relative paths it names
 * resolve there. It then shows the form, finds the controls the tests use and runs one cycle by
 * hand. SetVariable writes the variables file and cycles at once instead of waiting for the timer,
 * and Dispose closes the form and deletes the copy.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Jalberex.Ihmp.Example;
using Jalberex.Ihmp.LibraryDataControls;
using Milavik.Collecteur;
using Milavik.Ihmp;

namespace LibraryDataControls.Tests
{
   /// <summary>The example's form, shown on a copy of its files, after its first visible cycle</summary>
   public class ExampleScreen : IDisposable
   {
      public readonly Form Form;
      public readonly IhmpScreen Screen;
      public readonly IhmpDataNodeTable Table;
      public readonly IhmpCtrlDataNode Editor;
      public readonly DataGrid Grid;
      /// <summary>
      /// A random name under the temp folder gives each instance its own copy.
      /// </summary>
      readonly string _Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

      public ExampleScreen()
      {
         Directory.CreateDirectory(_Folder);
         foreach (string file in Directory.GetFiles(Ui.ExampleFolder))
            File.Copy(file, Path.Combine(_Folder, Path.GetFileName(file)));
         Environment.CurrentDirectory = _Folder;

         Form = Program.BuildForm("screen.xml");
         Form.Show();
         Screen = Ui.Find<IhmpScreen>(Form);
         Table = Ui.Find<IhmpDataNodeTable>(Form);
         Editor = Ui.Find<IhmpCtrlDataNode>(Form);
         // Searching only inside the table makes the first DataGrid found the table's own.
         Grid = Ui.Find<DataGrid>(Table);
         // LoadScreen already ran one cycle before the form was shown; this one runs with the
         // controls visible.
         Screen.Cycle();
      }

      public string Rows => Ui.Cells(Grid);
      public string EditorText => Ui.Find<TextBox>(Editor).Text;

      public Button Button(string text)
      {
         return Ui.FindAll<Button>(Table).Single(button => button.Text == text);
      }

      public void ClickRow(int row)
      {
         // Two pixels inside the row's first cell, sent through OnMouseUp rather than a real mouse
         // event.
         Rectangle cell = Grid.GetCellBounds(row, 0);
         Ui.MouseUp(Grid, cell.X + 2, cell.Y + 2);
      }

      public void Type(string text)
      {
         TextBox box = Ui.Find<TextBox>(Editor);
         box.Text = text;
         Ui.Raise(box, "OnKeyDown", new KeyEventArgs(Keys.Enter));
      }

      public void SetVariable(string name, string value)
      {
         // Without this cycle the controls would only see the new value on a timer tick.
         VariableStore.Write(name, value);
         Screen.Cycle();
      }

      public string Variable(string name)
      {
         string value;
         // Null when the file has no line for the name.
         VariableStore.Read(name, out value);
         return value;
      }

      public void Dispose()
      {
         Form.Dispose();
         Directory.Delete(_Folder, true);
      }
   }
}
