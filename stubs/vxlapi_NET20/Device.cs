// Stand-in for the CAN bus behind Vector's XL library and for the one target on it: an Active
// Front End (AFE) controller. One bus and one device per process, shared by every XLDriver. All
// state is guarded by SimBus.Sync: transmit, receive and the status timer run on different threads.
using System;
using System.Collections.Generic;
using System.Threading;

namespace vxlapi_NET20
{
    /// <summary>One CAN frame on the simulated bus.</summary>
    internal sealed class Frame
    {
        public readonly uint Id;        // 29-bit when Extended, else 11-bit; no marker bit
        public readonly bool Extended;
        public readonly int Dlc;
        public readonly byte[] Data;    // always 8 bytes, zero past the given data

        public Frame(uint id, bool extended, int dlc, byte[] data)
        {
            Id = id;
            Extended = extended;
            Dlc = Math.Max(0, Math.Min(8, dlc));
            Data = new byte[8];
            if (data != null) Array.Copy(data, Data, Math.Min(Dlc, data.Length));
        }
    }

    internal static class SimBus
    {
        private sealed class Port
        {
            public bool Active;
            public readonly Queue<Frame> Rx = new Queue<Frame>();
        }

        private const int MaxQueued = 10000;   // oldest frames are dropped past this
        private const int StatusPeriodMs = 200;

        internal static readonly object Sync = new object();
        private static readonly Dictionary<int, Port> ports = new Dictionary<int, Port>();
        private static int nextHandle = 1;     // handles are never reused, so a stale one stays unknown
        private static readonly Device device = new Device();
        private static Timer statusTimer;

        public static int OpenPort(ulong accessMask)
        {
            lock (Sync)
            {
                int h = nextHandle++;
                ports[h] = new Port();
                return h;
            }
        }

        public static bool PortExists(int handle)
        {
            lock (Sync) return ports.ContainsKey(handle);
        }

        public static bool Activate(int handle)
        {
            lock (Sync)
            {
                Port p;
                if (!ports.TryGetValue(handle, out p)) return false;
                p.Active = true;
                UpdateTimer();
                return true;
            }
        }

        public static void ClosePort(int handle)
        {
            lock (Sync)
            {
                if (ports.Remove(handle)) UpdateTimer();
            }
        }

        public static bool TryReceive(int handle, out Frame frame)
        {
            lock (Sync)
            {
                Port p;
                frame = null;
                if (!ports.TryGetValue(handle, out p) || p.Rx.Count == 0) return false;
                frame = p.Rx.Dequeue();
                return true;
            }
        }

        /// <summary>The device hears the frame and answers at once to every active port.</summary>
        public static bool Transmit(int handle, Frame frame)
        {
            lock (Sync)
            {
                Port p;
                if (!ports.TryGetValue(handle, out p) || !p.Active) return false;
                foreach (Frame reply in device.OnFrame(frame)) Deliver(reply);
                return true;
            }
        }

        private static void Deliver(Frame frame)
        {
            foreach (Port p in ports.Values)
            {
                if (!p.Active) continue;
                if (p.Rx.Count >= MaxQueued) p.Rx.Dequeue();
                p.Rx.Enqueue(frame);
            }
        }

        // Runs the status timer while at least one port is active. Caller holds Sync.
        private static void UpdateTimer()
        {
            bool anyActive = false;
            foreach (Port p in ports.Values) anyActive |= p.Active;
            if (anyActive && statusTimer == null)
            {
                statusTimer = new Timer(OnStatusTick, null, StatusPeriodMs, StatusPeriodMs);
            }
            else if (!anyActive && statusTimer != null)
            {
                statusTimer.Dispose();
                statusTimer = null;
            }
        }

        private static void OnStatusTick(object unused)
        {
            lock (Sync)
            {
                if (statusTimer == null) return;   // stopped while this tick was waiting
                foreach (Frame f in device.OnTick()) Deliver(f);
            }
        }
    }

    /// <summary>
    /// The simulated AFE. 29-bit id: bits 0-6 message id, 7-11 source module, 12-15 source group,
    /// 16-18 type (0 CMD, 1 MEMORY, 2 STATUS, 3 CONFIG), 19-23 dest module, 24-27 dest group, 28
    /// priority. It answers as whichever node id a frame addresses. Not thread-safe by itself: SimBus
    /// calls it under its lock.
    /// </summary>
    internal sealed class Device
    {
        private const uint TypeCmd = 0, TypeMemory = 1, TypeStatus = 2, TypeConfig = 3;
        private const byte Success = 0, InvalidPid = 1, NoWrite = 3, BadPassword = 7;
        private const int PidPassword = 0x305, PidReset = 0x303, PidReload = 0x304;
        private const int PidFaultMask = 0x8004, PidWarningMask = 0x8005, PidVdcRef = 0x8000;
        private enum State : byte { Init = 0, Precharge = 1, Charge = 2, Idle = 3, Run = 4, Fault = 5 }

