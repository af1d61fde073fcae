using System;
using ArCalcCad;

namespace ArCalcDotNetDll
{
    /// <summary>
    /// Knoten eines CAD-Objekts (auch Gebäude, Geschoss, Objektart); serialisierbar, damit er sich unter Mono ziehen lässt
    /// </summary>
    [Serializable]
    public class CadTreeNode : ArCalcTreeNode
    {
        public enum eTypes
        {
            eBuilding,
            eStorey,
            eObjectKind,
            eObject,
            eNone
        }

        private eTypes m_eTyp;
        private int m_id;

        public eTypes Typ
        {
            get { return m_eTyp; }
            set { m_eTyp = value; }
        }

        public int Id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        public CadTreeNode(string sText, eTypes eTyp)
            : base(sText)
        {
            m_eTyp = eTyp;
        }

        /// <summary>
        /// löscht im Kostenbaum die Kosten des Objekts für das Kostenelement darüber
        /// </summary>
        public bool DeleteCadObjectCost()
        {
            CadObjectMod cadObject = CadVariantBroker.GetObjectByObjectId(Id);
            CadObjectCostMod cost = cadObject == null || Parent == null ? null : cadObject.GetCadObjectCostByName(Parent.Name);
            if (cost == null)
                return false;
            cadObject.DeleteCadObjectCost(cost);
            return true;
        }
    }
}
