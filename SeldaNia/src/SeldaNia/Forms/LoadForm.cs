/*
 * Asks the user to pick a product's default session file or a saved session file, and returns the
 * chosen path as a string. The static Show builds a new form, fills the path box and the product
 * list from ProductFileHandler.Products, and blocks in ShowDialog. A button handler stores the
 * result in the static response field and closes the form, and Show then returns that field.
 * Cancel, the title-bar close button, or an empty choice all give null.
 */
namespace SeldaNia.Forms
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    /// <summary>
    /// Dialog that lets the user choose a default product configuration
    /// or a saved session file to load
    /// </summary>
    public class LoadForm : System.Windows.Forms.Form
    {
        #region Private Static Variables
        private static LoadForm myLoadBox;
        /// <summary>
        /// Written by the button handlers and read by Show after ShowDialog returns; null means no
        /// session was chosen.
        /// </summary>
        private static string response;
        #endregion

        #region Private Objects/Variables
        private IContainer components = null;
        #endregion


        #region Constructors
        public LoadForm()
        {
            InitializeComponent();
        }
        #endregion

        //---static function ------------------------------------
        #region public static string Show()
        /// <summary>
        /// Static method which initializes the parameters and 
        /// shows the message box
        /// </summary>
        /// <returns></returns>
        public static string Show(int dfltIndex, string saveFile)
        {
            
            // Each call builds a new form and keeps it in the static field, because the button
            // handlers close it through that field. Closing the form ends the modal dialog
            // and makes ShowDialog return (disposing it instead leaves Mono's owner disabled).
            myLoadBox = new LoadForm();

            if (saveFile == null)
                myLoadBox.txtBrowse.Text = "";
            else
                myLoadBox.txtBrowse.Text = saveFile;

            // With no product list loaded, Show returns null without showing the form.
            if (SessionFileLib.ProductFileHandler.Products == null)
                return null;
            
            // Moving the caret to the end scrolls a long path so its file name stays in view.
            myLoadBox.txtBrowse.SelectionStart = myLoadBox.txtBrowse.TextLength;
            myLoadBox.txtBrowse.ScrollToCaret();

            
            myLoadBox.cbDefault.Items.Clear();
            foreach (SessionFileLib.ProductData dat in SessionFileLib.ProductFileHandler.Products)
                myLoadBox.cbDefault.Items.Add(dat.Name);
            // The value must be -1 or below the item count, or the ComboBox throws; with three
            // products, 0 to 2 select one and -1 selects none.
            myLoadBox.cbDefault.SelectedIndex = dfltIndex;
       
            // Cleared before the dialog opens, because closing it from the title bar runs no
            // handler; the result from an earlier call would otherwise be returned.
            response = null;
            myLoadBox.ShowDialog();
            // A closed modal dialog is only hidden, so it is released here.
            myLoadBox.Dispose();

            return response;
        }
        #endregion

        #region Destructors
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // True only for an explicit Dispose call, such as the one in Show; on the finalizer
            // path the components are not touched.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion


        #region Windows Forms Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoadForm));
            this.pnlDef = new System.Windows.Forms.Panel();
            this.gbDef = new System.Windows.Forms.GroupBox();
            this.bDefault = new System.Windows.Forms.Button();
            this.cbDefault = new System.Windows.Forms.ComboBox();
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.bCancel = new System.Windows.Forms.Button();
            this.pnlSave = new System.Windows.Forms.Panel();
            this.gbSaved = new System.Windows.Forms.GroupBox();
            this.bSaved = new System.Windows.Forms.Button();
            this.txtBrowse = new System.Windows.Forms.TextBox();
            this.bBrowse = new System.Windows.Forms.Button();
            this.dlgOpen = new System.Windows.Forms.OpenFileDialog();
            this.pnlDef.SuspendLayout();
            this.gbDef.SuspendLayout();
            this.pnlButtons.SuspendLayout();
            this.pnlSave.SuspendLayout();
            this.gbSaved.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlDef
            // 
            this.pnlDef.Controls.Add(this.gbDef);
            this.pnlDef.Location = new System.Drawing.Point(6, 9);
            this.pnlDef.Name = "pnlDef";
            this.pnlDef.Size = new System.Drawing.Size(267, 76);
            this.pnlDef.TabIndex = 0;
            // 
            // gbDef
            // 
            this.gbDef.Controls.Add(this.bDefault);
            this.gbDef.Controls.Add(this.cbDefault);
            this.gbDef.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbDef.Location = new System.Drawing.Point(0, 0);
            this.gbDef.Name = "gbDef";
            this.gbDef.Size = new System.Drawing.Size(267, 76);
            this.gbDef.TabIndex = 0;
            this.gbDef.TabStop = false;
            this.gbDef.Text = "Load Default...";
            // 
            // bDefault
            // 
            this.bDefault.Location = new System.Drawing.Point(160, 47);
            this.bDefault.Name = "bDefault";
            this.bDefault.Size = new System.Drawing.Size(101, 23);
            this.bDefault.TabIndex = 2;
            this.bDefault.Text = "Load &Default";
            this.bDefault.UseVisualStyleBackColor = true;
            this.bDefault.Click += new System.EventHandler(this.bDefault_Click);
            // 
            // cbDefault
            // 
            // A list only: Mono's editable combo loses a choice made from its list by keyboard.
            this.cbDefault.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbDefault.FormattingEnabled = true;
            this.cbDefault.Location = new System.Drawing.Point(4, 20);
            this.cbDefault.Name = "cbDefault";
            this.cbDefault.Size = new System.Drawing.Size(258, 21);
            this.cbDefault.TabIndex = 0;
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.bCancel);
            this.pnlButtons.Location = new System.Drawing.Point(6, 178);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(267, 38);
            this.pnlButtons.TabIndex = 1;
            // 
            // bCancel
            // 
            this.bCancel.Location = new System.Drawing.Point(187, 7);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.TabIndex = 1;
            this.bCancel.Text = "&Cancel";
            this.bCancel.UseVisualStyleBackColor = true;
            this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
            // 
            // pnlSave
            // 
            this.pnlSave.Controls.Add(this.gbSaved);
            this.pnlSave.Location = new System.Drawing.Point(6, 91);
            this.pnlSave.Name = "pnlSave";
            this.pnlSave.Size = new System.Drawing.Size(267, 81);
            this.pnlSave.TabIndex = 2;
            // 
            // gbSaved
            // 
            this.gbSaved.Controls.Add(this.bSaved);
            this.gbSaved.Controls.Add(this.txtBrowse);
            this.gbSaved.Controls.Add(this.bBrowse);
            this.gbSaved.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbSaved.Location = new System.Drawing.Point(0, 0);
            this.gbSaved.Name = "gbSaved";
            this.gbSaved.Size = new System.Drawing.Size(267, 81);
            this.gbSaved.TabIndex = 0;
            this.gbSaved.TabStop = false;
            this.gbSaved.Text = "Load Saved...";
            // 
            // bSaved
            // 
            this.bSaved.Location = new System.Drawing.Point(160, 51);
            this.bSaved.Name = "bSaved";
            this.bSaved.Size = new System.Drawing.Size(101, 23);
            this.bSaved.TabIndex = 3;
            this.bSaved.Text = "Load &Saved";
            this.bSaved.UseVisualStyleBackColor = true;
            this.bSaved.Click += new System.EventHandler(this.bSaved_Click);
            // 
            // txtBrowse
            // 
            this.txtBrowse.Enabled = false;
            this.txtBrowse.Location = new System.Drawing.Point(7, 25);
            this.txtBrowse.Name = "txtBrowse";
            this.txtBrowse.Size = new System.Drawing.Size(223, 20);
            this.txtBrowse.TabIndex = 1;
            // 
            // bBrowse
            // 
            this.bBrowse.Location = new System.Drawing.Point(235, 23);
            this.bBrowse.Name = "bBrowse";
            this.bBrowse.Size = new System.Drawing.Size(29, 23);
            this.bBrowse.TabIndex = 0;
            this.bBrowse.Text = "...";
            this.bBrowse.UseVisualStyleBackColor = true;
            this.bBrowse.Click += new System.EventHandler(this.bBrowse_Click);
            // 
            // dlgOpen
            // 
            this.dlgOpen.FileName = "openFileDialog1";
            // 
            // LoadForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(282, 224);
            this.Controls.Add(this.pnlSave);
            this.Controls.Add(this.pnlButtons);
            this.Controls.Add(this.pnlDef);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(290, 258);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(290, 258);
            this.Name = "LoadForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Choose Configuration";
            this.pnlDef.ResumeLayout(false);
            this.gbDef.ResumeLayout(false);
            this.pnlButtons.ResumeLayout(false);
            this.pnlSave.ResumeLayout(false);
            this.gbSaved.ResumeLayout(false);
            this.gbSaved.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
        #region Event Handlers
        private void bCancel_Click(object sender, System.EventArgs e)
        {
            response = null;
            myLoadBox.Close();
        }


        private void bSaved_Click(object sender, System.EventArgs e)
        {
            // The text box is disabled, so its text comes only from Show's saveFile argument or
            // from the browse dialog.
            if (myLoadBox.txtBrowse.Text.Length > 0)
                response = myLoadBox.txtBrowse.Text;
            else
                response = null;
            myLoadBox.Close();
        }

        private void bDefault_Click(object sender, System.EventArgs e)
        {
            // The combo items were added in the same order as Products, so the selected index
            // picks the matching product.
            if (myLoadBox.cbDefault.SelectedIndex >= 0)
                response = SessionFileLib.ProductFileHandler.Products[myLoadBox.cbDefault.SelectedIndex].SessionFile;
            else
                response = "";
            // An unselected combo, or a product whose SessionFile is empty, both end as null, the
            // same as Cancel.
            if (response.Length == 0)
                response = null;
            myLoadBox.Close();
        }

        private void bBrowse_Click(object sender, System.EventArgs e)
        {
            dlgOpen.Title = "Open Session File...";
            dlgOpen.FileName = "";
            dlgOpen.DefaultExt = "oz";
            dlgOpen.Filter = "OZ (Lorrario Corp Control Center Session) (*.ses)|*.ses";
            dlgOpen.FilterIndex = 0;
            dlgOpen.CheckFileExists = true;
            dlgOpen.CheckPathExists = true;
            dlgOpen.ShowDialog();
            // If the user cancels, FileName stays empty from the reset above, so the path box
            // keeps its previous text.
            if (dlgOpen.FileName.Length == 0)
                return;
            txtBrowse.Text = dlgOpen.FileName;
            
        }
        #endregion

        #region Labels, Picture Boxes, etc.
        private System.Windows.Forms.Panel pnlDef;
        private System.Windows.Forms.Panel pnlButtons;
        private System.Windows.Forms.Panel pnlSave;
        private System.Windows.Forms.GroupBox gbDef;
        private System.Windows.Forms.Button bCancel;
        private System.Windows.Forms.GroupBox gbSaved;
        private System.Windows.Forms.ComboBox cbDefault;
        private System.Windows.Forms.TextBox txtBrowse;
        private System.Windows.Forms.Button bBrowse;
        private System.Windows.Forms.Button bDefault;
        private System.Windows.Forms.Button bSaved;
        private System.Windows.Forms.OpenFileDialog dlgOpen;
        #endregion


    }
}
