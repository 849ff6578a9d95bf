/*
 * A fixed-size dialog that collects a server name, login and password for SQL Server
 * authentication. OK and Cancel carry DialogResult values, so when the dialog is shown with
 * ShowDialog they close it with that result, and Enter and Escape press them. After OK, callers
 * read ConnectionStringBuilder.
 */
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;

namespace AlleVel.Common
{
    /// <summary>
    /// Dialog to connect to a SQL Server with SQL Server authentication.
    /// </summary>
    public class Connector : Form
    {
        private Label lblServerName;
        private TextBox txtServerName;
        private Label lblLogin;
        private TextBox txtLogin;
        private Label lblPassword;
        private TextBox txtPassword;
        private Button btnOK;
        private Button btnCancel;

        public Connector()
        {
            InitializeComponent();
        }

        public string ServerName
        {
            get { return txtServerName.Text; }
            set { txtServerName.Text = value; }
        }

        /// <summary>
        /// The server, login and password as entered.
        /// </summary>
        public SqlConnectionStringBuilder ConnectionStringBuilder
        {
            get
            {
                // Each read builds a new builder from the boxes' current text, so editing a
                // returned builder never changes the dialog, and later edits to the boxes show
                // only in the next read.
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                builder.DataSource = ServerName;
                builder.UserID = txtLogin.Text;
                builder.Password = txtPassword.Text;
                return builder;
            }
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lblServerName = new Label();
            this.txtServerName = new TextBox();
            this.lblLogin = new Label();
            this.txtLogin = new TextBox();
            this.lblPassword = new Label();
            this.txtPassword = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lblServerName
            // 
            this.lblServerName.AutoSize = true;
            this.lblServerName.Location = new Point(12, 15);
            this.lblServerName.Name = "lblServerName";
            this.lblServerName.Text = "Server name";
            // 
            // txtServerName
            // 
            this.txtServerName.Location = new Point(100, 12);
            this.txtServerName.Name = "txtServerName";
            this.txtServerName.Size = new Size(200, 20);
            this.txtServerName.TabIndex = 0;
            // 
            // lblLogin
            // 
            this.lblLogin.AutoSize = true;
            this.lblLogin.Location = new Point(12, 41);
            this.lblLogin.Name = "lblLogin";
            this.lblLogin.Text = "Login";
            // 
            // txtLogin
            // 
            this.txtLogin.Location = new Point(100, 38);
            this.txtLogin.Name = "txtLogin";
            this.txtLogin.Size = new Size(200, 20);
            this.txtLogin.TabIndex = 1;
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new Point(12, 67);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Text = "Password";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new Point(100, 64);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new Size(200, 20);
            this.txtPassword.TabIndex = 2;
            this.txtPassword.UseSystemPasswordChar = true;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(144, 96);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(225, 96);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // Connector
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(312, 131);
            this.Controls.Add(this.lblServerName);
            this.Controls.Add(this.txtServerName);
            this.Controls.Add(this.lblLogin);
            this.Controls.Add(this.txtLogin);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Connector";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Connect to Server";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
