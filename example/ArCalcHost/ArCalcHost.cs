// The host's part: a short program that plays the CAD. It loads ArCalc like the CAD does
// (ArCalcMain, InitDB, SelectProject, the docked ListContainer and DetailContainer), shows the drawing's
// objects, offers every public ArCalcMain command in a menu and takes typed commands, from its command
// line or one a line from standard input ("UpdateObjects NEWW7 MODW1", "SelectCadObject W1 0", "Exit").
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ArCalcDotNetDll;
using arDotNet.Provider.Cad;
using CutilDotNet.Clipboard;
using DbInterfaceDotNet.Layer;

namespace ArCalcHost
{
  /// <summary>
  /// Hosts ArCalc in a window the way a CAD would. Main opens the database and the project, passes
  /// every object id of the drawing to ArCalcMain and builds the form. The form docks ArCalc's list
  /// and detail containers beside a list of the drawing's objects. Commands reach Execute from
  /// three places: the generated menu, the command box and a background thread that reads standard
  /// input. Execute maps each line onto an ArCalcMain method by reflection and then refills the
  /// object list. Selection and drag events in the object list are forwarded to ArCalcMain, and
  /// m_selecting keeps refills from being reported as selections.
  /// </summary>
  public class HostForm : Form
  {
    private readonly ArCalcMain m_main;
    private readonly ListBox m_objects = new ListBox { Dock = DockStyle.Fill, SelectionMode = SelectionMode.MultiExtended, AllowDrop = true, IntegralHeight = false };
    private readonly TextBox m_command = new TextBox { Dock = DockStyle.Bottom };
    /// <summary>
    /// True while FillObjects rebuilds the list, so the SelectedIndexChanged events raised by
    /// clearing the items are not sent to ArCalcMain.
    /// </summary>
    private bool m_selecting;

    public HostForm(ArCalcMain main)
    {
      m_main = main;
      Text = "ArCalc - " + Bauad.FileName;
      Width = 1400;
      Height = 800;

      SplitContainer outer = new SplitContainer { Dock = DockStyle.Fill };
      SplitContainer inner = new SplitContainer { Dock = DockStyle.Fill };
      // The splitter distances are set at Load, after docking has given the containers the form's
      // size.
      Load += (s, e) =>
      {
        outer.SplitterDistance = 260;
        inner.SplitterDistance = 480;
      };
      outer.Panel1.Controls.Add(m_objects);
      outer.Panel2.Controls.Add(inner);
      Controls.Add(outer);
      Controls.Add(m_command);

      MenuStrip menu = new MenuStrip();
      ToolStripMenuItem commands = new ToolStripMenuItem("ArCalc");
      // Only public, parameterless void methods declared on ArCalcMain itself become menu entries,
      // sorted by name; methods with arguments are reached through typed commands.
      foreach (MethodInfo method in typeof(ArCalcMain).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly)
        .Where(m => m.GetParameters().Length == 0 && m.ReturnType == typeof(void)).OrderBy(m => m.Name))
      {
        string name = method.Name;
        commands.DropDownItems.Add(name, null, (s, e) => Execute(name));
      }
      menu.Items.Add(commands);
      Controls.Add(menu);
      MainMenuStrip = menu;

      // The containers are forms created by ArCalcMain; their handles are mapped back to the
      // managed Form, which is reparented into a right-hand split panel before being shown.
      Form listContainer = (Form)Control.FromHandle(main.GetListContainerHandle());
      listContainer.Parent = inner.Panel1;
      main.ShowListContainer();
      Form detailContainer = (Form)Control.FromHandle(main.GetDetailContainerHandle());
      detailContainer.Parent = inner.Panel2;
      main.ShowDetailContainer();

      m_objects.SelectedIndexChanged += (s, e) =>
      {
        if (!m_selecting)
          m_main.SelectCadObjectList(m_objects.SelectedItems.Cast<string>().Select(CadId).ToList());
      };
      // Enter and over ask ArCalcMain whether the dragged data may land at the pointer; a drop
      // passes no handler, so DragEffect performs the drop itself and the result is discarded.
      m_objects.DragEnter += (s, e) => e.Effect = DragEffect(e, m_main.HandleDragEnter);
      m_objects.DragOver += (s, e) => e.Effect = DragEffect(e, m_main.HandleDragOver);
      m_objects.DragDrop += (s, e) => DragEffect(e, null);
      m_command.KeyDown += (s, e) =>
      {
        if (e.KeyCode == Keys.Enter)
        {
          Execute(m_command.Text);
          m_command.Clear();
          e.SuppressKeyPress = true;
        }
      };
      FillObjects();
    }

    /// <summary>
    /// List items are the id, kind and name joined by tabs, so the first tab field is the CAD id;
    /// an item made of W1, K and N gives W1.
    /// </summary>
    private static string CadId(string item)
    {
      return item.Split('\t')[0];
    }

    private void FillObjects()
    {
      m_selecting = true;
      m_objects.Items.Clear();
      foreach (string cadId in Bauad.GetObjectIds())
      {
        BauadObject obj = Bauad.GetObject(cadId);
        m_objects.Items.Add(cadId + "\t" + obj.ObjectKind + "\t" + obj.Name);
      }
      m_selecting = false;
    }

    /// <summary>
    /// eine Elementart aus dem DetailContainer wird auf ein Objekt gezogen
    /// </summary>
    private delegate bool DragHandler(int x, int y, ClipboardData data, ref DragDropEffects effect);

