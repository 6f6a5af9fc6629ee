/*
 * Tests the 2000 series display-precision formatter and transfer-function feature against a
 * remoting proxy that implements IDeviceBase. The proxy records each ReadAsync call with its item
 * collection and callback instead of answering it. A test can therefore check the component before
 * its read completes, then call Answer to deliver the values and check it again. Each test builds
 * its own proxy. The constructor fixes the thread culture so that expected strings compare the
 * same on any machine.
 */
namespace SOLRELIO.Tests
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using System.Threading;
    using Device2000BL;
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Data;
    using SOLRELIO.Delegates;
    using SOLRELIO.Device;
    using Xunit;

    /// <summary>
    /// The 2000 series business logic (001) that runs without WPF.
    /// </summary>
    public class Device2000BLTests
    {
        /// <summary>A device whose reads are held until the test answers them, as the device queue does.</summary>
        class Device : RealProxy
        {
            /// <summary>
            /// Reads in the order they arrived: the items each read asks for, paired with the
            /// callback that receives their values.
            /// </summary>
            public readonly List<KeyValuePair<ItemCollection, DeviceReadCallback>> Pending = new List<KeyValuePair<ItemCollection, DeviceReadCallback>>();

            public Device() : base(typeof(IDeviceBase)) { }

            /// <summary>
            /// Every call made on the transparent proxy arrives here. Only ReadAsync is recorded,
            /// taking its items from argument 1 and its callback from argument 2. Every call
            /// returns null, so no read is answered until Answer runs.
            /// </summary>
            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                if (call.MethodName == "ReadAsync")
                {
                    Pending.Add(new KeyValuePair<ItemCollection, DeviceReadCallback>((ItemCollection)call.Args[1], (DeviceReadCallback)call.Args[2]));
                }
                return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
            }

            /// <summary>Answers every held read with the values of the items it asks for.</summary>
            public void Answer(Dictionary<string, object> values)
            {
                // Iterates a snapshot, so a callback that adds to Pending does not break the loop;
                // the list is cleared once every held read has been answered.
                foreach (var read in Pending.ToList())
                {
                    var results = new ItemValueResultCollection();
                    foreach (Item item in read.Key)
                    {
                        // The dictionary indexer throws if a read asks for a name it lacks, so a
                        // test must supply every item the component reads.
                        results.Add(new ItemValueResult(item.Name) { Value = values[item.Name] });
                    }
                    read.Value(new ReadResponse(StatusCode.Good, results, null));
                }
                Pending.Clear();
            }
        }

        public Device2000BLTests()
        {
            // Invariant culture keeps the decimal separator a dot, so "1.235" matches on machines
            // with other regional settings.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        [Fact]
        public void Pressure_precision_follows_sensor_type_and_unit_once_the_read_is_answered()
        {
            var device = new Device();
            var formatter = new DisplayPrecisionFormatter((IDeviceBase)device.GetTransparentProxy(), null, new CoreTests.Log());

            // The formatter has no answered read yet, so the value comes out unrounded.
            Assert.Equal("1.23456", formatter.Format(1.23456f, null));
            device.Answer(new Dictionary<string, object> { { "PressureUnit", 6 }, { "SensorType", 1 } });
            // Once PressureUnit and SensorType arrive, the same value is shown with three
            // decimals.
            Assert.Equal("1.235", formatter.Format(1.23456f, null));
        }

        [Fact]
        public void Tank_shape_features_follow_the_transfer_function()
        {
            var device = new Device();
            var feature = new IsTransferFunctionEnum("IsTFCone", null, (IDeviceBase)device.GetTransparentProxy(), new CoreTests.Log());
            // Read only queues a ReadAsync on the proxy; the enabled shapes change when Answer
            // runs the callback.
            feature.Read();
            device.Answer(new Dictionary<string, object> { { "TransferFunction", 2 } });

            // A transfer function of 2 turns on only IsTFCone among the four shape features.
            Assert.Equal(new[] { false, false, true, false }, new[] { "IsTFNormal", "IsTFcylindrical", "IsTFCone", "IsTFSphere" }.Select(feature.IsFeatureEnabled));
        }
    }
}
