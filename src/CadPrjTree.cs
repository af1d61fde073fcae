/*
 * Fills a tree view with the projects of a norm, each as a project node with its variants as child
 * nodes. DelElem deletes the selected entries in the backend through GetCallArCalc2Dll and removes
 * the matching nodes. It handles variants in a first pass and projects in a second.
 */
using ArCalcCad;
using arDotNet.Provider.Cad;
using System.Collections.Generic;
using System.Windows.Forms;
using ArCalcCad.Util;
using Cutil2dll;

namespace ArCalcDotNetDll
{
    public class CadPrjTree
    {
        ArCalcTreeView m_tv;
        public CadPrjTree( ArCalcTreeView tv)
        {
            m_tv = tv;
        }

        public void LoadTree( Norm norm)
        {

            // BeginUpdate and EndUpdate wrap the full rebuild so the tree is not redrawn once per
            // added node.
            m_tv.BeginUpdate();
            m_tv.Nodes.Clear();

            var projectList = ArCalcCadStamm.GetProjects( norm);

            foreach( KeyValuePair<string, CadVariantMod> projectKeyPair in projectList)
            {
                CadVariantMod project = projectKeyPair.Value;
                PrjTreeNode prjNode = new PrjTreeNode( project.Number, PrjTreeNode.eTypes.eProject);
                prjNode.Id = project.ProjectId;
                prjNode.Name = project.Number;
                m_tv.Nodes.Add( prjNode);

                List<KeyValuePair<int, string>> varlist = project.Varianten;

                foreach( KeyValuePair<int, string> variantKeyPair in varlist)
                {
                    PrjTreeNode varNode = new PrjTreeNode( variantKeyPair.Value, PrjTreeNode.eTypes.eVariant);
                    // Each variant node keeps the variant key as its Id and the variant name as
                    // its Name.
                    varNode.Id = variantKeyPair.Key;
                    varNode.Name = variantKeyPair.Value;

                    prjNode.Nodes.Add( varNode);
                }
            }

            m_tv.ExpandAll();
            m_tv.EndUpdate();
            m_tv.Focus();
        }

        /// <summary>
        /// The first pass deletes only variants whose parent is a project node, passing the project
        /// id and the variant name. The second pass deletes selected project nodes by id. The
        /// method always returns true.
        /// </summary>
        public bool DelElem()
        {
            for( int i = 0; i < m_tv.SelectedNodes.Count; i++)
            {
                PrjTreeNode node = m_tv.SelectedNodes[i] as PrjTreeNode;

                if( node != null
                    && node.Typ == PrjTreeNode.eTypes.eVariant
                    && node.Parent != null)
                {
                    PrjTreeNode prjNode = node.Parent as PrjTreeNode;
                    if( prjNode != null && prjNode.Typ == PrjTreeNode.eTypes.eProject)
                    {
                        GetCallArCalc2Dll.DeleteVariant( prjNode.Id, node.Name);
                        node.Parent.Nodes.Remove( node);
                    }
                }
            }

            for( int i = 0; i < m_tv.SelectedNodes.Count; i++)
            {
                PrjTreeNode node = m_tv.SelectedNodes[i] as PrjTreeNode;
                if( node != null && node.Typ == PrjTreeNode.eTypes.eProject)
                {
                    GetCallArCalc2Dll.DeleteProject( node.Id);
                    m_tv.Nodes.Remove( node);
                }
            }
            return true;
        }
    }
}
