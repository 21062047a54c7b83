/*
 * Drives the Save and Undo buttons through MouseUp while Ui.Answer replies to the modal dialogs
 * they open, then checks the recipes file as read back from disk, the table and the editor. Each
 * test starts from EditBread, which types 250 over the first row's temperature of 220 without
 * saving.
 */
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace LibraryDataControls.Tests
{
   /// <summary>Save and Undo, through the buttons' MouseUp, each behind its confirmation</summary>
   public class SaveUndoTests
   {
      /// <summary>
      /// XPath positions start at 1, so recipe 1 is Bread and recipe 2 is Brioche in the copy in
      /// the current directory.
      /// </summary>
      static string Temperature(int recipe)
      {
         XmlDocument doc = new XmlDocument();
         doc.Load("recipes.xml");
         return doc.SelectSingleNode("/Recipes/Recipe[" + recipe + "]/Data[@DataName='Temperature']/@DataCurrentValue").Value;
      }

      static ExampleScreen EditBread(string value)
      {
         ExampleScreen example = new ExampleScreen();
         example.ClickRow(0);
         example.Type(value);
         return example;
      }

      [Fact]
      public void SaveYesWritesTheEditIntoTheDataFile()
      {
         using (ExampleScreen example = EditBread("250"))
         {
            Assert.Equal(new[] { "Save the changes?" }, Ui.Answer(() => Ui.MouseUp(example.Button("Save"), 5, 5), DialogResult.Yes));
            Assert.Equal("250", Temperature(1));
            Assert.Equal("180", Temperature(2));
            // Once saved, there is nothing left to save or undo.
            Assert.False(example.Button("Save").Enabled || example.Button("Undo").Enabled);
         }
      }

      [Fact]
      public void SaveNoLeavesTheDataFileAlone_AndAFailureShowsTheErrorDialog()
      {
         using (ExampleScreen example = EditBread("250"))
         {
            Ui.Answer(() => Ui.MouseUp(example.Button("Save"), 5, 5), DialogResult.No);
            Assert.Equal("220", Temperature(1));
            // Answering No keeps the edit pending, so Save stays enabled.
            Assert.True(example.Button("Save").Enabled);

            // Without the data file the next save fails, and the expected titles are the
            // confirmation and then an error dialog, answered OK.
            File.Delete("recipes.xml");
            Assert.Equal(new[] { "Save the changes?", "Save failed" },
               Ui.Answer(() => Ui.MouseUp(example.Button("Save"), 5, 5), DialogResult.Yes, DialogResult.OK));
         }
      }

      [Fact]
      public void UndoYesBringsBackTheFilesValues()
      {
         using (ExampleScreen example = EditBread("250"))
         {
            Ui.Answer(() => Ui.MouseUp(example.Button("Undo"), 5, 5), DialogResult.Yes);
            // Undo brings the row back to 220 and the editor with it.
            Assert.Equal("A/Bread/220,A/Brioche/180", example.Rows);
            Assert.Equal("220", example.EditorText);
            Assert.False(example.Button("Save").Enabled || example.Button("Undo").Enabled);
         }
      }
   }
}