        private sealed class Register
        {
            public readonly int Default;
            public readonly bool ReadOnly;
            public int Value;
            public Register(int def, bool readOnly) { Default = def; ReadOnly = readOnly; Value = def; }
        }

        private readonly Dictionary<int, Register> regs = new Dictionary<int, Register>();
        private readonly List<KeyValuePair<uint, uint>> peers = new List<KeyValuePair<uint, uint>>(); // (target, host)
        private State state = State.Idle;
        private bool onRequested;
        private byte mode;
        private int voltageSetPoint;
        private short realCurrent, reactiveCurrent;

        public Device()
        {
            regs[0x8000] = new Register(700, false);    // VdcRef, V
            regs[0x8001] = new Register(2048, false);   // Kp, Q12
            regs[0x8002] = new Register(100, false);    // MaxCurrent, A
            regs[0x8003] = new Register(1234, true);    // FwBuild
            regs[PidFaultMask] = new Register(0, false);
            regs[PidWarningMask] = new Register(0, false);
            regs[PidPassword] = new Register(0, false);
            int[] versions = { 10234, 2, 7, 1, 3, 4, 0, 3, 48 };  // serial, DSP, FPGA, NV major/minor, HW rev, product
            for (int i = 0; i < versions.Length; i++) regs[0x0100 + i] = new Register(versions[i], true);
            voltageSetPoint = regs[PidVdcRef].Value;
        }

        public List<Frame> OnFrame(Frame f)
        {
            List<Frame> replies = new List<Frame>();
            if (!f.Extended) return replies;   // an 11-bit id cannot address this node
            uint msgId = f.Id & 0x7F;
            uint host = ((f.Id >> 12) & 0xF) << 5 | ((f.Id >> 7) & 0x1F);
            uint type = (f.Id >> 16) & 0x7;
            uint target = ((f.Id >> 24) & 0xF) << 5 | ((f.Id >> 19) & 0x1F);
            KeyValuePair<uint, uint> peer = new KeyValuePair<uint, uint>(target, host);
            if (!peers.Contains(peer)) peers.Add(peer);

            byte[] d = f.Data;
            if (type == TypeCmd)
            {
                Command(msgId, f.Dlc, d);
            }
            else if (type == TypeConfig || type == TypeMemory)
            {
                byte[] reply = Config(msgId, d);
                if (reply != null) replies.Add(MakeFrame(target, host, type, msgId == 0 ? 2u : 3u, reply));
            }
            Evaluate();
            return replies;
        }

        // Reports the present state, then takes one step: INIT to IDLE, PRECHARGE to CHARGE to RUN.
        // So each passing state shows in the status frames of one tick.
        public List<Frame> OnTick()
        {
            List<Frame> frames = new List<Frame>();
            bool run = state == State.Run;
            int faults = regs[PidFaultMask].Value;
            ushort current = (ushort)(run ? Math.Abs((int)realCurrent) : 0);
            byte faultCode = 0;
            for (int i = 0; i < 32 && faultCode == 0; i++) if ((faults & (1 << i)) != 0) faultCode = (byte)(i + 1);
            byte relays = (byte)((state == State.Charge || run ? 1 : 0) | (run ? 2 : 0));

            foreach (KeyValuePair<uint, uint> p in peers)
            {
                frames.Add(MakeFrame(p.Key, p.Value, TypeStatus, 0, Bytes(U16(run ? voltageSetPoint : 565), U16(voltageSetPoint))));
                frames.Add(MakeFrame(p.Key, p.Value, TypeStatus, 1, Bytes(U16(400), U16(401), U16(399))));
                frames.Add(MakeFrame(p.Key, p.Value, TypeStatus, 2, Bytes(U16(current), U16(current), U16(current))));
                frames.Add(MakeFrame(p.Key, p.Value, TypeStatus, 3,
                    Bytes(U16(50), new byte[] { (byte)((faults == 0 ? 1 : 0) | 2), PowerFactor() })));
                frames.Add(MakeFrame(p.Key, p.Value, TypeStatus, 4, new byte[] { faultCode, relays, (byte)state, mode }));
                frames.Add(MakeFrame(p.Key, p.Value, TypeStatus, 5,
                    Bytes(I32(faults), I32(regs[PidWarningMask].Value))));
            }

            if (state == State.Init) state = State.Idle;
            else if (state == State.Precharge) state = State.Charge;
            else if (state == State.Charge) state = State.Run;
            Evaluate();
            return frames;
        }

