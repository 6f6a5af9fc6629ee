// Mono's runtime can crash (SIGSEGV while loading assemblies) when several test classes load
// the packages at once, so the test classes run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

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
        /// <summary>
        /// Directory the test host runs from, where Device4000.xml is found for the
        /// changed-manufacturer copy.
        /// </summary>
        static string Bin => AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>Runs a job on a started DTM of the series (4000 unless named) and releases the DTM afterwards; returns what the frame printed.</summary>
        internal static string Run(Action<GenericDeviceDTM2, FrameContainer> job, string deviceFile = null, string dataFile = null, string series = "4000")
        {
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            // The frame prints its events to the console, so output is redirected and the captured
            // text becomes Run's result.
            Console.SetOut(output);
            FrameContainer container = new FrameContainer();
            // The DTM is started for the series with the transmitter file, the dataset file, an
            // empty string and the container whose events are printed.
            GenericDeviceDTM2 dtm = Program.Start(series, deviceFile, dataFile, string.Empty, container);
            try
            {
                job(dtm, container);
            }
            finally
            {
                // The DTM is prepared and released, and the console restored, even when the job's
                // assertion fails, so the next Run starts with a new DTM and a clean output.
                dtm.PrepareToRelease();
                dtm.ReleaseDtm();
                Console.SetOut(console);
            }
            return output.ToString();
        }

        internal static string Value(GenericDeviceDTM2 dtm, bool online, string name)
        {
            ItemValueResultCollection values;
            // A return of 0 means success. One name gives one result, so Single picks it and
            // ToString gives text such as "0.5".
            Assert.Equal(0, Program.Read(dtm, online, new List<string> { name }, out values));
            return values.Single().Value.ToString();
        }

        [Fact]
        public void TypeInformationListsTheThreeDeviceTypes()
        {
            string info = null;
            Run((dtm, frame) => info = dtm.GetInformation());
            // One DtmDeviceType per sub device type: 40, 45 and 50, in that order.
            Assert.Equal(new[] { "40", "45", "50" }, System.Xml.Linq.XDocument.Parse(info).Descendants()
                .Where(E => E.Name.LocalName == "DtmDeviceType").Select(E => (string)E.Attribute("subDeviceType")));
            Assert.All(System.Xml.Linq.XDocument.Parse(info).Descendants().Where(E => E.Name.LocalName == "DeviceIcon"), E => Assert.True(File.Exists((string)E.Attribute("path"))));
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
            // The copy changes the Manufacturer value by replacing the exact attribute text; if
            // Device4000.xml wrote that pair differently, the copy would be unchanged.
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
                // Online and offline values are kept apart: the offline write of 3.5 below leaves
                // the transmitter at 2.5.
                Assert.Equal(0, Program.Write(dtm, true, new List<string> { "PVDamping=2.5" }));
                Assert.Equal("2.5", Value(dtm, true, "PVDamping"));
                Assert.Equal(0, Program.Write(dtm, false, new List<string> { "PVDamping=3.5" }));
                Assert.Equal("3.5", Value(dtm, false, "PVDamping"));
                Assert.Equal("2.5", Value(dtm, true, "PVDamping"));
            });
        }

        [Fact]
        public void UploadFillsTheDatasetFromTheTransmitter()
        {
            string printed = Run((dtm, frame) =>
            {
                Assert.True(dtm.GoOnline("c"));
                // The online write changes only the transmitter, so reading 6 from the dataset
                // afterwards shows that upload copied it.
                Assert.Equal(0, Program.Write(dtm, true, new List<string> { "PVDamping=6" }));
                Assert.True(dtm.UploadRequest("u"));
                Assert.True(frame.Finished.WaitOne(60000));
                Assert.Equal("6", Value(dtm, false, "PVDamping"));
            });
            Assert.Contains("event: upload finished (u): True", printed);
        }

        [Fact]
        public void DownloadWritesTheDatasetToTheTransmitter()
        {
            string printed = Run((dtm, frame) =>
            {
                Assert.Equal(0, Program.Write(dtm, false, new List<string> { "PVDamping=3" }));
                Assert.True(dtm.GoOnline("c"));
                Assert.True(dtm.DownloadRequest("d"));
                Assert.True(frame.Finished.WaitOne(60000));
                // The cache is expired after download so that the online read asks the transmitter
                // again.
                Assert.True(dtm.ExpireCache());
                Assert.Equal("3", Value(dtm, true, "PVDamping"));
            });
            Assert.Contains("event: download finished (d): True", printed);
        }

        [Fact]
        public void DownloadIsRefusedWithoutConnection()
        {
            Run((dtm, frame) =>
            {
                Assert.False(dtm.DownloadRequest("d"));
                // Half a second without Finished shows that no download was started.
                Assert.False(frame.Finished.WaitOne(500));
            });
        }

        [Theory]
        [InlineData(null, "compareResult=\"equal\"")]
        [InlineData("Tag=NEW PVDamping=4", "<StatusEntry index=\"1\" name=\"PVDamping\" values=\"Dtm value = 0.50, Device value = 4")]
        public void CompareFindsTheDifferencesOfDatasetAndTransmitter(string onlineWrite, string expected)
        {
            string compare = null;
            Run((dtm, frame) =>
            {
                Assert.True(dtm.GoOnline("c"));
                if (onlineWrite != null)
                {
                    // The equal case compares the fresh dataset, which holds the transmitter's own values.
                    Assert.True(dtm.UploadRequest("u"));
                    Assert.True(frame.Finished.WaitOne(60000));
                    // The space-separated pairs become separate writes, Tag=NEW and PVDamping=4.
                    // The dataset still holds 0.50 from the upload, so compare reports the
                    // difference.
                    Assert.Equal(0, Program.Write(dtm, true, onlineWrite.Split(' ').ToList()));
                }
                compare = dtm.Compare();
            });
            Assert.Contains(expected, compare);
        }

        [Fact]
        public void CompareWithoutConnectionAnswersNothing()
        {
            Run((dtm, frame) => Assert.Equal(string.Empty, dtm.Compare()));
        }

        [Theory]
        [InlineData(true, "DeviceReport", "UpdatePeriod_1=64000", "2")]
        [InlineData(false, "OfflineDeviceReport", "UpdatePeriod_1=160000", "5")]
        public void PrintReportsTheUpdatePeriodInSeconds(bool online, string report, string write, string seconds)
        {
            string documentation = null;
            Run((dtm, frame) =>
            {
                // For the offline case the && skips GoOnline, so the assert expects false without
                // connecting.
                Assert.Equal(online, online && dtm.GoOnline("c"));
                // Periods are written in ticks and reported in seconds: 64000 gives 2 and 160000
                // gives 5, i.e. 32000 ticks per second.
                Assert.Equal(0, Program.Write(dtm, online, new List<string> { write }));
                documentation = dtm.GetDocumentation(report);
            });
            // The pattern allows any attributes between the name and the value of the report item.
            Assert.Matches("name=\"UpdatePeriod_1\"[^>]* value=\"" + seconds + "\"", documentation);
        }

        [Fact]
        public void SaveAndLoadThroughTheDataFileKeepAnOfflineWrite()
        {
            string dataFile = Path.Combine(Path.GetTempPath(), "Dtm4000Dataset.xml");
            // Deleting first keeps a file left by an earlier run from satisfying the second Run.
            File.Delete(dataFile);
            Run((dtm, frame) =>
            {
                Assert.Equal(0, Program.Write(dtm, false, new List<string> { "PVDamping=3.5" }));
                Assert.True(frame.SaveRequest("t"));
            }, dataFile: dataFile);
            Run((dtm, frame) => Assert.Equal("3.5", Value(dtm, false, "PVDamping")), dataFile: dataFile);
        }

        [Fact]
        public void ChangeCounterExpiresTheCachedValue()
        {
            Run((dtm, frame) =>
            {
                Assert.True(dtm.GoOnline("c"));
                // Right after connecting, the change counter map holds 0.
                Assert.Contains("<Value>0</Value>", dtm.GetDTMData("ChangeCounterMap", string.Empty));
                Assert.Equal("0.5", Value(dtm, true, "PVDamping"));
                // Changes the simulated transmitter directly. The DTM still reads its cached 0.5,
                // while ConfigChangeCounter, read from the transmitter, has risen to 1.
                frame.Transmitter.Write("PVDamping", "7");
                Assert.Equal("0.5", Value(dtm, true, "PVDamping"));
                Assert.Equal("1", Value(dtm, true, "ConfigChangeCounter"));
                // What the user interface's change monitor does when the counter has changed.
                Assert.True(dtm.ExpireCacheParameters(Serializer<List<string>>.Serialize(new List<string> { "PVDamping" })));
                // Once PVDamping is expired, the next online read fetches 7 from the transmitter.
                Assert.Equal("7", Value(dtm, true, "PVDamping"));
            });
        }

        [Fact]
        public void AuditTrailReachesTheFrame()
        {
            // An offline audited write makes the frame print an audit trail with the old and new
            // values.
            string printed = Run((dtm, frame) => Assert.Equal(0, Program.Audit(dtm, false, new List<string> { "PVDamping=4" })));
            Assert.Contains("event: audit trail: <FDT xmlns=\"x-schema:DTMAuditTrailSchema.xml\">", printed);
            Assert.Contains("<VariableEvent name=\"PVDamping\" oldValue=\"0.5\" newValue=\"4\" />", printed);
        }
    }
}
