/*
 * A modal dialog lets the user tick which kinds of master data to import from a file, and for four
 * of them whether to add to the existing data instead of replacing it. On load it hides options
 * that do not apply to the running product variant and moves the remaining controls up to close
 * the gap. Clicking execute checks that something is ticked, asks for a file, reads a database
 * version from its second line and checks it against the supported range. It then builds a
 * DataImport with one importer per ticked box, runs it and shows the outcome in a result dialog.
 */
namespace ArCalcDotNetDll
{
	using System;
	using System.Globalization;
	using System.IO;
	using System.Windows.Forms;

	using ArCalcCad;
	using ArCalcCad.Util;
	using Cutil2dll;
	using utilUIDotNet.Forms;
	using utilUIDotNet.Util;

	using ArCalcCost;

	using System.Text;
	/// <summary>
	/// Import of master data from a file
	/// </summary>
	public class ImportStamm : FormDialog
	{
		/// <summary>
		/// Catalog tree handed in by the caller through the constructor.
		/// </summary>
		KatalogTree m_katalogTree;
		public ImportStamm(KatalogTree katalogTree)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			m_katalogTree = katalogTree;
		}
		#region Dispose-Sachen
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion Dispose-Sachen

		#region Windows Form Designer generated code
		/// <summary>
		/// Designer support - Methode zeichnet sich nicht mit dem Codeeditor,
		/// sondern mit dem Designer.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnExec = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.cbxRegeln = new System.Windows.Forms.CheckBox();
			this.gbExpImp = new System.Windows.Forms.GroupBox();
			this.cbxBoxPlasterThicknessAdd = new System.Windows.Forms.CheckBox();
			this.cbxBoxPlasterThickness = new System.Windows.Forms.CheckBox();
			this.cbxObjectTypeAdd = new System.Windows.Forms.CheckBox();
			this.cbxObjectType = new System.Windows.Forms.CheckBox();
			this.cbxPartitionAdd = new System.Windows.Forms.CheckBox();
			this.cbxPartition = new System.Windows.Forms.CheckBox();
			this.cbxBoxMatAdd = new System.Windows.Forms.CheckBox();
			this.cbxMat = new System.Windows.Forms.CheckBox();
			this.cbxINI = new System.Windows.Forms.CheckBox();
			this.cbxOptionen = new System.Windows.Forms.CheckBox();
			this.cbxFarben = new System.Windows.Forms.CheckBox();
			this.cbxTexte = new System.Windows.Forms.CheckBox();
			this.gbExpImp.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnExec
			// 
			this.btnExec.DialogResult = System.Windows.Forms.DialogResult.None;
			this.btnExec.Location = new System.Drawing.Point(177, 373);
			this.btnExec.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.btnExec.Name = "btnExec";
			this.btnExec.Size = new System.Drawing.Size(169, 43);
			this.btnExec.TabIndex = 16;
			this.btnExec.Text = "BIM#182#Importieren";
			this.btnExec.UseVisualStyleBackColor = true;
			this.btnExec.Click += new System.EventHandler(this.btnExec_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(355, 373);
			this.btnCancel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(169, 43);
			this.btnCancel.TabIndex = 18;
			this.btnCancel.Text = "CAD#333#Abbrechen";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// cbxRegeln
			// 
			this.cbxRegeln.AutoSize = true;
			this.cbxRegeln.Location = new System.Drawing.Point(21, 172);
			this.cbxRegeln.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.cbxRegeln.Name = "cbxRegeln";
			this.cbxRegeln.Size = new System.Drawing.Size(126, 24);
			this.cbxRegeln.TabIndex = 19;
			this.cbxRegeln.Text = "BIM#71#Regeln";
			this.cbxRegeln.UseVisualStyleBackColor = true;
			// 
			// gbExpImp
			// 
			this.gbExpImp.Controls.Add(this.cbxBoxPlasterThicknessAdd);
			this.gbExpImp.Controls.Add(this.cbxBoxPlasterThickness);
			this.gbExpImp.Controls.Add(this.cbxObjectTypeAdd);
			this.gbExpImp.Controls.Add(this.cbxObjectType);
			this.gbExpImp.Controls.Add(this.cbxPartitionAdd);
			this.gbExpImp.Controls.Add(this.cbxPartition);
			this.gbExpImp.Controls.Add(this.cbxBoxMatAdd);
			this.gbExpImp.Controls.Add(this.cbxMat);
			this.gbExpImp.Controls.Add(this.cbxINI);
			this.gbExpImp.Controls.Add(this.cbxOptionen);
			this.gbExpImp.Controls.Add(this.cbxFarben);
			this.gbExpImp.Controls.Add(this.cbxTexte);
			this.gbExpImp.Controls.Add(this.cbxRegeln);
			this.gbExpImp.Location = new System.Drawing.Point(16, 18);
			this.gbExpImp.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.gbExpImp.Name = "gbExpImp";
			this.gbExpImp.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.gbExpImp.Size = new System.Drawing.Size(507, 346);
			this.gbExpImp.TabIndex = 20;
			this.gbExpImp.TabStop = false;
			this.gbExpImp.Text = "BIM#34#Was soll exportiert werden?";
			// 
			// cbxBoxPlasterThicknessAdd
			// 
			this.cbxBoxPlasterThicknessAdd.AutoSize = true;
			this.cbxBoxPlasterThicknessAdd.Location = new System.Drawing.Point(275, 138);
			this.cbxBoxPlasterThicknessAdd.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.cbxBoxPlasterThicknessAdd.Name = "cbxBoxPlasterThicknessAdd";
			this.cbxBoxPlasterThicknessAdd.Size = new System.Drawing.Size(171, 24);
			this.cbxBoxPlasterThicknessAdd.TabIndex = 34;
			this.cbxBoxPlasterThicknessAdd.Text = "CAD#4963#Dazuladen";
			this.cbxBoxPlasterThicknessAdd.UseVisualStyleBackColor = true;
			// 
			// cbxBoxPlasterThickness
			// 
			this.cbxBoxPlasterThickness.AutoSize = true;
			this.cbxBoxPlasterThickness.Location = new System.Drawing.Point(21, 138);
			this.cbxBoxPlasterThickness.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.cbxBoxPlasterThickness.Name = "cbxBoxPlasterThickness";
			this.cbxBoxPlasterThickness.Size = new System.Drawing.Size(191, 24);
			this.cbxBoxPlasterThickness.TabIndex = 33;
			this.cbxBoxPlasterThickness.Text = "AR#4426#Wandbelagsdicke";
			this.cbxBoxPlasterThickness.UseVisualStyleBackColor = true;
			// 
			// cbxObjectTypeAdd
			// 
			this.cbxObjectTypeAdd.AutoSize = true;
			this.cbxObjectTypeAdd.Location = new System.Drawing.Point(275, 105);
			this.cbxObjectTypeAdd.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.cbxObjectTypeAdd.Name = "cbxObjectTypeAdd";
			this.cbxObjectTypeAdd.Size = new System.Drawing.Size(171, 24);
			this.cbxObjectTypeAdd.TabIndex = 32;
			this.cbxObjectTypeAdd.Text = "CAD#4963#Dazuladen";
			this.cbxObjectTypeAdd.UseVisualStyleBackColor = true;
			// 
			// cbxObjectType
			// 
			this.cbxObjectType.AutoSize = true;
			this.cbxObjectType.Location = new System.Drawing.Point(21, 105);
			this.cbxObjectType.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.cbxObjectType.Name = "cbxObjectType";
			this.cbxObjectType.Size = new System.Drawing.Size(160, 24);
			this.cbxObjectType.TabIndex = 31;
			this.cbxObjectType.Text = "AR#4291#Objektarten";
			this.cbxObjectType.UseVisualStyleBackColor = true;
			// 
			// cbxPartitionAdd
			// 
			this.cbxPartitionAdd.AutoSize = true;
			this.cbxPartitionAdd.Location = new System.Drawing.Point(275, 72);
			this.cbxPartitionAdd.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.cbxPartitionAdd.Name = "cbxPartitionAdd";
			this.cbxPartitionAdd.Size = new System.Drawing.Size(171, 24);
			this.cbxPartitionAdd.TabIndex = 30;
			this.cbxPartitionAdd.Text = "CAD#4963#Dazuladen";
			this.cbxPartitionAdd.UseVisualStyleBackColor = true;
			// 
			// cbxPartition
			// 
			this.cbxPartition.AutoSize = true;
			this.cbxPartition.Location = new System.Drawing.Point(21, 71);
			this.cbxPartition.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.cbxPartition.Name = "cbxPartition";
			this.cbxPartition.Size = new System.Drawing.Size(163, 24);
			this.cbxPartition.TabIndex = 29;
			this.cbxPartition.Text = "AR#4716#Schichtarten";
			this.cbxPartition.UseVisualStyleBackColor = true;
			// 
			// cbxBoxMatAdd
			// 
			this.cbxBoxMatAdd.AutoSize = true;
			this.cbxBoxMatAdd.Location = new System.Drawing.Point(275, 37);
			this.cbxBoxMatAdd.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.cbxBoxMatAdd.Name = "cbxBoxMatAdd";
			this.cbxBoxMatAdd.Size = new System.Drawing.Size(171, 24);
			this.cbxBoxMatAdd.TabIndex = 28;
			this.cbxBoxMatAdd.Text = "CAD#4963#Dazuladen";
			this.cbxBoxMatAdd.UseVisualStyleBackColor = true;
			// 
			// cbxMat
			// 
			this.cbxMat.AutoSize = true;
			this.cbxMat.Location = new System.Drawing.Point(21, 37);
			this.cbxMat.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.cbxMat.Name = "cbxMat";
			this.cbxMat.Size = new System.Drawing.Size(211, 24);
			this.cbxMat.TabIndex = 27;
			this.cbxMat.Text = "BIM#118#Material/Synonyme";
			this.cbxMat.UseVisualStyleBackColor = true;
			// 
			// cbxINI
			// 
			this.cbxINI.AutoSize = true;
			this.cbxINI.Location = new System.Drawing.Point(21, 308);
			this.cbxINI.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.cbxINI.Name = "cbxINI";
			this.cbxINI.Size = new System.Drawing.Size(169, 24);
			this.cbxINI.TabIndex = 26;
			this.cbxINI.Text = "BIM#119#INI-Tabelle";
			this.cbxINI.UseVisualStyleBackColor = true;
			// 
			// cbxOptionen
			// 
			this.cbxOptionen.AutoSize = true;
			this.cbxOptionen.Location = new System.Drawing.Point(21, 274);
			this.cbxOptionen.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.cbxOptionen.Name = "cbxOptionen";
			this.cbxOptionen.Size = new System.Drawing.Size(147, 24);
			this.cbxOptionen.TabIndex = 25;
			this.cbxOptionen.Text = "BIM#120#Optionen";
			this.cbxOptionen.UseVisualStyleBackColor = true;
			// 
			// cbxFarben
			// 
			this.cbxFarben.AutoSize = true;
			this.cbxFarben.Location = new System.Drawing.Point(21, 240);
			this.cbxFarben.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.cbxFarben.Name = "cbxFarben";
			this.cbxFarben.Size = new System.Drawing.Size(138, 24);
			this.cbxFarben.TabIndex = 24;
			this.cbxFarben.Text = "BIM#121#Farben";
			this.cbxFarben.UseVisualStyleBackColor = true;
			// 
			// cbxTexte
			// 
			this.cbxTexte.AutoSize = true;
			this.cbxTexte.Location = new System.Drawing.Point(21, 206);
			this.cbxTexte.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.cbxTexte.Name = "cbxTexte";
			this.cbxTexte.Size = new System.Drawing.Size(126, 24);
			this.cbxTexte.TabIndex = 23;
			this.cbxTexte.Text = "BIM#122#Texte";
			this.cbxTexte.UseVisualStyleBackColor = true;
			// 
			// ImportStamm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 20F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(535, 427);
			this.Controls.Add(this.gbExpImp);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnExec);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Margin = new System.Windows.Forms.Padding(5, 8, 5, 8);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ImportStamm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "BIM#41#Import von Stammdaten";
			this.Load += new System.EventHandler(this.ImportStamm_Load);
			this.gbExpImp.ResumeLayout(false);
			this.gbExpImp.PerformLayout();
			this.ResumeLayout(false);
		}
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button btnExec;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.CheckBox cbxRegeln;
		private System.Windows.Forms.GroupBox gbExpImp;
		private System.Windows.Forms.CheckBox cbxINI;
		private System.Windows.Forms.CheckBox cbxOptionen;
		private System.Windows.Forms.CheckBox cbxFarben;
		private System.Windows.Forms.CheckBox cbxTexte;
		private System.Windows.Forms.CheckBox cbxMat;
		private System.Windows.Forms.CheckBox cbxBoxMatAdd;
		private System.Windows.Forms.CheckBox cbxPartition;
		private System.Windows.Forms.CheckBox cbxPartitionAdd;
		private System.Windows.Forms.CheckBox cbxObjectTypeAdd;
		private System.Windows.Forms.CheckBox cbxObjectType;
		private System.Windows.Forms.CheckBox cbxBoxPlasterThicknessAdd;
		private System.Windows.Forms.CheckBox cbxBoxPlasterThickness;
		#endregion

		#region Button-Click - Ereignis-Methoden

		private void ImportStamm_Load(object sender, EventArgs e)
		{
			this.gbExpImp.Text = ArCalcTexte.IDS_IMPORT_STAMM_WHAT;

			// am BimConnect keine Texte und keine Regeln
			if (SystemUtil.IsBimConnect() || !SystemUtil.IsBim2Cost())
			{
				// One row height, taken from the designer gap between the rules and texts boxes:
				// 206 − 172 = 34 pixels. Every control below a hidden row moves up by this much.
				int hoehe = this.cbxTexte.Location.Y - this.cbxRegeln.Location.Y;
				cbxRegeln.Checked = false;
				cbxRegeln.Enabled = false;
				cbxRegeln.Visible = false;
				// Three rows vanish here (rules, texts, INI). Colours moves up two rows, 240 →
				// 172, and options moves from 274 to 206. INI was the last row, so the group box
				// and the buttons move by three rows, e.g. the buttons go from 373 to 271.
				if (SystemUtil.IsBimConnect())
				{
					cbxTexte.Checked = false;
					cbxTexte.Enabled = false;
					cbxTexte.Visible = false;
					cbxINI.Checked = false;
					cbxINI.Enabled = false;
					cbxINI.Visible = false;
					this.cbxFarben.Location = new System.Drawing.Point(this.cbxFarben.Location.X, this.cbxFarben.Location.Y - (hoehe * 2));
					this.cbxOptionen.Location = new System.Drawing.Point(this.cbxOptionen.Location.X, this.cbxOptionen.Location.Y - (hoehe * 2));
					this.gbExpImp.Size = new System.Drawing.Size(this.gbExpImp.Size.Width, this.gbExpImp.Size.Height - (hoehe * 3));
					this.btnExec.Location = new System.Drawing.Point(this.btnExec.Location.X, this.btnExec.Location.Y - (hoehe * 3));
					this.btnCancel.Location = new System.Drawing.Point(this.btnCancel.Location.X, this.btnCancel.Location.Y - (hoehe * 3));
					this.ClientSize = new System.Drawing.Size(this.ClientSize.Width, this.ClientSize.Height - (hoehe * 3));
				}
				else
				{
					// Only the rules row is hidden, so each row below it moves up one step, e.g.
					// texts 206 → 172.
					this.cbxTexte.Location = new System.Drawing.Point(this.cbxTexte.Location.X, this.cbxTexte.Location.Y - hoehe);
					this.cbxFarben.Location = new System.Drawing.Point(this.cbxFarben.Location.X, this.cbxFarben.Location.Y - hoehe);
					this.cbxOptionen.Location = new System.Drawing.Point(this.cbxOptionen.Location.X, this.cbxOptionen.Location.Y - hoehe);
					this.cbxINI.Location = new System.Drawing.Point(this.cbxINI.Location.X, this.cbxINI.Location.Y - hoehe);
					this.gbExpImp.Size = new System.Drawing.Size(this.gbExpImp.Size.Width, this.gbExpImp.Size.Height - hoehe);
					this.btnExec.Location = new System.Drawing.Point(this.btnExec.Location.X, this.btnExec.Location.Y - hoehe);
					this.btnCancel.Location = new System.Drawing.Point(this.btnCancel.Location.X, this.btnCancel.Location.Y - hoehe);
					this.ClientSize = new System.Drawing.Size(this.ClientSize.Width, this.ClientSize.Height - hoehe);
				}
			}
		}
		/// <summary>
		/// Close the dialog
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.Close();
		}
		/// <summary>
		/// Import and close the dialog
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnExec_Click(object sender, EventArgs e)
		{
			try
			{
				// The add boxes are not counted, so ticking only an add box counts as no
				// selection.
				if (cbxMat.Checked || cbxPartition.Checked || cbxObjectType.Checked || cbxBoxPlasterThickness.Checked
					|| cbxRegeln.Checked || cbxTexte.Checked || cbxOptionen.Checked || cbxINI.Checked || cbxFarben.Checked)
				{
					if (Import())
					{
						// OK is set only when the import ran. A declined version prompt or a
						// cancelled file dialog leaves the result unchanged.
						this.DialogResult = DialogResult.OK;
					}
				}
				else
				{
					MessageControl.ShowError(ArCalcTexte.IDS_ERROR_NO_SELECTION, "");
				}
			}
			catch (Exception ex)
			{
				MessageControl.ShowError(ArCalcTexte.IDS_ERROR_IMPORT + ex.ToString(), "");
				this.DialogResult = DialogResult.Cancel;
			}
			// Reached on every path, so the dialog also closes after the no-selection message and
			// after an error.
			this.Close();
		}
		/// <summary>
		/// Liest die Datei ein
		/// </summary>
		/// <returns>Hatg geklappt</returns>
		private bool Import()
		{
			bool bImport = false;

			// Datei öffnen
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = ArCalcTexte.IDS_STAMM_FILE_FILTER;
			openFileDialog.RestoreDirectory = true;
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				// Stays 0.0 unless a version line is parsed. It is only passed on when bImport is
				// true, which needs a parsed value.
				double version = 0.0;
				try
				{
					Stream myStream;
					if ((myStream = openFileDialog.OpenFile()) != null)
					{
						// Prüfung der Version
						using (StreamReader reader = new StreamReader(myStream, Encoding.UTF8))
						{
							// The first line is skipped. The version is expected on the second
							// line, after the key and two more characters, with a comma or a point
							// as separator. For example, "DBVersion: 5,2" becomes "5.2" and then
							// 5.2. A file with fewer than two lines yields null, and the resulting
							// exception is caught below.
							reader.ReadLine();
							string str = reader.ReadLine();
							if (str.StartsWith("DBVersion"))
							{
								str = str.Substring("DBVersion".Length + 2).Replace(",", ".");
								version = double.Parse(str, CultureInfo.InvariantCulture);
								// The lower bound uses the full value, the upper bound only the
								// integer parts. With a current version of 5.3, a file at 5.9
								// passes because 5 ≤ 5, while 6.0 is rejected.
								if (version < ArCalcCadStamm.MinImportDBVersion || (int)version > (int)ArCalcCadStamm.DBVersion)
								{
									MessageControl.ShowError(string.Format(ArCalcTexte.IDS_IMPORT_NOT_POSSIBLE, version.ToString(), ArCalcCadStamm.DBVersion.ToString()), "");
								}
								else if (version != ArCalcCadStamm.DBVersion)
								{
									// A supported but different version needs the user's consent.
									// Answering No leaves bImport false, so nothing is imported.
									if (MessageControl.Show(string.Format(ArCalcTexte.IDS_SHALL_IMPORT_BE_STARTED, version.ToString(), ArCalcCadStamm.DBVersion.ToString()),
										ArCalcTexte.IDS_MSGBOX_TITEL_FRAGE, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
									{
										bImport = true;
									}
								}
								else
								{
									bImport = true;
								}
							}
							else
							{
								MessageControl.ShowError(string.Format(ArCalcTexte.IDS_IMPORT_NOT_POSSIBLE, "?", ArCalcCadStamm.DBVersion.ToString()), "");
							}
						}
						myStream.Close();
					}
				}
				catch (Exception e)
				{
					MessageControl.ShowError(ArCalcTexte.IDS_ERROR_COULD_NOT_READ_FILE + e.Message, "");
					return false;
				}
				// The import runs only after the version check stream has been closed, and it
				// reopens the file by name. The cursor is reset even on failure, because the
				// overload below catches its own exceptions.
				if (bImport)
				{
					System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
					bImport = Import(openFileDialog.FileName, version);
					System.Windows.Forms.Cursor.Current = Cursors.Default;
				}
			}
			return bImport;
		}
		/// <summary>
		/// Liest die Datei ein
		/// </summary>
		/// <param name="fileName">Dateiname</param>
		/// <returns>Hatg geklappt</returns>
		private bool Import(string fileName, double version)
		{
			try
			{
				// Each ticked box registers one importer. The four add boxes are passed inverted,
				// so their constructors get true when the matching add box is unticked.
				DataImport dataImport = new DataImport(fileName, version);

				if (cbxMat.Checked)
				{
					dataImport.AddDataImport(new DataImportMaterial(!cbxBoxMatAdd.Checked));
				}
				if (cbxPartition.Checked)
				{
					dataImport.AddDataImport(new DataImportRulePartition(!cbxPartitionAdd.Checked));
				}
				if (cbxObjectType.Checked)
				{
					dataImport.AddDataImport(new DataImportRuleObjectType(!cbxObjectTypeAdd.Checked));
				}
				if (cbxBoxPlasterThickness.Checked)
				{
					dataImport.AddDataImport(new DataImportRulePlasterThickness(!cbxBoxPlasterThicknessAdd.Checked));
				}
				if (cbxRegeln.Checked)
				{
					dataImport.AddDataImport(new DataImportCostAssigns());
				}
				if (cbxTexte.Checked)
				{
					dataImport.AddDataImport(new DataImportText());
				}
				if (cbxOptionen.Checked)
				{
					dataImport.AddDataImport(new DataImportOption());
				}
				if (cbxINI.Checked)
				{
					dataImport.AddDataImport(new DataImportINI());
				}
				if (cbxFarben.Checked)
				{
					dataImport.AddDataImport(new DataImportColor());
				}
				// Runs once, after all importers are registered.
				dataImport.Import();

				// Benutzerersetzungen prüfen/korrigieren
				if (cbxMat.Checked)
					GetCallArCalc2Dll.CorrectUserSubstitutions();

				// The result dialog is shown whether or not the import reported errors. This
				// method returns false only when an exception is thrown, so HasError alone still
				// yields true.
				ImportResult importResult = new ImportResult
				{
					Info = dataImport.Info,
					HasError = dataImport.HasError
				};
				importResult.ShowDialog();
				importResult.Dispose();
			}
			catch (Exception e)
			{
				MessageControl.ShowError(ArCalcTexte.IDS_ERROR_COULD_NOT_READ_FILE + e.Message, "");
				return false;
			}
			return true;
		}
		#endregion Button-Click - Ereignis-Methoden
	}
}
