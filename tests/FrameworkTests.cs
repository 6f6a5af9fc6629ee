/*
 * Runs the HART data source and the device DTM with no real device. A container is filled with a
 * logger, a package holding the inline HART configuration and a type loader. The data source built
 * on that container sends a read through Channel, which answers synchronously, so one Read call
 * can check both the outgoing command and the unpacked reply. Frame turns the DTM's callbacks into
 * strings, so the DTM tests can compare the exact sequence of upload, download, error and state
 * events.
 */
namespace SOLRELIO.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DPI.DTM;
    using DPI.HARTDTM;
    using Jigfdt.Fdt100;
    using SOLRELIO.Common;
    using SOLRELIO.Core;
    using SOLRELIO.Data;
    using SOLRELIO.Util;
    using Xunit;

    public class FrameworkTests
    {
        /// <summary>
        /// Namespace prefix for the configuration section and element types named in Hart, so each
        /// type attribute becomes an assembly-qualified name in the SOLRELIO assembly.
        /// </summary>
        const string Cs = "SOLRELIO.Configuration.";

        /// <summary>HART configuration of one extended read command (1025) with a constant request byte.</summary>
        static readonly string Hart =
            "<cfg>\n <configSections>\n" +
            "  <section name='configurationElementTypeSection' type='" + Cs + "ConfigurationElementTypeSection, SOLRELIO'/>\n" +
            "  <section name='typeSection' type='" + Cs + "SmartParserSection, SOLRELIO'/>\n" +
            "  <section name='commandSection' type='" + Cs + "SmartParserSection, SOLRELIO'/>\n" +
            " </configSections>\n <configurationElementTypeSection>\n" +
            "  <add typeof='type' name='Cmd' type='SOLRELIO.HART.HartCommandDefinition, SOLRELIO.HART'/>\n" +
            "  <add typeof='type' name='Param' type='SOLRELIO.HART.HartParamDefinition, SOLRELIO.HART'/>\n" +
            "  <add typeof='type' name='Err' type='SOLRELIO.Common.ErrorDefinition, SOLRELIO'/>\n" +
            "  <add typeof='type' name='TD' type='" + Cs + "TypeDefinition, SOLRELIO'/>\n" +
            "  <add typeof='type' name='Blk' type='" + Cs + "ConfigurationElement, SOLRELIO'/>\n" +
            " </configurationElementTypeSection>\n" +
            " <typeSection>\n  <add typeof='TD' name='ReadCommand' type='SOLRELIO.HART.ReadCommand, SOLRELIO.HART'/>\n </typeSection>\n" +
            " <commandSection>\n  <add typeof='Cmd' name='ReadDamping' number='1025' access='Read' type='ReadCommand'>\n" +
            "   <add typeof='Blk' name='T1'>\n" +
            "    <add typeof='Blk' name='Request'><add typeof='Param' name='Index' dataType='Byte' length='1' position='0' isConstantParam='true' value='7'/></add>\n" +
            "    <add typeof='Blk' name='Reply'><add typeof='Param' name='PVDamping' dataType='Float' length='4' position='0'/></add>\n" +
            "   </add>\n   <add typeof='Blk' name='Codes'>\n" +
            "    <add typeof='Err' name='Success' code='0' classification='Info' messageID='ok'/>\n" +
            "    <add typeof='Err' name='NotImplemented' code='64' classification='Error' messageID='notImplemented'/>\n" +
            "   </add>\n  </add>\n </commandSection>\n</cfg>\n";

        /// <summary>Channel that answers each transaction at once with the given code and data.</summary>
        class Channel : IFdtCommunication
        {
            /// <summary>
            /// Must be set before any transaction, because TransactionRequest hands every reply
            /// straight back to it.
            /// </summary>
            public FdtHartDataSource DataSource;
            /// <summary>
            /// ResponseCode and ResponseData are returned unchanged for every transaction; in the
            /// read case the data begins with the two-byte command echo.
            /// </summary>
            public byte ResponseCode;
            public byte[] ResponseData;
            /// <summary>
            /// Command and Request keep the last transaction, so the test can check what the data
            /// source actually sent.
            /// </summary>
            public int Command;
            public byte[] Request;

            /// <summary>
            /// Connect and disconnect are refused; the read path uses only TransactionRequest.
            /// </summary>
            public bool ConnectRequest(IFdtCommunicationEvents callback, string invokeId) => false;
            public bool DisconnectRequest(string invokeId) => false;

            public bool TransactionRequest(string invokeId, int commandNumber, byte[] requestData)
            {
                Command = commandNumber;
                Request = requestData;
                // The reply is delivered before TransactionRequest returns, so the data source
                // gets its response inside the request call rather than later.
                DataSource.OnTransactionResponse(invokeId, ResponseCode, ResponseData);
                return true;
            }
        }

        /// <summary>Frame container recording the DTM's events.</summary>
        class Frame : IFdtContainer, IDtmEvents
        {
            /// <summary>
            /// Each recorded callback appends one line such as "upload u True", so a test compares
            /// the whole ordered list in a single Assert.Equal.
            /// </summary>
            public List<string> Events = new List<string>();
            /// <summary>
            /// Saving is accepted and no schema path is given; progress, transaction, close and
            /// audit callbacks are dropped, so they never appear in Events.
            /// </summary>
            public bool SaveRequest(string systemTag) => true;
            public string GetXmlSchemaPath(string systemTag) => string.Empty;
            public void OnApplicationClosed(string invokeId) { }
            public void OnUploadFinished(string invokeId, bool success) => Events.Add("upload " + invokeId + " " + success);
            public void OnDownloadFinished(string invokeId, bool success) => Events.Add("download " + invokeId + " " + success);
            public void OnErrorMessage(string systemTag, string errorMessage) => Events.Add("error " + systemTag);
            public void OnStateChanged(string systemTag, int newState) => Events.Add("state " + newState);
            public void OnProgress(string systemTag, string title, int percentage, bool show) { }
            public void OnStartTransaction(string systemTag) { }
            public void OnEndTransaction(string systemTag) { }
            public void OnAuditTrailEvent(string systemTag, string logEntry) { }
        }

        /// <summary>
        /// Case 1: code 0 and data 0x0401 followed by 3FC00000, the big-endian IEEE 754 encoding of
        /// 1.5, give a good status and PVDamping 1.5. Case 2: code 64, which Hart lists as
        /// NotImplemented with classification Error, and data holding only the echo give a bad
        /// status and no value.
        /// </summary>
        [Theory]
        [InlineData(0, "04013FC00000", true)]
        [InlineData(64, "0401", false)]
        public void Command_goes_through_the_channel_and_its_response_is_unpacked(byte responseCode, string data, bool good)
        {
            // The container is filled before FdtHartDataSource is built on it: the logger, the
            // package whose Content is the Hart text, and a type loader reading from that package.
            var log = new CoreTests.Log();
            var package = new CoreTests.Package { Content = Hart };
            var container = new SOLRELIOContainer(log);
            container.RegisterInstance<ILogger>(log);
            container.RegisterInstance<IDPIPackage>(package);
            container.RegisterInstance<ITypeLoader>(new TypeLoader(package, log));
            using (var dataSource = new FdtHartDataSource(container, log))
            {
                // The response data starts with the echo of the extended command number (0x0401).
                var channel = new Channel { DataSource = dataSource, ResponseCode = responseCode, ResponseData = Enumerable.Range(0, data.Length / 2).Select(i => Convert.ToByte(data.Substring(i * 2, 2), 16)).ToArray() };
                // Communication is assigned before Initialize and Read, so the read has a channel
                // to send on.
                dataSource.Communication = channel;
                dataSource.Initialize(new DataSourceDefinition { ConfigurationPath = "Hart.xml" });

                ItemValueResultCollection values;
                DiagnosticInfoCollection diagnostics;
                // Reading PVDamping makes the data source choose command 1025, whose reply holds
                // that parameter, and pack its request; the constant Index parameter supplies the
                // single byte 7.
                StatusCode status = dataSource.Read(new OperationContext(), new ItemCollection { new Item("PVDamping") }, out values, out diagnostics);

                // 1025 is 0x0401, the two bytes the response echoes back.
                Assert.Equal(1025, channel.Command);
                Assert.Equal(new byte[] { 7 }, channel.Request);
                Assert.Equal(good, StatusCode.IsGood(status));
                // PVDamping sits at reply position 0 yet reads 3FC00000, so reply positions count
                // from after the two-byte echo. With code 64 no value is set and Value stays null.
                Assert.Equal(good ? (object)1.5f : null, values["PVDamping"].Value);
            }
        }

        /// <summary>
        /// With no dataset the DTM refuses upload, download and going online, and all three calls
        /// return false. Its state stays InitState with no connection, and the frame gets exactly
        /// one error message for the tag and no finished or state events.
        /// </summary>
        [Fact]
        public void Connect_upload_and_download_are_refused_without_a_dataset()
        {
            var frame = new Frame();
            var dtm = new HartDeviceDTMBase(new CoreTests.Log(), null, "id", "ProgId");
            dtm.Environment("Tag", frame);
            dtm.SetCommunication(new Channel());

            Assert.False(dtm.UploadRequest("u"));
            Assert.False(dtm.DownloadRequest("d"));
            Assert.False(dtm.GoOnline("c"));
            Assert.Equal(DTMState.InitState, dtm.DtmState);
            Assert.Equal(CommunicationStatus.NoConnection, dtm.ConnectionStatus);
            Assert.Equal(new[] { "error Tag" }, frame.Events);
        }

        [Fact]
        public void Finished_events_reach_the_frame()
        {
            var frame = new Frame();
            var dtm = new HartDeviceDTMBase(new CoreTests.Log(), null, "id", "ProgId");
            dtm.Environment("Tag", frame);

            // Both finished callbacks reach the frame with their invoke id and success flag
            // unchanged and in call order, even though no communication was set.
            dtm.OnUploadFinished("u", true);
            dtm.OnDownloadFinished("d", false);
            Assert.Equal(new[] { "upload u True", "download d False" }, frame.Events);
        }
    }
}
