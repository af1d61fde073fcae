/*
 * Modal dialog that asks for a single name; the caller passes the title and initial text and reads
 * Desc after an OK result.
 */
using System;
using System.Windows.Forms;
using utilUIDotNet.Forms;

namespace ArCalcDotNetDll
{
    /// <summary>
    /// fragt einen Namen oder eine Bezeichnung ab
    /// </summary>
    public class NameDlg : FormDialog
    {
        private System.Windows.Forms.TextBox tbName;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;

        public NameDlg(string title, string name)
        {
            InitializeComponent();
            Text = title;
            tbName.Text = name;
        }

        public string Desc
        {
            // Trimmed on each read.
            get { return tbName.Text.Trim(); }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // A blank or whitespace-only entry leaves the dialog open, so an OK result never comes
            // with an empty Desc.
            if (Desc.Length == 0)
                return;
            DialogResult = DialogResult.OK;
            Close();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.tbName = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // tbName
            // 
            this.tbName.Location = new System.Drawing.Point(12, 12);
            this.tbName.Name = "tbName";
            this.tbName.Size = new System.Drawing.Size(380, 23);
            this.tbName.TabIndex = 0;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(166, 45);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(110, 28);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "CAD#255#OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(282, 45);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(110, 28);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "CAD#333#Abbrechen";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // NameDlg
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(404, 84);
            this.Controls.Add(this.tbName);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NameDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
