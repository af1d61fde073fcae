/*
 * Tree node for a project tree, tagged as project, variant or none and carrying an integer Id;
 * Clone copies its text, type, Id, Name and State but no child nodes.
 */
namespace ArCalcDotNetDll
{
    public class PrjTreeNode : ArCalcTreeNode
    {
        public enum eTypes
        {
            eProject,
            eVariant,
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

        public PrjTreeNode(string sText, eTypes eTyp)
            : base(sText)
        {
            m_eTyp = eTyp;
        }

        public override object Clone()
        {
            PrjTreeNode node = new PrjTreeNode(Text, m_eTyp);
            node.Id = Id;
            node.Name = Name;
            node.State = State;
            return node;
        }
    }
}
