// Stand-in for the maker's library utilUIDotNet (forms, controls, message boxes, fonts):
// a small working replacement with the members that ArCalc calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CutilDotNet.Translation;

namespace utilUIDotNet.Forms
{
  public enum ConfigState
  {
    None,
    RestoreAndSize
  }

  /// <summary>
  /// Dialog: übersetzt seine Texte beim Laden; mit RestoreAndSize werden Lage und Größe gemerkt.
  /// </summary>
  public class FormDialog : Form
  {
    private static readonly Dictionary<string, Rectangle> s_bounds = new Dictionary<string, Rectangle>();

    public ConfigState FormState { get; set; }

    protected override void OnLoad(EventArgs e)
    {
      TrtMsg.Translate(this);
      Rectangle bounds;
      if (FormState == ConfigState.RestoreAndSize && s_bounds.TryGetValue(Name, out bounds))
      {
        StartPosition = FormStartPosition.Manual;
        Bounds = bounds;
      }
      base.OnLoad(e);
    }

    protected override void OnFormClosed(FormClosedEventArgs e)
    {
      if (FormState == ConfigState.RestoreAndSize)
        s_bounds[Name] = Bounds;
      base.OnFormClosed(e);
    }
  }

  /// <summary>
  /// Fenster, das der Host in seine Oberfläche andockt.
  /// </summary>
  public class FormDockingContainer : Form
  {
    public FormDockingContainer()
    {
      TopLevel = false;
      FormBorderStyle = FormBorderStyle.None;
    }
  }
}

namespace utilUIDotNet.Controls
{
  public enum ControlLabelStyle
  {
    Default
  }

  public class ControlLabel : Label
  {
    private readonly ToolTip m_toolTip = new ToolTip();
    private string m_tooltipText = "";

    public ControlLabelStyle Style { get; set; }

    public bool WordWrap
    {
      get { return !AutoEllipsis; }
      set { AutoEllipsis = !value; }
    }

    public string TooltipText
    {
      get { return m_tooltipText; }
      set
      {
        m_tooltipText = value ?? "";
        m_toolTip.SetToolTip(this, m_tooltipText);
      }
    }
  }
}

namespace utilUIDotNet.Controls.Basic
{
  [Serializable]
  public class MultiSelTreeNode : TreeNode
  {
    public enum eState
    {
      eUnSelected,
      eSelected,
      eUnchecked
    }

    private eState m_state = eState.eUnSelected;
    internal bool m_marked;

    public MultiSelTreeNode() : base() { }

    public MultiSelTreeNode(string text) : base(text) { }

    public eState State
    {
      get { return m_state; }
      set { m_state = value; ShowState(); }
    }

    internal void ShowState()
    {
      // hell hinterlegt, damit die Schrift auch auf dem grauen Hintergrund des Steuerelements lesbar bleibt
      BackColor = m_marked ? Color.LightSkyBlue : Color.Empty;
      ForeColor = m_state == eState.eSelected ? Color.DarkGreen : Color.Empty;
    }
  }

  /// <summary>
  /// TreeView mit Mehrfachauswahl (Strg: hinzufügen/entfernen, Umschalt: Bereich unter einem Knoten).
  /// Maus, Tastatur und Code wählen gleich; der Knoten, den das Steuerelement als gewählt zeigt, ist immer einer der gewählten.
  /// </summary>
  public class MultiSelTreeView : TreeView
  {
    private readonly List<TreeNode> m_selectedNodes = new List<TreeNode>();
    private bool m_selecting;
    private bool m_moved;

    public MultiSelTreeView()
    {
      HideSelection = false;
    }

    /// <summary>
    /// die gewählten Knoten; ist keiner mehr im Baum (neu aufgebaut), ist nichts gewählt.
    /// Einzeln entfernte Knoten gehen bei der nächsten Auswahl, damit eine Schleife über die Auswahl alle sieht
    /// </summary>
    public List<TreeNode> SelectedNodes
    {
      get
      {
        if (m_selectedNodes.TrueForAll(n => n.TreeView != this))
          m_selectedNodes.Clear();
        return m_selectedNodes;
      }
    }

