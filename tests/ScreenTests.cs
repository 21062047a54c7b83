/*
 * Checks the example screen the way the runtime drives it. SetVariable writes a variable to the
 * file and runs one cycle, and the tests expect that to refilter the table, enable or disable the
 * editor, and start a write. Row clicks and typing go to the editor and back into the table. The
 * last test checks where the screen's frames place the table, its grid and buttons, and the
 * editor.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace LibraryDataControls.Tests
{
   /// <summary>The example's screen driven through its variables file</summary>
   public class ScreenTests
   {
      [Fact]
      public void ReFiltersTheTable_WhenTheFilterVariableChanges()
      {
         using (ExampleScreen example = new ExampleScreen())
         {
            Assert.Equal("A/Bread/220,A/Brioche/180", example.Rows);
            // Line is the table's filter variable; once it is set to B, only line B's row is
            // expected to remain.
            example.SetVariable("Line", "B");
            Assert.Equal("B/Cookies/190", example.Rows);
         }
      }

      [Fact]
      public void ARowClickShowsTheRowsFieldInTheEditor()
      {
         using (ExampleScreen example = new ExampleScreen())
         {
            example.ClickRow(1);
            Assert.Equal("180", example.EditorText);
         }
      }

      [Fact]
      public void AClickOnTheFrameBeforeARow_KeepsTheEditorListening()
      {
         using (ExampleScreen example = new ExampleScreen())
         {
            // A click on the table's GroupBox frame before any row is chosen; the row click after
            // it must still reach the editor.
            Ui.Raise(Ui.Find<GroupBox>(example.Table), "OnClick", System.EventArgs.Empty);
            example.ClickRow(1);
            Assert.Equal("180", example.EditorText);
         }
      }

      [Fact]
      public void AnEditChangesTheTableRow_AndEnablesSaveAndUndo()
      {
         using (ExampleScreen example = new ExampleScreen())
         {
            example.ClickRow(0);
            // Choosing a row alone leaves Save disabled; only an edit enables it.
            Assert.False(example.Button("Save").Enabled);
            example.Type("250");
            Assert.Equal("A/Bread/250,A/Brioche/180", example.Rows);
            Assert.True(example.Button("Save").Enabled && example.Button("Undo").Enabled);
         }
      }

      [Fact]
      public void TheEnableConditionEnablesAndDisablesTheEditor()
      {
         using (ExampleScreen example = new ExampleScreen())
         {
            // The editor starts disabled until a row is chosen, then follows EditAllowed: 0
            // disables it and 1 enables it again.
            Assert.False(example.Editor.Enabled);
            example.ClickRow(0);
            Assert.True(example.Editor.Enabled);
            example.SetVariable("EditAllowed", "0");
            Assert.False(example.Editor.Enabled);
            example.SetVariable("EditAllowed", "1");
            Assert.True(example.Editor.Enabled);
         }
      }

      [Fact]
      public void APulseOfTheWriteCondition_WritesTheFieldToTheAnimationVariable()
      {
         using (ExampleScreen example = new ExampleScreen())
         {
            example.ClickRow(1);
            // The cycle inside SetVariable sees WriteTemperature pass to 1, yet the setpoint is
            // expected to change only after the next cycle, to Brioche's 180.
            example.SetVariable("WriteTemperature", "1");
            Assert.Equal("0", example.Variable("TemperatureSetpoint"));
            example.Screen.Cycle();
            Assert.Equal("180", example.Variable("TemperatureSetpoint"));
         }
      }

      [Fact]
      public void TheScreenPlacesAndSizesTheControls()
      {
         using (ExampleScreen example = new ExampleScreen())
         {
            // The table's client area, mapped to screen coordinates and back into the screen's, is
            // expected at 10,10 with a size of 600 by 260.
            Assert.Equal(new Rectangle(10, 10, 600, 260), example.Screen.RectangleToClient(example.Table.RectangleToScreen(example.Table.ClientRectangle)));
            Assert.Equal(new Rectangle(5, 17, 590, 215), example.Grid.Bounds);
            Rectangle undo = example.Button("Undo").Bounds, save = example.Button("Save").Bounds;
            Assert.True(undo.Top > example.Grid.Bottom && undo.Top == save.Top && undo.Right < save.Left);

            // The editor's origin is expected at 10,290 in the screen, with its Label on the left
            // 200 by 40 and its second child on the right 200 by 40.
            Assert.Equal(new Point(10, 290), example.Screen.PointToClient(example.Editor.PointToScreen(Point.Empty)));
            Assert.Equal(new Rectangle(0, 0, 200, 40), Ui.Find<Label>(example.Editor).Bounds);
            Assert.Equal(new Rectangle(200, 0, 200, 40), example.Editor.Controls[1].Bounds);
         }
      }
   }
}
