namespace SOLRELIO.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Linq;
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Configuration;
    using SOLRELIO.Core;
    using SOLRELIO.Util;
    using Xunit;

    public class UiConfigurationTests
    {
        static readonly string Dir = Path.GetDirectoryName(new Uri(typeof(UiConfigurationTests).Assembly.CodeBase).LocalPath);

        static IEnumerable<ConfigurationElement> Descendants(IConfigurationElement element)
        {
            return element.Children.Cast<ConfigurationElement>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }

        static bool Derives(Type type, string baseName)
        {
            for (Type t = type.BaseType; t != null; t = t.BaseType)
            {
                if (t.FullName == baseName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// From the menu items (and the header widgets the view names), through the methods their buttons
        /// launch, UI4000.xml names every method page and mediator of Device4000BL, and every control it
        /// uses has a data template in Controls4000.xaml.
        /// </summary>
        [Fact]
        public void Menu_tree_reaches_every_method_page_and_mediator_of_Device4000BL()
        {
            var log = new CoreTests.Log();
            var package = PackageTests.Package(log);
            var ui = new UIConfiguration(new TypeLoader(package, log), log);
            Assert.True(ui.Load("UI4000.xml"));

            var open = new Queue<string>(Descendants(ui.GetMenuGroupDefinition()).Where(m => m.TypeOf != "Menu").Select(m => m.Name)
                .Concat(new[] { "HeaderWidget4000", "HeaderWidget4000TT", "HeaderWidget4000DP" }));
            var seen = new HashSet<string>();
            var reached = new List<ConfigurationElement>();
            while (open.Count > 0)
            {
                string name = open.Dequeue();
                ControlDefinition widget = ui.GetWidgetDefinition(name);
                Assert.True(widget != null, name);
                if (!seen.Add(name))
                {
                    continue;
                }
                reached.Add(widget);
                foreach (ConfigurationElement element in Descendants(widget))
                {
                    reached.Add(element);
                    var launch = element as MethodOperationDefinition;
                    if (launch != null)
                    {
                        open.Enqueue(launch.Widget);
                    }
                }
            }
            var named = reached.Select(e => e.Type).Where(t => t != null && t.EndsWith(", Device4000BL")).Select(t => t.Split(',')[0]).Distinct();

            Type[] types;
            try
            {
                types = Assembly.LoadFrom(Path.Combine(Dir, "Device4000BL.dll")).GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(t => t != null).ToArray();
            }
            var pagesAndMediators = types.Where(t => Derives(t, "SOLRELIO.Controls.MethodPage") || Derives(t, "SOLRELIO.DeviceUI.Mediators.WidgetMediatorBase")).Select(t => t.FullName);
            Assert.Equal(32, pagesAndMediators.Count());
            Assert.Equal(pagesAndMediators.OrderBy(n => n), named.OrderBy(n => n));

            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            var templates = XDocument.Load(package.GetFileStream("Controls4000.xaml")).Root.Elements().Select(t => (string)t.Attribute(x + "Key"));
            Assert.Empty(reached.OfType<ControlDefinition>().Where(c => c.TypeOf != "View").Select(c => c.TypeOf).Distinct().Except(templates));
        }
    }
}
