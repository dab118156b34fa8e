/*
 * Reads and writes a session file, an XML document whose TARGETS root holds one TARGET per
 * TargetDescriptor. Each TARGET has NAME, PRODUCT_ID and COMMS, DASHBOARD, CONFIG and MON_WINDOWS
 * sections. Open parses every TARGET and passes each section's node list to a private Load helper,
 * which resets that part of the descriptor before filling it. Save walks the descriptors and calls
 * the matching Save helper for each section in the same order. GetBusSettings reads the file again
 * but looks only at BUS entries under COMMS. Parse and XML exceptions come back as Errors values
 * rather than being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using OzErrorsLib;
using OzParameterLib;
using SelsaLin;

namespace SessionFileLib
{
    public static class SessionFileHandler
    {
        /// <summary>
        /// Shared counter for the ids of loaded faults, monitors and controls. Each one takes the
        /// current value and bumps it, and nothing here resets it, so a second Open continues where
        /// the first stopped. For example, starting from 0, after 3 faults and 2 monitors the next
        /// control gets id 5.
        /// </summary>
        private static int nextpId;

        /// <summary>
        /// Returns the directory of an existing file, or null when fileName does not name an
        /// existing file. A directory path also yields null, since File.Exists is false for it.
        /// </summary>
        public static string GetPath(string fileName)
        {
            string home = null;

            if (File.Exists(fileName)) {
                FileInfo fi = new FileInfo(fileName);

                home = fi.DirectoryName;
            }

            return home;
        }

        /// <summary>
        /// Rebuilds one TargetDescriptor per TARGET element. The ref list is replaced up front, so
        /// the caller's previous list is dropped even when loading fails. A target is added only
        /// when every load step for it returned no error. Loading stops at the first target that
        /// fails, and its Errors are returned. If there are no TARGET elements, the result is an
        /// empty list with no error.
        /// </summary>
        public static Errors Open(string fileName, ref List<TargetDescriptor> targets)
        {
            Errors errs = new Errors();

            if (!File.Exists(fileName))
                return new Errors(OzErrors.ERR_FILE_NOT_FOUND, fileName + " does not exist."); 

            targets = new List<TargetDescriptor>();

            try {
                XmlDocument doc = new XmlDocument();
                doc.Load(fileName);

                // GetElementsByTagName searches all descendants, so TARGET elements are found at
                // any depth, in document order.
                XmlNodeList tl = doc.GetElementsByTagName("TARGET");
                foreach (XmlNode n in tl) {
                    TargetDescriptor target = new TargetDescriptor();

                    XmlElement t = (XmlElement)n;

                    // Takes the first NAME descendant of the TARGET. Save writes the target's NAME
                    // before COMMS, whose BUS elements also have NAME children, so for files
                    // written by Save this is the target's own name. A missing NAME or a
                    // non-numeric PRODUCT_ID throws and lands in the catch below.
                    target.TargetName = t.GetElementsByTagName("NAME")[0].InnerText;
                    target.productId.Id = (OzProductIdsEnum)int.Parse(t.GetElementsByTagName("PRODUCT_ID")[0].InnerText);

                    // Sections load in a fixed chain, each only when the previous step returned no
                    // error. LoadCommsData, LoadDashData and LoadMonData return their Errors
                    // unchanged, so only config loading, including the retry below, can keep a
                    // target out of the list.
                    errs = LoadCommsData(ref target, t.GetElementsByTagName("COMMS"));
                    if (!errs.ErrExists) {
                        errs = LoadDashData(ref target, t.GetElementsByTagName("DASHBOARD"));
                        if (!errs.ErrExists) {
                            errs = LoadCfgData(ref target, t.GetElementsByTagName("CONFIG"));

                            // If the config file location isn't in the working directory,
                            // maybe it was moved to the session file's directory.  Check
                            // again.
                            if (!string.IsNullOrEmpty(target.ConfigSettings.configFile) && !File.Exists(target.ConfigSettings.configFile)) {
                                // Keeps only the file name and joins it to the session file's
                                // directory. For example, a stored configFile of old/params.cfg
                                // with the session file in proj becomes proj/params.cfg. The new
                                // path stays in ConfigSettings even if no file exists there.
                                FileInfo fi = new FileInfo(target.ConfigSettings.configFile);

                                target.ConfigSettings.configFile = Path.Combine(GetPath(fileName), fi.Name);

                                // The config is read again only when the relocated file exists.
                                // That result replaces whatever LoadCfgData returned for the
                                // original path; otherwise the earlier result stands.
                                if (File.Exists(target.ConfigSettings.configFile)) {
                                    errs = ConfigFileHandler.Read(target.ConfigSettings.configFile, ref target.ConfigSettings.parms);
                                }
                            }

                            if (!errs.ErrExists) {
                                errs = LoadMonData(ref target, t.GetElementsByTagName("MON_WINDOWS"));
                                if (!errs.ErrExists)
                                    targets.Add(target);
                            }
                        }
                    }

                    // Stops at the first failing target; targets added before it stay in the list.
                    if (errs.ErrExists)
                        break;
                }
            }
            catch (Exception e) {
                // Any exception is reported as a corrupted session, whether from a missing
                // element, a number that fails to parse or malformed XML. Targets added before the
                // exception remain in the list.
                errs = new Errors(OzErrors.ERR_SESSIONFILE_CORRUPTED, e.Message);
            }

            return errs;
        }

        /// <summary>
        /// Writes all targets to fileName as one TARGETS document, replacing any existing file.
        /// Failures while opening or writing are returned as ERR_CANNOT_OPEN_SESSIONFILE rather
        /// than thrown.
        /// </summary>
        public static Errors Save(string fileName, List<TargetDescriptor> targets)
        {
            Errors errs = new Errors();

            XmlTextWriter writer = null;
            try {
                // A null encoding makes XmlTextWriter write UTF-8 and leave the encoding attribute
                // out of the declaration.
                writer = new XmlTextWriter(fileName, null);
                writer.Formatting = Formatting.Indented;

                writer.WriteStartDocument();

                // Open ignores this timestamp comment, since it only looks up elements by tag
                // name.
                writer.WriteComment("Created: " + DateTime.Now.ToString());

                writer.WriteStartElement("TARGETS");

                foreach (TargetDescriptor target in targets) {
                    writer.WriteStartElement("TARGET");
                    writer.WriteElementString("NAME", target.TargetName);
                    writer.WriteElementString("PRODUCT_ID", ((int)target.productId.Id).ToString());

                    // Sections are written in the order Open loads them, although Open finds each
                    // one by tag name and does not depend on that order.
                    SaveCommsData(target, ref writer);
                    SaveDashData(target, ref writer);
                    SaveConfigData(target, ref writer);
                    SaveMonData(target, ref writer);

                    writer.WriteEndElement();
                }

                writer.WriteEndElement();

                writer.WriteEndDocument();
            }
            catch (Exception e) {
                errs = new Errors(OzErrors.ERR_CANNOT_OPEN_SESSIONFILE, e.Message);
            }

            // Flushing and closing after the catch releases the file on failure too; whatever was
            // written before the exception stays in the file.
            if (writer != null) {
                writer.Flush();
                writer.Close();
            }

            return errs;
        }

        /// <summary>
        /// Scans the session file for a BUS element whose TYPE equals busType and copies it into
        /// the ref bus. When nothing matches, the ref bus is left as the caller passed it, and the
        /// returned Errors is still empty.
        /// </summary>
        public static Errors GetBusSettings(string fileName, OzCommTypes busType, ref CommsBus bus)
        {
            Errors errs = new Errors();

            if (!File.Exists(fileName))
                return new Errors(OzErrors.ERR_FILE_NOT_FOUND, fileName + " does not exist.");

            try {
                XmlDocument doc = new XmlDocument();
                doc.Load(fileName);

                // Targets are searched in document order, and the first BUS with a matching type
                // wins even if a later target also has one.
                XmlNodeList tl = doc.GetElementsByTagName("TARGET");
                foreach (XmlNode n in tl) {
                    XmlElement t = (XmlElement)n;

                    XmlNodeList nl = t.GetElementsByTagName("COMMS");
                    if (nl != null) {
                        // Only the first COMMS element of each target is searched.
                        foreach (XmlNode c in nl[0].ChildNodes) {
                            if (c.LocalName == "SEL_BUS") {
                                int sb = int.Parse(c.InnerText);
                            }

                            if (c.LocalName == "SEL_PROTOCOL") {
                                int sp = int.Parse(c.InnerText);
                            }

                            // The whole BUS is parsed before its type is compared, because TYPE
                            // can appear among the other children in any position.
                            if (c.LocalName == "BUS") {
                                OzCommTypes type = OzCommTypes.NONE_AVAILABLE;
                                // tmpBus only collects values. The result is rebuilt below with
                                // the type that was read, since CommsBus takes its type in the
                                // constructor.
                                CommsBus tmpBus = new CommsBus("tmp", type);

                                foreach (XmlNode d in c.ChildNodes) {
                                    if (d.LocalName == "TYPE") {
                                        type = (OzCommTypes)int.Parse(d.InnerText);
                                        if (type != busType)
                                            continue;
                                    }

                                    if (d.LocalName == "NAME") {
                                        tmpBus.BusName = d.InnerText;
                                    }

                                    if (d.LocalName == "SPEED") {
                                        tmpBus.BusSpeed = int.Parse(d.InnerText);
                                    }

                                    if (d.LocalName == "SETTINGS") {
                                        tmpBus.BusSettings = d.InnerText;
                                    }

                                    if (d.LocalName == "PROTOCOL") {
                                        CommsProtocol cp = null;

                                        // Source and target ids stay 0 when SOURCEID or TARGETID
                                        // is absent.
                                        int ta = 0, sa = 0;

                                        foreach (XmlNode e in d.ChildNodes) {
                                            if (e.LocalName == "TYPE") {
                                                cp = CommsProtocol.GetType((OzProtocolTypes)int.Parse(e.InnerText));
                                            }

                                            if (e.LocalName == "TARGETID") {
                                                ta = int.Parse(e.InnerText);
                                            }

                                            if (e.LocalName == "SOURCEID") {
                                                sa = int.Parse(e.InnerText);
                                            }

                                            if (e.LocalName == "FILE") {
                                                cp.FileName = e.InnerText;
                                            }
                                        }

                                        // Init runs after all PROTOCOL children are read, so the
                                        // ids apply whatever order they appear in.
                                        cp.Init(sa, ta, null);

                                        tmpBus.Clients.Add(cp);
                                    }
                                }

                                // Copies name, settings, speed and protocol clients into a bus
                                // built with the parsed type. A BUS with no TYPE child keeps
                                // NONE_AVAILABLE.
                                CommsBus found = new CommsBus(tmpBus.BusName, type);
                                found.BusSettings = tmpBus.BusSettings;
                                found.BusSpeed = tmpBus.BusSpeed;

                                foreach (CommsProtocol cp in tmpBus.Clients) {
                                    found.Clients.Add(cp);
                                }

                                // Returning here leaves the remaining BUS elements and targets
                                // unread, and errs is still empty.
                                if (found.BusType == busType) {
                                    bus = found;
                                    return errs;
                                }
                            }
                        }
                    }

                    if (errs.ErrExists)
                        break;
                }
            }
            catch (Exception e) {
                errs = new Errors(OzErrors.ERR_SESSIONFILE_CORRUPTED, e.Message);
            }

            return errs;
        }

        /// <summary>
        /// Applies the X, Y, H and W children of a WINDOW element to win. An absent child keeps the
        /// default the caller set beforehand, and children with other names are ignored. X and Y
        /// each build a new WPoint that keeps the other coordinate, so their order does not matter.
        /// </summary>
        private static void LoadWindowData(ref WindowSetup win, XmlNodeList desc)
        {
            foreach (XmlNode n in desc) {
                if (n.LocalName == "X")
                    win.Location = new WPoint(int.Parse(n.InnerText), win.Location.Y);
                if (n.LocalName == "Y")
                    win.Location = new WPoint(win.Location.X, int.Parse(n.InnerText));
                if (n.LocalName == "H")
                    win.Size.Height = int.Parse(n.InnerText);
                if (n.LocalName == "W")
                    win.Size.Width = int.Parse(n.InnerText);
            }
        }

        /// <summary>
        /// Writes the same four child names that LoadWindowData reads back, so a reload restores
        /// the saved location and size.
        /// </summary>
        private static void SaveWindowData(WindowSetup win, ref XmlTextWriter writer)
        {
            writer.WriteStartElement("WINDOW");
            writer.WriteElementString("X", win.Location.X.ToString());
            writer.WriteElementString("Y", win.Location.Y.ToString());
            writer.WriteElementString("H", win.Size.Height.ToString());
            writer.WriteElementString("W", win.Size.Width.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Before reading, resets the comms window to location (-1,-1) and size (-1,-1), selects
        /// bus and protocol 0 and empties the bus list, so nothing from an earlier load survives.
        /// It then reads only the first COMMS element, adding one CommsBus per BUS child in file
        /// order. It reports no errors itself; parse failures throw up to Open.
        /// </summary>
        private static Errors LoadCommsData(ref TargetDescriptor target, XmlNodeList comms)
        {
            Errors errs = new Errors();

            target.comms.Location = new WPoint(-1, -1);
            target.comms.Size     = new WSize(-1, -1);
            target.CommsSettings  = new CommsSetup();

            target.CommsSettings.selBus      = 0;
            target.CommsSettings.selProtocol = 0;
            target.CommsSettings.busses = new List<CommsBus>();

            if (comms != null) {
                foreach (XmlNode n in comms[0].ChildNodes) {
                    if (n.LocalName == "WINDOW")
                        LoadWindowData(ref target.comms, n.ChildNodes);

                    if (n.LocalName == "SEL_BUS")
                        target.CommsSettings.selBus = int.Parse(n.InnerText);
    
                    if (n.LocalName == "SEL_PROTOCOL")
                        target.CommsSettings.selProtocol = int.Parse(n.InnerText);

                    if (n.LocalName == "BUS") {
                        CommsBus bus = null;

                        // bus starts null, and LoadCommsBusData replaces it with a newly built
                        // instance.
                        LoadCommsBusData(ref bus, n.ChildNodes);

                        target.CommsSettings.busses.Add(bus);
                    }
                }
            }

            return errs;
        }

        /// <summary>
        /// Builds one CommsBus from a BUS element's children. TYPE can appear anywhere among them,
        /// so values are gathered in tmpBus and copied into a bus created afterwards with the final
        /// type. A BUS with no TYPE gets NONE_AVAILABLE. One protocol is created per PROTOCOL
        /// child, with ids defaulting to 0, and Init is called once all its children have been
        /// read.
        /// </summary>
        private static Errors LoadCommsBusData(ref CommsBus bus, XmlNodeList desc)
        {
            Errors errs = new Errors();

            OzCommTypes type = OzCommTypes.NONE_AVAILABLE;

            CommsBus tmpBus = new CommsBus("tmp", type);

            foreach (XmlNode n in desc) {
                if (n.LocalName == "NAME") {
                    tmpBus.BusName = n.InnerText;
                }

                if (n.LocalName == "TYPE") {
                    type = (OzCommTypes)int.Parse(n.InnerText);
                }

                if (n.LocalName == "SPEED") {
                    tmpBus.BusSpeed = int.Parse(n.InnerText);
                }

                if (n.LocalName == "SETTINGS") {
                    tmpBus.BusSettings = n.InnerText;
                }

                if (n.LocalName == "PROTOCOL") {
                    CommsProtocol cp = null;

                    int ta = 0, sa = 0;

                    foreach (XmlNode c in n.ChildNodes) {
                        if (c.LocalName == "TYPE") {
                            cp = CommsProtocol.GetType((OzProtocolTypes)int.Parse(c.InnerText));
                        }

                        if (c.LocalName == "TARGETID") {
                            ta = int.Parse(c.InnerText);
                        }

                        if (c.LocalName == "SOURCEID") {
                            sa = int.Parse(c.InnerText);
                        }

                        if (c.LocalName == "FILE") {
                            cp.FileName = c.InnerText;
                        }
                    }

                    cp.Init(sa, ta, null);

                    tmpBus.Clients.Add(cp);
                }
            }

            bus = new CommsBus(tmpBus.BusName, type);
            bus.BusSettings = tmpBus.BusSettings;
            bus.BusSpeed = tmpBus.BusSpeed;

            foreach (CommsProtocol cp in tmpBus.Clients) {
                bus.Clients.Add(cp);
            }

            return errs;
        }

        /// <summary>
        /// Starts the dashboard window at (0,0) with a default size and all four parameter lists
        /// empty, then fills them from the first DASHBOARD element. The Count check means a target
        /// with no DASHBOARD keeps the empty lists.
        /// </summary>
        private static Errors LoadDashData(ref TargetDescriptor target, XmlNodeList dash)
        {
            Errors errs = new Errors();

            target.dash.Location = new WPoint(0, 0);
            target.dash.Size = new WSize();

            target.DashboardSettings.faults = new List<OzParamFault>();
            target.DashboardSettings.monitors = new List<OzParamMonitor>();
            target.DashboardSettings.controls = new List<OzParamControl>();
            target.DashboardSettings.versions = new List<OzParamConfig>();

            if (dash != null && dash.Count > 0) {
                // Sections may repeat; each FAULTS, MONITORS, CONTROLS or VERSIONS element appends
                // to the same list rather than replacing it.
                foreach (XmlNode n in dash[0].ChildNodes) {
                    if (n.LocalName == "WINDOW")
                        LoadWindowData(ref target.dash, n.ChildNodes);

                    if (n.LocalName == "FAULTS") {
                        LoadDashFaultData(ref target.DashboardSettings.faults, n.ChildNodes);  
                    }

                    if (n.LocalName == "MONITORS") {
                        LoadDashMonData(ref target.DashboardSettings.monitors, n.ChildNodes);
                    }

                    if (n.LocalName == "CONTROLS") {
                        LoadDashCtrlData(ref target.DashboardSettings.controls, n.ChildNodes);
                    }

                    if (n.LocalName == "VERSIONS") {
                        LoadDashVersionData(ref target.DashboardSettings.versions, n.ChildNodes);
                    }
                }
            }

            return errs;
        }

        /// <summary>
        /// Adds one fault per FAULT child with a fresh id from nextpId. TYPE, NAME and MESSAGE_ID
        /// are each optional and keep the fault's defaults when missing, and children with other
        /// names are skipped.
        /// </summary>
        private static void LoadDashFaultData(ref List<OzParamFault> faults, XmlNodeList desc)
        {
            foreach (XmlNode n in desc) {
                if (n.LocalName == "FAULT") {
                    OzParamFault fault = new OzParamFault(nextpId++); // N.B. try to maintian unique ids so that
                                                                      // we don't have problems with events.

                    foreach (XmlNode d in n.ChildNodes) {
                        if (d.LocalName == "TYPE") {
                            fault.Type = (OzParameterTypes)int.Parse(d.InnerText);
                        }

                        if (d.LocalName == "NAME") {
                            fault.Name = d.InnerText;
                        }

                        if (d.LocalName == "MESSAGE_ID") {
                            fault.MessageId = int.Parse(d.InnerText);
                        }
                    }

                    faults.Add(fault);
                }
            }
        }

        /// <summary>
        /// Adds one monitor per MONITOR child with a fresh id from nextpId. MAX_VALUE is parsed as
        /// float, DEC_PLACES as int and SHOW_PROGRESS as bool. Missing children keep the monitor's
        /// defaults.
        /// </summary>
        private static void LoadDashMonData(ref List<OzParamMonitor> monitors, XmlNodeList desc)
        {
            foreach (XmlNode n in desc) {
                if (n.LocalName == "MONITOR") {
                    OzParamMonitor monitor = new OzParamMonitor(nextpId++); // N.B. try to maintian unique ids so that
                                                                            // we don't have problems with events.

                    foreach (XmlNode d in n.ChildNodes) {
                        if (d.LocalName == "TYPE") {
                            monitor.Type = (OzParameterTypes)int.Parse(d.InnerText);
                        }

                        if (d.LocalName == "NAME") {
                            monitor.Name = d.InnerText;
                        }

                        if (d.LocalName == "MESSAGE_ID") {
                            monitor.MessageId = int.Parse(d.InnerText);
                        }

                        if (d.LocalName == "VALUE") {
                            monitor.Value = d.InnerText;
                        }

                        if (d.LocalName == "MAX_VALUE") {
                            monitor.MaxValue = float.Parse(d.InnerText);
                        }

                        if (d.LocalName == "SHOW_PROGRESS") {
                            monitor.ShowProgress = bool.Parse(d.InnerText);
                        }

                        if (d.LocalName == "DEC_PLACES") {
                            monitor.DecimalPlaces = int.Parse(d.InnerText);
                        }
                    }

                    monitors.Add(monitor);
                }
            }
        }

        /// <summary>
        /// Adds one control per CONTROL child, also accepting MONITOR as the element name, each
        /// with a fresh id from nextpId. Missing children keep the control's defaults.
        /// </summary>
        private static void LoadDashCtrlData(ref List<OzParamControl> controls, XmlNodeList desc)
        {
            foreach (XmlNode n in desc) {
                if (n.LocalName == "CONTROL" || n.LocalName == "MONITOR") {
                    OzParamControl ctrl = new OzParamControl(nextpId++);  // N.B. try to maintian unique ids so that
                                                                            // we don't have problems with events.
                    // SelectedIndex clamps to the current Values, so it is applied once VALUES
                    // has been read, whatever the element order.
                    int selIndex = 0;

                    foreach (XmlNode d in n.ChildNodes) {
                        if (d.LocalName == "TYPE") {
                            ctrl.Type = (OzParameterTypes)int.Parse(d.InnerText);
                        }

                        if (d.LocalName == "NAME") {
                            ctrl.Name = d.InnerText;
                        }

                        if (d.LocalName == "MESSAGE_ID") {
                            ctrl.MessageId = int.Parse(d.InnerText);
                        }

                        // An empty BUTTON_TEXT, which SaveDashData writes when ButtonText is null
                        // or empty, leaves the control's default text in place.
                        if (d.LocalName == "BUTTON_TEXT" && d.InnerText.Length > 0) {
                            ctrl.ButtonText = d.InnerText;
                        }

                        if (d.LocalName == "MIN_VALUE") {
                            ctrl.MinimumValue = decimal.Parse(d.InnerText);
                        }

                        if (d.LocalName == "MAX_VALUE") {
                            ctrl.MaximumValue = decimal.Parse(d.InnerText);
                        }

                        if (d.LocalName == "DEC_PLACES") {
                            ctrl.DecimalPlaces = int.Parse(d.InnerText);
                        }

                        if (d.LocalName == "STEP_SIZE") {
                            ctrl.StepSize = decimal.Parse(d.InnerText);
                        }

                        if (d.LocalName == "SEL_INDEX") {
                            selIndex = int.Parse(d.InnerText);
                        }

                        // The first VALUE child becomes ctrl.Value, and every later one is
                        // appended to Values in file order.
                        if (d.LocalName == "VALUES") {
                            for (int i = 0; i < d.ChildNodes.Count; i++) {
                                string tmp = "";
                                // A VALUE with a single child node, such as plain text, is taken
                                // as its text. Otherwise the children's texts are joined with '~'
                                // and the trailing '~' is trimmed, so a VALUE holding NAME Low and
                                // ENUM 1 gives Low~1~ and then Low~1. An empty VALUE has no
                                // children and yields an empty string.
                                if (d.ChildNodes[i].ChildNodes.Count == 1) {
                                    tmp = d.ChildNodes[i].InnerText;
                                }
                                else {
                                    for (int j = 0; j < d.ChildNodes[i].ChildNodes.Count; j++) {
                                        tmp = tmp + d.ChildNodes[i].ChildNodes[j].InnerText + "~";
                                    }
                                    tmp = tmp.TrimEnd(new char[] { '~' });
                                }
                                if (i == 0) {
                                    ctrl.Value = tmp;
                                }
                                else {
                                    ctrl.Values.Add(tmp);
                                }
                            }
                        }
                    }

                    ctrl.SelectedIndex = selIndex;
                    controls.Add(ctrl);
                }
            }
        }

        /// <summary>
        /// Builds one OzParamConfig per VERSION child. ADDRESS becomes the id passed to the
        /// constructor, defaulting to -1, so versions do not draw on nextpId. NAME defaults to
        /// null. TYPE, defaulting to 0, is stored in Password as an unsigned value, which
        /// SaveDashData writes back out as TYPE.
        /// </summary>
        private static void LoadDashVersionData(ref List<OzParamConfig> versions, XmlNodeList desc)
        {
            foreach (XmlNode n in desc) {
                if (n.LocalName == "VERSION") {
                    int pid = -1;
                    int type = 0;
                    string name = null;

                    foreach (XmlNode d in n.ChildNodes) {
                        if (d.LocalName == "TYPE") {
                            type = int.Parse(d.InnerText);
                        }

                        if (d.LocalName == "NAME") {
                            name = d.InnerText;
                        }

                        if (d.LocalName == "ADDRESS") {
                            pid = int.Parse(d.InnerText);
                        }
                    }

                    OzParamConfig ver = new OzParamConfig(pid);
                    ver.Name = name;
                    ver.Password = (uint)type;

                    versions.Add(ver);
                }
            }
        }

        /// <summary>
        /// Resets the config window to (-1,-1) with a default size and replaces ConfigSettings, so
        /// file, parameters and password all start over. FILE, PASSWORD and WINDOW are read from
        /// the first CONFIG element. PASSWORD must fit a uint, or uint.Parse throws.
        /// </summary>
        private static Errors LoadCfgData(ref TargetDescriptor target, XmlNodeList cfg)
        {
            Errors errs = new Errors();

            target.config.Location = new WPoint(-1, -1);
            target.config.Size     = new WSize();

            target.ConfigSettings          = new ConfigSetup();
            target.ConfigSettings.configFile = null;
            target.ConfigSettings.parms  = null;
            
            if (cfg != null) {
                foreach (XmlNode n in cfg[0].ChildNodes) {
                    if (n.LocalName == "FILE")
                        target.ConfigSettings.configFile = n.InnerText;

                    if (n.LocalName == "PASSWORD")
                        target.ConfigSettings.password = uint.Parse(n.InnerText);

                    if (n.LocalName == "WINDOW")
                        LoadWindowData(ref target.config, n.ChildNodes);
                }

                // Parameters are read only after the loop, so FILE may come after PASSWORD or
                // WINDOW. With no FILE or an empty one, parms stays null and no error is returned.
                // If the stored path does not exist, Open retries it in the session file's
                // directory.
                if (!string.IsNullOrEmpty(target.ConfigSettings.configFile)) {
                    errs = ConfigFileHandler.Read(target.ConfigSettings.configFile, ref target.ConfigSettings.parms);
                }
            }

            return errs;
        }

        private static Errors LoadMonData(ref TargetDescriptor target, XmlNodeList monWins)
        {
            Errors errs = new Errors();

            return errs;
        }

        /// <summary>
        /// Writes COMMS in the layout LoadCommsData and GetBusSettings read: WINDOW, the selected
        /// bus and protocol indexes, then one BUS per bus with a PROTOCOL per client. Enum values
        /// are written as their integer codes, matching the int casts used when loading.
        /// </summary>
        private static void SaveCommsData(TargetDescriptor target, ref XmlTextWriter writer)
        {
            writer.WriteStartElement("COMMS");
            SaveWindowData(target.comms, ref writer);

            writer.WriteElementString("SEL_BUS", target.CommsSettings.selBus.ToString());
            writer.WriteElementString("SEL_PROTOCOL", target.CommsSettings.selProtocol.ToString());

            foreach (CommsBus bus in target.CommsSettings.busses) {
                writer.WriteStartElement("BUS");

                writer.WriteElementString("NAME", bus.BusName);
                writer.WriteElementString("TYPE", ((int)bus.BusType).ToString());
                writer.WriteElementString("SPEED", bus.BusSpeed.ToString());
                writer.WriteElementString("SETTINGS", bus.BusSettings);

                foreach (CommsProtocol cp in bus.Clients) {
                    writer.WriteStartElement("PROTOCOL");

                    writer.WriteElementString("TYPE", ((int)cp.ProtocolType).ToString());
                    writer.WriteElementString("TARGETID", cp.TargetId.ToString());
                    writer.WriteElementString("SOURCEID", cp.SourceId.ToString());
                    // FILE is left out when FileName is null, so a reload leaves that protocol's
                    // FileName untouched.
                    if (cp.FileName != null)
                        writer.WriteElementString("FILE", cp.FileName);

                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the four dashboard lists under DASHBOARD, each in its own element even when
        /// empty. Fault, monitor and control ids are not written; loading assigns new ones from
        /// nextpId.
        /// </summary>
        private static void SaveDashData(TargetDescriptor target, ref XmlTextWriter writer)
        {
            writer.WriteStartElement("DASHBOARD");
            SaveWindowData(target.dash, ref writer);

            writer.WriteStartElement("FAULTS");
            foreach (OzParamFault fault in target.DashboardSettings.faults) {
                writer.WriteStartElement("FAULT");
                writer.WriteElementString("TYPE", ((int)fault.Type).ToString());
                writer.WriteElementString("NAME", fault.Name);
                writer.WriteElementString("MESSAGE_ID", fault.MessageId.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            writer.WriteStartElement("MONITORS");
            foreach (OzParamMonitor mon in target.DashboardSettings.monitors) {
                writer.WriteStartElement("MONITOR");
                writer.WriteElementString("TYPE",           ((int)mon.Type).ToString());
                writer.WriteElementString("NAME",           mon.Name);
                writer.WriteElementString("MESSAGE_ID",     mon.MessageId.ToString());
                writer.WriteElementString("VALUE",          mon.Value);
                writer.WriteElementString("MAX_VALUE",      mon.MaxValue.ToString());
                // bool.ToString gives True or False, which bool.Parse accepts when the file is
                // loaded.
                writer.WriteElementString("SHOW_PROGRESS",  mon.ShowProgress.ToString());
                writer.WriteElementString("DEC_PLACES",     mon.DecimalPlaces.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            writer.WriteStartElement("CONTROLS");
            
            foreach (OzParamControl ctrl in target.DashboardSettings.controls) {
                writer.WriteStartElement("CONTROL");
                writer.WriteElementString("TYPE",       ((int)ctrl.Type).ToString());
                writer.WriteElementString("NAME",       ctrl.Name);
                writer.WriteElementString("MESSAGE_ID", ctrl.MessageId.ToString());
                writer.WriteElementString("BUTTON_TEXT", ctrl.ButtonText);
                writer.WriteElementString("MIN_VALUE",  ctrl.MinimumValue.ToString());
                writer.WriteElementString("MAX_VALUE",  ctrl.MaximumValue.ToString());
                writer.WriteElementString("DEC_PLACES", ctrl.DecimalPlaces.ToString());
                writer.WriteElementString("STEP_SIZE",  ctrl.StepSize.ToString());
                writer.WriteElementString("SEL_INDEX",  ctrl.SelectedIndex.ToString());

                writer.WriteStartElement("VALUES");
                foreach (string item in ctrl.Values) {
                    string[] div;
                    // An item holding '~' is split into NAME and ENUM children, the reverse of the
                    // join in LoadDashCtrlData; Low~1 gives NAME Low and ENUM 1. Only the first
                    // two pieces are written.
                    if (item.Contains('~')) {
                        div = item.Split('~');
                        writer.WriteStartElement("VALUE");
                        writer.WriteElementString("NAME", div[0]);
                        writer.WriteElementString("ENUM", div[1]);
                        writer.WriteEndElement();
                    }
                    else {
                        writer.WriteElementString("VALUE", item);
                    }
                }
                writer.WriteEndElement();
                
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            writer.WriteStartElement("VERSIONS");
            foreach (OzParamConfig ver in target.DashboardSettings.versions) {
                writer.WriteStartElement("VERSION");
                // Password is written as TYPE and PID as ADDRESS, the mapping that
                // LoadDashVersionData reverses.
                writer.WriteElementString("TYPE", ((int)ver.Password).ToString());
                writer.WriteElementString("NAME", ver.Name);
                writer.WriteElementString("ADDRESS", ver.PID.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement(); // versions

            writer.WriteEndElement(); // dash
        }

        /// <summary>
        /// A null configFile is written as an empty FILE element, which LoadCfgData treats as no
        /// file to read. Only the path is saved here, not the loaded parameters.
        /// </summary>
        private static void SaveConfigData(TargetDescriptor target, ref XmlTextWriter writer)
        {
            writer.WriteStartElement("CONFIG");
            SaveWindowData(target.config, ref writer);
            writer.WriteElementString("FILE", target.ConfigSettings.configFile);
            writer.WriteElementString("PASSWORD", target.ConfigSettings.password.ToString());
            writer.WriteEndElement();
        }

        private static void SaveMonData(TargetDescriptor target, ref XmlTextWriter writer)
        {
            writer.WriteStartElement("MON_WINDOWS");
            writer.WriteEndElement();
        }
    }
}