    private DragDropEffects DragEffect(DragEventArgs e, DragHandler handler)
    {
      // Only data in the named clipboard format is handled; anything else yields None without
      // calling ArCalcMain.
      byte[] buffer = e.Data.GetData("EliteClipboardData") as byte[];
      // effect is set only by a handler; the final line keeps it when it is None or overlaps the
      // source's allowed effects, and otherwise reports the allowed effects, so Copy against an
      // allowed Move yields Move.
      DragDropEffects effect = DragDropEffects.None;
      if (buffer == null)
        return effect;
      ClipboardData data = new ClipboardData(buffer);
      // e.X and e.Y are screen coordinates; once converted to client coordinates they find the
      // item under the pointer, or -1 over empty space, where a drop does nothing.
      int index = m_objects.IndexFromPoint(m_objects.PointToClient(new System.Drawing.Point(e.X, e.Y)));
      // With no handler this is the drop, and it goes to the single object under the pointer.
      if (handler == null && index >= 0)
        m_main.HandleDragDrop(e.X, e.Y, data, new List<string> { CadId((string)m_objects.Items[index]) });
      else if (handler != null && !handler(e.X, e.Y, data, ref effect))
        effect = DragDropEffects.None;
      // der Host zeigt an, was die Quelle erlaubt
      return (effect & e.AllowedEffect) != 0 || effect == DragDropEffects.None ? effect : e.AllowedEffect;
    }

    /// <summary>
    /// führt eine Befehlszeile aus: Name der Methode von ArCalcMain und ihre Argumente
    /// </summary>
    public void Execute(string line)
    {
      // Words are split on spaces with empty entries removed, so doubled spaces do no harm and a
      // blank line does nothing.
      string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
      if (words.Length == 0)
        return;
      if (words[0] == "Exit")
      {
        Close();
        return;
      }
      try
      {
        // A method matches by name when its parameter count equals the number of argument words,
        // or when it has one string or List<string> parameter, which takes any number of words;
        // the first match in reflection order is used.
        MethodInfo method = typeof(ArCalcMain).GetMethods().FirstOrDefault(m => m.Name == words[0] && (m.GetParameters().Length == words.Length - 1
          || m.GetParameters().Length == 1 && (m.GetParameters()[0].ParameterType == typeof(string) || m.GetParameters()[0].ParameterType == typeof(List<string>))));
        if (method == null)
        {
          Console.WriteLine("? " + line);
          return;
        }
        ParameterInfo[] parameters = method.GetParameters();
        object[] args = new object[parameters.Length];
        // A List<string> parameter gets all argument words, and a sole string parameter gets them
        // joined by spaces, so "UpdateObjects NEWW7 MODW1" passes "NEWW7 MODW1". Otherwise each
        // word is converted to its parameter's type, so a method taking a string and an int gets
        // W1 and 0 from "W1 0".
        for (int i = 0; i < parameters.Length; i++)
        {
          Type type = parameters[i].ParameterType;
          if (type == typeof(List<string>))
            args[i] = words.Skip(1).ToList();
          else if (parameters.Length == 1 && type == typeof(string))
            args[i] = string.Join(" ", words.Skip(1));
          else
            args[i] = Convert.ChangeType(words[i + 1], type);
        }
        // Static methods are invoked without an instance; string sequences print joined by spaces,
        // and other non-void results print as they are.
        object result = method.Invoke(method.IsStatic ? null : m_main, args);
        if (result is IEnumerable<string>)
          Console.WriteLine(string.Join(" ", (IEnumerable<string>)result));
        else if (method.ReturnType != typeof(void))
          Console.WriteLine(result);
      }
      catch (Exception ex)
      {
        // Invoke wraps the method's exception in a TargetInvocationException, so the inner message
        // is printed when there is one.
        Console.WriteLine(line + ": " + (ex.InnerException ?? ex).Message);
      }
      // The object list is rebuilt after each command that ran or threw, so that changes show; an
      // unknown command returns earlier.
      FillObjects();
    }

    [STAThread]
    public static int Main(string[] args)
    {
      // Expects the connection string, the project number and the drawing file; returns 2 on wrong
      // usage and 1 when InitDB fails.
      if (args.Length < 3)
      {
        Console.Error.WriteLine("ArCalcHost <connection string> <project number> <drawing file>");
        return 2;
      }
      Application.EnableVisualStyles();
      ArCalcMain main = new ArCalcMain();
      if (!main.InitDB(DatabaseConnection.DatabaseType.PostgreSql, args[0], args[0], "Deutsch", false))
      {
        Console.Error.WriteLine("InitDB failed");
        return 1;
      }
      // After the project is selected, every object id of the drawing goes to FreeObject, then
      // UpdateObjects runs with an empty string before the form is built.
      main.SelectProject(args[1], args[2], false);
      // Datenübertragung: das CAD gibt jedes Objekt der Zeichnung an ArCalc
      foreach (string cadId in Bauad.GetObjectIds())
        main.FreeObject(cadId);
      main.UpdateObjects("");

      HostForm form = new HostForm(main);
      // Standard input is read on a background thread so the process can exit while ReadLine
      // blocks. Each line is marshalled with Invoke to the UI thread, where Execute runs, and the
      // loop ends at the end of input or once the form is disposed.
      Thread input = new Thread(() =>
      {
        string line;
        while ((line = Console.In.ReadLine()) != null && !form.IsDisposed)
        {
          string command = line;
          form.Invoke(new Action(() => form.Execute(command)));
        }
      }) { IsBackground = true };
      // The reader starts at Shown, when the form's handle exists for Invoke.
      form.Shown += (s, e) => input.Start();
      Application.Run(form);
      // OnEndCad runs once the window has closed, whether through Exit or otherwise.
      main.OnEndCad();
      return 0;
    }
  }
}
