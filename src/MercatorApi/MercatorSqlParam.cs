/*
 * Wraps a Microsoft.Data.SqlClient SqlParameter so it can be passed around and serialized as a
 * MercatorSqlParam. The wrapped parameter is excluded from XML and JSON, and JSON goes through a
 * custom converter. Every property forwards to pSql, and all constructors except the one taking a
 * SqlParameter turn a null value into DBNull.Value, as does the Value setter.
 */
using System;
using System.Data;
using System.Xml.Serialization;

using Microsoft.Data.SqlClient;
using Newtonsoft.Json;

using MercatorApi;


namespace MercatorApi;


[Serializable()]
[JsonConverter(typeof(Api.MercatorSqlParamJsonConverter))]
public class MercatorSqlParam
{
    [XmlIgnore][JsonIgnore]
    public SqlParameter pSql;




    /*  Returns DBNull.Value instead of NULL to store a NULL value in database
    */
    private object safeValue(object value) => value ?? DBNull.Value;

    public MercatorSqlParam()
    {
        pSql = new SqlParameter();
    }

    public MercatorSqlParam(string name, object value)
    {
        pSql = new SqlParameter(name, safeValue(value));
    }

    public MercatorSqlParam(string name, object value, SqlDbType type)
    {
        pSql = new SqlParameter(name, type);
        pSql.Value = safeValue(value);
        // For Char or VarChar, a null, DBNull or empty value also sets Size to 1, e.g. ("@code",
        // "", SqlDbType.VarChar) yields Value "" and Size 1, while "AB" leaves Size unset.
        if (
               (type == SqlDbType.Char || type == SqlDbType.VarChar)
            && ((value == null || value == DBNull.Value) || value.ToString() == "")
           ) pSql.Size = 1;
    }

    public MercatorSqlParam(string name, object value, SqlDbType type, int size)
    {
        pSql = new SqlParameter(name, type, size);
        pSql.Value = safeValue(value);
    }

    /// <summary>
    /// Keeps the given instance itself, so later property changes reach the caller's SqlParameter,
    /// and a null Value already on it is left as it is.
    /// </summary>
    public MercatorSqlParam(SqlParameter sqlParameter)
    {
        pSql = sqlParameter;
    }



    public string ParameterName { get => pSql.ParameterName; set => pSql.ParameterName = value; }
    public SqlDbType SqlDbType { get => pSql.SqlDbType; set => pSql.SqlDbType = value; }
    public DbType DbType { get => pSql.DbType; set => pSql.DbType = value; }
    public int Size { get => pSql.Size; set => pSql.Size = value; }
    public object Value { get => pSql.Value; set => pSql.Value = safeValue(value); }
}
