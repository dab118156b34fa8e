/*
 * Drives one CAN channel through the XL driver library behind the CanDriver base class. The
 * constructor opens the driver, reads its configuration once and keeps the names of the
 * non-virtual channels. Init then opens a port on the named channel, sets the bit rate and starts
 * a receive thread running OnCanEvent. That thread waits on a notification handle, moves each
 * received data frame into the shared rcvQ queue and raises DataReceived, while Send in the base
 * class hands messages to a BackgroundWorker that calls SendNow. Close sets closePending so the
 * receive loop and new sends stop, then tears down the port, thread and worker.
 */
using System;
using System.Collections.Generic;
using System.Collections;			// import class string for devices
using System.Threading;
using System.Runtime.InteropServices;
using vxlapi_NET20;		// Vector's .NET 2.0 interface
using System.ComponentModel;

namespace OzCanDriverLib
{
    public class VectorCanDriver : CanDriver
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern int WaitForSingleObject(int handle, int timeOut);

        /// <summary>
        /// Only WAIT_TIMEOUT is compared in OnCanEvent; any other result from WaitForSingleObject
        /// is treated as a wake-up and leads to a receive attempt.
        /// </summary>
        enum WaitResults : int { WAIT_OBJECT_0 = 0, WAIT_ABANDONED = 128, WAIT_TIMEOUT = 258, INFINITE = 0xFFFF, WAIT_FAILED = 0xFFFFFFF }

        private const byte XL_RECEIVE_MSG = 1;
        private const byte XL_TRANSMIT_MSG = 10;

        /// <summary>
        /// Opened in the constructor and closed in the finalizer; Init, SendNow and Close all work
        /// through this one instance.
        /// </summary>
        private XLDriver myDriver;
        private string myAppName;
        /// <summary>
        /// Filled once by the constructor; About later reads serial number and versions from it, so
        /// it reflects the configuration at construction time.
        /// </summary>
        private XLClass.xl_driver_config myDrvCfg;
        /// <summary>
        /// Stays -1 until XL_OpenPort in Init writes the opened port handle here.
        /// </summary>
        private int myPort = -1;
        /// <summary>
        /// Channel mask from Init, used afterwards both to set bit timing and to address every
        /// transmit in SendNow.
        /// </summary>
        private ulong myAccMask;
        /// <summary>
        /// Notification handle filled by XL_SetNotification in Init; OnCanEvent waits on it.
        /// </summary>
        private int myEvent = -1;
        private Thread rxThread;

        public VectorCanDriver(string appName)
        {
            closePending = false;
            try
            {
                InitBGWorkers();
                if (appName != null)
                {
                    myAppName = appName;
                }
                else
                {
                    myAppName = "OzCanDriver";
                }
                myDriver = new XLDriver();
                myDrvCfg = new XLClass.xl_driver_config();
                XLClass.XLstatus result = myDriver.XL_OpenDriver();
                result = myDriver.XL_GetDriverConfig(ref myDrvCfg);
                if (result == XLClass.XLstatus.XL_SUCCESS)
                {
                    // devs is sized for all channels, and non-virtual ones are packed to its
                    // front. For example, with 4 channels of which 2 are virtual, j ends at 2 and
                    // myCanDevList gets 2 names. If j stays 0, myCanDevList stays null and Init
                    // later returns DEV_MISSING.
                    string[] devs = new string[myDrvCfg.channelCount];
                    int j = 0;
                    for (int i = 0; i < myDrvCfg.channelCount; i++)
                    {
                        if (!myDrvCfg.channel[i].name.Contains("Virtual"))
                        {
                            // Driver names carry NUL padding; removing it lets them match the
                            // plain strings callers pass to Init.
                            devs[j++] = myDrvCfg.channel[i].name.Replace("\0","");
                        }
                    }
                    if (j > 0)
                    {
                        myCanDevList = new string[j];
                        for (int i = 0; i < j; i++)
                        {
                            myCanDevList[i] = devs[i];
                        }
                    }
                }
                // Reached only when nothing above threw; on an exception the error is kept in
                // myLibError and the object is still constructed.
                myMaxClients = 100;
            }

            catch (Exception ee)
            {
                myLibError = new OzCanErrors(OzCanErrTypes.CONST_FAILED, "VectorCan: " + ee.Message); 
            }
            GC.Collect();
        }

