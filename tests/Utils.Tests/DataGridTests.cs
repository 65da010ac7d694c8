/*
 * Drives the example's DataGrid<Customer> and its dialogs against a SQLite file: browsing, column
 * setup, filtering, adding, editing, refused edits, failed writes, deleting, single selection,
 * paging and a caller-owned connection. Tests hand Ui.Answer the action for the next modal dialog
 * before the step that opens it; Edit pairs this with EditCell. Most tests check both the view's
 * cells and the rows read back with raw SQL. Visitor maps the same table with a nullable number,
 * and PhoneSearchFilterPanel overrides the text search's row test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Forms;
using DBMapper;
using Example;
using Mono.Data.Sqlite;
using Utils.Dialog;
using Xunit;

namespace Utils.Tests
{
    /// <summary>
    /// The example's table mapped with a nullable number.
    /// </summary>
    [Table("Customers")]
    public class Visitor
    {
        [Identity]
        public long Id { get; set; }
        /// <summary>
        /// Fill converts the stored integer to int for this int? property, which the Visitor edit
        /// test relies on.
        /// </summary>
        public int? Visits { get; set; }
    }

    /// <summary>
    /// Keeps the rows whose phone, cleaned, contains the cleaned search.
    /// </summary>
    class PhoneSearchFilterPanel : TextSearchFilterPanel<Customer>
    {
        public override bool IsValid(Customer item)
        {
            // Rows with a null phone are rejected before cleaning. The test expects "123-45" to
            // match Ann's "(555) 123-4567" and "987" to match no row.
            return item.Phone != null && phoneClear(item.Phone).Contains(phoneClearSearch);
        }
    }

    public class DataGridTests
    {
        /// <summary>
        /// Ann has every seeded field set, while Bob has NULL phone, birthday and tags, which the
        /// empty-value cases rely on.
        /// </summary>
        const string Seed = "INSERT INTO Customers (Name, Phone, Visits, Birthday, Active, Tags) VALUES"
            + " ('Ann', '(555) 123-4567', 3, '2001-02-03', 1, 'x'), ('Bob', NULL, 5, NULL, 0, NULL)";

        static int Col(DataGrid<Customer> grid, Expression<Func<Customer, object>> column)
        {
            // The index in grid.Columns is what EditCell and the view's cell indexer take.
            return grid.Columns.IndexOf(grid.Get(column));
        }

        /// <summary>
        /// Edits the cell through its dialog: fill sets the dialog as a user would, then OK.
        /// </summary>
        static void Edit(DataGrid<Customer> grid, object item, Expression<Func<Customer, object>> column, Action<Form> fill)
        {
            // The answer is registered first because EditCell opens a modal dialog that blocks
            // until closed.
            Ui.Answer(f => { fill(f); ((Button)f.AcceptButton).PerformClick(); });
            grid.EditCell(item, Col(grid, column));
        }

        [Fact]
        public void Browse_ShowsMappedColumnsTitleAndFormattedCells()
        {
            var grid = Ui.NewGrid(Seed);
            Ui.Show(grid, (form, view) =>
            {
                Assert.Equal("Customers", form.Text);
                // A star is expected on Name, made NotNull in CreateGrid, and on Id, Visits and
                // Active, whose properties are non-nullable value types.
                Assert.Equal(new[] { "*Id", "Created", "*Name", "Phone", "*Visits", "Birthday", "*Active", "Status", "Tags", "Password", "Owner" },
                    view.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
                Assert.Equal(new[] { "Ann", "Bob" }, Ui.Column(view, "Name"));
                // Bob's NULL birthday shows as an empty cell; Ann's uses the yyyy-MM-dd format.
                Assert.Equal(new[] { "2001-02-03", "" }, Ui.Column(view, "Birthday"));
                Assert.Equal(new[] { "True", "False" }, Ui.Column(view, "Active"));
            });
        }

        [Fact]
        public void Columns_NamedLessExcluded_ConverterBeforeFormat_WidthFitsColumns()
        {
            Ui.NewGrid(Seed);
            // Only the listed properties become columns, and Phone is then excluded, leaving Name
            // and Visits.
            var grid = new DataGrid<Customer>("People", x => x.Name, x => x.Visits, x => x.Phone);
            grid.Exclude(x => x.Phone);
            grid.Get(x => x.Visits).Format = "000";
            // The converter gets the raw value and the Format text, so "000:3" shows the format is
            // passed along, not applied first.
            grid.Get(x => x.Visits).ToStringConverter = (value, format) => format + ":" + value;
            Ui.Show(() => DataGridDialog.Open(grid, width: 0), (form, view) =>
            {
                Assert.Equal("People", form.Text);
                Assert.Equal(new[] { "Name", "Visits" }, view.Columns.Cast<DataGridViewColumn>().Select(c => c.Name));
                Assert.Equal(new[] { "000:3", "000:5" }, Ui.Column(view, "Visits"));
                // With width 0 the form is expected to fit its columns: row headers, plus 100,
                // plus each column's width plus 5.
                Assert.Equal(view.RowHeadersWidth + 100 + view.Columns.Cast<DataGridViewColumn>().Sum(c => c.Width + 5), form.Width);
            });
        }

        [Fact]
        public void Filter_InMemory_KeepsRowsWhoseTextContainsTheSearch()
        {
            var grid = Ui.NewGrid(Seed);
            Ui.Show(grid, (form, view) =>
            {
                // " aN " is expected to match "Ann", and typing refreshes because CreateGrid sets
                // RefreshOnChange.
                Ui.Find<TextBox>(form).Single().Text = " aN ";
                Assert.Equal(new[] { "Ann" }, Ui.Column(view, "Name"));
            });

            grid = Ui.NewGrid(Seed);
            grid.FilterPanel = new PhoneSearchFilterPanel { RefreshOnChange = true };
            Ui.Show(grid, (form, view) =>
            {
                var search = Ui.Find<TextBox>(form).Single();
                search.Text = "123-45";
                Assert.Equal(new[] { "Ann" }, Ui.Column(view, "Name"));
                search.Text = "987";
                Assert.Empty(Ui.Column(view, "Name"));
            });
        }

        [Fact]
        public void Filter_ApplyOnDB_FiltersWithTheQueryInSql()
        {
            var grid = Ui.NewGrid(Seed);
            // The typed "Ann" doesn't decide the result here: after Find, the query's Visits > 4
            // keeps only Bob, whose Visits is 5.
            grid.FilterPanel = new TextSearchFilterPanel<Customer> { ApplyOnDB = true, CreateQuery = () => new SQLQuery<Customer>().Where("Visits > {0}", 4) };
            Ui.Show(grid, (form, view) =>
            {
                Ui.Find<TextBox>(form).Single().Text = "Ann";
                Ui.Find<Button>(form).Single(b => b.Text == "Find").PerformClick();
                Assert.Equal(new[] { "Bob" }, Ui.Column(view, "Name"));
            });
        }

        [Fact]
        public void Add_SavesNewRowWithDefaults_ShowsDatabaseValues_FailureShown_CancelRemoves()
        {
            var grid = Ui.NewGrid();
            Ui.Show(grid, (form, view) =>
            {
                var toolbar = Ui.Find<ToolStrip>(form).Single().Items;
                // Toolbar buttons are used by position: 0 adds a new row, 1 saves it and 2 cancels
                // it.
                toolbar[0].PerformClick();
                // The pending row shows "*" for its identity and already carries the Owner
                // default.
                Assert.Equal("*", view[Col(grid, x => x.Id), 0].Value);
                Assert.Equal(Environment.UserName, view[Col(grid, x => x.Owner), 0].Value);

                var shown = false;
                Ui.Answer(f => { shown = true; f.Close(); });
                // Saving without a Name fails, the error dialog is shown, and the grid stays in
                // new-item mode.
                toolbar[1].PerformClick();
                Assert.True(shown && grid.IsNewItemMode);

                ((Customer)grid.NewItem).Name = "Ann";
                toolbar[1].PerformClick();
                Assert.False(grid.IsNewItemMode);
                // On the empty table the first insert gets Id 1 from the RETURNING row, and
                // Created comes back filled by the column default.
                Assert.Equal("1", view[Col(grid, x => x.Id), 0].Value);
                Assert.NotEqual("", view[Col(grid, x => x.Created), 0].Value);
                Assert.Equal("Ann " + Environment.UserName, Ui.Sql("SELECT Name || ' ' || Owner FROM Customers WHERE Created IS NOT NULL"));

                toolbar[0].PerformClick();
                // A second new row that is cancelled leaves only the saved Ann.
                toolbar[2].PerformClick();
                Assert.Equal(new[] { "Ann" }, Ui.Column(view, "Name"));
            });
        }

        [Fact]
        public void Edit_WritesEachKindOfCellThroughItsEditor()
        {
            var grid = Ui.NewGrid(Seed);
            Ui.Show(grid, (form, view) =>
            {
                object ann = grid.GetItem(0), bob = grid.GetItem(1);
                // Existing rows are written even while a new row is pending.
                grid.CreateNewItem();
                // The padded " Anna " is expected to be stored trimmed as "Anna".
                Edit(grid, ann, x => x.Name, f => ((AskText)f).Value = " Anna ");
                // Digits typed through the mask are expected to be stored as "(555) 987-6543".
                Edit(grid, ann, x => x.Phone, f => { Assert.Equal("(000) 000-0000", ((AskText)f).Mask); ((AskText)f).Value = "5559876543"; });
                Edit(grid, ann, x => x.Visits, f => ((AskText)f).Value = "7");
                // Unchecking the picker clears the date, so IFNULL gives '' in the check below.
                Edit(grid, ann, x => x.Birthday, f => Ui.Find<DateTimePicker>(f).Single().Checked = false);
                // Only the date part is kept, so the 13:45 time is dropped, as checked on Bob's
                // item.
                Edit(grid, bob, x => x.Birthday, f => Ui.Find<DateTimePicker>(f).Single().Value = new DateTime(2020, 5, 6, 13, 45, 0));
                Edit(grid, ann, x => x.Status, f => Ui.Find<ListBox>(f).Single().SelectedIndex = 2);
                // Ticking "w" joins the existing "x", and the pair is stored as "w,x" with the
                // default delimiter.
                Edit(grid, ann, x => x.Tags, f => Ui.Find<CheckedListBox>(f).Single().SetItemChecked(0, true));
                Edit(grid, ann, x => x.Password, f => ((AskText)f).Value = "secret");
                // Active has the default SwitchByClick editor, so this opens no dialog and toggles
                // the seeded 1 to 0.
                grid.EditCell(ann, Col(grid, x => x.Active));

                Assert.Equal("Anna|(555) 987-6543|7||Lost|w,x|2bb80d537b1da3e38bd30361aa855686bde0eacd7162fef6a25fe97bf527a25b|0",
                    Ui.Sql("SELECT Name || '|' || Phone || '|' || Visits || '|' || IFNULL(Birthday, '') || '|' || Status || '|' || Tags || '|' || Password || '|' || Active FROM Customers WHERE Name = 'Anna'"));
                Assert.Equal(new DateTime(2020, 5, 6), ((Customer)bob).Birthday);
                // The pending new row is listed first with an empty name.
                Assert.Equal(new[] { "", "Anna", "Bob" }, Ui.Column(view, "Name"));
            });

            var visitors = new DataGrid<Visitor>();
            Ui.Show(visitors, (form, view) =>
            {
                Ui.Answer(f => { ((AskText)f).Value = "9"; ((Button)f.AcceptButton).PerformClick(); });
                visitors.EditCell(visitors.GetItem(1), visitors.Columns.IndexOf(visitors.Get(x => x.Visits)));
            });
            // SQLite hands the integer back as a long, hence 9L.
            Assert.Equal(9L, Ui.Sql("SELECT Visits FROM Customers WHERE Id = 2"));
        }

        [Fact]
        public void Edit_RefusesIdentityGeneratedDefaultedColumnsEmptyNotNullAndNonNumbers()
        {
            var grid = Ui.NewGrid(Seed);
            Ui.Show(grid, (form, view) =>
            {
                var ann = grid.GetItem(0);
                var opened = false;
                // Editing the identity, generated and defaulted columns must open no dialog; the
                // watch is stopped before the later edits register their own answers.
                var watch = Ui.Answer(f => { opened = true; f.Close(); });
                grid.EditCell(ann, Col(grid, x => x.Id));
                grid.EditCell(ann, Col(grid, x => x.Created));
                grid.EditCell(ann, Col(grid, x => x.Owner));
                watch.Stop();
                Assert.False(opened);

                var refused = false;
                // The inner answer handles the message box raised after OK. Blank text for a
                // NotNull column is refused, and the database keeps "Ann".
                Edit(grid, ann, x => x.Name, f => { ((AskText)f).Value = "  "; Ui.Answer(m => { refused = true; m.Close(); }); });
                Assert.True(refused);
                Assert.Equal("Ann", Ui.Sql("SELECT Name FROM Customers WHERE Id = 1"));

                refused = false;
                // Non-numeric text for an int column is refused, and the item keeps 3.
                Edit(grid, ann, x => x.Visits, f => { ((AskText)f).Value = "many"; Ui.Answer(m => { refused = true; m.Close(); }); });
                Assert.True(refused);
                Assert.Equal(3, ((Customer)ann).Visits);
            });
        }

        [Fact]
        public void Edit_FailedWriteIsShownAndPutBack()
        {
            var grid = Ui.NewGrid(Seed);
            Ui.Show(grid, (form, view) =>
            {
                var ann = (Customer)grid.GetItem(0);
                // Dropping the table makes the next write fail.
                Ui.Sql("DROP TABLE Customers");
                var shown = false;
                Ui.Answer(f => { shown = true; f.Close(); });
                // The failed toggle shows an error and puts the old value back in both the item
                // and the cell.
                grid.EditCell(ann, Col(grid, x => x.Active));
                Assert.True(shown);
                Assert.True(ann.Active);
                Assert.Equal("True", view[Col(grid, x => x.Active), 0].Value);
            });
        }

        [Fact]
        public void Delete_RemovesRowFromDatabaseAndGrid_RefusedWhileNewRowPending()
        {
            var grid = Ui.NewGrid(Seed);
            Ui.Show(grid, (form, view) =>
            {
                var error = "";
                grid.CreateNewItem();
                // Deleting is refused with an error message while a new row is pending.
                Assert.False(grid.Delete(grid.GetItem(1), ref error));
                Assert.NotEmpty(error);
                grid.CancelNewItem();

                // After the cancel, the delete succeeds; error is the assert message if it
                // doesn't.
                Assert.True(grid.Delete(grid.GetItem(0), ref error), error);
                Assert.Equal(new[] { "Bob" }, Ui.Column(view, "Name"));
                Assert.Equal("Bob", Ui.Sql("SELECT group_concat(Name) FROM Customers"));
            });
        }

        [Fact]
        public void SelectSingle_ReturnsDoubleClickedRow_OrNullWhenClosed()
        {
            // The protected double-click handler is invoked by reflection on row 1, column 0,
            // which is Bob.
            var picked = Ui.Show(() => DataGridDialog.SelectSingle(Ui.NewGrid(Seed)), (form, view) =>
                typeof(DataGridView).GetMethod("OnCellMouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(view, new object[] { new DataGridViewCellMouseEventArgs(0, 1, 0, 0, new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0)) }));
            Assert.Equal("Bob", picked.Name);
            // Closing the dialog without picking gives null.
            Assert.Null(Ui.Show(() => DataGridDialog.SelectSingle(Ui.NewGrid(Seed)), (form, view) => { }));
        }

        [Fact]
        public void Bind_LoadWithPageAndOrder_LoadAll()
        {
            var grid = Ui.NewGrid(Seed);
            grid.PageSize = 1;
            grid.Page = 1;
            grid.Order = new SqlOrder<Customer>(x => x.Name, true);
            // The descending name order gives Bob, Ann; page 1 of size 1 skips one row and takes
            // one, leaving Ann.
            grid.Load = (size, page, order) => DBMapper.Service.Loader.LoadList<Customer>(
                SQLCommandFactory.Current.Select(new SQLQuery<Customer> { Order = order }).CreateCommand(null))
                .Skip(size.Value * page.Value).Take(size.Value).ToList();
            Ui.Show(grid, (form, view) =>
            {
                Assert.Equal(new[] { "Ann" }, Ui.Column(view, "Name"));
                // With Load cleared, Bind falls back to LoadAll; Bind with a list shows exactly
                // that list.
                grid.Load = null;
                grid.LoadAll = () => new List<Customer> { new Customer { Name = "Cy" } };
                grid.Bind();
                Assert.Equal(new[] { "Cy" }, Ui.Column(view, "Name"));
                grid.Bind(new List<object> { new Customer { Name = "Di" } });
                Assert.Equal(new[] { "Di" }, Ui.Column(view, "Name"));
            });
        }

        [Fact]
        public void GetConnection_CarriesEveryReadAndWrite_FailedWriteRolledBack()
        {
            var grid = Ui.NewGrid(Seed);
            var connection = SQLCommandFactory.Current.GetConnection();
            // Clearing the default connection means any command not built on grid.GetConnection's
            // connection has none to use.
            SQLCommandFactory.Current.GetConnection = null;
            grid.GetConnection = () => connection;
            // Opened beforehand, so Executor never closes it; the check after the dialog confirms
            // it is still open.
            connection.Open();
            Ui.Show(grid, (form, view) =>
            {
                var error = "";
                grid.CreateNewItem();
                // Inserting without a Name hits the table's NOT NULL constraint, and the error
                // text carries that message.
                Assert.False(grid.SaveNewItem(ref error));
                Assert.Contains("NOT NULL", error);
                ((Customer)grid.NewItem).Name = "Cy";
                Assert.True(grid.SaveNewItem(ref error), error);
                grid.EditCell(grid.GetItem(1), Col(grid, x => x.Active));
                Assert.True(grid.Delete(grid.GetItem(2), ref error), error);
                grid.Bind();
                // The saved row sits first, so index 1 is Ann, toggled off, and index 2 is Bob,
                // deleted; "Ann0,Cy0" below confirms both.
                Assert.Equal(new[] { "Ann", "Cy" }, Ui.Column(view, "Name"));
            });
            Assert.Equal(System.Data.ConnectionState.Open, connection.State);
            connection.Close();
            // A separate connection sees the changes, so the writes made through the shared
            // connection were committed.
            using (var other = new SqliteConnection(connection.ConnectionString))
            {
                other.Open();
                var cmd = other.CreateCommand();
                cmd.CommandText = "SELECT group_concat(Name || Active) FROM Customers";
                Assert.Equal("Ann0,Cy0", cmd.ExecuteScalar());
            }
        }

    }
}
