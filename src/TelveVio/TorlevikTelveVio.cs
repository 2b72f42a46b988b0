/*
 * Turns an Excel workbook, an XML file or a delimited text file into a DataTable and pairs it with
 * an error message in ImporterResults. The Importer.Import overloads fill in defaults and funnel
 * into one method that checks the arguments and picks ImportExcel, ImportXml or
 * ImportDelimitedText by format. For Excel, ExcelHelper loads the workbook and chooses the sheet,
 * asking the user through a dialog found by reflection when there are several. It builds uppercase
 * string columns from the header row and extracts the first data row once to learn each column's
 * value type. It then builds the final table with those types and extracts all rows. Numeric cells
 * become decimal, and text lines are split on the delimiter, with quoted literals allowed to span
 * lines.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using MercatorApi;
using GemBox.Spreadsheet;
using MercatorController;

namespace TelveVio;

/// <summary>
/// Keeps per-call state in dico_mapping, so an instance should serve one FileToDataTable call at a
/// time; ImportExcel creates a new one for each import.
/// </summary>
internal class ExcelHelper
{
	private const string licence = "GEMBOX-LICENSE-KEY";

	/// <summary>
	/// Maps column name to the type guessed from the first data row. It is filled by
	/// ws_ExtractDataEventRow0 and set back to null once the final columns are chosen.
	/// </summary>
	internal Dictionary<string, Type> dico_mapping = null;

	/// <summary>
	/// Gives an error result with a null table for a missing file, an empty workbook, an
	/// out-of-range sheet, too few rows or a repeated header. It returns null itself when the user
	/// cancels the sheet choice or the first header cell holds no text. numWorksheet is zero-based,
	/// and -1 means use the only sheet or ask.
	/// </summary>
	internal ImporterResults FileToDataTable(string fileName, bool is2003, int numWorksheet, bool emptyWorkSheet = false)
	{
		if (!File.Exists(fileName))
			return new ImporterResults(Api.Iif_langue(Api.ApiLangue, "File not found !", "Bestand niet gevonden !", "Fichier non trouvé !"),
																null);

		// Load worksheet 
		SpreadsheetInfo.SetLicense(licence);
		var ef = new ExcelFile();
		if (is2003)
			ef.LoadXls(fileName);
		else
			ef.LoadXlsx(fileName, XlsxOptions.None);
		if (ef.Worksheets.Count == 0)
			return new ImporterResults(Api.Iif_langue(Api.ApiLangue, "No worksheet in the Excel file !", "Geen worksheet in het Excel bestand !", "Pas de feuille dans le fichier Excel !"), null);
		ExcelWorksheet ws;

		// Get worksheet 
		if (numWorksheet > -1)
		{
			// Worksheet specified 
			if (numWorksheet > ef.Worksheets.Count - 1)
				return new ImporterResults(string.Format(Api.Iif_langue(Api.ApiLangue, "Worksheet {0} not found in the Excel file !", "Worksheet {0} niet gevonden in het Excel bestand !", "Feuille {0} non trouvée dans le fichier Excel !"), numWorksheet),
																		null);
			// With 3 sheets, 2 is the highest accepted numWorksheet; 3 fails the check above.
			ws = ef.Worksheets[numWorksheet];
		}
		else if (ef.Worksheets.Count == 1)
		{
			// Unique worksheet 
			ws = ef.Worksheets[0];
		}
		else
		{
			// Worksheet not specified and there is more than 1, ask to user 
			int sel = -1;
			// The dialog is looked up by name at run time. If the assembly, type or method is
			// absent, sel stays -1 and the first sheet is used.
			var type = Globals.mercatorUiAssembly?.GetType("MercatorUi.Dialogs");
			if (type != null)
			{
				// Only a public static AskWorksheet that takes a string array of sheet names
				// matches.
				var method = type.GetMethod("AskWorksheet", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public, null, System.Reflection.CallingConventions.Any, new Type[] { typeof(string[]) }, null);
				if (method != null)
				{
					// A negative answer ends the import with null rather than an error result, so
					// callers must handle both.
					sel = (int)method.Invoke(null, new object[] { ef.Worksheets.Select(p => p.Name).ToArray() });
					if (sel < 0) return null;
				}
			}
			if (sel == -1)
				ws = ef.Worksheets[0];
			else
				ws = ef.Worksheets[sel];
		}

		// Check valid line 
		if (!emptyWorkSheet && ws.Rows.Count < 2) // Only header or spaces 
			return new ImporterResults(Api.Iif_langue(Api.ApiLangue, "No row in the Excel worksheet !", "Geen lijn in het Excel bestand !", "Aucune ligne dans le fichier Excel !"), null);

		// Row 1 contain columns name 
		var dt = new DataTable();
		var index = 0;
		// Headers are read left to right and stop at the first blank or non-text cell, so columns
		// after a gap are not imported.
		foreach (ExcelCell cell in ws.Rows[0].Cells)
		{
			// Read until empty cell  
			if (cell.Value is string && cell.Value.ToString() != "")
			{
				// Names are end-trimmed and uppercased before the check, so "Code" and "CODE "
				// collide. The message shows the name uppercased but untrimmed.
				if (dt.Columns.Contains(cell.Value.ToString().TrimEnd().ToUpper()))
					return new ImporterResults(Api.Iif_langue(Api.ApiLangue, "Column in not unique : ", "Kolom is niet uniek : ", "Colonne non unique : ") + cell.Value.ToString().ToUpper() + " !", null);
				dt.Columns.Add(cell.Value.ToString().TrimEnd().ToUpper(), typeof(string));
			}
			else
				break;
			index++;
		}

		// A first header cell with no text gives null, not an error result.
		if (dt.Columns.Count == 0)
			return null;
		// Extract columns 
		dico_mapping = [];
		// Extracts only worksheet row 1, the first row under the header, into the all-string
		// table, while the handler records a type for each cell it is raised for. The handler is
		// detached right after, so the second extraction does not add to dico_mapping.
		ws.ExtractDataEvent += ws_ExtractDataEventRow0;
		ws.ExtractToDataTable(dt, 1, ExtractDataOptions.StopAtFirstEmptyRow, ws.Rows[1], ws.Columns[0]);
		ws.ExtractDataEvent -= ws_ExtractDataEventRow0;

		var dt2 = new DataTable(ws.Name ?? "");

		foreach (DataColumn column in dt.Columns)
		{
			// Columns the handler never recorded stay string.
			if (dico_mapping.ContainsKey(column.ColumnName))
            {
                // Guess type and check if every cell is of this type 
                var index2 = Api.DataTableColumnIndex(dt, column.ColumnName);
                var allTypeOk = false;
                // Compares rows from index 2 on with the type learned from row 1, with numeric
                // types folded to decimal and empty cells ignored. For example, 12 in row 1 and
                // "n/a" in row 5 make the column string, while a column holding only numbers
                // becomes decimal.
                for (var row = 2; row < ws.Rows.Count; row++)
                {
                    var cell = ws.Cells[row, index2];
                    if (cell.Value != null && targetType(cell.Value.GetType()) != dico_mapping[column.ColumnName])
                    {
                        // Set on the first cell whose type differs, which makes the column fall
                        // back to string.
                        allTypeOk = true;
                        break;
                    }
                }
                if (allTypeOk)
                    dt2.Columns.Add(column.ColumnName, typeof(string));
                else
                    dt2.Columns.Add(column.ColumnName, dico_mapping[column.ColumnName]);
            }
            else
            {
                dt2.Columns.Add(column.ColumnName, typeof(string));
            }
        }
        dt = null;
        dico_mapping = null;

        // Extract rows 
        ws.ExtractDataEvent += ws_ExtractDataEventAllRows;
        // Extracts every row below the header, starting at row 1 and column 0, into the typed
        // table, stopping at the first empty row.
        ws.ExtractToDataTable(dt2, ws.Rows.Count - 1, ExtractDataOptions.StopAtFirstEmptyRow, ws.Rows[1], ws.Columns[0]);
        ws.ExtractDataEvent -= ws_ExtractDataEventAllRows;

        return new ImporterResults("", dt2);
	}

	/// <summary>
	/// Folds every numeric type to decimal, so int and double cells in one column count as the same
	/// type; other types pass through unchanged.
	/// </summary>
	private Type targetType(Type type)
	{
		if (Api.TypeIsNumeric(type))
			return typeof(decimal);
		else
			return type;
	}

	private void ws_ExtractDataEventRow0(object sender, ExtractDataDelegateEventArgs e)
	{
		// Add would throw on a repeated key. The first extraction covers a single row, so each
		// column name is added at most once.
		if (e.ExcelValue != null)
			dico_mapping.Add(e.Mapping.DataSetColumn, targetType(e.ExcelValue.GetType()));
		e.Action = ExtractDataEventAction.Continue;
	}

	private void ws_ExtractDataEventAllRows(object sender, ExtractDataDelegateEventArgs e)
    {
        // Only events without an extraction error are handled; others keep their default action.
        if (e.ErrorID != ExtractDataError.NoError) return;
        if (e.ExcelValue != null && Api.TypeIsNumeric(e.ExcelValue.GetType())) // Excel numeric cell to decimal 
        {
            try
            {
                // A numeric value that Convert.ToDecimal cannot take falls through to the text
                // branch below.
                e.DataTableValue = System.Convert.ToDecimal(e.ExcelValue);
                e.Action = ExtractDataEventAction.Continue;
                return;
            }
            catch
            {
            }
        }
        // Any other value is stored as its ToString text, and null stays null.
        e.DataTableValue = (e.ExcelValue == null) ? null : e.ExcelValue.ToString();
        e.Action = ExtractDataEventAction.Continue;
    }
}

/// <summary>
/// Class for importing an Excel, XML or delimited text file into a DataTable 
/// </summary>
public static class Importer
{
    /// <summary>
    /// Provide the default extension (without the dot), depending on the ImporterFormats 
    /// </summary>
    public static string DefaultExtension(ImporterFormats format)
    {
        if (format == ImporterFormats.Excel) return "xlsx";
        if (format == ImporterFormats.Excel2003) return "xls";
        if (format == ImporterFormats.XML) return "xml";
        if (format == ImporterFormats.Delimited) return "txt";
        return "";
    }

    /// <summary>
    /// Import an Excel or XML file in a DataTable. 
    /// </summary>
    public static ImporterResults Import(ImporterFormats format, string fileName)
    {
        // '\0' stands for no delimiter, null for no target table and -1 for no chosen worksheet.
        // The Delimited format fails the checks in the full overload with these defaults.
        return Import(format, fileName, '\0', null, -1);
    }

    /// <summary>
    /// Import an Excel or XML file in a DataTable. 
    /// </summary>
    public static ImporterResults Import(ImporterFormats format, string fileName, Encoding encoding)
    {
        return Import(format, fileName, '\0', null, -1, false, encoding);
    }

    /// <summary>
    /// Import a Excel (97-2003 or 2007 or 2010) worksheet in a DataTable. 
    /// </summary>
    public static ImporterResults Import(ImporterFormats format, string fileName, int numWorksheet)
    {
        return Import(format, fileName, '\0', null, numWorksheet);
    }

    /// <summary>
    /// Import a Excel (97-2003 or 2007 or 2010) worksheet in a DataTable. 
    /// </summary>
    public static ImporterResults Import(ImporterFormats format, string fileName, int numWorksheet, bool emptyWorkSheet)
    {
        return Import(format, fileName, '\0', null, numWorksheet, emptyWorkSheet);
    }

    /// <summary>
    /// Import a file in a DataTable. For Delimited format, delimiter and targetDataTable should be provided. 
    /// </summary>
    public static ImporterResults Import(ImporterFormats format, string fileName, char delimiter, DataTable targetDataTable)
    {
        return Import(format, fileName, delimiter, targetDataTable, -1);
    }

    /// <summary>
    /// Import a file in a DataTable. For Delimited format, delimiter and targetDataTable should be provided. 
    /// </summary>
    public static ImporterResults Import(ImporterFormats format, string fileName, char delimiter, DataTable targetDataTable, Encoding encoding)
    {
        return Import(format, fileName, delimiter, targetDataTable, -1, false, encoding);
    }

    /// <summary>
    /// Import a file in a DataTable. For Delimited format, delimiter and targetDataTable should be provided. 
    /// </summary>
    public static ImporterResults Import(ImporterFormats format, string fileName, char delimiter, DataTable targetDataTable, int numWorksheet)
    {
        return Import(format, fileName, delimiter, targetDataTable, numWorksheet, false);
    }

    /// <summary>
    /// Import a file in a DataTable. For Delimited format, delimiter and targetDataTable should be provided. 
    /// </summary>
    public static ImporterResults Import(ImporterFormats format, string fileName, char delimiter, DataTable targetDataTable, int numWorksheet, bool emptyWorkSheet)
    {
        // Encoding.Default is UTF-8 on .NET 8.
        return Import(format, fileName, delimiter, targetDataTable, numWorksheet, emptyWorkSheet, Encoding.Default);
    }

    /// <summary>
    /// Import a file in a DataTable. For Delimited format, delimiter and targetDataTable should be provided. 
    /// </summary>
    public static ImporterResults Import(ImporterFormats format, string fileName, char delimiter, DataTable targetDataTable, int numWorksheet, bool emptyWorkSheet, Encoding encoding)
    {
        //assert 
        if (format == ImporterFormats.Delimited && delimiter == '\0')
            throw new ApplicationException("For Delimited format, delimiter should be provided !");
        if (format == ImporterFormats.Delimited && targetDataTable == null)
            throw new ApplicationException("For Delimited format, targetDataTable should be provided !");
        // Any format other than the two Excel ones must pass -1.
        if ((format != ImporterFormats.Excel && format != ImporterFormats.Excel2003) && numWorksheet != -1)
            throw new ApplicationException("The numWorksheet paremeter should only be provided for Excel import !");

        // A missing file returns null here, so ExcelHelper's own missing-file message is never
        // reached from this path.
        if (!File.Exists(fileName)) return null;

        if (format == ImporterFormats.Excel)
            return ImportExcel(fileName, false, numWorksheet, emptyWorkSheet);
        else if (format == ImporterFormats.Excel2003)
            return ImportExcel(fileName, true, numWorksheet, emptyWorkSheet);
        else if (format == ImporterFormats.XML)
            return ImportXml(fileName);
        else if (format == ImporterFormats.Delimited)
            return ImportDelimitedText(fileName, delimiter, targetDataTable, encoding);
        else
            return null;
    }

    private static ImporterResults ImportExcel(string fileName, bool isV2003, int numWorksheet, bool emptyWorkSheet = false)
    {
        var helper = new ExcelHelper();
        try
        {
            // Exceptions from loading or extraction are reported through Api.Stop and turned into
            // a null result.
            return helper.FileToDataTable(fileName, isV2003, numWorksheet, emptyWorkSheet);
        }
        catch (System.Exception ex)
        {
            Api.Stop("MercatorXlsx.Import : " + ex.Message);
            return null;
        }
    }

    private static ImporterResults ImportXml(string fileName)
    {
        Api.SetLastError("");
        var isWeb = Api.IsWeb;
        // Api.IsWeb is set to true only around the load and then restored to its earlier value.
        Api.IsWeb = true;
        var ds = Api.DataSetFromXmlFile(fileName);
        Api.IsWeb = isWeb;
        if (ds == null) return new ImporterResults(Api.GetLastError(), null);
        // When no table was read and no error was recorded, the text of the failed condition
        // becomes the message.
        if (ds.Tables.Count == 0) return new ImporterResults((Api.GetLastError() == "") ? "ds.Tables.Count == 0" : Api.GetLastError(), null);
        // Only the first table is kept, with its column names uppercased like the Excel headers.
        foreach (DataColumn column in ds.Tables[0].Columns)
        {
            if (column.ColumnName != column.ColumnName.ToUpper()) column.ColumnName = column.ColumnName.ToUpper();
        }
        return new ImporterResults("", ds.Tables[0]);
    }

    /// <summary>
    /// Every line becomes one row appended to the caller's targetDataTable, which is also the table
    /// returned. No line is treated as a header.
    /// </summary>
    private static ImporterResults ImportDelimitedText(string fileName, char delimiter, DataTable targetDataTable, Encoding encoding)
    {
        using (var sr = new StreamReader(fileName, encoding ?? Encoding.Default))
        {
            string line;
            while ((line = sr.ReadLine()) != null)
            {
                var inLitteral = false;
                var values = splitline(line, delimiter, ref inLitteral);

                // Joins lines while a quote is open. For example, `a,"b` gives [a, b] with the
                // quote open, and the next line `c",d` gives [c, d] with it closed. The last value
                // becomes "b\r\nc" and d is appended, giving [a, "b\r\nc", d].
                while (inLitteral)
                {
                    line = sr.ReadLine();
                    if (line == null) { inLitteral = false; }
                    else
                    {
                        var values2 = splitline(line, delimiter, ref inLitteral);
                        // Makes sure there is a last value to append to when the opening line
                        // produced none.
                        if (values.Count == 0) values.Add("");
                        values[values.Count - 1] += "\r\n" + (values2.Count > 0 ? values2[0] : "");
                        if (values2.Count > 1)
                        {
                            values2.RemoveAt(0);
                            values.AddRange(values2);
                        }
                    }
                }
                var r = targetDataTable.NewRow();
                Api.DataRowResetContent(r);
                var index = -1;
                foreach (var value in values)
                {
                    index++;
                    // Values map to columns by position. Extra values are dropped, and missing
                    // ones leave the cell as Api.DataRowResetContent set it.
                    if (index < targetDataTable.Columns.Count)
                    {
                        try
                        {
                            // Values are trimmed. A value the column rejects is skipped silently,
                            // leaving that cell unchanged.
                            r[index] = value.Trim();
                        }
                        catch
                        {
                        }
                    }
                    else
                        break;
                }
                targetDataTable.Rows.Add(r);
            }
        }

        return new ImporterResults("", targetDataTable);
    }

    /// <summary>
    /// Split a line capturing any number of characters between quotes OR any non-delimiter text between delimiters.
    /// Quotes are removed; inLitteral tells on exit whether the line ended inside a quoted literal.
    /// </summary>
    /// <returns>Values of the line</returns> 
    private static List<string> splitline(string line, char delimiter, ref bool inLitteral)
    {
        // A quote only toggles the literal state and is never kept, so a doubled quote inside a
        // literal disappears. A delimiter inside a literal is kept as text.
        var sb = new StringBuilder();
        var values = new List<string>();
        foreach (var ch in line)
        {
            if (ch == '"') inLitteral = !inLitteral;
            else if (ch == delimiter && !inLitteral) { values.Add(sb.ToString()); sb.Length = 0; }
            else sb.Append(ch);
        }
        // A trailing empty field is not added unless a literal is still open, so "a,b," yields
        // two values and an empty line yields none.
        if (sb.Length > 0 || inLitteral) values.Add(sb.ToString());
        return values;
    }
}

/// <summary>
/// Results of an import 
/// </summary>
public class ImporterResults
{
    /// <summary>
    /// Last Error 
    /// </summary>
    public string LastError { get; private set; }
    /// <summary>
    /// Result, null if fails 
    /// </summary>
    public DataTable Result { get; private set; }

    /// <summary>
    /// An empty lastError together with a table marks success.
    /// </summary>
    public ImporterResults(string lastError, DataTable result)
    {
        this.LastError = lastError;
        this.Result = result;
    }
}
