/*
 * Loads the signed device packages from the test assembly's folder and checks their content
 * against the framework. It checks the device registry and string tables, the validators of edited
 * variables, the HART commands behind each device variable and, through a simulated transmitter,
 * the decoded values of whole reads. Package is the shared loader, which UiConfigurationTests also
 * uses. Device is a remoting proxy that answers IClientDevice members from a few supplied objects,
 * so ValidatorManager can run without a client device.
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
    using System.Xml.Linq;
    using SOLRELIO.Common;
    using SOLRELIO.Core;
    using SOLRELIO.Data;
    using SOLRELIO.Device;
    using SOLRELIO.DeviceRegister;
    using SOLRELIO.HART;
    using SOLRELIO.Localization;
    using SOLRELIO.Network;
    using SOLRELIO.UI;
    using SOLRELIO.Util;
    using SOLRELIO.Validators;
    using Xunit;

    public class PackageTests
    {
        /// <summary>
        /// CodeBase gives the assembly's location as a URI; LocalPath turns it into the folder
        /// where the package files are expected to sit.
        /// </summary>
        static readonly string Dir = Path.GetDirectoryName(new Uri(typeof(PackageTests).Assembly.CodeBase).LocalPath);

        public PackageTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        /// <summary>A package beside the test (the 4000's unless named), checked against the token the DTM names.</summary>
        internal static DPIPackage Package(ILogger log, string name = "Device4000Package", string version = "1.0.2", string token = "1c16dc678a8257c3")
        {
            // The assert stops a caller at a failed load, so no later check runs on a package that
            // did not load.
            var package = new DPIPackage(new AssemblyPackageInformation(name, version, token, Dir), log);
            Assert.True(package.Load());
            return package;
        }

        /// <summary>A client device that answers each property with the given value of its type.</summary>
        class Device : RealProxy
        {
            /// <summary>
            /// Candidate return values, searched in order on each call.
            /// </summary>
            readonly object[] _Values;

            public Device(params object[] values) : base(typeof(IClientDevice)) { _Values = values; }

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                // The first value assignable to the called member's return type is returned, so
                // values of different types answer different members. If none matches, the call
                // returns null.
                object value = _Values.FirstOrDefault(v => ((MethodInfo)call.MethodBase).ReturnType.IsInstanceOfType(v));
                // No out arguments are produced, and the call context is handed back as received.
                return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
            }
        }

        /// <summary>
        /// Every variable a Text control edits lists validators; each resolves, as TextControl asks the device for it,
        /// by its type name through the validatorSection, and together they pass a good value and refuse a bad one.
        /// </summary>
        [Theory]
        [InlineData("4000", "1.0.2", "1c16dc678a8257c3", "Tag", "pt-101", "PT-101-AB")]
        [InlineData("4000", "1.0.2", "1c16dc678a8257c3", "UpdatePeriod_1", "3600", "3601")]
        [InlineData("2000", "1.0.1", "5e5db293d40fc81e", "AnalogValueDacZero", "3.98", "25")]
        public void Edited_variables_resolve_their_validators_which_refuse_a_value_out_of_range(string series, string version, string token, string variable, string good, string bad)
        {
            var log = new CoreTests.Log();
            // The package name, version and token come from the case, so each series loads its own
            // package, FDA file and UI file.
            var package = Package(log, "Device" + series + "Package", version, token);
            var types = new TypeLoader(package, log);
            var fda = new FDADeviceConfiguration(types, log);
            Assert.True(fda.Load("FDA" + series + ".xml"));
            // Every Text control in the UI file must name, through dataItem, a variable with at
            // least one ValidatorDefinition child; the dataItem is the failure message, so a bad
            // entry is identified.
            foreach (XElement text in XDocument.Load(package.GetFileStream("UI" + series + ".xml")).Descendants("Text"))
            {
                Assert.True(fda.GetVariableDefinition((string)text.Attribute("dataItem")).Children.OfType<ValidatorDefinition>().Any(), (string)text.Attribute("dataItem"));
            }

            // ValidatorManager reaches the FDA configuration and the type loader through the
            // proxy, whose members return whichever of the two fits their type.
            var validators = new ValidatorManager((IClientDevice)new Device(fda, types).GetTransparentProxy(), log);
            Assert.True(validators.InitializeValidator());
            // A value is valid only when every validator of the variable accepts it. All is true
            // for a variable with no validators, so the failing check on the bad value also shows
            // that validators exist.
            Func<string, bool> valid = value => fda.GetVariableDefinition(variable).Children.OfType<ValidatorDefinition>().All(d =>
            {
                IValidator validator = validators.GetValidator(d.Type);
                // Definition is assigned right before isValid, so each check runs against this
                // variable's own definition.
                validator.Definition = d;
                return validator.isValid(value);
            });
            Assert.True(valid(good));
            Assert.False(valid(bad));
        }

        [Fact]
        public void Registry_and_strings_load_from_the_signed_package()
        {
            var log = new CoreTests.Log();
            var package = Package(log);
            var registry = new DeviceRegistry(package, log);
            Assert.True(registry.Load());

            Assert.Equal(new[] { "Zendazo Series 4000 HART", "Zendazo Series TT-4000 HART", "Zendazo Series DP-4000 HART" }, registry.GetDeviceDefinitions().Select(d => d.Name));
            DeviceDefinition dp = registry.GetDeviceDefinition("Zendazo Series DP-4000 HART");
            // The elements are compared as objects, so their types must match too: the vendor
            // code, device type code and serial number are strings, and the version bounds are
            // integers.
            Assert.Equal(new object[] { "24609", "57633", 50, 50, "50" }, new object[] { dp.VendorCode, dp.DeviceTypeCode, dp.MinVersion, dp.MaxVersion, dp.SerialNumber });
            Assert.Equal("HART4000.xml", dp.GetDataSource("HartDataSource").ConfigurationPath);
            Assert.Equal("DTM4000.DTM4000UIDevice, DTM4000", dp.ClientDeviceDefinition.Type);
            // Each file the device definition names must be present in the package.
            foreach (string file in new[] { dp.ClientDeviceDefinition.FDAConfigurationPath, dp.ClientDeviceDefinition.UIConfigurationPath, dp.ClientDeviceDefinition.ResourceDictionary, dp.ImagePath })
            {
                Assert.NotNull(package.GetFileStream(file));
            }

            var strings = new ResourceProvider(log, package);
            Assert.True(strings.Load("_1033.Application.lang"));
            // The looked-up string is a format string whose placeholder takes the revision number.
            Assert.Equal("The connected transmitter has software revision 41, which this DTM does not support.", string.Format(strings.GetString("Invalid_Transmitter_Revision"), 41));
        }

        [Fact]
        public void Every_device_variable_is_read_and_written_by_a_HART_command_and_has_a_label()
        {
            var log = new CoreTests.Log();
            var package = Package(log);
            var fda = new FDADeviceConfiguration(new TypeLoader(package, log), log);
            var hart = new HartConfiguration(null, new TypeLoader(package, log), log);
            var strings = new ResourceProvider(log, package);
            Assert.True(fda.Load("FDA4000.xml"));
            Assert.True(hart.Load("HART4000.xml"));
            // Initialize runs after Load and before the item-to-command lookups below.
            hart.Initialize();
            strings.Load("_1033.Application.lang");

            // Only variables whose Source is Device are required to map to HART commands.
            var variables = fda.GetSection("variableSection").Children.OfType<VariableDefinition>().Where(v => v.Source == "Device").ToList();
            // A fixed count fails the test when device variables are added or dropped, and not
            // only when one loses its command.
            Assert.Equal(301, variables.Count);
            foreach (VariableDefinition variable in variables)
            {
                // An empty name means no command was found, and read-only variables need only a
                // read command. A label counts as translated when the lookup returns something
                // other than the key itself.
                Assert.True(hart.GetReadCommandNameForItem(variable.Name) != string.Empty, variable.Name);
                Assert.True(variable.Access == "Read" || hart.GetWriteCommandNameForItem(variable.Name) != string.Empty, variable.Name);
                Assert.True(strings.GetString(variable.Label) != variable.Label, variable.Label);
            }
            Assert.Equal("WritePVUnits", hart.GetWriteCommandNameForItem("PressureUnit"));
            Assert.Equal("SOLRELIO.Controls.DateDataItem", fda.GetConfigElementType(fda.GetVariableDefinition("Date").TypeOf).FullName);
            // Every uploaded, downloaded or change-counted item must name a defined variable.
            foreach (string item in fda.GetUploadItemCollection().Concat(fda.GetDownloadItemCollection()).Select(i => i.Name)
                .Concat(fda.GetSection("changeCounterConfigurationSection").GetElement("ConfigChangeCounter").Children.Select(c => c.Name)))
            {
                Assert.True(fda.GetVariableDefinition(item) != null, item);
            }
        }

        [Theory]
        [InlineData("4000", "1.0.2", "1c16dc678a8257c3", new[]
        {
            "Manufacturer=24609", "DeviceType=57633", "SoftwareRevision=40", "ConfigChangeCounter=0", "Tag=PT-101",
            "Message=SERIES 4000 TRANSMITTER", "Date=2024-01-15", "PVDamping=0.5", "PVLowerSensorLimit=-1",
            "languageISO_CODE_1=DE", "MaxUpdatePeriod_3=960000", "FreeTankValuesY0=2.5", "DPFreeTankValuesX0=100"
        })]
        [InlineData("2000", "1.0.1", "5e5db293d40fc81e", new[]
        {
            "Manufacturer=24609", "DeviceType=57632", "SoftwareRevision=5", "PressureUnit=12", "PrimaryVariable=0.25",
            "LoopCurrent=5.6", "LoopCurrentMode=1", "TransferFunction=0", "PVUpperRangeValue=2.5", "PVDamping=0.5",
            "WriteProtect=0", "Distributor=33", "SensorType=1", "TANK_H2_D=2", "TANK_H2_L=1.5"
        })]
        public void Read_commands_of_the_package_round_trip_against_the_simulated_transmitter(string series, string version, string token, string[] expected)
        {
            var log = new CoreTests.Log();
            // Opens a data source for the given series and package that talks to the simulated
            // transmitter.
            var source = Device4000BLTests.Channel.Open(log, series, version, token);
            try
            {
                var items = new ItemCollection();
                foreach (string pair in expected)
                {
                    // The item name is the text before '=', so the read asks for exactly the
                    // listed variables, in that order.
                    items.Add(new Item(pair.Split('=')[0]));
                }

                ItemValueResultCollection values;
                DiagnosticInfoCollection diagnostics;
                Assert.True(StatusCode.IsGood(source.Read(new OperationContext(), items, out values, out diagnostics)));
                // Values come back in request order. Dates are compared as yyyy-MM-dd and
                // everything else as invariant text, so 0.5 and -1 match the expected strings
                // exactly.
                Assert.Equal(expected, values.Select(v => v.Name + "=" + (v.Value is DateTime ? ((DateTime)v.Value).ToString("yyyy-MM-dd") : Convert.ToString(v.Value, CultureInfo.InvariantCulture))));
            }
            finally
            {
                // Stop runs even after a failed assertion, so the data source is always shut down.
                source.Stop();
            }
        }
    }
}