        private void Command(uint msgId, int dlc, byte[] d)
        {
            switch (msgId)
            {
                case 0: if (dlc >= 1) onRequested = d[0] != 0; break;
                case 1: if (dlc >= 1) mode = d[0]; break;
                case 2: if (dlc >= 2) voltageSetPoint = Le16(d, 0); break;
                case 3:
                    if (dlc >= 4) { realCurrent = (short)Le16(d, 0); reactiveCurrent = (short)Le16(d, 2); }
                    break;
                case 5:
                    regs[PidFaultMask].Value = 0;
                    regs[PidWarningMask].Value = 0;
                    break;
            }
        }

        // Returns the 7 reply bytes (PID, int32 value, status), or null for an unknown request.
        private byte[] Config(uint msgId, byte[] d)
        {
            int pid = Le16(d, 0);
            Register r;
            switch (msgId)
            {
                case 0: // read: PID, password
                    if (!PasswordOk(Le16(d, 2))) return ConfigReply(pid, 0, BadPassword);
                    if (!regs.TryGetValue(pid, out r)) return ConfigReply(pid, 0, InvalidPid);
                    return ConfigReply(pid, r.Value, Success);
                case 1: // write: PID, int32 value, password
                    if (!PasswordOk(Le16(d, 6))) return ConfigReply(pid, 0, BadPassword);
                    if (!regs.TryGetValue(pid, out r)) return ConfigReply(pid, 0, InvalidPid);
                    if (r.ReadOnly) return ConfigReply(pid, r.Value, NoWrite);
                    r.Value = Le16(d, 2) | Le16(d, 4) << 16;
                    return ConfigReply(pid, r.Value, Success);
                case 4: // restore defaults: password
                    if (!PasswordOk(Le16(d, 0))) return ConfigReply(PidReset, 0, BadPassword);
                    foreach (KeyValuePair<int, Register> kv in regs)
                        if (kv.Key != PidPassword) kv.Value.Value = kv.Value.Default;
                    return ConfigReply(PidReset, 0, Success);
                case 5: // reload: the device restarts
                    state = State.Init;
                    onRequested = false;
                    mode = 0;
                    realCurrent = reactiveCurrent = 0;
                    voltageSetPoint = regs[PidVdcRef].Value;
                    return ConfigReply(PidReload, 0, Success);
            }
            return null;
        }

        private bool PasswordOk(int password)
        {
            return password == (regs[PidPassword].Value & 0xFFFF);
        }

        // Applies the rules that hold at any moment: a fault mask forces FAULT with the output off,
        // and the output request moves IDLE to PRECHARGE or any powered state back to IDLE.
        private void Evaluate()
        {
            if (regs[PidFaultMask].Value != 0)
            {
                state = State.Fault;
                onRequested = false;
                return;
            }
            if (state == State.Fault) state = State.Idle;
            if (onRequested && state == State.Idle) state = State.Precharge;
            else if (!onRequested && (state == State.Precharge || state == State.Charge || state == State.Run)) state = State.Idle;
        }

        // Percent: |real| / |apparent| of the current set-points while running, else 0.
        private byte PowerFactor()
        {
            if (state != State.Run) return 0;
            if (realCurrent == 0 && reactiveCurrent == 0) return 100;
            double apparent = Math.Sqrt((double)realCurrent * realCurrent + (double)reactiveCurrent * reactiveCurrent);
            return (byte)Math.Round(100.0 * Math.Abs((int)realCurrent) / apparent);
        }

        private static byte[] ConfigReply(int pid, int value, byte status)
        {
            return Bytes(U16(pid), I32(value), new byte[] { status });
        }

        // Every frame of the device is extended, priority 1, from the target to the host.
        private static Frame MakeFrame(uint target, uint host, uint type, uint msgId, byte[] data)
        {
            uint id = msgId & 0x7F;
            id |= (target & 0x1F) << 7 | ((target >> 5) & 0xF) << 12;
            id |= (type & 0x7) << 16;
            id |= (host & 0x1F) << 19 | ((host >> 5) & 0xF) << 24;
            id |= 1u << 28;
            return new Frame(id, true, data.Length, data);
        }

        private static byte[] U16(int v)
        {
            return new byte[] { (byte)v, (byte)(v >> 8) };
        }

        private static byte[] I32(int v)
        {
            return new byte[] { (byte)v, (byte)(v >> 8), (byte)(v >> 16), (byte)(v >> 24) };
        }

        private static int Le16(byte[] d, int at)
        {
            return d[at] | d[at + 1] << 8;
        }

        private static byte[] Bytes(params byte[][] parts)
        {
            List<byte> all = new List<byte>();
            foreach (byte[] p in parts) all.AddRange(p);
            return all.ToArray();
        }
    }
}
