/*
 * Builds Excel workbooks for named reports and keeps the list of reports on offer. Each
 * ExcelReport holds an id, two descriptions and a fill callback. CreateExcel makes a one-sheet
 * workbook, puts the title into cell A1 and lets the callback write the rest, then fits the column
 * widths, saves and optionally opens the file. ArCalcCadReports holds the report list, and
 * Initialize must create it before GetList is called.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using ArCalcDotNetDll;

namespace ArCalcCad
{
    /// <summary>
    /// Auswertung als Excel-Datei
    /// </summary>
    public class ExcelReport
    {
        /// <summary>
        /// Callback that writes the report body into the sheet; it runs after the title is set and
        /// before the columns are sized.
        /// </summary>
        private readonly Action<IXLWorksheet> m_fill;

        public ExcelReport(string reportId, string description, string shortDescription, Action<IXLWorksheet> fill)
        {
            ReportId = reportId;
            Description = description;
            ShortDescription = shortDescription;
            m_fill = fill;
            Valid = true;
        }

        public string ReportId { get; private set; }
        public string Description { get; private set; }
        public string ShortDescription { get; private set; }
        public bool Valid { get; set; }
        public bool UseShortDescription { get; set; }

        public override string ToString()
        {
            return UseShortDescription ? ShortDescription : Description;
        }

        /// <summary>
        /// schreibt die Auswertung; ohne Dateinamen als ReportId.xlsx in den Temp-Ordner, ohne Titel mit der Beschreibung
        /// </summary>
        public string CreateExcel(string fileName, string title, bool openFile)
        {
            // With no file name the report goes to the temp folder under its id, e.g. id Synonyme
            // gives Synonyme.xlsx there.
            if (string.IsNullOrEmpty(fileName))
                fileName = Path.Combine(Path.GetTempPath(), ReportId + ".xlsx");
            using (XLWorkbook workbook = new XLWorkbook())
            {
                IXLWorksheet sheet = workbook.Worksheets.Add(ReportId);
                // Only a null title falls back to Description; an empty string is written as it
                // is.
                sheet.Cell(1, 1).Value = title ?? Description;
                sheet.Cell(1, 1).Style.Font.Bold = true;
                m_fill(sheet);
                // Sizing runs after the fill so the widths match everything the callback wrote.
                sheet.Columns().AdjustToContents();
                workbook.SaveAs(fileName);
            }
            if (openFile)
                Process.Start(fileName);
            return fileName;
        }
    }

    public class ArCalcCadReports
    {
        protected List<ExcelReport> m_reports;

        public virtual void Initialize()
        {
            // Builds the list only on the first call; later calls keep the same report objects.
            if (m_reports == null)
                m_reports = new List<ExcelReport> { new ExcelReport("Synonyme", ArCalcTexte.IDS_REPORT_SYNONYME, ArCalcTexte.IDS_SYNONYME, FillSynonyme) };
        }

        public List<ExcelReport> GetList(bool useShortDescription)
        {
            // m_reports is null until Initialize has run. The flag is set on the shared report
            // objects, so it also changes what ToString shows for lists handed out earlier.
            foreach (ExcelReport report in m_reports)
                report.UseShortDescription = useShortDescription;
            return m_reports;
        }

        /// <summary>
        /// Oberbegriffe und ihre Synonyme je Attribut
        /// </summary>
        private static void FillSynonyme(IXLWorksheet sheet)
        {
            // The body starts at row 3: row 1 holds the title from CreateExcel and row 2 stays
            // empty.
            int row = 3;
            sheet.Cell(row, 1).Value = ArCalcTexte.IDS_ATTRIBUT;
            sheet.Cell(row, 2).Value = ArCalcTexte.IDS_OBERBEGRIFF;
            sheet.Cell(row, 3).Value = ArCalcTexte.IDS_SYNONYM;
            sheet.Row(row).Style.Font.Bold = true;
            List<CadSubstValueMod> groups = CadSubstValueBroker.SubstValues.Values.OrderBy(g => g.AttrId).ThenBy(g => g.Value, StringComparer.CurrentCultureIgnoreCase).ToList();
            foreach (CadSubstValueMod group in groups)
            {
                CadAttributeIdMod attr;
                string attrName = CadObjectKindBroker.AttributeIds.TryGetValue(group.AttrId, out attr) ? attr.Name : group.AttrId.ToString();
                List<string> synonyms = group.Subst.Values.Select(s => s.Value).OrderBy(s => s, StringComparer.CurrentCultureIgnoreCase).ToList();
                // A group without synonyms still gets one row, with an empty third column.
                if (synonyms.Count == 0)
                    synonyms.Add("");
                foreach (string synonym in synonyms)
                {
                    row++;
                    sheet.Cell(row, 1).Value = attrName;
                    sheet.Cell(row, 2).Value = group.Value;
                    sheet.Cell(row, 3).Value = synonym;
                }
            }
        }
    }
}
