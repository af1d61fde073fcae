/*
 * Exercises the CAD side: loading a drawing into a variant and the CAD tree, updating objects from
 * a change string, selection between CAD and tree, view filters, variant management, the property
 * page and the release on OnEndCad. TestEnv.Start(out drawing) gives the path of a drawing text
 * file that EditDrawing rewrites. In that file, tab-separated O lines give id, storey, kind and
 * text of an object, followed by its V value and A attribute lines, as the edits below show. Most
 * tests run AssignCadObjects first, so that some objects have costs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ArCalcCad;
using ArCalcCost;
using ArCalcDotNetDll;
using arDotNet.Provider.Cad;
using utilUIDotNet.Controls.Basic;
using Xunit;

namespace ArCalc.Tests
{
  public class DrawingTests
  {
    /// <summary>
    /// The CAD tree of the list container, read again on every use.
    /// </summary>
    private static ArCalcTreeView CadTree
    {
      get { return TestEnv.Field<ArCalcTreeView>(TestEnv.ListContainer, "tvCad"); }
    }

    /// <summary>
    /// The texts of one tree level in order, for comparing levels with arrays.
    /// </summary>
    private static string[] Texts(TreeNodeCollection nodes)
    {
      return nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
    }

    [Fact]
    public void SelectProjectShowsTheDrawingAndFindsTheSameVariantAgain()
    {
      string drawing;
      ArCalcMain main = TestEnv.Start(out drawing);
      // R1 is not in the tree as first built; it appears only after ShowAllObj.
      Assert.Null(CadTree.FindNode("R1"));
      int variantId = CadVariantBroker.CadVariant.Id;
      main.AssignCadObjects();
      // Selecting the same drawing again finds the variant stored before, with all 7 objects.
      main.SelectProject("P1", drawing, false);

      Assert.Equal(variantId, CadVariantBroker.CadVariant.Id);
      Assert.Equal(7, CadVariantBroker.CadVariant.CadObjects.Count);
      // The tree is grouped building, storey, kind in name order, then objects shown as "text
      // (id)". W1, which got costs, is eSelected; W4, which got none, is eUnSelected.
      TreeNode building = CadTree.Nodes[0];
      Assert.Equal("Haus A", building.Text);
      Assert.Equal(new[] { "Erdgeschoss", "Obergeschoss" }, Texts(building.Nodes));
      Assert.Equal(new[] { "Decke", "Fenster", "Wand" }, Texts(building.Nodes[0].Nodes));
      MultiSelTreeNode w1 = (MultiSelTreeNode)CadTree.FindNode("W1");
      Assert.Equal("Außenwand Nord (W1)", w1.Text);
      Assert.Equal(MultiSelTreeNode.eState.eSelected, w1.State);
      Assert.Equal(MultiSelTreeNode.eState.eUnSelected, ((MultiSelTreeNode)CadTree.FindNode("W4")).State);
    }

    [Fact]
    public void UpdateObjectsInsertsRefreshesMovesAndDeletes()
    {
      string drawing;
      ArCalcMain main = TestEnv.Start(out drawing);
      main.AssignCadObjects();
      Assert.Equal(12.6, CadVariantBroker.GetObjectByCADId("W1").Costs["C2.01010101"].Value);
      // W1's area goes from 12.6 to 20, W3 moves from storey 1 to 2, and W7 is appended with its
      // area and an attribute.
      TestEnv.EditDrawing(drawing, text => text
        .Replace("V\tFläche\t12.6", "V\tFläche\t20")
        .Replace("O\tW3\t1\t", "O\tW3\t2\t")
        + "O\tW7\t2\tWand\tNeue Wand\nV\tFläche\t7.5\nA\tLage\tinnen\n");

      // Each token is NEW, MOD or DEL followed by a CAD id. X9 is not in the drawing, and the
      // count below shows that its tokens leave no object: 7 objects, minus D1, plus W7, gives 7
      // again.
      main.UpdateObjects("NEWW7 MODW1 MODW3 DELD1 NEWX9 MODX9 DELX9");

      Assert.NotNull(CadTree.FindNode("W7"));
      // W1's cost follows the new area, and so does the element total: 20.
      Assert.Equal(20, CadVariantBroker.GetObjectByCADId("W1").Costs["C2.01010101"].Value);
      Assert.Equal(20, CostElementBroker.GetCostElementByName("C2.01010101").Value);
      Assert.Equal(2, CadVariantBroker.GetObjectByCADId("W3").StoreyId);
      Assert.Equal("Obergeschoss", CadTree.FindNode("W3").Parent.Parent.Text);
      Assert.Null(CadVariantBroker.GetObjectByCADId("D1"));
      Assert.Null(CadTree.FindNode("D1"));
      Assert.Equal(0L, TestEnv.Scalar("SELECT count(*) FROM cad_object_cost WHERE cost_name = 'C4.01010101'"));
      Assert.Equal(7L, TestEnv.Scalar("SELECT count(*) FROM cad_object"));
      Assert.Equal(20.0, TestEnv.Scalar("SELECT v.value FROM cad_object_value v JOIN cad_object o ON o.id = v.object_id WHERE o.cad_id = 'W1' AND v.value_kind_id = 1"));
    }

    [Fact]
    public void SelectCadObjectSelectsInTreeAndShowsTheObject()
    {
      ArCalcMain main = TestEnv.Start();
      main.AssignCadObjects();
      // The second argument 0 replaces the selection and 1 adds to it, so W2 and then W1 give the
      // order W2, W1.
      main.SelectCadObject("W2", 0);
      main.SelectCadObject("W1", 1);
      Assert.Equal(new[] { "W2", "W1" }, main.GetSelectedObjs());
      main.SelectCadObjectList(new List<string> { "W3", "W2" });
      Assert.Equal(new[] { "W3", "W2" }, main.GetSelectedObjs());
      // die Tastatur wählt wie ein Klick; ein neu aufgebauter Baum hat nichts gewählt
      CadTree.SelectedNode = CadTree.FindNode("W1");
      Assert.Equal(new[] { "W1" }, main.GetSelectedObjs());
      // ShowAllObj rebuilds the tree, so nothing is selected; the second call returns to the
      // previous view.
      main.ShowAllObj();
      Assert.Empty(main.GetSelectedObjs());
      main.ShowAllObj();
      main.SelectCadObjectList(new List<string> { "W3", "W2" });

      DetailContainer detail = TestEnv.DetailContainer;
      // The detail shows W2, the last object of the list W3, W2.
      Assert.Equal(CadVariantBroker.GetObjectByCADId("W2"), detail.CadDataMod);
      string[][] values = detail.ValAttr.Items.Cast<ListViewItem>().Select(i => new[] { i.Text, i.SubItems[1].Text }).ToArray();
      // Values are formatted with F3 in the current culture, hence ToString here rather than a
      // fixed string.
      Assert.Contains(new[] { "Fläche", 13.1.ToString("F3") }, values);
      Assert.Contains(new[] { "Fläche.Maurer", 5.0.ToString("F3") }, values);
      Assert.Contains(new[] { "Material", "Beton" }, values);
      string[][] formulas = detail.Formulas.Items.Cast<ListViewItem>().Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToArray();
      // Formula rows sum up for one value: 4.50*2.80 = 12.6 plus 0.50*1.00 gives 13.1, shown on
      // the first row only.
      Assert.Equal(new[] { "Fläche", "Wand Süd", "4.50*2.80", 13.1.ToString("F3") }, formulas[0]);
      Assert.Equal(new[] { "", "Brüstung", "+0.50*1.00", "" }, formulas[1]);
      Assert.StartsWith("C2.01010102 [m2] : Beton 20 cm", detail.Costs.Items[0].Text);
      Assert.Equal("C2.01", detail.CostElement.Name);

      // With FollowObject on, selecting W4 expands W4's parent and collapses W1's.
      main.FollowObject();
      main.SelectCadObject("W4", 0);
      Assert.True(CadTree.FindNode("W4").Parent.IsExpanded);
      Assert.False(CadTree.FindNode("W1").Parent.IsExpanded);
      // das Zuklappen verschiebt die Auswahl des Steuerelements, gewählt bleibt, was der Benutzer gewählt hat
      main.SelectCadObject("W1", 1);
      Assert.Equal(new[] { "W4", "W1" }, main.GetSelectedObjs());
    }

    [Fact]
    public void ViewCommandsFilterAndSelectTheCadTree()
    {
      string drawing;
      ArCalcMain main = TestEnv.Start(out drawing);
      main.AssignCadObjects();
      // CadObjMode puts the kinds at the top level; ShowAllObj adds Raum. Calling both a second
      // time brings back the building tree.
      main.CadObjMode();
      Assert.Equal(new[] { "Decke", "Fenster", "Wand" }, Texts(CadTree.Nodes));
      main.ShowAllObj();
      Assert.Equal(new[] { "Decke", "Fenster", "Raum", "Wand" }, Texts(CadTree.Nodes));
      main.ShowAllObj();
      main.CadObjMode();
      Assert.Equal("Haus A", CadTree.Nodes[0].Text);
      main.ObjNotAssigned();
      // Among the drawing's ids, only W4 is still in the tree, as the one object without costs.
      Assert.Equal(new[] { "W4" }, Bauad.GetObjectIds().Where(id => CadTree.FindNode(id) != null));
      main.ObjNotAssigned();

      // NotAssigned and Assigned select the objects without and with costs; every object in this
      // drawing is in one of the two lists.
      main.NotAssigned();
      Assert.Equal(new[] { "W4" }, main.GetSelectedObjs());
      main.Assigned();
      Assert.Equal(new[] { "D1", "F1", "W1", "W2", "W3" }, main.GetSelectedObjs().OrderBy(id => id));

      // W8 is added to the drawing but not to the database, so NotInDB reports it in a message.
      TestEnv.EditDrawing(drawing, text => text + "O\tW8\t1\tWand\tNachtrag\n");
      main.OnLoadDrawing();
      List<string> messages = TestEnv.Answer(TestEnv.Result(DialogResult.OK));
      main.NotInDB();
      Assert.Contains("W8", messages.Single());

      // Another session's changes are imitated in the database: D1's cost is removed and a row for
      // Z1 is inserted. After NEWZ1, D1 has no costs and Z1 appears in the tree.
      TestEnv.Scalar("DELETE FROM cad_object_cost WHERE cost_name = 'C4.01010101'");
      TestEnv.Scalar("INSERT INTO cad_object (variant_id, cad_id, building_id, storey_id, object_kind_id, display_text) SELECT variant_id, 'Z1', 1, 1, 1, 'andere Sitzung' FROM cad_object LIMIT 1");
      TestEnv.EditDrawing(drawing, text => text + "O\tZ1\t1\tWand\tandere Sitzung\n");
      main.UpdateObjects("NEWZ1");
      Assert.Empty(CadVariantBroker.GetObjectByCADId("D1").Costs);
      Assert.NotNull(CadTree.FindNode("Z1"));

      // These commands also switch the tab page of the list container.
      main.EkgBaumAnsicht();
      Assert.Equal("tpKosten", TestEnv.Field<TabControl>(TestEnv.ListContainer, "tabList").SelectedTab.Name);
      main.Projekt();
      Assert.Equal("tpProjekt", TestEnv.Field<TabControl>(TestEnv.ListContainer, "tabList").SelectedTab.Name);
    }

    [Fact]
    public void ManageVariantenDeletesTheSelectedVariant()
    {
      string drawing;
      ArCalcMain main = TestEnv.Start(out drawing);
      // A copy of the drawing named Umbau.txt makes SelectProject create a second variant "Umbau"
      // for P2.
      string other = Path.Combine(Path.GetDirectoryName(drawing), "Umbau.txt");
      File.Copy(drawing, other);
      main.SelectProject("P2", other, false);
      main.SelectProject("P1", drawing, false);

      string[] listed = null;
      // The handler records the listing as "project:first variant" only on its first call, deletes
      // the named variant and then closes the dialog with Cancel.
      Action<Form> delete(string variant) => form =>
      {
        ArCalcTreeView tv = TestEnv.Field<ArCalcTreeView>(form, "tvPrj");
        listed = listed ?? tv.Nodes.Cast<TreeNode>().Select(n => n.Text + ":" + n.Nodes[0].Text).ToArray();
        tv.SelectNode(tv.FindNode(variant), false);
        TestEnv.Click(form, "btnDelete");
        form.DialogResult = DialogResult.Cancel;
      };
      TestEnv.Answer(delete("Umbau"));
      main.ManageVarianten();

      Assert.Equal(new[] { "P1:Haus", "P2:Umbau" }, listed);
      Assert.Equal(0L, TestEnv.Scalar("SELECT count(*) FROM cad_variant WHERE name = 'Umbau'"));
      Assert.Equal(1L, TestEnv.Scalar("SELECT count(*) FROM cad_variant WHERE name = 'Haus'"));

      // die Variante der offenen Zeichnung: die Zeichnung bekommt wieder eine, NEW geht
      int variantId = CadVariantBroker.CadVariant.Id;
      // Haus is the variant of the open drawing; after its deletion, NEWW1 gives the drawing a new
      // variant id and W1 is back in the tree.
      TestEnv.Answer(delete("Haus"));
      main.ManageVarianten();
      main.UpdateObjects("NEWW1");
      Assert.NotEqual(variantId, CadVariantBroker.CadVariant.Id);
      Assert.NotNull(CadTree.FindNode("W1"));
    }

    [Fact]
    public void ShowPropertyPageShowsThePropertyFormOfTheObject()
    {
      ArCalcMain main = TestEnv.Start();
      // The host form is shown so the controls exist, and DoEvents runs the messages that are
      // waiting before the checks.
      ArCalcHost.HostForm host = new ArCalcHost.HostForm(main);
      host.Show();
      main.SelectCadObject("W1", 0);
      main.ShowPropertyPage();
      Application.DoEvents();

      DetailContainer detail = TestEnv.DetailContainer;
      // The property form fills the property tab page, and its grid shows the CadDataMod of W1.
      Assert.Same(detail.TabPageProperty, TestEnv.Field<TabControl>(detail, "tabCad").SelectedTab);
      Form propertyForm = TestEnv.Field<Form>(TestEnv.ListContainer, "m_propertyForm");
      Assert.Same(detail.TabPageProperty, propertyForm.Parent);
      Assert.Equal(detail.TabPageProperty.ClientSize, propertyForm.Size);
      Assert.Same(CadVariantBroker.GetObjectByCADId("W1"), TestEnv.Field<PropertyGrid>(TestEnv.ListContainer, "m_propertyGrid").SelectedObject);
      host.Close();
    }

    [Fact]
    public void OnEndCadReleasesAndSelectProjectWorksAgain()
    {
      string drawing;
      ArCalcMain main = TestEnv.Start(out drawing);
      // OnEndCad clears the cost elements, the file name and the object ids; SelectProject
      // afterwards loads all 7 objects again.
      main.OnEndCad();
      Assert.Empty(CostElementBroker.CostElements);
      Assert.Null(Bauad.FileName);
      Assert.Empty(Bauad.GetObjectIds());

      main.SelectProject("P1", drawing, false);
      Assert.NotEmpty(CostElementBroker.CostElements);
      Assert.Equal(7, Bauad.GetObjectIds().Count);
      Assert.NotNull(CadTree.FindNode("W1"));
    }
  }
}
