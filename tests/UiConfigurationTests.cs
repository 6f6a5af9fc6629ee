/*
 * Checks the 4000 package's UI configuration against the compiled Device4000BL assembly and the
 * control templates. Descendants flattens an element tree depth first, and Derives tests a type's
 * base chain by full name. The single test combines them: a breadth-first search collects each
 * mode's reachable widgets, reflection lists the method pages and mediators, and the XAML keys
 * list the available templates.
 */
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
            // Pre-order, depth first: each child comes before its own children, recursively down
            // to the leaves.
            return element.Children.Cast<ConfigurationElement>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }

        static bool Derives(Type type, string baseName)
        {
            // Starts at the base type, so a type never counts as deriving from itself; types are
            // compared by full name, so no reference to the base types is needed.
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
        /// From the menu items of the online and the offline view (and the header widgets the view names),
        /// through the methods and popups their buttons launch, UI4000.xml names every method page and
        /// mediator of Device4000BL, each view only its own mode's mediators, and every control it uses has
        /// a data template in Controls4000.xaml.
        /// </summary>
        [Fact]
        public void Menu_trees_reach_every_method_page_and_mediator_of_Device4000BL_once_per_mode()
        {
            var log = new CoreTests.Log();
            var package = PackageTests.Package(log);
            var ui = new UIConfiguration(new TypeLoader(package, log), log);
            Assert.True(ui.Load("UI4000.xml"));

            var reached = new List<ConfigurationElement>();
            // Breadth-first search over widget names. It starts from every non-Menu item of the
            // menu group plus the three header widgets, and each method or popup operation found
            // queues the widget it launches.
            Func<string, List<string>> reach = menuGroup =>
            {
                var open = new Queue<string>(Descendants(ui.GetMenuGroupDefinition(menuGroup)).Where(m => m.TypeOf != "Menu").Select(m => m.Name)
                    .Concat(new[] { "HeaderWidget4000", "HeaderWidget4000TT", "HeaderWidget4000DP" }));
                var seen = new HashSet<string>();
                var elements = new List<ConfigurationElement>();
                while (open.Count > 0)
                {
                    string name = open.Dequeue();
                    ControlDefinition widget = ui.GetWidgetDefinition(name);
                    // Checked before the seen test, so every reference, repeated or not, must name
                    // an existing widget.
                    Assert.True(widget != null, name);
                    // seen breaks cycles between widgets that launch each other and keeps a
                    // widget's elements from being collected twice.
                    if (!seen.Add(name))
                    {
                        continue;
                    }
                    elements.Add(widget);
                    foreach (ConfigurationElement element in Descendants(widget))
                    {
                        elements.Add(element);
                        if (element is MethodOperationDefinition || element is PopUpOperationDefinition)
                        {
                            open.Enqueue(element is MethodOperationDefinition ? ((MethodOperationDefinition)element).Widget : ((PopUpOperationDefinition)element).Widget);
                        }
                    }
                }
                reached.AddRange(elements);
                // Assembly-qualified names ending in ", Device4000BL" are cut at the first comma,
                // leaving the full type name to compare with the reflected types.
                return elements.Select(e => e.Type).Where(t => t != null && t.EndsWith(", Device4000BL")).Select(t => t.Split(',')[0]).Distinct().ToList();
            };
            // reached collects the elements of both modes for the template check at the end.
            List<string> online = reach("MainMenuGroup"), offline = reach("OfflineMenuGroup");
            Assert.Empty(online.Intersect(new[] { "Device4000BL.OffLineBacklightEnumMediator", "Device4000BL.OfflineReadOutVariableEnumMediator" }));
            Assert.Empty(offline.Intersect(new[] { "Device4000BL.BacklightEnumMediator", "Device4000BL.ReadOutVariableEnumMediator" }));
            // Union drops names used in both modes, so the named set is compared without
            // duplicates.
            var named = online.Union(offline);
            // Each of the two human interface widgets holds exactly five Select or ValueText
            // controls.
            Assert.All(new[] { "HumanInterfaceWidget", "OfflineHumanInterfaceWidget" }, w => Assert.Equal(5, Descendants(ui.GetWidgetDefinition(w)).Count(c => c.TypeOf == "Select" || c.TypeOf == "ValueText")));

            Type[] types;
            try
            {
                types = Assembly.LoadFrom(Path.Combine(Dir, "Device4000BL.dll")).GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // If some types fail to load, the ones that did load are kept, so pages and
                // mediators are still found.
                types = ex.Types.Where(t => t != null).ToArray();
            }
            var pagesAndMediators = types.Where(t => Derives(t, "SOLRELIO.Controls.MethodPage") || Derives(t, "SOLRELIO.DeviceUI.Mediators.WidgetMediatorBase")).Select(t => t.FullName);
            // The count and the ordered comparison together make the assembly's pages and
            // mediators and the names reached from the menus the same set.
            Assert.Equal(32, pagesAndMediators.Count());
            Assert.Equal(pagesAndMediators.OrderBy(n => n), named.OrderBy(n => n));

            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            // Template keys are the x:Key attributes of the dictionary's top-level elements.
            var templates = XDocument.Load(package.GetFileStream("Controls4000.xaml")).Root.Elements().Select(t => (string)t.Attribute(x + "Key"));
            // View elements need no template; every other control type used anywhere in reached
            // must have one.
            Assert.Empty(reached.OfType<ControlDefinition>().Where(c => c.TypeOf != "View").Select(c => c.TypeOf).Distinct().Except(templates));
        }
    }
}
