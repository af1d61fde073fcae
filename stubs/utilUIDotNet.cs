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
      BackColor = m_marked ? SystemColors.Highlight : Color.Empty;
      ForeColor = m_marked ? SystemColors.HighlightText : (m_state == eState.eSelected ? Color.DarkGreen : Color.Empty);
    }
  }

  /// <summary>
  /// TreeView mit Mehrfachauswahl (Strg: hinzufügen/entfernen, Umschalt: Bereich unter einem Knoten).
  /// </summary>
  public class MultiSelTreeView : TreeView
  {
    private readonly List<TreeNode> m_selectedNodes = new List<TreeNode>();

    public MultiSelTreeView()
    {
      HideSelection = false;
    }

    public List<TreeNode> SelectedNodes
    {
      get { return m_selectedNodes; }
    }

    public TreeNode FirstSelectedNode
    {
      get { return m_selectedNodes.Count > 0 ? m_selectedNodes[0] : null; }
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
      {
        Mark(node, true);
        SelectedNode = node;
      }
    }

    private void Mark(TreeNode node, bool marked)
    {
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

    protected override void OnAfterSelect(TreeViewEventArgs e)
    {
      if (e.Action != TreeViewAction.Unknown)
      {
        TreeNode anchor = FirstSelectedNode;
        if ((ModifierKeys & Keys.Control) != 0)
        {
          Mark(e.Node, !m_selectedNodes.Contains(e.Node));
        }
        else if ((ModifierKeys & Keys.Shift) != 0 && anchor != null && anchor.Parent == e.Node.Parent)
        {
          TreeNodeCollection siblings = anchor.Parent == null ? Nodes : anchor.Parent.Nodes;
          int from = Math.Min(anchor.Index, e.Node.Index);
          int to = Math.Max(anchor.Index, e.Node.Index);
          SelectNode(anchor, false);
          for (int i = from; i <= to; i++)
            Mark(siblings[i], true);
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
