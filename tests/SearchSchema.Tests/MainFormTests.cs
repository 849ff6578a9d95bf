/*
 * xUnit tests that drive mainForm on the test thread through its named controls. They press
 * buttons with PerformClick, set text and selections directly, and call protected On… methods
 * through reflection. WaitFor pumps messages until a search ends, which the tests detect when
 * btnGo becomes enabled again. Parallel runs are turned off because open forms are process-wide:
 * Connect picks whichever Connector is visible, so a second test's dialog could be taken for its
 * own.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AlleVel.Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SearchSchema.Tests
{
    // Drives mainForm through its own controls, on the SQL Server stand-in and the test data.
    public class MainFormTests
    {
        /// <summary>
        /// Searches every descendant. Single throws when the name is missing or appears twice, so a
        /// renamed control fails the test at once.
        /// </summary>
        static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Checks done every 10 ms and fails the test once 30 seconds have passed without it
        /// becoming true.
        /// </summary>
        static void WaitFor(Func<bool> done)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30), "timed out");
                // Pumping the message loop lets callbacks posted back to this thread run; without
                // it, done might never become true.
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        // Presses "Connect to Server", then fills in the Connector once it shows and presses its button.
        static void Connect(mainForm form, string button)
        {
            // If mainForm opens the Connector with ShowDialog, PerformClick below returns only
            // after the dialog closes. The dialog is therefore filled from a WinForms timer, whose
            // Tick runs on this thread inside the dialog's message loop.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += delegate
            {
                // Until the dialog is visible this returns null, and the timer keeps ticking every
                // 50 ms.
                Connector dlg = Application.OpenForms.OfType<Connector>().FirstOrDefault(f => f.Visible);
                if (dlg != null)
                {
                    // Stopping first keeps a later tick from finding the same dialog still visible
                    // and pressing its button a second time.
                    timer.Stop();
                    Find<TextBox>(dlg, "txtLogin").Text = "sa";
                    Find<TextBox>(dlg, "txtPassword").Text = DBSearchSchemaTests.Password;
                    Find<Button>(dlg, button).PerformClick();
                }
            };
            timer.Start();
            Find<Button>(form, "btnConnToServer").PerformClick();
            timer.Dispose();
        }

        static mainForm Connected()
        {
            // Installs a WinForms synchronization context on the test thread. Work posted through
            // SynchronizationContext.Current then runs here whenever WaitFor pumps messages.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            mainForm form = new mainForm();
            form.Show();
            Connect(form, "btnOK");
            // After connecting, the first database is selected. Setting SelectedItem picks Sales
            // wherever it sits in the list.
            Find<ComboBox>(form, "cboDatabases").SelectedItem = "Sales";
            return form;
        }

        static mainForm SearchWithGo(string keyword)
        {
            mainForm form = Connected();
            Find<TextBox>(form, "txtSearchText").Text = keyword;
            Find<Button>(form, "btnGo").PerformClick();
            WaitFor(() => Find<Button>(form, "btnGo").Enabled);
            return form;
        }

        static void Raise(Control control, string method, params object[] args)
        {
            // GetMethod throws AmbiguousMatchException if the name has overloads. It returns null
            // if no method matches, and Invoke then fails with NullReferenceException.
            control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, args);
        }

        [Fact]
        public void StartShowsProductAndVersionInTitle()
        {
            using (mainForm form = new mainForm())
            {
                form.Show();
                // Compared exactly, including the trailing space after the version.
                Assert.Equal("Search for keyword in DB Schema - SearchSchema v1.0 ", form.Text);
            }
        }

        [Fact]
        public void ConnectListsDatabasesAndCancelChangesNothing()
        {
            using (mainForm form = new mainForm())
            {
                form.Show();
                // Cancel must leave the "Not connected" text and an empty database list. OK must
                // then show "(local)", list the databases and select index 0.
                Connect(form, "btnCancel");
                Assert.Equal("Not connected", Find<TextBox>(form, "txtServer").Text);
                Assert.Empty(Find<ComboBox>(form, "cboDatabases").Items);

                Connect(form, "btnOK");
                Assert.Equal("(local)", Find<TextBox>(form, "txtServer").Text);
                Assert.Contains("Sales", Find<ComboBox>(form, "cboDatabases").Items.Cast<string>());
                Assert.Equal(0, Find<ComboBox>(form, "cboDatabases").SelectedIndex);
            }
        }

        [Fact]
        public void GoIsEnabledOnlyWithConnectionDatabaseAndKeyword()
        {
            using (mainForm form = new mainForm())
            {
                form.Show();
                Find<TextBox>(form, "txtSearchText").Text = "price";
                // Go stays disabled with a keyword but no connection. It becomes enabled once
                // connecting selects a database, and disabled again when the keyword is cleared.
                Assert.False(Find<Button>(form, "btnGo").Enabled);
                Connect(form, "btnOK");
                Assert.True(Find<Button>(form, "btnGo").Enabled);
                Find<TextBox>(form, "txtSearchText").Text = "";
                Assert.False(Find<Button>(form, "btnGo").Enabled);
            }
        }

        [Fact]
        public void GoFillsGridWithColumnsAndDefinitions()
        {
            using (mainForm form = SearchWithGo("price"))
            {
                DataGridView grid = Find<DataGridView>(form, "gridResult");
                Assert.Equal(new[] { "Type", "Schema", "Name", "Column or Definition" }, grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
                // These are the nine objects DBSearchSchemaTests expects for price when object
                // names are not searched.
                Assert.Equal(9, grid.Rows.Count);
                Assert.Contains(grid.Rows.Cast<DataGridViewRow>(), r => r.Cells[0].Value.Equals("Table") && r.Cells[3].Value.Equals("unitprice"));
            }
        }

        [Fact]
        public void EnterSearchesObjectNamesToo()
        {
            using (mainForm form = Connected())
            {
                Find<CheckBox>(form, "chkObjectNames").Checked = true;
                Find<TextBox>(form, "txtSearchText").Text = "price";
                // Enter is delivered through the box's protected OnKeyDown, which raises its
                // KeyDown event.
                Raise(Find<TextBox>(form, "txtSearchText"), "OnKeyDown", new KeyEventArgs(Keys.Return));
                WaitFor(() => Find<Button>(form, "btnGo").Enabled);
                // 13 is the 9 content rows plus the 4 name-only rows that DBSearchSchemaTests
                // expects for price when object names are searched.
                Assert.Equal(13, Find<DataGridView>(form, "gridResult").Rows.Count);
            }
        }

        [Fact]
        public void FiltersNarrowGridByTypeAndSchema()
        {
            using (mainForm form = SearchWithGo("price"))
            {
                ComboBox types = Find<ComboBox>(form, "cboTypeFilter");
                ComboBox schemas = Find<ComboBox>(form, "cboSchemaFilter");
                DataGridView grid = Find<DataGridView>(form, "gridResult");
                // Index 0 of each filter is the "All" entry. The schema list holds only the
                // schemas found in the results.
                Assert.Equal("< All Types >", types.Items[0]);
                Assert.Equal(new[] { "< All Schemas >", "dbo", "report" }, schemas.Items.Cast<string>());

                types.SelectedItem = "Function";
                // Function alone leaves fillunitprice and linetotal, both in dbo. Adding report
                // leaves 0 rows. Types back to All then leaves only report.productlist, and both
                // back to All gives 9 rows again.
                Assert.Equal(2, grid.Rows.Count);
                schemas.SelectedItem = "report";
                Assert.Equal(0, grid.Rows.Count);
                types.SelectedIndex = 0;
                Assert.Equal("productlist", grid[2, 0].Value);
                Assert.Equal(1, grid.Rows.Count);
                schemas.SelectedIndex = 0;
                Assert.Equal(9, grid.Rows.Count);
            }
        }

        [Fact]
        public void ContentOpensInViewerAndShowsAsTooltip()
        {
            using (mainForm form = SearchWithGo("price"))
            {
                DataGridView grid = Find<DataGridView>(form, "gridResult");
                // Picks the row of the View, report.productlist, whose column 3 holds the whole
                // definition rather than a column name.
                int row = grid.Rows.Cast<DataGridViewRow>().First(r => r.Cells[0].Value.Equals("View")).Index;
                string definition = grid[3, row].Value.ToString();

                // Clicking a content cell in column 3 is expected to open one ContentViewer owned
                // by the form, showing that cell's text.
                Raise(grid, "OnCellContentClick", new DataGridViewCellEventArgs(3, row));
                Assert.Equal(definition, form.OwnedForms.OfType<ContentViewer>().Single().Content);

                // Mono's DataGridView never asks for a cell's tooltip text itself: raise the event as .NET's does on hover.
                DataGridViewCellToolTipTextNeededEventArgs tip = (DataGridViewCellToolTipTextNeededEventArgs)Activator.CreateInstance(typeof(DataGridViewCellToolTipTextNeededEventArgs),
                    BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { "", row, 3 }, null);
                // The event args start with empty tooltip text; the handler is expected to fill in
                // the same full definition.
                Raise(grid, "OnCellToolTipTextNeeded", tip);
                Assert.Equal(definition, tip.ToolTipText);
            }
        }
    }
}
