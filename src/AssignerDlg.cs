/*
 * Shows progress during automatic cost assignment. The caller sets CadObject and CostElement, then
 * calls RefreshData to copy their display texts into the read-only boxes. Clicking Cancel only
 * sets Stop, which the caller polls between objects. The caller disables Cancel through
 * CancelEnabled while it shows a nested selection dialog.
 */
using ArCalcCad;
using System;
using System.ComponentModel;
using System.Drawing;
using utilUIDotNet.Util;
using System.Windows.Forms;
using utilUIDotNet.utilUI;


namespace ArCalcDotNetDll
{
	public class AssignerDlg : utilUIDotNet.Forms.FormDialog
	{
		private System.Drawing.Point m_Location;

    private CadObjectMod m_cadObject;

    private ArCalcCost.CostElementMod m_costElement;

		private Boolean m_stop;

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox tbCadObj;
		private System.Windows.Forms.TextBox tbCostElem;
		private System.Windows.Forms.Label lblMessage;


		public CadObjectMod CadObject
		{
			set { m_cadObject = value; }
		}

    public ArCalcCost.CostElementMod CostElement
		{
      set { m_costElement = value; }
		}

    public Boolean Stop
		{
			get { return m_stop; }
		}

		public Boolean CancelEnabled
		{
			// The null check allows this setter to be called before InitializeComponent has
			// created the button.
			set { if ( btnCancel != null) btnCancel.Enabled = value; }
		}

    public AssignerDlg()
		{
			InitializeComponent();
			m_stop = false;

      m_Location = new System.Drawing.Point( int.MinValue, int.MinValue);

      lblMessage.Font = utilUIDotNet.utilUI.Fonts.ActiveFont;
		}

    /// <summary>
    /// Each box is written only when its text differs, which avoids needless repaints during the
    /// tight assignment loop. A null object or element clears its box.
    /// </summary>
    public void RefreshData()
    {
      if (m_cadObject != null)
      {
			  if ( tbCadObj.Text != m_cadObject.DisplayText)
				  tbCadObj.Text = m_cadObject.DisplayText;
      }
      else
        tbCadObj.Text = "";

			if ( m_costElement != null)
			{
        if ( tbCostElem.Text != m_costElement.ToString())
          tbCostElem.Text = m_costElement.ToString();
			}
			else
				tbCostElem.Text = "";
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
			this.btnCancel = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.tbCadObj = new System.Windows.Forms.TextBox();
			this.tbCostElem = new System.Windows.Forms.TextBox();
			this.lblMessage = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(314, 67);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(178, 38);
			this.btnCancel.TabIndex = 0;
			this.btnCancel.Text = "CAD#333#Abbrechen";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(116, 15);
			this.label1.TabIndex = 1;
			this.label1.Text = "BIM#87#CAD Objekt";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 40);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(133, 15);
			this.label2.TabIndex = 2;
			this.label2.Text = "BIM#46#Kostenelement";
			// 
			// tbCadObj
			// 
			this.tbCadObj.Location = new System.Drawing.Point(111, 7);
			this.tbCadObj.Name = "tbCadObj";
			this.tbCadObj.ReadOnly = true;
			this.tbCadObj.Size = new System.Drawing.Size(381, 23);
			this.tbCadObj.TabIndex = 3;
			// 
			// tbCostElem
			// 
			this.tbCostElem.Location = new System.Drawing.Point(111, 37);
			this.tbCostElem.Name = "tbCostElem";
			this.tbCostElem.ReadOnly = true;
			this.tbCostElem.Size = new System.Drawing.Size(381, 23);
			this.tbCostElem.TabIndex = 4;
			// 
			// lblMessage
			// 
			this.lblMessage.Location = new System.Drawing.Point(12, 67);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(296, 38);
			this.lblMessage.TabIndex = 5;
			this.lblMessage.Text = "BIM#88#Anzeige wird aktualisiert. Bitte warten.";
			this.lblMessage.Visible = false;
			// 
			// AssignerDlg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(504, 114);
			this.ControlBox = false;
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.tbCostElem);
			this.Controls.Add(this.tbCadObj);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AssignerDlg";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "BIM#89#Automatisches Zuordnen läuft";
			this.TopMost = true;
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		/// <summary>
		/// Does not close the dialog. The running loop sees Stop on its next object and finishes on
		/// its own.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			m_stop = true;
		}
	}
}
