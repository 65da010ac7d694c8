/*
 * Test helpers that open the example grid on its own SQLite file, run SQL on the current
 * connection, and drive modal dialogs. Show arms a polling timer through Answer before calling
 * open, because open blocks inside ShowDialog. On a tick the timer finds the new visible form,
 * runs the body, keeps any exception and closes the form so open can return. The kept error is
 * then rethrown after open returns. Test parallelization is off for the assembly, since these
 * helpers depend on the process-wide open-forms list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DBMapper;
using Example;
using Utils;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Utils.Tests
{
    /// <summary>
    /// Opens the example's grid on a new SQLite file and drives its forms with timers while
    /// ShowDialog runs.
    /// </summary>
    static class Ui
    {
        public static DataGrid<Customer> NewGrid(string seed = null)
        {
            // A new Guid names each database file, so every grid starts on an empty file of its
            // own.
            var grid = Program.CreateGrid(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db"));
            if (seed != null)
                Sql(seed);
            return grid;
        }

        public static object Sql(string sql)
        {
            var connection = SQLCommandFactory.Current.GetConnection();
            // Opens the connection only when it is closed and closes only what it opened, so a
            // connection that is already open stays open. The result is ExecuteScalar's first
            // column of the first row.
            var opened = connection.State == System.Data.ConnectionState.Closed;
            if (opened) connection.Open();
            try
            {
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = sql;
                    return cmd.ExecuteScalar();
                }
            }
            finally
            {
                if (opened) connection.Close();
            }
        }

        /// <summary>
        /// Calls open, which shows a DataGridDialog, runs body on that dialog and its grid, then
        /// closes the dialog.
        /// </summary>
        public static T Show<T>(Func<T> open, Action<Form, DataGridView> body)
        {
            Exception error = null;
            Answer(form =>
            {
                // Single needs exactly one DataGridView on the form. Any exception is stored, not
                // thrown out of the timer tick.
                try { body(form, Find<DataGridView>(form).Single()); }
                catch (Exception e) { error = e; }
                // Closing the dialog ends ShowDialog, which lets open() return its result.
                if (!form.IsDisposed) form.Close();
            });
            var result = open();
            // The original exception stays reachable as the inner exception.
            if (error != null) throw new Exception("in the dialog", error);
            return result;
        }

        public static void Show(IDataGrid grid, Action<Form, DataGridView> body)
        {
            Show(() => DataGridDialog.Open(grid), body);
        }

        /// <summary>
        /// Acts on the next form that opens, once it is shown.
        /// </summary>
        public static Timer Answer(Action<Form> act)
        {
            // Forms that are already open are recorded, so only a newly shown form triggers act.
            // The timer stops before acting, so act runs once.
            var before = Application.OpenForms.Cast<Form>().ToList();
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && !before.Contains(f));
                if (form == null) return;
                timer.Stop();
                act(form);
            };
            timer.Start();
            return timer;
        }

        public static IEnumerable<TControl> Find<TControl>(Control root) where TControl : Control
        {
            // Searches depth-first, also looking inside controls that match.
            return root.Controls.Cast<Control>().SelectMany(c => (c is TControl ? new[] { (TControl)c } : new TControl[0]).Concat(Find<TControl>(c)));
        }

        public static string[] Column(DataGridView view, string name)
        {
            // Each cell value is cast to string, so a non-string value throws and a null value
            // stays null.
            return view.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[name].Value).ToArray();
        }
    }
}
