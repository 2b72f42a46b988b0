using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Mercator.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in (stubs/SqlServer) on 127.0.0.1 with a new database made from
    /// its schema file, and stops it at the end.
    /// </summary>
    public sealed class SqlServerFixture : IDisposable
    {
        private readonly Process process;
        public int Port { get; }
        public string ConnectionString => $"Server=127.0.0.1,{Port};Database=MERCDB;Uid=MERCDB;pwd=x;Connection Timeout=4";

        public SqlServerFixture()
        {
            string stub = Path.Combine(LocalServer.Root(), "stubs", "SqlServer");
            string db = Path.Combine(ControllerTests.EmptyDataFolder(), "mercator.db");
            process = LocalServer.StartStub("SqlServer", $"0 \"{db}\" \"{Path.Combine(stub, "schema.sql")}\"", out int port);
            Port = port;
        }

        /// <summary>
        /// A data folder whose mercator.connection (and Mercator.connection) point at the stand-in.
        /// </summary>
        public string DataFolder(params string[] extraLines)
        {
            string folder = ControllerTests.EmptyDataFolder();
            string text = string.Join("\n", new[] { "[Mercator]", $"SqlServer=127.0.0.1,{Port}", "DataBase=MERCDB", "ComplSqlPwdDb=" }.Concat(extraLines)) + "\n";
            File.WriteAllText(Path.Combine(folder, "mercator.connection"), text);
            File.WriteAllText(Path.Combine(folder, "Mercator.connection"), text);
            return folder;
        }

        public void Dispose()
        {
            if (!process.HasExited) process.Kill();
            process.Dispose();
        }
    }

    [CollectionDefinition("database")]
    public class DatabaseCollection : ICollectionFixture<SqlServerFixture> { }
}
