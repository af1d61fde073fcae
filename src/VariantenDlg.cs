/*
 * Shows the projects and variants of the database norm in a tree and deletes the selected ones
 * through CadPrjTree; the tree is loaded when the form loads.
 */
using System;
using DbInterfaceDotNet;
using utilUIDotNet.Forms;

namespace ArCalcDotNetDll
{
    /// <summary>
    /// Projekte und Varianten der Norm; die gewählten werden gelöscht
    /// </summary>
    public class VariantenDlg : FormDialog
    {
        private CadPrjTree m_prjTree;
        private ArCalcTreeView tvPrj;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.Button btnClose;

        public VariantenDlg()
        {
            InitializeComponent();
            m_prjTree = new CadPrjTree(tvPrj);
        }

        private void VariantenDlg_Load(object sender, EventArgs e)
        {
            m_prjTree.LoadTree(DB.Get().Norm);
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            // Deletion and any refresh of the tree are left to CadPrjTree.DelElem.
            m_prjTree.DelElem();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.tvPrj = new ArCalcTreeView();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // tvPrj
            // 
            this.tvPrj.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tvPrj.Location = new System.Drawing.Point(12, 12);
            this.tvPrj.Name = "tvPrj";
            this.tvPrj.Size = new System.Drawing.Size(380, 330);
            this.tvPrj.TabIndex = 0;
            // 
            // btnDelete
            // 
            this.btnDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDelete.Location = new System.Drawing.Point(166, 350);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(110, 28);
            this.btnDelete.TabIndex = 1;
            this.btnDelete.Text = "BIM#250#Löschen";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(282, 350);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(110, 28);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "CAD#3301#Schließen";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // VariantenDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(404, 390);
            this.Controls.Add(this.tvPrj);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnClose);
            this.MinimizeBox = false;
            this.Name = "VariantenDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "BIM#251#Projekte und Varianten verwalten";
            this.Load += new System.EventHandler(this.VariantenDlg_Load);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
