/*
 * Lets the user pick one cost assignment rule for a CAD object and cost element, then narrows the
 * caller's list to that rule. The constructor builds the caption from the storey name, when the
 * variant, building and storey lookups all succeed, plus the object and cost element names. It
 * then fills one read-only grid row per rule. On OK the handler clears the passed-in list and
 * re-adds only the chosen rule, so the caller reads the result from its own list. Cancel leaves
 * the list as it was.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ArCalcCad;
using utilUIDotNet.Forms;
using utilUIDotNet.Util;
using CutilDotNet.Translation;

namespace ArCalcDotNetDll
{
    public class CostSelectDlg : FormDialog
    {
        /// <summary>
        /// The caller's list itself, not a copy; btnOK_Click changes it in place.
        /// </summary>
        private List<CostAssignMod> m_assList;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private DataGridView dvAssigns;
        private DataGridViewTextBoxColumn Objektart;
        private DataGridViewTextBoxColumn Wertart;
        private DataGridViewTextBoxColumn Formel;
        private DataGridViewTextBoxColumn Bedingung;
        private DataGridViewTextBoxColumn Index;

        public CostSelectDlg(List<ArCalcCad.CostAssignMod> assList, ArCalcCad.CadObjectMod cadObject,
            ArCalcCost.CostElementMod costElem)
        {
            InitializeComponent();
            // With storey "EG" found, the caption becomes the designer text + " : EG, " + object
            // text + " -> " + cost element name.
            Text = Text + " : ";
            CadVariantMod _variant = CadVariantBroker.CadVariant;
            if (_variant != null)
            {
                CadBuildingMod _bau = _variant.GetBuildingById(cadObject.BuildingId);
                if (_bau != null)
                {
                    CadStoreyMod _gs = _bau.GetStoreyById(cadObject.StoreyId);                    
                    if (_gs != null)
                    {
                        Text = Text + _gs.Name + ", ";
                    }
                }
            }
            Text = Text + cadObject.DisplayText + " -> " + costElem.Name;
            m_assList = assList;
            for (int i = 0; i < m_assList.Count; i++)
            {
                int index = dvAssigns.Rows.Add();
                dvAssigns[0, index].Value = m_assList[i].ObjectKind;
                dvAssigns[1, index].Value = m_assList[i].ValueKind;
                dvAssigns[2, index].Value = ArCalcCad.ArCalcExpression.DBFormelToString(m_assList[i].Formula);
                dvAssigns[3, index].Value = ArCalcCad.ArCalcExpression.DBFormelToString(m_assList[i].Conditions);
                // The hidden Index column keeps the list position, so a row still maps to its rule
                // after the user sorts the grid.
                dvAssigns[4, index].Value = i;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // MultiSelect is off and selection is by full row, so at most one row can be selected.
            if (dvAssigns.SelectedRows.Count > 0)
            {
                DataGridViewRow row = dvAssigns.SelectedRows[0];
                // The rule must be read before Clear, which would drop it from the list.
                CostAssignMod toAdd = m_assList[(int)row.Cells[4].Value];
                m_assList.Clear();
                m_assList.Add(toAdd);
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                // With no row selected, the dialog stays open.
                MessageControl.ShowInformation(TrtMsg.Get(TrtMsg.Group.SYSTEM, 229, "Bitte wählen Sie eine Regel aus!"), 
                    TrtMsg.Get(TrtMsg.Group.DIALOG, 1831, "Hinweis"));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows-Formular-Designer generierter Code

        /// <summary>
        /// Erforderliche Designermethode - Inhalt dieser Methode nicht mit dem Code-Editor aendern.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.dvAssigns = new System.Windows.Forms.DataGridView();
            this.Objektart = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Wertart = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Formel = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Bedingung = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Index = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dvAssigns)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(899, 277);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(143, 32);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "CAD#333#Abbrechen";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(750, 277);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(143, 32);
            this.btnOK.TabIndex = 8;
            this.btnOK.Text = "CAD#255#OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // dvAssigns
            // 
            this.dvAssigns.AllowUserToAddRows = false;
            this.dvAssigns.AllowUserToDeleteRows = false;
            this.dvAssigns.AllowUserToResizeRows = false;
            this.dvAssigns.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dvAssigns.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dvAssigns.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Objektart,
            this.Wertart,
            this.Formel,
            this.Bedingung,
            this.Index});
            this.dvAssigns.Location = new System.Drawing.Point(14, 15);
            this.dvAssigns.MultiSelect = false;
            this.dvAssigns.Name = "dvAssigns";
            this.dvAssigns.ReadOnly = true;
            this.dvAssigns.RowHeadersVisible = false;
            this.dvAssigns.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dvAssigns.Size = new System.Drawing.Size(1028, 255);
            this.dvAssigns.TabIndex = 10;
            // 
            // Objektart
            // 
            this.Objektart.HeaderText = "BIM#96#Objektart";
            this.Objektart.Name = "Objektart";
            this.Objektart.ReadOnly = true;
            // 
            // Wertart
            // 
            this.Wertart.HeaderText = "BIM#97#Wertart";
            this.Wertart.Name = "Wertart";
            this.Wertart.ReadOnly = true;
            // 
            // Formel
            // 
            this.Formel.FillWeight = 200F;
            this.Formel.HeaderText = "BIM#93#Formel";
            this.Formel.Name = "Formel";
            this.Formel.ReadOnly = true;
            // 
            // Bedingung
            // 
            this.Bedingung.FillWeight = 300F;
            this.Bedingung.HeaderText = "BIM#98#Bedingung";
            this.Bedingung.Name = "Bedingung";
            this.Bedingung.ReadOnly = true;
            // 
            // Index
            // 
            this.Index.HeaderText = "BIM#99#Index";
            this.Index.Name = "Index";
            this.Index.ReadOnly = true;
            this.Index.Visible = false;
            // 
            // CostSelectDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(1056, 316);
            this.Controls.Add(this.dvAssigns);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CostSelectDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BIM#100#Auswahl einer Zuweisungsregel";
            ((System.ComponentModel.ISupportInitialize)(this.dvAssigns)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
