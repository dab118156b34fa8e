namespace SeldaNia.Classes
{
    using System;
    using System.Collections.Generic;
    using System.Timers;
    using System.Threading;
    using System.Windows.Forms;

    using SelsaLin;
    using OzErrorsLib;
    using EnumExtensions;
    
    /// <summary>
    /// This object abstracts the specifics for what busses are open and
    /// the interactions with those busses with the rest of the app.
    /// </summary>
    public class CommsStack
    {
        /// <summary>
        /// Event functions are delegates. We create a new delegate to serve as the event.
        /// </summary>
        public delegate void EventHandler(Object sender, EventArgs e);
         
        #region Private Variables
            private List<CommsBus> myBusses;
            private System.Timers.Timer myRxTimer;
        #endregion
       

        /// <summary>
        /// Public constructor
        /// </summary>
        public CommsStack()
        {
            myBusses = new List<CommsBus>();
            // The 100 ms interval is also the per-tick time budget in ProcessBus. The timer starts
            // stopped and runs only after OpenBus.
            myRxTimer = new System.Timers.Timer(100);
            myRxTimer.Stop();
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so Process and
            // DataReceived handlers run off the UI thread. Handlers that touch controls must
            // marshal to it.
            myRxTimer.Elapsed += new ElapsedEventHandler(myRxTimer_Elapsed);
       }


        /// <summary>
        /// Destructor
        /// </summary>
        ~CommsStack()
        {
            Dispose();
        }

        /// <summary>
        /// Public dispose
        /// </summary>
       public void Dispose()
        {
            // CloseAllBusses stops the timer first and accepts a null list, so Dispose can run
            // more than once. After Dispose, the other members iterate myBusses without a null
            // check.
            CloseAllBusses();
            myRxTimer.Stop();
            if (myBusses != null)
                myBusses.Clear();
            myBusses = null;

        }

        /// <summary>
        /// At specified intervals, all busses are processed
        /// </summary>
        /// <param name="sender">Object triggering the event</param>
        /// <param name="e">Event args</param>
        void myRxTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Process();   
        }



        /// <summary>
        /// Event. When data is received by a bus, this event fires.
        /// </summary>
        public event EventHandler DataReceived;

        /// <summary>
        /// Event. When communications status is changed
        /// </summary>
        public event EventHandler StatusChanged;

        #region Busses

        /// <summary>
        /// Adds a bus if that bus is not already in the default busses. If it is already
        /// in the list of default busses, it just updates the settings. This way, some
        /// configurations can have predefined clients/targets.
        /// </summary>
        /// <param name="bus">New bus to add if not already there</param>
        /// <returns>Error status</returns>
        // Connect workers of several targets run at once; adding and opening go one at a time.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public Errors AddBus(ref CommsBus bus)
        {
            bool found = false;

            //---Look for existing bus ------------------
            foreach (CommsBus it in myBusses)
            {
                // Bus names are the identity of a bus in this stack.
                if (it.BusName == bus.BusName)
                {
                    it.BusSettings = bus.BusSettings;
                    it.BusSpeed = bus.BusSpeed;
                    // Clients are merged by Id. Existing protocols are kept, and only unseen Ids
                    // from the new bus are appended.
                    foreach (CommsProtocol prot in bus.Clients)
                    {
                        bool foundIt = false;
                        foreach (CommsProtocol myProt in it.Clients)
                            if (myProt.Id == prot.Id)
                                foundIt = true;
                        if (!foundIt)
                            it.Clients.Add(prot);
                    }
                    // The caller's reference now points at the stored bus, so later changes affect
                    // the registered one. The merge is already applied when SESSION_DUPLICATE is
                    // returned.
                    bus = it;
                    found = true;
                    return new Errors(OzErrors.SESSION_DUPLICATE, bus.BusName);

                }
            }

    
            if (!found)
                myBusses.Add(bus);

            return new Errors();
        }
        #endregion

    
        #region Protocols
         /// <summary>
        /// Binds a protocol to a particular bus...
        /// </summary>
        /// <param name="protocol"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public Errors AddProtocol(ref CommsProtocol protocol)
        {
            CommsBus bus = null;
            Errors retStatus = new Errors();

            //---Find the bus ------------------------
            foreach (CommsBus it in myBusses)
            {
                // AddBus keeps names unique, so at most one bus matches.
                if (it.BusName == protocol.CommsBusName)
                {
                    bus = it;
                }
            }
            if (bus == null)
                return new Errors(OzErrors.BUS_NOT_DEFINED, "");

            //---Make sure we can still add it----------
            if (bus.Clients.Count >= bus.MaxClientCount)
            {
                // Capacity is checked before the duplicate search, so a full bus reports BUS_FULL
                // even for a protocol it already holds.
                return new Errors(OzErrors.BUS_FULL, "Can not add " +protocol.ProtocolType.ToDescription());
            }

            //---See if the protocol exists... ----------
            foreach (CommsProtocol p in bus.Clients)
            {
                //---Use the ID from the file. Replace the new one with what exists---
                if (p.ProtocolType == protocol.ProtocolType && p.TargetId == protocol.TargetId)
                {
                    protocol = p;
                    // A protocol matches on type and target, not on Id. The caller gets the stored
                    // protocol back, and its Id is reported.
                    return new Errors(OzErrors.PROTOCOL_ALREADY_CONFIGURED, "Id: " + p.Id.ToString());
                }
            }

            bus.Clients.Add(protocol);
            return retStatus;
        }
        #endregion


        #region Opens/Closes

        /// <summary>
        /// Public interface to open all busses. Typically called by the 
        /// MainForm when clicking Connect
        /// </summary>
        /// <returns>Errors array for each bus in the stack</returns>
        public Errors[] OpenAllBusses()
        {
            // There is one entry per bus, in the same order as myBusses. This method does not
            // start the receive timer.
            Errors[] eStack = new Errors[myBusses.Count];

            clsGlobal.g_DebugLog.WriteLine("Opening all busses");
            for(int i = 0; i < myBusses.Count; i ++)
            {
                eStack[i] =myBusses[i].Open();
            }
            return eStack;

        }

        /// <summary>
        /// Public interface to open a specific bus
        /// </summary>
        /// <param name="busName">Name of bus to open</param>
        /// <returns>Error structure</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public Errors OpenBus(string busName)
        {
            Errors retStatus = new Errors();
            foreach (CommsBus it in myBusses)
            {
                if (it.BusName == busName)
                {
                    if (it.IsOpen)
                    {
                        retStatus = new Errors(OzErrors.SESSION_DUPLICATE, busName + " already open.");
                        break;
                    }
                    retStatus = it.Open();
                    if (retStatus.ErrExists)
                         return retStatus;
                    clsGlobal.g_DebugLog.WriteLine(it.BusName + " opened.");
                    clsGlobal.g_DebugLog.WriteLine(it.About());
                    break;
                }
            }
            // One timer polls every open bus, not just the one opened here.
            myRxTimer.Start();
            return new Errors();
        }


        /// <summary>
        /// Closes all busses
        /// </summary>
        /// <returns>Errors array for each bus</returns>
        public Errors[] CloseAllBusses()
        {
            // Stopping first prevents a new poll from starting while busses close. An Elapsed
            // callback already running is not waited for.
            myRxTimer.Stop();
            if (myBusses == null)
                return new Errors[0];
            clsGlobal.g_DebugLog.WriteLine("Closing all busses");
            Errors[] eStack = new Errors[myBusses.Count];
            for (int i = 0; i < myBusses.Count; i++)
            {
                // Busses that are already closed get an empty Errors, so indices still line up
                // with myBusses.
                if(myBusses[i].IsOpen)
                    eStack[i] = myBusses[i].Close();
                else 
                    eStack[i] = new Errors();
            }
            return eStack;
        }


        /// <summary>
        /// Closes a specific bus
        /// </summary>
        /// <param name="busName">Bus to close</param>
        /// <returns>Error stack</returns>
        public Errors CloseBus(string busName)
        {
            clsGlobal.g_DebugLog.WriteLine("Closing " + busName);
            // Polling stops while the bus closes and starts again below if another bus is open.
            myRxTimer.Stop();

            Errors retStatus = new Errors();
            foreach (CommsBus it in myBusses)
            {
                if (it.BusName == busName)
                {
                    if (it.IsOpen)
                    {
                        retStatus = it.Close();
                    }
                    if (retStatus.ErrExists)
                        return retStatus;
                }
            }
            foreach (CommsBus it in myBusses)
                if (it.IsOpen)
                    myRxTimer.Start();
            return retStatus;
        }

        /// <summary>
        /// Closes the regitration of a particular device.
        /// </summary>
        /// <param name="comms">User control used to find the device ID</param>
        /// <returns>Error stack</returns>
        public Errors CloseTarget(UCComms comms)
        {
            Errors retStatus = new Errors();
            // The stored bus and protocol are found by name and Id, not by reference.
            CommsBus thisBus = comms.GetBus(comms.SelectedBusIndex);

            foreach (CommsBus it in myBusses)
            {
                if (it.BusName == thisBus.BusName)
                {
                    foreach (CommsProtocol protocol in it.Clients)
                    {
                        if (protocol.Id == thisBus.Clients[comms.SelProtocolIndex].Id)
                        {
                            it.Clients.Remove(protocol);
                            // The break is required. Continuing to enumerate a List after Remove
                            // throws InvalidOperationException.
                            break;
                        }
                    }
                    // Removing the last client closes the bus; the other open busses are still
                    // polled.
                    if (it.Clients.Count == 0)
                        retStatus = CloseBus(it.BusName);
                }
            }

            return retStatus;
        }
        #endregion


        #region Send and Receive

        /// <summary>
        /// Sends a message via whatever bus links a registered protocol to the
        /// bus the protocol is attached to.
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public Errors Send(OzProtocolMessage msg)
        {
            // This status stays in place unless some bus has a protocol with this Id.
            Errors retStatus = new Errors(OzErrors.PROTOCOL_ID_UNKNOWN, "Id: " + msg.ProtocolId.ToString());

            if (clsGlobal.g_MainForm.GetConnectionStatus() != OzCommmsStatus.CONNECTED)
            {
                retStatus = new Errors(OzErrors.BUS_NOT_DEFINED, "Not connected.");
            }

            foreach (CommsBus it in myBusses)
            {
                foreach (CommsProtocol protocol in it.Clients)
                {
                    if (protocol.Id == msg.ProtocolId)
                    {
                        retStatus = it.Send(msg);
                        // This exits only the inner loop. If the same Id is on two busses, both
                        // send and the last result is returned.
                        break;
                    }
                }
            }
            return retStatus;

        }


        /// <summary>
        /// Process all messages
        /// </summary>
        public void Process()
        {
            // A tick that overlaps a slow one, or comes while a bus is added or opened (those
            // methods lock this stack), is skipped; the next tick reads the busses.
            if (!Monitor.TryEnter(this))
                return;
            try
            {
                for(int i = 0; i < myBusses.Count; i ++)                  
                {
                    ProcessBus(myBusses[i]);
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// READ all the buffers on all open busses. When the read command call reutrns 
        /// a status < 0, we just return. These are buffered comms devices... the data
        /// will still be there when we come back to this. After 0, we read again assuming
        /// that more data may have come in.
        /// </summary>
        /// <param name="bus">Currently open bus to process</param>
        private void ProcessBus(CommsBus bus)
        {
            Errors retStatus = new Errors();
            OzProtocolMessage msg;
            System.DateTime tStart = System.DateTime.Now;

            if(bus.IsOpen)
            {
                // A cap of 20 reads per bus per tick keeps one busy bus from starving the others.
                int maxMessages = 20;                       // Some limit
                while ((!retStatus.ErrExists) && maxMessages-- > 0)
                {
                    // A fresh message per read keeps data from a previous read out of this one.
                    msg = new OzProtocolMessage();              // Allocate a new message to clear the data
                    retStatus = bus.Read(ref msg);              // Read the data

                    //---Dont allow the loop to block in high speed burst transfers----
                    if (retStatus.ErrExists)
                    {
                        // These three statuses are cleared and reading continues, so a quiet bus
                        // is still read up to 20 times per tick. Any other error is logged and
                        // ends this bus's turn.
                        if(retStatus.Id != OzErrors.RX_NO_DATA && retStatus.Id != OzErrors.RX_NO_COMPLETE_MESSAGE
                            && retStatus.Id != OzErrors.PROTOCOL_ID_UNKNOWN)
                        {
                            clsGlobal.g_DebugLog.WriteLine(retStatus.ToString());
                            return;
                        }
                        retStatus = new Errors();           // Reset, because not a "real" error
                    }
                    else
                    {
                        if (DataReceived != null)
                        {
                            DataReceived(this, new MessageEventArgs(null, msg));   // Got some, send an event
                            // The budget is checked only after a message is delivered. For
                            // example, with the 100 ms interval and handlers taking 60 ms each,
                            // the loop returns after the second message and the rest waits for the
                            // next tick.
                            TimeSpan tDelta = System.DateTime.Now.Subtract(tStart);
                            if (tDelta.TotalMilliseconds > myRxTimer.Interval)
                                return;
                        }
                        else
                        {
                            // With no subscriber, each message that is read is dropped after this
                            // log line.
                            clsGlobal.g_DebugLog.WriteLine("Comm Stack Event Handler not configured.");
                        }
                    }
                }
            }       
        }

        #endregion

    }

}
