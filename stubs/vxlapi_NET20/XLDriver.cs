// Stand-in for Vector's XL .NET library (vxlapi_NET20): XLDriver and the XLClass types, with only
// the members that OzCanDriverLib/src/VectorCanDriver.cs calls. Written from those calls alone.
// Behind it sits a simulated CAN bus with one target device (see Device.cs). Status values and
// version numbers here are this stand-in's own choices.
using System;
using System.Threading;

namespace vxlapi_NET20
{
    public class XLClass
    {
        public enum XLstatus
        {
            XL_SUCCESS = 0,
            XL_ERR_QUEUE_IS_EMPTY = 10,
            XL_ERR_INVALID_PORT = 100,       // port handle unknown, closed or not activated
            XL_ERR_NO_APPL_CONFIG = 101,     // no application channel with that number
            XL_ERR_WRONG_PARAMETER = 102     // null argument or unknown channel mask
        }

        public class xl_channel_config
        {
            public string name;
            public uint serialNumber;
            public uint driverVersion;
            public uint articleNumber;
        }

        public class xl_driver_config
        {
            public uint dllVersion;
            public uint channelCount;
            public xl_channel_config[] channel;
        }

        public struct xl_can_msg
        {
            public uint id;          // bit 31 set: extended (29-bit) frame
            public ushort dlc;
            public byte[] data;
            public ushort flags;
        }

        public struct xl_tag_data
        {
            public xl_can_msg can_Msg;
        }

        public class xl_event
        {
            public byte tag;
            public xl_tag_data tagData;
        }

        public class xl_chip_params
        {
            public uint bitrate;
            public byte sam;
            public byte sjw;
            public byte tseg1;
            public byte tseg2;
        }
    }

    /// <summary>
    /// Every instance works on the same process-wide bus and device (SimBus), so one instance
    /// closing its port or driver does not disturb the others.
    /// </summary>
    public class XLDriver
    {
        internal const int ChannelCount = 2;
        internal const uint HwType = 21;
        internal const uint HwIndex = 0;

        /// <summary>
        /// Test hook: while set, the XL_ call of this name fails with XL_ERR_WRONG_PARAMETER, and
        /// Failures counts the failed calls.
        /// </summary>
        public static string FailCall;
        public static int Failures;

        private static bool Fails(string call)
        {
            if (call != FailCall) return false;
            Interlocked.Increment(ref Failures);
            return true;
        }

        public XLClass.XLstatus XL_OpenDriver()
        {
            return XLClass.XLstatus.XL_SUCCESS;
        }

        /// <summary>Nothing shared is torn down: other driver objects keep working.</summary>
        public XLClass.XLstatus XL_CloseDriver()
        {
            return XLClass.XLstatus.XL_SUCCESS;
        }

        public XLClass.XLstatus XL_GetDriverConfig(ref XLClass.xl_driver_config config)
        {
            if (Fails("XL_GetDriverConfig")) return XLClass.XLstatus.XL_ERR_WRONG_PARAMETER;
            if (config == null) config = new XLClass.xl_driver_config();
            config.dllVersion = MakeVersion(1, 0, 5);
            config.channelCount = ChannelCount;
            config.channel = new XLClass.xl_channel_config[ChannelCount];
            for (int i = 0; i < ChannelCount; i++)
            {
                config.channel[i] = new XLClass.xl_channel_config();
                config.channel[i].name = "CAN Channel " + (i + 1);
                config.channel[i].serialNumber = 40123;
                config.channel[i].driverVersion = MakeVersion(2, 1, 17);
                config.channel[i].articleNumber = MakeVersion(7, 0, 2);
            }
            return XLClass.XLstatus.XL_SUCCESS;
        }

        /// <summary>Behaves as if the application were configured: app channel N is hardware channel N.</summary>
        public XLClass.XLstatus XL_GetApplConfig(string appName, uint appChannel, ref uint hwType,
            ref uint hwIndex, ref uint hwChannel, uint busType)
        {
            if (appChannel >= ChannelCount) return XLClass.XLstatus.XL_ERR_NO_APPL_CONFIG;
            hwType = HwType;
            hwIndex = HwIndex;
            hwChannel = appChannel;
            return XLClass.XLstatus.XL_SUCCESS;
        }

        /// <summary>The mapping is fixed; the call is accepted and changes nothing.</summary>
        public XLClass.XLstatus XL_SetApplConfig(string appName, uint appChannel, uint hwType,
            uint hwIndex, uint hwChannel, uint busType)
        {
            return appChannel < ChannelCount ? XLClass.XLstatus.XL_SUCCESS : XLClass.XLstatus.XL_ERR_NO_APPL_CONFIG;
        }

        public ulong XL_GetChannelMask(int hwType, int hwIndex, int hwChannel)
        {
            if (hwChannel < 0 || hwChannel >= ChannelCount) return 0;
            return 1UL << hwChannel;
        }

