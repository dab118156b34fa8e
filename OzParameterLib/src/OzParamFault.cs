/*
 * Fault parameter that adds only a fault status to the base parameter, starting at NONE.
 */
namespace OzParameterLib
{
    public class OzParamFault : OzParameter
    {
        private OzParamFaultStatus myStatus;

        public OzParamFault(int pId) : base(pId)
        {
            Status = OzParamFaultStatus.NONE;
        }

        public OzParamFaultStatus Status
        {
            get { return myStatus; }
            set { myStatus = value; }
        }
    }
}
