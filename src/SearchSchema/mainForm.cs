/*
 * Provides a window that connects to a database server through a Connector dialog, lists the
 * server's databases, and searches the chosen database's schema for a keyword on a background
 * thread. The Go handler copies the inputs into fields, builds the four result columns and starts
 * the BackgroundWorker. DoWork runs the search on those fields and stores the DataSet. The
 * completion handler, back on the UI thread, binds the first table and fills the type and schema
 * filter lists, whose selections then rewrite the bound table's DefaultView.RowFilter. CheckGo
 * recomputes whether Go is enabled whenever the server, database or keyword changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using AlleVel.Common;

namespace SearchSchema
{
    public class mainForm : Form
    {

        /// <summary>
        /// Zero-based grid index of the link column, matching the order in btnGo_Click (type 0,
        /// schema 1, name 2, content 3), so reordering those columns means changing this value.
        /// </summary>
        const int COLUMN_CONTENT = 3;
        private IContainer components;
        private Button btnConnToServer;
        private TextBox txtServer;
        private Button btnGo;
        private ComboBox cboDatabases;
        private Label lblDatabase;
        private Label label1;
        private TextBox txtSearchText;
        private Panel panelResult;
        private DataGridView gridResult;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel toolStripStatusLogo;
        private ToolStripStatusLabel toolStripVersion;
        private ToolStripProgressBar toolStripProgressBar1;
        private CheckBox chkObjectNames;
        private Panel panelFilter;
        private ComboBox cboSchemaFilter;
        private ComboBox cboTypeFilter;
        private Label lblFiltering;
        /// <summary>
        /// Null until a connection dialog is accepted; FillDatabaseNames, btnGo_Click and CheckGo
        /// test it before use.
        /// </summary>
        private DBSearchSchema dbSearch;
        private BackgroundWorker worker;
        /// <summary>
        /// Inputs are copied here from the controls on the UI thread before the worker starts, so
        /// DoWork reads fields and never touches controls from the background thread.
        /// </summary>
        string database;
        string searchText;
        bool searchObjectNames;
        /// <summary>
        /// Written by DoWork and read by the completion handler; only its first table is used.
        /// </summary>
        DataSet results;
        Connector dbConn;

        public mainForm()
        {
            InitializeComponent();

            dbConn = new Connector();
            // The dialog starts with the local server as its default.
            dbConn.ServerName = "(local)";

            worker = new System.ComponentModel.BackgroundWorker();
            // Handlers are attached once; every search reuses this single worker.
            worker.DoWork += new System.ComponentModel.DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
        }


        /// <summary>
        /// Will call System.Windows.Forms.Form.Dispose(Boolean) to dispose of the managed and non-framework resources used by the object. 
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(mainForm));
            this.btnConnToServer = new Button();
            this.txtServer = new TextBox();
            this.btnGo = new Button();
            this.cboDatabases = new ComboBox();
            this.lblDatabase = new Label();
            this.label1 = new Label();
            this.txtSearchText = new TextBox();
            this.panelResult = new Panel();
            this.gridResult = new DataGridView();
            this.statusStrip1 = new StatusStrip();
            this.toolStripStatusLogo = new ToolStripStatusLabel();
            this.toolStripVersion = new ToolStripStatusLabel();
            this.toolStripProgressBar1 = new ToolStripProgressBar();
            this.chkObjectNames = new CheckBox();
            this.panelFilter = new Panel();
            this.lblFiltering = new Label();
            this.cboTypeFilter = new ComboBox();
            this.cboSchemaFilter = new ComboBox();
            this.panelResult.SuspendLayout();
            ((ISupportInitialize)(this.gridResult)).BeginInit();
            this.statusStrip1.SuspendLayout();
            this.panelFilter.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnConnToServer
            // 
            this.btnConnToServer.Location = new Point(18, 15);
            this.btnConnToServer.Name = "btnConnToServer";
            this.btnConnToServer.Size = new Size(128, 23);
            this.btnConnToServer.TabIndex = 0;
            this.btnConnToServer.Text = "Connect to Server";
            this.btnConnToServer.UseVisualStyleBackColor = true;
            this.btnConnToServer.Click += new EventHandler(this.btnConnToServer_Click);
            // 
            // txtServer
            // 
            this.txtServer.Location = new Point(152, 17);
            this.txtServer.Name = "txtServer";
            this.txtServer.ReadOnly = true;
            this.txtServer.Size = new Size(179, 20);
            this.txtServer.TabIndex = 1;
            this.txtServer.Text = "Not connected";
            this.txtServer.TextChanged += new EventHandler(this.txtServer_TextChanged);
            // 
            // btnGo
            // 
            this.btnGo.Enabled = false;
            this.btnGo.Location = new Point(548, 68);
            this.btnGo.Name = "btnGo";
            this.btnGo.Size = new Size(60, 23);
            this.btnGo.TabIndex = 4;
            this.btnGo.Text = "Go";
            this.btnGo.UseVisualStyleBackColor = true;
            this.btnGo.Click += new EventHandler(this.btnGo_Click);
            // 
            // cboDatabases
            // 
            this.cboDatabases.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboDatabases.FormattingEnabled = true;
            this.cboDatabases.Location = new Point(152, 43);
            this.cboDatabases.Name = "cboDatabases";
            this.cboDatabases.Size = new Size(179, 21);
            this.cboDatabases.TabIndex = 2;
            this.cboDatabases.SelectedIndexChanged += new EventHandler(this.cboDatabases_SelectedIndexChanged);
            // 
            // lblDatabase
            // 
            this.lblDatabase.AutoSize = true;
            this.lblDatabase.Location = new Point(59, 46);
            this.lblDatabase.Name = "lblDatabase";
            this.lblDatabase.Size = new Size(87, 13);
            this.lblDatabase.TabIndex = 4;
            this.lblDatabase.Text = "Target Database";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(47, 73);
            this.label1.Name = "label1";
            this.label1.Size = new Size(99, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Search for keyword";
            // 
            // txtSearchText
            // 
            this.txtSearchText.Location = new Point(152, 70);
            this.txtSearchText.Name = "txtSearchText";
            this.txtSearchText.Size = new Size(390, 20);
            this.txtSearchText.TabIndex = 3;
            this.txtSearchText.TextChanged += new EventHandler(this.txtSearchText_TextChanged);
            this.txtSearchText.KeyDown += new KeyEventHandler(this.txtSearchText_KeyDown);
            // 
            // panelResult
            // 
            this.panelResult.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.panelResult.BorderStyle = BorderStyle.FixedSingle;
            this.panelResult.Controls.Add(this.gridResult);
            this.panelResult.Location = new Point(12, 132);
            this.panelResult.Name = "panelResult";
            this.panelResult.Size = new Size(749, 425);
            this.panelResult.TabIndex = 7;
            // 
            // gridResult
            // 
            this.gridResult.AllowUserToAddRows = false;
            this.gridResult.AllowUserToDeleteRows = false;
            dataGridViewCellStyle1.BackColor = Color.FromArgb(128, 255, 255);
            this.gridResult.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.gridResult.BackgroundColor = SystemColors.InactiveBorder;
            this.gridResult.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridResult.Dock = DockStyle.Fill;
            this.gridResult.Location = new Point(0, 0);
            this.gridResult.Name = "gridResult";
            this.gridResult.Size = new Size(747, 423);
            this.gridResult.TabIndex = 0;
            this.gridResult.CellContentClick += new DataGridViewCellEventHandler(this.gridResult_CellContentClick);
            this.gridResult.CellToolTipTextNeeded += new DataGridViewCellToolTipTextNeededEventHandler(this.gridResult_CellToolTipTextNeeded);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new ToolStripItem[] {
                this.toolStripStatusLogo,
                this.toolStripVersion,
                this.toolStripProgressBar1});
            this.statusStrip1.Location = new Point(0, 604);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new Size(773, 22);
            this.statusStrip1.TabIndex = 9;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLogo
            // 
            this.toolStripStatusLogo.IsLink = true;
            this.toolStripStatusLogo.LinkBehavior = LinkBehavior.AlwaysUnderline;
            this.toolStripStatusLogo.Name = "toolStripStatusLogo";
            this.toolStripStatusLogo.Padding = new Padding(3, 0, 3, 0);
            this.toolStripStatusLogo.Size = new Size(94, 17);
            this.toolStripStatusLogo.Text = "AlleVel.com";
            this.toolStripStatusLogo.Click += new EventHandler(this.toolStripStatusLogo_Click);
            // 
            // toolStripVersion
            // 
            this.toolStripVersion.Name = "toolStripVersion";
            this.toolStripVersion.Size = new Size(0, 17);
            this.toolStripVersion.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // toolStripProgressBar1
            // 
            this.toolStripProgressBar1.Alignment = ToolStripItemAlignment.Right;
            this.toolStripProgressBar1.AutoSize = false;
            this.toolStripProgressBar1.Name = "toolStripProgressBar1";
            this.toolStripProgressBar1.Size = new Size(165, 16);
            this.toolStripProgressBar1.Style = ProgressBarStyle.Marquee;
            this.toolStripProgressBar1.Visible = false;
            // 
            // chkObjectNames
            // 
            this.chkObjectNames.AutoSize = true;
            this.chkObjectNames.Location = new Point(152, 95);
            this.chkObjectNames.Name = "chkObjectNames";
            this.chkObjectNames.Size = new Size(237, 17);
            this.chkObjectNames.TabIndex = 10;
            this.chkObjectNames.Text = "Includes keyword search in all object names.";
            this.chkObjectNames.UseVisualStyleBackColor = true;
            // 
            // panelFilter
            // 
            this.panelFilter.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.panelFilter.BorderStyle = BorderStyle.FixedSingle;
            this.panelFilter.Controls.Add(this.cboSchemaFilter);
            this.panelFilter.Controls.Add(this.cboTypeFilter);
            this.panelFilter.Controls.Add(this.lblFiltering);
            this.panelFilter.Location = new Point(13, 562);
            this.panelFilter.Name = "panelFilter";
            this.panelFilter.Size = new Size(747, 35);
            this.panelFilter.TabIndex = 12;
            // 
            // lblFiltering
            // 
            this.lblFiltering.AutoSize = true;
            this.lblFiltering.Location = new Point(362, 9);
            this.lblFiltering.Name = "lblFiltering";
            this.lblFiltering.Size = new Size(43, 13);
            this.lblFiltering.TabIndex = 0;
            this.lblFiltering.Text = "Filtering";
            // 
            // cboTypeFilter
            // 
            this.cboTypeFilter.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboTypeFilter.FormattingEnabled = true;
            this.cboTypeFilter.Location = new Point(411, 6);
            this.cboTypeFilter.Name = "cboTypeFilter";
            this.cboTypeFilter.Size = new Size(165, 21);
            this.cboTypeFilter.TabIndex = 1;
            this.cboTypeFilter.SelectedIndexChanged += new EventHandler(this.cboTypeFilter_SelectedIndexChanged);
            // 
            // cboSchemaFilter
            // 
            this.cboSchemaFilter.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboSchemaFilter.FormattingEnabled = true;
            this.cboSchemaFilter.Location = new Point(582, 6);
            this.cboSchemaFilter.Name = "cboSchemaFilter";
            this.cboSchemaFilter.Size = new Size(160, 21);
            this.cboSchemaFilter.TabIndex = 2;
            this.cboSchemaFilter.SelectedIndexChanged += new EventHandler(this.cboSchemaFilter_SelectedIndexChanged);
            // 
            // mainForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(773, 626);
            this.Controls.Add(this.panelFilter);
            this.Controls.Add(this.chkObjectNames);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.panelResult);
            this.Controls.Add(this.txtSearchText);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblDatabase);
            this.Controls.Add(this.cboDatabases);
            this.Controls.Add(this.btnGo);
            this.Controls.Add(this.txtServer);
            this.Controls.Add(this.btnConnToServer);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Name = "mainForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Search for keyword in DB Schema";
            this.Load += new EventHandler(this.mainForm_Load);
            this.panelResult.ResumeLayout(false);
            ((ISupportInitialize)(this.gridResult)).EndInit();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.panelFilter.ResumeLayout(false);
            this.panelFilter.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion


        /// <summary>
        /// Fills the this.Text and the version label.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mainForm_Load(object sender, EventArgs e)
        {
            System.Reflection.AssemblyName asmName = System.Reflection.Assembly.GetExecutingAssembly().GetName();
            // With ProductName "Tool" and assembly version 2.5, this gives " Tool v2.5 ", which is
            // appended to the caption and shown in the status bar; build and revision numbers are
            // dropped.
            string version = String.Format(" {0} v{1}.{2} ", ProductName, asmName.Version.Major, asmName.Version.Minor);
            this.Text = this.Text + " -" + version;
            toolStripVersion.Text = version;
        }

        private void btnConnToServer_Click(object sender, EventArgs e)
        {
            DialogResult dr = dbConn.ShowDialog();
            if (dr == DialogResult.OK)
            {
                // This raises txtServer_TextChanged before dbSearch is replaced; the Go state is
                // settled again when FillDatabaseNames selects a database.
                txtServer.Text = dbConn.ServerName;
                // A new searcher replaces any earlier one each time the dialog is accepted.
                dbSearch = new DBSearchSchema(dbConn.ConnectionStringBuilder);
                FillDatabaseNames();
            }
        }

        private void FillDatabaseNames()
        {
            if (dbSearch == null)
            {
                throw new ApplicationException(Resource1.NoConnection);
            }

            string[] dbs = dbSearch.GetDatabaseNames();
            cboDatabases.Items.Clear();
            cboDatabases.Items.AddRange(dbs);

            // Selecting index 0 raises cboDatabases_SelectedIndexChanged, which switches the
            // searcher to that database and rechecks Go; with an empty list nothing is selected.
            if (cboDatabases.Items.Count > 0)
                cboDatabases.SelectedIndex = 0;
        }

        private void btnGo_Click(object sender, EventArgs e)
        {
            if (dbSearch == null)
            {
                throw new ApplicationException(Resource1.NoConnection);
            }

            // Guards a click that arrives with no database selected.
            if (cboDatabases.SelectedIndex < 0)
            {
                throw new InvalidOperationException();
            }

            database = cboDatabases.SelectedItem.ToString();
            searchText = txtSearchText.Text;
            searchObjectNames = chkObjectNames.Checked;


            // Assign column headers (since they are not auto-generated)
            gridResult.AutoGenerateColumns = false;
            // Each DataPropertyName must match a column name in the result table; with
            // AutoGenerateColumns off, only these four columns appear.
            DataGridViewColumn colType = new DataGridViewTextBoxColumn();
            colType.Name = "colType";
            colType.HeaderText = "Type";
            colType.DataPropertyName = "_TYPE";

            DataGridViewColumn colSchema = new DataGridViewTextBoxColumn();
            colSchema.Name = "colSchema";
            colSchema.HeaderText = "Schema";
            colSchema.DataPropertyName = "_SCHEMA";

            DataGridViewColumn colName = new DataGridViewTextBoxColumn();
            colName.Name = "colName";
            colName.HeaderText = "Name";
            colName.DataPropertyName = "_NAME";

            // A link column, so a content cell can be clicked to open the viewer in
            // gridResult_CellContentClick.
            DataGridViewColumn contentCol = new DataGridViewLinkColumn();
            contentCol.Name = "colContent";
            contentCol.HeaderText = "Column or Definition";
            contentCol.DataPropertyName = "_CONTENT";

            // Columns are rebuilt on every search, and their order fixes COLUMN_CONTENT.
            gridResult.Columns.Clear();
            gridResult.Columns.Add(colType);
            gridResult.Columns.Add(colSchema);
            gridResult.Columns.Add(colName);
            gridResult.Columns.Add(contentCol);

            // Disabled so no second RunWorkerAsync is started on a busy worker; the completion
            // handler enables it again.
            btnGo.Enabled = false;
            toolStripProgressBar1.Visible = true;

            worker.RunWorkerAsync();
        }

        #region BackgroundWorker events

        private void worker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Runs on a thread-pool thread; an exception thrown here reaches the completion
            // handler as e.Error.
            results = dbSearch.Search(database, searchText, searchObjectNames);
        }

        private void worker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            toolStripProgressBar1.Visible = false;
            // Enabled again directly, without calling CheckGo.
            btnGo.Enabled = true;

            if (e.Error != null)
            {
                // There is an error from the thread
                MessageBox.Show(e.Error.Message, this.Text);
                this.Focus();
            }
            else
            {
                // Only the first table of the returned DataSet is examined.
                if (results.Tables[0].Rows.Count == 0)
                {
                    // With no DataTable bound, FilterRows returns early.
                    gridResult.DataSource = null;
                    string message = String.Format("No data found for '{0}'", txtSearchText.Text);
                    MessageBox.Show(message, this.Text);
                }
                else
                {
                    // Bind the result to the DataGridView
                    DataTable table = results.Tables[0];
                    gridResult.DataSource = table;
                    // Sizes each column to fit every cell, including long definitions in the
                    // content column.
                    gridResult.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;

                    // Both filter lists start with an "all" entry at index 0, which FilterRows
                    // treats as no restriction.
                    FillFilters(table);
                }
            }
        }

        /// <summary>
        /// Populate the filtering comboboxes.
        /// </summary>
        /// <param name="table"></param>
        private void FillFilters(DataTable table)
        {
            // Filter drop down for Type
            DataTable distinctTable = table.DefaultView.ToTable(true, "_TYPE");
            // The placeholder takes index 0, so the distinct types from ToTable(true, ...) start
            // at index 1.
            List<string> typeList = new List<string>();
            typeList.Add("< All Types >");
            foreach (DataRow dr in distinctTable.Rows)
            {
                typeList.Add(dr[0].ToString());
            }
            cboTypeFilter.DataSource = typeList;

            // Filter drop down for Schema
            distinctTable = table.DefaultView.ToTable(true, "_SCHEMA");
            // Same layout as the type list: placeholder first, then the distinct schemas.
            List<string> schemaList = new List<string>();
            schemaList.Add("< All Schemas >");
            foreach (DataRow dr in distinctTable.Rows)
            {
                schemaList.Add(dr[0].ToString());
            }
            cboSchemaFilter.DataSource = schemaList;
        }
        #endregion

        /// <summary>
        /// Enable btnGo if applicable.
        /// </summary>
        private void CheckGo()
        {
            // Go needs a searcher, an idle worker, a selected database and a non-empty keyword;
            // for example, clearing the text box disables Go even while connected.
            btnGo.Enabled = (dbSearch != null && !worker.IsBusy && cboDatabases.SelectedIndex >= 0 && !String.IsNullOrEmpty(txtSearchText.Text));
        }

        private void txtSearchText_TextChanged(object sender, EventArgs e)
        {
            CheckGo();
        }

        private void cboDatabases_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cboDatabases.SelectedIndex >= 0)
            {
                // Changing the selection switches the searcher's database at once, before any
                // search runs.
                dbSearch.ChangeDatabase(cboDatabases.SelectedItem.ToString());
                CheckGo();
            }
        }

        private void txtServer_TextChanged(object sender, EventArgs e)
        {
            CheckGo();
        }

        /// <summary>
        /// Enable triggering the search via keyboard
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtSearchText_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter starts a search only while Go is enabled, so the same conditions as CheckGo
            // apply.
            if (e.KeyCode == Keys.Return && btnGo.Enabled)
            {
                btnGo.PerformClick();
            }
        }

        private void toolStripStatusLogo_Click(object sender, EventArgs e)
        {
            // Opens the status label's link with the system's default handler.
            System.Diagnostics.Process.Start("http://www.allevel.com");
        }

        /// <summary>
        /// Viewing the column contents or definition
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gridResult_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Only content-column cells in a data row open the viewer; a header click has RowIndex
            // -1.
            if (e.ColumnIndex == COLUMN_CONTENT && e.RowIndex >= 0 && e.RowIndex < gridResult.Rows.Count)
            {
                // Each click creates a separate modeless viewer owned by this form.
                ContentViewer dlg = new ContentViewer();
                if (gridResult[e.ColumnIndex, e.RowIndex].Value != null)
                {
                    dlg.Content = gridResult[e.ColumnIndex, e.RowIndex].Value.ToString();
                    dlg.Show(this);
                }
            }
        }

        /// <summary>
        /// Advance filtering by type
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cboTypeFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            FilterRows();
        }

        /// <summary>
        /// Advance filtering by schema
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cboSchemaFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            FilterRows();
        }

        private void FilterRows()
        {
            // Returns early while either combo box has no selection, as can happen while they are
            // repopulated, or when no table is bound.
            if (cboTypeFilter.SelectedIndex < 0 || cboSchemaFilter.SelectedIndex < 0 || !(gridResult.DataSource is DataTable))
                return;

            // Index 0 in both boxes is the "all" entry, so an empty filter shows every row.
            if (cboTypeFilter.SelectedIndex == 0 && cboSchemaFilter.SelectedIndex == 0)
            {
                (gridResult.DataSource as DataTable).DefaultView.RowFilter = "";
                return;
            }

            // Single quotes are doubled for RowFilter expression syntax; a type text a'b becomes
            // 'a''b' inside the filter.
            string type = cboTypeFilter.Items[cboTypeFilter.SelectedIndex].ToString().Replace("'", "''");
            string schema = cboSchemaFilter.Items[cboSchemaFilter.SelectedIndex].ToString().Replace("'", "''");

            // With type VIEW and schema dbo both selected, the last branch produces _TYPE = 'VIEW'
            // AND _SCHEMA = 'dbo'.
            if (cboSchemaFilter.SelectedIndex == 0)
            {
                // use TYPE only
                (gridResult.DataSource as DataTable).DefaultView.RowFilter = String.Format("_TYPE = '{0}'", type);
            }
            else if (cboTypeFilter.SelectedIndex == 0)
            {
                // use SCHEMA only
                (gridResult.DataSource as DataTable).DefaultView.RowFilter = String.Format("_SCHEMA = '{0}'", schema);
            }
            else
            {
                // use both
                (gridResult.DataSource as DataTable).DefaultView.RowFilter = String.Format("_TYPE = '{0}' AND _SCHEMA = '{1}'", type, schema);
            }
        }

        private void gridResult_CellToolTipTextNeeded(object sender, DataGridViewCellToolTipTextNeededEventArgs e)
        {
            // For content cells that hold a value, the tooltip shows the full cell text.
            if (e.ColumnIndex == COLUMN_CONTENT && e.RowIndex >= 0 && e.RowIndex < gridResult.Rows.Count && gridResult[e.ColumnIndex, e.RowIndex].Value != null)
            {
                e.ToolTipText = gridResult[e.ColumnIndex, e.RowIndex].Value.ToString();
            }
        }
    }
}
