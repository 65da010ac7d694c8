/*
 * Declares the loader delegates used by Bind: LoadMethod receives PageSize, Page and Order, and
 * LoadAllMethod takes no arguments.
 */
using System.Collections.Generic;
using DBMapper;
using System.Linq.Expressions;
using System.Windows.Forms;

namespace Utils
{
    public partial class DataGrid<T> : IDataGrid
        where T : new()
    {
        public delegate List<T1> LoadMethod<T1>(int? pageSize = null, int? page = null, SqlOrder<T1> order = null) where T1 : new();
        public delegate List<T1> LoadAllMethod<T1>();
    }
}
