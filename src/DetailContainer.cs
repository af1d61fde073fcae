/*
 * Shows the details of one CAD data object in the left tab set and the element types of one cost
 * element in the right tab. Assigning CadDataMod refills the value/attribute, formula and cost
 * lists. Assigning CostElement looks the element up again by the first five characters of its name
 * and refills the element-type list. That list is a drag source that starts a cost-assign packet,
 * and a drop target that passes dropped CAD tree nodes to the main list container. The property
 * tab reports its client size to the same container whenever it is resized or selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CutilDotNet.Translation;
using CutilDotNet.Clipboard;
using utilUIDotNet.Forms;
using ArCalcCad;
using ArCalcCost;

namespace ArCalcDotNetDll
{
    public class DetailContainer : FormDockingContainer
    {
        /// <summary>
        /// Object whose data fills the left tabs. Null means all three lists stay empty.
        /// </summary>
        private CadDataModBase m_cadDataMod = null;
        /// <summary>
        /// Cost element shown on the right. It is always the broker's result for a five-character
        /// name, not necessarily the object that was assigned.
        /// </summary>
        private CostElementMod m_costElem = null;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.SplitContainer splitCadEkp;
        private System.Windows.Forms.TabControl tabCad;
        private System.Windows.Forms.TabPage tpValAttr;
        private System.Windows.Forms.TabPage tpFormulas;
        private System.Windows.Forms.TabPage tpCosts;
        private System.Windows.Forms.TabControl tabNpk;
        private System.Windows.Forms.TabPage tpNpk;
        private ArCalcListView lvValAttr;
        private System.Windows.Forms.ColumnHeader columnValAttrHeaderName;
        private System.Windows.Forms.ColumnHeader columnValAttrHeaderValue;
        private ColumnHeader columnAttrTreeHeaderProperty;
        private ColumnHeader columnAttrTreeHeaderName;
        private ColumnHeader columnAttrTreeHeaderValue;
        private ArCalcListView lvFormulas;
        private ColumnHeader columnHeaderFormulaName;
        private ColumnHeader columnHeaderFormulaParts;
        private ArCalcListView lvCosts;
        private ColumnHeader columnHeader5;
        private ColumnHeader columnHeader6;
        private ListBox lbElemArten;
        private ColumnHeader columnHeader7;
        private ColumnHeader columnHeaderFormulaValue;
        private TextBox tbCostElem;
        private TabPage tpProperty;
        private ColumnHeader columnHeaderDocuText;

        public DetailContainer()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent, so the texts assigned there already exist when they
            // are translated.
            TrtMsg.Translate(this);

            lvValAttr.AddSubItem = true;
        }


        /// <summary>
        /// The properties below expose the child controls directly, so callers can fill or read
        /// them without going through this class.
        /// </summary>
        public TabPage TabPageProperty { get { return tpProperty; } }
        public ListBox ElemArten { get { return lbElemArten; } }
        public TextBox CostElem { get { return tbCostElem; } }
        public ArCalcListView ValAttr { get {return lvValAttr;}}
        public ArCalcListView Formulas { get { return lvFormulas; } }
        public ArCalcListView Costs { get { return lvCosts; } }        
                      
        public CostElementMod CostElement
        {
            get { return m_costElem; }
            // The setter reloads only when the first five characters of the current and new names
            // differ. For example, with "ABCDE12" current, assigning "ABCDE99" does nothing, while
            // "XYZAB1" triggers a lookup of "XYZAB".
            set
            {
                string actName = "";
                string newName = "";
                if (m_costElem != null)
                {
                    actName = m_costElem.Name;
                }
                if (value != null)
                {
                    newName = value.Name;
                }

                if (actName.Length > 5)
                {
                    actName = actName.Substring(0, 5);
                }
                if (newName.Length > 5)
                {
                    newName = newName.Substring(0, 5);
                }

                if (actName != newName)
                {
                    // The stored element is the broker's lookup of the truncated name, not the
                    // assigned value itself.
                    m_costElem = CostElementBroker.GetCostElementByName(newName);
                    RefreshTabElemArten();
                }
            }
        }

        /// <summary>
        /// Rebuilds the right tab from m_costElem. Both controls are cleared first, so a null
        /// element or one below level 3 leaves them empty.
        /// </summary>
        private void RefreshTabElemArten()
        {
            lbElemArten.Items.Clear();
            tbCostElem.Text = "";
            if (m_costElem == null || m_costElem.Level < 3)
            {
                return;
            }
            tbCostElem.Text = m_costElem.ToString() + "  -  " + m_costElem.ToolTipText;

            // Items are added in the sorted list's key order, and the list box shows each item
            // through its ToString.
            SortedList<string, CostElementMod> arten = CostElementBroker.GetElementArten(m_costElem);
            foreach (KeyValuePair<string, CostElementMod> kvp in arten)
            {
                lbElemArten.Items.Add(kvp.Value);
            }
        }


        public CadDataModBase CadDataMod
        {
            get { return m_cadDataMod; }
            // Assigning always repopulates the lists, even when the same object is assigned again.
            set 
            { 
                m_cadDataMod = value;
                RefreshTabCAD();
            }
        }

        /// <summary>
        /// Clears the view when the given object is the one shown. A null argument clears it as
        /// well.
        /// </summary>
        public void DeleteCadObject(CadObjectMod cadObject)
        {
            if (cadObject == null || CadDataMod == cadObject)
            {
                CadDataMod = null;
            }
        }

        /// <summary>
        /// Rebuilds the three CAD lists. Window drawing is locked during the rebuild, and every
        /// exit path must release the lock with IntPtr.Zero, including the early return.
        /// </summary>
        private void RefreshTabCAD()
        {
            ArCalcWin32.LockWindowUpdate(tpValAttr.Handle);

            lvValAttr.Items.Clear();
            lvFormulas.Items.Clear();
            lvCosts.Items.Clear();

            if (m_cadDataMod == null)
            {
                ArCalcWin32.LockWindowUpdate(IntPtr.Zero);
                return;
            }

            // Values are listed by value-kind name and attributes by attribute name. An entry of
            // any other type is skipped.
            List<CadObjectValAttrModBase> valAttrList = m_cadDataMod.GetSortedValuesAndAttributes();
            foreach (CadObjectValAttrModBase valAttr in valAttrList)
            {
                if (valAttr is CadObjectValueMod)
                {
                    CadObjectValueMod valueMod = (CadObjectValueMod)valAttr;
                    ListViewItem lv = new ListViewItem(valueMod.ValueKindName);
                    lv.SubItems.Add(valueMod.DisplayValue);
                    lvValAttr.Items.Add(lv);
                }
                else if (valAttr is CadObjectAttributeMod)
                {
                    CadObjectAttributeMod attrMod = (CadObjectAttributeMod)valAttr;
                    ListViewItem lv = new ListViewItem(attrMod.Attribute);
                    lv.SubItems.Add(attrMod.DisplayValue);
                    lvValAttr.Items.Add(lv);
                }
            }

            // Formulas and costs exist only for CadObjectMod. For other data objects those two
            // lists stay empty.
            if (m_cadDataMod is CadObjectMod)
            {
                CadObjectMod cadObjectMod = (CadObjectMod)m_cadDataMod;
                foreach (KeyValuePair<string, CadObjectFormulaMod> kvp in cadObjectMod.Formulas)
                {
                    string formulaName = "";
                    CadObjectFormulaMod formula = kvp.Value;
                    // A formula that begins with '+' gets no name and no value column; an empty
                    // formula counts as a normal one. For example, "+A" gives withFormula false,
                    // while "" and "A*2" give true.
                    bool withFormula = (formula.Formula.Length == 0) || (formula.Formula[0] != '+');
                    if (withFormula)
                    {
                        // The name comes from the value kind of the value the formula is bound to.
                        // It stays empty if either lookup fails.
                        CadObjectValueMod cadObjectValueMod = cadObjectMod.GetValueByValueId(formula.ValueId);
                        if (cadObjectValueMod != null)
                        {
                            CadValueKindMod cadValueKindMod = CadValueKindBroker.GetValueKindById(cadObjectValueMod.ValueKindId);
                            if (cadValueKindMod != null)
                            {
                                formulaName = cadValueKindMod.Name;
                            }
                        }
                    }

                    ListViewItem lv = new ListViewItem(formulaName);
                    lv.SubItems.Add(formula.DocuText);
                    lv.SubItems.Add(formula.Formula);
                    lv.SubItems.Add(((withFormula) ? formula.DisplayValue : string.Empty));
                    lvFormulas.Items.Add(lv);
                }

                foreach (KeyValuePair<string, CadObjectCostMod> kvp in cadObjectMod.Costs)
                {
                    CadObjectCostMod cadObjectCostMod = kvp.Value;
                    // A cost whose name has no matching cost element is left out of the list.
                    CostElementMod cel = CostElementBroker.GetCostElementByName(cadObjectCostMod.CostName);
                    if (cel != null)
                    {
                        // The first column combines name, unit in brackets and description, for
                        // example "X [m2] : text". The third column shows the stored formula
                        // converted by ArCalcExpression.
                        ListViewItem lv = new ListViewItem(cel.Name + " [" + cel.Einheit + "] : " + cel.Bezeichnung);
                        lv.SubItems.Add(cadObjectCostMod.Value.ToString());
                        lv.SubItems.Add(ArCalcExpression.DBFormelToString(cadObjectCostMod.Formula));
                        lvCosts.Items.Add(lv);
                    }
                }
            }
            ArCalcWin32.LockWindowUpdate(IntPtr.Zero);
        }

        private void lbElemArten_DoubleClick(object sender, EventArgs e)
        {
            CostElementMod costElement = (CostElementMod)lbElemArten.SelectedItem;
        }

        /// <summary>
        /// Starts a copy drag for the selected element of level 3 or higher. The payload carries
        /// Function=CostAssign, Parameter1=CostName and Value1 set to the element's name, in the
        /// packet's own format.
        /// </summary>
        private void lbElemArten_MouseDown(object sender, MouseEventArgs e)
        {
            CostElementMod costElement = (CostElementMod)lbElemArten.SelectedItem;
            if (costElement != null && costElement.Level >= 3)
            {
                CutilDotNet.Clipboard.EliteClipboardData cdd = new EliteClipboardData("ArCalc");
                cdd.ParamList.Add(new CutilDotNet.Clipboard.ClipboardDataParamString("Function", "CostAssign"));
                cdd.ParamList.Add(new CutilDotNet.Clipboard.ClipboardDataParamString("Parameter1", "CostName"));
                cdd.ParamList.Add(new CutilDotNet.Clipboard.ClipboardDataParamString("Value1", costElement.Name));

                DataObject data = new DataObject(cdd.FormatName, cdd.GetBuffer());
                this.DoDragDrop(data, DragDropEffects.Copy);
            }            
        }

        /// <summary>
        /// DD vom Baum auf die List-Box
        /// </summary>
        private void lbElemArten_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Copy;
        }

        /// <summary>
        /// The effect is reset to None on each move. Copy is allowed only for a CadTreeNode payload
        /// over an item of level 3 or higher. IndexFromPoint returns -1 where no item is under the
        /// cursor, and assigning -1 clears the selection, so SelectedItem becomes null.
        /// </summary>
        private void lbElemArten_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;
            if (e.Data.GetDataPresent("ArCalcDotNetDll.CadTreeNode", false))
            {
                Point clientPoint = lbElemArten.PointToClient(new Point(e.X, e.Y));
                int index = lbElemArten.IndexFromPoint(clientPoint);
                lbElemArten.SelectedIndex = index;

                CostElementMod costElement = (CostElementMod)lbElemArten.SelectedItem;
                if (costElement != null && costElement.Level >= 3)
                {
                    e.Effect = DragDropEffects.Copy;
                }
            }
        }
        /// <summary>
        /// Takes the item under the drop point as the target. Nothing is passed on when the list
        /// container, the node or the item is missing.
        /// </summary>
        private void lbElemArten_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("ArCalcDotNetDll.CadTreeNode", false))
            {
                CadTreeNode treeNode = (CadTreeNode)e.Data.GetData("ArCalcDotNetDll.CadTreeNode");

                Point clientPoint = lbElemArten.PointToClient(new Point(e.X, e.Y));
                int index = lbElemArten.IndexFromPoint(clientPoint);
                lbElemArten.SelectedIndex = index;

                CostElementMod costElement = (CostElementMod)lbElemArten.SelectedItem;
                if (ArCalcMain.ListContainer != null && treeNode != null && costElement != null)
                {
                    ArCalcMain.ListContainer.AddCadToEkg(treeNode, costElement);
                }
            }
        }

        /// <summary>
        /// Passes the property tab's client width and height to the list container, if one exists.
        /// </summary>
        private void SetPropertyFormSize()
        {
            if (ArCalcMain.ListContainer != null)
            {
                ArCalcMain.ListContainer.SetPropertyFormSize(tpProperty.ClientRectangle.Width, tpProperty.ClientRectangle.Height);
            }
        }
        private void tpProperty_SizeChanged(object sender, EventArgs e)
        {
            SetPropertyFormSize();
        }

        public void ShowPropertyPage()
        {
            tabCad.SelectedTab = tpProperty;
        }

        /// <summary>
        /// Switching to the property tab resends its size, because the size can change while the
        /// tab is hidden.
        /// </summary>
        private void tabCad_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (tabCad.SelectedTab == tpProperty)
            {
                SetPropertyFormSize();
            }
        }

        /// <summary>
        /// Disposes the designer's component container, if one was created, before the base
        /// cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.splitCadEkp = new System.Windows.Forms.SplitContainer();
            this.tabCad = new System.Windows.Forms.TabControl();
            this.tpValAttr = new System.Windows.Forms.TabPage();
            this.lvValAttr = new ArCalcListView();
            this.columnValAttrHeaderName = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnValAttrHeaderValue = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnAttrTreeHeaderProperty = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnAttrTreeHeaderName = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnAttrTreeHeaderValue = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.tpFormulas = new System.Windows.Forms.TabPage();
            this.lvFormulas = new ArCalcListView();
            this.columnHeaderFormulaName = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeaderDocuText = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeaderFormulaParts = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeaderFormulaValue = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.tpCosts = new System.Windows.Forms.TabPage();
            this.lvCosts = new ArCalcListView();
            this.columnHeader5 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader6 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader7 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.tpProperty = new System.Windows.Forms.TabPage();
            this.tabNpk = new System.Windows.Forms.TabControl();
            this.tpNpk = new System.Windows.Forms.TabPage();
            this.tbCostElem = new System.Windows.Forms.TextBox();
            this.lbElemArten = new System.Windows.Forms.ListBox();
            ((System.ComponentModel.ISupportInitialize)(this.splitCadEkp)).BeginInit();
            this.splitCadEkp.Panel1.SuspendLayout();
            this.splitCadEkp.Panel2.SuspendLayout();
            this.splitCadEkp.SuspendLayout();
            this.tabCad.SuspendLayout();
            this.tpValAttr.SuspendLayout();
            this.tpFormulas.SuspendLayout();
            this.tpCosts.SuspendLayout();
            this.tabNpk.SuspendLayout();
            this.tpNpk.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(405, 353);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(142, 15);
            this.label1.TabIndex = 0;
            this.label1.Text = "<add your controls here>";
            // 
            // splitCadEkp
            // 
            this.splitCadEkp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitCadEkp.Location = new System.Drawing.Point(0, 0);
            this.splitCadEkp.Name = "splitCadEkp";
            // 
            // splitCadEkp.Panel1
            // 
            this.splitCadEkp.Panel1.Controls.Add(this.tabCad);
            // 
            // splitCadEkp.Panel2
            // 
            this.splitCadEkp.Panel2.Controls.Add(this.tabNpk);
            this.splitCadEkp.Size = new System.Drawing.Size(954, 720);
            this.splitCadEkp.SplitterDistance = 466;
            this.splitCadEkp.SplitterWidth = 5;
            this.splitCadEkp.TabIndex = 1;
            // 
            // tabCad
            // 
            this.tabCad.Controls.Add(this.tpValAttr);
            this.tabCad.Controls.Add(this.tpFormulas);
            this.tabCad.Controls.Add(this.tpCosts);
            this.tabCad.Controls.Add(this.tpProperty);
            this.tabCad.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabCad.Location = new System.Drawing.Point(0, 0);
            this.tabCad.Name = "tabCad";
            this.tabCad.SelectedIndex = 0;
            this.tabCad.Size = new System.Drawing.Size(466, 720);
            this.tabCad.TabIndex = 0;
            this.tabCad.SelectedIndexChanged += new System.EventHandler(this.tabCad_SelectedIndexChanged);
            // 
            // tpValAttr
            // 
            this.tpValAttr.Controls.Add(this.lvValAttr);
            this.tpValAttr.Location = new System.Drawing.Point(4, 24);
            this.tpValAttr.Name = "tpValAttr";
            this.tpValAttr.Padding = new System.Windows.Forms.Padding(3);
            this.tpValAttr.Size = new System.Drawing.Size(458, 692);
            this.tpValAttr.TabIndex = 1;
            this.tpValAttr.Text = "BIM#105#Werte und Attribute";
            this.tpValAttr.UseVisualStyleBackColor = true;
            // 
            // lvValAttr
            // 
            this.lvValAttr.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnValAttrHeaderName,
            this.columnValAttrHeaderValue});
            this.lvValAttr.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvValAttr.FullRowSelect = true;
            this.lvValAttr.GridLines = true;
            this.lvValAttr.HideSelection = false;
            this.lvValAttr.Location = new System.Drawing.Point(3, 3);
            this.lvValAttr.Name = "lvValAttr";
            this.lvValAttr.Size = new System.Drawing.Size(452, 686);
            this.lvValAttr.TabIndex = 1;
            this.lvValAttr.UseCompatibleStateImageBehavior = false;
            this.lvValAttr.View = System.Windows.Forms.View.Details;
            // 
            // columnValAttrHeaderName
            // 
            this.columnValAttrHeaderName.Text = "BIM#106#Bezeichnung";
            this.columnValAttrHeaderName.Width = 200;
            // 
            // columnValAttrHeaderValue
            // 
            this.columnValAttrHeaderValue.Text = "BIM#108#Wert";
            this.columnValAttrHeaderValue.Width = 100;
            // 
            // columnAttrTreeHeaderProperty
            // 
            this.columnAttrTreeHeaderProperty.Text = "CAD#1994#Eigenschaften";
            this.columnAttrTreeHeaderProperty.Width = 200;
            // 
            // columnAttrTreeHeaderName
            // 
            this.columnAttrTreeHeaderName.Text = "BIM#106#Bezeichnung";
            this.columnAttrTreeHeaderName.Width = 200;
            // 
            // columnAttrTreeHeaderValue
            // 
            this.columnAttrTreeHeaderValue.Text = "BIM#108#Wert";
            this.columnAttrTreeHeaderValue.Width = 100;
            // 
            // tpFormulas
            // 
            this.tpFormulas.Controls.Add(this.lvFormulas);
            this.tpFormulas.Location = new System.Drawing.Point(4, 24);
            this.tpFormulas.Name = "tpFormulas";
            this.tpFormulas.Padding = new System.Windows.Forms.Padding(3);
            this.tpFormulas.Size = new System.Drawing.Size(458, 692);
            this.tpFormulas.TabIndex = 2;
            this.tpFormulas.Text = "BIM#37#Formeln";
            this.tpFormulas.UseVisualStyleBackColor = true;
            // 
            // lvFormulas
            // 
            this.lvFormulas.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderFormulaName,
            this.columnHeaderDocuText,
            this.columnHeaderFormulaParts,
            this.columnHeaderFormulaValue});
            this.lvFormulas.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvFormulas.FullRowSelect = true;
            this.lvFormulas.GridLines = true;
            this.lvFormulas.HideSelection = false;
            this.lvFormulas.Location = new System.Drawing.Point(3, 3);
            this.lvFormulas.Name = "lvFormulas";
            this.lvFormulas.Size = new System.Drawing.Size(452, 686);
            this.lvFormulas.TabIndex = 1;
            this.lvFormulas.UseCompatibleStateImageBehavior = false;
            this.lvFormulas.View = System.Windows.Forms.View.Details;
            // 
            // columnHeaderFormulaName
            // 
            this.columnHeaderFormulaName.Text = "BIM#106#Bezeichnung";
            this.columnHeaderFormulaName.Width = 160;
            // 
            // columnHeaderDocuText
            // 
            this.columnHeaderDocuText.Text = "AR#4646#Doku-Text";
            this.columnHeaderDocuText.Width = 70;
            // 
            // columnHeaderFormulaParts
            // 
            this.columnHeaderFormulaParts.Text = "BIM#109#Ansatz";
            this.columnHeaderFormulaParts.Width = 100;
            // 
            // columnHeaderFormulaValue
            // 
            this.columnHeaderFormulaValue.Text = "BIM#108#Wert";
            this.columnHeaderFormulaValue.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // tpCosts
            // 
            this.tpCosts.Controls.Add(this.lvCosts);
            this.tpCosts.Location = new System.Drawing.Point(4, 24);
            this.tpCosts.Name = "tpCosts";
            this.tpCosts.Size = new System.Drawing.Size(458, 692);
            this.tpCosts.TabIndex = 4;
            this.tpCosts.Text = "BIM#110#Kosten";
            this.tpCosts.UseVisualStyleBackColor = true;
            // 
            // lvCosts
            // 
            this.lvCosts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader5,
            this.columnHeader6,
            this.columnHeader7});
            this.lvCosts.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvCosts.FullRowSelect = true;
            this.lvCosts.GridLines = true;
            this.lvCosts.HideSelection = false;
            this.lvCosts.Location = new System.Drawing.Point(0, 0);
            this.lvCosts.Name = "lvCosts";
            this.lvCosts.Size = new System.Drawing.Size(458, 692);
            this.lvCosts.TabIndex = 1;
            this.lvCosts.UseCompatibleStateImageBehavior = false;
            this.lvCosts.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "BIM#106#Bezeichnung";
            this.columnHeader5.Width = 200;
            // 
            // columnHeader6
            // 
            this.columnHeader6.Text = "BIM#108#Wert";
            this.columnHeader6.Width = 100;
            // 
            // columnHeader7
            // 
            this.columnHeader7.Text = "BIM#93#Formel";
            this.columnHeader7.Width = 150;
            // 
            // tpProperty
            // 
            this.tpProperty.Location = new System.Drawing.Point(4, 24);
            this.tpProperty.Name = "tpProperty";
            this.tpProperty.Padding = new System.Windows.Forms.Padding(3);
            this.tpProperty.Size = new System.Drawing.Size(458, 692);
            this.tpProperty.TabIndex = 5;
            this.tpProperty.Text = "CAD#9552#Modifikationen";
            this.tpProperty.UseVisualStyleBackColor = true;
            this.tpProperty.SizeChanged += new System.EventHandler(this.tpProperty_SizeChanged);
            // 
            // tabNpk
            // 
            this.tabNpk.Controls.Add(this.tpNpk);
            this.tabNpk.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabNpk.Location = new System.Drawing.Point(0, 0);
            this.tabNpk.Name = "tabNpk";
            this.tabNpk.SelectedIndex = 0;
            this.tabNpk.Size = new System.Drawing.Size(483, 720);
            this.tabNpk.TabIndex = 0;
            // 
            // tpNpk
            // 
            this.tpNpk.Controls.Add(this.tbCostElem);
            this.tpNpk.Controls.Add(this.lbElemArten);
            this.tpNpk.Location = new System.Drawing.Point(4, 24);
            this.tpNpk.Name = "tpNpk";
            this.tpNpk.Padding = new System.Windows.Forms.Padding(3);
            this.tpNpk.Size = new System.Drawing.Size(475, 692);
            this.tpNpk.TabIndex = 0;
            this.tpNpk.Text = "BIM#112#Elementarten";
            this.tpNpk.UseVisualStyleBackColor = true;
            // 
            // tbCostElem
            // 
            this.tbCostElem.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbCostElem.Location = new System.Drawing.Point(3, 3);
            this.tbCostElem.Name = "tbCostElem";
            this.tbCostElem.ReadOnly = true;
            this.tbCostElem.Size = new System.Drawing.Size(469, 23);
            this.tbCostElem.TabIndex = 3;
            // 
            // lbElemArten
            // 
            this.lbElemArten.AllowDrop = true;
            this.lbElemArten.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lbElemArten.FormattingEnabled = true;
            this.lbElemArten.IntegralHeight = false;
            this.lbElemArten.ItemHeight = 15;
            this.lbElemArten.Location = new System.Drawing.Point(3, 32);
            this.lbElemArten.Name = "lbElemArten";
            this.lbElemArten.Size = new System.Drawing.Size(469, 657);
            this.lbElemArten.TabIndex = 2;
            this.lbElemArten.DragDrop += new System.Windows.Forms.DragEventHandler(this.lbElemArten_DragDrop);
            this.lbElemArten.DragEnter += new System.Windows.Forms.DragEventHandler(this.lbElemArten_DragEnter);
            this.lbElemArten.DragOver += new System.Windows.Forms.DragEventHandler(this.lbElemArten_DragOver);
            this.lbElemArten.DoubleClick += new System.EventHandler(this.lbElemArten_DoubleClick);
            this.lbElemArten.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lbElemArten_MouseDown);
            // 
            // DetailContainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(954, 720);
            this.Controls.Add(this.splitCadEkp);
            this.Controls.Add(this.label1);
            this.Name = "DetailContainer";
            this.Text = "DetailContainer";
            this.splitCadEkp.Panel1.ResumeLayout(false);
            this.splitCadEkp.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitCadEkp)).EndInit();
            this.splitCadEkp.ResumeLayout(false);
            this.tabCad.ResumeLayout(false);
            this.tpValAttr.ResumeLayout(false);
            this.tpFormulas.ResumeLayout(false);
            this.tpCosts.ResumeLayout(false);
            this.tabNpk.ResumeLayout(false);
            this.tpNpk.ResumeLayout(false);
            this.tpNpk.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
