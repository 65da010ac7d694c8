/*
 * Runs DBMapper commands and maps their results. Loader builds a new T for each returned row.
 * Saver and Remover run insert, update and delete on the default connection, and the WC classes
 * run them on a given connection inside a transaction. Every path goes through Executor.Run, which
 * opens the connection only when it is closed, hands each row to a callback, and commits or rolls
 * back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace DBMapper.Service
{
    public static class Loader
    {
        public static List<T> LoadList<T>(IDbCommand command) where T : new()
        {
            var list = new List<T>();
            // Each row becomes a new T filled by name, so the list keeps the order of the reader.
            Executor.Run(command, false, record =>
            {
                var item = new T();
                Fill(record, item);
                list.Add(item);
            });
            return list;
        }

        /// <summary>
        /// Sets each mapped property from the field of the same name: NULL to null, the stored
        /// value converted to the property's type.
        /// </summary>
        internal static void Fill<T>(IDataRecord record, T item)
        {
            var columns = MapStorage.Get<T>().Columns;
            for (int i = 0; i < record.FieldCount; i++)
            {
                // Fields are matched to properties case-insensitively. A field with no matching
                // property is skipped, so SELECT * works on a table with extra columns.
                var column = columns.FirstOrDefault(c => string.Equals(c.Name, record.GetName(i), StringComparison.OrdinalIgnoreCase));
                if (column == null)
                    continue;
                // A nullable property converts to its underlying type. For example, an integer
                // field read into int? Visits is converted to int before it is set.
                var type = Nullable.GetUnderlyingType(column.Property.PropertyType) ?? column.Property.PropertyType;
                // The conversion uses the invariant culture, so the machine's locale doesn't
                // change how stored values are parsed.
                var value = record.IsDBNull(i) ? null : Convert.ChangeType(record.GetValue(i), type, CultureInfo.InvariantCulture);
                column.Property.SetValue(item, value, null);
            }
        }
    }

    public static class Saver
    {
        public static void Save<T>(T item)
        {
            // The insert's RETURNING row is filled back into the same item, so it gains its Id and
            // database defaults.
            Executor.Run(SQLCommandFactory.Current.Insert(item).CreateCommand(null), false, record => Loader.Fill(record, item));
        }

        public static void Update<T>(T item, ColumnMapping column)
        {
            Executor.Run(SQLCommandFactory.Current.Update(item, column).CreateCommand(null), false, null);
        }
    }

    public static class SaverWC
    {
        public static void SaveInTransaction<T>(T item, IDbConnection connection)
        {
            Executor.Run(SQLCommandFactory.Current.Insert(item).CreateCommand(connection), true, record => Loader.Fill(record, item));
        }

        public static void UpdateInTransaction<T>(T item, IDbConnection connection, ColumnMapping column)
        {
            Executor.Run(SQLCommandFactory.Current.Update(item, column).CreateCommand(connection), true, null);
        }
    }

    public static class Remover
    {
        public static void Delete<T>(T item)
        {
            Executor.Run(SQLCommandFactory.Current.Delete(item).CreateCommand(null), false, null);
        }
    }

    public static class RemoverWC
    {
        public static void DeleteInTransaction<T>(T item, IDbConnection connection)
        {
            Executor.Run(SQLCommandFactory.Current.Delete(item).CreateCommand(connection), true, null);
        }
    }

    internal static class Executor
    {
        /// <summary>
        /// Runs the command and hands each row to read. A closed connection is opened and closed
        /// again; in a transaction a failing statement is rolled back and its exception goes on.
        /// </summary>
        public static void Run(IDbCommand command, bool inTransaction, Action<IDataRecord> read)
        {
            var connection = command.Connection;
            // Records whether this call opened the connection, so it closes only what it opened. A
            // connection the caller opened stays open afterwards.
            var opened = connection.State == ConnectionState.Closed;
            if (opened)
                connection.Open();
            // The transaction can begin only once the connection is open.
            var transaction = inTransaction ? connection.BeginTransaction() : null;
            try
            {
                command.Transaction = transaction;
                // Updates and deletes also run through ExecuteReader. When no rows come back, read
                // is never called.
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        if (read != null)
                            read(reader);
                if (transaction != null)
                    transaction.Commit();
            }
            catch
            {
                if (transaction != null)
                    transaction.Rollback();
                // The rethrow keeps the original exception after the rollback.
                throw;
            }
            finally
            {
                if (opened)
                    connection.Close();
            }
        }
    }
}
