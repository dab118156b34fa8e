#region Comment Block
/****************************************************************************
 *  Filename:  DebugLog.cs
 *
 *  Description: Debug log window, shown with F12 from the main window
 *
 ***************************************************************************/
#endregion

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace SeldaNia.Classes
{
    /// <summary>
    /// Collects status lines for the whole session and shows them in a window.
    /// WriteLine is called from the UI thread, from the CommsStack timer (a thread-pool thread)
    /// and from background workers, so it never touches a control: each line goes into a locked
    /// queue, and a UI timer moves the queued lines into the text box while the window is
    /// visible. Lines written while the window is hidden (or before it was ever shown) wait in
    /// the queue. Closing the window only hides it, so F12 shows it again with every line of the
    /// session.
    /// </summary>
    public class DebugLog : Form
    {
        #region Private Variables
        /// <summary>
        /// At most this many lines wait in the queue; older ones are dropped first.
        /// </summary>
        private const int MaxPendingLines = 5000;
        /// <summary>
        /// When the text box grows past this many characters, its older half is removed.
        /// </summary>
        private const int MaxTextLength = 1000000;

        private readonly object myLock = new object();
        private readonly Queue<string> myPending = new Queue<string>();
        private int myDropped;

        private IContainer components = null;
        private TextBox txtLog;
        private Timer tmrFlush;
        #endregion

        #region Constructors
        public DebugLog()
        {
            InitializeComponent();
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.txtLog = new System.Windows.Forms.TextBox();
            this.tmrFlush = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // txtLog
            // 
            this.txtLog.BackColor = System.Drawing.SystemColors.Window;
            this.txtLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtLog.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8.25F);
            this.txtLog.Location = new System.Drawing.Point(0, 0);
            this.txtLog.MaxLength = 0;
            this.txtLog.Multiline = true;
            this.txtLog.Name = "txtLog";
            this.txtLog.ReadOnly = true;
            this.txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtLog.Size = new System.Drawing.Size(584, 361);
            this.txtLog.TabIndex = 0;
            this.txtLog.WordWrap = false;
            // 
            // tmrFlush
            // 
            this.tmrFlush.Interval = 200;
            this.tmrFlush.Tick += new System.EventHandler(this.tmrFlush_Tick);
            // 
            // DebugLog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 361);
            this.Controls.Add(this.txtLog);
            this.MinimumSize = new System.Drawing.Size(300, 150);
            this.Name = "DebugLog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.WindowsDefaultLocation;
            this.Text = "Debug Log";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #region Public Methods
        /// <summary>
        /// Adds one time-stamped line to the log. Safe to call from any thread, before the window
        /// exists and after it is hidden.
        /// </summary>
        public void WriteLine(string text)
        {
            string line = DateTime.Now.ToString("HH:mm:ss.fff") + "  " + text;

            lock (myLock)
            {
                myPending.Enqueue(line);
                while (myPending.Count > MaxPendingLines)
                {
                    myPending.Dequeue();
                    myDropped++;
                }
            }

            System.Diagnostics.Debug.WriteLine(line);
        }

        /// <summary>
        /// Shows the log (F12). If it is already open, it is restored and brought to the front.
        /// </summary>
        public new void Show()
        {
            if (this.Visible)
            {
                if (this.WindowState == FormWindowState.Minimized)
                    this.WindowState = FormWindowState.Normal;
                this.Activate();
                return;
            }
            base.Show();
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// The user's close only hides the window, so the lines and the window survive until the
        /// application ends.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
                return;
            }
            base.OnFormClosing(e);
        }

        /// <summary>
        /// The queue is moved into the text box only while the window is visible.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (this.Visible)
            {
                FlushPending();
                tmrFlush.Start();
            }
            else
            {
                tmrFlush.Stop();
            }
        }

        private void tmrFlush_Tick(object sender, EventArgs e)
        {
            FlushPending();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Moves every queued line into the text box. Runs on the UI thread only.
        /// </summary>
        private void FlushPending()
        {
            StringBuilder sb = null;

            lock (myLock)
            {
                if (myPending.Count == 0 && myDropped == 0)
                    return;

                sb = new StringBuilder();
                if (myDropped > 0)
                {
                    sb.Append("... ").Append(myDropped).Append(" older line(s) dropped ...").Append(Environment.NewLine);
                    myDropped = 0;
                }
                while (myPending.Count > 0)
                {
                    sb.Append(myPending.Dequeue()).Append(Environment.NewLine);
                }
            }

            if (txtLog.TextLength + sb.Length > MaxTextLength)
            {
                // Drop the older half, cut at a line break so no line is split.
                string keep = txtLog.Text;
                int cut = keep.IndexOf('\n', keep.Length / 2);
                txtLog.Text = (cut < 0) ? "" : keep.Substring(cut + 1);
            }

            txtLog.AppendText(sb.ToString());
        }
        #endregion
    }
}
