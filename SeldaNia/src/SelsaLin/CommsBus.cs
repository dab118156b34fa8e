/*
 * Wraps one communication bus, either a serial port or one of three CAN drivers chosen by the
 * constructor, and carries messages between the bus and its registered CommsProtocol clients.
 * Outgoing, Send lets the client whose Id matches build the frame and queues its payload; a 100 ms
 * timer then hands the queued frames to the CAN driver one per tick. Incoming, the driver's
 * DataReceived event pushes frames into a receive queue, and each Read call takes one frame and
 * offers it to the clients in list order. Only CAN buses can be opened, closed or sent on; serial
 * and unknown types get COMMBUS_NOTIMP.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using OzErrorsLib;
using OzCanDriverLib;
using System.IO.Ports;

namespace SelsaLin
{
    public class CommsBus
    {
        /// <summary>
        /// Starts at zero, so the first bus created gets id 0.
        /// </summary>
        private static int lastId;

        private int myId;
        private string myBusName;
        private OzCommTypes myBusType;
        private int myBusSpeed;
        private string myBusSettings;
        private List<CommsProtocol> myClients;
        private bool myIsOpen;
        private Queue<object> mySendQ;
        private Queue<object> myRcvQ;
        private System.Timers.Timer myTimer;
        /// <summary>
        /// Counts Read calls since a client last accepted a frame; Read acts on it at 200.
        /// </summary>
        private int myRxTimeout;

        private CanDriver myCan;
        private SerialPort mySer;

        /// <summary>
        /// The name is the serial port name for SERIAL_PORT and is later passed to the CAN driver's
        /// Init, so its meaning depends on the type. An unknown type leaves both drivers null,
        /// which makes MaxClientCount 0 and Open return COMMBUS_NOTIMP.
        /// </summary>
        public CommsBus(string name, SelsaLin.OzCommTypes type)
        {
            myBusName = name;
            myBusType = type;
            myClients = new List<CommsProtocol>();
            myRxTimeout = 0;

            if (type == OzCommTypes.SERIAL_PORT)
            {
                mySer = new SerialPort( name, 19200, Parity.None, 8, StopBits.One);
                myCan = null;
            }
            else if (type == OzCommTypes.VECTOR_CAN)
            {
                myCan = new VectorCanDriver("Lorrario PCC"); 
                mySer = null;
            }
            else if (type == OzCommTypes.SOFTING_CAN)
            {
                myCan = new SoftingCanDriver();
                mySer = null;
            }
            else if (type == OzCommTypes.PEAK_CAN)
            {
                myCan = new PeakCanDriver();
                mySer = null;
            }
            else
            {
                mySer = null;
                myCan = null;
            }

            if (myCan != null)
            {
                // Only CAN drivers are hooked up for receiving, so Read only ever sees CAN frames.
                myCan.DataReceived += myCan_DataReceived;
            }

            // Ids come from a static counter shared by all instances and only ever increase, so a
            // live bus keeps its id unique.
            myId = lastId++;

            myIsOpen = false;
            mySendQ = new Queue<object>(); 
            myRcvQ = new Queue<object>();
            // Created stopped; Send starts it and the tick stops it once the queue is empty.
            myTimer = new System.Timers.Timer(100);
            myTimer.Stop();
            // Elapsed runs on a thread-pool thread while Send and Read run on the caller's thread,
            // and frames arrive on the driver's thread, so both queues are locked.
            myTimer.Elapsed += myTimer_Elapsed;
        }

        /// <summary>
        /// Calls Close, which closes the CAN driver and stops the timer when the bus is collected.
        /// </summary>
        ~CommsBus()
        {
            Close();
        }

        public int Id  
        {
            get { return myId; }
        }

        public bool IsOpen
        {
            get { return myIsOpen; }
        }

        public string BusName
        {
            get { return myBusName; }
            set { myBusName = value; }
        }

        public SelsaLin.OzCommTypes BusType
        {
            get { return myBusType; }
        }

        public int BusSpeed
        {
            get { return myBusSpeed; }
            set { myBusSpeed = value; }
        }
        public string BusSettings
        {
            get { return myBusSettings; }
            set { myBusSettings = value; }
        }

        public List <CommsProtocol> Clients
        {
            get { return myClients; }
        }

        /// <summary>
        /// CAN buses report the driver's limit, a serial port allows one client and any other type
        /// allows none.
        /// </summary>
        public int MaxClientCount
        {
            get
            {
                if (myCan != null)
                    return myCan.MaxClients;
                else if (mySer != null)
                    return 1;
                
                return 0;
            }
        }

        /// <summary>
        /// BusSpeed is cast to OzCanBitRate, so it must hold a valid bit rate before this is
        /// called. IsOpen becomes true only when no error came back, and a serial bus stays closed.
        /// </summary>
        public Errors Open()
        {
            Errors errs = new Errors();

            System.GC.Collect();

            if (myCan != null)
            {
                OzCanErrors canErr = myCan.Init(myBusName, (OzCanBitRate)myBusSpeed);
                if (canErr.ErrorExists)
                {
                    errs = new Errors(OzErrors.COMMBUS_CANERR, canErr.ToString());
                }                
            }
            else
            {
                errs = new Errors(OzErrors.COMMBUS_NOTIMP, "");
            }

            if (!errs.ErrExists)
                myIsOpen = true;

            return errs;
        }

        public Errors Close()
        {
            Errors errs = new Errors();

            if (myCan != null)
            {
                myCan.Close();
                // IsOpen takes the driver's own state after closing rather than being forced to
                // false.
                myIsOpen = myCan.IsOpen;
            }
            else
            {
                errs = new Errors(OzErrors.COMMBUS_NOTIMP, "");
                myIsOpen = false;
            }

            // Clearing under the send lock keeps a running tick from sending a frame mid-clear;
            // queued frames are dropped, but received ones stay queued.
            lock (mySendQ)
            {
                myTimer.Stop();
                mySendQ.Clear();
            }
            return errs;
        }

        public Errors Send(OzProtocolMessage msg)
        {
            // Starts as COMMBUS_NOPROT, so this is what comes back when no client's Id matches the
            // message.
            Errors errs = new Errors(OzErrors.COMMBUS_NOPROT);

            foreach (CommsProtocol prot in Clients)
            {
                if (prot.Id == msg.ProtocolId)
                {
                    try
                    {                        
                        // A build error stops the search and is returned as-is; nothing is queued.
                        // A build that throws, such as on text that is not a number, is reported
                        // as COMMBUS_SENDFAIL.
                        if ((errs = prot.BuildMessage(ref msg)).ErrExists)
                            break;

                        // Only the protocol-specific payload is queued; the timer later casts it
                        // to CanDriverMessage, so for CAN buses it must be one. Only the CAN
                        // driver drains the queue, so other bus types report COMMBUS_NOTIMP.
                        if (myCan == null)
                            errs = new Errors(OzErrors.COMMBUS_NOTIMP, "Bus name: " + BusName);
                        else
                        {
                            lock (mySendQ)
                            {
                                mySendQ.Enqueue(msg.ProtocolMessage);
                                myTimer.Start();
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        errs = new Errors(OzErrors.COMMBUS_SENDFAIL, e.Message);
                    }
                    // Only the first matching client handles the message, whatever the outcome.
                    break;
                }
            }
            return errs;
        }

        /// <summary>
        /// Wraps a driver failure as COMMBUS_SENDERR with the driver's text, which makes the tick
        /// keep the frame queued.
        /// </summary>
        private Errors Send(CanDriverMessage canMsg)
        {
            if (myCan != null)
            {
                OzCanErrors err = myCan.Send(canMsg);
                if (err.ErrorExists)
                {
                    return new Errors(OzErrors.COMMBUS_SENDERR, err.ToString());
                }
                return new Errors();
            }
            else
            {
                return new Errors(OzErrors.COMMBUS_NOTIMP, "Bus name: " + BusName);
            }
        }

        /// <summary>
        /// Writes straight to the port without queueing; any exception from SerialPort reaches the
        /// caller.
        /// </summary>
        private Errors Send(string data)
        {
            mySer.Write(data);
            return new Errors();
        }

        private Errors Send(byte[] data, int length)
        {
            mySer.Write(data, 0, length);
            return new Errors();
        }

        public Errors Read(ref OzProtocolMessage msg)
        {
            Errors errs = new Errors();

            // Every call counts, even one that finds the queue empty. For example, 200 calls with
            // no accepted frame on a PEAK CAN bus close and re-initialise its driver; other CAN
            // types only reset the count, and non-CAN buses never reset it.
            myRxTimeout++;
            if (myRxTimeout >= 200)
            {
                if (myCan != null)
                {
                    if (this.BusType == OzCommTypes.PEAK_CAN)
                    {
                        myCan.Close();
                        myCan.Init(myBusName, (OzCanBitRate)myBusSpeed);
                    }
                    myRxTimeout = 0;
                }
            }

            // Polling callers get COMMBUS_MSGQ with msg set to null when nothing has arrived yet.
            if (myRcvQ.Count == 0)
            {
                msg = null;
                return new Errors(OzErrors.COMMBUS_MSGQ, "");
            }
            // A null msg, as left by an empty-queue call, gets a new message so the frame is kept.
            if (msg == null)
                msg = new OzProtocolMessage();
            try
            {
                // The dequeued payload replaces msg's ProtocolMessage before the clients are asked.
                lock (myRcvQ) msg.ProtocolMessage = myRcvQ.Dequeue();
            }
            catch
            {
                msg = null;
                return new Errors(OzErrors.COMMBUS_MSGQ, "");
            }

            // Unlike the other queue errors, msg is left in place here.
            if (msg.ProtocolMessage == null)
                return new Errors(OzErrors.COMMBUS_MSGQ, "");

            bool validMsg = false;

            // A client returning true claims the frame and resets the timeout count; a client may
            // change msg through the ref.
            for (int i = 0; i < this.Clients.Count; i++)
            {
                CommsProtocol prot = this.Clients[i];
                validMsg = prot.ProcessMessage(ref msg);
                if (validMsg)
                {
                    myRxTimeout = 0;
                    break;
                }
            }

            if (!validMsg)
            {
                // The cast assumes a CAN payload; the id goes in hex, so a frame with id 419 is
                // reported as 1A3.
                errs = new Errors(OzErrors.COMMBUS_NOPROT, ((CanDriverMessage)msg.ProtocolMessage).id.ToString("X"));
            }

            return errs;
        }

		/// <summary>
		/// Runs on the driver's thread and reads one frame per event; frames are dropped without
		/// error when Get fails or 1024 are already waiting.
		/// </summary>
		private void myCan_DataReceived(object sender, EventArgs e)
        {
			CanDriverMessage msg = new CanDriverMessage();
            OzCanErrors error;

            if ((error = myCan.Get(ref msg)).ErrorExists == false)
            {                
                if (this.myRcvQ.Count < 1024)
                {
                    lock (myRcvQ) myRcvQ.Enqueue(msg);
                }
            }
        }

        /// <summary>
        /// Sends at most one frame per tick, so five queued frames take about five ticks, roughly
        /// 500 ms.
        /// </summary>
        private void myTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (mySendQ)
            {
                if (mySendQ.Count > 0)
                {
                    if (myCan != null)
                    {
                        // A message leaves the queue only once the driver has taken it; after
                        // a driver error it is sent again on the next tick.
                        CanDriverMessage msg = (CanDriverMessage)mySendQ.Peek();
                        if (!Send(msg).ErrExists)
                            mySendQ.Dequeue();
                    }
                }

                // Stopping inside the lock keeps this from racing the Start that Send performs
                // under the same lock.
                if (mySendQ.Count == 0)
                    myTimer.Stop();
            }
        }

        /// <summary>
        /// A CAN bus gives the driver's version and three indented detail lines, a serial bus gives
        /// its port name, and any other bus returns null.
        /// </summary>
        public string About()
        {
            string ver = null;
            string line1 = null;
            string line2 = null;
            string line3 = null;
            string about = null;
            if (myCan != null)
            {
            	myCan.About(ref ver, ref line1, ref line2, ref line3);
                about = "\t" + ver + Environment.NewLine;
                about = about + "\t\t\t" + line1 + Environment.NewLine;
                about = about + "\t\t\t" + line2 + Environment.NewLine;
                about = about + "\t\t\t" + line3;
            }
            else if (mySer != null)                
            {
                about = "PC Serial Port:\t" + mySer.PortName;
            }
            return about;
        }
    }
}
