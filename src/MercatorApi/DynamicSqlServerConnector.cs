/*
 * Base of the plug-in classes named in "SqlServer=file.dll:Namespace:Class[?fallback]" of a
 * mercator.connection file: GetDynamicSqlServer creates the class and asks it for the server.
 */
namespace MercatorApi
{
    public abstract class DynamicSqlServerConnector
    {
        public abstract string GetServer(MercatorSqlConnection.DynamicSqlServerContext context);
    }
}
