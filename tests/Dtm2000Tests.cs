/*
 * Runs the 2000 series DTM through the Run and Value helpers imported from Dtm4000Tests, passing
 * series "2000" each time. The jobs covered are type and identification information, connecting,
 * upload, download, compare, printed reports, dataset save and load, and the function list printed
 * by Program.Main. Tests that need a different transmitter use a temporary copy of Device2000.xml
 * with one value attribute replaced. The last test loads the package configuration directly and
 * checks that menus, buttons, widgets, templates, variables, mediator and method-page types,
 * strings and icons refer to one another. The shared "Dtm" collection keeps these tests from
 * running alongside Dtm4000Tests.
 */
namespace SOLRELIO.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using DPI.DTM;
    using Frame;
    using Jigfdt.Fdt100;
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Configuration;
    using SOLRELIO.Controls;
    using SOLRELIO.Core;
    using SOLRELIO.Localization;
    using SOLRELIO.UI;
    using SOLRELIO.Util;
    using Xunit;
    using static Dtm4000Tests;

    /// <summary>
    /// The 2000 DTM's jobs, driven the way examples/Frame drives them against the simulated transmitter.
    /// Jobs whose path is the 4000's (read and write) are left to Dtm4000Tests.
    /// </summary>
    [Collection("Dtm")]
    public class Dtm2000Tests
    {
        /// <summary>
        /// Directory the test host runs from, where Device2000.xml and the 2000 package are found.
        /// </summary>
        static string Bin => AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>A copy of the simulated transmitter with one value replaced.</summary>
        static string Device(string name, string value)
        {
            // The file name joins the name and value, e.g. Device2000SoftwareRevision7.xml, so
            // each variant gets its own temporary file.
            string file = Path.Combine(Path.GetTempPath(), "Device2000" + name + value + ".xml");
            XDocument device = XDocument.Load(Path.Combine(Bin, "Device2000.xml"));
            // Single throws unless exactly one value element has that name, so a misspelt name
            // fails here rather than leaving the copy unchanged.
            device.Descendants("value").Single(V => (string)V.Attribute("name") == name).SetAttributeValue("value", value);
            device.Save(file);
            return file;
        }

        [Fact]
        public void TypeInformationAndIdentificationNameThe2000()
        {
            string info = null, identification = null;
            Run((dtm, frame) =>
            {
                info = dtm.GetInformation();
                identification = ((IDtmInformation2)dtm).GetDeviceIdentificationInformation(string.Empty, EnumUtility.GetEnumDescription(Protocols.HART));
            }, series: "2000");
            Assert.Contains("<DtmDeviceType deviceTypeId=\"57632\">", info);
            // The icon path must name a file that exists on disk, not merely be present in the
            // XML.
            Assert.True(File.Exists((string)XDocument.Parse(info).Descendants().Single(E => E.Name.LocalName == "DeviceIcon").Attribute("path")));
            // Identification lists software revisions 2 to 5, in that order; revision 7 is refused
            // by the connect test below.
            Assert.Equal(new[] { "2", "3", "4", "5" }, XDocument.Parse(identification).Descendants()
                .Where(E => E.Name.LocalName == "DeviceIdentification").Select(E => (string)E.Attribute("softwareRevision")));
        }

        [Fact]
        public void ConnectAcceptsTheTransmitterAndDisconnects()
        {
            Run((dtm, frame) =>
            {
                Assert.True(dtm.GoOnline("c"));
                Assert.True(dtm.GoOffline("d"));
            }, series: "2000");
        }

        [Theory]
        [InlineData("Manufacturer", "38", "is not a Zendazo Series 2000 HART transmitter")]
        [InlineData("SoftwareRevision", "7", "has software revision 7, which this DTM does not support")]
        public void ConnectRefusesAnotherDevice(string name, string value, string message)
        {
            // Connecting to the changed transmitter fails, and its reason reaches the error event
            // that the frame prints.
            string printed = Run((dtm, frame) => Assert.False(dtm.GoOnline("c")), Device(name, value), series: "2000");
            Assert.Contains("event: error: ", printed);
            Assert.Contains(message, printed);
        }

        [Fact]
        public void UploadTakesTheTransmitterValuesIntoTheDataset()
        {
            string printed = Run((dtm, frame) =>
            {
                // The dataset starts at 0.5 while the changed transmitter holds 1.25, so reading
                // 1.25 after upload shows the transmitter value was taken.
                Assert.Equal("0.5", Value(dtm, false, "PVDamping"));
                Assert.True(dtm.GoOnline("c"));
                Assert.True(dtm.UploadRequest("u"));
                // Upload runs in the background; the frame signals Finished when it ends, and the
                // wait gives up after one minute.
                Assert.True(frame.Finished.WaitOne(60000));
                Assert.Equal("1.25", Value(dtm, false, "PVDamping"));
            }, Device("PVDamping", "1.25"), series: "2000");
            Assert.Contains("event: upload finished (u): True", printed);
        }

        [Fact]
        public void DownloadWritesTheDatasetToTheTransmitter()
        {
            string printed = Run((dtm, frame) =>
            {
                // Writing with false changes only the offline dataset, so the online read of 3.5
                // after download shows the dataset reached the transmitter.
                Assert.Equal(0, Program.Write(dtm, false, new List<string> { "PVDamping=3.5" }));
                Assert.True(dtm.GoOnline("c"));
                Assert.True(dtm.DownloadRequest("d"));
                Assert.True(frame.Finished.WaitOne(60000));
                Assert.Equal("3.5", Value(dtm, true, "PVDamping"));
            }, series: "2000");
            Assert.Contains("event: download finished (d): True", printed);
        }

        [Fact]
        public void CompareReportsNoConnectionEqualityAndDifferences()
        {
            string offline = null, equal = null, different = null;
            Run((dtm, frame) =>
            {
                // Compare is called before connecting, after a fresh upload, and after an offline
                // change. The transmitter keeps 0.5, so the last compare lists 4 against 0.5.
                offline = dtm.Compare();
                Assert.True(dtm.GoOnline("c"));
                Assert.True(dtm.UploadRequest("u"));
                Assert.True(frame.Finished.WaitOne(60000));
                equal = dtm.Compare();
                Assert.Equal(0, Program.Write(dtm, false, new List<string> { "PVDamping=4" }));
                different = dtm.Compare();
            }, series: "2000");
            Assert.Contains("reason=\"noConnection\"", offline);
            Assert.Contains("compareResult=\"equal\"", equal);
            Assert.Contains("name=\"PVDamping\" values=\"Dtm value = 4, Device value = 0.5\"", different);
        }

        [Fact]
        public void PrintLabelsTheTankDimensionsOfTheTransferFunction()
        {
            string cone = null, sphere = null;
            Run((dtm, frame) =>
            {
                Assert.True(dtm.GoOnline("c"));
                // TransferFunction is written online; the report for 2 labels cone dimensions, and
                // the report for 3 labels sphere dimensions and drops the cone labels.
                Assert.Equal(0, Program.Write(dtm, true, new List<string> { "TransferFunction=2" }));
                cone = dtm.GetDocumentation("DeviceReport");
                Assert.Equal(0, Program.Write(dtm, true, new List<string> { "TransferFunction=3" }));
                sphere = dtm.GetDocumentation("DeviceReport");
            }, series: "2000");
            Assert.Contains("<Item name=\"TANK_H1\" label=\"Cone height\" value=\"1\" unit=\"m\"", cone);
            Assert.Contains("<Item name=\"TANK_H2_L\" label=\"Sphere diameter\" value=\"1.5\" unit=\"m\"", sphere);
            Assert.DoesNotContain("Cone height", sphere);
        }

        [Fact]
        public void DatasetIsSavedAndLoadedThroughTheFrame()
        {
            string data = Path.Combine(Path.GetTempPath(), "Dataset2000.xml");
            // Deleting first keeps a file left by an earlier run from satisfying the load below.
            File.Delete(data);
            Run((dtm, frame) =>
            {
                Assert.Equal(0, Program.Write(dtm, false, new List<string> { "PVDamping=7" }));
                // The frame writes the dataset to the data file, and the second Run starts a new
                // DTM from that file to read 7 back.
                Assert.True(frame.SaveRequest("Frame"));
            }, dataFile: data, series: "2000");
            Run((dtm, frame) => Assert.Equal("7", Value(dtm, false, "PVDamping")), dataFile: data, series: "2000");
        }

        [Fact]
        public void FunctionsOpenTheControlWithItsViewDefinition()
        {
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            // Program.Main prints its results to the console, so output is captured and the
            // previous writer is restored in the finally block, even if Main throws.
            Console.SetOut(output);
            try
            {
                // Lists the functions, then opens OnlineParameterize on the 2000 series; a return
                // of 0 is the success code the asserts rely on.
                Assert.Equal(0, Program.Main(new[] { "--series", "2000", "functions", "open", "OnlineParameterize" }));
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("<Function functionId=\"About\" applicationId=\"About\" />", output.ToString());
            Assert.Contains("control: ZENDAZO.DTM2000.UI.V1 (DTM2000.DTM2000ActiveXControl)", output.ToString());
            Assert.Contains("DtmName: Zendazo Series 2000 HART", output.ToString());
            Assert.Contains("<Mode>Online</Mode><ApplicationID>OnlineParameterize</ApplicationID><Menu>MainMenuGroup</Menu>", output.ToString());
        }

        /// <summary>
        /// The menu tree reaches every page, every button launches a method widget, every page, mediator and
        /// method page type loads, every element has its data template and every data item its variable, and
        /// every string and status or device icon the controls name is in the package.
        /// </summary>
        [Fact]
        public void UserInterfaceConfigurationJoinsPagesMethodsAndTypes()
        {
            var log = new CoreTests.Log();
            // Loads the package from the test directory without starting a DTM, so only its
            // configuration files are checked.
            var package = new DPIPackage(new AssemblyPackageInformation("Device2000Package", "1.0.1", "5e5db293d40fc81e", Bin), log);
            Assert.True(package.Load());
            var types = new TypeLoader(package, log);
            var ui = new UIConfiguration(types, log);
            var fda = new FDADeviceConfiguration(types, log);
            Assert.True(ui.Load("UI2000.xml") && fda.Load("FDA2000.xml"));
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            // The x:Key of each top-level resource in Controls2000.xaml; control types are checked
            // against these as data template names.
            var templates = XDocument.Load(package.GetFileStream("Controls2000.xaml")).Root.Elements().Select(E => (string)E.Attribute(x + "Key")).ToList();

            Func<IConfigurationElement, IEnumerable<IConfigurationElement>> all = null;
            // Yields an element followed by all of its descendants, depth first. The variable is
            // first set to null so that the lambda can call itself.
            all = E => new[] { E }.Concat(E.Children.SelectMany(C => all(C)));
            // Leaf menu items only, since menus that hold other items are excluded; each leaf must
            // name a widget definition.
            var menuItems = all(ui.GetMenuGroupDefinition()).OfType<MenuItemDefinition>().Where(M => !(M is MenuDefinition)).ToList();
            Assert.Equal(4, menuItems.Count);
            Assert.All(menuItems, M => Assert.IsType<WidgetDefinition>(ui.GetWidgetDefinition(M.Name)));
            foreach (IConfigurationElement widget in ui.GetSection("widgetSection").Children)
            {
                // Each button's Action names an element under its widget's EventSubscription, and
                // that element must have exactly one child operation. An operation that is not a
                // pop-up is cast to MethodOperationDefinition, so any other kind fails with an
                // InvalidCastException.
                foreach (IConfigurationElement operation in all(widget).OfType<ButtonDefinition>().Select(B => widget.GetElement("EventSubscription").GetElement(B.Action).Children.Single()))
                {
                    if (operation is PopUpOperationDefinition)
                        Assert.IsType<WidgetDefinition>(ui.GetWidgetDefinition(((PopUpOperationDefinition)operation).Widget));
                    else
                        Assert.IsType<MethodWidgetDefinition>(ui.GetWidgetDefinition(((MethodOperationDefinition)operation).Widget));
                }
            }
            var elements = ui.GetSection("widgetSection").Children.SelectMany(W => all(W)).ToList();
            // Every control except a view needs a template keyed by its TypeOf.
            Assert.All(elements.OfType<ControlDefinition>().Where(C => !(C is ViewDefinition)), C => Assert.Contains(((ConfigurationElement)C).TypeOf, templates));
            // Controls of the editing types must bind to a variable defined in the FDA
            // configuration.
            Assert.All(elements.OfType<ControlDefinition>().Where(C => new[] { "Text", "Select", "ValueText", "RadioButton" }.Contains(((ConfigurationElement)C).TypeOf)), C => Assert.NotNull(fda.GetVariableDefinition(C.DataItem)));
            // Each mediator type must load and implement IWidgetMediator; the type name is passed
            // as the failure message.
            Assert.All(elements.OfType<WidgetMediatorDefinition>().Where(M => !(M is WidgetMediatorsDefinition)), M => Assert.True(typeof(IWidgetMediator).IsAssignableFrom(types.LoadType(M.Type)), M.Type));
            foreach (MethodWidgetDefinition method in elements.OfType<MethodWidgetDefinition>())
            {
                // The first child of a method widget holds its pages.
                var pages = ((MethodPagesDefinition)method.Children.First()).Children.Cast<MethodPageDefinition>().ToList();
                Assert.Contains(pages, P => P.Name == method.DefaultMethodPage);
                Assert.All(pages, P => Assert.IsType<MethodPageLayoutDefinition>(method.View.GetElement(P.Name)));
                // A NextPage, where set, must name a page of the same method.
                Assert.All(pages.Where(P => P.NextPage != null), P => Assert.Contains(pages, N => N.Name == P.NextPage));
                Assert.All(pages.Where(P => P.Type != null), P => Assert.True(typeof(IMethodPage).IsAssignableFrom(types.LoadType(P.Type)), P.Type));
            }

            var strings = new ResourceProvider(log, package);
            Assert.True(strings.Load("_1033.Application.lang"));
            // A key counts as found when GetString answers something other than the key itself.
            Assert.All(new[] { "res_ApplyMsgbox", "res_TransmitterRejected", "res_Parameter", "res_EmptyValueisNotAllowed", "res_EmptyValueNotAllowed",
                "res_Error", "res_Value_Changed", "res_Insecure_Value", "res_Dynamic_Value", "res_Warning" }, K => Assert.NotEqual(K, strings.GetString(K)));
            // Icons named by the controls must be files inside the package.
            Assert.All(new[] { "Error.ico", "Edit.ico", "Warning.ico", "onload.ico", "onread.ico", "device4000small.ico" }, I => Assert.NotNull(package.GetFileStream(I)));
        }
    }
}