        /// <summary>
        /// Closes the port first, then the driver itself; exceptions here are caught and stored in
        /// myLibError rather than escaping the finalizer.
        /// </summary>
        ~VectorCanDriver()
        {
            Close();
            try
            {
                myDriver.XL_CloseDriver();
                bgSend.CancelAsync();
                bgSend.Dispose();
                rxThread.Abort();
            }
            catch (Exception ee)
            {
                myLibError = new OzCanErrors(OzCanErrTypes.DEST_FAILED, "VectorCan: " + ee.Message);
            }
        }


        public override void Reset()
        {
        }

        public override void Close()
        {
            // Set before anything is torn down, so OnCanEvent returns at its next check and base
            // Send refuses new messages during the close.
            closePending = true;
            try
            {
                myDriver.XL_ClosePort(myPort);
                if (rxThread != null)
                {
                    rxThread.Abort();
                    // Join waits until the receive thread has actually ended, so it no longer
                    // touches rcvQ when the queue is cleared below.
                    rxThread.Join();
                    rxThread = null;
                }
                if (rcvQ != null)
                {
                    rcvQ.Clear();
                }
                if (bgSend != null)
                {
                    // Waits up to 20 polls of 5 ms, about 100 ms, for a send in progress before
                    // cancelling the worker.
                    int ticks = 20;
                    while (bgSend.IsBusy && ticks-- > 0)
                    {
                        Thread.Sleep(5);
                    }
                    bgSend.CancelAsync();
                    bgSend.Dispose();
                }

                isChanInit = false;

            }
            catch (Exception ee)
            {
                myLibError = new OzCanErrors(OzCanErrTypes.CLOSE_FAILED, "VectorCan: " + ee.Message);
            }
            // Cleared again even after a failure, so Send and a later receive thread are not
            // blocked by a stale flag.
            closePending = false;
        }

