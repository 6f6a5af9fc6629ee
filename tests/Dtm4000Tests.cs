namespace SOLRELIO.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using DPI.DTM;
    using Frame;
    using Jigfdt.Fdt100;
    using SOLRELIO.Data;
    using SOLRELIO.Util;
    using Xunit;

    /// <summary>
    /// The 4000 DTM's jobs, driven the way examples/Frame drives them against the simulated transmitter.
    /// </summary>
    [Collection("Dtm")]
    public class Dtm4000Tests
    {
        static string Bin => AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>Runs a job on a started 4000 DTM and releases the DTM afterwards; returns what the frame printed.</summary>
        static string Run(Action<GenericDeviceDTM2, FrameContainer> job, string deviceFile = null, string dataFile = null)
        {
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            FrameContainer container = new FrameContainer();
            GenericDeviceDTM2 dtm = Program.Start("4000", deviceFile, dataFile, string.Empty, container);
            try
            {
                job(dtm, container);
            }
            finally
            {
                dtm.PrepareToRelease();
                dtm.ReleaseDtm();
                Console.SetOut(console);
            }
            return output.ToString();
        }

        static string Value(GenericDeviceDTM2 dtm, bool online, string name)
        {
            ItemValueResultCollection values;
            Assert.Equal(0, Program.Read(dtm, online, new List<string> { name }, out values));
            return values.Single().Value.ToString();
        }

        [Fact]
        public void TypeInformationListsTheThreeDeviceTypes()
        {
            string info = null;
            Run((dtm, frame) => info = dtm.GetInformation());
            Assert.Equal(new[] { "40", "45", "50" }, System.Xml.Linq.XDocument.Parse(info).Descendants()
                .Where(E => E.Name.LocalName == "DtmDeviceType").Select(E => (string)E.Attribute("subDeviceType")));
        }

        [Theory]
        [InlineData(Protocols.HART, "manufacturerId=\"24609\"")]
        [InlineData(Protocols.NoHart, "protocolId=\"NoHart\"")]
        public void IdentificationAnswersEachProtocol(Protocols protocol, string expected)
        {
            string identification = null;
            Run((dtm, frame) => identification = ((IDtmInformation2)dtm).GetDeviceIdentificationInformation(string.Empty, EnumUtility.GetEnumDescription(protocol)));
            Assert.Contains(expected, identification);
        }

        [Fact]
        public void ConnectAcceptsTheTransmitterAndRefusesAnotherManufacturer()
        {
            Run((dtm, frame) => Assert.True(dtm.GoOnline("c")));
            string other = Path.Combine(Path.GetTempPath(), "OtherVendor.xml");
            File.WriteAllText(other, File.ReadAllText(Path.Combine(Bin, "Device4000.xml")).Replace("name=\"Manufacturer\" value=\"24609\"", "name=\"Manufacturer\" value=\"38\""));
            string printed = Run((dtm, frame) => Assert.False(dtm.GoOnline("c")), other);
            Assert.Contains("event: error:", printed);
        }

        [Fact]
        public void WrittenValuesReadBackFromTransmitterAndDataset()
        {
            Run((dtm, frame) =>
            {
                Assert.True(dtm.GoOnline("c"));
                Assert.Equal(0, Program.Write(dtm, true, new List<string> { "PVDamping=2.5" }));
                Assert.Equal("2.5", Value(dtm, true, "PVDamping"));
                Assert.Equal(0, Program.Write(dtm, false, new List<string> { "PVDamping=3.5" }));
                Assert.Equal("3.5", Value(dtm, false, "PVDamping"));
                Assert.Equal("2.5", Value(dtm, true, "PVDamping"));
            });
        }
    }
}
