/*
 * Builds and maintains a tree of CAD data inside an ArCalcTreeView. In the eGruppen view the tree
 * is object-kind nodes at the root, each holding objects from the whole variant. In every other
 * view it is buildings, then storeys, then objects; the eObjektart view adds an object-kind level
 * between storey and object. InitTree rebuilds everything from a CadVariantMod, while
 * InsertCadObject, DeleteCadObject, UpdateCadObject and RefreshCadCost patch a single object node
 * located through FindNode with its CadId. An object node is marked selected when its object has
 * costs, and ShowWith hides such objects. The GetSelected methods map the view's selected nodes
 * back to broker objects through the node Id.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using ArCalcCad;
using ArCalcCost;
using utilUIDotNet.Controls.Basic;

namespace ArCalcDotNetDll
{
    public class CadProjectTree
    {
        /// <summary>
        /// The view every method reads and rebuilds; InitTree clears it completely, so nodes held
        /// elsewhere become detached after a rebuild.
        /// </summary>
        private ArCalcTreeView m_tv;
        /// <summary>
        /// When true, objects with at least one cost are left out of the tree, and groups that end
        /// up empty are not shown.
        /// </summary>
        private bool m_bShowWith;
        /// <summary>
        /// Read only while building or patching the tree, so a change takes effect on the next
        /// InitTree; the constructor defaults it to eObjektart.
        /// </summary>
        private ArCalcCadConst.eViewTypes viewType;

        public ArCalcCadConst.eViewTypes ViewType
        {
            get => viewType;
            set => viewType = value;
        }

        public bool ShowWith
        {
            get => m_bShowWith;
            set => m_bShowWith = value;
        }
        /// <summary>
        /// Backed by the static ArCalcCadConst.ShowAllObjectKinds, so setting it here changes the
        /// flag for every reader of that constant; when false, kinds for which FilterForCost
        /// returns true are skipped.
        /// </summary>
        public bool ShowAll
        {
            get => ArCalcCadConst.ShowAllObjectKinds;
            set => ArCalcCadConst.ShowAllObjectKinds = value;
        }


        public CadProjectTree(ArCalcTreeView tv)
        {
            m_tv = tv;
            viewType = ArCalcCadConst.eViewTypes.eObjektart;
        }

        /// <summary>
        /// Returns null without adding anything when ShowWith hides the object because it has
        /// costs. Otherwise the node's Id is the object Id and its Name is the CadId that the
        /// update methods later pass to FindNode. Only objects with costs are marked selected; the
        /// others keep the node's initial state.
        /// </summary>
        private CadTreeNode InitCadObject(CadTreeNode treeNodeStorey, CadObjectMod cadObject)
        {
            if (m_bShowWith && cadObject.Costs.Count > 0)
                return null;

            var treeNodeObject = new CadTreeNode(cadObject.DisplayText, CadTreeNode.eTypes.eObject);
            treeNodeObject.Id = cadObject.Id;
            treeNodeObject.Name = cadObject.CadId;
            treeNodeStorey.Nodes.Add(treeNodeObject);
            if (cadObject.Costs.Count > 0)
                treeNodeObject.State = MultiSelTreeNode.eState.eSelected;
            return treeNodeObject;
        }

        /// <summary>
        /// Storey nodes are named with the invariant-culture Id string, which InsertCadObject
        /// compares against the storey Id when it looks for a place to insert.
        /// </summary>
        private void InitCadStorey(CadTreeNode treeNodeBuilding, CadStoreyMod cadStorey)
        {
            var treeNodeStorey = new CadTreeNode(cadStorey.DisplayName, CadTreeNode.eTypes.eStorey);
            treeNodeStorey.Id = cadStorey.Id;
            treeNodeStorey.Name = cadStorey.Id.ToString(CultureInfo.InvariantCulture);
            treeNodeBuilding.Nodes.Add(treeNodeStorey);
            //Objektarten
            if (ViewType == ArCalcCadConst.eViewTypes.eObjektart)
            {
                foreach (KeyValuePair<string, List<CadObjectMod>> pairObjektart in cadStorey.ObjectKinds)
                {
                    var objektart = CadObjectKindBroker.GetObjectKindByName(pairObjektart.Key);
                    // Kinds unknown to the broker are skipped, as is the kind whose Id is 57.
                    if (objektart == null || objektart.Id == 57)
                        continue;

                    if (pairObjektart.Value.Count == 0)
                        continue;

                    if (!ShowAll && CadObjectKindBroker.FilterForCost(objektart.Id))
                        continue;

                    var treeNodeObjectKind = new CadTreeNode(objektart.ToString(), CadTreeNode.eTypes.eObjectKind);
                    treeNodeObjectKind.Id = objektart.Id;
                    treeNodeObjectKind.Name = objektart.Id.ToString();
                    // Starts true and is cleared by any added object node that is not selected;
                    // hidden objects (null) do not count. With ShowWith off and objects costed,
                    // costed, uncosted, the third clears it. With ShowWith on, every added child
                    // is uncosted, so a kind node that is shown never ends up selected.
                    var allSelected = true;

                    // Children are added in SortedValues order; InsertCadObject relies on this
                    // same order to find where a new object belongs.
                    foreach (KeyValuePair<string, CadObjectMod> pair in cadStorey.ObjectKinds.SortedValues(pairObjektart.Key))
                    {
                        var cadObject = pair.Value;
                        var treeNodeObject = InitCadObject(treeNodeObjectKind, cadObject);
                        if (treeNodeObject != null && treeNodeObject.State != MultiSelTreeNode.eState.eSelected)
                            allSelected = false;

                    }
                    // The kind node is attached only after its children are built; under ShowWith,
                    // a kind whose objects were all hidden is dropped.
                    if (m_bShowWith == false || treeNodeObjectKind.Nodes.Count > 0)
                    {
                        treeNodeStorey.Nodes.Add(treeNodeObjectKind);
                        if (allSelected == true)
                            treeNodeObjectKind.State = MultiSelTreeNode.eState.eSelected;
                    }
                }
            }
            else
            {
                // Views other than eObjektart put objects directly under the storey, in
                // SortedObjects order.
                foreach (KeyValuePair<string, CadObjectMod> pair in cadStorey.SortedObjects)
                {
                    var cadObject = pair.Value;
                    InitCadObject(treeNodeStorey, cadObject);
                }
            }
            treeNodeStorey.Expand();
        }

        /// <summary>
        /// Call after an object's costs change. A child named IDS_KOSTENELEMENTE, found among
        /// direct children only, is emptied when costs remain and removed when none remain. If the
        /// object has no node and ShowWith is on, the whole tree is rebuilt from
        /// CadVariantBroker.CadVariant, so an object hidden for having costs can reappear once its
        /// costs drop to zero.
        /// </summary>
        public void RefreshCadCost(CadObjectMod cadObject)
        {
            m_tv.BeginUpdate();
            var treeNode = m_tv.FindNode(cadObject.CadId);
            if (treeNode != null)
            {
                var cadTreeNode = (CadTreeNode)treeNode;
                CadTreeNode nodeCost = null;
                TreeNode[] nodes = cadTreeNode.Nodes.Find(ArCalcTexte.IDS_KOSTENELEMENTE, false);
                if (nodes.Length == 1)
                {
                    nodeCost = (CadTreeNode)nodes[0];
                    if (cadObject.Costs.Count > 0)
                    {
                        nodeCost.Nodes.Clear();
                    }
                    else
                    {
                        cadTreeNode.Nodes.Remove(nodeCost);
                    }
                }
                if (cadObject.Costs.Count == 0)
                {
                    cadTreeNode.State = MultiSelTreeNode.eState.eUnSelected;
                }
                else
                {
                    cadTreeNode.State = MultiSelTreeNode.eState.eSelected;
                    if (m_bShowWith)
                    {
                        // Under ShowWith, an object that now has costs leaves the tree. Its parent
                        // is removed too when it becomes empty, unless the parent is at root
                        // level, which is the case for kind nodes in the eGruppen view.
                        var parent = (CadTreeNode)cadTreeNode.Parent;
                        parent.Nodes.Remove(cadTreeNode);
                        if (parent.Nodes.Count == 0 && parent.Parent != null)
                            parent.Parent.Nodes.Remove(parent);
                    }
                }
                // Only the direct parent is recomputed; grandparents keep their previous state.
                UpdateParentState((ArCalcTreeNode)cadTreeNode.Parent);
            }
            else if (m_bShowWith)
            {
                InitTree(CadVariantBroker.CadVariant);
            }
            m_tv.EndUpdate();
        }

        /// <summary>
        /// A null variant leaves the current tree untouched. Otherwise the tree is cleared, rebuilt
        /// for the current ViewType inside one BeginUpdate/EndUpdate pair, and the view then takes
        /// focus.
        /// </summary>
        public void InitTree(CadVariantMod cadVariant)
        {
            if (cadVariant == null)
                return;

            m_tv.BeginUpdate();
            m_tv.Nodes.Clear();

            //Objektarten
            if (ViewType == ArCalcCadConst.eViewTypes.eGruppen)
            {
                // Uses the variant-wide ObjectKinds, so one kind node gathers objects from all
                // buildings and storeys. Empty lists, unknown kinds and, when ShowAll is off,
                // cost-filtered kinds are skipped; the Id 57 check of the storey path is not
                // applied here.
                foreach (KeyValuePair<string, List<CadObjectMod>> pairObjektart in cadVariant.ObjectKinds)
                {
                    var objektart = CadObjectKindBroker.GetObjectKindByName(pairObjektart.Key);
                    if (objektart == null || pairObjektart.Value.Count == 0)
                        continue;

                    if (!ShowAll && CadObjectKindBroker.FilterForCost(objektart.Id))
                        continue;

                    var treeNodeObjectKind = new CadTreeNode(objektart.ToString(), CadTreeNode.eTypes.eObjectKind);
                    treeNodeObjectKind.Id = objektart.Id;
                    treeNodeObjectKind.Name = objektart.Id.ToString(CultureInfo.InvariantCulture);
                    var allSelected = true;

                    foreach (KeyValuePair<string, CadObjectMod> pair in cadVariant.ObjectKinds.SortedValues(pairObjektart.Key))
                    {
                        var cadObject = pair.Value;
                        var treeNodeObject = InitCadObject(treeNodeObjectKind, cadObject);
                        if (treeNodeObject != null && treeNodeObject.State != MultiSelTreeNode.eState.eSelected)
                            allSelected = false;

                    }
                    if (m_bShowWith == false || treeNodeObjectKind.Nodes.Count > 0)
                    {
                        m_tv.Nodes.Add(treeNodeObjectKind);
                        if (allSelected == true)
                            treeNodeObjectKind.State = MultiSelTreeNode.eState.eSelected;
                    }
                }
            }
            else {
                // Building nodes are named with the invariant-culture Id, which InsertCadObject
                // compares against the object's BuildingId.
                foreach (KeyValuePair<int, CadBuildingMod> pairbuilding in cadVariant.Buildings)
                {

                    var building = pairbuilding.Value;
                    var treeNodeBuilding = new CadTreeNode(building.DisplayName, CadTreeNode.eTypes.eBuilding);
                    treeNodeBuilding.Name = building.Id.ToString(CultureInfo.InvariantCulture);
                    treeNodeBuilding.Id = building.Id;
                    m_tv.Nodes.Add(treeNodeBuilding);

                    foreach (KeyValuePair<int, CadStoreyMod> pair in building.Storeys)
                    {
                        var cadStorey = pair.Value;
                        InitCadStorey(treeNodeBuilding, cadStorey);

                    }
                    treeNodeBuilding.Expand();
                }
            }
            m_tv.EndUpdate();
            m_tv.Focus();
        }

        /// <summary>
        /// Returns the building of the first selected node that is a building node, in selection
        /// order, or null if there is none. Selected storeys or objects are not mapped up to their
        /// building.
        /// </summary>
        public CadBuildingMod GetSelectedBuilding()
        {
            CadBuildingMod sBLD = null;
            if (m_tv.SelectedNodes.Count > 0)
            {
                for (int i = 0; i < m_tv.SelectedNodes.Count; i++)
                {
                    if (m_tv.SelectedNodes[i] is CadTreeNode)
                    {
                        var node = (CadTreeNode)m_tv.SelectedNodes[i];
                        if (node.Typ == CadTreeNode.eTypes.eBuilding)
                        {
                            sBLD = CadVariantBroker.GetBuildingById(node.Id);
                            break;
                        }
                    }
                }
            }
            return sBLD;
        }

        /// <summary>
        /// A directly selected storey node wins and ends the scan. For any other selected node, the
        /// parents are walked up to the nearest storey, but only when bDirekt is false is that
        /// storey taken, and the scan continues. A later selection can therefore overwrite it:
        /// selecting an object under storey A and then one under storey B yields B. With bDirekt
        /// true, only storey nodes that are themselves selected count.
        /// </summary>
        public CadStoreyMod GetSelectedStorey(bool bDirekt)
        {
            CadStoreyMod sSTR = null;
            if (m_tv.SelectedNodes.Count > 0)
            {
                for (int i = 0; i < m_tv.SelectedNodes.Count; i++)
                {
                    if (m_tv.SelectedNodes[i] is CadTreeNode)
                    {
                        var node = (CadTreeNode)m_tv.SelectedNodes[i];
                        if (node.Typ == CadTreeNode.eTypes.eStorey)
                        {
                            sSTR = CadVariantBroker.GetStoreyById(node.Id);
                            break;
                        }
                        else if (node.Parent is CadTreeNode)
                        {
                            CadTreeNode storeyNode = (CadTreeNode)node.Parent;
                            while (storeyNode != null)
                            {
                                if (storeyNode.Typ == CadTreeNode.eTypes.eStorey)
                                    break;
                                storeyNode = (CadTreeNode)storeyNode.Parent;
                            }
                            if (storeyNode != null)
                            {
                                if (storeyNode.Typ == CadTreeNode.eTypes.eStorey && bDirekt == false)
                                    sSTR = CadVariantBroker.GetStoreyById(storeyNode.Id);
                            }
                        }
                    }
                }
            }
            return sSTR;
        }

        /// <summary>
        /// Selected object nodes contribute their own CadId; selected kind nodes contribute the
        /// CadIds of all their direct children. Objects the broker cannot find are skipped, and
        /// building or storey selections add nothing. A kind node and one of its objects selected
        /// together give that CadId twice.
        /// </summary>
        public List<string> GetSelectedObjs()
        {
            List<string> Objs = new List<string>();
            CadObjectMod sOBJ = null;
            if (m_tv.SelectedNodes.Count > 0)
            {
                for (int i = 0; i < m_tv.SelectedNodes.Count; i++)
                {
                    if (m_tv.SelectedNodes[i] is CadTreeNode)
                    {
                        var node = (CadTreeNode)m_tv.SelectedNodes[i];
                        if (node.Typ == CadTreeNode.eTypes.eObject)
                        {
                            sOBJ = CadVariantBroker.GetObjectByObjectId(node.Id);
                            if (sOBJ != null)
                                Objs.Add(sOBJ.CadId);
                        }
                        else if (node.Typ == CadTreeNode.eTypes.eObjectKind)
                        {
                            for (int j = 0; j < node.Nodes.Count; j++)
                            {
                                sOBJ = CadVariantBroker.GetObjectByObjectId(((CadTreeNode)node.Nodes[j]).Id);
                                if (sOBJ != null)
                                    Objs.Add(sOBJ.CadId);
                            }
                            
                        }
                    }
                }
            }
            return Objs;
        }

        /// <summary>
        /// Collapses the whole view first, so only sourceNode is expanded afterwards.
        /// </summary>
        public void CollapsAllBut(CadTreeNode sourceNode)
        {
            m_tv.BeginUpdate();
            m_tv.CollapseAll();
            sourceNode.Expand();
            m_tv.EndUpdate();
        }

        /// <summary>
        /// A parent is selected only if every child is selected; the first unselected child marks
        /// it unselected and ends the loop. A parent with zero children ends up selected. The
        /// method does not recurse, so a storey above a kind node is not updated.
        /// </summary>
        private void UpdateParentState(ArCalcTreeNode parent)
        {
            if (parent == null)
                return;
            for (int i = 0; i < parent.Nodes.Count; i++)
            {
                var node = (ArCalcTreeNode)parent.Nodes[i];
                if (node.State != MultiSelTreeNode.eState.eSelected)
                {
                    parent.State = MultiSelTreeNode.eState.eUnSelected;
                    return;
                }
            }

            parent.State = MultiSelTreeNode.eState.eSelected;
        }

        /// <summary>
        /// Does nothing if a node for the CadId already exists. Walks the object's sorted kind list
        /// (variant-wide for eGruppen, the storey's for eObjektart). Every listed object already in
        /// the tree sets the parent, and the first existing one after cadObject gives the index to
        /// insert before. Example: for the order A, B (new), C, D with A and C shown, A sets the
        /// parent, B sets bfound, and C's index is used, so B lands before C.
        /// </summary>
        public void InsertCadObject(CadObjectMod cadObject)
        {
            var treeNode = (CadTreeNode)m_tv.FindNode(cadObject.CadId);
            if (treeNode == null)
            {
                int objectIndex = -1;
                CadTreeNode parenttreeNode = null;
                SortedList<string, CadObjectMod> cadObjects = null;
                var cadVariant = CadVariantBroker.CadVariant;
                var cadStorey = CadVariantBroker.GetStoreyById(cadObject.StoreyId);
                if (ViewType == ArCalcCadConst.eViewTypes.eGruppen)
                {
                    cadObjects = cadVariant.ObjectKinds.SortedValues(cadObject.ObjectKind);
                }
                else if (ViewType == ArCalcCadConst.eViewTypes.eObjektart)
                {
                    cadObjects = cadStorey.ObjectKinds.SortedValues(cadObject.ObjectKind);
                }
                bool bfound = false;
                foreach (KeyValuePair<string, CadObjectMod> pair in cadObjects)
                {
                    var cadObjekt = pair.Value;
                    treeNode = (CadTreeNode)m_tv.FindNode(cadObjekt.CadId);
                    if (treeNode != null)
                        parenttreeNode = (CadTreeNode)treeNode.Parent;

                    if (bfound && treeNode != null)
                    {
                        objectIndex = treeNode.Index;
                        break;
                    }
                    if (cadObjekt == cadObject)
                        bfound = true;
                }

                // No sibling is shown yet, so the kind node is found by its Name, which is the
                // ObjectKindId, or created. The first node whose Text compares greater than the
                // kind name (culture-sensitive and case-sensitive) fixes where a new kind node
                // goes. objectIndex is then reset to -1 so the object is appended to that kind.
                if (parenttreeNode == null)
                {
                    var pObjektart = CadObjectKindBroker.GetObjectKindById(cadObject.ObjectKindId);
                    if (pObjektart != null && ViewType == ArCalcCadConst.eViewTypes.eGruppen)
                    {
                        bool bLocalfound = false;
                        objectIndex = -1;
                        foreach (TreeNode node in m_tv.Nodes)
                        {
                            if (objectIndex == -1 && String.Compare(node.Text, pObjektart.Name, false) > 0)
                                objectIndex = m_tv.Nodes.IndexOf(node);

                            if (node.Name == cadObject.ObjectKindId.ToString())
                            {
                                parenttreeNode = (CadTreeNode)node;

                                objectIndex = -1;
                                bLocalfound = true;
                                break;
                            }
                        }
                        if (bLocalfound == false)
                        {
                            parenttreeNode = new CadTreeNode(pObjektart.ToString(), CadTreeNode.eTypes.eObjectKind);
                            parenttreeNode.Id = pObjektart.Id;
                            parenttreeNode.Name = pObjektart.Id.ToString();
                            if (objectIndex >= 0)
                                m_tv.Nodes.Insert(objectIndex, parenttreeNode);
                            else
                                m_tv.Nodes.Add(parenttreeNode);
                            objectIndex = -1;
                        }
                    }
                    else if (pObjektart != null && ViewType == ArCalcCadConst.eViewTypes.eObjektart)
                    {
                        // In this view the kind node is searched for under the object's building
                        // node, matched by BuildingId, and then under its storey node, matched by
                        // storey Id, using the same ordering rule.
                        foreach (TreeNode node in m_tv.Nodes)
                        {
                            //BuildingNode
                            if (node.Name != cadObject.BuildingId.ToString(CultureInfo.InvariantCulture))
                                continue;

                            foreach (TreeNode nodeStorey in node.Nodes)
                            {
                                objectIndex = -1;
                                //StoreyNode
                                if (nodeStorey.Name != cadStorey.Id.ToString(CultureInfo.InvariantCulture))
                                    continue;
                                bool bLocalfound = false;
                                foreach (TreeNode nodeObjektart in nodeStorey.Nodes)
                                {
                                    //Objektarten
                                    if (objectIndex == -1 && String.Compare(nodeObjektart.Text, pObjektart.Name, false) > 0)
                                        objectIndex = nodeStorey.Nodes.IndexOf(nodeObjektart);

                                    if (nodeObjektart.Name == cadObject.ObjectKindId.ToString())
                                    {
                                        parenttreeNode = (CadTreeNode)nodeObjektart;
                                        objectIndex = -1;
                                        bLocalfound = true;
                                        break;
                                    }
                                }
                                if (bLocalfound == false)
                                {
                                    parenttreeNode = new CadTreeNode(pObjektart.ToString(), CadTreeNode.eTypes.eObjectKind);
                                    parenttreeNode.Id = pObjektart.Id;
                                    parenttreeNode.Name = pObjektart.Id.ToString();
                                    if (objectIndex >= 0)
                                        nodeStorey.Nodes.Insert(objectIndex, parenttreeNode);
                                    else
                                        nodeStorey.Nodes.Add(parenttreeNode);
                                    objectIndex = -1;
                                }
                            }
                        }
                    }
                }

                m_tv.BeginUpdate();

                if (parenttreeNode != null)
                {
                    // Built like InitCadObject: Id is the object Id, Name is the CadId, and the
                    // node is selected when the object has costs.
                    var cadTreeNode = new CadTreeNode(cadObject.DisplayText, CadTreeNode.eTypes.eObject);
                    cadTreeNode.Id = cadObject.Id;
                    cadTreeNode.Name = cadObject.CadId;
                    if (cadObject.Costs.Count > 0)
                        cadTreeNode.State = MultiSelTreeNode.eState.eSelected;

                    if (objectIndex >= 0)
                        parenttreeNode.Nodes.Insert(objectIndex, cadTreeNode);
                    else
                        parenttreeNode.Nodes.Add(cadTreeNode);
                    UpdateParentState(parenttreeNode);
                }
                m_tv.EndUpdate();
            }
        }

        /// <summary>
        /// A missing node leaves the tree unchanged. The parent's state is recomputed, and the
        /// parent is removed when it is left empty, except at root level.
        /// </summary>
        public void DeleteCadObject(CadObjectMod cadObject)
        {
            CadTreeNode treeNode = (CadTreeNode)m_tv.FindNode(cadObject.CadId);
            if (treeNode != null)
            {
                CadTreeNode parenttreeNode = (CadTreeNode)treeNode.Parent;
                m_tv.BeginUpdate();

                parenttreeNode.Nodes.Remove(treeNode);
                UpdateParentState(parenttreeNode);
                if (parenttreeNode.Nodes.Count == 0 && parenttreeNode.Parent != null)
                    parenttreeNode.Parent.Nodes.Remove(parenttreeNode);
                m_tv.EndUpdate();
            }
        }

        /// <summary>
        /// Only the text and the selected state follow the object. A missing node is ignored, and
        /// the ShowWith hiding is not re-applied here, unlike RefreshCadCost.
        /// </summary>
        public void UpdateCadObject(CadObjectMod cadObject)
        {
            CadTreeNode treeNode = (CadTreeNode)m_tv.FindNode(cadObject.CadId);
            if (treeNode != null)
            {
                treeNode.Text = cadObject.DisplayText;
                if (cadObject.Costs.Count > 0)
                    treeNode.State = MultiSelTreeNode.eState.eSelected;
                else
                    treeNode.State = MultiSelTreeNode.eState.eUnSelected;
                UpdateParentState((ArCalcTreeNode)treeNode.Parent);
            }
        }
    }
}
