/*
 * Converts a DataSet to and from a JSON object holding its DataSetName and a Tables array, and
 * hands each table element to a DataTableJsonConverter in both directions. Read expects the same
 * property names that Write emits.
 */
using System;
using System.Data;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ZensaRex {

	// NOTE: DataSetJsonConverter is the important class
	//      DataTableJsonConverter is its assistant
	//      JsonDataTable, and JsonDataColumn are just wrappers for serialization

	public class DataSetJsonConverter : JsonConverter<DataSet>
	{

		public DataSetJsonConverter() { }

		public override DataSet Read( ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options ) {
			DataTableJsonConverter dtconv = new DataTableJsonConverter();
			DataSet ds = new DataSet();

			// The reader starts on the set's opening brace. The loop returns only at the matching
			// EndObject, and a JsonException is thrown if any other token shows up where a
			// property name is expected.
			while ( reader.Read() ) {
				if ( reader.TokenType == JsonTokenType.EndObject ) return ds;
				if ( reader.TokenType != JsonTokenType.PropertyName ) throw new JsonException();

				string key = reader.GetString();
				if ( key == "DataSetName" ) {
					ds.DataSetName = JsonSerializer.Deserialize<string>( ref reader, options );
					continue;
				}
				if ( key == "Tables" ) {
					reader.Read();
					if ( reader.TokenType != JsonTokenType.StartArray ) throw new JsonException();
					while ( reader.Read() ) {
						if ( reader.TokenType == JsonTokenType.EndArray ) {
							break;
						}
						// The reader is on the table's StartObject here. The table converter reads
						// through the table's EndObject, so the next Read lands on the following
						// element or on EndArray.
						DataTable dt = dtconv.Read( ref reader, null, options );
						ds.Tables.Add( dt );
					}
				}
			}
			// If the input ends before the set's closing brace, a JsonException is thrown.
			throw new JsonException();
		}


		public override void Write( Utf8JsonWriter writer, DataSet ds, JsonSerializerOptions options ) {
			DataTableJsonConverter dtconv = new DataTableJsonConverter();

			writer.WriteStartObject();
			writer.WritePropertyName( "DataSetName" );
			writer.WriteStringValue( ds.DataSetName );
			writer.WritePropertyName( "Tables" );
			writer.WriteStartArray();
			foreach ( DataTable dt in ds.Tables ) dtconv.Write( writer, dt, options );
			writer.WriteEndArray();
			writer.WriteEndObject();
		}
	}
}
