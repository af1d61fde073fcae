/*
 * Exercises the cost side of ArCalc through the main object's commands: the catalogue and rule
 * trees with their filters, the dialog for cost-assignment rules, automatic and manual assignment
 * of costs to CAD objects, and creating, renaming and deleting catalogue elements. Each test
 * begins with TestEnv.Start. Answers for the dialogs and messages a command opens are set up with
 * TestEnv.Answer before that command runs. Results are read from the tree views of the list
 * container, the detail container, the brokers' objects and SQL counts. The helpers below wrap the
 * tree lookup, single selection, cost lookup and rule insertion the tests repeat.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ArCalcCad;
using ArCalcCost;
using ArCalcDotNetDll;
using CutilDotNet.Clipboard;
using Xunit;

namespace ArCalc.Tests
{
  public class CostTests
  {
    /// <summary>
    /// Finds a tree view of the list container by its field name, such as "tvKatalog", "tvRegeln"
    /// or "tvCad".
    /// </summary>
    private static ArCalcTreeView Tree(string name)
    {
      return TestEnv.Field<ArCalcTreeView>(TestEnv.ListContainer, name);
    }

    /// <summary>
    /// Replaces the tree's selection with the node of that name, as a click without Ctrl or Shift
    /// would, so the next command works on it.
    /// </summary>
    private static void Select(string tree, string name)
    {
      Tree(tree).SelectNode(Tree(tree).FindNode(name), false);
    }

    /// <summary>
    /// Gives -1 when the object has no cost of that name, so a test can assert that a cost is
    /// absent.
    /// </summary>
    private static double Cost(string cadId, string costName)
    {
      CadObjectCostMod cost = CadVariantBroker.GetObjectByCADId(cadId).GetCadObjectCostByName(costName);
      return cost == null ? -1 : cost.Value;
    }

    /// <summary>
    /// Every rule added here is for object kind 1 and value kind 1; the assigns are reloaded right
    /// after the insert so later commands see the rule.
    /// </summary>
    private static void AddRule(string costName, string formula, string condition, int prio)
    {
      CostAssignBroker.InsertCostAssign(new CostAssignMod { CostName = costName, ObjectKindId = 1, ValueKindId = 1, Formula = formula, Conditions = condition, Prio = prio });
      CostElementBroker.LoadCostAssigns();
    }

    /// <summary>
    /// C4.01010101 goes on D1 and C2.01010101 on W1, and the catalogue text ends with the summed
    /// value: C2.0101 shows 12.600, carried up from W1's 12.6 under C2.01010101.
    /// </summary>
    [Fact]
    public void CostTreeShowsValuesAndFilters()
    {
      ArCalcMain main = TestEnv.Start();
      main.DoDragDropOf("C4.01010101", "D1");
      main.DoDragDropOf("C2.01010101", "W1");
      main.EkgBaumAnsicht();
      Assert.Equal("C4.01010101 Betondecke 25 cm  (48.000)", Tree("tvKatalog").FindNode("C4.01010101").Text);
      Assert.Equal("C2.0101 Außenwand tragend  (12.600)", Tree("tvKatalog").FindNode("C2.0101").Text);

      // Only branches that have assignments stay: E and C2.02 disappear, while C4.01010101
      // remains.
      main.ShowEkpWithAssign();
      Assert.Null(Tree("tvKatalog").FindNode("E"));
      Assert.Null(Tree("tvKatalog").FindNode("C2.02"));
      Assert.NotNull(Tree("tvKatalog").FindNode("C4.01010101"));

      // auch mit ShowWith folgt der Baum nur der Auswahl
      main.SelectCadObject("W1", 0);
      // With W1 selected, only W1's element C2.01010101 is left, not D1's C4.01010101; ShowAllEkp
      // then brings back the whole catalogue, E included.
      main.NurSelCadObjs();
      Assert.Null(Tree("tvKatalog").FindNode("C4.01010101"));
      Assert.NotNull(Tree("tvKatalog").FindNode("C2.01010101"));
      main.NurSelCadObjs();
      main.ShowAllEkp();
      Assert.NotNull(Tree("tvKatalog").FindNode("E"));

      // The element kinds list shows the level above (C2.01), the selected C2.0101 itself and the
      // elements below it, in tree order.
      Select("tvKatalog", "C2.0101");
      Assert.Equal(new[] { "C2.01", "C2.0101", "C2.010101", "C2.01010101", "C2.01010102" },
        TestEnv.DetailContainer.ElemArten.Items.Cast<CostElementMod>().Select(c => c.Name));
    }

    /// <summary>
    /// The OK button is pressed four times: with an empty formula, with the incomplete "Fläche *",
    /// with the unaccepted condition "Dachneigung &gt; 3", and finally with valid input. Each of
    /// the three rejections shows a message containing "Fehler in der", answered by one of the
    /// three OK results.
    /// </summary>
    [Fact]
    public void CostAssignDlgChecksStoresAndShowsRules()
    {
      ArCalcMain main = TestEnv.Start();
      Select("tvRegeln", "C2.01010102");
      List<string> messages = TestEnv.Answer(dlg =>
      {
        ComboBox kinds = TestEnv.Field<ComboBox>(dlg, "cbxObjectKind");
        kinds.SelectedIndex = kinds.FindStringExact("Wand");
        TextBox formula = TestEnv.Field<TextBox>(dlg, "tbFormula");
        TextBox condition = TestEnv.Field<TextBox>(dlg, "tbCondition");
        TestEnv.Click(dlg, "btnOK");
        formula.Text = "Fläche *";
        TestEnv.Click(dlg, "btnOK");
        formula.Text = "Fläche.Maurer * 2";
        condition.Text = "Dachneigung > 3";
        TestEnv.Click(dlg, "btnOK");
        condition.Text = "Material = \"Beton\"";
        // Prio is typed into the NumericUpDown's inner TextBox, as a user would, rather than set
        // through Value.
        TestEnv.Field<NumericUpDown>(dlg, "udPrio").Controls.OfType<TextBox>().Single().Text = "4";
        TestEnv.Click(dlg, "btnOK");
      }, TestEnv.Result(DialogResult.OK), TestEnv.Result(DialogResult.OK), TestEnv.Result(DialogResult.OK));
      main.NewCostAssign();

      Assert.Equal(3, messages.Count(m => m.Contains("Fehler in der")));
      // C2.01010102 already has a rule with the Beton-and-außen condition, so the new rule is the
      // other one. Names are stored as placeholders: "Fläche.Maurer * 2" becomes "&1.1 * 2" and
      // Material becomes $1, the same text as in the database row.
      CostAssignMod rule = CostElementBroker.GetCostElementByName("C2.01010102").CostAssigns.Values.Single(r => r.Conditions != "$1 = \"Beton\" AND $3 = \"außen\"");
      Assert.Equal("&1.1 * 2", rule.Formula);
      Assert.Equal(4, rule.Prio);
      Assert.Equal("$1 = \"Beton\"", TestEnv.Scalar("SELECT conditions FROM cost_assign WHERE id = " + rule.Id));

      // mit der Tastatur gewählt
      Tree("tvRegeln").SelectedNode = Tree("tvRegeln").FindNode("C2.01010102").Nodes.Cast<KatalogTreeNode>().Single(n => n.AssignId == rule.Id);
      // ModCostAssign shows the stored "&1.1 * 2" with names again, as "Fläche.Maurer * 2"; Cancel
      // closes the dialog.
      string shownFormula = null;
      TestEnv.Answer(dlg =>
      {
        shownFormula = TestEnv.Field<TextBox>(dlg, "tbFormula").Text;
        dlg.DialogResult = DialogResult.Cancel;
      });
      main.ModCostAssign();
      Assert.Equal("Fläche.Maurer * 2", shownFormula);

      // The rule node is found by its AssignId under the element node, and the deletion is
      // confirmed with Yes.
      main.EkgBaumAnsicht();
      TestEnv.Field<TabControl>(TestEnv.ListContainer, "tabList").SelectedTab = TestEnv.Field<TabPage>(TestEnv.ListContainer, "tpRegeln");
      Tree("tvRegeln").SelectNode(Tree("tvRegeln").FindNode("C2.01010102").Nodes.Cast<KatalogTreeNode>().Single(n => n.AssignId == rule.Id), false);
      TestEnv.Answer(TestEnv.Result(DialogResult.Yes));
      main.DelCostAssign();
      Assert.Equal(0L, TestEnv.Scalar("SELECT count(*) FROM cost_assign WHERE id = " + rule.Id));
    }

    /// <summary>
    /// The assigner dialog offers one row per value name, with the name in the third column; row 1
    /// picks "Fläche.Maurer". Thus W2 gets its 5.0 under C2.01010102, W1 gets 12.6 under
    /// C2.01010101 but nothing under C2.01, and W4 gets 11.2 under C2.01, so C2.01 sums to 12.6 +
    /// 5.0 + 11.2 = 28.8.
    /// </summary>
    [Fact]
    public void AssignCadObjectsFollowsTheRules()
    {
      ArCalcMain main = TestEnv.Start();
      AddRule("C2.01010102", "&1.1", "$1 = \"Beton\"", 1);
      AddRule("C2.01", "&1", "$3 = \"außen\"", 0);
      string[] offered = null;
      TestEnv.Answer(dlg =>
      {
        DataGridView grid = TestEnv.Field<DataGridView>(dlg, "dvAssigns");
        offered = grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[2].Value).ToArray();
        grid.Rows[1].Selected = true;
        TestEnv.Click(dlg, "btnOK");
      });
      main.AssignCadObjects();

      Assert.Equal(new[] { "Fläche", "Fläche.Maurer" }, offered);
      Assert.Equal(5.0, Cost("W2", "C2.01010102"));
      Assert.Equal(12.6, Cost("W1", "C2.01010101"));
      Assert.Equal(-1, Cost("W1", "C2.01"));
      Assert.Equal(11.2, Cost("W4", "C2.01"));
      Assert.Equal(1, Cost("F1", "E3.0101"));
      // Compared to 6 decimal places, since the sum is a double.
      Assert.Equal(12.6 + 5.0 + 11.2, CostElementBroker.GetCostElementByName("C2.01").Value, 6);
    }

    [Fact]
    public void AssignerDlgCancelStopsTheAssignment()
    {
      TestEnv.Start();
      using (AssignerDlg dlg = new AssignerDlg())
      {
        // The cancel handler is invoked before AssignObjects receives the dialog, and afterwards
        // no cost row exists.
        TestEnv.Call(dlg, "btnCancel_Click", dlg, System.EventArgs.Empty);
        new CostAssigner(false, Point.Empty).AssignObjects(dlg);
      }
      Assert.Equal(0L, TestEnv.Scalar("SELECT count(*) FROM cad_object_cost"));
    }

    [Fact]
    public void ManualAssignmentsAndTheirRemoval()
    {
      // W1 and W4 are selected and C2.01010101 chosen on the rules tab; the manual assignment
      // gives W1 its 12.6 and W4 the value 1, with W4's cost flagged as not automatic.
      ArCalcMain main = TestEnv.Start();
      main.SelectCadObjectList(new List<string> { "W1", "W4" });
      TestEnv.Field<TabControl>(TestEnv.ListContainer, "tabList").SelectedTab = TestEnv.Field<TabPage>(TestEnv.ListContainer, "tpRegeln");
      Select("tvRegeln", "C2.01010101");
      main.ManualCadObjects();
      Assert.Equal(12.6, Cost("W1", "C2.01010101"));
      Assert.Equal(1, Cost("W4", "C2.01010101"));
      Assert.False(CadVariantBroker.GetObjectByCADId("W4").Costs["C2.01010101"].Auto);
      Assert.StartsWith("C2.01010101", TestEnv.DetailContainer.Costs.Items[0].Text);

      // Builds the data of a drag out of ArCalc, the element name as string parameter "Value1",
      // and passes it through GetBuffer as the drop would receive it.
      EliteClipboardData drag = new EliteClipboardData("ArCalc");
      drag.ParamList.Add(new ClipboardDataParamString("Value1", "C4.01010101"));
      ClipboardData dropped = new ClipboardData(drag.GetBuffer());
      DragDropEffects effect = DragDropEffects.None;
      Assert.True(main.HandleDragEnter(0, 0, dropped, ref effect));
      Select("tvRegeln", "C4.01010101");
      Assert.True(main.HandleDragDrop(0, 0, dropped, new List<string> { "D1" }));
      Assert.Equal(48, Cost("D1", "C4.01010101"));
      // die Elementarten, aus denen gezogen wird, bleiben; das gezeigte W4 hat Kosten unter C2.01
      Assert.Equal("C4.01", TestEnv.DetailContainer.CostElement.Name);

      // Mono zieht nur serialisierbare Daten
      Assert.True(Tree("tvCad").FindNode("W2").Parent.GetType().IsSerializable);
      // Dropping C2.02010101 on W2's parent node assigns it to the objects under that node: W2
      // gets 1 and W3 8.4.
      TestEnv.ListContainer.AddCadToEkg((CadTreeNode)Tree("tvCad").FindNode("W2").Parent, CostElementBroker.GetCostElementByName("C2.02010101"));
      Assert.Equal(1, Cost("W2", "C2.02010101"));
      Assert.Equal(8.4, Cost("W3", "C2.02010101"));

      // Deleting W4's node under C2.01010101 removes W4's cost of 1, so the element's total falls
      // from 13.6 back to W1's 12.6.
      main.EkgBaumAnsicht();
      Tree("tvKatalog").SelectNode(Tree("tvKatalog").FindNode("C2.01010101").Nodes["W4"], false);
      TestEnv.Answer(TestEnv.Result(DialogResult.Yes));
      main.DelCostAssign();
      Assert.Equal(-1, Cost("W4", "C2.01010101"));
      Assert.Equal(12.6, CostElementBroker.GetCostElementByName("C2.01010101").Value);

      // After Yes, DelAllAssign removes every cost row, and the root C totals 0.
      TestEnv.Answer(TestEnv.Result(DialogResult.Yes));
      main.DelAllAssign();
      Assert.Equal(0L, TestEnv.Scalar("SELECT count(*) FROM cad_object_cost"));
      Assert.Equal(0, CostElementBroker.GetCostElementByName("C").Value);
    }

    [Fact]
    public void CatalogElementsAreCreatedRenamedAndDeleted()
    {
      ArCalcMain main = TestEnv.Start();
      main.EkgBaumAnsicht();
      // With C2.010101 selected, NewTeilelement shows a message naming "Ebene 3", answered with
      // OK, and NewDetailElement takes the name Lehmstein. The new element is numbered after
      // C2.01010101 and C2.01010102 as C2.01010103, at level 6, and appears in the rules tree as
      // well.
      Select("tvKatalog", "C2.010101");
      List<string> messages = TestEnv.Answer(TestEnv.Result(DialogResult.OK), TestEnv.Name("Lehmstein"));
      main.NewTeilelement();
      main.NewDetailElement();
      Assert.Contains("Ebene 3", messages[0]);
      Assert.Equal(6, (int)TestEnv.Scalar("SELECT level FROM cost_element WHERE name = 'C2.01010103' AND bezeichnung = 'Lehmstein'"));
      Assert.NotNull(Tree("tvRegeln").FindNode("C2.01010103"));

      // The rename changes both the node text and the stored bezeichnung.
      Select("tvKatalog", "C2.01010103");
      TestEnv.Answer(TestEnv.Name("Lehmstein 20 cm"));
      main.EditDetailElement();
      Assert.Equal("C2.01010103 Lehmstein 20 cm", Tree("tvKatalog").FindNode("C2.01010103").Text);
      Assert.Equal("Lehmstein 20 cm", TestEnv.Scalar("SELECT bezeichnung FROM cost_element WHERE name = 'C2.01010103'"));

      TestEnv.Answer(TestEnv.Result(DialogResult.Yes));
      main.DelDetailElement();
      Assert.Equal(0L, TestEnv.Scalar("SELECT count(*) FROM cost_element WHERE name = 'C2.01010103'"));
      Assert.Null(Tree("tvKatalog").FindNode("C2.01010103"));

      // An element that has an assigned object is not deleted: the message mentions "zugeordnet"
      // and the element remains.
      main.DoDragDropOf("C2.01010101", "W1");
      Select("tvKatalog", "C2.01010101");
      messages = TestEnv.Answer(TestEnv.Result(DialogResult.OK));
      main.DelDetailElement();
      Assert.Contains("zugeordnet", messages.Single());
      Assert.NotNull(CostElementBroker.GetCostElementByName("C2.01010101"));
    }
  }

  internal static class MainExtensions
  {
    /// <summary>
    /// zieht eine Elementart auf Objekte im CAD
    /// </summary>
    public static void DoDragDropOf(this ArCalcMain main, string costName, params string[] cadIds)
    {
      // main only lets the call read as a command; the drop itself goes to the list container with
      // the ids as a list.
      TestEnv.ListContainer.DoDragDrop(costName, cadIds.ToList());
    }
  }
}
