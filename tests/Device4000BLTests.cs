/*
 * Tests the 4000 series business logic at three levels. First, feature and precision classes that
 * read the static DTM4000DeviceFinder._SoftwareRevision. Second, the HART data source wired to a
 * simulated transmitter. Third, a time-converter mediator driven through interface proxies.
 * Channel.Open loads a package, registers the logger, package and type loader in a container, and
 * builds a Channel whose ExecuteCommand passes each request to the simulated transmitter and
 * completes at once. Channel's Read and Write wrap the data source's own calls and assert a good
 * status, and Fake turns an interface into a proxy whose calls all go to one function.
 */
namespace SOLRELIO.Tests
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using System.Threading;
    using Device4000BL;
    using DTM4000;
    using HartTransmitter;
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Core;
    using SOLRELIO.Data;
    using SOLRELIO.Device;
    using SOLRELIO.HART;
    using SOLRELIO.Network;
    using SOLRELIO.UI;
    using SOLRELIO.Util;
    using Xunit;

    /// <summary>
    /// The 4000 series business logic (002) that runs without WPF. Tests that set the shared
    /// DTM4000DeviceFinder._SoftwareRevision live in this one class, so they do not run at once.
    /// </summary>
    public class Device4000BLTests
    {
        /// <summary>
        /// Directory of the test assembly, where Channel.Open looks for the Device4000.xml
        /// transmitter file or the file of another series.
        /// </summary>
        static readonly string Dir = Path.GetDirectoryName(new Uri(typeof(Device4000BLTests).Assembly.CodeBase).LocalPath);

        public Device4000BLTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        /// <summary>HART data source of a package whose channel is the simulated transmitter.</summary>
        internal class Channel : HartDataSource
        {
            SimulatedTransmitter _Transmitter;

            public Channel(IDPIContainer container, ILogger log, SimulatedTransmitter transmitter) : base(container, log)
            {
                _Transmitter = transmitter;
            }

            /// <summary>The largest HART byte count sent or answered: request data, or reply data with response code and device status.</summary>
            public int MaxByteCount;

            public override IAsyncResult ExecuteCommand(IChannelQuery query)
            {
                byte[] request = (byte[])query.Data;
                // When the first byte is 0x1F, the command number is the 16-bit value in bytes 1
                // and 2, high byte first, and data starts at byte 3. Otherwise byte 0 is the
                // command and data starts at byte 1. For example, bytes 1F 04 0A give command
                // 0x040A = 1034.
                int header = request[0] == 0x1F ? 3 : 1;
                int command = header == 3 ? (request[1] << 8) | request[2] : request[0];
                HartReply reply = _Transmitter.Transact(command, request.Skip(header).ToArray());
                // Request size is the request length less one byte, so the two command-number
                // bytes of a three-byte header count as data. Reply size adds two bytes to the
                // reply data for the response code and device status.
                MaxByteCount = Math.Max(MaxByteCount, Math.Max(request.Length - 1, reply.Data.Length + 2));
                // Returns a result already marked complete, so callers get the reply without
                // waiting; the transmitter's response code becomes the status code.
                return new AsyncQueryResult { IsCompleted = true, Response = new ChannelResponse { Data = reply.Data, StatusCode = new StatusCode(reply.ResponseCode) } };
            }

            /// <summary>The channel of a series' package (the 4000's unless named) and transmitter.</summary>
            public static Channel Open(ILogger log, string series = "4000", string version = "1.0.2", string token = "1c16dc678a8257c3")
            {
                // The package name is built from the series, e.g. Device4000Package, and loads
                // with the given version and token.
                var package = PackageTests.Package(log, "Device" + series + "Package", version, token);
                var container = new SOLRELIOContainer(log);
                container.RegisterInstance<ILogger>(log);
                container.RegisterInstance<IDPIPackage>(package);
                container.RegisterInstance<ITypeLoader>(new TypeLoader(package, log));
                var source = new Channel(container, log, SimulatedTransmitter.Load(Path.Combine(Dir, "Device" + series + ".xml")));
                // The HART configuration file is also chosen by series, e.g. HART4000.xml by
                // default.
                source.Initialize(new DataSourceDefinition { Name = "HartDataSource", ConfigurationPath = "HART" + series + ".xml" });
                return source;
            }

            public string[] Read(params string[] names)
            {
                var items = new ItemCollection();
                foreach (string name in names)
                {
                    items.Add(new Item(name));
                }
                ItemValueResultCollection values;
                DiagnosticInfoCollection diagnostics;
                // The cache is expired before each read so that the values asserted on are fetched
                // through ExecuteCommand rather than kept from an earlier write.
                ExpireCache();
                Assert.True(StatusCode.IsGood(Read(new OperationContext(), items, out values, out diagnostics)));
                // Each result becomes "Name=value" in invariant format, e.g.
                // "PVLowerRangeValue=0.5", in the order the data source returns them.
                return values.Select(v => v.Name + "=" + Convert.ToString(v.Value, CultureInfo.InvariantCulture)).ToArray();
            }

            public void Write(params ItemValue[] values)
            {
                var items = new ItemValueCollection();
                foreach (ItemValue value in values)
                {
                    items.Add(value);
                }
                ItemResultCollection results;
                DiagnosticInfoCollection diagnostics;
                Assert.True(StatusCode.IsGood(Write(new OperationContext(), items, out results, out diagnostics)));
            }
        }

        /// <summary>An interface whose calls are answered by one function of the member name and arguments.</summary>
        internal class Fake<T> : RealProxy
        {
            Func<string, object[], object> _Answer;

            public Fake(Func<string, object[], object> answer) : base(typeof(T))
            {
                _Answer = answer;
            }

            public static T Of(Func<string, object[], object> answer)
            {
                return (T)new Fake<T>(answer).GetTransparentProxy();
            }

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                // Property reads arrive as get_ plus the property name, so the answer functions
                // below switch on names such as get_Name and get_IsHot.
                object result = _Answer(call.MethodName, call.Args);
                // A void member always returns null, whatever the function answered; any other
                // member returns the function's result as is.
                return new ReturnMessage(((MethodInfo)call.MethodBase).ReturnType == typeof(void) ? null : result, null, 0, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public void Features_and_precision_follow_the_software_revision()
        {
            var log = new CoreTests.Log();
            var feature = new Is4000Device("IsTT4000Device", null, null, log);
            var specific = new SpecificPrecisionFormatter(null, null, log);
            var condition = new ConditionPrecisionFormatter(null, null, log);
            try
            {
                // The revision is static and shared by every instance, so the finally block puts
                // it back to 0 for the tests that follow.
                DTM4000DeviceFinder._SoftwareRevision = 45;
                // At revision 45 only the TT feature is on.
                Assert.Equal(new[] { false, true, false }, new[] { "IsDevice4000", "IsTT4000Device", "IsDP4000Device" }.Select(feature.IsFeatureEnabled));
                // At revision 45, specific formatting gives three decimals and condition
                // formatting gives two.
                Assert.Equal(new[] { "1.235", "1.23" }, new[] { specific.Format(1.23456f, null), condition.Format("1.23456", null) });

                DTM4000DeviceFinder._SoftwareRevision = 50;
                Assert.True(feature.IsFeatureEnabled("IsDP4000Device"));
                // At revision 50 the two swap to one and three decimals, and a string that is not
                // a number passes through the condition formatter unchanged.
                Assert.Equal(new[] { "1.2", "1.235", "abc" }, new[] { specific.Format(1.23456f, null), condition.Format("1.23456", null), condition.Format("abc", null) });
            }
            finally
            {
                DTM4000DeviceFinder._SoftwareRevision = 0;
            }
        }

        [Fact]
        public void Writing_one_range_value_sends_the_others_as_the_transmitter_holds_them()
        {
            var log = new CoreTests.Log();
            Channel source = Channel.Open(log);
            try
            {
                // Range values are written one at a time. The read below shows that the lower
                // value of 0.5 is kept after the upper one is written, and that PressureUnit stays
                // at the transmitter's own value.
                source.Write(new ItemValue("PVLowerRangeValue", 0.5f));
                source.Write(new ItemValue("PVUpperRangeValue", 5f));
                Assert.Equal(new[] { "PressureUnit=12", "PVUpperRangeValue=5", "PVLowerRangeValue=0.5" },
                             source.Read("PressureUnit", "PVUpperRangeValue", "PVLowerRangeValue"));
            }
            finally
            {
                source.Stop();
            }
        }

        [Fact]
        public void Tank_table_write_sends_only_the_rows_of_its_step_count_and_reads_back_in_frames()
        {
            var log = new CoreTests.Log();
            Channel source = Channel.Open(log);
            try
            {
                // With a step count of 1, only row 0 reaches the transmitter: X1, written as 50,
                // reads back as 0.
                source.Write(new ItemValue("TankLinearizationSteps", 1), new ItemValue("FreeTankValuesX0", 10f),
                             new ItemValue("FreeTankValuesY0", 1f), new ItemValue("FreeTankValuesX1", 50f));
                Assert.Equal(new[] { "FreeTankValuesX0=10", "FreeTankValuesY0=1", "FreeTankValuesX1=0", "TankLinearizationSteps=1" },
                             source.Read("FreeTankValuesX0", "FreeTankValuesY0", "FreeTankValuesX1", "TankLinearizationSteps"));

                // Builds 71 rows of X = i and Y = i/2, e.g. row 3 is X 3 and Y 1.5. The step count
                // is appended after the rows so that all 71 rows are kept.
                var table = Enumerable.Range(0, 71).SelectMany(i => new[] { new ItemValue("FreeTankValuesX" + i, (float)i), new ItemValue("FreeTankValuesY" + i, i / 2f) }).ToArray();
                source.Write(table.Concat(new[] { new ItemValue("TankLinearizationSteps", 71) }).ToArray());
                Assert.Equal(table.Select(v => v.Name + "=" + v.Value), source.Read(table.Select(v => v.Name).ToArray()));
                // Seventy-one rows of two floats of four bytes each make 568 bytes, so staying
                // within 255 bytes shows the table is split over several frames.
                Assert.InRange(source.MaxByteCount, 1, 255);
            }
            finally
            {
                source.Stop();
            }
        }

        [Fact]
        public void Update_periods_show_in_seconds_and_are_written_in_ticks()
        {
            var log = new CoreTests.Log();
            var shown = new System.Collections.Generic.Dictionary<string, object>();
            ItemValueCollection written = null;
            // The device fake keeps the item collection passed as the second argument of
            // WriteAsync and answers null to every call.
            IClientDevice device = Fake<IClientDevice>.Of((member, args) =>
            {
                if (member == "WriteAsync")
                {
                    written = (ItemValueCollection)args[1];
                }
                return null;
            });
            // Each item reports its own name and IsHot false. Only UpdatePeriod_1 has values:
            // "0.5" for its user value and "32000" for any other member.
            Func<string, IDataItem> item = name => Fake<IDataItem>.Of((member, args) =>
                member == "get_Name" ? name :
                member == "get_IsHot" ? (object)false :
                name == "UpdatePeriod_1" ? (object)(member == "get_UserValue" ? "0.5" : "32000") : null);
            // The controller hands out the device and the items, and SetValue records each shown
            // value under its item name.
            IWidgetController controller = Fake<IWidgetController>.Of((member, args) =>
                member == "get_Device" ? device :
                member == "GetItem" ? item((string)args[0]) :
                member == "SetValue" ? shown[(string)args[0]] = args[1] : null);

            // After a read the mediator shows UpdatePeriod_1 in seconds, and after a write it
            // sends the user value in ticks. Going by the asserts, 32000 is shown as 1.000 and the
            // user value 0.5 is written as 16000, which fits 32000 ticks per second.
            var mediator = new TimeValueConverterMediator("UpdateRate", controller, log);
            mediator.AfterReadItems(null, new ResultValueItemsEventArgs(new ReadResponse(StatusCode.Good, new ItemValueResultCollection(), null)));
            mediator.AfterWriteItems(null, new ResultItemsEventArgs(StatusCode.Good, new ItemResultCollection(), null));

            Assert.Equal("1.000", shown["UpdatePeriod_1"]);
            Assert.Equal(16000.0, written["UpdatePeriod_1"].Value);
        }
    }
}
