/*
 * Supplies drivers for two CAN adapter families whose vendor library the program lacks. Every call
 * that would reach the device returns an error naming the vendor, and Reset and Close do nothing.
 * The two concrete classes differ only in the vendor name they pass to the shared constructor.
 */
using System.ComponentModel;

namespace OzCanDriverLib
{
    /// <summary>
    /// A CAN adapter family whose vendor library is not part of this program: it finds no device,
    /// and every call reports the device as missing.
    /// </summary>
    public abstract class AbsentVendorCanDriver : CanDriver
    {
        /// <summary>
        /// Set once by the constructor; it starts each error text, for example "PEAK CAN library is
        /// not installed."
        /// </summary>
        private string myVendor;

        protected AbsentVendorCanDriver(string vendor)
        {
            myVendor = vendor;
            // Sets the inherited bgSend field to a fresh BackgroundWorker; nothing in this class
            // uses it afterwards.
            bgSend = new BackgroundWorker();
        }

        public override void Reset()
        {
        }

        public override void Close()
        {
        }

        /// <summary>
        /// Sending reports SEND_FAILED, where Init and About report DEV_MISSING; no frame is sent.
        /// </summary>
        public override OzCanErrors SendNow(CanDriverMessage canMsg)
        {
            return new OzCanErrors(OzCanErrTypes.SEND_FAILED, myVendor + " CAN library is not installed.");
        }

        public override OzCanErrors Init(string chName, OzCanBitRate bitRate)
        {
            return new OzCanErrors(OzCanErrTypes.DEV_MISSING, myVendor + " CAN library is not installed.");
        }

        public override OzCanErrors About(ref string serNum, ref string swVerS, ref string fwVerS, ref string hwVerS)
        {
            return new OzCanErrors(OzCanErrTypes.DEV_MISSING, myVendor + " CAN library is not installed.");
        }
    }

    public class SoftingCanDriver : AbsentVendorCanDriver
    {
        public SoftingCanDriver() : base("Softing")
        {
        }
    }

    public class PeakCanDriver : AbsentVendorCanDriver
    {
        public PeakCanDriver() : base("PEAK")
        {
        }
    }
}
