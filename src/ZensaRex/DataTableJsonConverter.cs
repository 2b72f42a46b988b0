/*
 * Converts a DataTable to and from a JSON object with TableName, Columns and Rows properties, for
 * use with System.Text.Json. Write copies the table into the nested JsonDataTable and
 * JsonDataColumn shapes and serializes them, storing each column's type as its type name and each
 * row as its array of cell values. Read walks the same object token by token and rebuilds the
 * columns from those type names. It then reads each row as a JSON array matched to the columns by
 * position, converting each element with the getter for that column's type. Columns must be read
 * before Rows, and the property order of JsonDataTable gives that order.
 */
using System.Data;
using System.Text.Json;
using System.Text.Json.Serialization;
using ValreZo;

namespace ZensaRex;

public class DataTableJsonConverter : JsonConverter<DataTable>
{
    /// <summary>
    /// Expects the reader on the table's StartObject. Each Read here moves to the next property
    /// name, and each Deserialize call consumes that property's whole value, leaving the reader on
    /// its last token.
    /// </summary>
    public override DataTable Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        DataTable dt = new();
        while (reader.Read())
        {
            // The closing brace of the table object ends reading and returns the table built so
            // far.
            if (reader.TokenType == JsonTokenType.EndObject) return dt;

            if (reader.TokenType != JsonTokenType.PropertyName) throw new JsonException();
            var propertyName = reader.GetString();

            if (propertyName == "TableName")
            {
                dt.TableName = JsonSerializer.Deserialize<string>(ref reader, options);
            }
            else if (propertyName == "Columns")
            {
                var columns = JsonSerializer.Deserialize<JsonDataColumn[]>(ref reader, options);
                foreach (var jsonDataColumn in columns)
                {
                    // Type.GetType resolves the full names that Write stores, such as
                    // System.String or System.Decimal, and gives null for a name it cannot
                    // resolve.
                    var dataType = Type.GetType(jsonDataColumn.DataType);
                    dt.Columns.Add(jsonDataColumn.ColumnName, dataType);
                    // DataColumn.MaxLength defaults to -1, meaning unlimited, so only positive
                    // limits are restored.
                    if (jsonDataColumn.MaxLength > 0) dt.Columns[^1].MaxLength = jsonDataColumn.MaxLength;
                }
            }
            else if (propertyName == "Rows")
            {
                // Row elements are matched to dt.Columns by position, so Columns must already have
                // been read, and each row needs at least as many elements as there are columns.
                var rows = JsonSerializer.Deserialize<JsonElement[][]>(ref reader, options);
                foreach (var row in rows)
                {
                    var dataRow = dt.NewRow();
                    var index = -1;
                    foreach (DataColumn dataColumn in dt.Columns)
                    {
                        index++;
                        // An empty JSON object, which is how a DBNull cell comes out of Write, is
                        // skipped and leaves the cell as DBNull.
                        if (row[index].ToString() == "{}") continue;

                        // Each column type uses the matching JsonElement getter, which throws if
                        // the element's JSON kind or range does not fit, for example 300 in a byte
                        // column.
                        if (dataColumn.DataType == typeof(string)) dataRow[dataColumn] = row[index].GetString();
                        else if (dataColumn.DataType == typeof(bool)) dataRow[dataColumn] = row[index].GetBoolean();
                        else if (dataColumn.DataType == typeof(DateTime)) dataRow[dataColumn] = row[index].GetDateTime();
                        else if (dataColumn.DataType == typeof(long)) dataRow[dataColumn] = row[index].GetInt64();
                        else if (dataColumn.DataType == typeof(int)) dataRow[dataColumn] = row[index].GetInt32();
                        else if (dataColumn.DataType == typeof(short)) dataRow[dataColumn] = row[index].GetInt16();
                        else if (dataColumn.DataType == typeof(ulong)) dataRow[dataColumn] = row[index].GetUInt64();
                        else if (dataColumn.DataType == typeof(uint)) dataRow[dataColumn] = row[index].GetUInt32();
                        else if (dataColumn.DataType == typeof(ushort)) dataRow[dataColumn] = row[index].GetUInt16();
                        else if (dataColumn.DataType == typeof(byte)) dataRow[dataColumn] = row[index].GetByte();
                        else if (dataColumn.DataType == typeof(sbyte)) dataRow[dataColumn] = row[index].GetSByte();
                        else if (dataColumn.DataType == typeof(float)) dataRow[dataColumn] = row[index].GetSingle();
                        else if (dataColumn.DataType == typeof(double)) dataRow[dataColumn] = row[index].GetDouble();
                        else if (dataColumn.DataType == typeof(decimal)) dataRow[dataColumn] = row[index].GetDecimal();
                        else if (dataColumn.DataType == typeof(Guid)) dataRow[dataColumn] = row[index].GetGuid();
                        else if (dataColumn.DataType == typeof(byte[])) dataRow[dataColumn] = row[index].GetBytesFromBase64();
                        else throw new JsonException("Column data type not supported in DataTableJsonConverter: " + dataColumn.DataType);
                    }
                    dt.Rows.Add(dataRow);
                }
            }
        }
        // Input that ends before the table's closing brace is rejected.
        throw new JsonException();
    }

    public override void Write(Utf8JsonWriter writer, DataTable dt, JsonSerializerOptions options)
    {
        // Copies the table into plain objects that are serialized with the same options. Rows are
        // each DataRow's ItemArray, so cells are written by their runtime type, and a byte[]
        // becomes base64 text that Read decodes with GetBytesFromBase64.
        var jsonDataTable = new JsonDataTable()
        {
            TableName = dt.TableName,
            Columns = dt.ColumnsEnumerable().Select(c =>
                new JsonDataColumn()
                {
                    ColumnName = c.ColumnName,
                    DataType = c.DataType.ToString(),
                    MaxLength = c.MaxLength
                }).ToArray(),
            Rows = dt.RowsEnumerable().Select(dr => dr.ItemArray).ToArray()
        };
        JsonSerializer.Serialize(writer, jsonDataTable, options);
    }

    public class JsonDataTable
    {
        public string TableName { get; set; }
        public JsonDataColumn[] Columns { get; set; }
        /// <summary>
        /// One object array per row, in column order, as Read expects.
        /// </summary>
        public object[][] Rows { get; set; }
    }

    public class JsonDataColumn
    {
        public string ColumnName { get; set; }
        public string DataType { get; set; }
        /// <summary>
        /// The column's MaxLength, -1 when unlimited.
        /// </summary>
        public int MaxLength { get; set; }
    }
}
