/*
 * Runs the main MDI window of a program that talks to one or more targets over communication
 * busses. A session file is read into target descriptors. Each descriptor gets a tab on the comms
 * form, a TargetData record with a dashboard and a config window, and entries in the toolbar and
 * View drop-downs. Saving walks the same structures back into descriptors. A target's index is
 * shared by myTargets, myComForm.myTargets, the dashboard, config and monitor lists, and the stop
 * list shifted by one, so every add and remove must keep them in step. Commands leave through
 * SendEvent to the global comms manager, replies come back through CommsManager_DataReceived, and
 * window geometry and the last session path are kept in application settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using SeldaNia.Classes;
using SeldaNia.Forms;
using SeldaNia.Properties;

using OzErrorsLib;
using SelsaLin;
using OzParameterLib;

using EnumExtensions;

using SessionFileLib;

namespace SeldaNia
{
    /// <summary>
    /// IsMdiContainer is set in InitializeComponent, so every per-target form and the comms form
    /// open inside this window. The Window menu commands arrange those children.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Win32 system-command message and its close sub-command, as matched in WndProc.
        /// </summary>
        private const int WM_SYSCOMMAND = 0x112;
        private const int SC_CLOSE = 0xF060;
        //components
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.StatusStrip stsStrip;
        private System.Windows.Forms.ToolStrip tbStrip;
        private System.Windows.Forms.MenuStrip mnuStripMain;
        private System.Windows.Forms.ToolStripMenuItem mnuFile;
        private System.Windows.Forms.ToolStripMenuItem mnuFileExit;
        private System.Windows.Forms.ToolStripMenuItem mnuView;
        private System.Windows.Forms.ToolStripMenuItem mnuViewDash;
        private System.Windows.Forms.ToolStripMenuItem mnuViewConfig;
        private System.Windows.Forms.ToolStripMenuItem mnuViewMonitor;
        private System.Windows.Forms.ToolStripMenuItem mnuViewProg;
        private System.Windows.Forms.ToolStripMenuItem mnuConnect;
        private System.Windows.Forms.ToolStripMenuItem mnuConCfg;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem mnuConCon;
        private System.Windows.Forms.ToolStripMenuItem mnuConDis;
        private System.Windows.Forms.ToolStripMenuItem mnuWindow;
        private System.Windows.Forms.ToolStripMenuItem mnuWindowCascade;
        private System.Windows.Forms.ToolStripMenuItem mnuWindowTileVertical;
        private System.Windows.Forms.ToolStripMenuItem mnuWindowTileHorizontal;
        private System.Windows.Forms.ToolStripButton tbsOpen;
        private System.Windows.Forms.ToolStripButton tbsSave;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator;
        private System.Windows.Forms.ToolStripDropDownButton tbsConnect;
        private System.Windows.Forms.ToolStripDropDownButton tbsDiscon;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton tbsHelpManual;
        private System.Windows.Forms.ToolStripMenuItem mnuHelp;
        private System.Windows.Forms.ToolStripMenuItem mnuHelpMan;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem mnuHelpAbout;
        private System.Windows.Forms.ToolStripButton tbsConfig;
        private System.Windows.Forms.ToolStripDropDownButton tbsDash;
        private System.Windows.Forms.ToolStripDropDownButton tbsTarCfg;
        private System.Windows.Forms.ToolStripDropDownButton tbsMonitor;
        private System.Windows.Forms.ToolStripButton tbsProg;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripStatusLabel stsConnect;
        private System.Windows.Forms.ToolStripMenuItem mnuFileOpen;
        private System.Windows.Forms.ToolStripMenuItem mnuFileSave;
        private System.Windows.Forms.ToolStripMenuItem mnuFileSaveAs;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
        private System.Windows.Forms.ToolStripDropDownButton tbsStop;
        private System.Windows.Forms.ToolStripMenuItem tbsStopAll;
        private System.Windows.Forms.SaveFileDialog dlgSave;

        /// <summary>
        /// This timer is created with components as its container, so Dispose(true) releases it.
        /// The designer enables it, so it starts ticking once the message loop runs.
        /// </summary>
        private System.Windows.Forms.Timer tmrGarbage;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // In InitializeComponent only the timer is added to components. The strips and menus
            // are child controls, and base.Dispose releases them.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.stsStrip = new System.Windows.Forms.StatusStrip();
            this.stsConnect = new System.Windows.Forms.ToolStripStatusLabel();
            this.tbStrip = new System.Windows.Forms.ToolStrip();
            this.tbsOpen = new System.Windows.Forms.ToolStripButton();
            this.tbsSave = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.tbsConfig = new System.Windows.Forms.ToolStripButton();
            this.tbsConnect = new System.Windows.Forms.ToolStripDropDownButton();
            this.tbsDiscon = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tbsDash = new System.Windows.Forms.ToolStripDropDownButton();
            this.tbsTarCfg = new System.Windows.Forms.ToolStripDropDownButton();
            this.tbsMonitor = new System.Windows.Forms.ToolStripDropDownButton();
            this.tbsProg = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tbsHelpManual = new System.Windows.Forms.ToolStripButton();
            this.tbsStop = new System.Windows.Forms.ToolStripDropDownButton();
            this.tbsStopAll = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuStripMain = new System.Windows.Forms.MenuStrip();
            this.mnuFile = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileSave = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileSaveAs = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuFileExit = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuView = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewDash = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewConfig = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewMonitor = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewProg = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuConnect = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuConCfg = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuConCon = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuConDis = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuWindow = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuWindowCascade = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuWindowTileVertical = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuWindowTileHorizontal = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpMan = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuHelpAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.dlgSave = new System.Windows.Forms.SaveFileDialog();
            this.tmrGarbage = new System.Windows.Forms.Timer(this.components);
            this.stsStrip.SuspendLayout();
            this.tbStrip.SuspendLayout();
            this.mnuStripMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // stsStrip
            // 
            this.stsStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.stsConnect});
            this.stsStrip.Location = new System.Drawing.Point(0, 589);
            this.stsStrip.Name = "stsStrip";
            this.stsStrip.Size = new System.Drawing.Size(882, 22);
            this.stsStrip.TabIndex = 1;
            this.stsStrip.Text = "statusStrip1";
            // 
            // stsConnect
            // 
            this.stsConnect.Image = global::SeldaNia.Properties.Resources.solid_red_circle;
            this.stsConnect.Name = "stsConnect";
            this.stsConnect.Size = new System.Drawing.Size(87, 17);
            this.stsConnect.Text = "Disconnected";
            this.stsConnect.ToolTipText = "Communication Status";
            // 
            // tbStrip
            // 
            this.tbStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tbStrip.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.tbStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tbsOpen,
            this.tbsSave,
            this.toolStripSeparator,
            this.tbsConfig,
            this.tbsConnect,
            this.tbsDiscon,
            this.toolStripSeparator1,
            this.tbsDash,
            this.tbsTarCfg,
            this.tbsMonitor,
            this.tbsProg,
            this.toolStripSeparator2,
            this.tbsHelpManual,
            this.tbsStop});
            this.tbStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.tbStrip.Location = new System.Drawing.Point(0, 24);
            this.tbStrip.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this.tbStrip.Name = "tbStrip";
            this.tbStrip.Padding = new System.Windows.Forms.Padding(0, 0, 1, 1);
            this.tbStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.tbStrip.Size = new System.Drawing.Size(882, 32);
            this.tbStrip.TabIndex = 2;
            this.tbStrip.Text = "Tool Bar";
            // 
            // tbsOpen
            // 
            this.tbsOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbsOpen.Image = global::SeldaNia.Properties.Resources.solid_blue_folder;
            this.tbsOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbsOpen.Name = "tbsOpen";
            this.tbsOpen.Size = new System.Drawing.Size(28, 28);
            this.tbsOpen.Text = "&Open Session";
            this.tbsOpen.Click += new System.EventHandler(this.tbsOpen_Click);
            // 
            // tbsSave
            // 
            this.tbsSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbsSave.Image = global::SeldaNia.Properties.Resources.solid_blue_disk;
            this.tbsSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbsSave.Name = "tbsSave";
            this.tbsSave.Size = new System.Drawing.Size(28, 28);
            this.tbsSave.Text = "&Save Session";
            this.tbsSave.Click += new System.EventHandler(this.tbsSave_Click);
            // 
            // toolStripSeparator
            // 
            this.toolStripSeparator.Name = "toolStripSeparator";
            this.toolStripSeparator.Size = new System.Drawing.Size(6, 31);
            // 
            // tbsConfig
            // 
            this.tbsConfig.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbsConfig.Enabled = false;
            this.tbsConfig.Image = global::SeldaNia.Properties.Resources.blue_wrench;
            this.tbsConfig.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbsConfig.Name = "tbsConfig";
            this.tbsConfig.Size = new System.Drawing.Size(28, 28);
            this.tbsConfig.Text = "Con&figure";
            this.tbsConfig.Click += new System.EventHandler(this.tbsConfig_Click);
            // 
            // tbsConnect
            // 
            this.tbsConnect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbsConnect.Enabled = false;
            this.tbsConnect.Image = global::SeldaNia.Properties.Resources.green_ring;
            this.tbsConnect.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbsConnect.Name = "tbsConnect";
            this.tbsConnect.ShowDropDownArrow = false;
            this.tbsConnect.Size = new System.Drawing.Size(28, 28);
            this.tbsConnect.Text = "Co&nnect...";
            this.tbsConnect.Click += new System.EventHandler(this.tbsConnect_Click);
            // 
            // tbsDiscon
            // 
            this.tbsDiscon.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbsDiscon.Enabled = false;
            this.tbsDiscon.Image = global::SeldaNia.Properties.Resources.red_ring;
            this.tbsDiscon.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbsDiscon.Name = "tbsDiscon";
            this.tbsDiscon.ShowDropDownArrow = false;
            this.tbsDiscon.Size = new System.Drawing.Size(28, 28);
            this.tbsDiscon.Text = "Disconnect...";
            this.tbsDiscon.Click += new System.EventHandler(this.tbsDiscon_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 31);
            // 
            // tbsDash
            // 
            this.tbsDash.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbsDash.Enabled = false;
            this.tbsDash.Image = global::SeldaNia.Properties.Resources.blue_clipboard;
            this.tbsDash.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbsDash.Name = "tbsDash";
            this.tbsDash.ShowDropDownArrow = false;
            this.tbsDash.Size = new System.Drawing.Size(28, 28);
            this.tbsDash.Text = "&Dashboards...";
            this.tbsDash.Click += new System.EventHandler(this.tbsDash_Click);
            // 
            // tbsTarCfg
            // 
            this.tbsTarCfg.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbsTarCfg.Enabled = false;
            this.tbsTarCfg.Image = global::SeldaNia.Properties.Resources.blue_cogs;
            this.tbsTarCfg.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbsTarCfg.Name = "tbsTarCfg";
            this.tbsTarCfg.ShowDropDownArrow = false;
            this.tbsTarCfg.Size = new System.Drawing.Size(28, 28);
            this.tbsTarCfg.Text = "Target Configurations";
            this.tbsTarCfg.Click += new System.EventHandler(this.tbsTarCfg_Click);
            // 
            // tbsMonitor
            // 
            this.tbsMonitor.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbsMonitor.Enabled = false;
            this.tbsMonitor.Image = global::SeldaNia.Properties.Resources.blue_chart;
            this.tbsMonitor.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbsMonitor.Name = "tbsMonitor";
            this.tbsMonitor.ShowDropDownArrow = false;
            this.tbsMonitor.Size = new System.Drawing.Size(28, 28);
            this.tbsMonitor.Text = "Data &Monitors...";
            // 
            // tbsProg
            // 
            this.tbsProg.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbsProg.Enabled = false;
            this.tbsProg.Image = global::SeldaNia.Properties.Resources.blue_thin_down_arrow;
            this.tbsProg.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbsProg.Name = "tbsProg";
            this.tbsProg.Size = new System.Drawing.Size(28, 28);
            this.tbsProg.Text = "Program...";
            this.tbsProg.Click += new System.EventHandler(this.tbsProg_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 31);
            // 
            // tbsHelpManual
            // 
            this.tbsHelpManual.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbsHelpManual.Image = global::SeldaNia.Properties.Resources.blue_question_mark;
            this.tbsHelpManual.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbsHelpManual.Name = "tbsHelpManual";
            this.tbsHelpManual.Size = new System.Drawing.Size(28, 28);
            this.tbsHelpManual.Text = "Help &Manual";
            this.tbsHelpManual.Click += new System.EventHandler(this.tbsHelpManual_Click);
            // 
            // tbsStop
            // 
            this.tbsStop.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tbsStop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbsStop.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tbsStopAll});
            this.tbsStop.Enabled = false;
            this.tbsStop.Image = global::SeldaNia.Properties.Resources.solid_red_hexagon;
            this.tbsStop.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbsStop.Name = "tbsStop";
            this.tbsStop.ShowDropDownArrow = false;
            this.tbsStop.Size = new System.Drawing.Size(28, 28);
            this.tbsStop.Text = "Emergency Stop";
            // 
            // tbsStopAll
            // 
            this.tbsStopAll.Name = "tbsStopAll";
            this.tbsStopAll.Size = new System.Drawing.Size(96, 22);
            this.tbsStopAll.Text = "All";
            this.tbsStopAll.Click += new System.EventHandler(this.tbsStopAll_Click);
            // 
            // mnuStripMain
            // 
            this.mnuStripMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuFile,
            this.mnuView,
            this.mnuConnect,
            this.mnuWindow,
            this.mnuHelp});
            this.mnuStripMain.Location = new System.Drawing.Point(0, 0);
            this.mnuStripMain.Name = "mnuStripMain";
            this.mnuStripMain.Size = new System.Drawing.Size(882, 24);
            this.mnuStripMain.TabIndex = 4;
            this.mnuStripMain.Text = "menuStrip1";
            // 
            // mnuFile
            // 
            this.mnuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuFileOpen,
            this.mnuFileSave,
            this.mnuFileSaveAs,
            this.toolStripMenuItem4,
            this.mnuFileExit});
            this.mnuFile.Name = "mnuFile";
            this.mnuFile.Size = new System.Drawing.Size(35, 20);
            this.mnuFile.Text = "&File";
            // 
            // mnuFileOpen
            // 
            this.mnuFileOpen.Name = "mnuFileOpen";
            this.mnuFileOpen.Size = new System.Drawing.Size(181, 22);
            this.mnuFileOpen.Text = "&Open Session File...";
            this.mnuFileOpen.Click += new System.EventHandler(this.mnuFileOpen_Click);
            // 
            // mnuFileSave
            // 
            this.mnuFileSave.Name = "mnuFileSave";
            this.mnuFileSave.Size = new System.Drawing.Size(181, 22);
            this.mnuFileSave.Text = "&Save...";
            this.mnuFileSave.Click += new System.EventHandler(this.mnuFileSave_Click);
            // 
            // mnuFileSaveAs
            // 
            this.mnuFileSaveAs.Name = "mnuFileSaveAs";
            this.mnuFileSaveAs.Size = new System.Drawing.Size(181, 22);
            this.mnuFileSaveAs.Text = "Save &As...";
            this.mnuFileSaveAs.Click += new System.EventHandler(this.mnuFileSaveAs_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(178, 6);
            // 
            // mnuFileExit
            // 
            this.mnuFileExit.Name = "mnuFileExit";
            this.mnuFileExit.Size = new System.Drawing.Size(181, 22);
            this.mnuFileExit.Text = "E&xit";
            this.mnuFileExit.Click += new System.EventHandler(this.mnuFileExit_Click);
            // 
            // mnuView
            // 
            this.mnuView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuViewDash,
            this.mnuViewConfig,
            this.mnuViewMonitor,
            this.mnuViewProg});
            this.mnuView.Name = "mnuView";
            this.mnuView.Size = new System.Drawing.Size(41, 20);
            this.mnuView.Text = "&View";
            // 
            // mnuViewDash
            // 
            this.mnuViewDash.Enabled = false;
            this.mnuViewDash.Image = global::SeldaNia.Properties.Resources.blue_clipboard;
            this.mnuViewDash.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.mnuViewDash.Name = "mnuViewDash";
            this.mnuViewDash.Size = new System.Drawing.Size(151, 22);
            this.mnuViewDash.Text = "&Dashboard";
            // 
            // mnuViewConfig
            // 
            this.mnuViewConfig.Enabled = false;
            this.mnuViewConfig.Image = global::SeldaNia.Properties.Resources.blue_cogs;
            this.mnuViewConfig.Name = "mnuViewConfig";
            this.mnuViewConfig.Size = new System.Drawing.Size(151, 22);
            this.mnuViewConfig.Text = "Target &Config";
            // 
            // mnuViewMonitor
            // 
            this.mnuViewMonitor.Enabled = false;
            this.mnuViewMonitor.Image = global::SeldaNia.Properties.Resources.blue_chart;
            this.mnuViewMonitor.Name = "mnuViewMonitor";
            this.mnuViewMonitor.Size = new System.Drawing.Size(151, 22);
            this.mnuViewMonitor.Text = "Data &Monitor";
            // 
            // mnuViewProg
            // 
            this.mnuViewProg.Enabled = false;
            this.mnuViewProg.Image = global::SeldaNia.Properties.Resources.blue_thin_down_arrow;
            this.mnuViewProg.Name = "mnuViewProg";
            this.mnuViewProg.Size = new System.Drawing.Size(151, 22);
            this.mnuViewProg.Text = "Reprogram...";
            this.mnuViewProg.Click += new System.EventHandler(this.mnuViewProg_Click);
            // 
            // mnuConnect
            // 
            this.mnuConnect.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuConCfg,
            this.toolStripMenuItem1,
            this.mnuConCon,
            this.mnuConDis});
            this.mnuConnect.Name = "mnuConnect";
            this.mnuConnect.Size = new System.Drawing.Size(59, 20);
            this.mnuConnect.Text = "&Connect";
            // 
            // mnuConCfg
            // 
            this.mnuConCfg.Enabled = false;
            this.mnuConCfg.Image = global::SeldaNia.Properties.Resources.blue_wrench;
            this.mnuConCfg.Name = "mnuConCfg";
            this.mnuConCfg.Size = new System.Drawing.Size(137, 22);
            this.mnuConCfg.Text = "Con&figure";
            this.mnuConCfg.Click += new System.EventHandler(this.mnuConCfg_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(134, 6);
            // 
            // mnuConCon
            // 
            this.mnuConCon.Enabled = false;
            this.mnuConCon.Image = global::SeldaNia.Properties.Resources.green_ring;
            this.mnuConCon.Name = "mnuConCon";
            this.mnuConCon.Size = new System.Drawing.Size(137, 22);
            this.mnuConCon.Text = "Co&nnect";
            this.mnuConCon.Click += new System.EventHandler(this.mnuConCon_Click);
            // 
            // mnuConDis
            // 
            this.mnuConDis.Enabled = false;
            this.mnuConDis.Image = global::SeldaNia.Properties.Resources.red_ring;
            this.mnuConDis.Name = "mnuConDis";
            this.mnuConDis.Size = new System.Drawing.Size(137, 22);
            this.mnuConDis.Text = "&Disconnect";
            this.mnuConDis.Click += new System.EventHandler(this.mnuConDis_Click);
            // 
            // mnuWindow
            // 
            this.mnuWindow.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuWindowCascade,
            this.mnuWindowTileVertical,
            this.mnuWindowTileHorizontal});
            this.mnuWindow.Name = "mnuWindow";
            this.mnuWindow.Size = new System.Drawing.Size(57, 20);
            this.mnuWindow.Text = "&Window";
            // 
            // mnuWindowCascade
            // 
            this.mnuWindowCascade.Name = "mnuWindowCascade";
            this.mnuWindowCascade.Size = new System.Drawing.Size(152, 22);
            this.mnuWindowCascade.Text = "&Cascade";
            this.mnuWindowCascade.Click += new System.EventHandler(this.mnuWindowCascade_Click);
            // 
            // mnuWindowTileVertical
            // 
            this.mnuWindowTileVertical.Name = "mnuWindowTileVertical";
            this.mnuWindowTileVertical.Size = new System.Drawing.Size(152, 22);
            this.mnuWindowTileVertical.Text = "Tile &Vertical";
            this.mnuWindowTileVertical.Click += new System.EventHandler(this.mnuWindowTileVertical_Click);
            // 
            // mnuWindowTileHorizontal
            // 
            this.mnuWindowTileHorizontal.Name = "mnuWindowTileHorizontal";
            this.mnuWindowTileHorizontal.Size = new System.Drawing.Size(152, 22);
            this.mnuWindowTileHorizontal.Text = "Tile &Horizontal";
            this.mnuWindowTileHorizontal.Click += new System.EventHandler(this.mnuWindowTileHorizontal_Click);
            // 
            // mnuHelp
            // 
            this.mnuHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuHelpMan,
            this.toolStripMenuItem2,
            this.mnuHelpAbout});
            this.mnuHelp.Name = "mnuHelp";
            this.mnuHelp.Size = new System.Drawing.Size(40, 20);
            this.mnuHelp.Text = "&Help";
            // 
            // mnuHelpMan
            // 
            this.mnuHelpMan.Name = "mnuHelpMan";
            this.mnuHelpMan.Size = new System.Drawing.Size(143, 22);
            this.mnuHelpMan.Text = "Help &Manual";
            this.mnuHelpMan.Click += new System.EventHandler(this.mnuHelpMan_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(140, 6);
            // 
            // mnuHelpAbout
            // 
            this.mnuHelpAbout.Name = "mnuHelpAbout";
            this.mnuHelpAbout.Size = new System.Drawing.Size(143, 22);
            this.mnuHelpAbout.Text = "&About";
            this.mnuHelpAbout.Click += new System.EventHandler(this.mnuHelpAbout_Click);
            // 
            // tmrGarbage
            // 
            this.tmrGarbage.Enabled = true;
            this.tmrGarbage.Interval = 1000;
            this.tmrGarbage.Tick += new System.EventHandler(this.tmrGarbage_Tick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackgroundImage = global::SeldaNia.Properties.Resources.logo_background_trans;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.ClientSize = new System.Drawing.Size(882, 611);
            this.Controls.Add(this.tbStrip);
            this.Controls.Add(this.stsStrip);
            this.Controls.Add(this.mnuStripMain);
            this.DoubleBuffered = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.MainMenuStrip = this.mnuStripMain;
            this.MinimumSize = new System.Drawing.Size(700, 450);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Lorrario Corp : Control Center";
            this.TransparencyKey = System.Drawing.Color.Transparent;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.stsStrip.ResumeLayout(false);
            this.stsStrip.PerformLayout();
            this.tbStrip.ResumeLayout(false);
            this.tbStrip.PerformLayout();
            this.mnuStripMain.ResumeLayout(false);
            this.mnuStripMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// This is the single comms form of the session. Its myTargets list of UCComms controls
        /// runs in step with this form's myTargets, index for index. NewCommsWindow creates it and
        /// CloseSession sets it to null.
        /// </summary>
        public CommsForm myComForm;

        /// <summary>
        /// This list is null while no session has targets. CreateTargetWindows creates it on the
        /// first target, and CloseSession clears it and sets it back to null.
        /// </summary>
        private List<TargetData> myTargets;
        /// <summary>
        /// This flag is raised around each batch of child-window closes and cleared after them. It
        /// stays set when the program leaves through Exit or the close box, because the form is
        /// going away anyway.
        /// </summary>
        public bool ParentClosingEvent;
        /// <summary>
        /// Set at the start of OpenSession and cleared on each of its exits. Only
        /// myComForm_ProductChanged reads it.
        /// </summary>
        private bool isLoadingSession;
        /// <summary>
        /// Holds the path of the current session, or null. A successful OpenSession sets it, and so
        /// does a name accepted in SaveSession. MainForm_FormClosing writes it to settings.
        /// </summary>
        private string mySessionFile;
        /// <summary>
        /// The folder of the running assembly. myComForm_ProductChanged combines it with a
        /// product's session file name.
        /// </summary>
        private string myExecPath;

        /// <summary>
        /// Builds the controls, shows the disconnected status and finds the program folder. No
        /// session is opened until MainForm_Load runs.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();

            // SetConnectionStatus(DISCONNECTED) enables tbsConnect, and the next line disables it
            // again. Connect therefore stays off until NewCommsWindow enables it when a session
            // opens.
            SetConnectionStatus(OzCommmsStatus.DISCONNECTED);
            tbsConnect.Enabled = false;
            isLoadingSession = false;

            // Replace removes every "file:\" piece of text from the folder path, so the result can
            // be combined with a relative file name.
            myExecPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            myExecPath = myExecPath.Replace("file:\\", "");
        }

        /// <summary>
        /// Runs once when the form loads. It restores the window state, size and position from
        /// settings, then reopens the remembered session if there is one.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            // A null setting skips loading. A path that no longer exists is rejected inside
            // OpenSession.
            mySessionFile = Settings.Default.LastSessionFile;

            // MainForm_FormClosing writes ParentMaxd from the window state at the last close.
            if (Settings.Default.ParentMaxd == true)
            {
                WindowState = FormWindowState.Maximized;
            }

            // The first start has no stored size (0, 0); Mono does not widen that to MinimumSize.
            if (!Settings.Default.ParentSize.IsEmpty)
                Size = Settings.Default.ParentSize;
            Location = Settings.Default.ParentLoc;

            // The stored path is opened directly, without the load dialog. OpenSession only logs a
            // missing file and returns, so the window starts empty.
            if (mySessionFile != null)
            {
                OpenSession(mySessionFile);
            }
        }

        /// <summary>
        /// Application.Exit also raises FormClosing for open forms, so this runs on the Exit menu
        /// path as well as the close box. It stores the session name and window geometry, then
        /// saves the settings.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {

            // A session stored under the name "Last_Session.ses" is never remembered as the last
            // file. With no session (null setting) the stored setting is kept.
            if (mySessionFile != null && !mySessionFile.Contains("Last_Session.ses"))
            {
                Settings.Default.LastSessionFile = mySessionFile;
            }

            // While maximized, Size reports the maximized size, so that is what gets stored.
            Settings.Default.ParentSize = Size;
            
            // This is the same as assigning ParentMaxd = (WindowState == Maximized).
            if (WindowState == FormWindowState.Maximized)
            {
                Settings.Default.ParentMaxd = true;
            }
            else
            {
                Settings.Default.ParentMaxd = false;
            }

            Settings.Default.ParentLoc = Location;
            // Mono saves a setting still at its default as empty, so the defaults are set as values.
            Settings.Default.ProductListFile = Settings.Default.ProductListFile;
            Settings.Default.LastSessionFile = Settings.Default.LastSessionFile;
            Settings.Default.revHistory = Settings.Default.revHistory;
            // Save writes the current value of every setting in Settings.Default, including values
            // changed elsewhere while the program ran.
            Settings.Default.Save();
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // g_DebugLog is a global, so F12 shows the same log window whichever session is open.
            if (keyData == Keys.F12)
            {
                // The key is still passed on to the base handling after the log is shown.
                clsGlobal.g_DebugLog.Show();              
            }

            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Only a close request from the system menu or the title bar reaches this check. Menu Exit
        /// and Application.Exit take other paths.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_SYSCOMMAND && m.WParam == (IntPtr)SC_CLOSE)
            {
                // With no session file the save prompt is skipped and the close goes ahead.
                if (mySessionFile != null)
                {
                    if (SaveSession(mySessionFile))
                    {// if true, then user canceled
                        // Returning without calling base.WndProc swallows the close request, so
                        // the window stays open.
                        return;
                    }
                }
                // Raised before the base handler runs the close, so the flag is already set while
                // child windows close.
                ParentClosingEvent = true;
            }

            // Other messages go to the default handling. So does a close that the prompt did not
            // cancel, and that handling then raises the closing events.
            base.WndProc(ref m);
        }

        /// <summary>
        /// OnClosing runs for every close of this form, so busses are shut even when FormClosing
        /// handlers are reached another way.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Busses are closed on every form close, whatever path led to it.
            if (clsGlobal.g_CommsManager != null)
            {
                clsGlobal.g_CommsManager.CloseAllBusses();
            }
            // The base call comes last, so the Closing event is raised only after the busses are
            // shut.
            base.OnClosing(e);
        }

        #region Mainform.Control Events
        private void mnuViewProg_Click(object sender, EventArgs e)
        {
            MessageBox.Show("Feature not yet implemented", "Feature", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        #region Toolbar Events

        #region File Menu Events
        private void mnuFileOpen_Click(object sender, EventArgs e)
        {
            // A null name makes OpenSession show the load dialog first.
            OpenSession(null);
        }

        private void mnuFileSave_Click(object sender, EventArgs e)
        {
            // A file named "Last_Session.ses" is never overwritten by Save. It goes through the
            // Save As dialog instead, as is a missing session file name.
            if (mySessionFile == null || mySessionFile.Contains("Last_Session.ses"))
            {
                SaveSession(null);
            }
            else
            {
                SaveSession(mySessionFile);
            }
        }

        private void mnuFileSaveAs_Click(object sender, EventArgs e)
        {
            // Always goes through the file dialog, after the save prompt.
            SaveSession(null);
        }

        /// <summary>
        /// Asks to save the same way the close box does. A cancel returns before anything is shut.
        /// </summary>
        private void mnuFileExit_Click(object sender, EventArgs e)
        {
            if (mySessionFile != null)
            {
                if (SaveSession(mySessionFile))
                {// if true, then user canceled
                    return;
                }
            }

            // Busses are closed here, and OnClosing closes them again during Exit. A null manager
            // means no session was ever opened.
            if (clsGlobal.g_CommsManager != null)
            {
                clsGlobal.g_CommsManager.CloseAllBusses();
            }

            // The flag is left set because Exit closes every form and nothing clears it
            // afterwards.
            ParentClosingEvent = true;
            Application.Exit();
        }
        #endregion
        #region Window Menu
        private void mnuWindowCascade_Click(object sender, EventArgs e)
        {
            this.LayoutMdi(MdiLayout.Cascade);
        }

        private void mnuWindowTileVertical_Click(object sender, EventArgs e)
        {
            this.LayoutMdi(MdiLayout.TileVertical);
        }

        private void mnuWindowTileHorizontal_Click(object sender, EventArgs e)
        {
            this.LayoutMdi(MdiLayout.TileHorizontal);
        }
        #endregion
        #region Help Menu Events
        private void mnuHelpAbout_Click(object sender, EventArgs e)
        {
            // A new AboutForm is made on each click and shown modally, so the main window waits
            // until it is closed.
            AboutForm aForm = new AboutForm();
            aForm.ShowDialog();
        }

        private void mnuHelpMan_Click(object sender, EventArgs e)
        {
            OpenManual();
        }

        private void OpenManual()
        {
            try
            {
                // Starting an address hands it to the shell, which picks the program that opens
                // it.
                Process.Start("http://www.pcc-docs.example/Documents/UM-0036%20Lorrario%20PCC%20User's%20Manual.pdf");
            }
            catch
            {
                // The bare catch turns any exception from Process.Start into this one message.
                MessageBox.Show("Unable to locate User's Manual.", "User's Manual Missing",
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        #endregion
        #region Connect Menu

        private void mnuConCfg_Click(object sender, EventArgs e)
        {
            // Expects myComForm to exist, which NewCommsWindow ensures when a session opens. The
            // configure entries are enabled only there.
            ShowCommsWindow();
        }

        private void mnuConDis_Click(object sender, EventArgs e)
        {
            DisconnectAll();
        }

        private void mnuConCon_Click(object sender, EventArgs e)
        {
            ConnectAll();
        }

        #endregion
        #region Toolbuttons
        private void tbsSave_Click(object sender, EventArgs e)
        {
            // Unlike Save in the File menu, this passes the current name even when it is a
            // Last_Session file. A null name still leads to the dialog.
            SaveSession(mySessionFile);
        }

        private void tbsOpen_Click(object sender, EventArgs e)
        {
            OpenSession(null);
        }


        private void tbsConfig_Click(object sender, EventArgs e)
        {
            ShowCommsWindow();
        }

        private void tsBConnect_Click(object sender, EventArgs e)
        {
            MessageBox.Show("Feature not yet implemented", "New Feature", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        private void tsbDisCon_Click(object sender, EventArgs e)
        {
            MessageBox.Show("Feature not yet implemented", "Feature", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        private void tbsHelpManual_Click(object sender, EventArgs e)
        {
            OpenManual();
        }

        private void tbsProg_Click(object sender, EventArgs e)
        {
            MessageBox.Show("Feature not yet implemented", "Feature", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        private void tbsDash_Click(object sender, EventArgs e)
        {
            // With at most one target there is nothing to choose, so its dashboard opens directly.
            // Otherwise the arrow is shown so the drop-down can be used.
            if (tbsDash.DropDownItems.Count <= 1)
            {
                tbsDash.ShowDropDownArrow = false;
                tbsDash.HideDropDown();
                // Index 0 is the only target. ShowDashWin returns without doing anything when no
                // target exists.
                ShowDashWin(0);
            }
            else
            {
                tbsDash.ShowDropDownArrow = true;
            }
        }

        private void tbsTarCfg_Click(object sender, EventArgs e)
        {
            // Uses the same choice as tbsDash_Click, applied to the config windows.
            if (tbsTarCfg.DropDownItems.Count <= 1)
            {
                tbsTarCfg.ShowDropDownArrow = false;
                tbsTarCfg.HideDropDown();
                ShowConfigWin(0);
            }
            else
            {
                tbsTarCfg.ShowDropDownArrow = true;
            }
        }


        private void tbsConnect_Click(object sender, EventArgs e)
        {
            // The toolbar and the Connect menu both run ConnectAll for every target. There is no
            // per-target connect here.
            ConnectAll();
        }

        private void tbsDiscon_Click(object sender, EventArgs e)
        {
            DisconnectAll();
        }

        /// <summary>
        /// Entry 0 of the stop drop-down is the "All" entry, so entry i maps to target i - 1. For
        /// example, the third entry (i = 2) stops target 1.
        /// </summary>
        private void tbsStopDropDown_Click(object sender, EventArgs e)
        {
            // The cast matches the buttons made in CreateTargetWindows. The designer's tbsStopAll
            // is a menu item with its own handler, tbsStopAll_Click.
            ToolStripButton tb = (ToolStripButton)sender;

            // The All button stops each target in turn, in list order.
            if (tb.Text == "All")
            {
                for (int i = 0; i < myTargets.Count; i++)
                {                    
                    EmergencyStop(i);
                }
            }
            else
            {
                // Compares by reference, so even with duplicate target names the clicked entry
                // maps to its own position.
                for (int i = 0; i < tbsStop.DropDownItems.Count; i++)
                {
                    if (tb == tbsStop.DropDownItems[i])
                    {
                        EmergencyStop(i-1);
                    }
                }
            }
        }

        private void tbsStopAll_Click(object sender, EventArgs e)
        {
            // Handles the designer's All item with the same effect as the All button. It relies on
            // myTargets existing, and the stop button is enabled only after a target is created.
            for (int i = 0; i < myTargets.Count; i++)
            {
                EmergencyStop(i);
            }
        }

        #endregion

        #endregion
        #endregion
        #region Winform.Child Form creation and windows
        /// <summary>
        /// Builds one target record with new dashboard and config forms and empty lists, appends
        /// it, then adds its entries to the dashboard, config and stop drop-downs. OpenTarget calls
        /// it while loading, and TargetAdded calls it from the comms form.
        /// </summary>
        private void CreateTargetWindows(string targetName)
        {
            if (myTargets == null)
            {
                myTargets = new List<TargetData>();
            }

            // TargetData is a class, so the record added to the list is the same object the window
            // helpers update later.
            TargetData newTarget = new TargetData();
            
            newTarget.name = targetName;
            newTarget.dash = new DashForm();
            newTarget.config = new ConfigForm();
            newTarget.parameters = new List<OzParameter>();
            newTarget.monitors = new List<MonitorForm>();

            myTargets.Add(newTarget);
            // This index is shared by myTargets, by position in every per-target drop-down, and by
            // myComForm.myTargets. All of these must be added and removed together so that entry i
            // means the same target everywhere.
            int index = myTargets.Count - 1;

            // NewDashWin and NewConfigWin read the name back from myTargets[index], so the record
            // has to be in the list before they run.
            NewDashWin(index);
            mnuViewDash.Enabled = true;
            tbsDash.Enabled = true;

            NewConfigWin(index);
            mnuViewConfig.Enabled = true;
            tbsTarCfg.Enabled = true;

            // Only the first target adds "All", and only when nothing is in the list yet. The
            // designer's "All" item occupies slot 0 until CloseSession clears the list.
            if (tbsStop.DropDownItems.Count == 0)
            {
                ToolStripButton allButton = new ToolStripButton("All");
                allButton.Click += new EventHandler(tbsStopDropDown_Click);
                tbsStop.DropDownItems.Add(allButton);
            }

            // Stop entries show only the target name as text and share tbsStopDropDown_Click with
            // the All button.
            ToolStripButton nb = new ToolStripButton(targetName);
            nb.Click += new EventHandler(tbsStopDropDown_Click);
            nb.DisplayStyle = ToolStripItemDisplayStyle.Text;
            // Width scales with the name: a 10-character name gives 50 px.
            nb.Width = targetName.Length*5;
            tbsStop.DropDownItems.Add(nb);

            // The stop button turns on with the first target and stays on until CloseSession.
            tbsStop.ShowDropDownArrow = true;
            tbsStop.Enabled = true;

            // Monitor entries stay disabled after each target is added.
            tbsMonitor.Enabled = false;
            mnuViewMonitor.Enabled = false;

        }

        /// <summary>
        /// Finds the first target with this name and removes its windows, drop-down entries and
        /// record. With no session or an unknown name it does nothing.
        /// </summary>
        private void DeleteTargetWindows(string targetName)
        {
            int index = -1;
            if (myTargets == null)
            {
                return;
            }

            //first find the index
            for (int i = 0; i < myTargets.Count; i++)
            {
                if (myTargets[i].name == targetName)
                {
                    index = i;
                    break;
                }
            }

            if (index == -1)
            {
                return;
            }

            //Then we delete
            // Raised so the target's windows are closed for good instead of only hidden.
            ParentClosingEvent = true;
            // These helpers remove the dashboard and config entries by this index, so they must
            // run before myTargets shrinks.
            DeleteDashWin(index);

            DeleteConfigWin(index);

            // Each monitor is closed while the flag is still raised, then dropped from the list.
            if (myTargets[index].monitors != null)
            {
                // Walks backwards so RemoveAt does not shift the entries still to visit.
                for (int i = myTargets[index].monitors.Count - 1; i >= 0; i--)
                {
                    myTargets[index].monitors[i].Close();
                    myTargets[index].monitors.RemoveAt(i);
                }
            }
            ParentClosingEvent = false;
            
            foreach(ToolStripDropDownButton tsbi in mnuViewMonitor.DropDownItems)
            {
                if (tsbi.Text == targetName)
                {
                    mnuViewMonitor.DropDownItems.Remove(tsbi);
                    // Stops right after Remove. Continuing a foreach over a changed collection
                    // would throw.
                    break;
                }
            }

            foreach (ToolStripDropDownButton tsbi in tbsMonitor.DropDownItems)
            {
                if (tsbi.Text == targetName)
                {
                    tbsMonitor.DropDownItems.Remove(tsbi);
                    break;
                }
            }

            // Slot 0 of the stop list is All, so target index 2 removes entry 3.
            tbsStop.DropDownItems.RemoveAt(index + 1);
            // The record goes last, because each helper above indexes myTargets with this index.
            myTargets.RemoveAt(index);
        }

        /// <summary>
        /// Prepares the comms form for a new session and enables the configure and connect
        /// commands. OpenSession calls it right after CloseSession.
        /// </summary>
        private void NewCommsWindow()
        {
            if (myComForm != null)
            {// close the old one
                // Raised only around closing the old comms form.
                ParentClosingEvent = true;
                myComForm.Close();
                ParentClosingEvent = false;
                // The list is emptied after the close so that a form still alive below starts with
                // no comms controls.
                myComForm.myTargets.Clear();
            }
            // Handlers are attached only when a new instance is made, so a reused form is not
            // subscribed twice.
            if (myComForm == null || myComForm.IsDisposed)
            {
                // CloseSession keeps myComForm only when there were no targets, so the branch
                // above mostly sees null here. Only a missing or disposed form is replaced, and a
                // live one keeps its existing subscriptions.
                myComForm = CommsForm.GetChildInstance();
                myComForm.MdiParent = this;
                myComForm.TargetChanged += myComForm_TargetChanged;
                myComForm.TargetAdded += myComForm_TargetAdded;
                myComForm.TargetDeleted += myComForm_TargetDeleted;
                myComForm.TargetConnected += myComForm_TargetConnected;
                myComForm.TargetDisconnected += myComForm_TargetDisconnected;
                myComForm.ProductChanged += myComForm_ProductChanged;
            }

            // Connect is enabled here. Disconnect follows the status through SetConnectionStatus.
            mnuConCfg.Enabled = true;
            tbsConfig.Enabled = true;
            mnuConCon.Enabled = true;
            tbsConnect.Enabled = true;
        }

        private void ShowCommsWindow()
        {
            // configuration should be loaded from file in menu routine
            myComForm.Show();
            // BringToFront raises the form above the other MDI children when it is already open.
            myComForm.BringToFront();
        }        

        /// <summary>
        /// Attaches the target's config form to this window and to request routing, then adds its
        /// entry to both config drop-downs.
        /// </summary>
        private void NewConfigWin(int index)
        {

            string name = myTargets[index].name;            

            myTargets[index].config.MdiParent = this;
            myTargets[index].config.Rename(name);
            // Config requests arrive at Form_RequestHandler, which passes them to SendEvent.
            myTargets[index].config.RequestHandler += Form_RequestHandler;

            ToolStripMenuItem tsbi = new ToolStripMenuItem(name, null, FindCfgWindow);
            tsbi.AutoSize = true;
            // Inserting at the target's index keeps menu position equal to the myTargets index.
            // DeleteConfigWin depends on that when it removes by index.
            tbsTarCfg.DropDownItems.Insert(index, tsbi);

            // The menu copy goes in at the same index as the toolbar copy, so both lists keep the
            // myTargets order.
            ToolStripMenuItem tsmi = new ToolStripMenuItem(name, null, FindCfgWindow);
            tsmi.AutoSize = true;
            mnuViewConfig.DropDownItems.Insert(index, tsmi);

        }

        /// <summary>
        /// Matches by text, so with duplicate names the first target wins.
        /// </summary>
        private void FindCfgWindow(object sender, EventArgs e)
        {
            // The toolbar and menu entries are both ToolStripMenuItems, so this cast holds for
            // either source.
            ToolStripMenuItem tsbi = (ToolStripMenuItem)sender;
            for (int i = 0; i < myTargets.Count; i++)
            {
                if (tsbi.Text == myTargets[i].name)
                {
                    ShowConfigWin(i);
                    return;
                }
            }
        }

        private void ShowConfigWin(int index)
        {
            if ( myTargets==null || index >= myTargets.Count)
            {
                return;
            }

            // A window the user closed is disposed, so a new instance replaces it here.
            if (myTargets[index].config == null || myTargets[index].config.IsDisposed)
            {
                myTargets[index].config = ConfigForm.GetChildInstance();
                // MdiParent is set before Show so the new form opens inside this window.
                myTargets[index].config.MdiParent = this;                
            }
            myTargets[index].config.Show();
            myTargets[index].config.BringToFront();

        }

         /// <summary>
         /// Closes the target's config window and removes its two drop-down entries.
         /// DeleteTargetWindows calls it before the record is removed.
         /// </summary>
         private void DeleteConfigWin(int index)
        {
            if (myTargets == null || index >= myTargets.Count)
            {
                return;
            }

            // Closed like the dashboard in DeleteDashWin. DeleteTargetWindows raises
            // ParentClosingEvent around both, so they are disposed, not only hidden.
            myTargets[index].config.Close();

            // Removes the entries at the target's index, matching the positions NewConfigWin
            // inserted them at.
            mnuViewConfig.DropDownItems.RemoveAt(index);
            tbsTarCfg.DropDownItems.RemoveAt(index);

        }


        /// <summary>
        /// Attaches the target's dashboard to this window and to command routing, then adds its
        /// entry to both dashboard drop-downs.
        /// </summary>
        private void NewDashWin(int index)
        {

            string name = myTargets[index].name;

            myTargets[index].dash.MdiParent = this;
            myTargets[index].dash.Rename(name);
            // Dashboard buttons reach SendEvent through dashForm_ControlButtonClick.
            myTargets[index].dash.ControlButtonClick += dashForm_ControlButtonClick;

            ToolStripMenuItem tsbi = new ToolStripMenuItem(name, null, FindDashWindow);
            tsbi.AutoSize = true;
            // The index position keeps the toolbar order equal to the myTargets order, as for the
            // config entries.
            tbsDash.DropDownItems.Insert(index, tsbi);

            ToolStripMenuItem tsmi = new ToolStripMenuItem(name, null, FindDashWindow);
            tsmi.AutoSize = true;
            mnuViewDash.DropDownItems.Insert(index, tsmi);

        }

        /// <summary>
        /// Matches by name like FindCfgWindow, so with duplicate names the first target's dashboard
        /// opens.
        /// </summary>
        private void FindDashWindow(object sender, EventArgs e)
        {
            ToolStripMenuItem tsbi = (ToolStripMenuItem)sender;
            for (int i = 0; i < myTargets.Count; i++)
            {
                if (tsbi.Text == myTargets[i].name)
                {
                    ShowDashWin(i);
                    return;
                }
            }
        }

        private void ShowDashWin(int index)
        {
            if (myTargets == null || index >= myTargets.Count)
            {
                return;
            }

            // A disposed dashboard is replaced the same way ShowConfigWin replaces a config form.
            if (myTargets[index].dash == null || myTargets[index].dash.IsDisposed)
            {
                myTargets[index].dash = DashForm.GetChildInstance();
                myTargets[index].dash.MdiParent = this;
            }
            myTargets[index].dash.Show();
            myTargets[index].dash.BringToFront();

        }

        private void DeleteDashWin(int index)
        {
             if (myTargets == null || index >= myTargets.Count)
            {
                return;
            }
            // The dashboard is closed before its menu entries are removed, using the same index.
            myTargets[index].dash.Close();

            mnuViewDash.DropDownItems.RemoveAt(index);
            tbsDash.DropDownItems.RemoveAt(index);
        }

        /// <summary>
        /// Each target's monitor drop-down holds the monitor entries first, then a separator,
        /// "New..." and "Delete...". An empty list holds only "New...". The same layout is kept in
        /// both the toolbar and the View menu.
        /// </summary>
        private int NewMonitorWin(int targetIndex)
        {
            int monitorIndex;
            int tpIndex;
            string tgtName = myTargets[targetIndex].name;
            string monName;
            // The new form takes the target's name, and its default MonitorName becomes the base
            // for the entry text.
            MonitorForm monForm = new MonitorForm();
            
            monForm.MdiParent = this;
            monForm.Rename(tgtName);
            monName = monForm.MonitorName;

            myTargets[targetIndex].monitors.Add(monForm);
            monitorIndex = myTargets[targetIndex].monitors.Count - 1;

            tpIndex = 0;

            // Looks for the first toolbar monitor entry whose text is the target name. tpIndex
            // ends equal to Count when there is none.
            for (; tpIndex < tbsMonitor.DropDownItems.Count; tpIndex++)
            {
                if (tbsMonitor.DropDownItems[tpIndex].Text == tgtName)
                {
                    break;
                }
            }

            if (tpIndex >= tbsMonitor.DropDownItems.Count)
            {
                MessageBox.Show("Could not find entry for " + tgtName, "Error",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            ToolStripDropDownButton tsTPD = (ToolStripDropDownButton)tbsMonitor.DropDownItems[tpIndex];
            int nameCount = 0;
            int subIndex;
            // Counts existing entries whose text contains the base name. If two already match, the
            // new window is renamed with " 3" appended.
            for (subIndex = 0; subIndex < tsTPD.DropDownItems.Count; subIndex++)
            {
                if (tsTPD.DropDownItems[subIndex].Text.Contains(monName))
                    nameCount++;
            }

            if (nameCount > 0)
            {
                // Appends count + 1, so one existing match turns "Monitor" into "Monitor 2".
                monName = monName + " " + (nameCount + 1).ToString();
                myTargets[targetIndex].monitors[monitorIndex].MonitorName = monName;
            }
            
            ToolStripMenuItem tsmi = new ToolStripMenuItem(monName, null, FindMonitorWindow);
            tsmi.DisplayStyle = ToolStripItemDisplayStyle.Text;
            tsmi.AutoSize = true;
            
            // Inserts just above the three trailing items. The first monitor goes to position 0 of
            // ["New..."]. With [m1, sep, New, Delete] (count 4), the insert position is 3 - 2 = 1,
            // giving [m1, m2, sep, New, Delete].
            subIndex = tsTPD.DropDownItems.Count - 1;
            if (subIndex >= 2)
            {
                subIndex -= 2;
            }
            tsTPD.DropDownItems.Insert(subIndex, tsmi);

            // A count of 2 means the list was ["New..."] before this insert. Adding the separator
            // and "Delete..." produces the four-item layout.
            if (tsTPD.DropDownItems.Count == 2)
            {// this means that there are not other items so just add a separator and the delete... 
                // Inserting at Count - 1 puts the separator just before New..., giving [m1, sep,
                // New]. Delete... is then appended at the end.
                tsTPD.DropDownItems.Insert((tsTPD.DropDownItems.Count - 1), new ToolStripSeparator());
                tsTPD.DropDownItems.Add("Delete...", null, FindMonitorWindow);
            }


            // subIndex was computed from the toolbar list and is reused here. This only works
            // while the menu list mirrors the toolbar list item for item.
            tsTPD = (ToolStripDropDownButton)mnuViewMonitor.DropDownItems[tpIndex];
            tsmi = new ToolStripMenuItem(monName, null, FindMonitorWindow);
            tsmi.AutoSize = true;
            tsmi.DisplayStyle = ToolStripItemDisplayStyle.Text;

            tsTPD.DropDownItems.Insert(subIndex, tsmi);

            if (tsTPD.DropDownItems.Count == 2)
            {// this means that there are not other items so just add a separator and the delete... 
                tsTPD.DropDownItems.Insert((tsTPD.DropDownItems.Count - 1), new ToolStripSeparator());
                tsTPD.DropDownItems.Add("Delete...", null, FindMonitorWindow);
            }

            // Returns the monitor's position in the target's monitors list. FindMonitorWindow
            // passes it straight to ShowMonitorWin.
            return monitorIndex;
        }

        /// <summary>
        /// One click handler serves monitor entries, New... and Delete... in both the toolbar and
        /// the menu drop-downs. It tells them apart by text.
        /// </summary>
        private void FindMonitorWindow(object sender, EventArgs e)
        {
            // The clicked item's owner is the per-target drop-down, whose text is the target name.
            ToolStripDropDownItem tsbi = (ToolStripDropDownItem)sender;
            ToolStripDropDownItem tsTab = (ToolStripDropDownItem)tsbi.OwnerItem;
            int tabIndex = 0;

            for (; tabIndex < myTargets.Count; tabIndex++)
            {
                if (tsTab.Text == myTargets[tabIndex].name)
                {
                    break;
                }
            }

            // targetIndex equals myTargets.Count when no target has the owner's name.
            int targetIndex = tabIndex;

            if (targetIndex >= myTargets.Count)
            {//didn't find the host target
                clsGlobal.g_DebugLog.WriteLine("Error looking for Monitor Window for device: " + tsTab.Text);
                return;
            }

            // "New" is tested before "Delete", and both use Contains. Any item whose text contains
            // "New" therefore creates a window.
            if (tsbi.Text.Contains("New"))
            {// if new, create a new one and call then show it
                // tabIndex is reused to hold the new monitor's list index.
                tabIndex = NewMonitorWin(targetIndex);
                ShowMonitorWin(targetIndex, tabIndex);
            }
            else if (tsbi.Text.Contains("Delete"))
            {
                // Count - 3 leaves out the separator, "New..." and "Delete...". Because monitors
                // come first, entry i is also monitor i.
                string[] names = new string[tsTab.DropDownItems.Count - 3];

                for(int i = 0; i < names.Length; i++)
                {
                    // The chooser lists the entry texts in drop-down order, so the index it
                    // returns is also the monitors list index.
                    names[i] = tsTab.DropDownItems[i].Text;
                }

                // -1 means no window was chosen.
                tabIndex = InputBox.Show("Delete Window", "Choose Window:", names);
                if (tabIndex != -1)
                {
                    DeleteMonitorWindow(targetIndex, tabIndex);
                }             
                
            }
            else
            {// if not new then find which monitor this refers to
                // Scans the target's monitors for one that has both the owner's target name and
                // the clicked monitor name.
                tabIndex = 0;
                for (; tabIndex < myTargets[targetIndex].monitors.Count; tabIndex++)
                {
                    // A monitor is identified by both target name and monitor name.
                    if (myTargets[targetIndex].monitors[tabIndex].TargetName == tsTab.Text && myTargets[targetIndex].monitors[tabIndex].MonitorName == tsbi.Text)
                    {
                        ShowMonitorWin(targetIndex, tabIndex);
                        break;
                    }
                }
            }
        }

        private void ShowMonitorWin(int targetIndex, int monitorIndex)
        {
            if (myTargets == null || targetIndex >= myTargets.Count)
            {
                return;
            }
            if (myTargets[targetIndex].monitors == null || monitorIndex >= myTargets[targetIndex].monitors.Count)
            {
                return;
            }            
            if (myTargets[targetIndex].monitors[monitorIndex] == null || myTargets[targetIndex].monitors[monitorIndex].IsDisposed)
            {
                // A disposed monitor is replaced in its list slot by a new instance, so its
                // position and entry stay the same.
                myTargets[targetIndex].monitors[monitorIndex] = MonitorForm.GetChildInstance();
                myTargets[targetIndex].monitors[monitorIndex].MdiParent = this;
            }
            myTargets[targetIndex].monitors[monitorIndex].Show();
            myTargets[targetIndex].monitors[monitorIndex].BringToFront();

        }

        /// <summary>
        /// Hides the chosen monitor, drops it from the target's list and removes its entries from
        /// both drop-downs. The lists go back to the single New... entry when the last monitor is
        /// gone.
        /// </summary>
        private void DeleteMonitorWindow(int targetIndex, int monitorIndex)
        {
            if (myTargets == null || targetIndex >= myTargets.Count)
            {
                return;
            }
            if (monitorIndex >= myTargets[targetIndex].monitors.Count)
            {
                return;
            }

            // Hide keeps the form alive, and after RemoveAt no list refers to it.
            myTargets[targetIndex].monitors[monitorIndex].Hide();

            myTargets[targetIndex].monitors.RemoveAt(monitorIndex);

            // The target's monitor sub-menu is taken by target index, which assumes one entry per
            // target in myTargets order.
            ToolStripDropDownButton tsddTool = (ToolStripDropDownButton)tbsMonitor.DropDownItems[targetIndex];
            // monitorIndex is used as both the list index and the drop-down position. This relies
            // on monitor entries sitting first in the drop-down, in list order.
            tsddTool.DropDownItems.RemoveAt(monitorIndex);

            ToolStripDropDownButton tsddMenu = (ToolStripDropDownButton)mnuViewMonitor.DropDownItems[targetIndex];
            tsddMenu.DropDownItems.RemoveAt(monitorIndex);

            // Three or fewer items means only the separator, "New..." and "Delete..." remain. The
            // list goes back to the single "New..." entry.
            if (tsddTool.DropDownItems.Count <= 3)
            {
                // Both lists are rebuilt the same way, so the toolbar and menu layouts stay alike.
                tsddTool.DropDownItems.Clear();
                tsddTool.DropDownItems.Add("New...", null, FindMonitorWindow);
                tsddMenu.DropDownItems.Clear();
                tsddMenu.DropDownItems.Add("New...", null, FindMonitorWindow);
            }
        }
        #endregion
        #region Session Management
        
        /// <summary>
        /// Picks a file (the load dialog when fileName is null), shuts the current session, builds
        /// a new comms form and comms manager, reads the file's descriptors and builds one target
        /// from each.
        /// </summary>
        private void OpenSession(string fileName)
        {
            // While this is set, ProductChanged ignores product switches raised as targets are
            // built from the file.
            isLoadingSession = true;

            if (fileName == null)
            {
                string lastFile = Settings.Default.LastSessionFile;

                // A remembered file that no longer exists is not offered in the load dialog.
                if (!System.IO.File.Exists(lastFile))
                {
                    lastFile = null;
                }

                // The dialog offers the remembered file only when it still exists. A null result
                // means the user chose nothing.
                fileName = LoadForm.Show(LoadState.SESSION, lastFile);

                if (fileName == null)
                {// no file to load
                    clsGlobal.g_DebugLog.WriteLine("MainForm.OpenSession: LoadForm returned null.");
                    isLoadingSession = false;
                    return;
                }
            }            

            // Checked again here because a path given directly by MainForm_Load bypasses the
            // dialog.
            if (!System.IO.File.Exists(fileName))
            {
                clsGlobal.g_DebugLog.WriteLine("MainForm.OpenSession: " + fileName + " does not exist.");
                isLoadingSession = false;
                return;
            }

            //Should be safe to start it up... 
            CloseSession();

            clsGlobal.g_DebugLog.WriteLine("Open Session from " + fileName);

            // NewCommsWindow runs before the manager is made. OpenTarget needs myComForm for its
            // tabs.
            NewCommsWindow();
            // A new comms manager is made per session, and its handlers are attached to this
            // instance only.
            clsGlobal.g_CommsManager = new CommsStack();
            clsGlobal.g_CommsManager.DataReceived += CommsManager_DataReceived;
            clsGlobal.g_CommsManager.StatusChanged += CommsManager_StatusChanged;

            //Do The actual loading... 

            List<TargetDescriptor> td = null;

            // Open fills td by reference, and td is used only when no error is reported.
            Errors err = SessionFileHandler.Open(fileName, ref td);
            if (err.ErrExists)
            {
                clsGlobal.g_DebugLog.WriteLine("MainForm.OpenSession: " + err);
                MessageBox.Show(err.ToString(), "Main.OpenSession Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                isLoadingSession = false;
                return;
            }           

            foreach (TargetDescriptor t in td)
            {
                OpenTarget(t);
            }

            isLoadingSession = false;
            // The name is recorded only after every target is built. The early returns above leave
            // the previous value in place.
            mySessionFile = fileName;

            clsGlobal.g_DebugLog.WriteLine("Session Opened.");

            // Collects once the previous session's windows have been released.
            GC.Collect();
        }
        
        /// <summary>
        /// Adds a comms tab and windows for one descriptor, then fills them from it. The descriptor
        /// must hold at least one bus, and the selected bus must hold the selected client.
        /// </summary>
        private void OpenTarget(TargetDescriptor target)
        {
            int targetId=-1;
            int sourceId=-1;
            int speed=-1;
            
            // A target with no busses gets no tab and no windows.
            if ( target.CommsSettings.busses.Count == 0)
            {
                return;
            }

            // A negative selection is clamped to 0: selBus -1 becomes bus 0.
            int selBus= (target.CommsSettings.selBus < 0) ? 0 : target.CommsSettings.selBus;
            int selProtocol = (target.CommsSettings.selProtocol < 0) ? 0 : target.CommsSettings.selProtocol;

            // Reads the speed and ids from the selected bus and client. For example, selBus 1 and
            // selProtocol 0 read busses[1].Clients[0].
            speed = target.CommsSettings.busses[selBus].BusSpeed;
            targetId = target.CommsSettings.busses[selBus].Clients[selProtocol].TargetId;
            sourceId = target.CommsSettings.busses[selBus].Clients[selProtocol].SourceId;

            // The tab is created on the comms form before CreateTargetWindows, so both lists grow
            // together.
            myComForm.newTargetTab(target.TargetName, target.productId, selBus, selProtocol, speed, targetId, sourceId);
            CreateTargetWindows(target.TargetName);
            // Assumes newTargetTab appended the new tab last, so its index matches the TargetData
            // just added by CreateTargetWindows.
            int index=myComForm.myTargets.Count - 1;

            // Writes the name onto the comms control at the shared index.
            myComForm.myTargets[index].TargetName = target.TargetName;

            // (-1, -1) marks a comms form that was hidden when saved. Any other point shows the
            // form there.
            Point loc = new Point(target.comms.Location.X, target.comms.Location.Y);

            if (loc != new Point(-1, -1))
            {
                myComForm.StartPosition = FormStartPosition.Manual;
                myComForm.Location = loc;
                ShowCommsWindow();
            }

            // isChanging false lets the saved dashboard and config positions apply.
            LoadProductSession(index, target, false);
          
        }

        /// <summary>
        /// Fills target index's comms control, dashboard and config form from a descriptor.
        /// OpenTarget calls it while loading, and myComForm_ProductChanged calls it with isChanging
        /// true after a product switch.
        /// </summary>
        public void LoadProductSession(int index, TargetDescriptor target, bool isChanging)
        {
            if (target == null || index < 0 || index >= myTargets.Count)
            {
                return;
            }

            Errors err;

            // Every bus in the descriptor is offered to the comms control. Each result, error or
            // not, goes only to the debug log.
            foreach (CommsBus bus in target.CommsSettings.busses)
            {
                err = myComForm.myTargets[index].AddBus(bus);

                clsGlobal.g_DebugLog.WriteLine("MainForm.LoadProductSession: " + err);
            }

            int selBus = (target.CommsSettings.selBus < 0) ? 0 : target.CommsSettings.selBus;
            int selProtocol = (target.CommsSettings.selProtocol < 0) ? 0 : target.CommsSettings.selProtocol;

            // The product type is set before the bus and protocol selections.
            myComForm.myTargets[index].SelProductType = target.productId.Id;
            myComForm.myTargets[index].SelectedBusIndex = selBus;
            myComForm.myTargets[index].SelProtocolIndex = selProtocol;

            // Read back rather than reused, so the Ids below follow the indexes the control
            // actually accepted. A negative result skips them.
            selBus = myComForm.myTargets[index].SelectedBusIndex;
            selProtocol = myComForm.myTargets[index].SelProtocolIndex;

            if (selBus >= 0 && selProtocol >= 0)
            {
                // Ids are stored as hex text: TargetId 26 becomes "0x1A".
                myComForm.myTargets[index].TargetId = "0x" + target.CommsSettings.busses[selBus].Clients[selProtocol].TargetId.ToString("X");
                myComForm.myTargets[index].SourceId = "0x" + target.CommsSettings.busses[selBus].Clients[selProtocol].SourceId.ToString("X");
            }
            
            // Existing dashboard parameters are removed first, so the descriptor's lists replace
            // the old ones rather than adding to them.
            myTargets[index].dash.DeleteParameters();
            Point loc;
            foreach (OzParamFault fault in target.DashboardSettings.faults)
            {
                myTargets[index].dash.AddFault(fault);
            }

            foreach (OzParamMonitor monitor in target.DashboardSettings.monitors)
            {
                myTargets[index].dash.AddMonitor(monitor);
            }

            foreach (OzParamControl control in target.DashboardSettings.controls)
            {
                myTargets[index].dash.AddControl(control);
            }

            DashForm.VersionFields tmpField;
            List<DashForm.VersionFields> tmpData = new List<DashForm.VersionFields>();

            // Version entries become VersionFields with name, address and type, and are passed to
            // the dashboard as one list.
            foreach (OzParamConfig param in target.DashboardSettings.versions)
            {
                tmpField = new DashForm.VersionFields();

                tmpField.name = param.Name;
                tmpField.addr = param.PID;
                // Each version entry carries its version type in the Password field.
                tmpField.type = (DashForm.VersionTypes)(int)param.Password;

                tmpData.Add(tmpField);
            }

            myTargets[index].dash.VersionData = tmpData;


            // The marker (-1, -1) is reset before each window check, so a product change leaves
            // both windows where they are.
            loc = new Point(-1, -1);
            // On a product change the windows keep their current positions. Saved positions are
            // applied only when a session is loaded.
            if (!isChanging)
            {
                loc = new Point(target.dash.Location.X, target.dash.Location.Y);
                if (loc != new Point(-1, -1))
                {
                    myTargets[index].dash.StartPosition = FormStartPosition.Manual;
                    myTargets[index].dash.Location = loc;
                    ShowDashWin(index);
                }
            }

            //Now we do the Configuration Window...
            myTargets[index].config.DeleteElements();
            // The config elements were removed on the line above. The file name and password are
            // then taken from the descriptor before the parameters are added.
            myTargets[index].config.ConfigFile = target.ConfigSettings.configFile;
            myTargets[index].config.Password = target.ConfigSettings.password;

            foreach (OzParamConfig param in target.ConfigSettings.parms)
            {
                myTargets[index].config.AddConfigElement(param);
            }
            
            loc = new Point(-1, -1);
            if (!isChanging)
            {
                loc = new Point(target.config.Location.X, target.config.Location.Y);
                if (loc != new Point(-1, -1))
                {
                    myTargets[index].config.StartPosition = FormStartPosition.Manual;
                    myTargets[index].config.Location = loc;
                    ShowConfigWin(index);
                }
            }
        }

        /// <summary>
        /// Shuts and disposes the comms manager, closes every target window and the comms form,
        /// empties the per-target drop-downs, disables their commands, and drops all references.
        /// </summary>
        private void CloseSession()
        {            

            clsGlobal.g_DebugLog.WriteLine("Closing Session");

            // Busses are closed and the manager disposed before any window is torn down.
            if (clsGlobal.g_CommsManager != null)
            {
                // Busses are closed before Dispose, and the global is set to null so later checks
                // see no manager.
                clsGlobal.g_CommsManager.CloseAllBusses();
                clsGlobal.g_CommsManager.Dispose();
                clsGlobal.g_CommsManager = null;
            }

            // With no targets, the comms form is left as it is. NewCommsWindow then closes or
            // reuses it.
            if (myTargets == null)
            {
                return;
            }

            // Raised while the session's child windows are closed, and dropped again at the end.
            ParentClosingEvent = true;

            // The dashboard, config and monitor windows of each target are closed.
            foreach (TargetData t in myTargets)
            {
                t.dash.Close();
                t.config.Close();
                if (t.monitors != null)
                {
                    foreach (MonitorForm m in t.monitors)
                    {
                        m.Close();
                    }
                    t.monitors.Clear();
                }
                if (t.parameters != null)
                {
                    t.parameters.Clear();
                }

                // References are cleared after the Close calls so the records hold no forms.
                t.dash = null;
                t.config = null;
                t.monitors = null;
                t.parameters = null;
            }

            // The dashboard and stop lists are emptied and disabled. The config commands keep
            // their enabled state until a new target arrives.
            mnuViewDash.DropDownItems.Clear();
            tbsDash.DropDownItems.Clear();
            tbsDash.ShowDropDownArrow = false;
            mnuViewDash.Enabled = false;
            tbsDash.Enabled = false;

            mnuViewConfig.DropDownItems.Clear();
            tbsTarCfg.DropDownItems.Clear();
            tbsTarCfg.ShowDropDownArrow = false;

            mnuViewDash.DropDownItems.Clear();
            
            tbsMonitor.DropDownItems.Clear();
            tbsMonitor.ShowDropDownArrow = false;
            mnuViewMonitor.Enabled = false;
            tbsMonitor.Enabled = false;

            mnuViewProg.Enabled = false;
            tbsProg.Enabled = false;

            // Clearing the stop list also removes the designer's All item, so the next
            // CreateTargetWindows adds its own All button in slot 0.
            tbsStop.Enabled = false;
            tbsStop.ShowDropDownArrow = false;
            tbsStop.DropDownItems.Clear();

            // Setting the list to null returns the form to its no-session state.
            myTargets.Clear();
            myTargets = null;

            // Each comms control is disposed before the list is cleared and the form closed.
            foreach (UCComms uc in myComForm.myTargets)
            {
                // Each UCComms control is disposed here, because clearing the list alone would not
                // release them.
                uc.Dispose();
            }
            myComForm.myTargets.Clear();
            myComForm.Close();
            myComForm = null;
            
            ParentClosingEvent = false;

            // Forces a collection after the references to the old forms are dropped.
            GC.Collect();
            clsGlobal.g_DebugLog.WriteLine("Session Closed");
        }

        /// <summary>
        /// Checks to see if windows are opened to start the save process... 
        /// </summary>
        /// <returns>true if save session was cancled.</returns>
        private bool SaveSession(string fileName)
        {
            // With no targets there is nothing to save, and the result is reported as not
            // cancelled.
            if (myTargets == null)
            {
                return false;
            }

            // Yes continues to the save. No and Cancel are told apart by the return value.
            DialogResult result = MessageBox.Show("Do you want to save your session file?", "Save Session", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            if (result == DialogResult.No)
            {//Don't save at all
                return false;
            }
            
            // A true return lets the close box and Exit keep the window open.
            if(result == DialogResult.Cancel)
            {//Cancel...well if it exits it just exits anyhow
                return true;
            }

            bool goodFile = false;

            // Repeats until a name outside the product list is chosen. A cancel in the dialog
            // returns instead.
            while (goodFile == false)
            {
                if (fileName == null)
                {
                    // The title, suggested name and filter are reset on each pass, so a rejected
                    // name brings up the same defaults again.
                    dlgSave.Title = "Save Session to File";
                    dlgSave.FileName = "lorrario.ses";
                    dlgSave.DefaultExt = "oz";
                    dlgSave.Filter = "OZ (Lorrario Corp Control Center Session) (*.ses)|*.ses";
                    dlgSave.FilterIndex = 0;
                    DialogResult saveResult = dlgSave.ShowDialog();

                    // An empty file name is treated the same as cancel.
                    if (saveResult != DialogResult.OK || dlgSave.FileName.Length == 0)
                    {//they Don't wanna save (cancel)
                        return false;
                    }

                    fileName = dlgSave.FileName;
                }

                // Names are compared with each product's SessionFile as exact strings.
                goodFile = true;

                // Product default session files cannot be save targets. The loop keeps asking
                // until a name not in the product list is chosen or the dialog is cancelled.
                for (int i = 0; i < ProductFileHandler.Products.Count; i++)
                {
                    if (fileName == ProductFileHandler.Products[i].SessionFile)
                    {
                        MessageBox.Show("Can not save to " + Environment.NewLine + fileName, "Session File", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        fileName = null;
                        goodFile = false;
                        break;
                    }
                }

                if (goodFile)
                {
                    // The name is kept as the current session only once it passes the product
                    // check.
                    mySessionFile = fileName;
                }
            }

            clsGlobal.g_DebugLog.WriteLine("Saving Session to: " + fileName);

            // One descriptor is built per target, in myTargets order. Loading reads them back in
            // the same order.
            List<TargetDescriptor> TD = new List<TargetDescriptor>();

            TargetDescriptor tmp;
            for (int i = 0; i < myTargets.Count; i++)
            {
                tmp = new TargetDescriptor();

                tmp.TargetName = myTargets[i].name;
                // Reads myComForm.myTargets at the same index as myTargets, so both lists must be
                // in step.
                tmp.productId.Id = myComForm.myTargets[i].SelProductType;

                // The comms form is shared, so every target's descriptor records the same comms
                // position.
                if (myComForm.Visible)
                {
                    tmp.comms.Location = new WPoint(myComForm.Location.X, myComForm.Location.Y);
                }
                else
                {
                    // (-1, -1) marks a window that was not visible. OpenTarget and
                    // LoadProductSession skip positioning and showing for that value.
                    tmp.comms.Location = new WPoint(-1,-1);
                }
                tmp.comms.Size = new WSize(myComForm.Size.Height, myComForm.Size.Width);
                // The comms settings come from the comms control at the same index.
                tmp.CommsSettings = myComForm.GetSessionConfig(i);
                
                //make sure that we have the full list of busses, because we only save the ones which are visible in the tabs
                for (int j = 0; j < ProductFileHandler.Products.Count; j++)
                {
                    // Only the first product with a matching type is used to fill in missing bus
                    // types.
                    if (tmp.productId.Id == ProductFileHandler.Products[j].Type.Id)
                    {//found it...                        
                        foreach (OzCommTypes validbus in ProductFileHandler.Products[j].ValidBusses)
                        {//make sure that we have all of the busses... this may write double stuff, but that shouldn't be too much of a problem... 
                            bool exists = false;

                            foreach (CommsBus bus in tmp.CommsSettings.busses)
                            {
                                if (validbus == bus.BusType)
                                {
                                    exists = true;
                                }
                            }

                            if (!exists)
                            {//it's not already in our collection....
                                CommsBus tmpBus = null;

                                // A bus type missing from the target is copied from the product's
                                // default session file. A null result adds nothing.
                                SessionFileHandler.GetBusSettings(ProductFileHandler.Products[j].SessionFile, validbus, ref tmpBus);
                                if (tmpBus != null)
                                {
                                    tmp.CommsSettings.busses.Add(tmpBus);
                                    //anoyingly, CanDriver needs both 0 and 1 ports on the same device series... 
                                    if (validbus == OzCommTypes.VECTOR_CAN)
                                    {
                                        // The same bus object is added twice, producing two
                                        // entries for this bus type.
                                        tmp.CommsSettings.busses.Add(tmpBus);
                                    }
                                }
                            }
                        }

                        break;
                    }
                }
                
                // Same visibility rule as for the comms form. A hidden dashboard is saved as (-1,
                // -1), so loading does not show it.
                if (myTargets[i].dash.Visible)
                {
                    tmp.dash.Location = new WPoint(myTargets[i].dash.Location.X, myTargets[i].dash.Location.Y);
                }
                else
                {
                    tmp.dash.Location = new WPoint(-1,-1);
                }
                tmp.dash.Size = new WSize(myTargets[i].dash.Size.Height, myTargets[i].dash.Size.Width);              
                // The dashboard writes its own fault, monitor, control and version lists.
                tmp.DashboardSettings = myTargets[i].dash.GetSessionConfig();

                if (myTargets[i].config.Visible)
                {
                    tmp.config.Location = new WPoint(myTargets[i].config.Location.X, myTargets[i].config.Location.Y);
                }
                else
                {
                    tmp.config.Location = new WPoint(-1, -1);
                }
                tmp.config.Size = new WSize(myTargets[i].config.Size.Height, myTargets[i].config.Size.Width);
                // The config form writes its file name, password and parameters.
                tmp.ConfigSettings = myTargets[i].config.GetSessionConfig();
                TD.Add(tmp);
            }

            // The whole list is written in one call.
            Errors err = SessionFileHandler.Save(fileName, TD);

            if (err.ErrExists)
            {                
                MessageBox.Show(err.ToString(), "File Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // Returns false after a save attempt whether or not Save reported an error. The error
            // is only shown.
            return false;
        }
        #endregion

        #region Command Events

        /// <summary>
        /// Sends a Run Mode (on/off) command named "Emergency Stop" with value "0" to the target at this
        /// index. It goes through SendEvent, which finds the target again by name.
        /// </summary>
        private void EmergencyStop(int index)
        {
            // The message is built here and addressed later by SendEvent.
            OzProtocolMessage msg = new OzProtocolMessage();

            msg.MessageType = OzProtocolMessageTypes.COMMAND;
            OzParamControl tmpParm = new OzParamControl(-1);
            // The control type and value "0" form the run-mode off request.
            tmpParm.Type = OzParameterTypes.CMD_CONTROLS_ON_OFF;
            tmpParm.Value = "0";
            tmpParm.Name = "Emergency Stop";

            msg.Parameters.Add(tmpParm);

            // Passes the target name rather than the index, so SendEvent finds the target again by
            // name.
            SendEvent(new MessageEventArgs(myTargets[index].name, msg));
            
        }

        #endregion

        #region Com In/Out events         

        /// <summary>
        /// The sender is the renamed tab. Its Tag holds the target index and its Text the new name.
        /// </summary>
        public void myComForm_TargetChanged(object sender, EventArgs e)
        {
            // The sender must be a TabPage from the comms form.
            TabPage tp = (TabPage)sender;
            string tpName = tp.Text;
            // Tag must hold a boxed int. Any other value makes the unboxing throw.
            int tpIndex = (int)tp.Tag;

            if (myTargets == null || tpIndex >= myTargets.Count)            
            {
                return;
            }            

            // The old name is kept so that monitor entries can be matched by text below.
            string oldName = myTargets[tpIndex].name;

            myTargets[tpIndex].name = tpName;
            myTargets[tpIndex].dash.TargetName = tpName;
            myTargets[tpIndex].config.TargetName = tpName;
            if (myTargets[tpIndex].monitors != null)
            {
                foreach (MonitorForm tmp in myTargets[tpIndex].monitors)
                {
                    tmp.TargetName = tpName;
                }
            }
            
            // The dashboard and config entries are renamed by index, and monitor entries by
            // matching the old name.
            mnuViewDash.DropDownItems[tpIndex].Text = tpName;

            mnuViewConfig.DropDownItems[tpIndex].Text = tpName;

            // Every item with the old name is renamed, because there is no break. With duplicate
            // names, all matching entries change.
            foreach (ToolStripItem menuItem in mnuViewMonitor.DropDownItems)
            {
                if (menuItem.Text == oldName)
                    menuItem.Text = tpName;
            }

            tbsDash.DropDownItems[tpIndex].Text = tpName;

            tbsTarCfg.DropDownItems[tpIndex].Text = tpName;

            foreach (ToolStripItem tbItem in tbsMonitor.DropDownItems)
            {
                if (tbItem.Text == oldName)
                    tbItem.Text = tpName;
            }

            // + 1 skips the All entry in slot 0.
            tbsStop.DropDownItems[tpIndex + 1].Text = tpName;
        }

        private void myComForm_TargetAdded(object sender, EventArgs e)
        {
            // For this event the sender is the new target's name string, not a control.
            string targetName = (string)sender;

            CreateTargetWindows(targetName);            
        }

        private void myComForm_TargetDeleted(object sender, EventArgs e)
        {
            // The sender is the name string, and DeleteTargetWindows matches the first target with
            // that name.
            string targetName = (string)sender;
            DeleteTargetWindows(targetName);           
        }        

        /// <summary>
        /// The sender is the connected comms control. Button states and config polling are
        /// refreshed for every target, not just this one.
        /// </summary>
        private void myComForm_TargetConnected(object sender, EventArgs e)
        {            
            // The comms form connects the sender's bus. An error is shown, but the refresh below
            // still runs.
            Errors err = myComForm.ConnectBus((UCComms)sender);

            if (err.ErrExists)
            {                
                MessageBox.Show(err.ToString(), "Connect Error", MessageBoxButtons.OK, MessageBoxIcon.Error);                
            }

            foreach (TargetData t in myTargets)
            {// This sets the Status for the individual device windows. 
                
                // Only targets whose name equals the sender's TargetName get a new destination Id.
                // Other targets keep theirs.
                if(t.name == ((UCComms)sender).TargetName)
                {
                    // The destination Id is parsed as decimal text from the control's TargetId;
                    // text that is not a number was already refused by ConnectBus.
                    int destId;
                    if (int.TryParse(((UCComms)sender).TargetId, out destId))
                        t.dash.DestinationId = destId;
                    // The config form copies whatever Id the dashboard now holds, including an old
                    // one kept when the parse fails.
                    t.config.DestinationId = t.dash.DestinationId;
                }

                t.dash.SetButtonStates();
                t.config.Start();
            }            
        }

        private void myComForm_TargetDisconnected(object sender, EventArgs e)
        {
            // Closes only the sender's target through the comms manager, records the result on the
            // control, then works out the status bar from all controls.
            UCComms target = (UCComms)sender;

            Errors err = clsGlobal.g_CommsManager.CloseTarget((UCComms)sender);
            
            if (err.ErrExists)
            {               
                MessageBox.Show(err.ToString(), "Disconnect Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                clsGlobal.g_DebugLog.WriteLine("Disconnect Error: " + err);                
                // On error the control is marked ERROR, which the scan below can carry into the
                // status bar.
                target.IsConnected = OzCommmsStatus.ERROR;
            }
            else
            {
                target.IsConnected = OzCommmsStatus.DISCONNECTED;
                clsGlobal.g_DebugLog.WriteLine(target.TargetName + " disconnected.");
            }

            // Any target not DISCONNECTED sets the overall status, and the last such target in the
            // list wins. For example, [CONNECTED, ERROR] gives ERROR.
            OzCommmsStatus stat = OzCommmsStatus.DISCONNECTED;

            foreach (UCComms con in myComForm.myTargets)
            {
                if (con.IsConnected != OzCommmsStatus.DISCONNECTED)
                {
                    stat = con.IsConnected;
                }
            }

            SetConnectionStatus(stat);

            // Polling is stopped for every target, including ones still connected.
            foreach (TargetData t in myTargets)
            {
                t.dash.SetButtonStates();
                t.config.Stop();
            }
        }

        private void myComForm_ProductChanged(object sender, EventArgs e)
        {
            // e must be a ProductChangeEventArgs that carries the new product type and the target
            // index.
            ProductChangeEventArgs pce = (ProductChangeEventArgs)e;

            // Ignored while a session file is loading, so the file's own settings are not replaced
            // by product defaults.
            if (isLoadingSession)
            {
                return;
            }

            // Looks for the product whose type Id equals the new one.
            foreach (ProductData product in ProductFileHandler.Products)
            {
                if (pce.ProductType.Id == product.Type.Id)
                {
                    //OK, this is a little weird, but lets; Open the session associated with this product Type... 
                    string fileName = System.IO.Path.Combine(myExecPath, product.SessionFile);

                    List<TargetDescriptor> tar = new List<TargetDescriptor>();

                    // On a read error a message is shown and no settings are applied.
                    Errors err = SessionFileHandler.Open(fileName, ref tar);
                    if (err.ErrExists)
                    {
                        MessageBox.Show(err.ToString(), "Main.ProductChanged Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                    // Only the first descriptor in the product file is used, and an empty file
                    // changes nothing.
                    if (!err.ErrExists && tar.Count > 0)
                    {
                        LoadProductSession(pce.TargetIndex, tar[0], true);
                    }
                    // Stops after the first matching product, whether the load worked or not.
                    break;
                }
            }
        }
        #endregion        

        #region Notification Events
        private void SendEvent(EventArgs e)
        {
            // e must be a MessageEventArgs. The dashboard and config events pass theirs through
            // unchanged.
            MessageEventArgs mea = (MessageEventArgs)e;
            OzProtocolMessage message = mea.Message;

            // The target is looked up by name. Its protocol Id is taken from the comms control at
            // the same index and written into the message before sending.
            for (int i = 0; i < myTargets.Count; i++)
            {
                // Only the first target with a matching name is used. An unknown name sends
                // nothing.
                if (myTargets[i].name == mea.TargetName)
                {
                    // The message object is changed in place before it is sent.
                    message.ProtocolId = myComForm.myTargets[i].ProtocolId;
                    Errors err = clsGlobal.g_CommsManager.Send(mea.Message);

                    if (err.ErrExists)
                    {
                        clsGlobal.g_DebugLog.WriteLine(err.ToString());
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Dashboard button events are forwarded to SendEvent without change.
        /// </summary>
        private void dashForm_ControlButtonClick(object sender, EventArgs e)
        {
            SendEvent(e);
        }

        public bool Form_RequestHandler(object sender, EventArgs e)
        {
            // Config window requests use the same send path as dashboard buttons.
            SendEvent(e);

            // Always reports the request as handled, whatever the send result.
            return true;
        }
        #endregion
        #region Util Methods
        public void SetConnectionStatus(OzCommmsStatus status)
        {
            // ToDescription supplies the label text, and GetConnectionStatus later compares
            // against that same text.
            stsConnect.Text = status.ToDescription();

            // Statuses other than DISCONNECTED and CONNECTED change only the icon. The Connect and
            // Disconnect buttons keep their previous state.
            switch (status)
            {
                case OzCommmsStatus.DISCONNECTED:
                    stsConnect.Image = Resources.solid_red_circle;
                    // mnuConCon is not changed here. Only the toolbar Connect button follows the
                    // status.
                    tbsConnect.Enabled = true;
                    tbsDiscon.Enabled = false;
                    mnuConDis.Enabled = false;
                    break;

                case OzCommmsStatus.CONNECTED:
                    stsConnect.Image = Resources.solid_green_circle;
                    tbsConnect.Enabled = false;
                    tbsDiscon.Enabled = true;
                    mnuConDis.Enabled = true;
                    break;

                default:
                    stsConnect.Image = Resources.solid_orange_circle;
                    break;
            }
        }

        public OzCommmsStatus GetConnectionStatus()
        {
            // Starts from DISCONNECTED and changes only when the label shows the CONNECTED text.
            OzCommmsStatus status = OzCommmsStatus.DISCONNECTED;

            // Derived from the status label text, so ERROR and any other status read back as
            // DISCONNECTED.
            if (stsConnect.Text == OzCommmsStatus.CONNECTED.ToDescription())
            {
                status = OzCommmsStatus.CONNECTED;
            }

            return status;
        }

        public OzCommmsStatus GetConnectionStatus(string targetName)
        {
            OzCommmsStatus status = OzCommmsStatus.DISCONNECTED;

            // Before a session exists, every name reports DISCONNECTED.
            if (myComForm == null || myComForm.myTargets == null)
            {
                return status;
            }

            // An unknown target name reports DISCONNECTED.
            foreach (UCComms conEntry in myComForm.myTargets)
            {
                if (conEntry.TargetName == targetName)
                {
                    status = conEntry.IsConnected;
                    break;
                }
            }

            return status;

        }
        #endregion
        #region Comms List Callbacks
        private void CommsManager_StatusChanged(object sender, EventArgs e)
        {
            // The manager's status becomes the overall status, replacing what TargetDisconnected
            // or DisconnectAll last set.
            ConnectionEventArgs cea = (ConnectionEventArgs)e;
            SetConnectionStatus(cea.Status);
        }

        /// <summary>
        /// Data goes to the first connected target whose dashboard destination Id equals the
        /// message's source Id. Messages from no such target are dropped.
        /// </summary>
        private void CommsManager_DataReceived(object sender, EventArgs e)
        {
            MessageEventArgs mea = (MessageEventArgs)e;
            // i is declared outside the loop so its final value can be checked after it.
            int i=0;
            int targetId=-1;
            OzCommmsStatus stat;

            // The count comes from myTargets, and myComForm.myTargets is read with the same i, so
            // both lists must be at least this long.
            int bc = myTargets.Count;

            for (i = 0; i < bc; i++)
            {
                // Turns off the WinForms cross-thread check for every control in the process, and
                // it stays off afterwards.
                System.Windows.Forms.Control.CheckForIllegalCrossThreadCalls = false;

                stat = myComForm.myTargets[i].IsConnected;
                if (stat == OzCommmsStatus.CONNECTED)
                {
                    // Only connected targets are compared. A target whose control is not CONNECTED
                    // is skipped.
                    targetId = myTargets[i].dash.DestinationId;

                    // A message with SourceId 26 matches a connected target whose DestinationId is
                    // 26.
                    if ( targetId == (long) mea.Message.SourceId)
                    {
                        break;
                    }
                }
            }

            // When the loop ends without a break, i equals bc.
            if (i >= bc)
            {//we didn't find what we were looking for...
                return;
            }

            // Every parameter in the message goes to target i's windows.
            foreach (OzParameter prm in mea.Message.Parameters)
            {
                // Types in [0x500, 0x600) go to the config window only. Types in [0x400, 0x500)
                // also go to config when it knows the PID. Everything outside [0x500, 0x600) goes
                // to the dashboard.
                if (prm.Type >= OzParameterTypes.CFG && prm.Type < OzParameterTypes.VER)
                {
                    myTargets[i].config.UpdateValue(prm);
                }
                else
                {
                    if (prm.Type >= OzParameterTypes.MEM && prm.Type < OzParameterTypes.CFG && myTargets[i].config.IsValidPID(prm))
                    {//Configuration can have monitors... 
                        myTargets[i].config.UpdateValue(prm);
                    }

                    myTargets[i].dash.UpdateValue(prm);
                }
            }
        }

        #endregion
        #region Misc Methods
        private void ConnectAll()
        {
            // Connects each comms control in turn and waits for each one, then sets destination
            // Ids and starts polling on every target.
            if (myComForm.myTargets == null)
            {
                MessageBox.Show("No Targets Configured.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            Errors err;

            foreach (UCComms target in myComForm.myTargets)
            {
                // A control with no busses is reported and skipped. The others still connect.
                if (target.BusCount == 0)
                {
                    MessageBox.Show("No busses found for\n" + target.TargetName + ".", "Connect Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    clsGlobal.g_DebugLog.WriteLine("MainForm.ConnectAll: " + target.TargetName + "has no available busses.");
                    continue;
                }

                // A connect error is shown, but the wait below still runs for that target.
                err = myComForm.ConnectBus(target);

                if (err.ErrExists)
                {
                    MessageBox.Show(err.ToString(), "Connect Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    clsGlobal.g_DebugLog.WriteLine("MainForm.ConnectAll: " + target.TargetName + ":" + err);
                }

                // The wait starts from the time just after the connect call.
                DateTime dt = DateTime.Now;

                // Busy-waits up to about 1000 ms per target on the calling thread. Three targets
                // that never connect hold the window for about 3 s.
                while (true)
                {
                    if (target.IsConnected == OzCommmsStatus.CONNECTED)
                    {
                        break;
                    }
                    DateTime dt2 = DateTime.Now;
                    if ((dt2 - dt).TotalMilliseconds > 1000)
                    {
                        break;
                    }
                }
            }

            // Names are compared index by index, which relies on the two lists staying in step.
            for (int i = 0; i < myTargets.Count; i++)
            {// This sets the Status for the individual device windows. 

                // Destination Ids are set only where the names at the same index agree in both
                // lists.
                if (myTargets[i].name == myComForm.myTargets[i].TargetName)
                {
                    int destId;
                    if (int.TryParse(myComForm.myTargets[i].TargetId, out destId))
                        myTargets[i].dash.DestinationId = destId;
                    // The config form takes the dashboard's Id, whether it was just set or kept
                    // from before.
                    myTargets[i].config.DestinationId = myTargets[i].dash.DestinationId;
                }
                // Button states and polling are updated for every target, whether or not it
                // connected.
                myTargets[i].dash.SetButtonStates();
                myTargets[i].config.Start();
            }
        }
        private void DisconnectAll()
        {
            // Closes every bus, sets the status bar from the results, marks every comms control
            // disconnected and stops polling on every target.
            if (myComForm.myTargets == null)
            {
                MessageBox.Show("No Targets Configured.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // One call closes all busses and returns one Errors entry per result.
            Errors[] errs = clsGlobal.g_CommsManager.CloseAllBusses();
            bool closefailed = false;
            // Error texts are joined one per line for a single message box.
            string errText = "";

            foreach (Errors err in errs)
            {
                if (err.ErrExists)
                {
                    closefailed = true;
                    errText += err.ToString() + "\n";
                    clsGlobal.g_DebugLog.WriteLine(err.ToString());
                }
            }

            // One failed close puts the status bar into ERROR.
            if (closefailed)
            {
                clsGlobal.g_DebugLog.WriteLine("Error disconnecting");
                MessageBox.Show(errText, "Disconnect Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                SetConnectionStatus(OzCommmsStatus.ERROR);
            }
            else
            {
                clsGlobal.g_DebugLog.WriteLine("Disconnected from all.");
                SetConnectionStatus(OzCommmsStatus.DISCONNECTED);
            }

            // Every comms control is marked DISCONNECTED, even when closing a bus failed and the
            // status bar shows ERROR.
            foreach (UCComms conEntry in myComForm.myTargets)
            {
                conEntry.IsConnected = OzCommmsStatus.DISCONNECTED;
            }

            // Button states are refreshed and polling stopped for every target.
            foreach (TargetData t in myTargets)
            {
                t.dash.SetButtonStates();
                t.config.Stop();
            }
        }
        #endregion        

        /// <summary>
        /// Returns the live list for the first target with this name, or null if there is none.
        /// The list is refilled from the dashboard's current faults, monitors and controls (no
        /// version or config entries).
        /// </summary>
        public List<OzParameter> GetParametersForTarget(string targetName)
        {
            // Only the first target with this name is used.
            for (int i = 0; i < myTargets.Count; i++)
            {
                if (myTargets[i].name == targetName)
                {
                    DashboardSetup ds = myTargets[i].dash.GetSessionConfig();
                    // The same list object is cleared and refilled on each call, so a caller
                    // holding an earlier result sees it change.
                    myTargets[i].parameters.Clear();
                    myTargets[i].parameters.AddRange(ds.faults);
                    myTargets[i].parameters.AddRange(ds.monitors);
                    myTargets[i].parameters.AddRange(ds.controls);
                    return myTargets[i].parameters;
                }
            }

            // An unknown name gives null, not an empty list.
            return null;
        }

        public void GetProtocolArgs(OzProductIds prodId, OzCommTypes busType, OzProtocolTypes protId, ref string fileName, ref int targetId, ref int sourceId)
        {
            for (int i = 0; i < myTargets.Count; i++)
            {
            }
        }

        /// <summary>
        /// One entry per target, kept in the same order as myComForm.myTargets and every per-target
        /// drop-down.
        /// </summary>
        private class TargetData
        {
            /// <summary>
            /// TargetData is a class, so writes such as myTargets[index].dash = ... change the
            /// stored record. Lookups like SendEvent and FindDashWindow match on this name.
            /// </summary>
            public string name;
            /// <summary>
            /// ShowConfigWin replaces this form when it is disposed, and CloseSession sets it to
            /// null.
            /// </summary>
            public ConfigForm config;
            /// <summary>
            /// ShowDashWin replaces this form when it is disposed. ConnectAll and TargetConnected
            /// set its DestinationId.
            /// </summary>
            public DashForm dash;
            /// <summary>
            /// Monitors are kept in creation order, which is also their order in the drop-down.
            /// </summary>
            public List<MonitorForm> monitors;
            /// <summary>
            /// Only GetParametersForTarget fills this list.
            /// </summary>
            public List<OzParameter> parameters;
        }

        /// <summary>
        /// Forces a full collection once per second (Interval 1000).
        /// </summary>
        private void tmrGarbage_Tick(object sender, EventArgs e)
        {
            // A Windows Forms timer ticks on the UI thread, so this collection runs between UI
            // messages.
            GC.Collect();
        }
    }
}
