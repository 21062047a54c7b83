using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// The tests answer the dialogs of the controls: one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LibraryDataControls.Tests
{
   /// <summary>What the tests do as a user would: find, click, type, answer dialogs</summary>
   static class Ui
   {
      public static readonly string ExampleFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "example");

      public static IEnumerable<T> FindAll<T>(Control root) where T : Control
      {
         // Depth-first: each control comes before its own children.
         foreach (Control child in root.Controls)
         {
            if (child is T found)
               yield return found;
            foreach (T inner in FindAll<T>(child))
               yield return inner;
         }
      }

      public static T Find<T>(Control root) where T : Control
      {
         // First throws when no control of the type exists.
         return FindAll<T>(root).First();
      }

      // Raises a control's event as WinForms does, through its protected On* method
      public static void Raise(Control control, string method, EventArgs e)
      {
         // The parameter type must equal e's runtime type, or GetMethod returns null and Invoke
         // fails.
         control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null)
            .Invoke(control, new object[] { e });
      }

      public static void MouseUp(Control control, int x, int y)
      {
         Raise(control, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
      }

      // The cells shown: "a/b" a row, rows joined by ","; "" for an empty grid
      public static string Cells(DataGrid grid)
      {
         DataTable table = grid.DataSource as DataTable;
         if (table == null)
            return "";
         return string.Join(",", table.Rows.Cast<DataRow>().Select(row => string.Join("/", row.ItemArray)));
      }

      // Answers, in order, the modal dialogs that the action opens; returns their titles
      public static List<string> Answer(Action action, params DialogResult[] answers)
      {
         List<Form> answered = new List<Form>();
         // A WinForms timer ticks on this thread, inside the message loop of the modal dialog that
         // action waits on.
         Timer timer = new Timer();
         timer.Interval = 100;
         timer.Tick += (sender, e) =>
         {
            // A closing dialog can still be open at the next tick; the answered list keeps it from
            // taking another answer.
            Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && !answered.Contains(f));
            if (dialog != null)
            {
               // One more dialog than expected is cancelled, so that the test fails instead of waiting
               dialog.DialogResult = answered.Count < answers.Length ? answers[answered.Count] : DialogResult.Cancel;
               answered.Add(dialog);
            }
         };
         timer.Start();
         action();
         // Stops the timer, so it cannot answer the dialogs of a later test.
         timer.Dispose();
         return answered.Select(f => f.Text).ToList();
      }
   }
}
