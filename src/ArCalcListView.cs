namespace ArCalcDotNetDll
{

	using ArCalcCost;
	using System;
	using System.Collections;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Diagnostics;

	// Helper class for an identification of Rows and Columns
	class SubItem
	{
		/// <summary>
		/// SubItem does not override Equals or GetHashCode, so the Hashtable compares keys by
		/// reference. Every Add call stores a new key even for a row/col already present, and
		/// lookups must go through GetKey, which compares by value.
		/// </summary>
		public readonly int m_row;
		public readonly int m_col;
		public SubItem(int row, int col)
		{
			m_row = row;
			m_col = col;
		}
	}

	/// <summary>
	/// ListView mit In-Place-Editierung einzelner Zellen per TextBox oder ComboBox.
	/// </summary>
	public partial class ArCalcListView : System.Windows.Forms.ListView
	{

		// Nachricht zum Ermitteln des Subitem-Rechtecks.
		private const int LVM_GETSUBITEMRECT = 0x1038;

		// Delegate fuer CellChanged
		public delegate void CellChangedHandler();

		// Event das Eintraege einer Listview verändert.
		[Category("Action"),Description("Wird nach dem Aendern einer Zelle ausgelöst.")]
		public event CellChangedHandler CellChanged;

		// Merker fuer die letzte angeclickte Zelle.
		private int m_row = -1;
		private int m_col = -1;

		// Die Texbox die im "In Place Edit" angezeigt wird.
		private System.Windows.Forms.TextBox m_textBox = new TextBox();

		// Die ComboBox die im "In Place Edit" angezeigt wird.
		private System.Windows.Forms.ComboBox m_combo = new ComboBox();

		// Die Werte für die ComboBox.
		private Hashtable m_customCells = new Hashtable();

		// Merker um abzubrechen falls Esc gedrückt wurde.
		// wird von der TextBox abgeprüft.
		bool m_bCancel;

		// Merker fuer einen erfolgten Doppelklick.
		bool m_mouseDown;

		// Die ListView kann das Hinzufügen von fehlenden Subitems unterdrücken.
		bool m_addSubItem;
		public bool AddSubItem {
			set { m_addSubItem = value; }
		}

		// Die ListView kann das Ausblenden der ComboBox nach SelChange unterdrücken.
		bool m_hideComboAfterSelChange;
		public bool HideComboAfterSelChange {
			set { m_hideComboAfterSelChange = value; }
		}

		public ArCalcListView()
		{
			components = new System.ComponentModel.Container();
			m_imageList = new System.Windows.Forms.ImageList( this.components);

			// m_textbox initialisieren.
			m_textBox.Visible = false;
			m_textBox.BorderStyle = BorderStyle.FixedSingle;
			m_textBox.Leave += new System.EventHandler(textBox_Leave);
			m_textBox.KeyPress += new KeyPressEventHandler(textBox_KeyPress);

			// m_combo initialisieren.
			m_combo.Visible = false;

			// Die Controls hinzufuegen.
			this.Controls.Add(m_textBox);
			this.Controls.Add(m_combo);

			// Hinzufügen des EventHandler.
			m_combo.DropDownStyle = ComboBoxStyle.DropDownList;
			m_combo.SelectedIndexChanged += new EventHandler(combo_SelectedIndexChanged);

			// Initialieren der privaten Werte.
			m_bCancel = false;
		}
		

		// Ermittelt das Rechteck des angclickten Subitems.
		private RECT GetSubItemRect(Point clickPoint)
		{
			RECT rect = new RECT();
			m_row = m_col = -1;
			ListViewItem item = GetItemAt(clickPoint.X, clickPoint.Y);
			if (item != null) 
			{
				for(int i = 0; i < Columns.Count; i++)
				{
					// For LVM_GETSUBITEMRECT, rect.top carries the subitem index and rect.left the
					// rectangle kind. So i = 0 asks for subitem 1, and column 0 is never queried
					// directly.
					rect.top  = i + 1;     // must be one based
					rect.left = 0;	       // must be zero based

					try {
						// Das Rechteck zum Subitem holen.
						if (ArCalcWin32.SendMessage(Handle, LVM_GETSUBITEMRECT ,item.Index, ref rect) != 0) 
						{
							// Ermittelt ob das erste Subitem angeclickt wurde.
							if (clickPoint.X < rect.left)
							{
								// A click left of subitem 1 lies in column 0. The first matching
								// column ends the search.
								m_row = item.Index;
								m_col = 0;
								break;
							}
							else if (clickPoint.X >= rect.left & clickPoint.X <= rect.right)
							{
								// Ermitteln von Row/Col
								m_row = item.Index;
								m_col = i + 1;
								break;
							}
						}
						else
						{
							// The failure is only traced and the loop goes on with the next
							// column. If nothing matches, m_row and m_col stay -1 from the reset
							// above.
							throw new Win32Exception();
						}
					}
					catch(Win32Exception e)
					{
						Trace.WriteLine(string.Format("Exception während das Subitem-Rechteck gesucht wurde, {0}", e.Message));
					}
				}
			}
			return rect;
		}

		// Hinzufuegen eines editierbaren Bereichs.
		public void AddEditableCell(int row, int col)
		{
			// Hinzufuegen der Zelle.
			m_customCells[new SubItem(row, col)] = null;
		}

		// Entfernen eines editierbaren Bereichs.
		public void RemEditableCell(int row, int col)
		{
			SubItem cell = GetKey(new SubItem(row,col));
			if (cell != null)
			{
				m_customCells.Remove(cell);
			}
		}

		// Hinzufuegen einer Combobox fuer Eintraege.
		public void AddComboBoxCell(int row, int col, StringCollection data)
		{
			m_customCells[new SubItem(row, col)] = data;
		}

		// Hinzufuegen einer Combobox fuer Eintraege. Hinzufuegen eines string-Arrays.
		public void AddComboBoxCell(int row, int col, string[] data)
		{
			try {
				StringCollection sData = new StringCollection();
				// A null array throws here, and the exception is only traced, so no cell is added.
				sData.AddRange(data);
				
				// Aufruf der StringCollection.
				AddComboBoxCell(row,col,sData);
			}
			catch (Exception e) {
				Trace.WriteLine(e.ToString());
			}
		}

		// ComboBox anzeigen.
		private void ShowComboBox(Point location, Size sz, StringCollection data)
		{
			try {
				// Initialisieren des combobox-Controls.
				m_combo.Size = sz;
				m_combo.Location = location;
				PlaceOverList(m_combo, location);
				// The items are filled before Text is set. With DropDownList, setting Text selects
				// the matching item and can fire combo_SelectedIndexChanged, which writes the cell
				// and raises CellChanged.
				m_combo.Items.Clear();

				// Fuegen der Stringdaten hinzu.		
				foreach(string s in data)
					m_combo.Items.Add(s);

				// Setzen des Wertes, Anzeigen.
				m_combo.Text = Items[m_row].SubItems[m_col].Text;
				m_combo.DropDownWidth = GetDropDownWidth(data);
				m_combo.Show();
			} catch (ArgumentOutOfRangeException) {}
		}

		// TexBox anzeigen.
		private void ShowTextBox(Point location, Size sz)
		{
			try {
				// Initialisieren des textBox-Controls.
				m_textBox.Size = sz;
				m_textBox.Location = location;
				PlaceOverList(m_textBox, location);
				m_textBox.Text = Items[m_row].SubItems[m_col].Text;
				m_textBox.Show();
				m_textBox.Focus();
			} catch (ArgumentOutOfRangeException) { }
		}

		// Editor ueber die Zelle legen: als Geschwister vor die ListView, denn unter Mono liegen deren eigene Fenster ueber ihren Kindern.
		private void PlaceOverList(Control editor, Point location)
		{
			if (Parent == null)
				return;
			editor.Parent = Parent;
			// location is in ListView client coordinates and is converted to the parent's. Without
			// a parent, the editor stays a child of the ListView at the location set by the
			// caller.
			editor.Location = Parent.PointToClient(PointToScreen(location));
			editor.BringToFront();
		}

		// mouseup wird hier verarbeitet.
		protected override void OnMouseUp(MouseEventArgs e)
		{
			// The editors are hidden on every mouse up, before any check. If the view is not
			// Details with FullRowSelect, the double-click flag stays set for a later mouse up.
			try {
				// combo/textbox verbergen falls sie noch sichtbar sind.
				m_textBox.Visible = m_combo.Visible = false;

				// nur eine Verarbeitung bei Performen des doubleClicks machen.
				if (!m_mouseDown)
					return;

				// Nur arbeiten falls FullRowSelect aktiviert ist und die Listview im Detail-Mode ist.
				if (!FullRowSelect || View != View.Details)
					return;

				// Merker zurücksetzen.
				m_mouseDown = false;

				// Ermitteln des Subitem-Rechtecks.
				RECT rect = GetSubItemRect(new Point(e.X, e.Y));

				// Ermitteln ob ein gültiges Subitem ermittelt wurde.
				if (m_row != -1 && m_col != -1)
				{
					// Ermitteln ob sich ein Eintrag für dieses ListViewItem in der HashTable befindet.
					SubItem cell = GetKey(new SubItem(m_row, m_col));
					if (cell != null)
					{

						// gemeinsame Variablen.
						Size sz = new Size(Columns[m_col].Width, Items[m_row].Bounds.Height);
						// Column 0 was never queried, so its editor starts at x = 0.
						Point loc = (m_col == 0) ? new Point(0, rect.top) :	new Point(rect.left, rect.top);

						// Fehlende Subitems ergänzen.
						ValidateAndAddSubItems();

						// Wurde eine ComboBox definiert?
						if (m_customCells[cell] == null)
							ShowTextBox(loc, sz);
						else ShowComboBox(loc, sz, (StringCollection)m_customCells[cell]);
					}
				}
			} catch (Exception ex) {
				Trace.WriteLine(ex.ToString());
			}
		}

		// ueberprüfen ob alle subitems (col/row) vorhanden sind falls letztes change diese noch nicht angelegt hat.
		private void ValidateAndAddSubItems()
		{
			try {
				// This runs only when AddSubItem was set. Otherwise a row with too few subitems
				// makes Show* hit ArgumentOutOfRangeException, which is swallowed, so no editor
				// appears.
				while (Items[m_row].SubItems.Count < Columns.Count && m_addSubItem)
					Items[m_row].SubItems.Add("");
			} catch (Exception e) {
				Trace.WriteLine(e.ToString());
			}
		}

		// ermittelt die max.notwendige Breite des Dropdowns.
		private int GetDropDownWidth(StringCollection data)
		{
			// sind keine Daten vorhanden?
			if (data.Count == 0)
				return m_combo.Width;

			// den ersten Eintrag als maximale Breite setzen.
			string sMax = data[0];

			// nachsehen ob es einen längeren Wert in der Row/Collection gibt.
			foreach(string s in data)
			{
				// The longest string is chosen by character count, not by measured width. On a
				// tie, the first one wins.
				if (sMax.Length < s.Length)
					sMax = s;
			}

			// länge berechnen.
			using (Graphics graphics = this.CreateGraphics( ))
				return (int)(graphics.MeasureString( sMax , this.Font ).Width);
		}

		// Ueberprüfung ob es einen Eintrag für die angegebene Row/Col gibt.
		private SubItem GetKey(SubItem cell)
		{
			// HashTable durchqueren und nach dem gewüschten Eintrag (inkl. Basis-Eintraege -1/x oder x/-1).
			SubItem basis = null;
			try{
				// A row or col of -1 acts as a wildcard. For example, key (-1,2) matches any row
				// in column 2, and (-1,-1) matches every cell. An exact match returns at once.
				// Among wildcard matches, the last one met in Hashtable enumeration order wins,
				// and that order is unspecified.
				foreach (SubItem key in m_customCells.Keys)			
				{		
					if (key.m_row == cell.m_row && key.m_col == cell.m_col)
						return key;
					else if (key.m_row == -1 && key.m_col == cell.m_col)
						basis = key;
					else if (key.m_row == cell.m_row && key.m_col == -1)
						basis = key;
					else if (key.m_row == -1 && key.m_col == -1)
						basis = key;
				}
			} catch (Exception e) {
				Trace.WriteLine(e.ToString());
			}
			return basis;
		}

		// mousedown wird hier verarbeitet.
		protected override void OnMouseDown(MouseEventArgs e)
		{	
			try {
				// Nur die Message verarbeiten die auch wirklich einen DoubleClick darstellt.
				if (e.Clicks != 2)
					return;

				// Doppelklick fuer OnMouseUp merken.
				m_mouseDown = true;

				// TextBox und ComboBox verbergen.
				m_textBox.Hide();
				m_combo.Hide();
			} catch (Exception e2) {
				Trace.WriteLine(e2.ToString());
			}
		}

		// TextBox hat den Focus verloren.
		private void textBox_Leave(object sender, System.EventArgs e)
		{		
			try {
				if (m_row != -1 && m_col != -1 && !m_bCancel) {
					// Wert der TextBox in das ListViewItem schreiben und ein Event weiterreichen.
					Items[m_row].SubItems[m_col].Text = m_textBox.Text;
					m_textBox.Hide();

					// virtuellen EventHandler ausführen.
					OnTextChanged();
				}			
				// The cancel flag is always cleared, so Escape discards only the edit in progress.
				m_bCancel = false;
			} catch (Exception ex) {
				Trace.WriteLine(ex.ToString());
			}
		}

		// Einen KEY-Press-Event abfangen und je nach gedrückten Key den edit-Modus abbrechen.
		private void textBox_KeyPress(object sender, KeyPressEventArgs e)
		{		
			if (e.KeyChar == (char)Keys.Escape || e.KeyChar == (char)Keys.Enter)
			{
				if (e.KeyChar == (char)Keys.Escape)
					m_bCancel = true;
				else m_bCancel = false;	
				
				// In jedemfall das Editieren beenden.
				m_textBox.Hide();
				// Fokus zurueck auf die Liste: textBox_Leave uebernimmt den Wert sofort (Mono meldet kein Leave fuer ein verborgenes Steuerelement).
				Focus();
			}
		}

		// Auswahl der ComboBox in die Zelle übernehmen.
		private void combo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try {
				if (m_row != -1 && m_col != -1) {
					Items[m_row].SubItems[m_col].Text = m_combo.Text;
					// The combo stays open after a selection unless HideComboAfterSelChange was
					// set.
					m_combo.Visible = !m_hideComboAfterSelChange;

					// virtuellen EventHandler ausführen.
					OnTextChanged();
				}	
			} catch(Exception ex) { 
				Trace.WriteLine(ex.ToString());
			}
		}

		// Event-Ausloeser von TextChanged.
		protected virtual void OnTextChanged()
		{
			// Eventhandler ausloesen falls Listener existieren.
			if (CellChanged != null)
				CellChanged();
		}
 
	}
}
