/*
 * Runs a small customer editor over a SQLite file. CreateGrid makes that file DBMapper's default
 * connection, creates the Customers table when it is missing, and sets up a DataGrid<Customer>
 * column by column with formats, a mask, value lists, hashing and a default. Main builds that grid
 * and either opens it for editing or, with --select, lets the user pick one row and prints it. The
 * Customer attributes keep Id and Created out of inserts, so the table's AUTOINCREMENT and
 * CURRENT_TIMESTAMP default supply them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBMapper;
using Mono.Data.Sqlite;
using Utils;

namespace Example
{
    /// <summary>
    /// Maps to the Customers table created in CreateGrid; each public read-write property is a
    /// column of the same name.
    /// </summary>
    [Table("Customers")]
    public class Customer
    {
        [Identity]
        public long Id { get; set; }
        [Generated]
        public DateTime? Created { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public int Visits { get; set; }
        public DateTime? Birthday { get; set; }
        public bool Active { get; set; }
        public string Status { get; set; }
        public string Tags { get; set; }
        public string Password { get; set; }
        public string Owner { get; set; }

        public override string ToString()
        {
            // Joins each mapped column as Name=value with commas, giving the line Main prints for
            // a picked row.
            return string.Join(", ", MapStorage.Get<Customer>().Columns.Select(c => c.Name + "=" + c.Property.GetValue(this, null)));
        }
    }

    public static class Program
    {
        /// <summary>
        /// Opens the SQLite file as DBMapper's default connection, creates the table when missing
        /// and returns the grid the example shows.
        /// </summary>
        public static DataGrid<Customer> CreateGrid(string path)
        {
            var connection = new SqliteConnection("Data Source=" + path);
            // The lambda returns this one connection object on every call, so every command built
            // without its own connection shares it.
            SQLCommandFactory.Current.GetConnection = () => connection;
            connection.Open();
            using (var cmd = connection.CreateCommand())
            {
                cmd.CommandText = @"CREATE TABLE IF NOT EXISTS Customers (
                    Id INTEGER PRIMARY KEY AUTOINCREMENT,
                    Created DATETIME DEFAULT CURRENT_TIMESTAMP,
                    Name TEXT NOT NULL,
                    Phone TEXT,
                    Visits INTEGER NOT NULL DEFAULT 0,
                    Birthday DATETIME,
                    Active BOOLEAN NOT NULL DEFAULT 0,
                    Status TEXT,
                    Tags TEXT,
                    Password TEXT,
                    Owner TEXT)";
                cmd.ExecuteNonQuery();
            }
            // Executor opens a connection only when it finds it closed, and closes only what it
            // opened. Leaving it closed here makes each later statement open and close it.
            connection.Close();

            var grid = new DataGrid<Customer>();
            grid.NotNull(x => x.Name);
            grid.Get(x => x.Created).Format = "yyyy-MM-dd HH:mm";
            grid.Get(x => x.Phone).Mask = "(000) 000-0000";
            grid.Get(x => x.Birthday).Format = "yyyy-MM-dd";
            grid.Get(x => x.Status).Values = new object[] { "New", "Regular", "Lost" };
            grid.Get(x => x.Status).ValuesEditorType = DataGridValuesEditorType.ComboboxDialog;
            grid.Get(x => x.Tags).ValuesWithTitle = new[] {
                new KeyValuePair<object, string>("w", "Wholesale"),
                new KeyValuePair<object, string>("r", "Retail"),
                new KeyValuePair<object, string>("o", "Online") };
            grid.Get(x => x.Tags).ValuesEditorType = DataGridValuesEditorType.MultiSelect;
            // Any non-null value turns hashing on, so true is enough; the column then stores the
            // SHA-256 of the typed text.
            grid.Get(x => x.Password).OneWayEncrypt = true;
            // New items take the current user name, and a column with a default value can't be
            // edited.
            grid.Get(x => x.Owner).SetDefaultValue = () => Environment.UserName;
            grid.FilterPanel = new TextSearchFilterPanel<Customer> { RefreshOnChange = true };
            return grid;
        }

        [STAThread]
        public static void Main(string[] args)
        {
            // The first argument not starting with "--" is the database path. For example,
            // "--select shop.db" selects from shop.db, and no such argument falls back to
            // example.db.
            var grid = CreateGrid(args.FirstOrDefault(a => !a.StartsWith("--")) ?? "example.db");
            if (args.Contains("--select"))
            {
                var row = DataGridDialog.SelectSingle(grid);
                // SelectSingle gives null when the dialog closes without a pick, so nothing is
                // printed then.
                if (row != null)
                    Console.WriteLine(row);
            }
            else
                DataGridDialog.Open(grid);
        }
    }
}