    public TreeNode FirstSelectedNode
    {
      get { return SelectedNodes.Count > 0 ? m_selectedNodes[0] : null; }
      set { SelectNode(value, false); }
    }

    public TreeNode FindNode(string name)
    {
      TreeNode[] nodes = FindNodes(name);
      return nodes.Length > 0 ? nodes[0] : null;
    }

    public TreeNode[] FindNodes(string name)
    {
      return Nodes.Find(name, true);
    }

    public void SelectNode(TreeNode node, bool add)
    {
      if (!add)
      {
        foreach (TreeNode old in m_selectedNodes.ToArray())
          Mark(old, false);
      }
      if (node != null)
        Mark(node, true);
      if (node != null || !add)
        ShowSelected(node);
    }

    /// <summary>
    /// der Knoten, den das Steuerelement als gewählt zeigt; das ist keine neue Auswahl
    /// </summary>
    private void ShowSelected(TreeNode node)
    {
      m_selecting = true;
      SelectedNode = node;
      m_selecting = false;
    }

    private void Mark(TreeNode node, bool marked)
    {
      m_selectedNodes.RemoveAll(n => n.TreeView != this);
      if (marked && !m_selectedNodes.Contains(node))
        m_selectedNodes.Add(node);
      else if (!marked)
        m_selectedNodes.Remove(node);
      MultiSelTreeNode msNode = node as MultiSelTreeNode;
      if (msNode != null)
      {
        msNode.m_marked = marked;
        msNode.ShowState();
      }
    }

    protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
    {
      // der gezeigte Knoten ist aus dem Baum genommen oder zugeklappt, das Steuerelement zeigt einen anderen: den wählt niemand.
      // Maus und Tastatur wählen immer
      m_moved = e.Action == TreeViewAction.Unknown && SelectedNode != null && !IsShown(SelectedNode);
      base.OnBeforeSelect(e);
    }

    /// <summary>
    /// im Baum und nicht unter einem zugeklappten Knoten
    /// </summary>
    private bool IsShown(TreeNode node)
    {
      for (TreeNode parent = node.Parent; parent != null; parent = parent.Parent)
        if (!parent.IsExpanded)
          return false;
      return node.TreeView == this;
    }

    protected override void OnAfterSelect(TreeViewEventArgs e)
    {
      if (m_moved)
      {
        m_moved = false;
        ShowSelected(null);
        return;
      }
      if (!m_selecting)
      {
        TreeNode anchor = FirstSelectedNode;
        if ((ModifierKeys & Keys.Control) != 0)
        {
          bool marked = !m_selectedNodes.Contains(e.Node);
          Mark(e.Node, marked);
          if (!marked)
            ShowSelected(null);
        }
        else if ((ModifierKeys & Keys.Shift) != 0 && anchor != null && anchor.Parent == e.Node.Parent)
        {
          TreeNodeCollection siblings = anchor.Parent == null ? Nodes : anchor.Parent.Nodes;
          int from = Math.Min(anchor.Index, e.Node.Index);
          int to = Math.Max(anchor.Index, e.Node.Index);
          SelectNode(anchor, false);
          for (int i = from; i <= to; i++)
            Mark(siblings[i], true);
          ShowSelected(e.Node);
        }
        else
        {
          SelectNode(e.Node, false);
        }
      }
      base.OnAfterSelect(e);
    }
  }
}

namespace utilUIDotNet.Util
{
  public static class MessageControl
  {
    public static void ShowError(string message, string title)
    {
      Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
    }

    public static void ShowInformation(string message, string title)
    {
      Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
    }

    public static DialogResult Show(string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
    {
      return MessageBox.Show(message, string.IsNullOrEmpty(title) ? Application.ProductName : title, buttons, icon, defaultButton);
    }
  }
}

namespace utilUIDotNet.utilUI
{
  public static class Fonts
  {
    public static Font ActiveFont
    {
      get { return SystemFonts.MessageBoxFont ?? Control.DefaultFont; }
    }
  }
}
