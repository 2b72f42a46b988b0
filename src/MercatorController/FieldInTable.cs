/*
 * Holds a table name, field name and field type, set only by the constructor and read-only
 * afterwards.
 */
namespace MercatorController
{
	public class FieldInTable
	{
		public string TableName { get; private set; }
		public string FieldName { get; private set; }
		public string FieldType { get; private set; }
		public FieldInTable(string TableName, string FieldName, string FieldType)
		{
			this.TableName = TableName;
			this.FieldName = FieldName;
			this.FieldType = FieldType;
		}
	}
}