        public void OnCanEvent()
        {
            CanDriverMessage myOzMsg;
            myOzMsg = new CanDriverMessage();
            XLClass.xl_event rcvMsg = new XLClass.xl_event();
            XLClass.XLstatus result = XLClass.XLstatus.XL_SUCCESS;
            WaitResults wait = WaitResults.WAIT_OBJECT_0;
            try
            {
                // lazy-poll loop
                while (true)
                {
                    if (closePending) return;
                    // The 1000 ms timeout bounds how long the loop can go without rechecking
                    // closePending, even with no bus traffic.
                    wait = (WaitResults)WaitForSingleObject(myEvent, 1000);
                    if (wait != WaitResults.WAIT_TIMEOUT)
                    {
                        // Reset so the inner loop runs at least once. The loop then drains the
                        // driver queue until XL_Receive stops returning XL_SUCCESS (normally
                        // XL_ERR_QUEUE_IS_EMPTY), so a single wake-up consumes every event already
                        // queued, and an error waits for the next wake-up.
                        result = XLClass.XLstatus.XL_SUCCESS;
                        // check all messages
                        while (result == XLClass.XLstatus.XL_SUCCESS)
                        {
                            if (closePending) return;
                            // Try to receive a message
                            result = myDriver.XL_Receive(myPort, ref rcvMsg);
                            // if success, check whether message is CAN message
                            if (result == XLClass.XLstatus.XL_SUCCESS && rcvMsg.tag == XL_RECEIVE_MSG &&
                                rcvMsg.tagData.can_Msg.flags == 0)
                            {
                                // Only plain received frames get here: tag XL_RECEIVE_MSG with
                                // zero flags; other events are read and dropped.
                                myOzMsg.id = rcvMsg.tagData.can_Msg.id;
                                myOzMsg.length = rcvMsg.tagData.can_Msg.dlc;
                                myOzMsg.data = rcvMsg.tagData.can_Msg.data;
                                // The top bit of the driver's id marks an extended identifier. For
                                // example, 0x80000123 becomes EXT with id 0x123 after the mask
                                // below; SendNow sets the bit again for EXT messages.
                                if ((myOzMsg.id & 0x80000000) == 0x80000000)
                                {
                                    myOzMsg.msgIdFormat = OzCanIdFormat.EXT;
                                }
                                else
                                {
                                    myOzMsg.msgIdFormat = OzCanIdFormat.STD;
                                }
                                myOzMsg.id &= 0x7FFFFFFF;
                                rcvQ.Enqueue(myOzMsg);
                                if (DataRcvdDelegate != null)
                                {
                                    // Raised on the receive thread after the frame is already
                                    // queued, so a handler can call Get to read it.
                                    DataRcvdDelegate(this, null);
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ee)
            {
                myLibError = new OzCanErrors(OzCanErrTypes.RECV_FAILED, "VectorCan.Event: " + ee.Message);
            }
            return;
        }

        /// <summary>
        /// Called from the constructor, so bgSend exists before any Send; Close later disposes it.
        /// </summary>
        private void InitBGWorkers()
        {
            bgSend = new System.ComponentModel.BackgroundWorker();
            bgSend.WorkerSupportsCancellation = true;
            bgSend.DoWork += new System.ComponentModel.DoWorkEventHandler(bgSend_DoWork);
        }

        public override OzCanErrors Init(string chName, OzCanBitRate bitRate)
        {
            uint hwType = 0;
            uint hwIndex = 0;
            uint chnIndex = 0;

            // A second Init (for example to change the bit rate) first closes the earlier port and
            // stops its receive thread.
            if (isChanInit) Close();

            UInt32 busType = 1; // the CAN bus type

            UInt32 activateFlags = 0; // no activation flags

            // Reads the application configuration for channels 0 and 1; if either lookup fails, an
            // application configuration is written with SetApplConfig.
            XLClass.XLstatus result = myDriver.XL_GetApplConfig(myAppName, 0,  ref hwType, ref hwIndex, ref chnIndex, busType);
            XLClass.XLstatus result2 = myDriver.XL_GetApplConfig(myAppName, 1, ref hwType, ref hwIndex, ref chnIndex, busType);
            if (result != XLClass.XLstatus.XL_SUCCESS || result2 != XLClass.XLstatus.XL_SUCCESS)
            {
                // Verify that the hardware exists and is correct type
                result = myDriver.XL_SetApplConfig(myAppName, 1, 21, 0, 1, 1);
            }

            if (myCanDevList == null)
            {
                return new OzCanErrors(OzCanErrTypes.DEV_MISSING, "VectorCan: no CAN channel found");
            }
            // If chName matches no entry, myChnIndex keeps its earlier value, which is 0 for a
            // fresh instance.
            for (uint i = 0; i < myCanDevList.Length; i++)
            {
                if (chName == myCanDevList[i])
                {
                    myChnIndex = i;
                    break;
                }
            }
            try
                    {
                // myChnIndex is used as the application channel index to obtain hardware type,
                // index and channel, from which the channel mask is built.
                result = myDriver.XL_GetApplConfig(myAppName, myChnIndex, ref hwType, ref hwIndex,
                        ref chnIndex, busType);
                        UInt64 cmask = myDriver.XL_GetChannelMask ((int)hwType, (int)hwIndex, (int)chnIndex);

                        // Passed by ref so the driver can write back the permission it granted;
                        // the code does not inspect it afterwards.
                        ulong permissionMask = cmask;
                        // open port
                        result = myDriver.XL_OpenPort( ref myPort, myAppName, cmask, ref permissionMask,
                                           1, busType);
                        if (result != XLClass.XLstatus.XL_SUCCESS) throw new Exception("VectorCan: XL_OpenPort " + result);

                        result = myDriver.XL_CanRequestChipState(myPort, cmask);
                        // activate channel
                        result = myDriver.XL_ActivateChannel(myPort, cmask, busType, activateFlags);
                        if (result != XLClass.XLstatus.XL_SUCCESS) throw new Exception("VectorCan: XL_ActivateChannel " + result);

                        result = myDriver.XL_SetNotification(myPort, ref myEvent, 1);
                        if (result != XLClass.XLstatus.XL_SUCCESS) throw new Exception("VectorCan: XL_SetNotification " + result);
                        result = myDriver.XL_ResetClock(myPort);

                        // The thread is only created here; it is started at the end of Init, after
                        // the bit rate is set and rcvQ exists, since OnCanEvent enqueues into
                        // rcvQ.
                        rxThread = new Thread(new System.Threading.ThreadStart(OnCanEvent));
                        myAccMask = cmask;
                    }
                   catch (Exception ee)
                    {
                        // Any step failing in this block closes the port and returns, so the
                        // created thread is never started.
                        myDriver.XL_ClosePort(myPort);
                        return new OzCanErrors(OzCanErrTypes.INIT_FAILED, ee.Message);
                    }

            XLClass.xl_chip_params chipParams = new XLClass.xl_chip_params();
            // One sync quantum plus tseg1 8 and tseg2 7 gives 16 time quanta per bit, with the
            // rate set separately below.
            chipParams.sam = 1;
            chipParams.sjw = 1;
            chipParams.tseg1 = 8;
            chipParams.tseg2 = 7;
            if (bitRate == OzCanBitRate.RATE_500KBS)
            {
                chipParams.bitrate = 500000;
            }
            else if (bitRate == OzCanBitRate.RATE_1MBS)
            {
                chipParams.bitrate = 1000000;
            }
            else if (bitRate == OzCanBitRate.RATE_125KBS)
            {
                chipParams.bitrate = 125000;
            }
            else if (bitRate == OzCanBitRate.RATE_100KBS)
            {
                chipParams.bitrate = 100000;
            }
            else if (bitRate == OzCanBitRate.RATE_50KBS)
            {
                chipParams.bitrate = 50000;
            }
            else
            {
                // Any value not matched above, including a 250 kbit/s request, falls back to
                // 250000.
                chipParams.bitrate = 250000;
            }
            result = myDriver.XL_CanSetChannelParams(myPort, myAccMask, chipParams);
            if (result != XLClass.XLstatus.XL_SUCCESS)
            {
                myDriver.XL_ClosePort(myPort);
                rxThread = null;
                return new OzCanErrors(OzCanErrTypes.INIT_FAILED, "VectorCan: XL_CanSetChannelParams " + result);
            }

            rcvQ = new Queue<CanDriverMessage>(10);
            rcvQ.Clear();
            // Set before the thread starts, and left set even if Start throws below.
            isChanInit = true;
            try
            {
                rxThread.Start();
            }
            catch (Exception ee)
            {
                return new OzCanErrors(OzCanErrTypes.INIT_FAILED, ee.Message);
            }
            return new OzCanErrors();
        }

        /// <summary>
        /// Runs on the worker thread that base Send starts; the message arrives as the
        /// RunWorkerAsync argument.
        /// </summary>
        void bgSend_DoWork(object sender, DoWorkEventArgs e)
        {
            CanDriverMessage m = (CanDriverMessage)(e.Argument);
            this.SendNow(m);
        }

        public override OzCanErrors SendNow(CanDriverMessage canMsg)
        {
            XLClass.xl_event sendMsg = new XLClass.xl_event();

            sendMsg.tag = XL_TRANSMIT_MSG;
            sendMsg.tagData.can_Msg.id = canMsg.id;
            if (canMsg.msgIdFormat == OzCanIdFormat.EXT)
            {
                sendMsg.tagData.can_Msg.id |= 0x80000000;
            }
            // The message length becomes the frame DLC; the data reference is passed through as
            // given.
            sendMsg.tagData.can_Msg.dlc = (ushort)canMsg.length;
            sendMsg.tagData.can_Msg.data = canMsg.data;

            sendMsg.tagData.can_Msg.flags = 0;
            // Uses the port and mask set by Init, so it depends on a successful Init first.
            XLClass.XLstatus result = myDriver.XL_CanTransmit(myPort, myAccMask, sendMsg);
            if (result != XLClass.XLstatus.XL_SUCCESS)
            {
                return new OzCanErrors(OzCanErrTypes.SEND_FAILED, "CanDriver Transmit Error");

            }
            return new OzCanErrors();

        }

        public override OzCanErrors About(ref string serNum, ref string swVerS, ref string fwVerS, ref string hwVerS)
        {
            if (!isChanInit) return new OzCanErrors(OzCanErrTypes.DEV_MISSING, "Channel not initalized");

            // Values come from the configuration read at construction, indexed by myChnIndex as
            // chosen in Init.
            serNum = "Serial Number: " + myDrvCfg.channel[myChnIndex].serialNumber.ToString();
            fwVerS = "Firmware Version: " + myDriver.VersionToString(myDrvCfg.channel[myChnIndex].driverVersion);
            swVerS = "DLL Version: " + myDriver.VersionToString(myDrvCfg.dllVersion);
            hwVerS = "Hardware Rev: " + myDriver.VersionToString(myDrvCfg.channel[myChnIndex].articleNumber);
            return new OzCanErrors();
        }
    }
}
