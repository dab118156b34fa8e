/*
 * Checks the OZ_CAN_AFE and OZ_CAN protocols and CommsBus, with Host 0x21 talking to Target 0x45.
 * Parameters are built into CAN frames, and frames are decoded back into parameters. Build runs
 * BuildMessage and returns the frame it produced. FromTarget encodes a frame from Target to Host,
 * Process feeds one to ProcessMessage, and AssertAddressed decodes an id to check its direction
 * and type. Parallel test runs are switched off for the whole assembly, so the static XLDriver
 * failure switch and the process-wide working directory are never changed under another running
 * test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using OzCanDriverLib;
using OzErrorsLib;
using OzParameterLib;
using SelsaLin;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SeldaNia.Tests
{
    /// <summary>
    /// The SelsaLin protocols, created the way the program creates them.
    /// </summary>
    public class ProtocolTests
    {
        private const int Host = 0x21;   // group 1, module 1
        /// <summary>
        /// 0x45 = 69 = 2 × 32 + 5 and 0x21 = 33 = 1 × 32 + 1. The group is the value shifted right
        /// five bits and the module is the low five bits, as FromTarget and AssertAddressed split
        /// them.
        /// </summary>
        private const int Target = 0x45; // group 2, module 5

        static ProtocolTests()
        {
            // Profiles and data files are found relative to the working directory.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        }

        private static CanDriverMessage Build(CommsProtocol prot, OzProtocolMessageTypes type, params OzParameter[] parms)
        {
            OzProtocolMessage msg = new OzProtocolMessage();
            msg.ProtocolId = prot.Id;
            msg.MessageType = type;
            msg.Parameters.AddRange(parms);
            Errors err = prot.BuildMessage(ref msg);
            // A failed build fails the test with the error text. The cast below assumes the
            // protocol stores a CanDriverMessage in ProtocolMessage.
            Assert.False(err.ErrExists, err.ToString());
            return (CanDriverMessage)msg.ProtocolMessage;
        }

        private static OzParamConfig Config(int pid, OzParameterTypes type, uint password)
        {
            OzParamConfig cfg = new OzParamConfig(pid);
            cfg.Type = type;
            cfg.Password = password;
            return cfg;
        }

        /// <summary>A frame from the target to the host, as the device sends it.</summary>
        internal static CanDriverMessage FromTarget(OzCanMessage.IdType type, uint msgId, params byte[] data)
        {
            OzCanMessage.IdHeader hdr = new OzCanMessage.IdHeader();
            hdr.msgType = type;
            hdr.msgId = msgId;
            // Source is Target and destination Host, the reverse of the frames Build produces.
            hdr.sourceGroupId = Target >> 5;
            hdr.sourceModuleId = Target & 0x1F;
            hdr.destGroupId = Host >> 5;
            hdr.destModuleId = Host & 0x1F;
            CanDriverMessage frame = new CanDriverMessage();
            frame.id = OzCanMessage.EncodeId(hdr);
            frame.msgIdFormat = OzCanIdFormat.EXT;
            frame.length = data.Length;
            frame.data = data;
            return frame;
        }

        private static OzProtocolMessage Process(CommsProtocol prot, CanDriverMessage frame)
        {
            OzProtocolMessage msg = new OzProtocolMessage();
            msg.ProtocolMessage = frame;
            // ProcessMessage must accept the frame and report Target as its source.
            Assert.True(prot.ProcessMessage(ref msg));
            Assert.Equal((uint)Target, msg.SourceId);
            return msg;
        }

        private static void AssertAddressed(CanDriverMessage frame, OzCanMessage.IdType type, uint msgId)
        {
            OzCanMessage.IdHeader hdr = OzCanMessage.DecodeId(frame.id);
            Assert.Equal(type, hdr.msgType);
            Assert.Equal(msgId, hdr.msgId);
            Assert.Equal((uint)(Target >> 5), hdr.destGroupId);
            Assert.Equal((uint)(Target & 0x1F), hdr.destModuleId);
            Assert.Equal((uint)(Host >> 5), hdr.sourceGroupId);
            Assert.Equal((uint)(Host & 0x1F), hdr.sourceModuleId);
            Assert.Equal(OzCanIdFormat.EXT, frame.msgIdFormat);
        }

        private static byte[] Payload(CanDriverMessage frame)
        {
            // Copies only the first length bytes, so comparisons see just the bytes the frame
            // declares.
            byte[] bytes = new byte[frame.length];
            Array.Copy(frame.data, bytes, frame.length);
            return bytes;
        }

        [Fact]
        public void AfeBuildsConfigReadWriteResetAndReloadFrames()
        {
            CommsProtocol afe = CommsProtocol.GetType(OzProtocolTypes.OZ_CAN_AFE);
            afe.Init(Host, Target, null);

            CanDriverMessage read = Build(afe, OzProtocolMessageTypes.CONFIG, Config(0x8001, OzParameterTypes.CFG_RD, 0x1234));
            AssertAddressed(read, OzCanMessage.IdType.CONFIG, 0);
            // A config read is message 0: PID 0x8001 little-endian (01 80), then password 0x1234
            // (34 12).
            Assert.Equal(new byte[] { 0x01, 0x80, 0x34, 0x12 }, Payload(read));

            OzParamConfig value = Config(0x8001, OzParameterTypes.CFG_WR, 0x1234);
            value.NewValue = 700;
            CanDriverMessage write = Build(afe, OzProtocolMessageTypes.CONFIG, value);
            AssertAddressed(write, OzCanMessage.IdType.CONFIG, 1);
            // A write is message 1: the PID, then 700 = 0x02BC as four little-endian bytes (BC 02
            // 00 00), then the password.
            Assert.Equal(new byte[] { 0x01, 0x80, 0xBC, 0x02, 0, 0, 0x34, 0x12 }, Payload(write));

            CanDriverMessage reset = Build(afe, OzProtocolMessageTypes.CONFIG, Config(-1, OzParameterTypes.CFG_RESET, 0x1234));
            AssertAddressed(reset, OzCanMessage.IdType.CONFIG, 4);
            // Reset is message 4 and carries only the password; the PID of -1 is not sent.
            Assert.Equal(new byte[] { 0x34, 0x12 }, Payload(reset));

            CanDriverMessage reload = Build(afe, OzProtocolMessageTypes.CONFIG, Config(-1, OzParameterTypes.CFG_RELOAD, 0x1234));
            AssertAddressed(reload, OzCanMessage.IdType.CONFIG, 5);
            // Reload is message 5 and has no payload at all.
            Assert.Equal(0, reload.length);

            CanDriverMessage version = Build(afe, OzProtocolMessageTypes.MEMORY_MAP, Config(0x100, OzParameterTypes.MEM_RD, 0));
            AssertAddressed(version, OzCanMessage.IdType.CONFIG, 0);
            // A memory-map read of address 0x100 goes out as a config read, message 0, with
            // address bytes 00 01 and password 00 00.
            Assert.Equal(new byte[] { 0x00, 0x01, 0, 0 }, Payload(version));
        }

        [Fact]
        public void AfeDecodesStatusAndAlarmFramesIntoTheTargetsParameters()
        {
            OzParamMonitor dcLink = new OzParamMonitor(1) { Type = OzParameterTypes.MEAS_VOLT_DC_LINK };
            OzParamMonitor state = new OzParamMonitor(2) { Type = OzParameterTypes.STATE };
            OzParamFault fault = new OzParamFault(3) { Type = OzParameterTypes.FAULT_SUPPLY_24V_OVER };      // fault bit 0
            OzParamFault warning = new OzParamFault(4) { Type = (OzParameterTypes)0x140 };                  // warning bit 0
            OzParamMonitor pll = new OzParamMonitor(5) { Type = OzParameterTypes.STATE_AFE_PLL_LOCK };
            OzParamMonitor lead = new OzParamMonitor(6) { Type = OzParameterTypes.STATE_AFE_AB_PHASE_LEAD };
            CommsProtocol afe = CommsProtocol.GetType(OzProtocolTypes.OZ_CAN_AFE);
            afe.Init(Host, Target, new List<OzParameter> { dcLink, state, fault, warning, pll, lead });

            // Status message 0: BC 02 decodes to 700 for the DC link. The parameter gets Target as
            // its destination and is added to the message's parameters.
            OzProtocolMessage msg = Process(afe, FromTarget(OzCanMessage.IdType.STATUS, 0, 0xBC, 0x02, 0x20, 0x03));
            Assert.Equal("700", dcLink.Value);
            Assert.Equal(Target, dcLink.DestinationId);
            Assert.Contains(dcLink, msg.Parameters);

            Process(afe, FromTarget(OzCanMessage.IdType.STATUS, 4, 0, 3, 4, 0));
            // A message 4 status frame sets the state parameter to "On".
            Assert.Equal("On", state.Value);

            // Grid status byte 2: bit 0 is the PLL lock, bit 1 the phase order.
            Process(afe, FromTarget(OzCanMessage.IdType.STATUS, 3, 50, 0, 1, 100));
            // Byte 2 is 1: bit 0 is set, giving "Locked", and bit 1 is clear, giving "AB lags BC".
            Assert.Equal("Locked", pll.Value);
            Assert.Equal("AB lags BC", lead.Value);

            // Message 5 has eight bytes. Bit 0 of byte 0 raises the fault with bit 0, and bit 0 of
            // byte 4 raises the warning with bit 0. The all-zero frame after it returns both to
            // GOOD.
            Process(afe, FromTarget(OzCanMessage.IdType.STATUS, 5, 1, 0, 0, 0, 1, 0, 0, 0));
            Assert.Equal(OzParamFaultStatus.ERROR, fault.Status);
            Assert.Equal(OzParamFaultStatus.WARNING, warning.Status);
            Process(afe, FromTarget(OzCanMessage.IdType.STATUS, 5, 0, 0, 0, 0, 0, 0, 0, 0));
            Assert.Equal(OzParamFaultStatus.GOOD, fault.Status);
            Assert.Equal(OzParamFaultStatus.GOOD, warning.Status);
        }

        [Fact]
        public void AfeTypesReadRepliesForConfigAndDashboardAndWriteRepliesForConfig()
        {
            CommsProtocol afe = CommsProtocol.GetType(OzProtocolTypes.OZ_CAN_AFE);
            afe.Init(Host, Target, null);

            // Config message 2 is a read reply: PID 01 80 = 0x8001, value 00 08 00 00 = 2048, and
            // status byte 7 maps to BAD_PW.
            OzParamConfig read = (OzParamConfig)Process(afe, FromTarget(OzCanMessage.IdType.CONFIG, 2, 0x01, 0x80, 0x00, 0x08, 0, 0, 7)).Parameters[0];
            Assert.Equal(OzParameterTypes.MEM_RD_RESP, read.Type);
            Assert.Equal(0x8001, read.PID);
            Assert.Equal(2048, read.TargetValue_Int);
            Assert.Equal(OzConfigStatus.BAD_PW, read.Status);
            Assert.Equal(Target, read.DestinationId);

            // Config message 3 is a write reply; status byte 0 gives SUCCESS.
            OzParamConfig written = (OzParamConfig)Process(afe, FromTarget(OzCanMessage.IdType.CONFIG, 3, 0x03, 0x03, 0, 0, 0, 0, 0)).Parameters[0];
            Assert.Equal(OzParameterTypes.CFG_WR_RESP, written.Type);
            Assert.Equal(OzConfigStatus.SUCCESS, written.Status);
        }

        [Fact]
        public void AfePacksCommandsAndRefusesAnUnknownOne()
        {
            CommsProtocol afe = CommsProtocol.GetType(OzProtocolTypes.OZ_CAN_AFE);
            afe.Init(Host, Target, null);
            OzParamControl real = new OzParamControl(1) { Type = OzParameterTypes.CMD_AFE_REAL_CURR, MessageId = 3 };
            real.Value = "-100";
            OzParamControl reactive = new OzParamControl(2) { Type = OzParameterTypes.CMD_AFE_REACTIVE_CURR, MessageId = 3 };
            reactive.Value = "20";

            CanDriverMessage frame = Build(afe, OzProtocolMessageTypes.COMMAND, real, reactive);
            AssertAddressed(frame, OzCanMessage.IdType.CMD, 3);
            // -100 as a 16-bit two's complement value is 0xFF9C, sent as 9C FF, and 20 is sent as
            // 14 00. Both controls share message id 3, real current first and reactive second.
            Assert.Equal(new byte[] { 0x9C, 0xFF, 20, 0 }, Payload(frame));

            OzProtocolMessage msg = new OzProtocolMessage();
            msg.ProtocolId = afe.Id;
            msg.MessageType = OzProtocolMessageTypes.COMMAND;
            msg.Parameters.Add(new OzParamControl(3) { Type = OzParameterTypes.CMD_MTR_DRV_ROT });
            // A control type the AFE protocol has no slot for gives PARAM_MISSING. A message whose
            // id is not this protocol's gives PARAM_INVALID.
            Assert.Equal(OzErrors.PARAM_MISSING, afe.BuildMessage(ref msg).Id);
            msg.ProtocolId = afe.Id + 1000;
            Assert.Equal(OzErrors.PARAM_INVALID, afe.BuildMessage(ref msg).Id);
        }

        [Fact]
        public void OzCanPacksAControlAndDecodesStatusByTheShippedProfile()
        {
            OzParamControl setpoint = new OzParamControl(1) { Type = OzParameterTypes.CMD_AFE_DC_VOLT };
            setpoint.Value = "650";
            OzParamMonitor dcLink = new OzParamMonitor(2) { Type = OzParameterTypes.MEAS_VOLT_DC_LINK };
            OzParamMonitor pll = new OzParamMonitor(3) { Type = OzParameterTypes.STATE_AFE_PLL_LOCK };
            OzParamFault overTemp = new OzParamFault(4) { Type = OzParameterTypes.FAULT_SUPPLY_24V_OVER };
            CommsProtocol ozCan = CommsProtocol.GetType(OzProtocolTypes.OZ_CAN);
            // FileName must be set before Init, which loads the message layouts from it.
            ozCan.FileName = "afe_profile.xml";
            Errors err = ozCan.Init(Host, Target, new List<OzParameter> { setpoint, dcLink, pll, overTemp });
            Assert.False(err.ErrExists, err.ToString());

            CanDriverMessage frame = Build(ozCan, OzProtocolMessageTypes.COMMAND, setpoint);
            AssertAddressed(frame, OzCanMessage.IdType.CMD, 2);
            // The setpoint 650 = 0x028A goes out little-endian on command message 2.
            Assert.Equal(new byte[] { 0x8A, 0x02 }, Payload(frame));

            // A value with a decimal point leaves the layout's data type as the profile has it.
            string scaled = Path.GetTempFileName();
            // The copy differs from afe_profile.xml only by a SCALING element on the layout of
            // type 785. The test therefore relies on that exact text being in the shipped profile.
            File.WriteAllText(scaled, File.ReadAllText("afe_profile.xml").Replace(
                "<TYPE>785</TYPE><START_BIT>0</START_BIT><LENGTH>16</LENGTH><DATA_TYPE>0</DATA_TYPE>",
                "<TYPE>785</TYPE><START_BIT>0</START_BIT><LENGTH>16</LENGTH><DATA_TYPE>0</DATA_TYPE><SCALING>2</SCALING>"));
            CommsProtocol scaledCan = CommsProtocol.GetType(OzProtocolTypes.OZ_CAN);
            scaledCan.FileName = scaled;
            Assert.False(scaledCan.Init(Host, Target, new List<OzParameter> { setpoint }).ErrExists);
            byte[] before = Payload(Build(scaledCan, OzProtocolMessageTypes.COMMAND, setpoint));
            setpoint.Value = "650.0";
            // Building with "650.0" must not change the layout. Rebuilding with "650" afterwards
            // must give the same bytes as before.
            Build(scaledCan, OzProtocolMessageTypes.COMMAND, setpoint);
            setpoint.Value = "650";
            Assert.Equal(before, Payload(Build(scaledCan, OzProtocolMessageTypes.COMMAND, setpoint)));
            File.Delete(scaled);

            OzProtocolMessage msg = Process(ozCan, FromTarget(OzCanMessage.IdType.STATUS, 0, 0xBC, 0x02, 0xBC, 0x02));
            OzParamMonitor decoded = (OzParamMonitor)msg.Parameters[0];
            Assert.Equal(dcLink.PID, decoded.PID);
            // Status message 0 with BC 02 BC 02: the first decoded monitor carries dcLink's PID
            // and the value 700.
            Assert.Equal("700", decoded.Value);

            msg = Process(ozCan, FromTarget(OzCanMessage.IdType.STATUS, 3, 50, 0, 1, 100));
            Assert.Equal("Locked", ((OzParamMonitor)msg.Parameters.Find(p => p.PID == pll.PID)).Value);
            msg = Process(ozCan, FromTarget(OzCanMessage.IdType.STATUS, 5, 1, 0, 0, 0, 0, 0, 0, 0));
            // Bit 0 of byte 0 in message 5 gives FAULT here, where the AFE protocol gave ERROR.
            Assert.Equal(OzParamFaultStatus.FAULT, ((OzParamFault)msg.Parameters[0]).Status);

            msg = Process(ozCan, FromTarget(OzCanMessage.IdType.CONFIG, 2, 0x01, 0x80, 0xBC, 0x02, 0, 0, 0));
            // OZ_CAN types a config read reply as plain CFG and a memory reply as MEM, not as the
            // response types the AFE protocol uses.
            Assert.Equal(OzParameterTypes.CFG, msg.Parameters[0].Type);
            msg = Process(ozCan, FromTarget(OzCanMessage.IdType.MEMORY, 2, 0x00, 0x01, 0x0A, 0, 0, 0, 0));
            Assert.Equal(OzParameterTypes.MEM, msg.Parameters[0].Type);
        }

        [Fact]
        public void OzCanProfileThatIsMissingLeavesNoLayouts()
        {
            CommsProtocol ozCan = CommsProtocol.GetType(OzProtocolTypes.OZ_CAN);
            ozCan.FileName = "no_such_profile.xml";
            // Init reports FILE_NOT_FOUND. Building afterwards finds no layout for the control and
            // gives HM_LIB_NO_VALID_MSG.
            Assert.Equal(OzErrors.FILE_NOT_FOUND, ozCan.Init(Host, Target, null).Id);
            OzParamControl setpoint = new OzParamControl(1) { Type = OzParameterTypes.CMD_AFE_DC_VOLT };
            OzProtocolMessage msg = new OzProtocolMessage();
            msg.ProtocolId = ozCan.Id;
            msg.Parameters.Add(setpoint);
            Assert.Equal(OzErrors.HM_LIB_NO_VALID_MSG, ozCan.BuildMessage(ref msg).Id);
        }

        [Fact]
        public void BusReadOnAnEmptyQueueReportsNoDataAndSendNeedsAKnownProtocol()
        {
            CommsBus bus = new CommsBus("none", OzCommTypes.NONE_AVAILABLE);
            OzProtocolMessage msg = new OzProtocolMessage();
            // A bus of type NONE_AVAILABLE has nothing queued, so Read gives RX_NO_DATA.
            Assert.Equal(OzErrors.RX_NO_DATA, bus.Read(ref msg).Id);

            CommsProtocol afe = CommsProtocol.GetType(OzProtocolTypes.OZ_CAN_AFE);
            bus.Clients.Add(afe);
            msg = new OzProtocolMessage();
            msg.ProtocolId = afe.Id + 1000;
            // Send matches msg.ProtocolId against the bus clients; an id no client has gives
            // PROTOCOL_ID_UNKNOWN.
            Assert.Equal(OzErrors.PROTOCOL_ID_UNKNOWN, bus.Send(msg).Id);

            CommsBus can = new CommsBus("CAN Channel 1", OzCommTypes.VECTOR_CAN);
            can.BusSpeed = (int)OzCanBitRate.RATE_500KBS;
            afe.Init(Host, Target, null);
            can.Clients.Add(afe);
            Assert.False(can.Open().ErrExists);
            try
            {
                // Polling with the same variable after an empty read still gets the next frame.
                msg = new OzProtocolMessage();
                msg.ProtocolId = afe.Id;
                msg.MessageType = OzProtocolMessageTypes.CONFIG;
                msg.Parameters.Add(Config(0x8001, OzParameterTypes.CFG_RD, 0));
                Assert.False(can.Send(msg).ErrExists);
                // Polling starts from null, so Read must fill the variable through ref on a
                // successful call.
                msg = null;
                bool got = false;
                DateTime deadline = DateTime.Now.AddSeconds(5);
                while (!got && DateTime.Now < deadline)
                {
                    got = !can.Read(ref msg).ErrExists;
                    if (!got) Thread.Sleep(10);
                }
                Assert.True(got, "no frame read");

                // A setpoint whose text is not a number is refused, not sent as zero.
                OzParamControl setpoint = new OzParamControl(1) { Type = OzParameterTypes.CMD_AFE_DC_VOLT };
                CommsProtocol ozCan = CommsProtocol.GetType(OzProtocolTypes.OZ_CAN);
                ozCan.FileName = "afe_profile.xml";
                ozCan.Init(Host, Target, new List<OzParameter> { setpoint });
                can.Clients.Add(ozCan);
                setpoint.Value = "650 V";
                msg = new OzProtocolMessage();
                msg.ProtocolId = ozCan.Id;
                msg.Parameters.Add(setpoint);
                // The refusal reaches the caller as COMMBUS_SENDFAIL from the bus.
                Assert.Equal(OzErrors.COMMBUS_SENDFAIL, can.Send(msg).Id);
            }
            finally
            {
                // Closed in finally so the channel is released even when an assertion fails.
                can.Close();
            }
        }
    }
}
