/*
 * Holds the data shapes for list and detail scraping, plus a small async path to the program's
 * SQLite file. Open gives a connection or null, and AxDataRecord runs one query on that connection
 * and collects its rows or the error text. Callers own the connection and must close it.
 */
using Mono.Data.Sqlite;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;

namespace Obsalin.Classes
{
    /// <summary>
    /// One row per item on a listing page; every field is text, including the save and found times.
    /// </summary>
    public class Car4salesItems
    {
        public string CarId { get; set; }
        public string Category { get; set; }
        public string DetailUrl { get; set; }
        public string SaveDate { get; set; }
        public string Title { get; set; }
        public string FoundTime { get; set; }
        public string Price { get; set; }
        public string Type { get; set; }
        public string SubCategory { get; set; }
        public string Currency { get; set; }
        public string LastTime { get; set; }
    }

    // The JSON that a detail page's text is read into.
    public class CarObject
    {
        /// <summary>
        /// Defaults are non-null, so reading a partial JSON answer leaves empty strings rather than
        /// nulls in the fields the JSON leaves out.
        /// </summary>
        public TabDataItems TabDatas { get; set; } = new TabDataItems();
        public ContactItems Contacts { get; set; } = new ContactItems();
        public List<string> Images { get; set; } = new List<string>();

        public class TabDataItems
        {
            public string Model { get; set; } = "";
            public string Year { get; set; } = "";
            public string Options { get; set; } = "";
            public string Modifications { get; set; } = "";
            public string Price { get; set; } = "";
            public string RegisterationDate { get; set; } = "";
            public string Phone { get; set; } = "";
            public string MileAge { get; set; } = "";
            public string Gearbox { get; set; } = "";
            public string EngineDisplacement { get; set; } = "";
            public string Colors { get; set; } = "";
            public string FuelType { get; set; } = "";
        }

        public class ContactItems
        {
            public string Address { get; set; } = "";
            public string FullName { get; set; } = "";
            public string Phone { get; set; } = "";
        }

        /// <summary>
        /// The flat record saved for one detail page, built from CarObject fields and fixed values.
        /// </summary>
        public class DetailItems
        {
            public string Order { get; set; }
            public string Category { get; set; }
            public string Make { get; set; }
            public string Model { get; set; }
            public string SubModel { get; set; }
            public string Version { get; set; }
            public string Trim { get; set; }
            public string Options { get; set; }
            public string OtherOptions { get; set; }
            public string Specifications { get; set; }
            public string Modifications { get; set; }
            public string Price { get; set; }
            public string RegisterationDate { get; set; }
            public string Phone { get; set; }
            public string Year { get; set; }
            public string MileAge { get; set; }
            public string Speed { get; set; }
            public string Wheeling { get; set; }
            public string Gearbox { get; set; }
            public string EngineDisplacement { get; set; }
            public string Color { get; set; }
            public string FuelType { get; set; }
            public string Address { get; set; }
            public string FullName { get; set; }
            public string Phones { get; set; }
            public string Emails { get; set; }
            public List<string> Images { get; set; }
            public string DetailUrl { get; set; }
        }
    }

    // Opens the program's SQLite file (the one DbHelper writes); null when it can't be opened.
    public class AxDbSqlite
    {
        /// <summary>
        /// A connection that fails to open comes back as null, so callers must check before
        /// querying and must close what they get.
        /// </summary>
        public async Task<DbConnection> Open(FrmWithCallBack page)
        {
            try
            {
                // This is the same file DbHelper uses, but this path does not create the folder
                // first.
                var connection = new SqliteConnection("Data Source=" + App.PathDatabase);
                await connection.OpenAsync();
                return connection;
            }
            catch (DbException)
            {
                return null;
            }
        }
    }

    // The rows one query gave, each a column-to-value dictionary; a query SQLite refuses gives no row and its Error.
    public class AxDataRecord
    {
        /// <summary>
        /// Rows accumulate across calls and nothing clears them, so use one instance per query.
        /// </summary>
        public List<Dictionary<string, object>> Rows = new List<Dictionary<string, object>>();
        public string Error;

        public int Count => Rows.Count;

        /// <summary>
        /// Reads every row into memory. On a database error, Rows keeps whatever was read before
        /// the failure and Error holds the message.
        /// </summary>
        public async Task QueryAsync(DbConnection connection, string sql)
        {
            try
            {
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    using (var reader = await command.ExecuteReaderAsync())
                        while (await reader.ReadAsync())
                        {
                            var row = new Dictionary<string, object>();
                            for (var c = 0; c < reader.FieldCount; c++)
                                row[reader.GetName(c)] = reader.GetValue(c);
                            Rows.Add(row);
                        }
                }
            }
            catch (DbException ex)
            {
                Error = ex.Message;
            }
        }
    }
}
