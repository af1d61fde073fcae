/*
 * Imports master data from a tab-separated text file, section by section. Import reads the file
 * once into rows grouped by section header. It then hands each registered DataImportBase the rows
 * of its own section, in the order the handlers were added: DeleteOld first when the section
 * exists and Replace is set, then ImportRow for each row, then Finish. A failing row is written to
 * Info with its file line number and sets HasError, but it does not stop the import. Subclasses
 * either turn rows into lookup groups, cost rules and texts or store them unparsed in stamm_data.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using ArCalcCost;
using ArCalcDotNetDll;
using DbInterfaceDotNet;

namespace ArCalcCad.Util
{
    /// <summary>
    /// Import der Stammdaten aus einer Textdatei (UTF-8): Zeile 1 Titel, Zeile 2 "DBVersion: x.y",
    /// dann Abschnitte [Name] mit Zeilen, deren Felder durch Tabulatoren getrennt sind
    /// </summary>
    public class DataImport
    {
        private readonly string m_fileName;
        /// <summary>
        /// Only appears in the first line of Info.
        /// </summary>
        private readonly double m_version;
        private readonly List<DataImportBase> m_imports = new List<DataImportBase>();
        private readonly StringBuilder m_info = new StringBuilder();

        public DataImport(string fileName, double version)
        {
            m_fileName = fileName;
            m_version = version;
        }

        public string Info
        {
            get { return m_info.ToString(); }
        }

        public bool HasError { get; private set; }

        public void AddDataImport(DataImportBase dataImport)
        {
            m_imports.Add(dataImport);
        }

        public void Import()
        {
            // Section names match case-insensitively, so [material] feeds the Material handler.
            // Each value pairs a 1-based file line number with the raw line.
            Dictionary<string, List<KeyValuePair<int, string>>> sections = new Dictionary<string, List<KeyValuePair<int, string>>>(StringComparer.OrdinalIgnoreCase);
            List<KeyValuePair<int, string>> rows = null;
            string[] lines = File.ReadAllLines(m_fileName, Encoding.UTF8);
            for (int i = 2; i < lines.Length; i++)
            {
                string line = lines[i].TrimEnd('\r');
                // Only a line that is exactly [Name], with nothing before or after the brackets,
                // counts as a header. A repeated header starts a fresh list that replaces the
                // earlier rows of that name. Blank lines are skipped.
                if (line.StartsWith("[") && line.EndsWith("]"))
                    sections[line.Substring(1, line.Length - 2)] = rows = new List<KeyValuePair<int, string>>();
                else if (rows != null && line.Trim().Length > 0)
                    rows.Add(new KeyValuePair<int, string>(i + 1, line));
            }

            m_info.AppendLine(string.Format(ArCalcTexte.IDS_IMPORT_FILE, Path.GetFileName(m_fileName), m_version.ToString(CultureInfo.InvariantCulture)));
            foreach (DataImportBase dataImport in m_imports)
            {
                // A section missing from the file imports nothing and leaves old data in place,
                // even with Replace set; Finish still runs.
                if (!sections.TryGetValue(dataImport.Section, out rows))
                    rows = new List<KeyValuePair<int, string>>();
                else if (dataImport.Replace)
                    dataImport.DeleteOld();
                int read = 0;
                StringBuilder errors = new StringBuilder();
                foreach (KeyValuePair<int, string> row in rows)
                {
                    try
                    {
                        // Fields are split on tabs without trimming; the Field helper trims them.
                        dataImport.ImportRow(row.Value.Split('\t'));
                        read++;
                    }
                    catch (Exception ex)
                    {
                        // Any exception marks a bad row: it is not counted in read, and its text
                        // goes into the error block with tabs shown as spaces. The next row is
                        // then tried.
                        HasError = true;
                        errors.AppendLine(string.Format(ArCalcTexte.IDS_IMPORT_LINE_ERROR, row.Key, row.Value.Replace('\t', ' '), ex.Message));
                    }
                }
                m_info.AppendLine(string.Format(ArCalcTexte.IDS_IMPORT_ROWS_READ, dataImport.Section, read));
                // The errors of a section follow its row-count line in Info.
                m_info.Append(errors);
                dataImport.Finish();
            }
        }
    }

    /// <summary>
    /// Import eines Abschnitts; replace: die alten Daten dieser Art gehen zuerst
    /// </summary>
    public abstract class DataImportBase
    {
        protected DataImportBase(string section, bool replace)
        {
            Section = section;
            Replace = replace;
        }

        public string Section { get; private set; }

        public bool Replace { get; private set; }

        /// <summary>
        /// Import calls this before the section's first row, and only when the section is in the
        /// file and Replace is true.
        /// </summary>
        public abstract void DeleteOld();

        /// <summary>
        /// liest eine Zeile; eine Ausnahme meldet sie als fehlerhaft
        /// </summary>
        public abstract void ImportRow(string[] fields);

        /// <summary>
        /// Runs after the section's last row, also when the file lacks the section.
        /// </summary>
        public virtual void Finish()
        {
        }

        /// <summary>
        /// Returns the trimmed field or throws FormatException with the 1-based field number, so
        /// asking for index 3 of a three-field row reports field 4. Blank fields count as missing.
        /// </summary>
        protected static string Field(string[] fields, int index)
        {
            if (index >= fields.Length || fields[index].Trim().Length == 0)
                throw new FormatException(string.Format(ArCalcTexte.IDS_IMPORT_FIELD_MISSING, index + 1));
            return fields[index].Trim();
        }

        protected static int Number(string[] fields, int index)
        {
            // Parses with the invariant culture; a non-integer or out-of-range value throws, and
            // Import reports it as a bad row.
            return int.Parse(Field(fields, index), CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// [Material]: Attribut, Oberbegriff, Synonyme
    /// </summary>
    public class DataImportMaterial : DataImportBase
    {
        public DataImportMaterial(bool replace) : base("Material", replace) { }

        public override void DeleteOld()
        {
            // Removes every subst_value row of the current norm, then reloads CadSubstValueBroker
            // before the first row is looked up.
            DB.Get().Execute("DELETE FROM subst_value WHERE norm_id = @p0", DB.Get().Norm.Id);
            CadSubstValueBroker.Load();
        }

        public override void ImportRow(string[] fields)
        {
            // Field 0 is an attribute name; an unknown name throws with the untrimmed field text.
            CadAttributeIdMod attr = CadObjectKindBroker.GetAttributeIdByName(Field(fields, 0));
            if (attr == null)
                throw new FormatException(string.Format(ArCalcTexte.IDS_IMPORT_UNKNOWN, fields[0]));
            string name = Field(fields, 1);
            // An existing group with this name and attribute is reused, so a row can add synonyms
            // to a group made by an earlier row.
            CadSubstValueMod group = CadSubstValueBroker.GetSubstValueByDescAndAttrId(name, attr.Id)
                ?? CadSubstValueBroker.CreateSubstValue(name, attr.Id, false, -1);
            // Fields from index 2 on are synonyms; blank ones, and ones the group already finds
            // through GetSynonymByDesc, are skipped.
            for (int i = 2; i < fields.Length; i++)
                if (fields[i].Trim().Length > 0 && group.GetSynonymByDesc(fields[i].Trim()) == null)
                    CadSubstValueBroker.CreateSubstValue(fields[i].Trim(), attr.Id, true, group.Id);
        }
    }

    /// <summary>
    /// Abschnitte, die nur gespeichert werden: Zeilen aus Schlüssel und Werten in der Tabelle stamm_data
    /// </summary>
    public abstract class DataImportStammData : DataImportBase
    {
        /// <summary>
        /// Per-handler row counter starting at 0. The pre-increment gives the first stored row
        /// number 1, and it is bumped only after both Field checks pass.
        /// </summary>
        private int m_lineNo;

        protected DataImportStammData(string section, bool replace) : base(section, replace) { }

        public override void DeleteOld()
        {
            // Deletes only this handler's section of the current norm, so the other sections in
            // stamm_data stay.
            DB.Get().Execute("DELETE FROM stamm_data WHERE norm_id = @p0 AND section = @p1", DB.Get().Norm.Id, Section);
        }

        public override void ImportRow(string[] fields)
        {
            // These two calls only check that the first two fields are present; the stored data is
            // the whole row rejoined with tabs, untrimmed.
            Field(fields, 0);
            Field(fields, 1);
            DB.Get().Execute("INSERT INTO stamm_data (norm_id, section, line_no, data) VALUES (@p0, @p1, @p2, @p3)",
                DB.Get().Norm.Id, Section, ++m_lineNo, string.Join("\t", fields));
        }
    }

    public class DataImportRulePartition : DataImportStammData
    {
        public DataImportRulePartition(bool replace) : base("Schichtarten", replace) { }
    }

    public class DataImportRuleObjectType : DataImportStammData
    {
        public DataImportRuleObjectType(bool replace) : base("Objektarten", replace) { }
    }

    public class DataImportRulePlasterThickness : DataImportStammData
    {
        public DataImportRulePlasterThickness(bool replace) : base("Wandbelagsdicke", replace) { }
    }

    /// <summary>
    /// The option, INI and colour handlers always pass replace as true, so their stored rows go
    /// whenever the file has that section.
    /// </summary>
    public class DataImportOption : DataImportStammData
    {
        public DataImportOption() : base("Optionen", true) { }
    }

    public class DataImportINI : DataImportStammData
    {
        public DataImportINI() : base("INI", true) { }
    }

    public class DataImportColor : DataImportStammData
    {
        public DataImportColor() : base("Farben", true) { }
    }

    /// <summary>
    /// [Regeln]: Kostenelement, Objektart, Wertart, Formel, Bedingung (Anzeigeform), Gewerk, Priorität
    /// </summary>
    public class DataImportCostAssigns : DataImportBase
    {
        public DataImportCostAssigns() : base("Regeln", true) { }

        public override void DeleteOld()
        {
            DB.Get().Execute("DELETE FROM cost_assign WHERE norm_id = @p0", DB.Get().Norm.Id);
        }

        public override void ImportRow(string[] fields)
        {
            // All lookups run before the null check; Field throws first if any of the first four
            // fields is blank.
            CostElementMod costElement = CostElementBroker.GetCostElementByName(Field(fields, 0));
            CadObjectKindMod kind = CadObjectKindBroker.GetObjectKindByName(Field(fields, 1));
            CadValueKindMod valueKind = CadValueKindBroker.GetValueKindByName(Field(fields, 2));
            string formula = ArCalcExpression.StringToDBFormel(Field(fields, 3), kind);
            // The condition is optional and becomes empty when the fifth field is absent.
            string condition = ArCalcExpression.StringToDBFormel(fields.Length > 4 ? fields[4] : "", kind);
            // Without a craft name, the craft with id 0 is used.
            CadCraftMod craft = fields.Length > 5 && fields[5].Trim().Length > 0 ? CadCraftBroker.GetCraftByName(fields[5].Trim()) : CadCraftBroker.GetCraftById(0);
            // The value kind must also be one that the object kind lists in ValueKinds.
            if (costElement == null || kind == null || valueKind == null || !kind.ValueKinds.ContainsKey(valueKind.Id) || craft == null)
                throw new FormatException(ArCalcTexte.IDS_IMPORT_UNKNOWN_NAME);
            if (string.IsNullOrEmpty(formula) || condition == null)
                throw new FormatException(ArCalcTexte.IDS_ERROR_IN_FORMULA);
            // Priority is 0 when the seventh field is absent or blank; otherwise Number parses it.
            CostAssignBroker.InsertCostAssign(new CostAssignMod
            {
                CostName = costElement.Name,
                ObjectKindId = kind.Id,
                ValueKindId = valueKind.Id,
                Formula = formula,
                Conditions = condition,
                CraftId = craft.Id,
                Prio = fields.Length > 6 && fields[6].Trim().Length > 0 ? Number(fields, 6) : 0
            });
        }

        public override void Finish()
        {
            // Rebuilds each element's rule list from the stored rules once the section is done.
            CostElementBroker.LoadCostAssigns();
        }
    }

    /// <summary>
    /// [Texte]: NPK-Hauptposition, Unterposition, Kapitel, Einheit, Text ("\n" trennt die Zeilen)
    /// </summary>
    public class DataImportText : DataImportBase
    {
        public DataImportText() : base("Texte", true) { }

        public override void DeleteOld()
        {
            DB.Get().Execute("DELETE FROM npk_text WHERE norm_id = @p0", DB.Get().Norm.Id);
        }

        public override void ImportRow(string[] fields)
        {
            // Needs five fields, the first three of them integers. The two characters backslash
            // and n in the text become a line break, so a\nb is stored as two lines.
            DB.Get().Execute("INSERT INTO npk_text (norm_id, haupt, unter, npk_kap, einheit, text) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                DB.Get().Norm.Id, Number(fields, 0), Number(fields, 1), Number(fields, 2), Field(fields, 3), Field(fields, 4).Replace("\\n", "\n"));
        }
    }
}
