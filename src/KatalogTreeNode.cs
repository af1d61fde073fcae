/*
 * Tree node for a catalog tree that records which kind of entry it is and, for eCostAssign nodes,
 * the Id of a cost assignment. The cost-assignment actions find the owning CostElementMod through
 * CostElementBroker, using the Name of the parent or selected node. They then delete the
 * assignment after a yes/no confirmation, or edit or create one through CostAssignDlg and refresh
 * the tree through KatalogTree.RefreshCostAssign.
 */
using ArCalcCad;
using ArCalcCost;
using utilUIDotNet.Util;
using System.Windows.Forms;

namespace ArCalcDotNetDll
{
    public class KatalogTreeNode : ArCalcTreeNode
    {
        public enum eTypes
        {
            eGrobElement,
            eElementGruppe,
            eCostElement,
            eTeilElement,
            eEAGruppe,
            eElementart,
            eCostAssign,
            eNone
        }

        #region Mitglieder
        private eTypes m_eTyp;
        /// <summary>
        /// Set to -1 by the constructor; it is meaningful only on eCostAssign nodes, where it keys
        /// the parent element's CostAssigns.
        /// </summary>
        private int m_assignId;
        #endregion

        public eTypes Typ { get => m_eTyp;
                            set => m_eTyp=value ; }
        public int AssignId { get => m_assignId;
                              set => m_assignId=value ; }


        /// <summary>
        /// Acts only on eCostAssign nodes, whose parent node's Name is the cost element name. The
        /// default button is the second one (No). On Yes, the assignment is removed from the
        /// broker, then from the element's CostAssigns, then the node is removed from the tree.
        /// </summary>
        public void DeleteCostAssign()
        {
            if (Typ == eTypes.eCostAssign)
            {
                KatalogTreeNode parentNode = (KatalogTreeNode)Parent;
                CostElementMod costElement = CostElementBroker.GetCostElementByName(parentNode.Name);
                CostAssignMod costAssign = costElement.GetCostAssignById(AssignId);

                if (MessageControl.Show(ArCalcTexte.IDS_DEL_ZUORDNUNG_FRAGE, ArCalcTexte.IDS_MSGBOX_TITEL_FRAGE, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    CostAssignBroker.DeleteCostAssign(costAssign);
                    costElement.CostAssigns.Remove(AssignId);
                    parentNode.Nodes.Remove(this);
                }
            }
        }

        /// <summary>
        /// Does nothing outside a tree view. The tree is refreshed after the dialog closes,
        /// whatever the dialog result.
        /// </summary>
        public void EditCostAssign(KatalogTree regelTree)
        {
            ArCalcTreeView tv = (ArCalcTreeView)TreeView;
            if (tv == null)
                return;
            if (Typ == eTypes.eCostAssign)
            {
                CostElementMod costElement = CostElementBroker.GetCostElementByName(Parent.Name);
                CostAssignMod costAssign = costElement.GetCostAssignById(AssignId);
                if (costAssign != null)
                {
                    CostAssignDlg dlg = new CostAssignDlg(costAssign);
                    dlg.ShowDialog();
                    regelTree.RefreshCostAssign(costElement);
                }
            }
        }

        /// <summary>
        /// When called on an assignment node, the selection moves to its parent, so the new
        /// assignment belongs to the parent's cost element. The new CostAssignMod carries only the
        /// element name, and the tree is refreshed and expanded only when the dialog returns OK.
        /// </summary>
        public void InsertCostAssign(KatalogTree regelTree)
        {
            ArCalcTreeView tv = (ArCalcTreeView)TreeView;
            if (tv == null)
                return;
            if (Typ == eTypes.eCostAssign)
            {
                tv.FirstSelectedNode = Parent;
            }
            KatalogTreeNode SelectedNode = (KatalogTreeNode)tv.FirstSelectedNode;
            CostElementMod costElement = CostElementBroker.GetCostElementByName(SelectedNode.Name);
            if (costElement == null)
                return;

            CostAssignMod costAssign = new CostAssignMod();

            costAssign.CostName = costElement.Name;

            CostAssignDlg dlg = new CostAssignDlg(costAssign);

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                regelTree.RefreshCostAssign(costElement);
                SelectedNode.Expand();
            }
        }

        /// <summary>
        /// Every node starts with AssignId -1 until a caller sets it.
        /// </summary>
        public KatalogTreeNode(string sText, eTypes eTyp)
            : base(sText)
        {
            m_eTyp = eTyp;
            m_assignId = -1;
        }
    }
}
