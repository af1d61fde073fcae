/*
 * Drives the material dialogs and the master-data import through their forms, then checks the
 * brokers and the database. Each test first queues dialog answers with TestEnv.Answer and then
 * triggers the action that opens them. The answers are consumed in the order in which the modal
 * dialogs appear, and every dialog seen is logged to the returned message list. OpenFile and Check
 * build answers for the file dialog and the import dialog. Stammdaten writes temporary import
 * files, and Synonyms reads back the synonym list of a general term in sorted order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ArCalcCad;
using ArCalcCad.Util;
using ArCalcCost;
using ArCalcDotNetDll;
using ClosedXML.Excel;
using Xunit;

namespace ArCalc.Tests
{
  public class MaterialTests
  {
    /// <summary>
    /// The term must exist, because the lookup result is dereferenced directly; the values come
    /// back sorted, so tests can compare them with a fixed array.
    /// </summary>
    private static string[] Synonyms(string oberbegriff)
    {
      return CadSubstValueBroker.GetSubstValueByDescAndAttrId(oberbegriff, ArCalcCadConst.AttrIdMaterial).Subst.Values.Select(s => s.Value).OrderBy(s => s).ToArray();
    }

    private static Action<Form> OpenFile(string path)
    {
      // Types the path into the first editable combo box of the file dialog and presses the button
      // captioned "Open".
      return form =>
      {
        form.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
        form.Controls.OfType<Button>().First(b => b.Text == "Open").PerformClick();
      };
    }

    private static Action<Form> Check(params string[] boxes)
    {
      return form =>
      {
        foreach (string box in boxes)
          TestEnv.Field<CheckBox>(form, box).Checked = true;
        TestEnv.Click(form, "btnExec");
      };
    }

    private static string Stammdaten(string version, params string[] lines)
    {
      string path = Path.Combine(Path.GetTempPath(), "arcalc-stamm-" + Guid.NewGuid().ToString("N") + ".txt");
      File.WriteAllLines(path, new[] { "Test", version }.Concat(lines), Encoding.UTF8);
      return path;
    }

    private static void ImportStamm()
    {
      // The dialogs this opens are answered only if TestEnv.Answer was called before.
      TestEnv.Field<ToolStripMenuItem>(TestEnv.ListContainer, "menuImportStamm").PerformClick();
    }

    [Fact]
    public void UnknownMaterialsBecomeKnown()
    {
      ArCalcMain main = TestEnv.Start();
      string[] unknownBefore = null, unknownAfter = null;
      bool selectionShown = false;
      // Dialogs in order: [0] this material dialog; [1] and [2] the name dialogs for the two
      // general terms; [3] the message that "beton" already exists (Beton differs only in case),
      // answered OK; then the names for the synonym and for the rename.
      List<string> messages = TestEnv.Answer(dlg =>
      {
        ListBox unknown = TestEnv.Field<ListBox>(dlg, "lbUnknown");
        ArCalcTreeView tv = TestEnv.Field<ArCalcTreeView>(dlg, "tvMat");
        unknownBefore = unknown.Items.Cast<string>().ToArray();
        TestEnv.Click(dlg, "btnOberbegriff");
        TestEnv.Click(dlg, "btnOberbegriff");
        unknown.SelectedItem = "Holz-Metall";
        // Taking the selected unknown value Holz-Metall under the new term Holz is expected to
        // empty the unknown list.
        tv.SelectNode(tv.Nodes.Cast<TreeNode>().Single(n => n.Text == "Holz"), false);
        TestEnv.Click(dlg, "btnTake");
        unknownAfter = unknown.Items.Cast<string>().ToArray();
        // der Baum ist neu aufgebaut: gewählt ist nur, was er als gewählt zeigt; die Tastatur wählt wie ein Klick
        selectionShown = tv.SelectedNodes.SequenceEqual(tv.SelectedNode == null ? new TreeNode[0] : new[] { tv.SelectedNode });
        tv.SelectedNode = tv.Nodes.Cast<TreeNode>().Single(n => n.Text == "Holz");
        TestEnv.Click(dlg, "btnSynonym");
        TreeNode fichte = tv.Nodes.Cast<TreeNode>().Single(n => n.Text == "Holz").Nodes.Cast<TreeNode>().Single(n => n.Text == "Fichte");
        // The private double-click handler is called directly with a left double click on Fichte;
        // its name dialog is answered with "Lärche", which renames the synonym.
        TestEnv.Call(dlg, "tvMat_NodeMouseDoubleClick", tv, new TreeNodeMouseClickEventArgs(fichte, MouseButtons.Left, 2, 0, 0));
        tv.SelectNode(tv.Nodes.Cast<TreeNode>().Single(n => n.Text == "Beton").Nodes.Cast<TreeNode>().Single(n => n.Text == "Ortbeton"), false);
        TestEnv.Click(dlg, "btnDelete");
        // Cancel only closes the dialog: the assertions below expect every change made inside it
        // to be already stored.
        dlg.DialogResult = DialogResult.Cancel;
      }, TestEnv.Name("Holz"), TestEnv.Name("beton"), TestEnv.Result(DialogResult.OK), TestEnv.Name("Fichte"), TestEnv.Name("Lärche"));
      // Blocks while the modal dialog runs; the timer set up by Answer fires during its message
      // loop.
      main.ShowUnknownMatDlg(true);

      Assert.Equal(new[] { "Holz", "Holz-Metall" }, unknownBefore);
      Assert.Empty(unknownAfter);
      Assert.True(selectionShown);
      Assert.Contains("'beton' ist schon vorhanden", messages[3]);
      Assert.Equal(new[] { "Holz-Metall", "Lärche" }, Synonyms("Holz"));
      Assert.Equal(new[] { "Stahlbeton" }, Synonyms("Beton"));
      // One row for each of the three values; Fichte is gone after the rename.
      Assert.Equal(3L, TestEnv.Scalar("SELECT count(*) FROM subst_value WHERE value IN ('Holz', 'Holz-Metall', 'Lärche')"));

      // A priority-4 rule of kind 3 whose condition uses the new term Holz; F1 is expected to get
      // exactly this rule.
      CostAssignBroker.InsertCostAssign(new CostAssignMod { CostName = "E3.0101", ObjectKindId = 3, ValueKindId = 4, Formula = "&4", Conditions = "$1 = \"Holz\"", Prio = 4 });
      CostElementBroker.LoadCostAssigns();
      Assert.Equal(4, ArCalcFunction.GetAssignsByObjKind(CadVariantBroker.GetObjectByCADId("F1"), CostElementBroker.GetCostElementByName("E3.0101")).Single().Prio);
    }

    [Fact]
    public void GenerateSynonymReportWritesTheWorkbook()
    {
      TestEnv.Start();
      string path = Path.Combine(Path.GetTempPath(), "Synonyme.xlsx");
      // Deleting first ensures the workbook read below is the new one; File.Delete does not throw
      // when the file is missing.
      File.Delete(path);
      ArCalcMain.GenerateSynonymReport();
      using (XLWorkbook workbook = new XLWorkbook(path))
      {
        // Skip(1) drops the first used row; the next one is the header, followed by one row for
        // each general term and synonym pair.
        string[] rows = workbook.Worksheet("Synonyme").RowsUsed().Skip(1).Select(r => r.Cell(1).GetString() + "/" + r.Cell(2).GetString() + "/" + r.Cell(3).GetString()).ToArray();
        Assert.Equal(new[] { "Attribut/Oberbegriff/Synonym", "Material/Backstein/Ziegel", "Material/Beton/Ortbeton", "Material/Beton/Stahlbeton", "Material/Kalksandstein/KS" }, rows);
      }
    }

    [Fact]
    public void ImportStammImportsTheCheckedKinds()
    {
      TestEnv.Start();
      string info = null;
      bool regelnVisible = true;
      // Answers in order: the import dialog (record whether cbxRegeln is visible, tick four
      // sections, run), the file dialog with the example file, and then the form that shows the
      // log in textBoxInfo.
      TestEnv.Answer(form =>
      {
        regelnVisible = TestEnv.Field<CheckBox>(form, "cbxRegeln").Visible;
        Check("cbxMat", "cbxPartition", "cbxTexte", "cbxINI")(form);
      }, OpenFile(Path.Combine(TestEnv.Root, "example", "Stammdaten.txt")), form =>
      {
        info = TestEnv.Field<TextBox>(form, "textBoxInfo").Text;
        form.DialogResult = DialogResult.Cancel;
      });
      ImportStamm();

      Assert.False(regelnVisible);
      Assert.Contains("[Material]: 3 Zeilen gelesen", info);
      Assert.Contains("[Texte]: 2 Zeilen gelesen", info);
      // Only the ticked sections are read, so the unticked Farben section must not appear in the
      // log.
      Assert.DoesNotContain("[Farben]", info);
      Assert.Equal(new[] { "Fichte", "Lärche" }, Synonyms("Holz"));
      Assert.Equal(new[] { "Ortbeton", "Sichtbeton", "Stahlbeton" }, Synonyms("Beton"));
      // Kalksandstein existed in the base data, and the import without cbxBoxMatAdd is expected to
      // remove it; compare AddedMaterialsCorrectUserSubstitutions.
      Assert.Null(CadSubstValueBroker.GetSubstValueByDescAndAttrId("Kalksandstein", ArCalcCadConst.AttrIdMaterial));
      Assert.Equal("1,3", TestEnv.Scalar("SELECT string_agg(unter::text, ',' ORDER BY unter) FROM npk_text"));
      Assert.Equal(2L, TestEnv.Scalar("SELECT count(*) FROM stamm_data WHERE section = 'Schichtarten'"));
      // INI lines are stored as they are, key and value separated by a tab.
      Assert.Equal("Waehrung\tCHF", TestEnv.Scalar("SELECT data FROM stamm_data WHERE section = 'INI'"));
    }

    [Fact]
    public void ImportStammRefusesWrongFilesAndAsksForOlderOnes()
    {
      TestEnv.Start();
      string withoutVersion = Stammdaten("Version 2.1", "[INI]", "a\tb");
      string tooOld = Stammdaten("DBVersion: 1.5", "[INI]", "a\tb");
      string older = Stammdaten("DBVersion: 2.0", "[INI]", "a\tb");
      // Each of the first three attempts shows three dialogs (import, file, message), so their
      // messages land at indexes 2, 5 and 8. The fourth attempt has no file dialog: import [9],
      // message [10].
      List<string> messages = TestEnv.Answer(
        Check("cbxINI"), OpenFile(withoutVersion), TestEnv.Result(DialogResult.OK),
        Check("cbxINI"), OpenFile(tooOld), TestEnv.Result(DialogResult.OK),
        Check("cbxINI"), OpenFile(older), TestEnv.Result(DialogResult.No),
        Check(), TestEnv.Result(DialogResult.OK));
      // Four menu clicks consume the queued answers in the order given.
      for (int i = 0; i < 4; i++)
        ImportStamm();

      Assert.Contains("Version ? lassen sich nicht", messages[2]);
      Assert.Contains("Version 1.5 lassen sich nicht", messages[5]);
      // "2.0" appears in the message as version 2, and the database version as 2.1.
      Assert.Contains("Version 2, die Datenbank 2.1", messages[8]);
      Assert.Contains("nichts ausgewählt", messages[10]);
      // None of the four attempts may store anything.
      Assert.Equal(0L, TestEnv.Scalar("SELECT count(*) FROM stamm_data"));
    }

    [Fact]
    public void AddedMaterialsCorrectUserSubstitutions()
    {
      TestEnv.Start();
      string file = Stammdaten("DBVersion: 2.1", "[Material]", "Material\tZiegel", "Material\tBeton\tStahlbeton\tKS", "Farbe\tRot");
      string info = null;
      TestEnv.Answer(Check("cbxMat", "cbxBoxMatAdd"), OpenFile(file), form =>
      {
        info = TestEnv.Field<TextBox>(form, "textBoxInfo").Text;
        form.DialogResult = DialogResult.Cancel;
      });
      ImportStamm();

      Assert.Contains("[Material]: 2 Zeilen gelesen", info);
      Assert.Contains("Zeile 6 nicht gelesen", info);
      // Ziegel, listed as a term of its own, is expected to leave Backstein and to have no
      // synonyms.
      Assert.Empty(Synonyms("Backstein"));
      Assert.Empty(Synonyms("Ziegel"));
      // KS stays with Kalksandstein rather than joining Beton, and with cbxBoxMatAdd ticked,
      // Ortbeton stays beside Stahlbeton.
      Assert.Equal(new[] { "KS" }, Synonyms("Kalksandstein"));
      Assert.Equal(new[] { "Ortbeton", "Stahlbeton" }, Synonyms("Beton"));
    }

    [Fact]
    public void DataImportCostAssignsReadsRulesInDisplayForm()
    {
      TestEnv.Start();
      // Columns: element, object kind, value kind, formula, conditions, craft, priority, all in
      // display form. The last three lines are rejected: an unknown element, the syntax error
      // "Fläche *", and a value kind Wand does not have.
      string file = Stammdaten("DBVersion: 2.1", "[Regeln]",
        "C2.01010101\tWand\tFläche\tFläche * 1.05\tMaterial = \"Backstein\"\tMaurer\t2",
        "C2.02010101\tWand\tLänge\tLänge\t\t\t",
        "C9.99\tWand\tFläche\tFläche",
        "C2.01010101\tWand\tFläche\tFläche *",
        "C2.01010101\tWand\tAnzahl\tFläche");
      // Built directly with the file and the database version 2.1, so no dialog is involved.
      DataImport dataImport = new DataImport(file, 2.1);
      dataImport.AddDataImport(new DataImportCostAssigns());
      dataImport.Import();

      Assert.True(dataImport.HasError);
      Assert.Contains("[Regeln]: 2 Zeilen gelesen", dataImport.Info);
      Assert.Equal(3, dataImport.Info.Split('\n').Count(l => l.Contains("nicht gelesen")));
      // Fläche becomes &1, Länge becomes &2 and Maurer becomes craft 1; empty craft and priority
      // fields are stored as 0. The table holds only these two rows afterwards.
      Assert.Equal("&1 * 1.05|$1 = \"Backstein\"|1|2;&2||0|0", TestEnv.Scalar("SELECT string_agg(formula || '|' || conditions || '|' || craft_id || '|' || prio, ';' ORDER BY id) FROM cost_assign"));
      Assert.Single(CostElementBroker.GetCostElementByName("C2.01010101").CostAssigns);
    }
  }
}
