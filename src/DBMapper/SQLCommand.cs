/*
 * Builds parameterized SQL for DBMapper. SQLCommand collects values as @p0, @p1... while its text
 * is composed, and CreateCommand turns the pair into an IDbCommand on a given or the default
 * connection. SQLCommandFactory derives SELECT, INSERT, UPDATE and DELETE text from T's
 * TableMapping. Updates and deletes find their row by the identity column. Table and column names
 * are written into the text as they are, while every value goes through a parameter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DBMapper
{
    /// <summary>
    /// SQL text and the values of its parameters @p0, @p1...
    /// </summary>
    public class SQLCommand
    {
        private List<object> values_ = new List<object>();

        public string Text { get; set; }

        /// <summary>
        /// Adds a value and returns the name of its parameter.
        /// </summary>
        public string Parameter(object value)
        {
            values_.Add(value);
            // The name is the index of the value just added, so the first call gives @p0 and the
            // third @p2. CreateCommand recreates the same names by position.
            return "@p" + (values_.Count - 1);
        }

        /// <summary>
        /// A null connection means SQLCommandFactory.Current.GetConnection's.
        /// </summary>
        public IDbCommand CreateCommand(IDbConnection connection)
        {
            // With no connection passed, the factory's GetConnection delegate must be set, or
            // there is nothing to call.
            var command = (connection ?? SQLCommandFactory.Current.GetConnection()).CreateCommand();
            command.CommandText = Text;
            for (int i = 0; i < values_.Count; i++)
            {
                var parameter = command.CreateParameter();
                parameter.ParameterName = "@p" + i;
                // A null value is sent as DBNull.Value so the database receives SQL NULL.
                parameter.Value = values_[i] ?? DBNull.Value;
                command.Parameters.Add(parameter);
            }
            return command;
        }
    }

    public class SQLCommandFactory
    {
        public static readonly SQLCommandFactory Current = new SQLCommandFactory();

        /// <summary>
        /// The default connection, for the calls that are given none.
        /// </summary>
        public GetConnectionMethod GetConnection { get; set; }

        public SQLCommand Select<T>(SQLQuery<T> query) where T : new()
        {
            var cmd = new SQLCommand();
            cmd.Text = "SELECT * FROM " + MapStorage.Get<T>().DBTable;
            if (query.Conditions.Any())
                cmd.Text += " WHERE " + string.Join(" AND ", query.Conditions
                    .Select(c => "(" + string.Format(c.Key, c.Value.Select(v => (object)cmd.Parameter(v)).ToArray()) + ")"));
            if (query.Order != null)
                cmd.Text += " ORDER BY " + query.Order.Column.Name + (query.Order.Descending ? " DESC" : " ASC");
            return cmd;
        }

        /// <summary>
        /// Inserts every column but identity and generated ones, and returns the row as stored.
        /// </summary>
        public SQLCommand Insert<T>(T item)
        {
            var mapping = MapStorage.Get<T>();
            var columns = mapping.Columns.Where(c => !c.IsIdentity && !c.IsGenerated).ToList();
            var cmd = new SQLCommand();
            // RETURNING * makes the insert yield the stored row, which the Saver callers read back
            // into the item to pick up the identity and generated values.
            cmd.Text = "INSERT INTO " + mapping.DBTable + " (" + string.Join(", ", columns.Select(c => c.Name)) + ") VALUES ("
                + string.Join(", ", columns.Select(c => cmd.Parameter(c.Property.GetValue(item, null)))) + ") RETURNING *";
            return cmd;
        }

        public SQLCommand Update<T>(T item, ColumnMapping column)
        {
            var mapping = MapStorage.Get<T>();
            var cmd = new SQLCommand();
            cmd.Text = "UPDATE " + mapping.DBTable + " SET " + column.Name + " = " + cmd.Parameter(column.Property.GetValue(item, null))
                + ByIdentity(mapping, cmd, item);
            return cmd;
        }

        public SQLCommand Delete<T>(T item)
        {
            var mapping = MapStorage.Get<T>();
            var cmd = new SQLCommand();
            cmd.Text = "DELETE FROM " + mapping.DBTable + ByIdentity(mapping, cmd, item);
            return cmd;
        }

        private static string ByIdentity(TableMapping mapping, SQLCommand cmd, object item)
        {
            // Update and Delete require T to have an [Identity] property, since this line reads
            // mapping.Identity.
            return " WHERE " + mapping.Identity.Name + " = " + cmd.Parameter(mapping.Identity.Property.GetValue(item, null));
        }
    }
}
