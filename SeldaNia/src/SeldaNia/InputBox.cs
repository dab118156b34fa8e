#region Comment Block
/****************************************************************************
 *  Filename:  InputBox.cs
 *
 *  Description: Small modal prompts for a line of text or a choice from a list
 *
 ***************************************************************************/
#endregion

using System;
using System.Drawing;
using System.Windows.Forms;

namespace SeldaNia
{
    /// <summary>
    /// Modal prompt boxes. It sits in namespace SeldaNia so that SeldaNia.UserControls and every
    /// form can use it without a using directive.
    /// </summary>
    public static class InputBox
    {
        #region Public Methods
        /// <summary>
        /// Asks for a line of text.
        /// </summary>
        /// <param name="title">Window caption</param>
        /// <param name="prompt">Text shown above the entry box</param>
        /// <param name="defaultText">Text the entry box starts with</param>
        /// <returns>The text typed when OK is pressed (it may be empty). On Cancel or when the
        /// box is closed, the unchanged default text, so the result is never null and callers
        /// keep their current value.</returns>
        public static string Show(string title, string prompt, string defaultText)
        {
            string unchanged = (defaultText == null) ? "" : defaultText;

            using (PromptForm frm = new PromptForm(title, prompt))
            {
                TextBox txt = new TextBox();
                txt.Text = unchanged;
                frm.SetEntry(txt);

                if (frm.ShowDialog() == DialogResult.OK)
                {
                    return txt.Text;
                }
            }
            return unchanged;
        }

        /// <summary>
        /// Asks the user to choose one of a list of names.
        /// </summary>
        /// <param name="title">Window caption</param>
        /// <param name="prompt">Text shown above the list</param>
        /// <param name="choices">The names offered; the first one starts selected</param>
        /// <returns>The index of the chosen name, or -1 when the box is cancelled or there is
        /// nothing to choose from.</returns>
        public static int Show(string title, string prompt, string[] choices)
        {
            if (choices == null || choices.Length == 0)
            {
                return -1;
            }

            using (PromptForm frm = new PromptForm(title, prompt))
            {
                ComboBox cb = new ComboBox();
                cb.DropDownStyle = ComboBoxStyle.DropDownList;
                foreach (string choice in choices)
                {
                    cb.Items.Add((choice == null) ? "" : choice);
                }
                cb.SelectedIndex = 0;
                frm.SetEntry(cb);

                if (frm.ShowDialog() == DialogResult.OK)
                {
                    return cb.SelectedIndex;
                }
            }
            return -1;
        }
        #endregion

        #region Prompt Window
        /// <summary>
        /// Fixed dialog with a prompt label, one entry control and OK / Cancel. Enter is OK and
        /// Escape is Cancel.
        /// </summary>
        private class PromptForm : Form
        {
            private Label lblPrompt;
            private Button bOk;
            private Button bCancel;
            private Control myEntry;

            public PromptForm(string title, string prompt)
            {
                this.lblPrompt = new Label();
                this.bOk = new Button();
                this.bCancel = new Button();
                this.SuspendLayout();
                // 
                // lblPrompt
                // 
                this.lblPrompt.AutoEllipsis = true;
                this.lblPrompt.Location = new Point(12, 9);
                this.lblPrompt.Name = "lblPrompt";
                this.lblPrompt.Size = new Size(268, 17);
                this.lblPrompt.TabIndex = 0;
                this.lblPrompt.Text = (prompt == null) ? "" : prompt;
                this.lblPrompt.TextAlign = ContentAlignment.BottomLeft;
                // 
                // bOk
                // 
                this.bOk.DialogResult = DialogResult.OK;
                this.bOk.Location = new Point(124, 58);
                this.bOk.Name = "bOk";
                this.bOk.Size = new Size(75, 23);
                this.bOk.TabIndex = 2;
                this.bOk.Text = "&OK";
                this.bOk.UseVisualStyleBackColor = true;
                // 
                // bCancel
                // 
                this.bCancel.DialogResult = DialogResult.Cancel;
                this.bCancel.Location = new Point(205, 58);
                this.bCancel.Name = "bCancel";
                this.bCancel.Size = new Size(75, 23);
                this.bCancel.TabIndex = 3;
                this.bCancel.Text = "&Cancel";
                this.bCancel.UseVisualStyleBackColor = true;
                // 
                // PromptForm
                // 
                this.AcceptButton = this.bOk;
                this.CancelButton = this.bCancel;
                this.AutoScaleDimensions = new SizeF(6F, 13F);
                this.AutoScaleMode = AutoScaleMode.Font;
                this.ClientSize = new Size(292, 90);
                this.Controls.Add(this.lblPrompt);
                this.Controls.Add(this.bOk);
                this.Controls.Add(this.bCancel);
                this.FormBorderStyle = FormBorderStyle.FixedDialog;
                this.MaximizeBox = false;
                this.MinimizeBox = false;
                this.Name = "InputBox";
                this.ShowIcon = false;
                this.ShowInTaskbar = false;
                this.StartPosition = FormStartPosition.CenterParent;
                this.Text = (title == null) ? "" : title;
                this.ResumeLayout(false);
            }

            /// <summary>
            /// Places the entry control between the prompt and the buttons; it gets the focus
            /// when the box opens.
            /// </summary>
            public void SetEntry(Control entry)
            {
                myEntry = entry;
                entry.Location = new Point(12, 29);
                entry.Name = "entry";
                entry.Size = new Size(268, 21);
                entry.TabIndex = 1;
                this.Controls.Add(entry);
            }

            protected override void OnShown(EventArgs e)
            {
                base.OnShown(e);
                if (myEntry != null)
                {
                    myEntry.Focus();
                    TextBox txt = myEntry as TextBox;
                    if (txt != null)
                    {
                        txt.SelectAll();
                    }
                }
            }
        }
        #endregion
    }
}
