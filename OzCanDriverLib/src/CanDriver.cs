using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace OzCanDriverLib
{
    /// <summary>
    /// CAN driver: abstract base class
    /// 
    /// Other CAN drivers (PEAK PCAN, SOFTING, VECTOR) are derived from this class interface
    /// 
    /// To use:
    /// 1. Instantiate desired CAN driver from the derived class.
    /// 2. Initialize Channels - supply bitrate
    /// 3. Start Communications - send or receive messages
    /// 4. Close Channels - upon exit
    /// 
    /// </summary>

    public abstract class CanDriver
    {
        protected BackgroundWorker bgSend;

        public event EventHandler DataReceived
        {
            add
            {
                this.DataRcvdDelegate += value;
            }
            remove
            {
                this.DataRcvdDelegate -= value;
            }

        }

        protected string[] myCanDevList;        // list of connected devices - strings only
        protected uint myChnIndex;              // current CAN channel index
        protected bool isChanInit;              // CAN Channel is Initialized - driver is opened..
        protected Queue<CanDriverMessage> rcvQ; // Queue to hold received messages
        public int MaxClients
        {
            get { return myMaxClients; }
        }

        public bool IsOpen
        {
            get { return isChanInit; }
        }

        protected int myMaxClients;             // Maximum Number of Clients
        protected bool closePending;            // Indicates Close is pending

        /// <summary>
        /// Hands back the driver's own array, not a copy. It is null when no device was found.
        /// </summary>
        public void GetDevices(ref string[] devStrings)
        {
            devStrings = myCanDevList;
        }

        /// <summary>
        /// Only one message is in flight at a time. This waits up to about 1000 ms, in 1 ms sleeps,
        /// for the previous background send to finish. A success result means the message was
        /// handed to the worker, not that it reached the bus.
        /// </summary>
        public OzCanErrors Send(CanDriverMessage canMsg)
        {
            int timer = 1000;
            // Refused outright while Close is running, so no new worker run starts during
            // shutdown.
            if (closePending) return new OzCanErrors(OzCanErrTypes.SEND_FAILED, "Device is being closed.");
            while (timer-- > 0 && bgSend.IsBusy)
            {
                System.Threading.Thread.Sleep(1);
            }
            if (timer > 0) bgSend.RunWorkerAsync(canMsg);
            else return new OzCanErrors(OzCanErrTypes.SEND_FAILED, "CanDriver.Send Timeout Error");
            return new OzCanErrors();
        }

        public OzCanErrors Get(ref CanDriverMessage canMsg)
        {
            if (!isChanInit) return new OzCanErrors(OzCanErrTypes.INIT_FAILED, "Channel not initialzed.");
            if (rcvQ.Count == 0 || rcvQ == null)
            {
                return new OzCanErrors(OzCanErrTypes.RECV_FAILED, "Queue is empty.");
            }
            try
            {
                // dequeue the oldest message
                canMsg = rcvQ.Dequeue();
            }
            catch (Exception ee)
            {
                return new OzCanErrors(OzCanErrTypes.RECV_FAILED, ee.Message);
            }
            return new OzCanErrors();
        }

        /// <summary>
        /// Hex without padding or prefix. For example, id 0x123 with length 2 and data {0x01, 0xAB}
        /// gives "123\t1 AB ". It reads data[0..length-1], so data must hold at least length bytes.
        /// </summary>
        public string MsgToString(CanDriverMessage msg)
        {
            string s = msg.id.ToString("X") + "\t";
            for (int j = 0; j < msg.length; j++)
            {
                s += msg.data[j].ToString("X") + " ";
            }
            return s;
        }

        protected OzCanErrors myLibError = new OzCanErrors(OzCanErrTypes.NONE);
        public OzCanErrors GetError()
        {
            return myLibError;
        }
        #region Static Members

        /// <summary>
        /// Look for available CAN hardware of all supported types and return
        /// the list of found channels
        /// </summary>
        public static List<OzCanChanDesc> FindAllDevices(string appTitle)
        {
            List<OzCanChanDesc> devList = new List<OzCanChanDesc>();
            if (appTitle == null || appTitle.Length == 0)
            {
                appTitle = "Lorrario CAN Library";
            }
            SoftingCanDriver softing = new SoftingCanDriver();
            VectorCanDriver vector = new VectorCanDriver(appTitle);
            PeakCanDriver peak = new PeakCanDriver();
            // The array index decides the device type below: 0 Softing, 1 Vector, 2 Peak. The
            // GetDevices calls must stay in step with that if chain.
            string[][] devLists = new string[3][];
            softing.GetDevices(ref devLists[0]);
            vector.GetDevices(ref devLists[1]);
            peak.GetDevices(ref devLists[2]);
            for (int i = 0; i < 3; i++)
            {
                // A driver that found no devices leaves its list null, and that list is skipped.
                // Empty names are skipped too.
                if(devLists[i] != null)
                {
                    OzCanChanDesc desc = new OzCanChanDesc();
                    if (i == 0)
                        desc.devType = OzCanDeviceType.SOFTING;
                    else if (i == 1)
                        desc.devType = OzCanDeviceType.VECTOR;
                    else if (i == 2)
                        desc.devType = OzCanDeviceType.PEAK;

                    foreach (String devDesc in devLists[i])
                    {
                        if (devDesc != "")
                        {
                            desc.devName = devDesc;
                            devList.Add(desc);
                        }
                    }
                }
            }
            softing.Close();
            vector.Close();
            peak.Close();
            softing = null;
            vector = null;
            peak = null;

            // Dropping the closed probe drivers and forcing a collection makes them eligible for
            // finalization, where VectorCanDriver also closes its driver.
            GC.Collect();
            return devList;
        }
        #endregion


        protected CanDriver() { }

        protected EventHandler DataRcvdDelegate;

        public delegate void EventHandler(object sender, EventArgs e);

        public static CanDriver GetDriver(OzCanDeviceType type, string appName)
        {
            switch (type)
            {
                case OzCanDeviceType.VECTOR:
                    return new VectorCanDriver(appName);
                case OzCanDeviceType.SOFTING:
                    return new SoftingCanDriver();
                case OzCanDeviceType.PEAK:
                    return new PeakCanDriver();
                
            }

            // Any other device type yields null, so callers must check.
            return null;
        }

        public abstract void Reset();
        public abstract void Close();
        public abstract OzCanErrors SendNow(CanDriverMessage canMsg);
        public abstract OzCanErrors Init(string chName, OzCanBitRate bitRate);
        public abstract OzCanErrors About(ref string serNum, ref string swVerS, ref string fwVerS, ref string hwVerS);
    }
}
