using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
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
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        public readonly MainForm Main;

        public ProgramRun()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            clsGlobal.g_DebugLog = new DebugLog();
            clsGlobal.g_MainForm = Main = new MainForm();
            ProductFileHandler.Read("default.products");
            Main.Show();
            Pump(200);
            Call(Main, "OpenSession", "afe_default.ses");
            Pump(300);
        }

        public static object Get(object obj, string name)
        {
            Type t = obj.GetType();
            while (t.GetField(name, Any) == null)
                t = t.BaseType;
            return t.GetField(name, Any).GetValue(obj);
        }

        public static object Call(object obj, string name, params object[] args)
        {
            return obj.GetType().GetMethod(name, Any).Invoke(obj, args);
        }

        public static void Click(object form, string handler)
        {
            Call(form, handler, null, EventArgs.Empty);
        }

        public static void Pump(int ms)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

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
        public DashForm Dash(int i = 0) { return (DashForm)Get(Targets[i], "dash"); }
        public ConfigForm Config(int i = 0) { return (ConfigForm)Get(Targets[i], "config"); }
        public CommsForm Comms { get { return Main.myComForm; } }

        public UCDashMonitor Monitor(string name, int target = 0)
        {
            return ((List<UCDashMonitor>)Get(Dash(target), "myMonitors")).First(m => m.DataName == name);
        }

        public UCDashFault Fault(int index, int target = 0)
        {
            return ((List<UCDashFault>)Get(Dash(target), "myFaults"))[index];
        }

        public UCDashCtrl Control(string name, int target = 0)
        {
            return ((List<UCDashCtrl>)Get(Dash(target), "myControls")).First(c => c.Parameter.Name == name);
        }

        /// <summary>Chooses a value in a control row and presses its button.</summary>
        public void Send(string control, object value)
        {
            UCDashCtrl row = Control(control);
            foreach (Control c in row.Controls)
            {
                if (c is ComboBox) ((ComboBox)c).SelectedIndex = (int)value;
                if (c is NumericUpDown) ((NumericUpDown)c).Value = Convert.ToDecimal(value);
            }
            ((Button)Get(row, "bAction")).PerformClick();
        }

        public string Status
        {
            get { return ((ToolStripStatusLabel)Get(Main, "stsConnect")).Text; }
        }

        /// <summary>View › Dashboard › the target, as the user opens it.</summary>
        public void ShowDash(int i = 0)
        {
            ((ToolStripMenuItem)Get(Main, "mnuViewDash")).DropDownItems[i].PerformClick();
            Pump(100);
        }

        public void Connect()
        {
            ShowDash();
            Click(Main, "mnuConCon_Click");
            Assert.True(WaitFor(() => Monitor("Line Volt AB").DataValue == "400" && Status == "Connected"), Status);
        }

        public void Dispose()
        {
            if (clsGlobal.g_CommsManager != null)
                clsGlobal.g_CommsManager.CloseAllBusses();
            Main.ParentClosingEvent = true;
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

                ProgramRun.Click(run.Main, "mnuConDis_Click");
                Assert.Equal("Disconnected", run.Status);
                run.Connect();
            }
        }

        [Fact]
        public void ControlsReachTheDeviceAndEmergencyStopTurnsItOff()
        {
            using (ProgramRun run = new ProgramRun())
            {
                run.Connect();
                run.Send("DC Voltage Setpoint", 650);
                run.Send("Run", 1);
                Assert.True(ProgramRun.WaitFor(() => run.Monitor("System State").DataValue == "On"));
                Assert.True(ProgramRun.WaitFor(() => run.Monitor("DC Voltage Ref").DataValue == "650"));

                ProgramRun.Click(run.Main, "tbsStopAll_Click");
                Assert.True(ProgramRun.WaitFor(() => run.Monitor("System State").DataValue != "On"));
                run.Send("DC Voltage Setpoint", 700);
            }
        }
    }
}
