/*
 * Tests that build SOLRELIO's configuration and a server device from the in-memory FDA document
 * below, with no files or assemblies on disk. They check how configuration sections load, how
 * feature expressions are evaluated, how floats are formatted, how range validators decide, and
 * how named properties round-trip through XML. Device() wires the logger, package and type loader
 * into the container before ServerDevice.Initialize, and each test builds its own device, so no
 * state is shared between tests.
 */
namespace SOLRELIO.Tests
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;
    using SOLRELIO.Common;
    using SOLRELIO.Configuration;
    using SOLRELIO.Core;
    using SOLRELIO.Device;
    using SOLRELIO.Feature;
    using SOLRELIO.Formatters;
    using SOLRELIO.Util;
    using SOLRELIO.Validators;
    using Xunit;

    public class CoreTests
    {
        /// <summary>
        /// Every custom section of the document is read by this same parser type; only the element
        /// types declared in configurationElementTypeSection tell them apart.
        /// </summary>
        const string Sp = "SOLRELIO.Configuration.SmartParserSection, SOLRELIO";
        /// <summary>
        /// The '+' is the CLR separator for a nested type, so this names the Flag class below
        /// inside the test assembly.
        /// </summary>
        const string FlagType = "SOLRELIO.Tests.CoreTests+Flag, SOLRELIO.Tests";

        /// <summary>
        /// In featureSection, A is "on" and B and C are "off", which gives every expression test
        /// the values A=true, B=false, C=false. Pressure holds a variable and a nested group, so
        /// the loader must keep both nesting and order.
        /// </summary>
        static readonly string Fda =
            "<configuration>\n <configSections>\n" +
            "  <section name='configurationElementTypeSection' type='SOLRELIO.Configuration.ConfigurationElementTypeSection, SOLRELIO'/>\n" +
            "  <section name='typeSection' type='" + Sp + "'/>\n  <section name='featureSection' type='" + Sp + "'/>\n" +
            "  <section name='formatterSection' type='" + Sp + "'/>\n  <section name='variableSection' type='" + Sp + "'/>\n" +
            " </configSections>\n <configurationElementTypeSection>\n" +
            "  <add typeof='type' name='TD' type='SOLRELIO.Configuration.TypeDefinition, SOLRELIO'/>\n" +
            "  <add typeof='type' name='Feature' type='SOLRELIO.Common.FeatureDefinition, SOLRELIO'/>\n" +
            "  <add typeof='type' name='Formatter' type='SOLRELIO.Common.FormatterDefinition, SOLRELIO'/>\n" +
            "  <add typeof='type' name='group' type='SOLRELIO.Configuration.ConfigurationElement, SOLRELIO'/>\n" +
            "  <add typeof='type' name='Var' type='SOLRELIO.Common.VariableDefinition, SOLRELIO'/>\n" +
            " </configurationElementTypeSection>\n" +
            " <typeSection>\n  <add typeof='TD' name='Float' type='SOLRELIO.Formatters.FloatFormatter, SOLRELIO'/>\n </typeSection>\n" +
            " <featureSection>\n  <add typeof='Feature' name='A' value='on' type='" + FlagType + "'/>\n" +
            "  <add typeof='Feature' name='B' value='off' type='" + FlagType + "'/>\n" +
            "  <add typeof='Feature' name='C' value='off' type='" + FlagType + "'/>\n </featureSection>\n" +
            " <formatterSection>\n  <add typeof='Formatter' name='Float' type='SOLRELIO.Formatters.FloatFormatter, SOLRELIO'/>\n </formatterSection>\n" +
            " <variableSection>\n  <group name='Pressure'>\n   <add typeof='Var' name='PVDamping' dataType='Float'/>\n" +
            "   <group name='Limits'>\n    <add typeof='Var' name='PVUpperSensorLimit' dataType='Float'/>\n   </group>\n  </group>\n" +
            "  <add typeof='Var' name='PressureUnit' dataType='Byte'/>\n </variableSection>\n</configuration>\n";

        /// <summary>Logger that drops every message.</summary>
        public class Log : ILogger
        {
            public void Debug(string message, LogType type = LogType.Application) { }
            public void Info(string message, LogType type = LogType.Application) { }
            public void Warning(string message, LogType type = LogType.Application) { }
            public void Error(string message, LogType type = LogType.Application) { }
            public void Fatal(string message, LogType type = LogType.Application) { }
            public void Exception(string message, Exception ex, LogType type = LogType.Application) { }
            public void EnterBlockMessage(string message, LogType type = LogType.Application) { }
            public void LeaveBlockMessage(string message, LogType type = LogType.Application) { }
        }

        /// <summary>Package holding one file; assemblies are found by name.</summary>
        public class Package : IDPIPackage
        {
            public string Content;
            public string AppplicationPath => "none";
            /// <summary>
            /// Combines the path and touches no disk; "none" is never opened by these tests.
            /// </summary>
            public string GetFileAbsoultePath(string relativePath) => Path.Combine("none", relativePath);
            public StreamReader GetFileStreamReader(string relativePath) => null;
            public Stream GetFileStream(string relativePath) => null;
            /// <summary>
            /// Answers every path with the same text, so the FDA.xml named in Device() resolves to
            /// Fda.
            /// </summary>
            public string GetFileContent(string relativePath) => Content;
            public byte[] GetFileBinaryData(string relationPath) => null;
            /// <summary>
            /// Returns the name unchanged, so type strings load by the assembly names written in
            /// Fda.
            /// </summary>
            public string GetAssemblyFullName(string name) => name;
            public bool Load() => true;
        }

        /// <summary>Feature enabled when its configured value is "on".</summary>
        public class Flag : FeatureBase
        {
            string _Value;
            public Flag(string name, string value, IDeviceBase device, ILogger logger) : base(name, device, logger) { _Value = value; }
            public override void Read() { }
            /// <summary>
            /// Ignores the name asked about, so a Flag reports only its own configured value.
            /// </summary>
            public override bool IsFeatureEnabled(string name) => _Value == "on";
        }

        public CoreTests()
        {
            // Pins the culture so '.' is the decimal separator that the expected strings below are
            // written with.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// Builds a fresh device on each call, so one test's features or formatters cannot leak
        /// into another.
        /// </summary>
        static ServerDevice Device()
        {
            var log = new Log();
            var container = new SOLRELIOContainer(log);
            var package = new Package { Content = Fda };
            container.RegisterInstance<ILogger>(log);
            container.RegisterInstance<IDPIPackage>(package);
            container.RegisterInstance<ITypeLoader>(new TypeLoader(package, log));
            var definition = new DeviceDefinition { Name = "Device" };
            // The client device points at FDA.xml, which the Package answers with Fda, so
            // Initialize sees the sections declared there.
            definition.AddElement(new ClientDeviceDefinition { Name = "ClientDevice", FDAConfigurationPath = "FDA.xml" });
            var device = new ServerDevice(definition, container, null);
            device.Initialize();
            return device;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Configuration_loads_sections_types_and_nested_children_as_written(bool compact)
        {
            var log = new Log();
            // The compact form drops all whitespace between tags, so the test shows that loading
            // does not depend on whitespace text nodes.
            var package = new Package { Content = compact ? Regex.Replace(Fda, @">\s+<", "><") : Fda };
            var config = new FDADeviceConfiguration(new TypeLoader(package, log), log);

            Assert.True(config.Load("FDA.xml"));
            foreach (var name in new[] { "configurationElementTypeSection", "typeSection", "featureSection", "formatterSection", "variableSection" })
            {
                Assert.True(config.HasSection(name), name);
            }
            var elementType = config.GetSection("configurationElementTypeSection").GetElement("Var") as ElementTypeDefinition;
            // The element type's TargetType must come from the type attribute of the 'Var' entry.
            Assert.Equal(typeof(VariableDefinition), elementType.TargetType);
            Assert.Equal(typeof(FloatFormatter), config.GetConfigElementType("Float"));

            var variables = config.GetSection("variableSection");
            // Children must keep the document's order; a nested group counts as one child next to
            // plain variables.
            Assert.Equal(new[] { "Pressure", "PressureUnit" }, variables.Children.Select(c => c.Name));
            var pressure = variables.GetElement("Pressure");
            Assert.Equal(new[] { "PVDamping", "Limits" }, pressure.Children.Select(c => c.Name));
            var limit = pressure.GetElement("Limits").GetElement("PVUpperSensorLimit") as VariableDefinition;
            Assert.Equal("Float", limit.DataType);
        }

        /// <summary>
        /// With A=true and B=false, "A Or B And C" gives true only if And binds tighter than Or: A
        /// Or (B And C) is true, while the left-to-right reading (A Or B) And C would be false. The
        /// row "A Or B And B And B" tells the two readings apart in the same way.
        /// </summary>
        [Theory]
        [InlineData("A And (B Or Not C)", true)]
        [InlineData("A And (B Or C)", false)]
        [InlineData("Not A Or B", false)]
        [InlineData("B Or Not (A And C)", true)]
        [InlineData("A Or B And C", true)]
        [InlineData("A And B Or C", false)]
        [InlineData("A Or B And B And B", true)]
        public void Feature_expression_is_evaluated_over_configured_features(string expression, bool expected)
        {
            Assert.Equal(expected, Device().IsFeatureSetMatch(expression));
        }

        /// <summary>
        /// The value "12.3456" rounds to "12.35" under "0.00"; a 13-digit value is expected in
        /// exponent form, and text that does not parse comes back unchanged.
        /// </summary>
        [Theory]
        [InlineData("12.3456", "0.00", "12.35")]
        [InlineData("1234567890123", "0.00", "1.23457e+012")]
        [InlineData("abc", "0.00", "abc")]
        public void Float_formatter_formats_good_input_and_returns_bad_input_unchanged(string value, string format, string expected)
        {
            Assert.Equal(expected, Device().GetFormattedText("Float", value, format));
        }

        [Theory]
        [InlineData("Float", "99.5", true)]
        [InlineData("Float", "100.5", false)]
        [InlineData("Float", "x", false)]
        [InlineData("Int", "-1", false)]
        [InlineData("Int", "100", true)]
        [InlineData("Int", "5.5", false)]
        public void Range_validator_accepts_only_values_within_min_and_max(string kind, string value, bool expected)
        {
            // Both validators are built with a null first argument and have their bounds set
            // through Definition instead.
            Validator validator = kind == "Float" ? (Validator)new FloatRangeValidator(null, new Log()) : new IntRangeValidator(null, new Log());
            // The bounds are inclusive, so "100" passes while "-1" and "100.5" fail; "5.5" fails
            // the Int check because it is not an integer, and "x" fails as non-numeric.
            validator.Definition = new RangeValidatorDefinition { minValue = "0", maxValue = "100" };
            Assert.Equal(expected, validator.isValid(value));
        }
        [Fact]
        public void Named_properties_keep_their_pairs_through_xml_serialization()
        {
            // The last pair has a second '=' in its value, so the round trip must keep such text
            // however Split divides it.
            NamedProperties properties = NamedProperties.Split("Port=COM1;Address=0;Name=a=b");
            NamedProperties back = Serializer<NamedProperties>.Deserialize(Serializer<NamedProperties>.Serialize(properties));
            // The check compares ToString output, so any pair order or value change made by
            // serialization would fail it.
            Assert.Equal(properties.ToString(), back.ToString());
        }
    }
}
