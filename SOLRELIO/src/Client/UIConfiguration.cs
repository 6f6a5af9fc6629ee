/*
 * Looks up UI definitions by name in the loaded UI configuration: widget control definitions from
 * the widget section and menu group definitions from the navigation section. Both lookups go
 * through the base class's GetSection, then GetElement, then an as-cast. On a failure they log an
 * error and return null instead of throwing, so callers must check the result. The base class has
 * to have loaded the configuration before either lookup can find anything.
 */
using System;
using SOLRELIO.Configuration;
using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.Feature;
using SOLRELIO.UI;
using SOLRELIO.Device;

namespace SOLRELIO.Client
{
    public class UIConfiguration : SOLRELIO.Configuration.Configuration
    {
        #region Constants

        /// <summary>
        /// Section names exactly as they must appear in the UI configuration file; both lookups
        /// depend on them matching.
        /// </summary>
        const string WIDGET_SECTION = "widgetSection";
        const string NAVIGATION_SECTION = "navigationSection";
        

        #endregion


        /// <summary>
        /// Passes the type loader and logger straight to the base Configuration, which provides the
        /// _Log and GetSection used below.
        /// </summary>
        public UIConfiguration(SOLRELIO.Util.ITypeLoader typeLoader, SOLRELIO.Util.ILogger logger)
            : base(typeLoader,logger)
        {

        }


        public SOLRELIO.Common.ControlDefinition GetWidgetDefinition(string name)
        {
            SOLRELIO.Common.ControlDefinition controlDef = null;
            // A null or empty name is rejected before any section lookup, so it is logged and null
            // is returned.
            if(String.IsNullOrEmpty(name))
            {
                _Log.Error("DeviceConfiguration::GetWidgetDefinition: GetWidget Definition is failed. Widget name is Empty or Null", SOLRELIO.Util.LogType.Application);
                return controlDef;
            }

            SOLRELIO.Configuration.Section section = GetSection(WIDGET_SECTION);
            if (section == null)
            {
                _Log.Error(String.Format("DeviceConfiguration::GetWidgetDefinition: GetWidget Definition is failed. Unable to find the section {0} in UI Configuration File", WIDGET_SECTION), SOLRELIO.Util.LogType.Application);
                return controlDef;
            }

            // Because of the as-cast, an element that exists under this name but is not a
            // ControlDefinition is reported the same way as a missing one.
            controlDef = section.GetElement(name) as SOLRELIO.Common.ControlDefinition;
            if (controlDef == null)
            {
                _Log.Error(String.Format("DeviceConfiguration::GetWidgetDefinition: GetWidget Definition is failed. Unable to find the widget {0} in UI Configuration File", name), SOLRELIO.Util.LogType.Application);   
            }

            return controlDef;
        }

        /// <summary>
        /// Unlike GetWidgetDefinition, the name is not checked for empty here; called with no
        /// argument it looks up "MainMenuGroup", and a wrong element type also yields null.
        /// </summary>
        public SOLRELIO.Common.MenuGroupDefinition GetMenuGroupDefinition(string name = "MainMenuGroup")
        {
            SOLRELIO.Common.MenuGroupDefinition menuGroupDef = null;

            SOLRELIO.Configuration.Section section = GetSection(NAVIGATION_SECTION);
            if (section == null)
            {
                _Log.Error(String.Format("DeviceConfiguration::GetMenuGroupDefinition: Get MenuGroupDefinition Definition is failed. Unable to find the section {0} in the UI Configuration File", name), SOLRELIO.Util.LogType.Application);
                return menuGroupDef;
            }

            menuGroupDef = section.GetElement(name) as SOLRELIO.Common.MenuGroupDefinition;
            if (menuGroupDef == null)
            {
                _Log.Error(string.Format("DeviceConfiguration::GetMenuGroupDefinition: Get MenuGroupDefinition Definition is failed. Unable to find the menu group {0} in UI Configuration File", name), SOLRELIO.Util.LogType.Application);
            }

            return menuGroupDef;
        }

  

   }
}
