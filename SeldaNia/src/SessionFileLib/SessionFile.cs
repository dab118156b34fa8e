/*
 * Plain structs grouping the window, communication, configuration and dashboard settings kept in a
 * session file.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using EnumExtensions;
using OzParameterLib;
using SelsaLin;

namespace SessionFileLib
{
    /// <summary>
    /// Window size and location saved within a session file.
    /// </summary>
    public struct WindowSetup
    {
        public WSize Size;
        public WPoint Location;
    }

    /// <summary>
    /// Being a struct, a default CommsSetup has both selections at zero and a null busses list.
    /// </summary>
    public struct CommsSetup
    {
        public int selBus;
        public int selProtocol;
        public List<CommsBus> busses;
    }

    public struct ConfigSetup
    {
        public string configFile;
        public uint password;
        public List<OzParamConfig> parms;
    }

    /// <summary>
    /// All four lists stay null until assigned.
    /// </summary>
    public struct DashboardSetup
    {
        public List<OzParamFault> faults;
        public List<OzParamMonitor> monitors;
        public List<OzParamControl> controls;
        public List<OzParamConfig> versions;
    }
}
