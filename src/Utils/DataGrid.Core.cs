/*
 * Binds objects of type T, described by their mapped columns, into a grid and keeps them in step
 * with the database. The constructor picks columns from the mapping. Bind loads items from one of
 * several sources and passes each row through ItemIndex and then FillLine, which reports every
 * cell through OnCellBound. A single pending new item can be created, then saved or cancelled, and
 * deletes are refused while it exists. ItemIndex must be assigned before any binding or lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBMapper;
using System.Reflection;
using System.Linq.Expressions;
using System.Windows.Forms;
using System.Data;

namespace Utils
{
    public partial class DataGrid<T> : IDataGrid
        where T : new()
    {
        public event DataGridInit OnInit;
        public event DataGridEvent NewItemModeChanged;
        public event DataGridCellBound OnCellBound;

        /// <summary>
        /// When null, database calls go through the connectionless services; otherwise it is
        /// invoked anew for each load, save, update or delete.
        /// </summary>
        public GetConnectionMethod GetConnection { get; set; }

        public int GetIndex(object item)
        {
            return ItemIndex.GetIndex(item);
        }

        public object GetItem(int rowIndex)
        {
            return ItemIndex.GetItem(rowIndex);
        }

        public IDataGridItemIndex ItemIndex
        {
            // Bind, GetIndex, GetItem, Delete and the new-item methods all go through this getter,
            // so an index must be assigned first or they throw.
            get
            {
                if (index_ == null)
                    throw new Exception("Item Index is not assigned");

                return index_;
            }
            set
            {
                index_ = value;
            }
        }

        public object NewItem
        {
            get
            {
                return newItem_;
            }
        }

        public void Init()
        {
            if (OnInit != null)
                OnInit(this.Columns);
        }

        private Dictionary<string, DataGridColumn> columns_ = new Dictionary<string, DataGridColumn>();
        private IDataGridItemIndex index_;

        private T newItem_ = default(T);

        public DataGrid(string title = null, params Expression<Func<T, object>>[] columns)
        {
            title_ = title;
            // With no expressions the filter is empty and every mapped column is kept; otherwise
            // only properties named in the expressions remain.
            var filtered = GetMembers(columns);

            // IsNotNull starts true only for non-nullable value types: int gives true, int? gives
            // false as a Nullable<>, and string gives false as a reference type; each key and
            // initial Caption is the property name.
            columns_ = MapStorage.Get<T>().Columns
                .Where(c => !filtered.Any() || filtered.Any(f => f.Name == c.Property.Name))
                .ToDictionary(x => x.Property.Name,
                    x => new DataGridColumn(x) { Caption = x.Property.Name, IsNotNull = x.Property.PropertyType.IsValueType && (!x.Property.PropertyType.IsGenericType ||  !x.Property.PropertyType.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))})
                ;
        }

        public LoadMethod<T> Load { get; set; }
        public LoadAllMethod<T> LoadAll { get; set; }

        public int? PageSize { get; set; }
        public int? Page { get; set; }
        public SqlOrder<T> Order { get; set; }
        public FilterPanel<T> FilterPanel { get; set; }
        
        public IFilterPanel GetFilterPanel
        {
            get
            {
                return this.FilterPanel;
            }
        }

        public Type Type
        {
            get
            {
                return typeof(T);
            }
        }

        private String title_;
        public String Title
        {
            get
            {
                // Falls back to the mapped table name on first read and caches it in title_, so
                // later reads return the cached name.
                return title_ ?? (title_ = MapStorage.Get<T>().DBTable);
            }
            set
            {
                title_ = value;
            }
        }

        /// <summary>
        /// Convert expressions to members
        /// </summary>
        /// <param name="properties"></param>
        /// <returns></returns>
        public static List<PropertyInfo> GetMembers(params Expression<Func<T, object>>[] properties)
        {
            // A null array gives an empty list; otherwise each expression must resolve through
            // GetMember or the whole call throws.
            return properties == null ? new List<PropertyInfo>() : properties
                .Select(p => GetMember(p))
                .ToList();
        }

        /// <summary>
        /// Convert expression to member
        /// </summary>
        /// <param name="property"></param>
        /// <returns></returns>
        public static PropertyInfo GetMember(Expression<Func<T, object>> property)
        {
            if (property == null) throw new ArgumentNullException("method");
            MemberExpression memberExpr = null;

            // A lambda returning object boxes a value-type property, so x => x.Id with an int Id
            // has a Convert node around the member access; reference-type properties give the
            // member access directly. Any other body shape leaves memberExpr null and raises
            // ArgumentException.
            if (property.Body.NodeType == ExpressionType.Convert)
            {
                memberExpr = ((UnaryExpression)property.Body).Operand as MemberExpression;
            }
            else if (property.Body.NodeType == ExpressionType.MemberAccess)
            {
                memberExpr = property.Body as MemberExpression;
            }

            if (memberExpr == null) throw new ArgumentException("method");
            return (PropertyInfo)memberExpr.Member;
        }

        public List<DataGridColumn> Columns
        {
            get
            {
                // Builds a new list from the dictionary on each read; FillLine and EditCell both
                // index into this list, so column positions match as long as columns_ is not
                // changed in between.
                return columns_.Values.ToList();
            }
        }

        /// <summary>
        /// Gets column by lambda expression
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        public DataGridColumn Get(Expression<Func<T, object>> column)
        {
            var prop = GetMember(column);
            // Throws KeyNotFoundException when the property was excluded or never mapped; NotNull
            // behaves the same way.
            return columns_[prop.Name];
        }

        /// <summary>
        /// Excludes columns by lambda expression
        /// </summary>
        /// <param name="columns"></param>
        public void Exclude(params Expression<Func<T, object>>[] columns)
        {
            var filtered = GetMembers(columns);
            if (filtered.Any())
                filtered.ForEach(f => columns_.Remove(f.Name));
        }

        /// <summary>
        /// Set NotNull columns by lambda expression
        /// </summary>
        /// <param name="columns"></param>
        public void NotNull(params Expression<Func<T, object>>[] columns)
        {
            var filtered = GetMembers(columns);
            if (filtered.Any())
                filtered.ForEach(f => columns_[f.Name].IsNotNull = true);
        }

        public void Bind()
        {
            Bind(null);
        }

        public void Bind(List<object> items)
        {
            // Sources are tried in order: explicit items, Load with the paging and order settings,
            // LoadAll, then DefaultLoad; explicit items must all be T or Cast throws during
            // enumeration.
            if( items != null)
                BindData(items.Cast<T>());
            else if (Load != null)
                BindData(Load(PageSize, Page, Order));            
            else if (LoadAll != null)
                BindData(LoadAll());            
            else
                BindData(DefaultLoad());
        }

        protected List<T> DefaultLoad()
        {
            // When the filter panel applies on the database its query narrows the select;
            // otherwise all rows are selected and BindData filters them in memory.
            var query = (FilterPanel != null && FilterPanel.ApplyOnDB) ? FilterPanel.Query() : new SQLQuery<T>();
            var cmd = SQLCommandFactory.Current.Select<T>(query);
            var dbcmd = cmd.CreateCommand(GetConnection == null ? null : GetConnection());

            return DBMapper.Service.Loader.LoadList<T>(dbcmd);
        }

        protected void BindData(IEnumerable<T> items)
        {
            // Clearing first makes a rebind replace the rows rather than append to them.
            ItemIndex.Clear();

            // The in-memory filter is used only when the panel does not apply on the database, so
            // with ApplyOnDB and a custom Load no filtering happens here.
            var filters = (FilterPanel != null && !FilterPanel.ApplyOnDB) ? FilterPanel : null;
            foreach (var it in items)
            {
                if (filters == null || filters.IsValid(it))
                    AddItem(it);
            }
        }

        /// <summary>
        /// Add item
        /// </summary>
        /// <param name="it"></param>
        protected void AddItem(T it)
        {
            ItemIndex.Add(it);
            FillLine(it);
        }

        /// <summary>
        /// insert item
        /// </summary>
        /// <param name="it"></param>
        protected void InsertItem(T it)
        {
            ItemIndex.Insert(it);
            FillLine(it);
        }

        protected string ValueToString(DataGridColumn column, object value)
        {
            // A converter takes precedence over Format; with no format the value is concatenated
            // to a string, so null becomes an empty string. Example: Format "N2" and 3.5 build
            // "{0:N2}", giving "3.50" in a culture using a dot.
            return column.ToStringConverter != null ? column.ToStringConverter(value, column.Format) : (string.IsNullOrEmpty(column.Format) ? "" + value : string.Format("{0:" + column.Format + "}", value));
        }

        protected void FillLine(T item)
        {
            var colIndex = 0;
            foreach (var column in Columns)
            {                
                var value = column.Property.Property.GetValue(item, null);
                var valueAsString = ValueToString(column, value);
                // An identity column still at its default value, such as the key of an unsaved new
                // item, is shown as "*" instead of its value.
                if (column.Property.IsIdentity && MapStorage.Get<T>().IsDefaultValue(item, column.Property.Property))
                    valueAsString = "*";

                // colIndex advances only when a handler is attached, and it is the position in
                // Columns that EditCell expects back.
                if( OnCellBound != null)
                    OnCellBound(item, colIndex++, value, valueAsString);
            }
        }

        #region New item

        public bool IsNewItemMode
        {
            get
            {
                return newItem_ != null;
            }
        }

        /// <summary>
        /// Creates and inserts new item
        /// </summary>
        public void CreateNewItem()
        {
            // Columns with SetDefaultValue are filled here and are refused later by EditCell. The
            // item is inserted into the index and drawn before the mode-change event fires.
            newItem_ = new T();
            foreach (var column in Columns)
                if (column.SetDefaultValue != null)
                    column.Property.Property.SetValue(newItem_, column.SetDefaultValue(), null);

            InsertItem(newItem_);

            if (NewItemModeChanged != null)
                NewItemModeChanged();
        }

        /// <summary>
        /// save new item to DB. 
        /// </summary>
        /// <param name="error"></param>
        /// <returns></returns>
        public bool SaveNewItem(ref string error)
        {
            if (IsNewItemMode)
            {
                try
                {
                    // On any exception the item stays pending, error receives the message and
                    // false is returned; outside new-item mode nothing is saved and true is
                    // returned.
                    if (GetConnection == null)
                        DBMapper.Service.Saver.Save(newItem_);
                    else
                        DBMapper.Service.SaverWC.SaveInTransaction<T>(newItem_, GetConnection());

                    FillLine(newItem_);

                    newItem_ = default(T);
                    if (NewItemModeChanged != null)
                        NewItemModeChanged();

                    return true;
                }
                catch (Exception exc)
                {
                    error = exc.Message;
                    return false;
                }
            }
            else return true;
        }

        /// <summary>
        /// cancel new item creation
        /// </summary>
        public void CancelNewItem()
        {
            if (IsNewItemMode)
            {
                // Only the index entry is removed; the item was never stored, so no database call
                // is made.
                ItemIndex.Delete(newItem_);

                newItem_ = default(T);

                if (NewItemModeChanged != null)
                    NewItemModeChanged();
            }
        }

        #endregion


        /// <summary>
        /// delete items from DB
        /// </summary>
        /// <param name="item"></param>
        public bool Delete(object item, ref string error)
        {
            if (IsNewItemMode)
            {
                error = "Can't delete while new item not saved or cancelled";
                return false;
            }

            try
            {
                // The database delete runs first, so the row leaves the index only when it
                // succeeds; on failure error gets the message and the row stays.
                if (GetConnection == null)
                    DBMapper.Service.Remover.Delete((T)item);
                else
                    DBMapper.Service.RemoverWC.DeleteInTransaction<T>((T)item, GetConnection());

                ItemIndex.Delete(item);
                return true;
            }
            catch (Exception exc)
            {
                error = exc.Message;
                return false;
            }
        }
    }
}
