/*
 * Runs the session, product and config file handlers against the data files shipped beside the
 * program, along with temporary copies and deliberately broken files, and asserts what each
 * handler reads back. The static constructor first points the working directory at the program
 * folder, so the relative names used by every test resolve. OpenShipped gives the single target
 * from the shipped session, which three tests build on. These tests save it and open it again,
 * write its config and read it back under a second culture, and check the error ids for malformed
 * or missing input.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using OzErrorsLib;
using OzParameterLib;
using SelsaLin;
using SessionFileLib;
using Xunit;

namespace SeldaNia.Tests
{
    /// <summary>
    /// SessionFileLib on the data files the program ships with.
    /// </summary>
    public class SessionFileTests
    {
        /// <summary>
        /// Runs once, before the first test of this class creates an instance, so every relative
        /// name below already resolves against the output folder.
        /// </summary>
        static SessionFileTests()
        {
            // The shipped files are copied beside the program, and the product list names its
            // session relative to the working directory, as when the program runs from its folder.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes, so names never clash between tests or
        /// runs. The given name stays as the suffix, keeping extensions such as ".ses" or ".ozCfg"
        /// intact.
        /// </summary>
        private static string TempFile(string name)
        {
            return Path.Combine(Path.GetTempPath(), "seldania-" + Guid.NewGuid().ToString("N") + "-" + name);
        }

        /// <summary>
        /// Fails the calling test with the error text if opening reports an error. Assert.Single
        /// also fails unless exactly one target was read, and returns it.
        /// </summary>
        private static TargetDescriptor OpenShipped()
        {
            List<TargetDescriptor> targets = null;
            Errors err = SessionFileHandler.Open("afe_default.ses", ref targets);
            Assert.False(err.ErrExists, err.ToString());
            return Assert.Single(targets);
        }

        [Fact]
        public void ShippedProductListGivesTheAfeAndDropsAProductWithoutSession()
        {
            // The shipped list must yield exactly one product, the AFE, with one bus and its two
            // protocols in this order.
            Assert.False(ProductFileHandler.Read("default.products").ErrExists);
            ProductData afe = Assert.Single(ProductFileHandler.Products);
            Assert.Equal(OzProductIdsEnum.LORRARIO_AFE, afe.Type.Id);
            Assert.Equal(new List<OzCommTypes> { OzCommTypes.VECTOR_CAN }, afe.ValidBusses);
            Assert.Equal(new List<OzProtocolTypes> { OzProtocolTypes.OZ_CAN_AFE, OzProtocolTypes.OZ_CAN }, afe.ValidProtocols);

            string list = TempFile("two.products");
            // Inserts a second product before the closing tag whose session file does not exist.
            // The read still succeeds with only the AFE listed, so such a product is dropped
            // rather than failing the whole list.
            File.WriteAllText(list, File.ReadAllText("default.products").Replace("</PRODUCTS>",
                "<PRODUCT><TYPE>64</TYPE><NAME>Grid Tie</NAME><SESSION_FILE>missing.ses</SESSION_FILE></PRODUCT></PRODUCTS>"));
            Assert.False(ProductFileHandler.Read(list).ErrExists);
            Assert.Equal("Lorrario AFE", Assert.Single(ProductFileHandler.Products).Name);
            // A list file that is absent gives the NOT_LOADED id.
            Assert.Equal(OzErrors.NOT_LOADED, ProductFileHandler.Read("missing.products").Id);
        }

        [Fact]
        public void ShippedSessionOpensWithItsBusProtocolsDashboardAndConfig()
        {
            TargetDescriptor target = OpenShipped();
            Assert.Equal("AFE 1", target.TargetName);
            Assert.Equal(OzProductIdsEnum.LORRARIO_AFE, target.productId.Id);

            CommsBus bus = Assert.Single(target.CommsSettings.busses);
            Assert.Equal(OzCommTypes.VECTOR_CAN, bus.BusType);
            Assert.Equal(2, bus.Clients.Count);
            Assert.Equal(OzProtocolTypes.OZ_CAN_AFE, bus.Clients[0].ProtocolType);
            Assert.Equal(OzProtocolTypes.OZ_CAN, bus.Clients[1].ProtocolType);
            Assert.Equal("afe_profile.xml", bus.Clients[1].FileName);
            Assert.Equal(1, bus.Clients[1].TargetId);

            // These counts follow the shipped session content, so editing that file means updating
            // them.
            Assert.Equal(12, target.DashboardSettings.faults.Count);
            Assert.Equal(17, target.DashboardSettings.monitors.Count);
            Assert.Equal(5, target.DashboardSettings.controls.Count);
            Assert.Equal(9, target.DashboardSettings.versions.Count);
            Assert.Equal(6, target.ConfigSettings.parms.Count);
            Assert.Equal("Q12", target.ConfigSettings.parms[1].Units);
        }

        [Fact]
        public void SavedSessionOpensAgainWithItsControlSelection()
        {
            TargetDescriptor target = OpenShipped();
            target.DashboardSettings.controls[0].SelectedIndex = 1;
            // A non-default position, so the round trip shows the location really is stored.
            target.comms.Location = new WPoint(12, 34);
            string file = TempFile("saved.ses");
            // Puts a copy of the shipped config beside the saved session, in the temp folder where
            // reopening it looks for that file.
            File.Copy("afe.ozCfg", Path.Combine(Path.GetDirectoryName(file), "afe.ozCfg"), true);

            Assert.False(SessionFileHandler.Save(file, new List<TargetDescriptor> { target }).ErrExists);
            List<TargetDescriptor> again = null;
            Assert.False(SessionFileHandler.Open(file, ref again).ErrExists);

            TargetDescriptor copy = Assert.Single(again);
            Assert.Equal(1, copy.DashboardSettings.controls[0].SelectedIndex);
            // Each Values entry holds '~'-separated fields, and the first field of entry 1 is the
            // label "On".
            Assert.Equal("On", copy.DashboardSettings.controls[0].Values[1].Split('~')[0]);
            Assert.Equal(12, copy.comms.Location.X);
            Assert.Equal(34, copy.comms.Location.Y);
            Assert.Equal(target.DashboardSettings.monitors.Count, copy.DashboardSettings.monitors.Count);
            Assert.Equal(target.ConfigSettings.parms.Count, copy.ConfigSettings.parms.Count);
            Assert.Equal(2, copy.CommsSettings.busses[0].Clients.Count);
        }

        [Fact]
        public void ConfigFileWrittenIsReadBackFieldByField()
        {
            List<OzParamConfig> parms = OpenShipped().ConfigSettings.parms;
            // 0.75 is exact in binary floating point, so the equality checks after the round trip
            // compare exactly.
            parms[1].NewValue = 0.75f;
            parms[1].TargetValue = 0.75f;
            // 0x1234 is 4660, a value distinct from any default.
            parms[2].Password = 0x1234;
            string file = TempFile("copy.ozCfg");
            Assert.False(ConfigFileHandler.Write(file, parms).ErrExists);

            List<OzParamConfig> back = null;
            Assert.False(ConfigFileHandler.Read(file, ref back).ErrExists);
            Assert.Equal(parms.Count, back.Count);
            for (int i = 0; i < parms.Count; i++)
            {
                // The remaining three fields are compared one by one after the array.
                Assert.Equal(parms[i].ToArray(), back[i].ToArray());
                Assert.Equal(parms[i].Password, back[i].Password);
                Assert.Equal(parms[i].ShowHex, back[i].ShowHex);
                Assert.Equal(parms[i].Display, back[i].Display);
            }

            // On a system with a comma decimal separator the file is written and read back too.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // German formats 0.75 as "0,75", which the comma field separator would split
                // unless writing and reading both avoid the culture.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                Assert.False(ConfigFileHandler.Write(file, parms).ErrExists);
                Assert.False(ConfigFileHandler.Read(file, ref back).ErrExists);
            }
            finally
            {
                // Restores the culture even when a call throws, so later tests on this thread are
                // unaffected.
                Thread.CurrentThread.CurrentCulture = culture;
            }
            Assert.Equal(parms[1].ToArray(), back[1].ToArray());
        }

        [Fact]
        public void MalformedConfigLineIsAFileError()
        {
            string file = TempFile("bad.ozCfg");
            File.WriteAllText(file, "32768,0,VdcRef,DC link,V,700,700,0,800,3,0,False\n32769,x,Kp,Gain,Q12,0.5,0.5,0,4,3,0,False\n");
            List<OzParamConfig> parms = null;
            Errors err = ConfigFileHandler.Read(file, ref parms);
            Assert.Equal(OzErrors.FILE_CONTENTS, err.Id);
            Assert.Contains("line 2", err.ToString());
            // A missing config file gives a different id than bad contents.
            Assert.Equal(OzErrors.FILE_DOES_NOT_EXIST, ConfigFileHandler.Read("missing.ozCfg", ref parms).Id);
        }
    }
}
