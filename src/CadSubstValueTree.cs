/*
 * Fills and edits a tree of substitute values for one attribute id, with group nodes for the
 * top-level values and synonym nodes under each group. Data comes from CadSubstValueBroker, and
 * the caller passes the attribute id to each call. Every change is made in the broker first and
 * then mirrored in the tree held in m_tv. InitTree rebuilds everything, while AddMatGruppe,
 * AddSynonym and DeleteSelectedElements patch the existing nodes in place, so InitTree should run
 * before them.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using ArCalcCad;
using utilUIDotNet.Util;

namespace ArCalcDotNetDll
{
    public class CadSubstValueTree
    {
        private ArCalcTreeView m_tv;

        public CadSubstValueTree(ArCalcTreeView tv)
        {
            m_tv = tv;
        }

        /// <summary>
        /// Rebuilds the whole tree for attrId: it collects the matching broker values, sorts them
        /// with ValueComparer and adds one group node per value with its synonyms below it.
        /// BeginUpdate/EndUpdate wrap the rebuild so the view redraws once.
        /// </summary>
        public void InitTree(int attrId)
        {
            m_tv.BeginUpdate();
            m_tv.Nodes.Clear();

            List<CadSubstValueMod> lstCsv = new List<CadSubstValueMod>();
            foreach (KeyValuePair<int, CadSubstValueMod> pair in CadSubstValueBroker.SubstValues)
            {
                if (pair.Value.AttrId == attrId)
                {
                    lstCsv.Add(pair.Value);
                }
            }
            lstCsv.Sort(new CadSubstValueMod.ValueComparer());

            foreach (CadSubstValueMod csv in lstCsv)
            {
                MatTreeNode rootNode = new MatTreeNode(csv.Value, MatTreeNode.eTypes.eGruppe);
                rootNode.Id = csv.Id;
                m_tv.Nodes.Add(rootNode);

                // Synonyms are keyed by their text, so they come out in string order, and a
                // repeated text yields one node carrying the Id of the first entry met.
                SortedDictionary<string, int> synDic = new SortedDictionary<string, int>();
                foreach (KeyValuePair<int, CadSubstValueMod> pair in csv.Subst)
                {
                    CadSubstValueMod syn = pair.Value;
                    if (!synDic.ContainsKey(syn.Value))
                    {
                        synDic.Add(syn.Value, syn.Id);
                    }
                }
                foreach (KeyValuePair<string, int> pair in synDic)
                {
                    MatTreeNode node = new MatTreeNode(pair.Key, MatTreeNode.eTypes.eSynonym);
                    node.Id = pair.Value;
                    rootNode.Nodes.Add(node);
                }
            }
            m_tv.EndUpdate();
            m_tv.Focus();
        }

        /// <summary>
        /// Asks for a new group name and creates the group unless one with that description already
        /// exists for attrId. The new node is appended at the end rather than at its sorted place,
        /// and it is selected. Returns true whether the dialog was cancelled, the name was a
        /// duplicate or the value was created.
        /// </summary>
        public bool AddMatGruppe(int attrId)
        {
            string title = ArCalcTexte.IDS_OBERBEGRIFF;
            string name = "";
            // The using statement governs the whole if block, so the dialog is disposed after its
            // result has been read.
            using (NameDlg dlg = new NameDlg(title, name))
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                name = dlg.Desc;

                if (CadSubstValueBroker.GetSubstValueByDescAndAttrId(name, attrId) != null)
                {
                    MessageControl.ShowInformation(string.Format(ArCalcTexte.IDS_ERROR_NAME_EXISTS, name), "");
                    return true;
                }
                // Unlike AddSynonym, this passes false and -1 rather than true and a group Id; a
                // null result leaves the tree unchanged.
                CadSubstValueMod newCsv = CadSubstValueBroker.CreateSubstValue(name, attrId, false, -1);
                if (newCsv != null)
                {
                    MatTreeNode node = new MatTreeNode(newCsv.Value, MatTreeNode.eTypes.eGruppe);
                    node.Id = newCsv.Id;
                    m_tv.Nodes.Add(node);
                    m_tv.FirstSelectedNode = node;
                    node.EnsureVisible();
                }
            }
            return true;
        }

        /// <summary>
        /// Adds a synonym to the selected group, or to the group that owns the selected synonym.
        /// Returns false when nothing is selected, no group node can be reached, or the broker no
        /// longer knows the group. Otherwise it returns true, even when the dialog is cancelled or
        /// the name is rejected.
        /// </summary>
        public bool AddSynonym(int attrId)
        {
            MatTreeNode node = (MatTreeNode)m_tv.FirstSelectedNode;
            if (node == null)
                return false;
            if (node.Typ == MatTreeNode.eTypes.eSynonym)
            {
                node = (MatTreeNode)node.Parent;
            }
            if (node == null || node.Typ != MatTreeNode.eTypes.eGruppe)
                return false;
            CadSubstValueMod csv = CadSubstValueBroker.GetSubstValueById(node.Id);
            if (csv == null)
            {
                return false;
            }
            string title = ArCalcTexte.IDS_SYN_FOR + " " + node.Text;
            string name = "";
            using (NameDlg dlg = new NameDlg(title, name))
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                name = dlg.Desc;

                // A name is rejected if the broker finds it for this attribute or if the group
                // already has a synonym with that text.
                if (CadSubstValueBroker.GetSubstValueByDescAndAttrId(name, attrId) != null || csv.GetSynonymByDesc(name) != null)
                {
                    MessageControl.ShowInformation(string.Format(ArCalcTexte.IDS_ERROR_NAME_EXISTS, name), "");
                    return true;
                }

                CadSubstValueMod newCsv = CadSubstValueBroker.CreateSubstValue(name, attrId, true, csv.Id);
                if (newCsv != null)
                {
                    MatTreeNode synNode = new MatTreeNode(newCsv.Value, MatTreeNode.eTypes.eSynonym);
                    synNode.Id = newCsv.Id;
                    node.Nodes.Add(synNode);
                    node.ExpandAll();
                    m_tv.FirstSelectedNode = synNode;
                    synNode.EnsureVisible();
                }
            }
            return true;
        }

        /// <summary>
        /// Deletes every selected group or synonym from the broker and then drops the matching
        /// nodes. Selecting a synonym deletes only that synonym, and selecting a group deletes the
        /// group itself. Selected nodes whose group cannot be found in the broker are skipped.
        /// </summary>
        public void DeleteSelectedElements()
        {
            List<MatTreeNode> lstRootNodes = new List<MatTreeNode>();
            Dictionary<MatTreeNode, List<MatTreeNode>> dicSynNodes = new Dictionary<MatTreeNode, List<MatTreeNode>>();

            foreach (MatTreeNode node in m_tv.SelectedNodes)
            {
                MatTreeNode synNode = null;
                MatTreeNode rootNode = node;
                if (rootNode != null && rootNode.Typ == MatTreeNode.eTypes.eSynonym)
                {
                    synNode = rootNode;
                    rootNode = (MatTreeNode)rootNode.Parent;
                }
                if (rootNode != null && rootNode.Typ == MatTreeNode.eTypes.eGruppe)
                {
                    CadSubstValueMod csv = CadSubstValueBroker.GetSubstValueById(rootNode.Id);
                    if (csv != null)
                    {
                        if (synNode != null)
                        {
                            CadSubstValueMod synMod = null;
                            // A synonym node whose Id is not in the group's Subst dictionary is
                            // neither deleted nor removed from the tree.
                            if (csv.Subst.TryGetValue(synNode.Id, out synMod))
                            {
                                CadSubstValueBroker.DeleteSynonym(csv, synMod);
                                List<MatTreeNode> lstSyn = null;
                                if (!dicSynNodes.TryGetValue(rootNode, out lstSyn))
                                {
                                    dicSynNodes.Add(rootNode, lstSyn = new List<MatTreeNode>());
                                }
                                lstSyn.Add(synNode);
                            }
                        }
                        else
                        {
                            CadSubstValueBroker.Delete(csv);
                            lstRootNodes.Add(rootNode);
                        }
                    }
                }
            }

            // Tree nodes are removed only here, after the loop, so the tree stays unchanged while
            // m_tv.SelectedNodes is enumerated.
            foreach (MatTreeNode rootNode in dicSynNodes.Keys)
            {
                foreach (MatTreeNode synNode in dicSynNodes[rootNode])
                {
                    rootNode.Nodes.Remove(synNode);
                }
            }
            foreach (MatTreeNode rootNode in lstRootNodes)
            {
                m_tv.Nodes.Remove(rootNode);
            }
        }
    }
}
