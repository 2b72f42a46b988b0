using System;
using System.Text;
using System.Data;
using System.IO;
using System.Data.SqlClient;
using System.Reflection;
using System.Globalization;
using MercatorApi;
using System.Collections.Generic;

namespace TelveVio
{
    /// <summary>
    /// Static entry point that picks a reader by format. Callers must test for a null result, not
    /// only for LastError, because several failures return null.
    /// </summary>
    public static class Importer
    {
        /// <summary>
        /// Renvoi le tpe de fichier selon le type d'import choisi,
        /// le resultat est par exemple .XLS utilisable pour la methode API CreateFileDialogCompact
        /// sous la forme "*.XLS"
        /// </summary>
        /// <param name="format">Format du fichier</param>
        /// <returns>Extensio de fichier .XLS</returns>
        public static String DefaultExtension(ImporterFormats format)
        {
            // Extensions are upper-case with the leading dot. An unknown format yields an empty
            // string.
            if (format == ImporterFormats.Excel)
                return ".XLSX";

            if (format == ImporterFormats.Excel2003)
                return ".XLS";

            if (format == ImporterFormats.XML)
                return ".XML";

            if (format == ImporterFormats.Delimited)
                return ".TXT";

            return "";
        }

        /// <summary>
        /// Importe un fichier dans un format defini, Excel stanadr ou Excel 2003
        /// </summary>
        /// <param name="format">Format du fichier importer</param>
        /// <param name="fileName">Nom du fichier complet avec chemin</param>
        /// <returns>ImporterResults</returns>
        public static ImporterResults Import(ImporterFormats format, String fileName)
        {
            // '\0' means no delimiter and -1 means no worksheet. The full overload treats both as
            // unset.
            return Import(format, fileName, '\0', null, -1);
        }

        /// <summary>
        /// Importe un fichier dans un format defini, Excel standar  ou Excel 2003
        /// </summary>
        /// <param name="format">Format du fichier importer</param>
        /// <param name="fileName">Nom du fichier complet avec chemin</param>
        /// <param name="numWorksheet">Numero de la feuille à récuperer</param>
        /// <returns>ImporterResults</returns>
        public static ImporterResults Import(ImporterFormats format, String fileName, Int32 numWorksheet)
        {
            return Import(format, fileName, '\0', null, numWorksheet);
        }

        /// <summary>
        /// Importe un fichier au format delimité en remplissant la table specifiée
        /// en utilisant le delimiteur specifié
        /// </summary>
        /// <param name="format">Format du fichier importer</param>
        /// <param name="fileName">Nom complet du fichier</param>
        /// <param name="delimiter">Delimiteur de colonne du fichier csv</param>
        /// <param name="targetDataTable">DataTable à remplir</param>
        /// <returns>ImporterResults</returns>
        public static ImporterResults Import(ImporterFormats format, String fileName, char delimiter, DataTable targetDataTable)
        {
            return Import(format, fileName, delimiter, targetDataTable, -1);
        }

        /// <summary>
        /// Importe un fichier dans un format defini, Excel  ou Excel 2003
        /// </summary>
        /// <param name="format">Format du fichier importer</param>
        /// <param name="fileName">Nom du fichier complet avec chemin</param>
        /// <param name="numWorksheet">Numero de la feuille à récuperer</param>
        /// <param name="delimiter">Delimiteur de colonne du fichier csv</param>
        /// <param name="targetDataTable">DataTable à remplir</param>
        /// <returns>ImporterResults</returns>
        public static ImporterResults Import(ImporterFormats format, String fileName, char delimiter, DataTable targetDataTable, Int32 numWorksheet)
        {
            // A delimited import needs both a delimiter and a table to fill. The other formats
            // build their own table.
            if ( format == ImporterFormats.Delimited )
            {
                if ( delimiter == (char)0 )
                    throw new ApplicationException("Format de fichier non renseigné");
            }
            if ( format == ImporterFormats.Delimited && targetDataTable == null )
                throw new ApplicationException("Table destination non renseignée");

            // Only the Excel formats accept a worksheet number. Every other format must pass -1 or
            // this throws.
            if ( format != ImporterFormats.Excel 
            && format != ImporterFormats.Excel2003 
            && numWorksheet != -1 )
                throw new ApplicationException("La feuille de calcul doit etre renseignée");

            // A missing file returns null rather than an ImporterResults holding an error message.
            if (!File.Exists(fileName))
                return null;
            
            if (format == ImporterFormats.Excel)
            {
                return ExcelToDataTable(fileName, false, numWorksheet);
            }
            
            if (format == ImporterFormats.Excel2003)
            {
                return ExcelToDataTable(fileName, true, numWorksheet);
            }

            if (format == ImporterFormats.XML)
            {
                return XmlToDataTable(fileName);
            }

            if (format == ImporterFormats.Delimited)
            {
                return FileCsvToDataTable(fileName, delimiter, targetDataTable);
            }

            return null;
        }

