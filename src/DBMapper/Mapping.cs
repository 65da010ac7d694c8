using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace DBMapper
{
    public delegate IDbConnection GetConnectionMethod();

    /// <summary>
    /// Names the table of a class; without it the table has the class's name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TableAttribute : Attribute
    {
        public TableAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>
    /// The row's key, assigned by the database on insert.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IdentityAttribute : Attribute
    {
    }

    /// <summary>
    /// A value the database fills in (a default or a computed column); never inserted.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class GeneratedAttribute : Attribute
    {
    }

    public class ColumnMapping
    {
        public ColumnMapping(PropertyInfo property)
        {
            Property = property;
            IsIdentity = property.IsDefined(typeof(IdentityAttribute), true);
            IsGenerated = property.IsDefined(typeof(GeneratedAttribute), true);
        }

        public PropertyInfo Property { get; private set; }
        public bool IsIdentity { get; private set; }
        public bool IsGenerated { get; private set; }

        public string Name
        {
            get { return Property.Name; }
        }
    }

    public class TableMapping
    {
        public TableMapping(Type type)
        {
            var table = (TableAttribute)type.GetCustomAttributes(typeof(TableAttribute), true).FirstOrDefault();
            DBTable = table == null ? type.Name : table.Name;
            // Every public read-write property is a column of the same name.
            Columns = type.GetProperties()
                .Where(p => p.CanRead && p.CanWrite)
                .Select(p => new ColumnMapping(p))
                .ToList();
            Identity = Columns.FirstOrDefault(c => c.IsIdentity);
        }

        public string DBTable { get; private set; }
        public List<ColumnMapping> Columns { get; private set; }
        public ColumnMapping Identity { get; private set; }

        /// <summary>
        /// True while the property still holds its type's default value.
        /// </summary>
        public bool IsDefaultValue(object item, PropertyInfo property)
        {
            var type = property.PropertyType;
            return Equals(property.GetValue(item, null), type.IsValueType ? Activator.CreateInstance(type) : null);
        }
    }

    public static class MapStorage
    {
        private static Dictionary<Type, TableMapping> mappings_ = new Dictionary<Type, TableMapping>();

        public static TableMapping Get<T>()
        {
            lock (mappings_)
            {
                TableMapping mapping;
                if (!mappings_.TryGetValue(typeof(T), out mapping))
                    mappings_[typeof(T)] = mapping = new TableMapping(typeof(T));
                return mapping;
            }
        }
    }
}