        public XLClass.XLstatus XL_OpenPort(ref int portHandle, string appName, ulong accessMask,
            ref ulong permissionMask, uint rxQueueSize, uint busType)
        {
            if (accessMask == 0 || (accessMask >> ChannelCount) != 0) return XLClass.XLstatus.XL_ERR_WRONG_PARAMETER;
            portHandle = SimBus.OpenPort(accessMask);
            permissionMask = accessMask;
            return XLClass.XLstatus.XL_SUCCESS;
        }

        public XLClass.XLstatus XL_ClosePort(int portHandle)
        {
            // Closing an unknown or already closed port (for example -1) is harmless.
            SimBus.ClosePort(portHandle);
            return XLClass.XLstatus.XL_SUCCESS;
        }

        public XLClass.XLstatus XL_CanRequestChipState(int portHandle, ulong accessMask)
        {
            return SimBus.PortExists(portHandle) ? XLClass.XLstatus.XL_SUCCESS : XLClass.XLstatus.XL_ERR_INVALID_PORT;
        }

        public XLClass.XLstatus XL_ActivateChannel(int portHandle, ulong accessMask, uint busType, uint flags)
        {
            if (Fails("XL_ActivateChannel")) return XLClass.XLstatus.XL_ERR_WRONG_PARAMETER;
            return SimBus.Activate(portHandle) ? XLClass.XLstatus.XL_SUCCESS : XLClass.XLstatus.XL_ERR_INVALID_PORT;
        }

        /// <summary>
        /// The handle is a wait time in microseconds: under Mono the driver's WaitForSingleObject is
        /// mapped to usleep(handle) (stubs/OzCanDriverLib.dll.config), after which it drains XL_Receive.
        /// </summary>
        public XLClass.XLstatus XL_SetNotification(int portHandle, ref int handle, int queueLevel)
        {
            if (!SimBus.PortExists(portHandle)) return XLClass.XLstatus.XL_ERR_INVALID_PORT;
            handle = 2000;
            return XLClass.XLstatus.XL_SUCCESS;
        }

        public XLClass.XLstatus XL_ResetClock(int portHandle)
        {
            return SimBus.PortExists(portHandle) ? XLClass.XLstatus.XL_SUCCESS : XLClass.XLstatus.XL_ERR_INVALID_PORT;
        }

        /// <summary>Every bit rate is accepted; the simulated bus has no timing.</summary>
        public XLClass.XLstatus XL_CanSetChannelParams(int portHandle, ulong accessMask, XLClass.xl_chip_params chipParams)
        {
            if (chipParams == null || Fails("XL_CanSetChannelParams")) return XLClass.XLstatus.XL_ERR_WRONG_PARAMETER;
            return SimBus.PortExists(portHandle) ? XLClass.XLstatus.XL_SUCCESS : XLClass.XLstatus.XL_ERR_INVALID_PORT;
        }

        /// <summary>Takes one frame for the port; each call hands out a new 8-byte data array.</summary>
        public XLClass.XLstatus XL_Receive(int portHandle, ref XLClass.xl_event xlEvent)
        {
            Frame f;
            if (Fails("XL_Receive")) return XLClass.XLstatus.XL_ERR_WRONG_PARAMETER;
            if (!SimBus.TryReceive(portHandle, out f)) return XLClass.XLstatus.XL_ERR_QUEUE_IS_EMPTY;
            if (xlEvent == null) xlEvent = new XLClass.xl_event();
            xlEvent.tag = 1; // XL_RECEIVE_MSG
            xlEvent.tagData.can_Msg.id = f.Extended ? (f.Id | 0x80000000u) : f.Id;
            xlEvent.tagData.can_Msg.dlc = (ushort)f.Dlc;
            xlEvent.tagData.can_Msg.data = (byte[])f.Data.Clone();
            xlEvent.tagData.can_Msg.flags = 0;
            return XLClass.XLstatus.XL_SUCCESS;
        }

        /// <summary>
        /// Puts the frame on the bus. Without bit 31 it is a standard frame and keeps only 11 id
        /// bits; with it, an extended frame with 29.
        /// </summary>
        public XLClass.XLstatus XL_CanTransmit(int portHandle, ulong accessMask, XLClass.xl_event xlEvent)
        {
            if (xlEvent == null) return XLClass.XLstatus.XL_ERR_WRONG_PARAMETER;
            XLClass.xl_can_msg m = xlEvent.tagData.can_Msg;
            bool ext = (m.id & 0x80000000u) != 0;
            Frame f = new Frame(ext ? (m.id & 0x1FFFFFFFu) : (m.id & 0x7FFu), ext, m.dlc, m.data);
            return SimBus.Transmit(portHandle, f) ? XLClass.XLstatus.XL_SUCCESS : XLClass.XLstatus.XL_ERR_INVALID_PORT;
        }

        /// <summary>"major.minor.build": major in the top byte, minor in the next, build in the low 16 bits.</summary>
        public string VersionToString(uint version)
        {
            return (version >> 24) + "." + ((version >> 16) & 0xFF) + "." + (version & 0xFFFF);
        }

        private static uint MakeVersion(uint major, uint minor, uint build)
        {
            return (major << 24) | (minor << 16) | build;
        }
    }
}
