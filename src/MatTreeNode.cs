/*
 * Tree node for the substitute-value tree, tagged as group or synonym and carrying the broker Id
 * of its value. Clone copies only the text, type, Id, Name and State, without child nodes.
 * EditCadSubstValue renames the underlying value through a dialog and writes it with
 * CadSubstValueBroker, using the parent group to reach a synonym.
 */
using System.Windows.Forms;
using ArCalcCad;
using utilUIDotNet.Util;

namespace ArCalcDotNetDll
{
    public class MatTreeNode : ArCalcTreeNode
    {
        public enum eTypes
        {
            eGruppe,
            eSynonym,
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

        public MatTreeNode(string sText, eTypes eTyp)
            : base(sText)
        {
            m_eTyp = eTyp;
        }

        public override object Clone()
        {
            MatTreeNode node = new MatTreeNode(Text, m_eTyp);
            node.Id = Id;
            node.Name = Name;
            node.State = State;
            return node;
        }

        public bool DeleteCadSubstValue()
        {
            switch (Typ) 
            {
                case eTypes.eGruppe:
                    break;
                case eTypes.eSynonym:
                    break;
            }
            return false;
        }

        /// <summary>
        /// For a group, the value is looked up by the node's Id. For a synonym, the parent node's
        /// Id gives the group and the node's Id selects the synonym in its Subst dictionary, which
        /// throws KeyNotFoundException if the key is absent.
        /// </summary>
        public bool EditCadSubstValue(int attrId)
        {
            string title = "";
            string name = "";
            CadSubstValueMod subst = null;
            CadSubstValueMod syn = null;
            switch (Typ)
            {
                case eTypes.eGruppe:
                    subst = CadSubstValueBroker.GetSubstValueById(Id);
                    title = ArCalcTexte.IDS_OBERBEGRIFF;
                    name = Text;
                    break;
                case eTypes.eSynonym:
                    name = this.Text;
                    MatTreeNode p = (MatTreeNode)Parent;
                    subst = CadSubstValueBroker.GetSubstValueById(p.Id);
                    syn = subst.Subst[Id];
                    title = ArCalcTexte.IDS_SYN_FOR + " " + p.Text;
                    break;
            }
            
            NameDlg dlg = new NameDlg(title, name);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // Only a changed name is checked and stored; syn stays null for a group, which
                // selects the branch below.
                if (name != dlg.Desc)
                {
                    name = dlg.Desc;
                    if (syn == null)
                    {
                        if (CadSubstValueBroker.GetSubstValueByDescAndAttrId(name, attrId) != null)
                        {
                            MessageControl.ShowInformation(string.Format(ArCalcTexte.IDS_ERROR_NAME_EXISTS, name), "");
                        }
                        else
                        {
                            subst.Value = name;
                            CadSubstValueBroker.WriteToDB(subst);
                            Text = name;
                        }
                    }
                    else
                    {
                        // A synonym name is rejected under the same two checks as in AddSynonym: a
                        // broker match for the attribute, or an existing synonym of the group.
                        if (CadSubstValueBroker.GetSubstValueByDescAndAttrId(name, attrId) != null ||
                            subst.GetSynonymByDesc(name) != null)
                        {
                            MessageControl.ShowInformation(string.Format(ArCalcTexte.IDS_ERROR_NAME_EXISTS, name), "");
                        }
                        else
                        {
                            syn.Value = name;
                            // The node text changes only after the value has been passed to
                            // WriteToDB.
                            CadSubstValueBroker.WriteToDB(syn);
                            Text = name;
                        }
                    }
                }
            }
            return false;
        }
    }
}
