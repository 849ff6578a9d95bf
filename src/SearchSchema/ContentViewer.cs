/*
 * A resizable window showing text in one read-only multiline box that fills the form, with scroll
 * bars both ways and centred on its parent; Content reads and writes that box's text.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SearchSchema
{
    /// <summary>
    /// Shows a column name or the whole definition of an object.
    /// </summary>
    public class ContentViewer : Form
    {
        private TextBox txtContent;

        public ContentViewer()
        {
            InitializeComponent();
        }

        public string Content
        {
            get { return txtContent.Text; }
            set { txtContent.Text = value; }
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.txtContent = new TextBox();
            this.SuspendLayout();
            // 
            // txtContent
            // 
            this.txtContent.Dock = DockStyle.Fill;
            this.txtContent.Multiline = true;
            this.txtContent.Name = "txtContent";
            this.txtContent.ReadOnly = true;
            this.txtContent.ScrollBars = ScrollBars.Both;
            this.txtContent.TabIndex = 0;
            // 
            // ContentViewer
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(600, 400);
            this.Controls.Add(this.txtContent);
            this.Name = "ContentViewer";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Column or Definition";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