        /// <summary>
        /// Importe un fichier Excel en datatable
        /// </summary>
        /// <param name="fileName">Nom complet du fichier</param>
        /// <param name="IsOldExcelFormat">True si fichier au format Excel 2003</param>
        /// <param name="numWorksheet">Numero de la feuille à récuperer</param>
        /// <returns>ImporterResults</returns>
        private static ImporterResults ExcelToDataTable(String fileName, bool IsOldExcelFormat, int numWorksheet)
        {
            if ( !IsOldExcelFormat )
            {
            	if ( !Api.IsFrameWork3Installed() )
	            {
	            	Api.Stop("Le framework 3.0 est nécessaire pour l'utilisation de cette fonction.");
	            	return null;
	            }
            }

            // Instanciation de la classe XlsxImporter dans la dll TelveVio.dll 
            // Ceci permet d'eviter d'utiliser EXCEL pour l'import.
            
            string dllDir;
            
            // The importer dll is looked for in Api.BaseDir when that is set, otherwise in the
            // folder of this assembly.
            if ( !String.IsNullOrEmpty(Api.BaseDir) )
            	dllDir = Api.AddBS(Api.BaseDir);
            else
            	dllDir = Api.AddBS(Api.JustPath(Assembly.GetExecutingAssembly().Location));
        	
            object xlsxImp = null;
            
            if ( File.Exists(dllDir + "TelveVio.dll") )
            {
	            try
	            {
		            // Loaded by reflection. A load or creation failure is reported with Api.Stop
		            // and returns null.
		            Assembly dll = Assembly.LoadFrom(dllDir + "TelveVio.dll");
		            xlsxImp = dll.CreateInstance("TelveVio.XlsxImporter" + (IsOldExcelFormat ? "2003" : ""), true); 
	            }
	            catch ( Exception ex )
	            {
	                Api.Stop(dllDir + "TelveVio.dll ne peut etre chargée (" + ex.Message);
	                return null;
	            }
            }
            else
            {
                Api.Stop(dllDir + "TelveVio.dll ne peut etre chargée");
                return null;
            }

            // Utilisation de la classe pour recuperer le datatable
            ImporterResults res = null;
                        
            try
            {
                // CreateInstance returns null when the type is not found. The call below then
                // throws into the same catch, which also takes cast and import failures.
                IXlsxImporter xlsxImporter = (IXlsxImporter)xlsxImp;
                // The timestamp uses the invariant format, so the hashed text does not depend on
                // the user's culture. It changes every second.
                res = xlsxImporter.ImportToDataTable(fileName, numWorksheet, Api.Xsha1("IMPORT_KEY_PLACEHOLDER" + DateTime.Now.ToString("yyyyMMdd_HHmmss", DateTimeFormatInfo.InvariantInfo) + "#:;"));
            }
            catch (Exception ex)
            {
                Api.Stop("ImportToDataTable ne peut etre instanciée (" + ex.Message);
                return null;
            }

            return res;
        }

