/*
 * Shows the outcome of a master-data import. Setting HasError chooses the failure or success
 * heading text, and Info fills the multiline scrollable text box. The close button ends the dialog
 * with a Cancel result.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using utilUIDotNet.utilUI;


namespace ArCalcDotNetDll
{
	public class ImportResult : utilUIDotNet.Forms.FormDialog
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.Panel panelCommand;
		private System.Windows.Forms.Panel panelInfo;
		private System.Windows.Forms.TextBox textBoxInfo;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label labelInfo;

    public String Info
    {
      set { this.textBoxInfo.Text = value; }
    }

    public Boolean HasError
    {
      set 
      { 
        if ( value)
          this.labelInfo.Text = ArCalcTexte.IDS_ERROR_IMPORT;
        else
          this.labelInfo.Text = ArCalcTexte.IDS_IMPORT_SUCCESS;
      }
    }

		public ImportResult()
		{
			InitializeComponent();
      // Replaces the fonts set in the designer with the active application font for both the
      // heading and the text.
      this.labelInfo.Font = this.textBoxInfo.Font = Fonts.ActiveFont;
	  }

		protected override void Dispose( bool disposing)
		{
			if ( disposing && components != null)
				components.Dispose();
			base.Dispose( disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.btnClose = new System.Windows.Forms.Button();
			this.panelCommand = new System.Windows.Forms.Panel();
			this.panelInfo = new System.Windows.Forms.Panel();
			this.textBoxInfo = new System.Windows.Forms.TextBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.labelInfo = new System.Windows.Forms.Label();
			this.panelCommand.SuspendLayout();
			this.panelInfo.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnClose
			// 
			this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point(407, 6);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(127, 28);
			this.btnClose.TabIndex = 18;
			this.btnClose.Text = "CAD#3301#Schließen";
			this.btnClose.UseVisualStyleBackColor = true;
			// 
			// panelCommand
			// 
			this.panelCommand.Controls.Add(this.btnClose);
			this.panelCommand.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelCommand.Location = new System.Drawing.Point(0, 145);
			this.panelCommand.Name = "panelCommand";
			this.panelCommand.Size = new System.Drawing.Size(542, 41);
			this.panelCommand.TabIndex = 19;
			// 
			// panelInfo
			// 
			this.panelInfo.Controls.Add(this.textBoxInfo);
			this.panelInfo.Controls.Add(this.panel1);
			this.panelInfo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelInfo.Location = new System.Drawing.Point(0, 0);
			this.panelInfo.Name = "panelInfo";
			this.panelInfo.Size = new System.Drawing.Size(542, 145);
			this.panelInfo.TabIndex = 20;
			// 
			// textBoxInfo
			// 
			this.textBoxInfo.BackColor = System.Drawing.SystemColors.Control;
			this.textBoxInfo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBoxInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.textBoxInfo.Location = new System.Drawing.Point(0, 30);
			this.textBoxInfo.Margin = new System.Windows.Forms.Padding(5);
			this.textBoxInfo.Multiline = true;
			this.textBoxInfo.Name = "textBoxInfo";
			this.textBoxInfo.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBoxInfo.Size = new System.Drawing.Size(542, 115);
			this.textBoxInfo.TabIndex = 0;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.labelInfo);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(542, 30);
			this.panel1.TabIndex = 1;
			// 
			// labelInfo
			// 
			this.labelInfo.AutoSize = true;
			this.labelInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelInfo.Location = new System.Drawing.Point(6, 8);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new System.Drawing.Size(282, 15);
			this.labelInfo.TabIndex = 0;
			this.labelInfo.Text = "BIM#43#Import erfolgreich abgeschlossen.";
			// 
			// ImportResult
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(542, 186);
			this.Controls.Add(this.panelInfo);
			this.Controls.Add(this.panelCommand);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ImportResult";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "BIM#41#Import von Stammdaten";
			this.panelCommand.ResumeLayout(false);
			this.panelInfo.ResumeLayout(false);
			this.panelInfo.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
