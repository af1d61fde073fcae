/*
 * Exposes the ArCalc interface texts as static properties, each a call to TrtMsg.Get with a key of
 * the form group#number#German text. The properties are expression-bodied, so the lookup runs on
 * every read and nothing is cached here. Texts containing {0}, {1} or {2} are format patterns, and
 * callers must pass as many arguments as there are placeholders.
 */
using CutilDotNet.Translation;

namespace ArCalcDotNetDll
{
    /// <summary>
    /// Texte von ArCalc, übersetzt durch TrtMsg
    /// </summary>
    public static class ArCalcTexte
    {
        public static string IDS_ATTRIBUT => TrtMsg.Get("BIM#200#Attribut");
        public static string IDS_DEL_ALL_ZUORDNUNG_FRAGE => TrtMsg.Get("BIM#201#Sollen alle Zuordnungen gelöscht werden?");
        public static string IDS_DEL_ELEMENT_FRAGE => TrtMsg.Get("BIM#202#Soll das Kostenelement {0} gelöscht werden?");
        public static string IDS_DEL_ZUORDNUNG_FRAGE => TrtMsg.Get("BIM#203#Sollen die Zuordnungen gelöscht werden?");
        public static string IDS_ELEMENT_HAS_OBJECTS => TrtMsg.Get("BIM#204#Dem Kostenelement {0} sind CAD-Objekte zugeordnet.");
        public static string IDS_ERROR => TrtMsg.Get("BIM#205#Fehler");
        /// <summary>
        /// Ends with a colon and a space, so the file name is appended after it.
        /// </summary>
        public static string IDS_ERROR_COULD_NOT_READ_FILE => TrtMsg.Get("BIM#206#Die Datei konnte nicht gelesen werden: ");
        /// <summary>
        /// Ends with a space so that further error text can follow.
        /// </summary>
        public static string IDS_ERROR_IMPORT => TrtMsg.Get("BIM#207#Beim Import sind Fehler aufgetreten. ");
        public static string IDS_ERROR_IN_CONDITION => TrtMsg.Get("BIM#208#Fehler in der Bedingung");
        public static string IDS_ERROR_IN_FORMULA => TrtMsg.Get("BIM#209#Fehler in der Formel");
        public static string IDS_ERROR_NAME_EXISTS => TrtMsg.Get("BIM#210#Der Name '{0}' ist schon vorhanden.");
        public static string IDS_ERROR_NO_SELECTION => TrtMsg.Get("BIM#211#Es ist nichts ausgewählt.");
        public static string IDS_FOR => TrtMsg.Get("BIM#212#für");
        public static string IDS_IMPORT_FIELD_MISSING => TrtMsg.Get("BIM#213#Feld {0} fehlt");
        /// <summary>
        /// Two arguments: the file name first, then the version.
        /// </summary>
        public static string IDS_IMPORT_FILE => TrtMsg.Get("BIM#214#Datei {0}, DBVersion {1}");
        /// <summary>
        /// Three arguments, with two leading spaces that indent the line in the output.
        /// </summary>
        public static string IDS_IMPORT_LINE_ERROR => TrtMsg.Get("BIM#215#  Zeile {0} nicht gelesen: {1} ({2})");
        /// <summary>
        /// Two arguments: the version of the master data, then that of the database.
        /// </summary>
        public static string IDS_IMPORT_NOT_POSSIBLE => TrtMsg.Get("BIM#216#Stammdaten der Version {0} lassen sich nicht in die Datenbank der Version {1} importieren.");
        public static string IDS_IMPORT_ROWS_READ => TrtMsg.Get("BIM#217#[{0}]: {1} Zeilen gelesen");
        public static string IDS_IMPORT_STAMM_WHAT => TrtMsg.Get("BIM#218#Was soll importiert werden?");
        /// <summary>
        /// Uses number 43, outside the 200 to 238 run of the other import texts.
        /// </summary>
        public static string IDS_IMPORT_SUCCESS => TrtMsg.Get("BIM#43#Import erfolgreich abgeschlossen.");
        public static string IDS_IMPORT_UNKNOWN => TrtMsg.Get("BIM#219#unbekannt: {0}");
        public static string IDS_IMPORT_UNKNOWN_NAME => TrtMsg.Get("BIM#220#unbekanntes Kostenelement, Objektart, Wertart oder Gewerk");
        public static string IDS_KOSTENELEMENT => TrtMsg.Get("BIM#221#Kostenelemente");
        /// <summary>
        /// Same key as IDS_KOSTENELEMENT, so both return the same text.
        /// </summary>
        public static string IDS_KOSTENELEMENTE => TrtMsg.Get("BIM#221#Kostenelemente");
        public static string IDS_MSGBOX_TITEL_FRAGE => TrtMsg.Get("BIM#222#Frage");
        public static string IDS_NEW_ELEMENT => TrtMsg.Get("BIM#223#Neues Kostenelement unter {0}");
        public static string IDS_NOT_IN_DB => TrtMsg.Get("BIM#224#Nicht in der Datenbank: {0}");
        public static string IDS_ALL_IN_DB => TrtMsg.Get("BIM#225#Alle Objekte der Zeichnung sind in der Datenbank.");
        public static string IDS_NO_TEXTS => TrtMsg.Get("BIM#226#Zur Elementart {0} gibt es keine NPK-Texte.");
        public static string IDS_OBERBEGRIFF => TrtMsg.Get("BIM#227#Oberbegriff");
        /// <summary>
        /// One argument: the price text that is not a number.
        /// </summary>
        public static string IDS_PREIS_NO_NUMBER => TrtMsg.Get("BIM#228#Der Preis '{0}' ist keine Zahl.");
        public static string IDS_PREISLISTE => TrtMsg.Get("BIM#229#Preisliste");
        /// <summary>
        /// Uses number 71, outside the run of the neighbouring texts.
        /// </summary>
        public static string IDS_REGELN => TrtMsg.Get("BIM#71#Regeln");
        public static string IDS_REPORT_SYNONYME => TrtMsg.Get("BIM#230#Materialien: Oberbegriffe und Synonyme");
        /// <summary>
        /// One argument: the required catalogue level.
        /// </summary>
        public static string IDS_SELECT_ELEMENT => TrtMsg.Get("BIM#231#Bitte wählen Sie ein Kostenelement der Ebene {0}.");
        /// <summary>
        /// Two arguments, master data version first and database version second, in a yes/no
        /// question.
        /// </summary>
        public static string IDS_SHALL_IMPORT_BE_STARTED => TrtMsg.Get("BIM#232#Die Stammdaten haben die Version {0}, die Datenbank {1}. Soll der Import gestartet werden?");
        /// <summary>
        /// A file dialog filter made of label and pattern pairs separated by vertical bars.
        /// </summary>
        public static string IDS_STAMM_FILE_FILTER => TrtMsg.Get("BIM#233#Stammdaten (*.txt)|*.txt|Alle Dateien (*.*)|*.*");
        public static string IDS_SUMME => TrtMsg.Get("BIM#234#Summe");
        public static string IDS_SYN_FOR => TrtMsg.Get("BIM#235#Synonym für");
        public static string IDS_SYNONYM => TrtMsg.Get("BIM#236#Synonym");
        public static string IDS_SYNONYME => TrtMsg.Get("BIM#237#Synonyme");
        public static string IDS_TEXTE => TrtMsg.Get("BIM#238#NPK-Texte");
    }
}
