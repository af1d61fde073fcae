/*
 * Shows the cost-element catalogue as a tree in one of two modes fixed at construction. In rule
 * mode (m_bRegeln) each element lists its cost assignments; in quantity mode each element lists
 * the CAD objects assigned to it with their values. InitTree builds the tree from a sorted element
 * dictionary, and the Refresh, Add and Del methods patch single nodes found by the element or
 * object name stored in TreeNode.Name. In quantity mode, ShowWith and FollowObject, together with
 * the CAD ids in Cadids, filter which elements appear, and AdjustMenge recalculates values through
 * CostElementBroker and rewrites labels up to the root. Deleting assignments also refreshes the
 * given CadProjectTree.
 */
using ArCalcCad;
using ArCalcCost;
using System.Collections.Generic;
using System.Windows.Forms;
using utilUIDotNet.Controls.Basic;
using utilUIDotNet.Util;

namespace ArCalcDotNetDll
{
    public class KatalogTree
    {
        private ArCalcTreeView m_tv = null;
        private bool m_bRegeln;
        private bool m_bShowWith = false;
        private bool m_bFollowObject = false;
        /// <summary>
        /// Holds the CAD ids used by the FollowObject filter; the list is exposed through Cadids,
        /// so callers fill it in place.
        /// </summary>
        private List<string> m_cadids = null;

        public KatalogTree(ArCalcTreeView tv, bool bRegeln)
        {
            m_tv = tv;
            m_bRegeln = bRegeln;
            m_cadids = new List<string>();
        }

        public bool ShowWith
        {
            get { return m_bShowWith; }
            set { m_bShowWith = value; }
        }

        public bool FollowObject
        {
            get { return m_bFollowObject; }
            set { m_bFollowObject = value; }
        }

        public List<string> Cadids
        {
            get { return m_cadids; }
        }

