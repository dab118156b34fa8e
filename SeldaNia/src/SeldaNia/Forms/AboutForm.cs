/*
 * The constructor fills the labels once, after InitializeComponent has created them, replacing the
 * designer's placeholder texts. The dialog is fixed-size with no minimize or maximize box. The OK
 * button is both the accept and the cancel button, so Enter and Escape both close it with
 * DialogResult.OK. The history box is read-only and out of the tab order.
 */
using System;
using System.Collections.Specialized;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace SeldaNia.Forms
{
    /// <summary>
    /// Help › About. Shows the program's name and version, both read from the assembly, and the
    /// revision history held in the revHistory setting, with an OK button. Shown modally with
    /// ShowDialog().
    /// </summary>
    public class AboutForm : Form
    {
        #region form vars
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.Label lblCopyright;
        private System.Windows.Forms.Label lblHistory;
        private System.Windows.Forms.TextBox txtHistory;
        private System.Windows.Forms.Button bOk;
        #endregion form vars

        #region Constructors
        public AboutForm()
        {
            // Must run first: the lines below write to controls it creates.
            InitializeComponent();

            Assembly asm = Assembly.GetExecutingAssembly();
            string name = GetProductName(asm);

            this.Text = "About " + name;
            this.lblName.Text = name;
            this.lblVersion.Text = "Version " + asm.GetName().Version.ToString();

            AssemblyCopyrightAttribute copyright =
                (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(asm, typeof(AssemblyCopyrightAttribute));
            this.lblCopyright.Text = (copyright != null) ? copyright.Copyright : "";

            this.txtHistory.Text = GetRevisionHistory();
            // Places the caret at the start with nothing selected, so no history text shows
            // highlighted when the dialog opens.
            this.txtHistory.SelectionStart = 0;
            this.txtHistory.SelectionLength = 0;
        }
        #endregion

        #region Destructors
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.lblName = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.lblCopyright = new System.Windows.Forms.Label();
            this.lblHistory = new System.Windows.Forms.Label();
            this.txtHistory = new System.Windows.Forms.TextBox();
            this.bOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblName
            // 
            this.lblName.AutoEllipsis = true;
            this.lblName.Font = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont, System.Drawing.FontStyle.Bold);
            this.lblName.Location = new System.Drawing.Point(12, 12);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(300, 16);
            this.lblName.TabIndex = 0;
            this.lblName.Text = "Product Name";
            // 
            // lblVersion
            // 
            this.lblVersion.AutoEllipsis = true;
            this.lblVersion.Location = new System.Drawing.Point(12, 32);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(300, 13);
            this.lblVersion.TabIndex = 1;
            this.lblVersion.Text = "Version";
            // 
            // lblCopyright
            // 
            this.lblCopyright.AutoEllipsis = true;
            this.lblCopyright.Location = new System.Drawing.Point(12, 49);
            this.lblCopyright.Name = "lblCopyright";
            this.lblCopyright.Size = new System.Drawing.Size(300, 13);
            this.lblCopyright.TabIndex = 2;
            // 
            // lblHistory
            // 
            this.lblHistory.AutoSize = true;
            this.lblHistory.Location = new System.Drawing.Point(12, 72);
            this.lblHistory.Name = "lblHistory";
            this.lblHistory.Size = new System.Drawing.Size(84, 13);
            this.lblHistory.TabIndex = 3;
            this.lblHistory.Text = "Revision history:";
            // 
            // txtHistory
            // 
            this.txtHistory.BackColor = System.Drawing.SystemColors.Window;
            this.txtHistory.Location = new System.Drawing.Point(12, 89);
            this.txtHistory.Multiline = true;
            this.txtHistory.Name = "txtHistory";
            this.txtHistory.ReadOnly = true;
            this.txtHistory.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtHistory.Size = new System.Drawing.Size(300, 200);
            this.txtHistory.TabIndex = 4;
            this.txtHistory.TabStop = false;
            // 
            // bOk
            // 
            this.bOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bOk.Location = new System.Drawing.Point(125, 299);
            this.bOk.Name = "bOk";
            this.bOk.Size = new System.Drawing.Size(75, 23);
            this.bOk.TabIndex = 5;
            this.bOk.Text = "&OK";
            this.bOk.UseVisualStyleBackColor = true;
            // 
            // AboutForm
            // 
            this.AcceptButton = this.bOk;
            this.CancelButton = this.bOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(324, 332);
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lblCopyright);
            this.Controls.Add(this.lblHistory);
            this.Controls.Add(this.txtHistory);
            this.Controls.Add(this.bOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = global::SeldaNia.Properties.Resources.oz_icon;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "About";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion Windows Form Designer generated code

        #region Private Methods
        /// <summary>
        /// The product name from the assembly attributes, falling back to the title and then to
        /// the assembly name.
        /// </summary>
        private static string GetProductName(Assembly asm)
        {
            AssemblyProductAttribute product =
                (AssemblyProductAttribute)Attribute.GetCustomAttribute(asm, typeof(AssemblyProductAttribute));
            // An attribute that is present but holds an empty string counts as absent, so the
            // title is tried next.
            if (product != null && !String.IsNullOrEmpty(product.Product))
                return product.Product;

            AssemblyTitleAttribute title =
                (AssemblyTitleAttribute)Attribute.GetCustomAttribute(asm, typeof(AssemblyTitleAttribute));
            if (title != null && !String.IsNullOrEmpty(title.Title))
                return title.Title;

            // Last fallback; it has no empty-string check.
            return asm.GetName().Name;
        }

        /// <summary>
        /// One line per entry of the revHistory setting (newest release first, as stored).
        /// </summary>
        private static string GetRevisionHistory()
        {
            StringCollection history = global::SeldaNia.Properties.Settings.Default.revHistory;
            // Null and an empty collection both show a placeholder line instead of an empty box.
            if (history == null || history.Count == 0)
                return "(no revision history)";

            StringBuilder sb = new StringBuilder();
            foreach (string line in history)
            {
                // Every entry, the last included, ends with a newline, so three entries give three
                // lines and a trailing line break.
                sb.Append(line).Append(Environment.NewLine);
            }
            return sb.ToString();
        }
        #endregion
    }
}
