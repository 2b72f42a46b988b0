/*
 * Converts a DataTable to and from a JSON object with TableName, Columns and Rows. Write copies
 * the table into the nested JsonDataTable and JsonDataColumn classes and lets the serializer emit
 * them, writing each row as an array of its values in column order. Read parses the same shape
 * back: it builds columns from the stored type names, then converts each row element by its
 * column's type.
 */
namespace ZensaRex {

	using System;
	using System.Data;
	using System.Text.Json;
	using System.Text.Json.Serialization;
	using ValreZo;
	using System.Linq;


	public class DataTableJsonConverter : JsonConverter<DataTable> {

		public DataTableJsonConverter() { }

		public override DataTable Read( ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options ) {

			DataTable dt = new DataTable();

			while ( reader.Read() ) {
				if ( reader.TokenType == JsonTokenType.EndObject ) return dt;
				if ( reader.TokenType != JsonTokenType.PropertyName ) throw new JsonException();

				string key = reader.GetString();
				if ( key == "TableName" ) {
					dt.TableName = JsonSerializer.Deserialize<string>( ref reader, options );
					continue;
				}
				if ( key == "Columns" ) {
					JsonDataColumn[] cols = JsonSerializer.Deserialize<JsonDataColumn[]>( ref reader, options );
					foreach ( JsonDataColumn col in cols ) {
						// DataType holds the full type name that Write produced, such as
						// System.Int32, and Type.GetType resolves that name back to the type.
						Type dataType = Type.GetType( col.DataType );
						dt.Columns.Add( col.ColumnName, dataType );
						// Only a positive stored length is applied, so a column written with the
						// default MaxLength of -1 keeps that default.
						if ( col.MaxLength > 0 ) dt.Columns[ dt.Columns.Count - 1 ].MaxLength = col.MaxLength;
					}
					continue;
				}
				if ( key == "Rows" ) {

					// Row elements are matched to dt.Columns by position, so Columns must come
					// before Rows in the object. A row with fewer elements than there are columns
					// throws when it is indexed.
					JsonElement[][] rows = JsonSerializer.Deserialize<JsonElement[][]>( ref reader, options );
					foreach ( JsonElement[] rowArray in rows ) {

						DataRow dr = dt.NewRow();
						int i = -1;
						foreach ( DataColumn dc in dt.Columns ) {
							i++;

							// A skipped cell keeps the value NewRow gave it, which is the column's
							// default value.
							if ( rowArray[ i ].ToString() == "{}" ) continue; // DB type of DBNull apparently is "{}" - "blobified" here
																			  // if the column is NULLABLE



							if ( dc.DataType == typeof( string ) ) dr[ dc ] = rowArray[ i ].GetString();
							else if ( dc.DataType == typeof( bool ) ) dr[ dc ] = rowArray[ i ].GetBoolean();
							else if ( dc.DataType == typeof( DateTime ) ) dr[ dc ] = rowArray[ i ].GetDateTime();
							else if ( dc.DataType == typeof( long ) ) dr[ dc ] = rowArray[ i ].GetInt64();
							else if ( dc.DataType == typeof( int ) ) dr[ dc ] = rowArray[ i ].GetInt32();
							else if ( dc.DataType == typeof( short ) ) dr[ dc ] = rowArray[ i ].GetInt16();
							else if ( dc.DataType == typeof( ulong ) ) dr[ dc ] = rowArray[ i ].GetUInt64();
							else if ( dc.DataType == typeof( uint ) ) dr[ dc ] = rowArray[ i ].GetUInt32();
							else if ( dc.DataType == typeof( ushort ) ) dr[ dc ] = rowArray[ i ].GetUInt16();
							else if ( dc.DataType == typeof( byte ) ) dr[ dc ] = rowArray[ i ].GetByte();
							else if ( dc.DataType == typeof( sbyte ) ) dr[ dc ] = rowArray[ i ].GetSByte();
							else if ( dc.DataType == typeof( float ) ) dr[ dc ] = rowArray[ i ].GetSingle();
							else if ( dc.DataType == typeof( double ) ) dr[ dc ] = rowArray[ i ].GetDouble();
							else if ( dc.DataType == typeof( decimal ) ) dr[ dc ] = rowArray[ i ].GetDecimal();
							else if ( dc.DataType == typeof( Guid ) ) dr[ dc ] = rowArray[ i ].GetGuid();
							else if ( dc.DataType == typeof( byte[] ) ) dr[ dc ] = rowArray[ i ].GetBytesFromBase64();

							else throw new JsonException( "Column data type not supported in DataTableJsonConverter: " + dc.DataType?.ToString() );
						} //foreach
						dt.Rows.Add( dr );
					}
				}

			}
			// If the input ends before the table's closing brace, a JsonException is thrown.
			throw new JsonException();

		}

		public override void Write( Utf8JsonWriter writer, DataTable dt, JsonSerializerOptions options ) {

			// MaxLength is copied even when it is -1, and Read then ignores it. DataType.ToString
			// gives the full type name that Read passes to Type.GetType.
			JsonDataTable jdt = new JsonDataTable() {
				TableName = dt.TableName,
				Columns = dt.ColumnsEnumerable().Select( c => new JsonDataColumn{ ColumnName = c.ColumnName, DataType = c.DataType.ToString(), MaxLength = c.MaxLength } ).ToArray(),
				Rows = dt.RowsEnumerable().Select( dr => dr.ItemArray ).ToArray()
			};
			JsonSerializer.Serialize( writer, jdt, options );
		}


		/// <summary>
		///  JsonDataTable here, DataSetJsonConverter writes a list of these
		/// </summary>
		public class JsonDataTable {
			/// <summary>
			/// When options sets no property naming policy, these property names match the keys
			/// Read checks, so serialized instances read back as tables.
			/// </summary>
			public string TableName { get; set; }
			public JsonDataColumn[] Columns { get; set; }
			/// <summary>
			/// Each inner array is one row's ItemArray, with values in column order.
			/// </summary>
			public object[][] Rows { get; set; }
		}

		/// <summary>
		/// JsonDataColumn here, JsonDataTable has a list of these
		/// </summary>
		public class JsonDataColumn {
			/// <summary>
			/// Read uses MaxLength only when it is greater than zero.
			/// </summary>
			public string ColumnName { get; set; }
			public string DataType { get; set; }
			public int MaxLength { get; set; }
		}
	}

}
