/*
 * Edits one cost-assignment rule in a modal dialog. On load it looks up the owning cost element,
 * fills the craft and object-kind lists, and shows the stored formula and condition as editable
 * text. Choosing an object kind sets the shared m_cadObjectKind, which AdjustBoxes and
 * FillListBoxes use to offer value kinds and attributes; double-clicking these appends them to the
 * formula or condition box. On OK both texts are converted and test-evaluated with every offered
 * variable set to 1, and only then is the rule written back and inserted or updated through the
 * cost element.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using utilUIDotNet.Forms;
using utilUIDotNet.Util;
using ArCalcCad;
using ArCalcCost;

namespace ArCalcDotNetDll
{
	public class CostAssignDlg : FormDialog
	{
		/// <summary>
		/// Set in Load from the rule's cost name; btnOK_Click inserts or updates through it, so OK
		/// relies on Load having run.
		/// </summary>
		CostElementMod m_costElement;
		CostAssignMod m_costAssign;
		/// <summary>
		/// Currently chosen object kind. While it is null, AdjustBoxes and FillListBoxes leave the
		/// lists as they are and CheckCondition accepts any condition.
		/// </summary>
		CadObjectKindMod m_cadObjectKind;

		public CostAssignDlg(CostAssignMod costAssign)
		{
			InitializeComponent();
			m_costAssign = costAssign;
		}

		private void CostAssignDlg_Load(object sender, System.EventArgs e)
		{
			m_costElement = CostElementBroker.GetCostElementByName(m_costAssign.CostName);
			// Stretches the formula box and value-kind list down to just above the craft label,
			// and the condition controls down to the bottom of their group box.
			tbFormula.Height = lbxValueKind.Height =
				controlLabelGewerk.Top - tbFormula.Top - tbFormula.Margin.Bottom - controlLabelGewerk.Margin.Top;
			lbxAttribute.Height = lbxOperatoren.Height = tbCondition.Height = groupBox3.ClientRectangle.Bottom - tbCondition.Top
					- tbCondition.Margin.Bottom;
			Text += " " + ArCalcTexte.IDS_FOR + " : " + m_costElement.ToString();

			// The craft list must be filled before the stored craft is selected below.
			FillComboBoxes();
			FillListBoxes();

			tbFormula.Text = ArCalcExpression.DBFormelToString(m_costAssign.Formula);
			tbCondition.Text = ArCalcExpression.DBFormelToString(m_costAssign.Conditions);
			CadCraftMod craft = CadCraftBroker.GetCraftById(m_costAssign.CraftId);
			if (craft != null)
				cbxCraft.SelectedItem = craft;
			else
				cbxCraft.SelectedIndex = 0;

			udPrio.Value = m_costAssign.Prio;

			// A rule with ObjectKindId 0 or more keeps its kinds, so both kind boxes are locked;
			// btnOK_Click copies the chosen kinds back only when ObjectKindId is negative.
			if (m_costAssign.ObjectKindId >= 0)
			{
				cbxObjectKind.Enabled = false;
				cbxValueKind.Enabled = false;
				// FindString returns the first item whose text starts with the stored name,
				// ignoring case; without a match m_cadObjectKind keeps its previous value.
				int iFoundIndex = cbxObjectKind.FindString(m_costAssign.ObjectKind);
				if (iFoundIndex >= 0)
				{
					cbxObjectKind.SelectedIndex = iFoundIndex;
					m_cadObjectKind = (CadObjectKindMod)cbxObjectKind.SelectedItem;
				}
			}
			AdjustBoxes();
		}

		public void FillComboBoxes()
		{
			cbxCraft.Items.Clear();
			foreach (KeyValuePair<int, CadCraftMod> pairCraft in CadCraftBroker.Crafts)
				cbxCraft.Items.Add(pairCraft.Value);

			cbxCraft.SelectedIndex = 0;

			cbxObjectKind.Items.Clear();
			foreach (KeyValuePair<string, CadObjectKindMod> pair in CadObjectKindBroker.ObjectKinds)
			{
				CadObjectKindMod aKind = pair.Value;
				// Only kinds with a positive Id that FilterForCost does not exclude are offered.
				if (aKind.Id > 0 && !CadObjectKindBroker.FilterForCost(aKind.Id))
					cbxObjectKind.Items.Add(aKind);
			}
			if (m_costAssign.ObjectKind != null)
			{
				cbxObjectKind.SelectedText = m_costAssign.ObjectKind;
				// Setting SelectedIndex raises cbxObjectKind_SelectedIndexChanged, which sets
				// m_cadObjectKind and refills the dependent lists; -1 from a failed search clears
				// the selection.
				cbxObjectKind.SelectedIndex = cbxObjectKind.FindString(m_costAssign.ObjectKind);
			}
			else
				cbxObjectKind.SelectedIndex = -1;
				
		}

		public void AdjustBoxes()
		{
			if (m_cadObjectKind != null)
			{
				cbxValueKind.Items.Clear();
				foreach (KeyValuePair<int, CadValueKindMod> pair in m_cadObjectKind.ValueKinds)
				{
					CadValueKindMod aValuekind = pair.Value;
					if (aValuekind.Id > 0)
						cbxValueKind.Items.Add(aValuekind);
				}
				// The stored value kind is selected by prefix search; a new rule without one
				// starts on the first entry, if there is any.
				if (m_costAssign.ValueKind != null)
				{
					cbxValueKind.SelectedText = m_costAssign.ValueKind;
					cbxValueKind.SelectedIndex = cbxValueKind.FindString(m_costAssign.ValueKind);
				}
				else
				{
					if (cbxValueKind.Items.Count > 0)
						cbxValueKind.SelectedIndex = 0;
				}
			}
			FillListBoxes();
		}

		/// <summary>
		/// Lists each attribute with positive Id, followed by its predefined values indented and in
		/// double quotes (values containing ';' are skipped), then every value kind with positive
		/// Id, which also goes into lbxValueKind.
		/// </summary>
		public void FillListBoxes()
		{
			if (m_cadObjectKind != null)
			{
				lbxAttribute.Items.Clear();
				lbxValueKind.Items.Clear();
				foreach (CadAttributeIdMod aAttributeId in m_cadObjectKind.AttributeIds.Values)
				{
					if (aAttributeId.Id > 0)
					{
						lbxAttribute.Items.Add(aAttributeId);
						foreach (PredefinedValue aVal in aAttributeId.PredefinedValues.Values)
							if (!aVal.Name.Contains(";"))
								lbxAttribute.Items.Add("    \"" + aVal.Name + "\"");
						}
				}
				foreach (CadValueKindMod aValueKind in m_cadObjectKind.ValueKinds.Values)
				{
					if (aValueKind.Id > 0)
					{
						lbxAttribute.Items.Add(aValueKind);
						lbxValueKind.Items.Add(aValueKind);
					}
				}
			}
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// The formula is checked first; the error message quotes the text as typed.
			if (!CheckFormula())
			{
				MessageControl.ShowError(ArCalcTexte.IDS_ERROR_IN_FORMULA + "  '" + tbFormula.Text + "'", ArCalcTexte.IDS_ERROR);
				return;
			}
			else
			{
				if (!CheckCondition())
				{
					MessageControl.ShowError(ArCalcTexte.IDS_ERROR_IN_CONDITION + "  '" + tbCondition.Text + "'", ArCalcTexte.IDS_ERROR);
					return;
				}
			}

			// Only a rule whose kind is still open takes the kinds chosen in the dialog.
			if (m_costAssign.ObjectKindId < 0)
			{
				CadObjectKindMod aKind = (CadObjectKindMod)cbxObjectKind.SelectedItem;
				CadValueKindMod aValueKind = (CadValueKindMod)cbxValueKind.SelectedItem;
				if (aKind != null)
					m_costAssign.ObjectKindId = aKind.Id;
				if (aValueKind != null)
					m_costAssign.ValueKindId = aValueKind.Id;
			}
			m_costAssign.Formula = ArCalcExpression.StringToDBFormel(tbFormula.Text, m_cadObjectKind);
			m_costAssign.Conditions = ArCalcExpression.StringToDBFormel(tbCondition.Text, m_cadObjectKind);
			CadCraftMod theCraft = cbxCraft.SelectedItem as CadCraftMod;
			// No craft selected is stored as CraftId 0.
			m_costAssign.CraftId = theCraft == null ? 0 : theCraft.Id;
			// die eingetippte Priorität, auch wenn das Feld sie noch nicht übernommen hat (Mono)
			decimal prio;
			// The typed number is clamped into the control's range, e.g. 12 becomes 9 with the
			// designer maximum; text that does not parse leaves Value unchanged.
			if (decimal.TryParse(udPrio.Text, out prio))
				udPrio.Value = Math.Max(udPrio.Minimum, Math.Min(udPrio.Maximum, prio));
			m_costAssign.Prio = (int)udPrio.Value;

			// A negative Id marks a rule not yet stored, so it is inserted; otherwise it is
			// updated.
			if (m_costAssign.Id < 0)
				m_costElement.InsertCostAssign(m_costAssign);
			else
				m_costElement.UpdateCostAssign(m_costAssign);

			// Reloads the element's rules so they reflect the change.
			m_costElement.GetCostAssigns(m_costElement.Name);
			DialogResult = DialogResult.OK;
			Close();
		}

		private void lbxValueKind_DoubleClick(object sender, System.EventArgs e)
		{
			CadCraftMod aCraft = (CadCraftMod)cbxCraft.SelectedItem;
			if (aCraft == null)
				return;
			if (lbxValueKind.SelectedItem == null)
				return;
			String sValueKind = lbxValueKind.SelectedItem.ToString().Trim();
			// Names containing special characters and no double quote are wrapped in single
			// quotes; with a craft of positive Id, value kind V and craft C append "V.C ".
			if (!sValueKind.Contains("\"") && ArCalcExpression.ContainsSpecialChar(sValueKind))
				sValueKind = "'" + sValueKind + "'";
			if (aCraft.Id > 0)
				tbFormula.AppendText(sValueKind + "." + aCraft.Name + " ");
			else
				tbFormula.AppendText(sValueKind + " ");
			tbFormula.Select();
			tbFormula.Focus();
		}

		/// <summary>
		/// For each '&amp;', reads the following run of digits and dots and requires it as a key in
		/// vals; e.g. '&amp;12.3' needs the key "12.3", which the check methods add for value kind
		/// 12 with craft 3.
		/// </summary>
		private bool CheckValues(string formel, Dictionary<string, double> vals)
		{
			for (int i = 0; i < formel.Length; i++)
				if (formel[i] == '&')		// das '&' signalisiert '&1' ... also die ValueKindId
				{
					String sName = "";
					for (int j = i + 1; j < formel.Length; j++)
					{
						if (!Char.IsDigit(formel[j]) && formel[j] != '.')
							break;
						sName += formel[j];
					}
					if (!vals.ContainsKey(sName))
						return false;
				}
			return true;
		}

		/// <summary>
		/// Prüft, ob in der Condition nur Variablen angesprochen werden, die auch in der Formel vorkommen
		/// </summary>
		/// <param name="cond"></param>
		/// <param name="vars"></param>
		/// <returns>false wenn mind. eine Indexzahl nach einem '$' nicht in der Liste vorhanden ist</returns>
		private bool CheckVariables(string cond, Dictionary<int, string> vars)
		{
			for (int i = 0; i < cond.Length; i++)
				if (cond[i] == '$')     // das '$' signalisiert: hier kommt ein Variable, dessen Index folgt
				{
					string sName = "";
					for (int j = i + 1; j < cond.Length; j++)
					{
						// As in CheckValues, the index is the run of digits and dots; a run like
						// '4.1' fails int.TryParse and so fails the check.
						if (!Char.IsDigit(cond[j]) && cond[j] != '.')
							break;
						sName += cond[j];
					}
					int iVariableIndex = 0;
					if (!(int.TryParse(sName, out iVariableIndex) && vars.ContainsKey(iVariableIndex)))
						return false;
				}
			return true;
		}

		/// <summary>
		/// prüft die Formel aus dem Formelfeld, welche einen Zahlenwert liefert
		/// </summary>
		/// <returns></returns>
		private bool CheckFormula()
		{
			// An empty formula is rejected, so every rule needs one.
			if (tbFormula.Text.Length == 0)
				return false;

			ArCalcExpression expr = new ArCalcExpression();
			Dictionary<string, double> vals = new Dictionary<string, double>();
			String formulaString = ArCalcExpression.StringToDBFormel(tbFormula.Text, m_cadObjectKind);
			if (formulaString == null)        // Syntaxfehler in der Formel
				return false;

			// Each listed value kind, alone and combined with each craft Id, becomes a variable
			// worth 1, so evaluation only tests that the formula is well formed and gives a finite
			// result.
			foreach (CadValueKindMod aValueKind in lbxValueKind.Items)
			{
				vals.Add(aValueKind.Id.ToString(), 1);     // Variablen f. Pertinente und andere Werte
				foreach (CadCraftMod aCraft in CadCraftBroker.Crafts.Values)
					vals.Add(aValueKind.Id.ToString() + "." + aCraft.Id, 1);     // Variablen für Crafts
			}
			if (!CheckValues(formulaString, vals))
				return false;

			double v = 0;
			// Eval returning 0 counts as success; a NaN or infinite result is rejected as well.
			return expr.Eval(formulaString, vals, out v) == 0
				&& !(double.IsNaN(v) || double.IsInfinity(v) || double.IsNegativeInfinity(v) || double.IsPositiveInfinity(v));
		}

		/// <summary>
		/// prüfen die Conditions-Ausdruck, welche einen bool-Rückgabewert hat
		/// </summary>
		/// <returns></returns>
		private bool CheckCondition()
		{
			if (m_cadObjectKind == null)
				return true;

			ArCalcExpression expr = new ArCalcExpression();
			Dictionary<string, double> vals = new Dictionary<string, double>();
			// Attribute Ids with positive Id become the indexes CheckVariables accepts after '$'.
			Dictionary<int, string> atts = new Dictionary<int, string>();
			foreach (KeyValuePair<int, CadAttributeIdMod> pair in m_cadObjectKind.AttributeIds)
			{
				CadAttributeIdMod aAttributeId = pair.Value;
				if (aAttributeId.Id > 0)
					atts.Add(aAttributeId.Id, "");
			}
			foreach (CadValueKindMod aValueKind in lbxValueKind.Items)
			{
				vals.Add(aValueKind.Id.ToString(), 1);     // Variablen f. Pertinente und andere Werte
				foreach (CadCraftMod aCraft in CadCraftBroker.Crafts.Values)
					vals.Add(aValueKind.Id.ToString() + "." + aCraft.Id, 1);     // Variablen für Crafts
			}

			String conditionStr = ArCalcExpression.StringToDBFormel(tbCondition.Text, m_cadObjectKind);
			// Conversion failure or any unknown '&' or '$' reference rejects the condition before
			// it is evaluated.
			if (conditionStr == null || !CheckValues(conditionStr, vals) || !CheckVariables(conditionStr, atts))
				return false;

			bool v = false;
			// Only Eval's return code decides; the boolean result itself is not used.
			return expr.Eval(conditionStr, atts, vals, out v) == 0;
		}

		private void lbxAttribute_DoubleClick(object sender, System.EventArgs e)
		{
			if (lbxAttribute.SelectedItem == null)
				return;
			// Trim removes the indent of predefined values, whose double quotes then keep them
			// from being wrapped in single quotes.
			String sAttribute = lbxAttribute.SelectedItem.ToString().Trim();
			if (!sAttribute.Contains("\"") && ArCalcExpression.ContainsSpecialChar(sAttribute))
				sAttribute = "'" + sAttribute + "'";
			// Unlike value kinds, attributes are appended without a trailing space.
			tbCondition.AppendText(sAttribute);
			tbCondition.Select();
			tbCondition.Focus();
		}

		private void lbxOperatoren_DoubleClick(object sender, System.EventArgs e)
		{
			if (lbxOperatoren.SelectedItem == null)
				return;
			// Operators are appended as stored; their own padding provides the spacing.
			tbCondition.AppendText((String)lbxOperatoren.SelectedItem);
			tbCondition.Select();
			tbCondition.Focus();		
		}

		private void cbxObjectKind_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			m_cadObjectKind = (CadObjectKindMod)cbxObjectKind.SelectedItem;
			// Also runs when code sets SelectedIndex, as Load and FillComboBoxes do.
			AdjustBoxes();
		}

		#region Windows.Designer
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds three group boxes: rule kind with priority, formula with value-kind list and
		/// craft, and conditions with operator and attribute lists; captions are set as given.
		/// </summary>
		private void InitializeComponent()
		{
			this.lbxValueKind = new System.Windows.Forms.ListBox();
			this.tbCondition = new System.Windows.Forms.TextBox();
			this.tbFormula = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.cbxObjectKind = new System.Windows.Forms.ComboBox();
			this.cbxValueKind = new System.Windows.Forms.ComboBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.udPrio = new System.Windows.Forms.NumericUpDown();
			this.cbxCraft = new System.Windows.Forms.ComboBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.lbxOperatoren = new System.Windows.Forms.ListBox();
			this.lbxAttribute = new System.Windows.Forms.ListBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.controlLabelPriority = new utilUIDotNet.Controls.ControlLabel();
			this.controlLabelGewerk = new utilUIDotNet.Controls.ControlLabel();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.udPrio)).BeginInit();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// lbxValueKind
			// 
			this.lbxValueKind.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.lbxValueKind.FormattingEnabled = true;
			this.lbxValueKind.IntegralHeight = false;
			this.lbxValueKind.ItemHeight = 15;
			this.lbxValueKind.Location = new System.Drawing.Point(456, 22);
			this.lbxValueKind.Name = "lbxValueKind";
			this.lbxValueKind.Size = new System.Drawing.Size(209, 184);
			this.lbxValueKind.Sorted = true;
			this.lbxValueKind.TabIndex = 1;
			this.lbxValueKind.DoubleClick += new System.EventHandler(this.lbxValueKind_DoubleClick);
			// 
			// tbCondition
			// 
			this.tbCondition.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tbCondition.Location = new System.Drawing.Point(7, 22);
			this.tbCondition.Multiline = true;
			this.tbCondition.Name = "tbCondition";
			this.tbCondition.Size = new System.Drawing.Size(359, 184);
			this.tbCondition.TabIndex = 2;
			// 
			// tbFormula
			// 
			this.tbFormula.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tbFormula.Location = new System.Drawing.Point(7, 22);
			this.tbFormula.Multiline = true;
			this.tbFormula.Name = "tbFormula";
			this.tbFormula.Size = new System.Drawing.Size(442, 184);
			this.tbFormula.TabIndex = 3;
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.Location = new System.Drawing.Point(392, 564);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(143, 32);
			this.btnOK.TabIndex = 4;
			this.btnOK.Text = "CAD#255#OK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// cbxObjectKind
			// 
			this.cbxObjectKind.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.cbxObjectKind.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbxObjectKind.FormattingEnabled = true;
			this.cbxObjectKind.Location = new System.Drawing.Point(7, 48);
			this.cbxObjectKind.Name = "cbxObjectKind";
			this.cbxObjectKind.Size = new System.Drawing.Size(332, 23);
			this.cbxObjectKind.Sorted = true;
			this.cbxObjectKind.TabIndex = 7;
			this.cbxObjectKind.SelectedIndexChanged += new System.EventHandler(this.cbxObjectKind_SelectedIndexChanged);
			// 
			// cbxValueKind
			// 
			this.cbxValueKind.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cbxValueKind.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbxValueKind.FormattingEnabled = true;
			this.cbxValueKind.Location = new System.Drawing.Point(345, 48);
			this.cbxValueKind.Name = "cbxValueKind";
			this.cbxValueKind.Size = new System.Drawing.Size(320, 23);
			this.cbxValueKind.Sorted = true;
			this.cbxValueKind.TabIndex = 8;
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.controlLabelPriority);
			this.groupBox1.Controls.Add(this.udPrio);
			this.groupBox1.Controls.Add(this.cbxValueKind);
			this.groupBox1.Controls.Add(this.cbxObjectKind);
			this.groupBox1.Location = new System.Drawing.Point(10, 9);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(675, 80);
			this.groupBox1.TabIndex = 9;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "BIM#90#Art der Regel";
			// 
			// udPrio
			// 
			this.udPrio.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.udPrio.Location = new System.Drawing.Point(603, 18);
			this.udPrio.Maximum = new decimal(new int[] {
            9,
            0,
            0,
            0});
			this.udPrio.Name = "udPrio";
			this.udPrio.Size = new System.Drawing.Size(62, 23);
			this.udPrio.TabIndex = 11;
			// 
			// cbxCraft
			// 
			this.cbxCraft.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cbxCraft.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbxCraft.FormattingEnabled = true;
			this.cbxCraft.Location = new System.Drawing.Point(456, 212);
			this.cbxCraft.Name = "cbxCraft";
			this.cbxCraft.Size = new System.Drawing.Size(209, 23);
			this.cbxCraft.Sorted = true;
			this.cbxCraft.TabIndex = 11;
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox2.Controls.Add(this.cbxCraft);
			this.groupBox2.Controls.Add(this.controlLabelGewerk);
			this.groupBox2.Controls.Add(this.lbxValueKind);
			this.groupBox2.Controls.Add(this.tbFormula);
			this.groupBox2.Location = new System.Drawing.Point(10, 95);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(675, 244);
			this.groupBox2.TabIndex = 10;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "BIM#93#Formel";
			// 
			// groupBox3
			// 
			this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox3.Controls.Add(this.lbxOperatoren);
			this.groupBox3.Controls.Add(this.lbxAttribute);
			this.groupBox3.Controls.Add(this.tbCondition);
			this.groupBox3.Location = new System.Drawing.Point(10, 345);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(675, 215);
			this.groupBox3.TabIndex = 11;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "BIM#94#Bedingungen";
			// 
			// lbxOperatoren
			// 
			this.lbxOperatoren.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.lbxOperatoren.FormattingEnabled = true;
			this.lbxOperatoren.IntegralHeight = false;
			this.lbxOperatoren.ItemHeight = 15;
			this.lbxOperatoren.Items.AddRange(new object[] {
            " = ",
            " <>",
            " > ",
            " < ",
            " >= ",
            " <=  ",
            " NOT ",
            " AND ",
            " OR  ",
            " (",
            ") ",
            " ?* ",
            " *? ",
            " ? ",
            " ?! "});
			this.lbxOperatoren.Location = new System.Drawing.Point(373, 22);
			this.lbxOperatoren.Name = "lbxOperatoren";
			this.lbxOperatoren.Size = new System.Drawing.Size(75, 184);
			this.lbxOperatoren.TabIndex = 4;
			this.lbxOperatoren.DoubleClick += new System.EventHandler(this.lbxOperatoren_DoubleClick);
			// 
			// lbxAttribute
			// 
			this.lbxAttribute.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.lbxAttribute.FormattingEnabled = true;
			this.lbxAttribute.IntegralHeight = false;
			this.lbxAttribute.ItemHeight = 15;
			this.lbxAttribute.Location = new System.Drawing.Point(456, 22);
			this.lbxAttribute.Name = "lbxAttribute";
			this.lbxAttribute.Size = new System.Drawing.Size(209, 184);
			this.lbxAttribute.TabIndex = 3;
			this.lbxAttribute.DoubleClick += new System.EventHandler(this.lbxAttribute_DoubleClick);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(542, 564);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(143, 32);
			this.btnCancel.TabIndex = 6;
			this.btnCancel.Text = "CAD#333#Abbrechen";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// controlLabelPriority
			// 
			this.controlLabelPriority.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.controlLabelPriority.Location = new System.Drawing.Point(7, 18);
			this.controlLabelPriority.Name = "controlLabelPriority";
			this.controlLabelPriority.Size = new System.Drawing.Size(590, 23);
			this.controlLabelPriority.Style = utilUIDotNet.Controls.ControlLabelStyle.Default;
			this.controlLabelPriority.TabIndex = 13;
			this.controlLabelPriority.Text = "BIM#91#Priorität:";
			this.controlLabelPriority.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.controlLabelPriority.TooltipText = "";
			this.controlLabelPriority.WordWrap = true;
			// 
			// controlLabelGewerk
			// 
			this.controlLabelGewerk.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.controlLabelGewerk.Location = new System.Drawing.Point(7, 212);
			this.controlLabelGewerk.Name = "controlLabelGewerk";
			this.controlLabelGewerk.Size = new System.Drawing.Size(443, 23);
			this.controlLabelGewerk.Style = utilUIDotNet.Controls.ControlLabelStyle.Default;
			this.controlLabelGewerk.TabIndex = 12;
			this.controlLabelGewerk.Text = "BIM#92#Gewerk:";
			this.controlLabelGewerk.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.controlLabelGewerk.TooltipText = "";
			this.controlLabelGewerk.WordWrap = true;
			// 
			// CostAssignDlg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(694, 604);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.FormState = utilUIDotNet.Forms.ConfigState.RestoreAndSize;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CostAssignDlg";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "BIM#95#Zuordnungsregel";
			this.Load += new System.EventHandler(this.CostAssignDlg_Load);
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.udPrio)).EndInit();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListBox lbxValueKind;
		private System.Windows.Forms.TextBox tbCondition;
		private System.Windows.Forms.TextBox tbFormula;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.ComboBox cbxObjectKind;
		private System.Windows.Forms.ComboBox cbxValueKind;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.ListBox lbxAttribute;
		/// <summary>
		/// Holds the fixed operator strings added in InitializeComponent.
		/// </summary>
		private System.Windows.Forms.ListBox lbxOperatoren;
		private System.Windows.Forms.Button btnCancel;
		utilUIDotNet.Controls.ControlLabel controlLabelGewerk;
		private System.Windows.Forms.ComboBox cbxCraft;
		utilUIDotNet.Controls.ControlLabel controlLabelPriority;
		/// <summary>
		/// Range 0 to 9: the designer sets Maximum and leaves Minimum at its default.
		/// </summary>
		private System.Windows.Forms.NumericUpDown udPrio;

	}
}
