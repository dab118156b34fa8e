/*
 * Drives the whole application under xUnit, from the main window through the shipped session to
 * the device replies shown on screen. ProgramRun builds the program the way its startup does and
 * opens afe_default.ses. It then offers reflection helpers that read private fields, invoke
 * private handlers and pump the Windows Forms message loop, so comms work can advance on the test
 * thread. Each test makes its own ProgramRun in a using block, acts only through menu, button and
 * grid handlers, and polls with WaitFor until the UI shows the result. Modal dialogs are read and
 * answered by a timer that fires inside the dialog's own message loop. The clsGlobal statics are
 * replaced by every ProgramRun, so runs share them and must not overlap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EnumExtensions;
using OzParameterLib;
using SeldaNia.Classes;
using SeldaNia.Forms;
using SeldaNia.UserControls;
using SessionFileLib;
using Xunit;

namespace SeldaNia.Tests
{
    /// <summary>
    /// The program as clsMain.Main starts it (debug log, main window, product list), with the
    /// shipped session opened the way File › Open Session's Load Default opens it, and the user's
    /// clicks made through the forms' own handlers. Needs a display (xvfb-run).
    /// </summary>
    public sealed class ProgramRun : IDisposable
    {
        /// <summary>
        /// Includes non-public and static members so the helpers can reach private fields and event
        /// handlers. GetField with these flags does not return private fields declared on a base
        /// class, which is why Get walks up the hierarchy.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// The window built in the constructor and also stored in clsGlobal.g_MainForm; every
        /// helper starts from it.
        /// </summary>
        public readonly MainForm Main;

        public ProgramRun()
        {
            // The product list and session are opened by relative name, so the working directory
            // must be the test output folder where those files are copied.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // The program reaches the log and main window through these statics, so each run
            // replaces the previous run's instances before anything else is built.
            clsGlobal.g_DebugLog = new DebugLog();
            clsGlobal.g_MainForm = Main = new MainForm();
            ProductFileHandler.Read("default.products");
            // The form is shown and pumped before the session opens, so its load and layout
            // handlers have already run when OpenSession creates the target windows.
            Main.Show();
            Pump(200);
            Call(Main, "OpenSession", "afe_default.ses");
            Pump(300);
        }

        /// <summary>
        /// Starts at the object's runtime type and climbs base types until one declares the field.
        /// If no class declares the name, the walk goes past object and the next lookup throws a
        /// NullReferenceException.
        /// </summary>
        public static object Get(object obj, string name)
        {
            Type t = obj.GetType();
            while (t.GetField(name, Any) == null)
                t = t.BaseType;
            return t.GetField(name, Any).GetValue(obj);
        }

        /// <summary>
        /// Looks the method up by name only, on the runtime type. A name with several overloads
        /// raises AmbiguousMatchException, and exceptions thrown by the method come back wrapped in
        /// a TargetInvocationException.
        /// </summary>
        public static object Call(object obj, string name, params object[] args)
        {
            return obj.GetType().GetMethod(name, Any).Invoke(obj, args);
        }

        /// <summary>
        /// Passes a null sender. Only handlers that ignore their sender can be driven this way; for
        /// the others, use Call with a real sender object.
        /// </summary>
        public static void Click(object form, string handler)
        {
            Call(form, handler, null, EventArgs.Empty);
        }

        /// <summary>
        /// Runs queued messages, timers and marshalled callbacks for the given time, sleeping 10 ms
        /// between passes. For example, Pump(200) makes about twenty DoEvents passes.
        /// </summary>
        public static void Pump(int ms)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Checks the condition after each DoEvents pass, about every 20 ms, for up to ms
        /// milliseconds (5000 by default). One last check after the deadline lets a result that
        /// lands at the very end still count. The returned bool is meant for Assert.True.
        /// </summary>
        public static bool WaitFor(Func<bool> done, int ms = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                if (done())
                    return true;
                Thread.Sleep(20);
            }
            return done();
        }

        /// <summary>The targets MainForm keeps (its private TargetData list).</summary>
        public IList Targets { get { return (IList)Get(Main, "myTargets"); } }
        /// <summary>
        /// Index i follows the order of MainForm's target list, which is the order in which targets
        /// were opened or added.
        /// </summary>
        public DashForm Dash(int i = 0) { return (DashForm)Get(Targets[i], "dash"); }
        public ConfigForm Config(int i = 0) { return (ConfigForm)Get(Targets[i], "config"); }
        public CommsForm Comms { get { return Main.myComForm; } }

        /// <summary>
        /// First throws InvalidOperationException when no monitor has that name. After a rename,
        /// the monitor must be looked up by its new name.
        /// </summary>
        public UCDashMonitor Monitor(string name, int target = 0)
        {
            return ((List<UCDashMonitor>)Get(Dash(target), "myMonitors")).First(m => m.DataName == name);
        }

        public UCDashFault Fault(int index, int target = 0)
        {
            // Returns the tile at that position in the dashboard's list, not the one with that
            // UCIndex.
            return ((List<UCDashFault>)Get(Dash(target), "myFaults"))[index];
        }

        /// <summary>
        /// Rows are matched by their parameter's name, not by any label shown on the row.
        /// </summary>
        public UCDashCtrl Control(string name, int target = 0)
        {
            return ((List<UCDashCtrl>)Get(Dash(target), "myControls")).First(c => c.Parameter.Name == name);
        }

        /// <summary>Chooses a value in a control row and presses its button.</summary>
        public void Send(string control, object value)
        {
            // Works only on the first target's dashboard.
            UCDashCtrl row = Control(control);
            foreach (Control c in row.Controls)
            {
                // Unboxing with (int) needs a boxed int. A long or decimal throws
                // InvalidCastException. A NumericUpDown value outside its Minimum and Maximum
                // throws ArgumentOutOfRangeException.
                if (c is ComboBox) ((ComboBox)c).SelectedIndex = (int)value;
                if (c is NumericUpDown) ((NumericUpDown)c).Value = Convert.ToDecimal(value);
            }
            ((Button)Get(row, "bAction")).PerformClick();
        }

        /// <summary>
        /// Opens a modal dialog and, while it is up, collects the text of its controls, lets the
        /// user's answer act on it (or closes it), and returns the texts.
        /// </summary>
        public static List<string> Modal(Action open, Action<Form> answer = null)
        {
            // A Windows Forms timer ticks on the UI thread. Because open() enters the dialog's own
            // modal loop, the Tick handler runs while the dialog is up.
            List<string> texts = new List<string>();
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
            t.Interval = 300;
            t.Tick += delegate
            {
                // The newest modal form is taken. Until one exists the tick returns and tries
                // again 300 ms later.
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                if (dialog == null) return;
                // Stopped on the first dialog found, so each call reads and answers exactly one
                // dialog.
                t.Stop();
                List<Control> all = new List<Control>();
                // Every nested control is collected, so the texts include labels and button
                // captions as well as any message.
                Flatten(dialog, all);
                texts.AddRange(all.Select(c => c.Text));
                FieldInfo message = dialog.GetType().GetField("msgbox_text", Any); // Mono's MessageBox
                // When the dialog has no such field, only the control texts are returned.
                if (message != null) texts.Add((string)message.GetValue(dialog));
                // Either the answer presses a button or the dialog is closed. Both end the modal
                // loop so that open() can return.
                if (answer != null) answer(dialog);
                else dialog.Close();
            };
            t.Start();
            // Blocks until the dialog shown inside it has closed. If open() shows no dialog, it
            // returns right away and texts stay empty, which is how a test asserts that no message
            // appeared.
            open();
            // Disposing the timer stops any ticks still pending when no dialog appeared.
            t.Dispose();
            return texts;
        }

        /// <summary>Types into the dialog's text box, if it has one, and presses a button.</summary>
        public static Action<Form> Answer(string button, string text = null)
        {
            return dialog =>
            {
                List<Control> all = new List<Control>();
                Flatten(dialog, all);
                // The first text box in depth-first order is used. Passing text to a dialog with
                // no text box throws a NullReferenceException.
                TextBox box = all.OfType<TextBox>().FirstOrDefault();
                if (text != null) box.Text = text;
                // Mnemonic ampersands are removed before comparing, so "&Cancel" matches "Cancel".
                // First throws if no button matches.
                all.OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick();
            };
        }

        /// <summary>Picks an entry of the dialog's list and presses OK.</summary>
        public static Action<Form> Choose(int index)
        {
            return dialog =>
            {
                List<Control> all = new List<Control>();
                Flatten(dialog, all);
                // Uses the first combo box found. The index must be within its item count or the
                // setter throws.
                all.OfType<ComboBox>().First().SelectedIndex = index;
                all.OfType<Button>().First(b => b.Text.Replace("&", "") == "OK").PerformClick();
            };
        }

        public List<string> Entries(string menu)
        {
            // The menu argument is the field name of a drop-down item on MainForm. For example,
            // "tbsStop" gives "All" followed by one entry per target.
            return ((ToolStripDropDownItem)Get(Main, menu)).DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToList();
        }

        /// <summary>Types a path into a file dialog's name box and presses its button.</summary>
        public static Action<Form> FileAnswer(string button, string path)
        {
            return dialog =>
            {
                List<Control> all = new List<Control>();
                Flatten(dialog, all);
                // Exact type match skips ComboBox subclasses. File-type filter boxes show patterns
                // such as "(*.ses)", so the "(*." test leaves the file name box.
                all.First(c => c.GetType() == typeof(ComboBox) && !c.Text.Contains("(*.")).Text = path;
                // Captions are compared exactly here, without removing ampersands.
                all.OfType<Button>().First(b => b.Text == button).PerformClick();
            };
        }

        /// <summary>
        /// Depth-first, parent before children, so First() calls in the helpers find the outermost
        /// matching control.
        /// </summary>
        private static void Flatten(Control parent, List<Control> all)
        {
            foreach (Control c in parent.Controls)
            {
                all.Add(c);
                Flatten(c, all);
            }
        }

        /// <summary>The config grid row of a PID, as the grid shows it (hex or decimal).</summary>
        public DataGridViewRow ConfigRow(int pid, int target = 0)
        {
            // The first column shows each PID in decimal or in hex, depending on the grid's hex
            // mode, so both forms are tried. PID 0x8002 matches either "32770" or "0x8002",
            // because ToString("x") gives lowercase "8002" and the cell text is lowercased too.
            DataGridView grid = (DataGridView)Get(Config(target), "dgvConfig");
            return grid.Rows.Cast<DataGridViewRow>().First(r =>
                r.Cells[0].Value.ToString() == pid.ToString() || r.Cells[0].Value.ToString().ToLower() == "0x" + pid.ToString("x"));
        }

        public string TargetValue(int pid)
        {
            // Reads the first target's config only. Convert.ToString turns a null cell into "", so
            // tests can wait for a value with != "".
            DataGridViewColumn col = (DataGridViewColumn)Get(Config(), "dgColRealValue");
            return Convert.ToString(ConfigRow(pid).Cells[col.Index].Value);
        }

        /// <summary>Types a new value into a config row, as the user ends the cell's edit.</summary>
        public void EditConfig(int pid, string value)
        {
            // The value goes straight into the cell without entering edit mode. Calling the
            // end-edit handler then makes the form act on it as if the user had finished typing.
            DataGridViewRow row = ConfigRow(pid);
            DataGridViewColumn col = (DataGridViewColumn)Get(Config(), "dgColNewValue");
            row.Cells[col.Index].Value = value;
            Call(Config(), "dgvConfig_CellEndEdit", null, new DataGridViewCellEventArgs(col.Index, row.Index));
        }

        public string Status
        {
            // Texts the tests compare against are "Connected" and "Disconnected".
            get { return ((ToolStripStatusLabel)Get(Main, "stsConnect")).Text; }
        }

        /// <summary>View › Dashboard › the target, as the user opens it.</summary>
        public void ShowDash(int i = 0)
        {
            ((ToolStripMenuItem)Get(Main, "mnuViewDash")).DropDownItems[i].PerformClick();
            // Lets the dashboard window show and lay out its rows before they are used.
            Pump(100);
        }

        public void Connect()
        {
            // The dashboard is shown first so that its monitor rows exist when the wait reads
            // them.
            ShowDash();
            Click(Main, "mnuConCon_Click");
            // Passing Status as the assert message shows the last status text when the wait times
            // out.
            Assert.True(WaitFor(() => Monitor("Line Volt AB").DataValue == "400" && Status == "Connected"), Status);
        }

        public void Dispose()
        {
            // The busses are closed while the manager still exists, before the window that owns
            // the session is disposed.
            if (clsGlobal.g_CommsManager != null)
                clsGlobal.g_CommsManager.CloseAllBusses();
            Main.ParentClosingEvent = true;
            // The flag is set before disposing, and the pump afterwards runs messages queued by
            // the disposal before the next run builds new globals.
            Main.Dispose();
            Pump(100);
        }
    }

    public class ProgramJobTests
    {
        [Fact]
        public void StartOpensTheShippedSessionWithItsTargetBusAndWindows()
        {
            using (ProgramRun run = new ProgramRun())
            {
                UCComms tab = Assert.Single(run.Comms.myTargets);
                Assert.Equal("AFE 1", tab.TargetName);
                Assert.Equal("CAN Channel 1", tab.GetBus(tab.SelectedBusIndex).BusName);
                Assert.Equal("AFE 1", run.Dash().TargetName);
                Assert.Equal("AFE 1", run.Config().TargetName);
                Assert.Equal("Disconnected", run.Status);
            }
        }

        [Fact]
        public void ConnectShowsTheDevicesDataAndDisconnectAndReconnectWork()
        {
            using (ProgramRun run = new ProgramRun())
            {
                run.Connect();
                Assert.Equal("Locked", run.Monitor("PLL Lock").DataValue);
                Assert.Equal("400", run.Monitor("Line Volt AB").DataValue);

                // A slow data handler makes receive ticks overlap; the busses are still read one
                // tick at a time.
                int inside = 0, most = 0;
                // Each call takes 150 ms, so any tick that started while another call was inside
                // would push most to 2 over the 1500 ms of pumping.
                CommsStack.EventHandler slow = delegate
                {
                    // Interlocked.Increment returns the new count, so most holds the deepest
                    // nesting seen.
                    most = Math.Max(most, Interlocked.Increment(ref inside));
                    Thread.Sleep(150);
                    Interlocked.Decrement(ref inside);
                };
                clsGlobal.g_CommsManager.DataReceived += slow;
                ProgramRun.Pump(1500);
                // The handler is removed before the disconnect steps so it no longer slows the
                // later waits.
                clsGlobal.g_CommsManager.DataReceived -= slow;
                Assert.Equal(1, most);

                ProgramRun.Click(run.Main, "mnuConDis_Click");
                Assert.Equal("Disconnected", run.Status);
                // Connect again before the config window's stop has finished: its replies still show.
                ProgramRun.Click(run.Main, "mnuConCon_Click");
                run.EditConfig(0x8002, "120");
                Assert.True(ProgramRun.WaitFor(() => run.TargetValue(0x8002) == "120"));
                // Disconnect, connect and disconnect before that stop has finished.
                ProgramRun.Click(run.Main, "mnuConDis_Click");
                ProgramRun.Click(run.Main, "mnuConCon_Click");
                ProgramRun.Click(run.Main, "mnuConDis_Click");
                run.Connect();
                run.EditConfig(0x8002, "100");
                Assert.True(ProgramRun.WaitFor(() => run.TargetValue(0x8002) == "100"));

                // File › Exit, then Cancel at the save prompt, leaves the target connected.
                ProgramRun.Modal(() => ProgramRun.Click(run.Main, "mnuFileExit_Click"), ProgramRun.Answer("Cancel"));
                // A control sent after the cancelled exit still reaches the device. The setpoint
                // is then set to 700, as the other tests that change it also do.
                run.Send("DC Voltage Setpoint", 690);
                Assert.True(ProgramRun.WaitFor(() => run.Monitor("DC Voltage Ref").DataValue == "690"));
                run.Send("DC Voltage Setpoint", 700);
            }
        }

        [Fact]
        public void DisconnectingOneTargetKeepsTheOtherChannelRead()
        {
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "job_two_channels.ses");
            using (ProgramRun run = new ProgramRun())
            {
                // The shipped session with a second target whose tab selects CAN Channel 2.
                string ses = System.IO.File.ReadAllText("afe_default.ses");
                // Positions of the first bus element, the first target element and the end of the
                // target list in the shipped session text.
                int bus = ses.IndexOf("<BUS>"), target = ses.IndexOf("<TARGET>"), end = ses.IndexOf("</TARGETS>");
                // The first bus element, through the six characters of its closing tag, renamed to
                // Channel 2.
                string bus2 = ses.Substring(bus, ses.IndexOf("</BUS>") + 6 - bus).Replace("Channel 1", "Channel 2");
                // A copy of everything from the first target up to the end of the target list,
                // renamed AFE 2 and set to select bus index 1. Every closing bus tag gets the
                // Channel 2 bus appended after it, so that index exists.
                string second = ses.Substring(target, end - target).Replace("AFE 1", "AFE 2")
                    .Replace("<SEL_BUS>0", "<SEL_BUS>1").Replace("</BUS>", "</BUS>" + bus2);
                // The copy is inserted just before the closing target-list tag, so the file holds
                // the original target followed by the second.
                System.IO.File.WriteAllText(file, ses.Insert(end, second));
                ProgramRun.Call(run.Main, "OpenSession", file);
                ProgramRun.Pump(300);
                UCComms tab = run.Comms.myTargets[1];
                Assert.Equal("CAN Channel 2", tab.GetBus(tab.SelectedBusIndex).BusName);

                run.Connect();
                // Only the second target's tab is disconnected; the first target's controls must
                // still get replies.
                ProgramRun.Click(tab, "bDisconnect_Click");
                run.Send("DC Voltage Setpoint", 690);
                Assert.True(ProgramRun.WaitFor(() => run.Monitor("DC Voltage Ref").DataValue == "690"));
                run.Send("DC Voltage Setpoint", 700);
            }
        }

        [Fact]
        public void ControlsReachTheDeviceAndEmergencyStopTurnsItOff()
        {
            using (ProgramRun run = new ProgramRun())
            {
                run.Connect();
                run.Send("DC Voltage Setpoint", 650);
                // Combo index 1 of the Run row is the choice that turns the device on, as the
                // System State wait below expects.
                run.Send("Run", 1);
                Assert.True(ProgramRun.WaitFor(() => run.Monitor("System State").DataValue == "On"));
                Assert.True(ProgramRun.WaitFor(() => run.Monitor("DC Voltage Ref").DataValue == "650"));

                // The toolbar's stop-all handler has to take the device out of On without any
                // per-target choice.
                ProgramRun.Click(run.Main, "tbsStopAll_Click");
                Assert.True(ProgramRun.WaitFor(() => run.Monitor("System State").DataValue != "On"));
                run.Send("DC Voltage Setpoint", 700);
            }
        }
    
        [Fact]
        public void AnAlarmPaintsItsFaultTileAndResetFaultsClearsIt()
        {
            using (ProgramRun run = new ProgramRun())
            {
                run.Connect();
                // The PID's value must have been read before editing, so the write starts from a
                // loaded row.
                Assert.True(ProgramRun.WaitFor(() => run.TargetValue(0x8004) != ""));
                run.EditConfig(0x8004, "1");
                // The first fault tile's round label, whose colour shows the alarm: red while the
                // fault is active and lime after the reset.
                RoundLabel tile = (RoundLabel)ProgramRun.Get(run.Fault(0), "lblFault");
                Assert.True(ProgramRun.WaitFor(() => tile.BackColor == Color.Red));
                Assert.Equal("Fault", run.Monitor("System State").DataValue);

                ProgramRun.Click(run.Dash(), "bReset_Click");
                Assert.True(ProgramRun.WaitFor(() => tile.BackColor == Color.Lime));
            }
        }

        [Fact]
        public void VersionInfoShowsTheRegistersReadFromTheDevice()
        {
            using (ProgramRun run = new ProgramRun())
            {
                run.Connect();
                // Entries with address -1 are skipped. Every other version register must be marked
                // updated, with up to 8 s allowed, before the dialog is opened; otherwise it could
                // still show placeholders.
                Assert.True(ProgramRun.WaitFor(() => run.Dash().VersionData.Where(v => v.addr != -1).All(v => v.updated), 8000));
                List<string> shown = ProgramRun.Modal(() => ProgramRun.Click(run.Dash(), "bVers_Click"));
                Assert.Contains("10234", shown);
                Assert.Contains("2.7", shown);
                Assert.DoesNotContain("n/a", shown);
            }
        }

        [Fact]
        public void ConfigReadsTheTargetAndWritesAValue()
        {
            using (ProgramRun run = new ProgramRun())
            {
                run.Connect();
                Assert.True(ProgramRun.WaitFor(() => run.TargetValue(0x8002) != ""));
                // The config shows PID 0x8001 as the scaled value "0.5", as the grid displays it.
                Assert.True(ProgramRun.WaitFor(() => run.TargetValue(0x8001) == "0.5"));

                run.EditConfig(0x8002, "120");
                Assert.True(ProgramRun.WaitFor(() => run.TargetValue(0x8002) == "120"));
                run.EditConfig(0x8002, "100");
                Assert.True(ProgramRun.WaitFor(() => run.TargetValue(0x8002) == "100"));
            }
        }
    
        [Fact]
        public void OzCanProtocolDecodesTheStatusAndSendsControlsAndConfigReads()
        {
            using (ProgramRun run = new ProgramRun())
            {
                UCComms tab = run.Comms.myTargets[0];
                ((ComboBox)ProgramRun.Get(tab, "cbProtocol")).SelectedIndex = 1;
                // Choosing protocol index 1 in the tab must change the protocol type of the
                // selected bus's client.
                Assert.Equal(SelsaLin.OzProtocolTypes.OZ_CAN, tab.GetBus(tab.SelectedBusIndex).Clients[tab.SelProtocolIndex].ProtocolType);
                run.Connect();
                Assert.True(ProgramRun.WaitFor(() => run.TargetValue(0x8002) != ""));
                run.Send("Run", 1);
                Assert.True(ProgramRun.WaitFor(() => run.Monitor("Grid Contactor").DataValue == "Closed"));
                run.Send("Run", 0);
                Assert.True(ProgramRun.WaitFor(() => run.Monitor("Grid Contactor").DataValue == "Open"));
            }
        }

        [Fact]
        public void MonitorMenuChangesDecimalPlacesMaximumAndName()
        {
            using (ProgramRun run = new ProgramRun())
            {
                UCDashMonitor mon = run.Monitor("Line Volt AB");
                // Each context-menu handler opens an input box. The answer types the new value and
                // presses OK.
                ProgramRun.Modal(() => ProgramRun.Call(mon, "cxAdjName_Click", null, EventArgs.Empty), ProgramRun.Answer("OK", "Vab"));
                Assert.Equal("Vab", mon.DataName);
                ProgramRun.Modal(() => ProgramRun.Call(mon, "cxAdjMax_Click", null, EventArgs.Empty), ProgramRun.Answer("OK", "800"));
                Assert.Equal(800f, mon.MaxValue);
                // This handler takes the clicked menu item as its sender. An item captioned
                // "Other" leads to the prompt that the answer fills with 2.
                ProgramRun.Modal(() => ProgramRun.Call(mon, "cxAdjDec_Click", new ToolStripMenuItem("Other"), EventArgs.Empty), ProgramRun.Answer("OK", "2"));
                Assert.Equal(2, mon.DecimalPlaces);
                // Cancel leaves the name as it was.
                ProgramRun.Modal(() => ProgramRun.Call(mon, "cxAdjName_Click", null, EventArgs.Empty), ProgramRun.Answer("Cancel"));
                Assert.Equal("Vab", mon.DataName);
            }
        }

        [Fact]
        public void WindowHelpAndDebugLogMenus()
        {
            using (ProgramRun run = new ProgramRun())
            {
                ProgramRun.Click(run.Main, "mnuWindowCascade_Click");
                ProgramRun.Click(run.Main, "mnuWindowTileVertical_Click");
                List<string> about = ProgramRun.Modal(() => ProgramRun.Click(run.Main, "mnuHelpAbout_Click"));
                Assert.Contains(about, t => t.StartsWith("Version "));

                // F12 goes through the form's dialog-key handling, as a key press would.
                ProgramRun.Call(run.Main, "ProcessDialogKey", Keys.F12);
                ProgramRun.Pump(400);
                Assert.True(clsGlobal.g_DebugLog.Visible);
                // The log records the session the constructor opened.
                Assert.Contains("Open Session from afe_default.ses", ((TextBox)ProgramRun.Get(clsGlobal.g_DebugLog, "txtLog")).Text);
                clsGlobal.g_DebugLog.Close();
                // Closing the log window leaves it undisposed, so it can be shown again.
                Assert.False(clsGlobal.g_DebugLog.IsDisposed);
            }
        }

        [Fact]
        public void SavedSessionOpensAgainWithTargetsRowsConfigAndWindows()
        {
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "job_session.ses");
            using (ProgramRun run = new ProgramRun())
            {
                run.ShowDash();
                run.Dash().Location = new Point(200, 30);
                ((TextBox)ProgramRun.Get(run.Config(), "txtPw")).Text = "12";
                // Adds a target with no product, to check that such a target saves and opens.
                ProgramRun.Click(run.Comms, "bAdd_Click");
                // The save asks a question, and the answer presses Yes.
                ProgramRun.Modal(() => ProgramRun.Call(run.Main, "SaveSession", file), ProgramRun.Answer("Yes"));

                // A target without a product (no config file) saves and opens without an error;
                // having no busses, it gets no tab.
                Assert.Empty(ProgramRun.Modal(() => ProgramRun.Call(run.Main, "OpenSession", file)));
                ProgramRun.Pump(300);
                Assert.Equal("AFE 1", Assert.Single(run.Comms.myTargets).TargetName);
                // The reopened target keeps all 17 monitor rows, the dashboard's position and
                // visibility, its password and the default column of its config.
                Assert.Equal(17, ((List<UCDashMonitor>)ProgramRun.Get(run.Dash(), "myMonitors")).Count);
                Assert.Equal(new Point(200, 30), run.Dash().Location);
                Assert.True(run.Dash().Visible);
                Assert.Equal(0x12u, run.Config().Password);
                Assert.Equal("100", Convert.ToString(run.ConfigRow(0x8002).Cells[((DataGridViewColumn)ProgramRun.Get(run.Config(), "dgColDefault")).Index].Value));

                // With no last session stored, the program starts without a session and File ›
                // Save has nothing to save.
                object settings = typeof(MainForm).Assembly.GetType("SeldaNia.Properties.Settings").GetProperty("Default").GetValue(null);
                PropertyInfo last = settings.GetType().GetProperty("LastSessionFile");
                object stored = last.GetValue(settings);
                last.SetValue(settings, null);
                using (MainForm bare = new MainForm())
                {
                    bare.Show();
                    // Save on a window that opened no session must do nothing, and in particular
                    // show no dialog that would block here.
                    ProgramRun.Click(bare, "mnuFileSave_Click");
                }
                last.SetValue(settings, stored);
            }
        }
    
        [Fact]
        public void ConfigFilesFiltersHexResetAndReload()
        {
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "job_config.ozCfg");
            // Deleting first makes the Exists check below prove that this save wrote the file.
            System.IO.File.Delete(file);
            using (ProgramRun run = new ProgramRun())
            {
                ConfigForm cfg = run.Config();
                ProgramRun.Modal(() => ProgramRun.Click(cfg, "bSave_Click"), ProgramRun.FileAnswer("Save", file));
                Assert.True(System.IO.File.Exists(file));
                // After saving, the form remembers the path it wrote.
                Assert.Equal(file, cfg.ConfigFile);
                ProgramRun.Modal(() => ProgramRun.Click(cfg, "bLoad_Click"), ProgramRun.FileAnswer("Open", file));
                DataGridView grid = (DataGridView)ProgramRun.Get(cfg, "dgvConfig");
                Assert.Equal(6, grid.Rows.Count);

                ((ToolStripMenuItem)ProgramRun.Get(cfg, "cmxHex")).Checked = true;
                Assert.Equal("0x8000", grid.Rows[0].Cells[0].Value);
                ((RadioButton)ProgramRun.Get(cfg, "rbShowFilter")).Checked = true;
                ((TextBox)ProgramRun.Get(cfg, "txtShowFilter")).Text = "Mask";
                // The filter "Mask" leaves two of the six rows visible.
                Assert.Equal(2, grid.Rows.Cast<DataGridViewRow>().Count(r => r.Visible));

                // Rows shown again while connected and in hex are read from the target.
                run.Connect();
                ((TextBox)ProgramRun.Get(cfg, "txtShowFilter")).Text = "";
                Assert.Equal(6, grid.Rows.Cast<DataGridViewRow>().Count(r => r.Visible));
                Assert.True(ProgramRun.WaitFor(() => run.TargetValue(0x8002) == "100"));
                run.EditConfig(0x8002, "120");
                Assert.True(ProgramRun.WaitFor(() => run.TargetValue(0x8002) == "120"));
                // The click and the wait are both inside open(), so the result box that Reset
                // shows during the wait is caught by the timer, read and closed.
                List<string> box = ProgramRun.Modal(() =>
                {
                    ProgramRun.Click(cfg, "bReset_Click");
                    ProgramRun.WaitFor(() => run.TargetValue(0x8002) == "100");
                });
                Assert.Contains("Reset successful.", box);
                Assert.Equal("100", run.TargetValue(0x8002));

                ((TextBox)ProgramRun.Get(cfg, "txtPw")).Text = "1";
                run.EditConfig(0x8002, "110");
                Assert.True(ProgramRun.WaitFor(() => run.ConfigRow(0x8002).ErrorText.Contains("invalid password")));
                ((TextBox)ProgramRun.Get(cfg, "txtPw")).Text = "";

                run.Send("Run", 1);
                Assert.True(ProgramRun.WaitFor(() => run.Monitor("System State").DataValue == "On"));
                // Reload is expected to take the device from On back to Idle and to report its
                // success in a box.
                box = ProgramRun.Modal(() =>
                {
                    ProgramRun.Click(cfg, "bReload_Click");
                    ProgramRun.WaitFor(() => run.Monitor("System State").DataValue == "Idle");
                });
                Assert.Contains("Reload successful.", box);
            }
        }
    
        [Fact]
        public void CommsWindowAddsChoosesRenamesAndDeletesTargets()
        {
            using (ProgramRun run = new ProgramRun())
            {
                ProgramRun.Click(run.Comms, "bAdd_Click");
                // A new target gets the name "Device 2" and appears in the dashboard menu and in
                // the stop menu after "All".
                Assert.Equal(2, run.Targets.Count);
                Assert.Equal(new[] { "AFE 1", "Device 2" }, run.Entries("mnuViewDash"));
                Assert.Equal(new[] { "All", "AFE 1", "Device 2" }, run.Entries("tbsStop"));
                // Select/Deselect All on the new target's still empty parameter list.
                ((CheckBox)ProgramRun.Get(run.Config(1), "cbSelect")).Checked = false;

                UCComms tab = run.Comms.myTargets[1];
                ((ComboBox)ProgramRun.Get(tab, "cbProdId")).SelectedIndex = 0;
                ProgramRun.Pump(200);
                Assert.Equal(17, ((List<UCDashMonitor>)ProgramRun.Get(run.Dash(1), "myMonitors")).Count);
                Assert.Equal(12, ((List<UCDashFault>)ProgramRun.Get(run.Dash(1), "myFaults")).Count);
                Assert.Equal("CAN Channel 1", tab.GetBus(tab.SelectedBusIndex).BusName);

                ((TextBox)ProgramRun.Get(tab, "txtTarName")).Text = "AFE 11";
                Assert.Equal("AFE 11", run.Dash(1).TargetName);
                Assert.Equal(new[] { "AFE 1", "AFE 11" }, run.Entries("mnuViewConfig"));

                // The delete dialog lists the targets, and Choose(0) removes the first one, AFE 1.
                ProgramRun.Modal(() => ProgramRun.Click(run.Comms, "bDel_Click"), ProgramRun.Choose(0));
                Assert.Equal("AFE 11", Assert.Single(run.Comms.myTargets).TargetName);
                Assert.Equal("AFE 11", run.Dash(0).TargetName);
                Assert.Equal(new[] { "All", "AFE 11" }, run.Entries("tbsStop"));
                Assert.Equal(new[] { "AFE 11" }, run.Entries("mnuViewDash"));

                // Id text that is not a number yet leaves the protocol's ids as they were.
                tab = run.Comms.myTargets[0];
                ((TextBox)ProgramRun.Get(tab, "txtTarId")).Text = "0xG";
                ((TextBox)ProgramRun.Get(tab, "txtSource")).Text = "-";
                // The protocol still holds target id 1 after the text box was given text that does
                // not parse.
                Assert.Equal(1, tab.GetProtocol(tab.SelectedBusIndex, tab.SelProtocolIndex).TargetId);
                // Connect with that text is refused with a message.
                Assert.NotEmpty(ProgramRun.Modal(() => ProgramRun.Click(tab, "bCon_Click")));

                // Choosing a channel with fewer protocols than the one shown picks one it has.
                string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "job_two_busses.ses");
                // The added bus carries a single protocol with target id 3, while the first bus
                // offers at least two protocols, since index 1 is chosen on it below.
                System.IO.File.WriteAllText(file, System.IO.File.ReadAllText("afe_default.ses").Replace("</BUS>", "</BUS><BUS><NAME>CAN Channel 2</NAME><TYPE>1</TYPE><SPEED>4</SPEED><SETTINGS />" +
                    "<PROTOCOL><TYPE>2</TYPE><TARGETID>3</TARGETID><SOURCEID>0</SOURCEID></PROTOCOL></BUS>"));
                ProgramRun.Call(run.Main, "OpenSession", file);
                ProgramRun.Pump(300);
                tab = run.Comms.myTargets[0];
                ((ComboBox)ProgramRun.Get(tab, "cbProtocol")).SelectedIndex = 1;
                ((ComboBox)ProgramRun.Get(tab, "cbBus")).SelectedIndex = 1;
                // Moving to a bus with fewer protocols must fall back to one it has, and the tab
                // then shows that protocol's id, 3.
                Assert.Equal("3", tab.TargetId);
            }
        }
    
        /// <summary>
        /// Fills the dashboard builder: the row kind by its shown text, the parameter by its
        /// description and the row name. For controls, values gives the initial text and the button
        /// caption "Go". Then it presses Add.
        /// </summary>
        private static Action<Form> Build(string kind, OzParameterTypes type, string name, string values = null)
        {
            return dialog =>
            {
                ((ComboBox)ProgramRun.Get(dialog, "cbTypes")).SelectedItem = kind;
                ((ComboBox)ProgramRun.Get(dialog, "cbParm")).SelectedItem = type.ToDescription();
                ((TextBox)ProgramRun.Get(dialog, "txtName")).Text = name;
                if (values != null)
                {
                    ((TextBox)ProgramRun.Get(dialog, "txtInit")).Text = values;
                    ((TextBox)ProgramRun.Get(dialog, "txtBut")).Text = "Go";
                }
                ((Button)ProgramRun.Get(dialog, "bAdd")).PerformClick();
            };
        }

        [Fact]
        public void DashboardBuilderAddsAndDeletesRowsThatGetDataAndSave()
        {
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "job_builder.ses");
            using (ProgramRun run = new ProgramRun())
            {
                DashForm dash = run.Dash();
                ProgramRun.Modal(() => ProgramRun.Call(dash, "OpenBuilder"), dialog =>
                {
                    // Items are found by their shown names, and both are ticked before one press
                    // of Delete.
                    CheckedListBox list = (CheckedListBox)ProgramRun.Get(dialog, "cblDelete");
                    list.SetItemChecked(list.Items.IndexOf("Power Factor"), true);
                    list.SetItemChecked(list.Items.IndexOf("Inverter IGBT"), true);
                    ((Button)ProgramRun.Get(dialog, "Delete")).PerformClick();
                });
                Assert.DoesNotContain((List<UCDashMonitor>)ProgramRun.Get(dash, "myMonitors"), m => m.DataName == "Power Factor");
                // The deleted fault tile, once collected, leaves a new tile an index no live tile has.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                ProgramRun.Modal(() => ProgramRun.Call(dash, "OpenBuilder"), Build("Fault", OzParameterTypes.FAULT_SUPPLY_5V_UNDER, "5 V"));
                List<UCDashFault> tiles = (List<UCDashFault>)ProgramRun.Get(dash, "myFaults");
                // Equal counts mean that no two fault tiles share a UCIndex.
                Assert.Equal(tiles.Count, tiles.Select(f => f.UCIndex).Distinct().Count());
                ProgramRun.Modal(() => ProgramRun.Call(dash, "OpenBuilder"), Build("Monitor", (OzParameterTypes)562, "PF"));
                ProgramRun.Modal(() => ProgramRun.Call(dash, "OpenBuilder"), Build("Control", OzParameterTypes.CMD_CONTROLS_ON_OFF, "Power", "Stop~0, Start~1"));
                // The value text is split at ", " into the control's two entries.
                Assert.Equal(new[] { "Stop~0", "Start~1" }, run.Control("Power").Parameter.Values);

                run.Connect();
                run.Send("Power", 1);
                // With the new control set to 1, the monitor the builder added reads 100.
                Assert.True(ProgramRun.WaitFor(() => run.Monitor("PF").DataValue == "100"));
                run.Send("Power", 0);

                // Save and reopen: the rows built here must come back with their names and control
                // values.
                ProgramRun.Modal(() => ProgramRun.Call(run.Main, "SaveSession", file), ProgramRun.Answer("Yes"));
                ProgramRun.Call(run.Main, "OpenSession", file);
                ProgramRun.Pump(300);
                Assert.Equal("PF", run.Monitor("PF").DataName);
                Assert.Equal(new[] { "Stop~0", "Start~1" }, run.Control("Power").Parameter.Values);

                // A number control left without a minimum keeps its value within 0..100.
                ProgramRun.Modal(() => ProgramRun.Call(run.Dash(), "OpenBuilder"), Build("Control", OzParameterTypes.CMD_AFE_DC_VOLT, "Vset", "50"));
                Assert.Equal("50", run.Control("Vset").Parameter.Value);
            }
        }
    
        [Fact]
        public void ConnectAllWithTwoTargetsOnOneChannel()
        {
            using (ProgramRun run = new ProgramRun())
            {
                ProgramRun.Click(run.Comms, "bAdd_Click");
                ((ComboBox)ProgramRun.Get(run.Comms.myTargets[1], "cbProdId")).SelectedIndex = 0;
                ((TextBox)ProgramRun.Get(run.Comms.myTargets[1], "txtTarId")).Text = "0x2";
                ProgramRun.Pump(200);
                run.ShowDash(1);
                List<string> errors = ProgramRun.Modal(() => run.Connect());
                Assert.Empty(errors);
                // The second target, with id 0x2 on the same channel, gets its own data. Running
                // the connect through Modal catches any error box, and the empty result shows that
                // none appeared.
                Assert.True(ProgramRun.WaitFor(() => run.Monitor("Line Volt AB", 1).DataValue == "400"));
            }
        }
    }
}
