/*
 * Exercises the Vector driver through XLDriver in vxlapi_NET20. Setting its static FailCall to a
 * library call name makes that call fail, and its Failures counter records how often that
 * happened. Frames are built with extended 29-bit ids packed by Id, always from Host to Target
 * with type Config. The tests cover device discovery, Init failures followed by a configuration
 * write and read, a receive failure, and Get before Init.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using OzCanDriverLib;
using vxlapi_NET20;
using Xunit;

namespace SeldaNia.Tests
{
    /// <summary>
    /// The CAN driver library against the stand-in Vector XL library (stubs/vxlapi_NET20) and the
    /// simulated AFE behind it.
    /// </summary>
    public class CanDriverTests
    {
        private const string AppName = "Lorrario PCC";
        private const uint Config = 3;
        private const uint Target = 34;   // group 1, module 2
        private const uint Host = 1;      // group 0, module 1

        // 29-bit id: 0-6 message id, 7-11 source module, 12-15 source group, 16-18 type,
        // 19-23 dest module, 24-27 dest group, 28 priority.
        private static uint Id(uint msgId, uint type, uint source, uint dest, uint priority)
        {
            // The | operator binds looser than <<, so each shifted field is ORed in whole. A node
            // number splits into module (low five bits) and group (the rest): for Target 34, 34 &
            // 0x1F = 2 and 34 >> 5 = 1. Module 2 therefore lands at bit 19 and group 1 at bit 24.
            // msgId must fit in seven bits and type in three, or they spill into the next field.
            return msgId | (source & 0x1F) << 7 | (source >> 5) << 12 | type << 16
                | (dest & 0x1F) << 19 | (dest >> 5) << 24 | priority << 28;
        }

        private static CanDriverMessage Frame(uint msgId, byte[] data)
        {
            CanDriverMessage m = new CanDriverMessage();
            // Always host to target at priority 0; only the message id and the payload vary
            // between frames.
            m.id = Id(msgId, Config, Host, Target, 0);
            m.msgIdFormat = OzCanIdFormat.EXT;
            m.length = data.Length;
            m.data = data;
            return m;
        }

        [Fact]
        public void FindAllDevicesListsTheTwoVectorChannelsOnly()
        {
            List<OzCanChanDesc> devices = CanDriver.FindAllDevices(AppName);

            Assert.Equal(2, devices.Count);
            Assert.All(devices, d => Assert.Equal(OzCanDeviceType.VECTOR, d.devType));
            Assert.NotEqual(devices[0].devName, devices[1].devName);
            // The Softing and PEAK drivers find no device, so only Vector channels can appear.
            Assert.DoesNotContain(devices, d => d.devType == OzCanDeviceType.SOFTING || d.devType == OzCanDeviceType.PEAK);
        }

        [Fact]
        public void AConfigValueWrittenIsReadBackFromTheDevice()
        {
            string[] channels = null;
            VectorCanDriver driver = new VectorCanDriver(AppName);
            driver.GetDevices(ref channels);
            try
            {
                // No channel found, a channel that cannot be activated or a bit rate that cannot
                // be set: Init reports the error and the driver stays closed.
                XLDriver.FailCall = "XL_GetDriverConfig";
                // The failure is active while the driver is constructed and cleared before Init
                // runs, so this checks that a driver built without a driver configuration still
                // reports an error from Init.
                VectorCanDriver none = new VectorCanDriver(AppName);
                XLDriver.FailCall = null;
                Assert.True(none.Init(channels[0], OzCanBitRate.RATE_500KBS).ErrorExists);
                XLDriver.FailCall = "XL_ActivateChannel";
                Assert.True(driver.Init(channels[0], OzCanBitRate.RATE_500KBS).ErrorExists);
                XLDriver.FailCall = "XL_CanSetChannelParams";
                Assert.True(driver.Init(channels[0], OzCanBitRate.RATE_500KBS).ErrorExists);
                Assert.False(driver.IsOpen);
            }
            finally
            {
                // Cleared in finally so a failing assertion cannot leave later library calls
                // failing.
                XLDriver.FailCall = null;
            }
            Assert.False(driver.Init(channels[0], OzCanBitRate.RATE_500KBS).ErrorExists);
            ManualResetEvent received = new ManualResetEvent(false);
            // Set by any received frame, not just the reply; the loop below still filters by id.
            driver.DataReceived += (s, e) => received.Set();
            try
            {
                const int pid = 0x8002;   // MaxCurrent
                const int value = 137;
                // WRITE: PID, int32 value, password 0; then READ: PID, password 0.
                byte[] write = { pid & 0xFF, pid >> 8, value, 0, 0, 0, 0, 0 };
                Assert.False(driver.Send(Frame(1, write)).ErrorExists);
                Assert.False(driver.Send(Frame(0, new byte[] { pid & 0xFF, pid >> 8, 0, 0 })).ErrorExists);

                Assert.True(received.WaitOne(5000), "no frame arrived");
                // The reply travels from Target to Host with message id 2 and priority 1.
                uint replyId = Id(2, Config, Target, Host, 1);
                CanDriverMessage reply = new CanDriverMessage();
                bool found = false;
                DateTime deadline = DateTime.Now.AddSeconds(5);
                while (!found && DateTime.Now < deadline)
                {
                    CanDriverMessage m = new CanDriverMessage();
                    // An error from Get is taken as an empty queue: wait 10 ms and retry until the
                    // five-second deadline.
                    if (driver.Get(ref m).ErrorExists) { Thread.Sleep(10); continue; }
                    if (m.id == replyId) { reply = m; found = true; }
                }

                Assert.True(found, "no read reply");
                Assert.Equal(OzCanIdFormat.EXT, reply.msgIdFormat);
                // The reply has seven bytes: the PID in bytes 0-1, the int32 value in bytes 2-5
                // and a status byte at 6.
                Assert.Equal(7, reply.length);
                Assert.Equal(pid, reply.data[0] | reply.data[1] << 8);
                Assert.Equal(value, BitConverter.ToInt32(reply.data, 2));
                Assert.Equal(0, reply.data[6]);   // SUCCESS

                // A receive error other than an empty queue waits for the next notification
                // instead of calling XL_Receive again at once.
                XLDriver.Failures = 0;
                XLDriver.FailCall = "XL_Receive";
                // XL_Receive fails for 200 ms. At least one failure proves the receive path ran,
                // and at most 5000 shows it did not retry in a tight loop.
                Thread.Sleep(200);
                XLDriver.FailCall = null;
                Assert.InRange(XLDriver.Failures, 1, 5000);
            }
            finally
            {
                XLDriver.FailCall = null;
                driver.Close();
            }
            Assert.False(driver.IsOpen);
        }

        [Fact]
        public void GetBeforeInitReportsNotInitialised()
        {
            VectorCanDriver driver = new VectorCanDriver(AppName);
            CanDriverMessage m = new CanDriverMessage();

            OzCanErrors err = driver.Get(ref m);

            Assert.True(err.ErrorExists);
            // The error's text begins with its type name.
            Assert.StartsWith("INIT_FAILED", err.ToString());
        }
    }
}
