// Stand-in for the maker's library CutilDotNet (clipboard data for drag and drop, exception log,
// translation of the "BIM#105#Text" form): a small working replacement with the members that ArCalc calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace CutilDotNet.Clipboard
{
  public class ClipboardDataParamString
  {
    public ClipboardDataParamString(string name, string value)
    {
      Name = name;
      Value = value;
    }

    public string Name { get; private set; }

    public string Value { get; set; }
  }

  public class ClipboardData
  {
    public ClipboardData(string typeInfo)
    {
      TypeInfo = typeInfo;
      ParamList = new List<ClipboardDataParamString>();
    }

    /// <summary>
    /// liest den Puffer einer EliteClipboardData zurück
    /// </summary>
    public ClipboardData(byte[] buffer)
      : this("")
    {
      string[] lines = Encoding.UTF8.GetString(buffer).Split('\n');
      TypeInfo = lines[0];
      for (int i = 1; i < lines.Length; i++)
      {
        int tab = lines[i].IndexOf('\t');
        if (tab > 0)
          ParamList.Add(new ClipboardDataParamString(lines[i].Substring(0, tab), lines[i].Substring(tab + 1)));
      }
    }

    public string TypeInfo { get; private set; }

    public List<ClipboardDataParamString> ParamList { get; private set; }

    public ClipboardDataParamString GetStringParamByName(string name)
    {
      return ParamList.Find(p => p.Name == name);
    }
  }

  public class EliteClipboardData : ClipboardData
  {
    public EliteClipboardData(string typeInfo) : base(typeInfo) { }

    public string FormatName
    {
      get { return "EliteClipboardData"; }
    }

    public byte[] GetBuffer()
    {
      StringBuilder sb = new StringBuilder(TypeInfo);
      foreach (ClipboardDataParamString par in ParamList)
        sb.Append('\n').Append(par.Name).Append('\t').Append(par.Value);
      return Encoding.UTF8.GetBytes(sb.ToString());
    }
  }
}

namespace CutilDotNet.Util
{
  public static class ExceptionHandler
  {
    /// <summary>
    /// schreibt die Ausnahme in ArCalc.log im Temp-Ordner und auf die Fehlerausgabe
    /// </summary>
    public static void Log(Exception ex)
    {
      string entry = DateTime.Now.ToString("s") + " " + ex + Environment.NewLine;
      Console.Error.Write(entry);
      File.AppendAllText(Path.Combine(Path.GetTempPath(), "ArCalc.log"), entry);
    }
  }
}

namespace CutilDotNet.Translation
{
  /// <summary>
  /// Übersetzung von Texten der Form "GRUPPE#Nummer#Text"; hier ist nur die deutsche Sprache vorhanden,
  /// die Übersetzung ist der Text selbst.
  /// </summary>
  public static class TrtMsg
  {
    public enum Group
    {
      SYSTEM,
      DIALOG
    }

    private static readonly Regex s_form = new Regex(@"^[A-Z]+#\d+#", RegexOptions.Compiled);

    public static string Get(Group group, int number, string text)
    {
      return text;
    }

    public static string Get(string text)
    {
      return text == null ? null : s_form.Replace(text, "");
    }

    public static void Translate(Control control)
    {
      control.Text = Get(control.Text);
      ListView listView = control as ListView;
      if (listView != null)
      {
        foreach (ColumnHeader column in listView.Columns)
          column.Text = Get(column.Text);
      }
      DataGridView grid = control as DataGridView;
      if (grid != null)
      {
        foreach (DataGridViewColumn column in grid.Columns)
          column.HeaderText = Get(column.HeaderText);
      }
      if (control.ContextMenuStrip != null)
        Translate(control.ContextMenuStrip.Items);
      ToolStrip strip = control as ToolStrip;
      if (strip != null)
        Translate(strip.Items);
      foreach (Control child in control.Controls)
        Translate(child);
    }

    private static void Translate(ToolStripItemCollection items)
    {
      foreach (ToolStripItem item in items)
      {
        item.Text = Get(item.Text);
        ToolStripDropDownItem dropDown = item as ToolStripDropDownItem;
        if (dropDown != null)
          Translate(dropDown.DropDownItems);
      }
    }
  }
}
