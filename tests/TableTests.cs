/*
 * Loads an IhmpDataNodeTable on its own from a Control element built as a string over the
 * example's recipes.xml, and checks the rows and headers of its DataGrid. TopLevel takes each
 * Recipe's Data nodes; StepLevel adds each recipe's Step nodes as a sub-level. Filter is a value
 * filter on one level, and it can hold a nested filter for the next level.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Jalberex.Ihmp.LibraryDataControls;
using Xunit;

namespace LibraryDataControls.Tests
{
   /// <summary>The table loaded from its screen element, on the example's data file</summary>
   public class TableTests
   {
      const string TopLevel = "<DataNodeLevel IdLevel='0' DataNodeName='Data' DataNodePath='/Recipes/Recipe'>{0}</DataNodeLevel>";
      const string StepLevel = "<DataNodeLevel IdLevel='1' DataNodeName='Data' DataNodePath='Step' />";
      /// <summary>
      /// Placeholders are the level, the data name, the value, and an optional nested filter.
      /// </summary>
      const string Filter = "<DataNodeFiltre FiltreLevel='{0}' DataNodeName='{1}' ValueType='Text' DataNodeValue='{2}'>{3}</DataNodeFiltre>";

      static DataGrid Load(string viewedColumns, string levels, string filter)
      {
         XmlDocument doc = new XmlDocument();
         // An absolute file path means no change of current directory is needed, unlike
         // ExampleScreen.
         doc.LoadXml("<Control PosX='0' PosY='0' Width='300' Height='200' Row='0' NewsName='Recipe' ViewedColumns='" + viewedColumns
            + "' filename='" + Path.Combine(Ui.ExampleFolder, "recipes.xml") + "'><Title>Recipes</Title>" + levels + filter + "</Control>");
         IhmpDataNodeTable table = new IhmpDataNodeTable();
         table.LoadXml(doc.DocumentElement, new StringWriter());
         return Ui.Find<DataGrid>(table);
      }

      [Theory]
      [InlineData("Full", "Line,Product,Temperature")]
      [InlineData("0;2", "Line,Temperature")]
      public void ShowsTheRowsOfTheDataFile_InTheViewedColumns(string viewedColumns, string headers)
      {
         // The value "*" on Line keeps all three recipes.
         DataGrid grid = Load(viewedColumns, string.Format(TopLevel, ""), string.Format(Filter, 0, "Line", "*", ""));

         Assert.Equal("A/Bread/220,A/Brioche/180,B/Cookies/190", Ui.Cells(grid));
         // "Full" shows every column, while "0;2" keeps columns 0 and 2: Line and Temperature.
         GridColumnStylesCollection columns = grid.TableStyles[0].GridColumnStyles;
         Assert.Equal(headers, string.Join(",", columns.Cast<DataGridColumnStyle>().Select(column => column.HeaderText)));
      }

      /// <summary>
      /// Line C matches nothing, so the grid reads as "". With "*", Bread's steps are Knead and
      /// Bake, and line A adds Brioche's Proof. Bake narrows Bread's steps to one.
      /// </summary>
      [Theory]
      [InlineData("Line", "B", "", "B/Cookies/190")]
      [InlineData("Line", "C", "", "")]
      [InlineData("Product", "Bread", "*", "Knead/10,Bake/35")]
      [InlineData("Line", "A", "*", "Knead/10,Bake/35,Proof/90")]
      [InlineData("Product", "Bread", "Bake", "Bake/35")]
      public void FiltersTheRowsByAValue_AndTheSubLevelsByANestedFilter(string name, string value, string stepValue, string rows)
      {
         // Without a nested filter the top-level rows show, even though the Step level is
         // declared; with one, the steps show.
         string nested = stepValue == "" ? "" : string.Format(Filter, 1, "Step", stepValue, "");
         DataGrid grid = Load("Full", string.Format(TopLevel, StepLevel), string.Format(Filter, 0, name, value, nested));

         Assert.Equal(rows, Ui.Cells(grid));
      }
   }
}
