using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace DBMapper
{
    /// <summary>
    /// A select of every row of T's table, narrowed by Where and sorted by Order.
    /// </summary>
    public class SQLQuery<T> where T : new()
    {
        internal List<KeyValuePair<string, object[]>> Conditions = new List<KeyValuePair<string, object[]>>();

        public SqlOrder<T> Order { get; set; }

        /// <summary>
        /// Adds an SQL condition; {0}, {1}... in it stand for the values, which go as parameters.
        /// Conditions are joined with AND.
        /// </summary>
        public SQLQuery<T> Where(string condition, params object[] values)
        {
            Conditions.Add(new KeyValuePair<string, object[]>(condition, values));
            return this;
        }
    }

    /// <summary>
    /// One column of T and its direction.
    /// </summary>
    public class SqlOrder<T> where T : new()
    {
        public SqlOrder(Expression<Func<T, object>> column, bool descending = false)
        {
            Column = Utils.DataGrid<T>.GetMember(column);
            Descending = descending;
        }

        public PropertyInfo Column { get; private set; }
        public bool Descending { get; private set; }
    }
}