        /// <summary>
        /// Returns true as soon as any object in cadObjects has a CadId contained in m_cadids; an
        /// empty dictionary or an empty id list gives false.
        /// </summary>
        private bool IsCadObjectInList(Dictionary<int, CadObjectMod> cadObjects)
        {
            foreach (KeyValuePair<int, CadObjectMod> pair in cadObjects)
            {
                if (m_cadids.Contains(pair.Value.CadId))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Replaces the cost-assignment children of the element's node with fresh ones and keeps
        /// all other children. Does nothing if no node carries the element's name.
        /// </summary>
        public void RefreshCostAssign(CostElementMod costElement)
        {
            m_tv.BeginUpdate();
            TreeNode found = m_tv.FindNode(costElement.Name);
            if (found != null)
            {
                KatalogTreeNode node = (KatalogTreeNode)found;
                for (int i = 0; i < node.Nodes.Count; i++)
                {
                    KatalogTreeNode child = (KatalogTreeNode)node.Nodes[i];
                    if (child.Typ == KatalogTreeNode.eTypes.eCostAssign)
                    {
                        node.Nodes.Remove(child);
                        // Removing a child shifts the following children down by one, so the index
                        // is stepped back to check the child now at i.
                        i--;
                    }
                }
                InitCostAssign(node, costElement);
            }
            m_tv.EndUpdate();
        }

        public void RefreshElementart(CostElementMod costElement)
        {
            m_tv.BeginUpdate();
            TreeNode found = m_tv.FindNode(costElement.Name);
            if (found != null)
            {
                TreeNode node = (KatalogTreeNode)found;
                node.Text = costElement.ToString();
                node.Name = costElement.Name;
            }
            m_tv.EndUpdate();
        }

        /// <summary>
        /// Appends a child node of type eElementart for newCostElement under the node of
        /// costElement and expands it; the child goes at the end, not in key order.
        /// </summary>
        public void AddElementart(CostElementMod costElement, CostElementMod newCostElement)
        {
            m_tv.BeginUpdate();
            TreeNode found = m_tv.FindNode(costElement.Name);
            if (found != null)
            {
                TreeNode node = (KatalogTreeNode)found;
                KatalogTreeNode newNode = new KatalogTreeNode(newCostElement.ToString(), 
                    KatalogTreeNode.eTypes.eNone);
                newNode.Name = newCostElement.Name;
                newNode.ToolTipText = newCostElement.ToolTipText;
                newNode.Typ = KatalogTreeNode.eTypes.eElementart;
                node.Nodes.Add(newNode);
                node.ExpandAll();
            }
            m_tv.EndUpdate();
        }

        public void DelElementart(CostElementMod costElement)
        {
            m_tv.BeginUpdate();
            TreeNode found = m_tv.FindNode(costElement.Name);
            if (found != null)
            {
                found.Remove();
            }
            m_tv.EndUpdate();
        }

        /// <summary>
        /// Inserts one node per cost assignment, in SortedCostAssigns order, starting at index 0,
        /// so the assignments come before any children already present. Each node stores the
        /// assignment Id in AssignId.
        /// </summary>
        public void InitCostAssign(TreeNode n, CostElementMod costElement)
        {
            m_tv.BeginUpdate();
            int i = 0;
            foreach (KeyValuePair<string, CostAssignMod> pair in costElement.SortedCostAssigns)
            {
                CostAssignMod costAssign = pair.Value;
                KatalogTreeNode node = new KatalogTreeNode(costAssign.ObjectKind + " " +
                    costAssign.ValueKind, KatalogTreeNode.eTypes.eCostAssign);
                node.State = MultiSelTreeNode.eState.eUnchecked;
                node.AssignId = costAssign.Id;
                n.Nodes.Insert(i++, node);
            }
            m_tv.EndUpdate();
        }

        /// <summary>
        /// Adds one node per CAD object of the element, in SortedCadObjects order; with
        /// FollowObject set, objects whose CadId is not in m_cadids are skipped. The node's Name is
        /// the CadId, which RefreshCostAssign(CadObjectMod) uses to find and place these nodes.
        /// </summary>
        public void InitObjectCost(TreeNode n, CostElementMod costElement)
        {
            m_tv.BeginUpdate();
            foreach (KeyValuePair<string, CadObjectMod> pair in costElement.SortedCadObjects)
            {
                if (m_bFollowObject && !m_cadids.Contains(pair.Value.CadId))
                {
                    continue;
                }
                CadObjectMod cadObject = pair.Value;
                CadObjectCostMod cadObjectCost = null;
                // Uses the first cost entry of the object whose CostName equals the element name;
                // if none matches, the label carries no value.
                foreach (KeyValuePair<string, CadObjectCostMod> pairCost in cadObject.Costs)
                {
                    if (pairCost.Value.CostName == costElement.Name)
                    {
                        cadObjectCost = pairCost.Value;
                        break;
                    }
                }
                CadTreeNode node = null;
                if (cadObjectCost != null)
                {
                    // F3 formats with three decimals, so a value of 2.5 is shown as 2.500 in
                    // parentheses (the decimal separator follows the current culture).
                    node = new CadTreeNode(cadObject.DisplayText + "  (" + cadObjectCost.Value.ToString("F3") + ")", CadTreeNode.eTypes.eObject);
                }
                else
                {
                    node = new CadTreeNode(cadObject.DisplayText, CadTreeNode.eTypes.eObject);
                }
                node.State = MultiSelTreeNode.eState.eUnchecked;
                node.Name = cadObject.CadId;
                node.Id = cadObject.Id;
                n.Nodes.Add(node);
            }
            m_tv.EndUpdate();
        }

        /// <summary>
        /// In quantity mode, recalculates all values once and then walks from node up through every
        /// ancestor, rewriting each label as the element's text plus its value when that value is
        /// above zero. The costElement argument is overwritten at each step, so only node decides
        /// what is refreshed. Ancestors whose name resolves to no element keep their text.
        /// </summary>
        public void AdjustMenge(KatalogTreeNode node, CostElementMod costElement)
        {
            if (m_bRegeln)
                return;
            CostElementBroker.CalcValues();

            for (; node != null; node = (KatalogTreeNode)node.Parent)
            {
                costElement = CostElementBroker.GetCostElementByName(node.Name);
                if (costElement != null)
                {
                    double value = costElement.Value;
                    node.Text = costElement.ToString();
                    if (value > 0)
                    {
                        node.Text += "  (" + value.ToString("F3") + ")";
                    }
                }
            }
        }

        /// <summary>
        /// Removes the CAD-object assignments of the selected object nodes after a Yes/No
        /// confirmation that defaults to No and lists each pair as object -&gt; element. Nothing
        /// happens unless the first selected node is a CadTreeNode.
        /// </summary>
        public void DeleteCadObjectCosts(CadProjectTree cadTree)
        {
            CadTreeNode tn;
            if (m_tv.FirstSelectedNode != null && m_tv.FirstSelectedNode is CadTreeNode)
            {
                tn = (CadTreeNode)m_tv.FirstSelectedNode;
            }
            else
            {
                return;
            }
            KatalogTreeNode p = (KatalogTreeNode)tn.Parent;
            CostElementMod costElement = CostElementBroker.GetCostElementByName(p.Name);

            string zuordnungen = "\n\n";
            // This first pass only builds the confirmation text; selected nodes that are not
            // eObject nodes, or whose parent has no element, are left out of it.
            for (int i = 0; i < m_tv.SelectedNodes.Count; i++)
            {
                if (m_tv.SelectedNodes[i] is CadTreeNode)
                {
                    tn = (CadTreeNode)m_tv.SelectedNodes[i];
                    if (tn.Typ == CadTreeNode.eTypes.eObject)
                    {
                        CadObjectMod cadObject = CadVariantBroker.GetObjectByObjectId(tn.Id);
                        p = (KatalogTreeNode)tn.Parent;
                        costElement = CostElementBroker.GetCostElementByName(p.Name);
                        if (costElement != null)
                        {
                            zuordnungen += string.Format("{0} -> {1}\n", cadObject.DisplayText , costElement.Name);
                        }
                    }
                }
            }
            if (MessageControl.Show(ArCalcTexte.IDS_DEL_ZUORDNUNG_FRAGE + zuordnungen, ArCalcTexte.IDS_MSGBOX_TITEL_FRAGE, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
                return;
            }
            m_tv.BeginUpdate();
            if (m_tv.SelectedNodes.Count > 0)
            {
                bool bChanged = false;
                for (int i = 0; i < m_tv.SelectedNodes.Count; i++)
                {
                    if (m_tv.SelectedNodes[i] is CadTreeNode)
                    {
                        tn = (CadTreeNode)m_tv.SelectedNodes[i];
                        p = (KatalogTreeNode)tn.Parent;
                        costElement = CostElementBroker.GetCostElementByName(p.Name);
                        if (costElement != null)
                        {
                            // The broker-side removal, the refresh of cadTree and the label update
                            // run only when the node reports that its cost was deleted.
                            if (tn != null && tn.DeleteCadObjectCost())
                            {
                                CadObjectMod cadObject = CadVariantBroker.GetObjectByObjectId(tn.Id);
                                costElement.RemoveCadObject(cadObject);
                                bChanged = true;
                                cadTree.RefreshCadCost(cadObject);
                                AdjustMenge(p, costElement);
                                // An element with Haupt above zero that has no CAD objects left
                                // loses its node.
                                if (costElement.Haupt > 0 && costElement.CadObjects.Count == 0)
                                {
                                    p.Parent.Nodes.Remove(p);
                                }
                            }
                        }
                    }
                }
                if (bChanged)
                {
                    // AdjustMenge has already recalculated after each deletion; this runs the
                    // calculation once more after the last one.
                    CostElementBroker.CalcValues();
                }
            }
            m_tv.EndUpdate();
        }

        /// <summary>
        /// Deletes assignments across every cost element, then rebuilds this tree and cadTree from
        /// the brokers. With bAuto true, only costs flagged Auto are removed; with bAuto false,
        /// every cost found under the element name is removed. Objects without such a cost are left
        /// as they are.
        /// </summary>
        public void DeleteAllCadObjectCosts(CadProjectTree cadTree, bool bAuto)
        {
            bool bChanged = false;
            // Elements and objects are walked through array copies, so removing assignments inside
            // the loop does not alter the collection being enumerated.
            CostElementMod[] ceMods = new CostElementMod[CostElementBroker.CostElements.Count];
            CostElementBroker.CostElements.Values.CopyTo(ceMods, 0);
            for (int i = 0; i < ceMods.Length; i++)
            {
                CostElementMod costElement = ceMods[i];
                if (costElement.CadObjects.Count > 0)
                {
                    CadObjectMod[] cadObjectMods = new CadObjectMod[costElement.CadObjects.Count];
                    costElement.CadObjects.Values.CopyTo(cadObjectMods, 0);
                    for (int j = 0; j < cadObjectMods.Length; j++)
                    {
                        CadObjectMod cadObject = cadObjectMods[j];
                        CadObjectCostMod cadObjectCost = cadObject.GetCadObjectCostByName(costElement.Name);
                        if (!bAuto || (cadObjectCost != null && cadObjectCost.Auto))
                        {
                            if (cadObjectCost != null)
                            {
                                cadObject.DeleteCadObjectCost(cadObjectCost);
                                costElement.RemoveCadObject(cadObject);
                                bChanged = true;
                            }
                        }
                    }
                }
            }
            if (bChanged)
            {
                CostElementBroker.CalcValues();
            }
            InitTree(CostElementBroker.CostElements);
            cadTree.InitTree(CadVariantBroker.CadVariant);
        }

        /// <summary>
        /// Clears the tree and rebuilds it below a single root labelled for the mode. Elements are
        /// visited in key order and attached by Level: 1 under the root, 2 under the latest level
        /// 1, 3 under the latest level 2, and 4 under the latest level 3. Level 5 goes under the
        /// latest level 4, or under the level 3 itself if no level 4 followed it, and level 6 goes
        /// under the latest level 3 to 5 node. Any other level is skipped, so parents must sort
        /// before their children.
        /// </summary>
        public void InitTree(SortedDictionary<string, CostElementMod> costElements)
        {
            m_tv.BeginUpdate();
            m_tv.Nodes.Clear();
            m_tv.ShowNodeToolTips = true;
            string txt = m_bRegeln ? ArCalcTexte.IDS_REGELN : ArCalcTexte.IDS_KOSTENELEMENT;
            KatalogTreeNode root = new KatalogTreeNode(txt, KatalogTreeNode.eTypes.eNone);
            m_tv.Nodes.Add(root);

            TreeNode parentNode = root;

            // These variables remember the most recent node of each level; node is the latest
            // level 3, 4 or 5 node and serves as the parent for level 6.
            KatalogTreeNode node1 = null;
            KatalogTreeNode node2 = null;
            KatalogTreeNode node3 = null;
            KatalogTreeNode node4 = null;
            KatalogTreeNode node = null;
            foreach (KeyValuePair<string, CostElementMod> pair in costElements)
            {
                CostElementMod costElement = pair.Value;
                txt = pair.Key;

                KatalogTreeNode n = new KatalogTreeNode(costElement.ToString(), KatalogTreeNode.eTypes.eNone);
                n.Name = txt;
                n.ToolTipText = costElement.ToolTipText;
                if (costElement.Level == 1)
                {
                    node1 = n;
                    node1.Typ = KatalogTreeNode.eTypes.eGrobElement;
                    parentNode = root;
                }
                else if (costElement.Level == 2)
                {
                    node2 = n;
                    node2.Typ = KatalogTreeNode.eTypes.eElementGruppe;
                    parentNode = node1;
                }
                else if (costElement.Level == 3)
                {
                    node = n;
                    node3 = n;
                    // Setting node4 here lets a level 5 element that directly follows a level 3
                    // element hang under that level 3 node.
                    node4 = n;
                    node3.Typ = KatalogTreeNode.eTypes.eCostElement;
                    parentNode = node2;
                }
                else if (costElement.Level == 4)
                {
                    node = n;
                    node4 = n;
                    node4.Typ = KatalogTreeNode.eTypes.eTeilElement;
                    parentNode = node3;
                    if (!m_bRegeln)
                    {
                        double value = costElement.Value;
                        if (value > 0)
                        {
                            n.Text += "  (" + value.ToString("F3") + ")";
                        }
                    }
                }
                else if (costElement.Level == 5)
                {
                    node = n;
                    node.Typ = KatalogTreeNode.eTypes.eEAGruppe;
                    parentNode = node4;
                    if (!m_bRegeln)
                    {
                        double value = costElement.Value;
                        if (value > 0)
                        {
                            n.Text += "  (" + value.ToString("F3") + ")";
                        }
                    }
                }
                else
                {
                    // Level 6 elements appear in quantity mode only when they have CAD objects; in
                    // rule mode they all appear.
                    if (costElement.Level != 6 || (!m_bRegeln && costElement.CadObjects.Count == 0))
                        continue;
                    n.Typ = KatalogTreeNode.eTypes.eElementart;
                    parentNode = node;
                    if (!m_bRegeln)
                    {
                        double value = costElement.Value;
                        if (value > 0)
                        {
                            n.Text += "  (" + value.ToString("F3") + ")";
                        }
                    }
                }
                // Filtering happens only in quantity mode. A node that is filtered out is still
                // remembered as the parent for later deeper levels, so its descendants stay out of
                // the tree too, although InitObjectCost still fills it.
                if (m_bRegeln)
                {
                    parentNode.Nodes.Add(n);
                }
                else
                {
                    if (m_bShowWith || m_bFollowObject)
                    {
                        // folgt der Baum der Auswahl, zeigt er nur deren Elemente (und jeden Knoten nur einmal)
                        if (m_bShowWith && !m_bFollowObject)
                        {
                            if (costElement.HasCadObj)
                            {
                                parentNode.Nodes.Add(n);
                            }
                        }
                        if (m_bFollowObject)
                        {
                            if (IsCadObjectInList(costElement.CadObjects))
                            {
                                parentNode.Nodes.Add(n);
                            }
                            else
                            {
                                if (costElement.HasCadObj)
                                {
                                    // An element with no listed objects of its own is still shown
                                    // when any element whose name starts with its name has such an
                                    // object. The scan goes through the whole dictionary each
                                    // time.
                                    foreach (KeyValuePair<string, CostElementMod> pairDescendant in costElements)
                                    {
                                        CostElementMod descendant = pairDescendant.Value;
                                        if (descendant.Name.StartsWith(costElement.Name))
                                        {
                                            if (IsCadObjectInList(descendant.CadObjects))
                                            {
                                                parentNode.Nodes.Add(n);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        parentNode.Nodes.Add(n);
                    }
                }

                // Children are filled for every element that reaches this point, whether or not it
                // was added to the tree.
                if (m_bRegeln)
                {
                    InitCostAssign(n, costElement);
                }
                else
                {
                    InitObjectCost(n, costElement);
                }

            }
            
            // The root is expanded and selected so that the first level is visible after the
            // rebuild.
            root.Expand();
            m_tv.FirstSelectedNode = root;
            root.EnsureVisible();
            m_tv.EndUpdate();
        }

        /// <summary>
        /// Brings the nodes for one CAD object in line with its current costs in two passes. First,
        /// nodes under elements no longer among its costs are removed; then a node is inserted
        /// under every element node that lacks one. Each change updates the labels of the affected
        /// branch through AdjustMenge.
        /// </summary>
        public void RefreshCostAssign(CadObjectMod cadObject)
        {
            m_tv.BeginUpdate();
            // Finds every node named with the object's CadId, one per element it was listed under,
            // and casts each one to CadTreeNode.
            TreeNode[] nodes = m_tv.FindNodes(cadObject.CadId);
            for (int i = 0; i < nodes.Length; i++)
            {
                bool bFound = false;
                CadTreeNode node = (CadTreeNode)nodes[i];
                KatalogTreeNode p = (KatalogTreeNode)node.Parent;
                if (p != null)
                {
                    foreach (KeyValuePair<string, CadObjectCostMod> pair in cadObject.Costs)
                    {
                        if (p.Name == pair.Value.CostName)
                        {
                            bFound = true;
                            break;
                        }
                    }
                    if (!bFound)
                    {
                        p.Nodes.Remove(node);
                        CostElementMod costElement = CostElementBroker.GetCostElementByName(p.Name);
                        AdjustMenge(p, costElement);
                    }
                }
            }

            foreach (KeyValuePair<string, CadObjectCostMod> pair in cadObject.Costs)
            {
                CadObjectCostMod cadObjectCost = pair.Value;
                CostElementMod costElement = CostElementBroker.GetCostElementByName(cadObjectCost.CostName);
                KatalogTreeNode p = (KatalogTreeNode)m_tv.FindNode(cadObjectCost.CostName);
                if (p != null)
                {
                    int i = p.Nodes.IndexOfKey(cadObject.CadId);
                    if (i < 0)
                    {
                        CadTreeNode node = new CadTreeNode(cadObject.DisplayText, CadTreeNode.eTypes.eObject);
                        node.State = MultiSelTreeNode.eState.eUnchecked;
                        node.Name = cadObject.CadId;
                        node.Id = cadObject.Id;
                        // The insert position is the object's index among the element's sorted
                        // objects, so an object sorting third goes to index 2; if it is not listed
                        // there, the node goes first.
                        i = costElement.SortedCadObjects.IndexOfKey(cadObject.DisplayText);
                        if (i >= 0)
                        {
                            p.Nodes.Insert(i, node);
                        }
                        else
                        {
                            if (p.Nodes.Count > 0)
                            {
                                p.Nodes.Insert(0, node);
                            }
                            else
                            {
                                p.Nodes.Add(node);
                            }
                        }
                        AdjustMenge(p, costElement);
                    }
                }
            }
            m_tv.EndUpdate();
        }
    }
}
