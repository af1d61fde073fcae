/*
 * Tests the price tab of the list container, reference prices, printing, the NPK text window, and
 * in-place editing in ArCalcListView. Editing is driven like a user would drive it: DoubleClick
 * sends a left double click inside a cell through the control's protected mouse handlers, and Type
 * fills the hidden editor and sends a key to its KeyPress handler. Rows reads the list back as
 * arrays of cell texts: element, text, quantity, unit, price and amount.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ArCalcCost;
using ArCalcDotNetDll;
using Xunit;

namespace ArCalc.Tests
{
  public class PriceTests
  {
    private static ArCalcListView Preise
    {
      get { return TestEnv.Field<ArCalcListView>(TestEnv.ListContainer, "lvPreise"); }
    }

    private static string[][] Rows()
    {
      // One string array per item, in column order, so a test can look up a row by its first cell.
      return Preise.Items.Cast<ListViewItem>().Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToArray();
    }

    private static void DoubleClick(ArCalcListView listView, int row, int col)
    {
      Rectangle bounds = listView.Items[row].SubItems[col].Bounds;
      // The point lies 3 and 2 pixels inside the cell, so the hit test lands on that sub-item; the
      // click count of 2 makes it a double click.
      MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 2, bounds.Left + 3, bounds.Top + 2, 0);
      TestEnv.Call(listView, "OnMouseDown", e);
      TestEnv.Call(listView, "OnMouseUp", e);
    }

    /// <summary>
    /// Enter ('\r') commits by default; passing (char)27, Escape, discards the text. The Visible
    /// check makes sure the double click actually opened the editor.
    /// </summary>
    private static void Type(ArCalcListView listView, string text, char key = '\r')
    {
      TextBox textBox = TestEnv.Field<TextBox>(listView, "m_textBox");
      Assert.True(textBox.Visible);
      textBox.Text = text;
      TestEnv.Call(listView, "textBox_KeyPress", textBox, new KeyPressEventArgs(key));
    }

    [Fact]
    public void PriceListIsEditedInPlace()
    {
      ArCalcMain main = TestEnv.Start();
      using (ArCalcHost.HostForm host = new ArCalcHost.HostForm(main))
      {
        host.Show();
        main.AssignCadObjects();
        TestEnv.Field<TabControl>(TestEnv.ListContainer, "tabList").SelectedTab = TestEnv.Field<TabPage>(TestEnv.ListContainer, "tpPreise");
        // Pending messages are processed after switching tabs, before rows and cell bounds are
        // read.
        Application.DoEvents();
        string[] backstein = Rows().Single(r => r[0] == "C2.01010101");
        // The numbers are formatted with the current culture, so the expected text uses the same
        // decimal separator as the list.
        Assert.Equal(new[] { "C2.01010101", "Backstein 17.5 cm", 12.6.ToString("F3"), "m2", 0.0.ToString("F2"), 0.0.ToString("F2") }, backstein);

        int row = Rows().ToList().FindIndex(r => r[0] == "C2.01010101");
        DoubleClick(Preise, row, 4);
        Type(Preise, "100");
        Assert.Equal(100, CostElementBroker.GetCostElementByName("C2.01010101").Preis);
        // The amount follows from quantity times price: 12.6 × 100 = 1260.00.
        Assert.Equal(1260.0.ToString("F2"), Rows().Single(r => r[0] == "C2.01010101")[5]);
        Assert.Equal(100.0, TestEnv.Scalar("SELECT preis FROM cost_price"));

        TestEnv.Answer(TestEnv.Result(DialogResult.OK));
        DoubleClick(Preise, row, 4);
        // "zehn" is not a number; the message box is answered OK, and the stored price must stay
        // 100.
        Type(Preise, "zehn");
        Assert.Equal(100, CostElementBroker.GetCostElementByName("C2.01010101").Preis);

        // A toggle: the first call shows only rows with an amount (only this element has a price),
        // and the second shows all 5 rows again.
        main.NurMitBetrag();
        Assert.Equal(new[] { "C2.01010101" }, Rows().Select(r => r[0]));
        main.NurMitBetrag();
        Assert.Equal(5, Rows().Length);
      }
    }

    [Fact]
    public void ReferencePricesAreTakenAndSaved()
    {
      ArCalcMain main = TestEnv.Start();
      main.AssignCadObjects();
      main.FillRefPreise();
      // The amount of 12.6 × 145 shows that the reference price 145 was taken as the price.
      Assert.Equal((12.6 * 145).ToString("F2"), Rows().Single(r => r[0] == "C2.01010101")[5]);
      Assert.Equal(850.0, TestEnv.Scalar("SELECT p.preis FROM cost_price p JOIN cost_element e ON e.id = p.cost_element_id WHERE e.name = 'E3.0101'"));

      CostElementBroker.SetPreis(CostElementBroker.GetCostElementByName("C2.02010101"), 99);
      // Current prices are saved as reference prices: 99 for the element changed above, and 145
      // unchanged.
      main.SaveRefPreise();
      Assert.Equal(99.0, TestEnv.Scalar("SELECT ref_preis FROM cost_element WHERE name = 'C2.02010101'"));
      Assert.Equal(145.0, TestEnv.Scalar("SELECT ref_preis FROM cost_element WHERE name = 'C2.01010101'"));

      ArCalcCad.CadVariantBroker.GetObjectByCADId("W3").SetCadObjectCost("C2.02010101", 10, "&1", true);
      TestEnv.ListContainer.AdjustPreise();
      // The refreshed amount is expected to be 990.00, which is 10 × 99.
      Assert.Equal(990.0.ToString("F2"), Rows().Single(r => r[0] == "C2.02010101")[5]);
    }

    [Fact]
    public void PrintWritesThePriceListToThePdfPrinter()
    {
      ArCalcMain main = TestEnv.Start();
      main.AssignCadObjects();
      main.FillRefPreise();
      // The printout is expected as a PDF in $HOME/PDF. The start time is set back one second so
      // that file times with coarse resolution still count.
      string pdfDir = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");
      DateTime before = DateTime.Now.AddSeconds(-1);
      main.Print();

      string pdf = null;
      // Polls at most 60 × 500 ms = 30 s for a PDF written after the start time.
      for (int i = 0; i < 60 && pdf == null; i++)
      {
        Thread.Sleep(500);
        pdf = Directory.Exists(pdfDir) ? Directory.GetFiles(pdfDir, "*.pdf").FirstOrDefault(f => File.GetLastWriteTime(f) >= before) : null;
      }
      Assert.NotNull(pdf);
      // Waits one more second before reading, in case the file is still being written.
      Thread.Sleep(1000);
      Process process = Process.Start(new ProcessStartInfo("pdftotext", "-layout \"" + pdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true });
      string text = process.StandardOutput.ReadToEnd();
      process.WaitForExit();
      foreach (string name in new[] { "C2.01010101", "C2.01010102", "C2.02010101", "C4.01010101", "E3.0101", "Summe" })
        Assert.Contains(name, text);
      // The sum over all elements that have CAD objects must appear with two decimals.
      Assert.Contains(CostElementBroker.CostElements.Values.Where(c => c.CadObjects.Count > 0).Sum(c => c.Betrag).ToString("F2"), text);
    }

    [Fact]
    public void TexteShowsTheNpkTextsOfTheElementart()
    {
      ArCalcMain main = TestEnv.Start();
      // The text has double spaces, spaces at line ends and a hyphen before a line end. Lines
      // ending in spaces are expected to be joined to the next line ("blei-" and "bend." become
      // one word), while the break after "Backstein," stays as \r\n.
      TestEnv.Scalar("INSERT INTO npk_text (norm_id, haupt, unter, npk_kap, einheit, text) VALUES (1, 311, 3, 314, 'm2', E'Mauerwerk aus  \\nBackstein,\\nsichtbar blei-  \\nbend.')");
      TestEnv.Field<TabControl>(TestEnv.ListContainer, "tabList").SelectedTab = TestEnv.Field<TabPage>(TestEnv.ListContainer, "tpRegeln");
      ArCalcTreeView tv = TestEnv.Field<ArCalcTreeView>(TestEnv.ListContainer, "tvRegeln");
      tv.SelectNode(tv.FindNode("C2.01010101"), false);
      main.Texte();
      // Texte opens a non-modal window, so it is found among the open forms instead of being
      // answered by Answer.
      Form window = Application.OpenForms.Cast<Form>().Single(f => f.Text.StartsWith("NPK-Texte"));
      string text = window.Controls[0].Text;
      window.Close();
      Assert.StartsWith("311 Mauerwerk aus Backsteinen, Wandstärke 17.5 cm.\r\n", text);
      // Substring(3) drops the three-digit prefix, so only the joined one-line form of the
      // inserted text is required.
      Assert.Contains("312 Mauerwerk aus Backstein, sichtbar bleibend.".Substring(3), text);
      // Leerzeichen am Zeilenende
      Assert.Contains("Mauerwerk aus Backstein,\r\nsichtbar bleibend.\r\n03", text);

      // This group node has no NPK texts, so a message box is expected instead of the window.
      tv.SelectNode(tv.FindNode("C2.0101"), false);
      System.Collections.Generic.List<string> messages = TestEnv.Answer(TestEnv.Result(DialogResult.OK));
      main.Texte();
      Assert.Contains("keine NPK-Texte", messages.Single());
    }

    [Fact]
    public void ArCalcListViewEditsCellsUnderMono()
    {
      using (Form form = new Form())
      {
        // A standalone list, filled with a, b and c columns over 10 rows, so editing is tested
        // apart from ArCalc's data.
        ArCalcListView listView = new ArCalcListView { FullRowSelect = true, View = View.Details, Dock = DockStyle.Fill };
        form.Controls.Add(listView);
        listView.InitControl();
        listView.Columns.Add("A", 80);
        listView.Columns.Add("B", 80);
        listView.Columns.Add("C", 80);
        for (int i = 0; i < 10; i++)
          listView.Items.Add(new ListViewItem(new[] { "a" + i, "b" + i, "c" + i }));
        // Row 1, column 1 gets a text editor; row -1 stands for the whole of column 2, which gets
        // a combo box.
        listView.AddEditableCell(1, 1);
        listView.AddComboBoxCell(-1, 2, new[] { "x", "y" });
        int changed = 0;
        listView.CellChanged += () => changed++;
        form.Show();
        Application.DoEvents();

        DoubleClick(listView, 1, 1);
        Rectangle cell = listView.Items[1].SubItems[1].Bounds;
        TextBox textBox = TestEnv.Field<TextBox>(listView, "m_textBox");
        // With Dock Fill the list starts at the form's client origin, so cell coordinates and form
        // coordinates coincide.
        Assert.Equal(cell.Location, textBox.Location);
        // vorn über der Zelle, nicht unter den Fenstern der ListView
        Assert.Same(textBox, form.GetChildAtPoint(form.PointToClient(listView.PointToScreen(new Point(cell.X + 2, cell.Y + 2)))));
        Type(listView, "neu");
        Assert.Equal("neu", listView.Items[1].SubItems[1].Text);
        // CellChanged fires once for each committed edit; Escape below leaves the counter and the
        // text unchanged.
        Assert.Equal(1, changed);
        DoubleClick(listView, 1, 1);
        Type(listView, "verworfen", (char)27);
        Assert.Equal("neu", listView.Items[1].SubItems[1].Text);

        DoubleClick(listView, 2, 2);
        ComboBox combo = TestEnv.Field<ComboBox>(listView, "m_combo");
        Assert.Equal(new[] { "x", "y" }, combo.Items.Cast<string>());
        combo.SelectedIndex = 1;
        // Selecting an item commits at once, with no Enter, and raises CellChanged a second time.
        Assert.Equal("y", listView.Items[2].SubItems[2].Text);
        Assert.Equal(2, changed);
        // die genaue Zelle geht der ganzen Spalte vor
        for (int i = 3; i < 10; i++)
        {
          listView.AddEditableCell(i, 2);
          DoubleClick(listView, i, 2);
          Type(listView, "z");
        }

        DoubleClick(listView, 0, 1);
        // Row 0, column 1 is not editable, so the double click leaves the editor hidden.
        Assert.False(TestEnv.Field<TextBox>(listView, "m_textBox").Visible);
        // From row 0 down the next item is 1, from 1 down it is 2, and from 1 up it is 0.
        Assert.Equal(1, listView.FindNearestItem(SearchDirectionHint.Down, 0));
        Assert.Equal(2, listView.FindNearestItem(SearchDirectionHint.Down, 1));
        Assert.Equal(0, listView.FindNearestItem(SearchDirectionHint.Up, 1));
      }
    }
  }
}