        /// <summary>
        /// Importe un fichier xml en datatable
        /// </summary>
        /// <param name="fileName">Nom complet du fichier</param>
        /// <returns>ImporterResults</returns>
        private static ImporterResults XmlToDataTable(String fileName)
        {
            // Cleared first so an error left by an earlier call is not reported for this file.
            Api.SetLastError("");

            // IsWeb is switched on only around the load and then set back to the caller's value.
            bool isWeb = Api.IsWeb;
            // Pour accepter le NON dans un bit
            Api.IsWeb = true;
            DataSet _dataSet = Api.DataSetFromXmlFile(fileName);
            Api.IsWeb = isWeb;

            if (_dataSet == null)
            {
                return new ImporterResults(Api.GetLastError(), null);
            }

            // A file with no table uses the fixed message only when the load left no error of its
            // own.
            if (_dataSet.Tables.Count == 0)
            {
                return new ImporterResults(Api.GetLastError() == "" ? "Aucune table trouvée dans le fichier XML." : Api.GetLastError(), null);
            }

            // On force les noms de cololnes en Majuscule, car les outils de conception ne gerent pas les minuscules
            foreach (DataColumn col in _dataSet.Tables[0].Columns)
            {
                if (col.ColumnName != col.ColumnName.ToUpper())
                {
                    col.ColumnName = col.ColumnName.ToUpper();
                }
            }


            // Only the first table is returned. Any further tables in the file are ignored.
            return new ImporterResults("", _dataSet.Tables[0]);
        }

        /// <summary>
        /// Importe fichier texte à delimiteur en un datatable
        /// </summary>
        /// <param name="fileName">Nom complet du fichier</param>
        /// <param name="delimiter">Delimiteur de colonne du fichier csv</param>
        /// <param name="dataTable">DataTable à remplir</param>
        /// <returns>ImporterResults</returns>
        private static ImporterResults FileCsvToDataTable(String fileName, char delimiter, DataTable dataTable)
        {
            // Encoding.Default is the system ANSI code page, not UTF-8.
            using (StreamReader sr = new StreamReader(fileName, System.Text.Encoding.Default))
            {
                string line;
                // Every line becomes a row, including a header line or a blank line.
                while ((line = sr.ReadLine()) != null)
                {
                    DataRow row = dataTable.NewRow();
                    // Columns with no matching item keep whatever DataRowResetContent puts in
                    // them.
                    Api.DataRowResetContent(row);

                    var items = ParseLine(line, delimiter);

                    int curItem = -1;

                    foreach (var item in items)
                    {
                        curItem++;

                        // Items past the last column are dropped. A short line leaves its trailing
                        // columns as reset.
                        if (curItem >= dataTable.Columns.Count)
                            break;

                        // A value the column type rejects is skipped silently, and that column
                        // keeps its reset value.
                        try
                        {
                            row[curItem] = item.Trim();
                        }
                        catch { }

                    }

                    dataTable.Rows.Add(row);

                }
            }

            return new ImporterResults("", dataTable);
        }

        /// <summary>
        /// Splits on the delimiter only outside double quotes, and the quote characters themselves
        /// are dropped. With ';', the line a;"b;c";;d gives a, b;c, an empty item, d. A doubled
        /// quote adds nothing.
        /// </summary>
        private static List<string> ParseLine(string line, char delimiter)
        {
            bool inquotes = false;
            List<string> items = new List<string>();
            StringBuilder curItem = new StringBuilder();
            foreach (char c in line)
            {
                switch (c)
                {
                    case '\"':
                        inquotes = !inquotes;
                        break;
                    default:
                        //Is this the delimiter and are we outside of quotes?
                        if (c == delimiter && !inquotes)
                        {
                            items.Add(curItem.ToString());
                            curItem.Length = 0;
                        }
                        else
                        {
                            curItem.Append(c);
                        }
                        break;
                }

            }

            //Add the final item to the list
            if (curItem.Length > 0)
            {
                // An empty last item is not added, so a;b; gives two items and an empty line gives
                // none.
                items.Add(curItem.ToString());
            }

            return items;

        }


    }
}
