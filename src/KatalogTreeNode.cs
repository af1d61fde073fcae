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
        private int m_assignId;
        #endregion

        public eTypes Typ { get => m_eTyp;
                            set => m_eTyp=value ; }
        public int AssignId { get => m_assignId;
                              set => m_assignId=value ; }


        public void DeleteCostAssign()
        {
            if (Typ == eTypes.eCostAssign)
            {
                KatalogTreeNode ModelElement = (KatalogTreeNode)Parent;
                CostElementMod ModCostElement = CostElementBroker.GetCostElementByName(ModelElement.Name);
                CostAssignMod ModCatalogElement = ModCostElement.GetCostAssignById(AssignId);

                if (MessageControl.Show(ArCalcTexte.IDS_DEL_ZUORDNUNG_FRAGE, ArCalcTexte.IDS_MSGBOX_TITEL_FRAGE, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    CostAssignBroker.DeleteCostAssign(ModCatalogElement);
                    ModCostElement.CostAssigns.Remove(AssignId);
                    ModelElement.Nodes.Remove(this);
                }
            }
        }

        public void EditCostAssign(KatalogTree regelTree)
        {
            ArCalcTreeView tv = (ArCalcTreeView)TreeView;
            if (tv == null)
                return;
            if (Typ == eTypes.eCostAssign)
            {
                CostElementMod CatalogModelElement = CostElementBroker.GetCostElementByName(Parent.Name);
                CostAssignMod ModCatalogElement = CatalogModelElement.GetCostAssignById(AssignId);
                if (ModCatalogElement != null)
                {
                    CostAssignDlg dlgKatalogElement = new CostAssignDlg(ModCatalogElement);
                    dlgKatalogElement.ShowDialog();
                    regelTree.RefreshCostAssign(CatalogModelElement);
                }
            }
        }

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
            CostElementMod CatalogModelElement = CostElementBroker.GetCostElementByName(SelectedNode.Name);
            if (CatalogModelElement == null)
                return;

            CostAssignMod ModCatalogElement = new CostAssignMod();

            ModCatalogElement.CostName = CatalogModelElement.Name;

            CostAssignDlg dlgKatalogElement = new CostAssignDlg(ModCatalogElement);

            if (dlgKatalogElement.ShowDialog() == DialogResult.OK)
            {
                regelTree.RefreshCostAssign(CatalogModelElement);
                SelectedNode.Expand();
            }
        }

        public KatalogTreeNode(string sText, eTypes eTyp)
            : base(sText)
        {
            m_eTyp = eTyp;
            m_assignId = -1;
        }
    }
}
