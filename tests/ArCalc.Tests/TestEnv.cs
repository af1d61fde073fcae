/*
 * Shared harness for all ArCalc tests. It takes the PostgreSQL connection from ARCALC_DB, rebuilds
 * the schema from src/ArCalc.sql, and starts ArCalc on a fresh copy of the example drawing.
 * Reflection helpers reach private fields, methods and the static containers. Answer queues
 * answers for the modal dialogs that the next action opens, using a WinForms timer on the UI
 * thread. Parallel test runs are turned off because every test shares one database and ArCalc's
 * static state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ArCalcDotNetDll;
using arDotNet.Provider.Cad;
using DbInterfaceDotNet.Layer;
using Npgsql;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ArCalc.Tests
{
  /// <summary>
  /// Datenbank aus ARCALC_DB, ArCalc wie der Host es startet, Antworten auf modale Dialoge
  /// </summary>
  public static class TestEnv
  {
    public static string ConnStr
    {
      // Throws at first use when the variable is unset.
      get { return Environment.GetEnvironmentVariable("ARCALC_DB") ?? throw new InvalidOperationException("ARCALC_DB is not set"); }
    }

    public static string Root
    {
      get
      {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        // Walks up from the test binaries to the folder holding src/ArCalc.sql. If no ancestor
        // holds it, dir becomes null at the root and Path.Combine throws.
        while (!File.Exists(Path.Combine(dir, "src", "ArCalc.sql")))
          dir = Path.GetDirectoryName(dir);
        return dir;
      }
    }

    /// <summary>
    /// legt das Schema mit den Grunddaten neu an
    /// </summary>
    public static void ResetDb()
    {
      using (NpgsqlConnection connection = new NpgsqlConnection(ConnStr))
      {
        connection.Open();
        // CASCADE drops every table in public; the script then recreates the schema and base data
        // in the same command.
        string sql = "DROP SCHEMA public CASCADE; CREATE SCHEMA public;" + File.ReadAllText(Path.Combine(Root, "src", "ArCalc.sql"));
        using (NpgsqlCommand cmd = new NpgsqlCommand(sql, connection))
          cmd.ExecuteNonQuery();
      }
      // Discards pooled connections, so later connections are opened fresh after the schema
      // change.
      NpgsqlConnection.ClearAllPools();
    }

    public static object Scalar(string sql)
    {
      // Runs through ArCalc's own database layer, so it uses the connection set up by InitDB.
      // count(*) comes back as a long, which is why tests compare with 3L.
      return DbInterfaceDotNet.DB.Get().Scalar(sql);
    }

    /// <summary>
    /// frische Datenbank, eine Kopie der Beispielzeichnung, ArCalc gestartet wie vom Host
    /// </summary>
    public static ArCalcMain Start(out string drawing)
    {
      ResetDb();
      // A new folder for each start keeps the file name Haus.txt while leaving the example file
      // untouched by EditDrawing.
      drawing = Path.Combine(Path.GetTempPath(), "arcalc-test-" + Guid.NewGuid().ToString("N"), "Haus.txt");
      Directory.CreateDirectory(Path.GetDirectoryName(drawing));
      File.Copy(Path.Combine(Root, "example", "Haus.txt"), drawing);
      ArCalcMain main = new ArCalcMain();
      Assert.True(main.InitDB(DatabaseConnection.DatabaseType.PostgreSql, ConnStr, ConnStr, "Deutsch", false));
      main.SelectProject("P1", drawing, false);
      foreach (string cadId in Bauad.GetObjectIds())
        main.FreeObject(cadId);
      main.UpdateObjects("");
      return main;
    }

    public static ArCalcMain Start()
    {
      string drawing;
      return Start(out drawing);
    }

    public static ListContainer ListContainer
    {
      // The containers are non-public static properties of ArCalcMain, so they are read by
      // reflection.
      get { return (ListContainer)typeof(ArCalcMain).GetProperty("ListContainer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
    }

    public static DetailContainer DetailContainer
    {
      get { return (DetailContainer)typeof(ArCalcMain).GetProperty("DetailContainer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
    }

    /// <summary>
    /// ein privates Feld (auch der Basisklassen)
    /// </summary>
    public static T Field<T>(object obj, string name)
    {
      // GetField with Instance does not return private fields declared in base classes, so each
      // base type is searched in turn. If none has the field, MissingFieldException names the type
      // and the field.
      for (Type type = obj.GetType(); type != null; type = type.BaseType)
      {
        FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
        if (field != null)
          return (T)field.GetValue(obj);
      }
      throw new MissingFieldException(obj.GetType().Name, name);
    }

    public static object Call(object obj, string method, params object[] args)
    {
      // Overloads are resolved by the runtime types of the arguments, so no argument may be null.
      return obj.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(obj, args);
    }

    public static void Click(Form form, string button)
    {
      Field<Button>(form, button).PerformClick();
    }

    /// <summary>
    /// beantwortet die nächsten modalen Dialoge der Reihe nach; was danach noch offen ist, wird abgebrochen
    /// </summary>
    private static Timer s_timer;

    public static List<string> Answer(params Action<Form>[] actions)
    {
      Queue<Action<Form>> queue = new Queue<Action<Form>>(actions);
      HashSet<Form> handled = new HashSet<Form>();
      List<string> seen = new List<string>();
      if (s_timer != null)
        s_timer.Dispose();
      Timer timer = s_timer = new Timer { Interval = 50 };
      timer.Tick += (s, e) =>
      {
        // Takes the most recently opened visible modal form that has not been handled yet, so a
        // dialog opened from another dialog is answered first, and each form only once.
        Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !handled.Contains(f));
        if (form == null)
          return;
        handled.Add(form);
        // Message boxes keep their text in the private field msgbox_text; other forms are logged
        // with the texts of their direct controls.
        FieldInfo message = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
        seen.Add(form.Text + ": " + (message == null ? string.Join(" ", form.Controls.Cast<Control>().Select(c => c.Text)) : message.GetValue(form)));
        // With no answers left, Abort closes the dialog, so an unexpected dialog cannot block the
        // test.
        if (queue.Count == 0)
        {
          form.DialogResult = DialogResult.Abort;
          return;
        }
        Action<Form> action = queue.Dequeue();
        // The answer runs after the Tick handler returns, on the dialog's message loop.
        form.BeginInvoke(new Action(() =>
        {
          // ein Fehler in der Antwort lässt den Dialog nicht offen
          try { action(form); }
          catch (Exception ex) { seen.Add(ex.Message); form.DialogResult = DialogResult.Abort; }
        }));
      };
      timer.Start();
      // The list fills in while dialogs appear, so an index is the position of a dialog in the
      // order seen; error messages from failed answers are added too.
      return seen;
    }

    public static Action<Form> Result(DialogResult result)
    {
      return form => form.DialogResult = result;
    }

    /// <summary>
    /// gibt im NameDlg einen Namen ein und bestätigt
    /// </summary>
    public static Action<Form> Name(string name)
    {
      return form =>
      {
        Field<TextBox>(form, "tbName").Text = name;
        Click(form, "btnOK");
      };
    }

    /// <summary>
    /// alle Texte eines Steuerelements und seiner Kinder
    /// </summary>
    public static IEnumerable<string> Texts(Control control)
    {
      // Includes ListView column headers and only the top-level nodes of a TreeView.
      yield return control.Text;
      if (control is ListView)
        foreach (ColumnHeader column in ((ListView)control).Columns)
          yield return column.Text;
      if (control is TreeView)
        foreach (TreeNode node in ((TreeView)control).Nodes)
          yield return node.Text;
      foreach (Control child in control.Controls)
        foreach (string text in Texts(child))
          yield return text;
    }

    public static void EditDrawing(string drawing, Func<string, string> change)
    {
      File.WriteAllText(drawing, change(File.ReadAllText(drawing)));
      // The write time is moved one second ahead, so it is later than any time recorded before the
      // edit, even within the same second.
      File.SetLastWriteTimeUtc(drawing, DateTime.UtcNow.AddSeconds(1));
    }
  }
}
