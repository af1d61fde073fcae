/*
 * Lists the material values of the current variant that have no Oberbegriff, beside a tree of
 * Oberbegriffe and their synonyms. On load, the tree is built through CadSubstValueTree and the
 * list is filled. Each button or double-click changes the substitute values and then rebuilds the
 * list, so materials that gained an Oberbegriff drop out. Taking a listed material creates it as a
 * synonym under the selected Oberbegriff.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ArCalcCad;
using utilUIDotNet.Forms;

namespace ArCalcDotNetDll
{
    /// <summary>
    /// die Materialien der Variante, die weder Oberbegriff noch Synonym sind, neben den Oberbegriffen mit Synonymen
    /// </summary>
    public class UnknownMatDlg : FormDialog
    {
        private CadSubstValueTree m_substTree;
        private System.Windows.Forms.ListBox lbUnknown;
        private ArCalcTreeView tvMat;
        private System.Windows.Forms.Button btnOberbegriff;
        private System.Windows.Forms.Button btnSynonym;
        private System.Windows.Forms.Button btnTake;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.Button btnClose;

        public UnknownMatDlg()
        {
            InitializeComponent();
            m_substTree = new CadSubstValueTree(tvMat);
        }

        private void UnknownMatDlg_Load(object sender, EventArgs e)
        {
            m_substTree.InitTree(ArCalcCadConst.AttrIdMaterial);
            FillUnknown();
        }

        private void FillUnknown()
        {
            lbUnknown.Items.Clear();
            // Without a current variant the list stays empty.
            if (CadVariantBroker.CadVariant == null)
                return;
            // Collects the non-empty material attributes of all objects that CadSubstValueBroker
            // does not know and sorts them. Case-only duplicates are dropped, so Beton and BETON
            // appear once.
            IEnumerable<string> unknown = CadVariantBroker.CadVariant.CadObjects.Values
                .SelectMany(o => o.Attributes)
                .Where(a => a.AttributeId == ArCalcCadConst.AttrIdMaterial && !string.IsNullOrEmpty(a.Value) && CadSubstValueBroker.GetOberbegriff(a.Value, ArCalcCadConst.AttrIdMaterial) == null)
                .Select(a => a.Value).Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(v => v);
            foreach (string value in unknown)
                lbUnknown.Items.Add(value);
        }

        private void btnOberbegriff_Click(object sender, EventArgs e)
        {
            m_substTree.AddMatGruppe(ArCalcCadConst.AttrIdMaterial);
            FillUnknown();
        }

        private void btnSynonym_Click(object sender, EventArgs e)
        {
            m_substTree.AddSynonym(ArCalcCadConst.AttrIdMaterial);
            FillUnknown();
        }

        /// <summary>
        /// das gewählte unbekannte Material wird Synonym des gewählten Oberbegriffs
        /// </summary>
        private void btnTake_Click(object sender, EventArgs e)
        {
            MatTreeNode node = tvMat.FirstSelectedNode as MatTreeNode;
            // A selected synonym stands for its parent Oberbegriff, so the new synonym goes under
            // that parent.
            if (node != null && node.Typ == MatTreeNode.eTypes.eSynonym)
                node = (MatTreeNode)node.Parent;
            string name = lbUnknown.SelectedItem as string;
            // Nothing happens unless both a tree node and a list entry are selected.
            if (node == null || name == null)
                return;
            CadSubstValueBroker.CreateSubstValue(name, ArCalcCadConst.AttrIdMaterial, true, node.Id);
            // Both tree and list are reloaded, so the new synonym appears in the tree and the
            // material leaves the list.
            m_substTree.InitTree(ArCalcCadConst.AttrIdMaterial);
            FillUnknown();
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            m_substTree.DeleteSelectedElements();
            FillUnknown();
        }

        private void tvMat_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            MatTreeNode node = e.Node as MatTreeNode;
            if (node != null)
                node.EditCadSubstValue(ArCalcCadConst.AttrIdMaterial);
            // The list is refreshed even when the double-click was not on a material node.
            FillUnknown();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lbUnknown = new System.Windows.Forms.ListBox();
            this.tvMat = new ArCalcTreeView();
            this.btnOberbegriff = new System.Windows.Forms.Button();
            this.btnSynonym = new System.Windows.Forms.Button();
            this.btnTake = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbUnknown
            // 
            this.lbUnknown.IntegralHeight = false;
            this.lbUnknown.Location = new System.Drawing.Point(12, 12);
            this.lbUnknown.Name = "lbUnknown";
            this.lbUnknown.Size = new System.Drawing.Size(220, 330);
            this.lbUnknown.TabIndex = 0;
            // 
            // tvMat
            // 
            this.tvMat.Location = new System.Drawing.Point(240, 12);
            this.tvMat.Name = "tvMat";
            this.tvMat.Size = new System.Drawing.Size(260, 330);
            this.tvMat.TabIndex = 1;
            this.tvMat.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvMat_NodeMouseDoubleClick);
            // 
            // btnOberbegriff
            // 
            this.btnOberbegriff.Location = new System.Drawing.Point(510, 12);
            this.btnOberbegriff.Name = "btnOberbegriff";
            this.btnOberbegriff.Size = new System.Drawing.Size(150, 28);
            this.btnOberbegriff.TabIndex = 2;
            this.btnOberbegriff.Text = "BIM#252#Neuer Oberbegriff";
            this.btnOberbegriff.UseVisualStyleBackColor = true;
            this.btnOberbegriff.Click += new System.EventHandler(this.btnOberbegriff_Click);
            // 
            // btnSynonym
            // 
            this.btnSynonym.Location = new System.Drawing.Point(510, 46);
            this.btnSynonym.Name = "btnSynonym";
            this.btnSynonym.Size = new System.Drawing.Size(150, 28);
            this.btnSynonym.TabIndex = 3;
            this.btnSynonym.Text = "BIM#253#Neues Synonym";
            this.btnSynonym.UseVisualStyleBackColor = true;
            this.btnSynonym.Click += new System.EventHandler(this.btnSynonym_Click);
            // 
            // btnTake
            // 
            this.btnTake.Location = new System.Drawing.Point(510, 80);
            this.btnTake.Name = "btnTake";
            this.btnTake.Size = new System.Drawing.Size(150, 28);
            this.btnTake.TabIndex = 4;
            this.btnTake.Text = "BIM#254#Als Synonym";
            this.btnTake.UseVisualStyleBackColor = true;
            this.btnTake.Click += new System.EventHandler(this.btnTake_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.Location = new System.Drawing.Point(510, 114);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(150, 28);
            this.btnDelete.TabIndex = 5;
            this.btnDelete.Text = "BIM#250#Löschen";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(510, 314);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(150, 28);
            this.btnClose.TabIndex = 6;
            this.btnClose.Text = "CAD#3301#Schließen";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // UnknownMatDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(672, 354);
            this.Controls.Add(this.lbUnknown);
            this.Controls.Add(this.tvMat);
            this.Controls.Add(this.btnOberbegriff);
            this.Controls.Add(this.btnSynonym);
            this.Controls.Add(this.btnTake);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UnknownMatDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "BIM#255#Unbekannte Materialien";
            this.Load += new System.EventHandler(this.UnknownMatDlg_Load);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
