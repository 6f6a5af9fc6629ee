/*
 * Defines widget-level configuration types. WidgetDefinition sets its defaults in the constructor
 * and returns its View child by name. MethodPageLayoutDefinition finds its view by the same name,
 * and finds its subscriptions and mediators by exact runtime type. The other small classes declare
 * at most an includeIf key of their own.
 */
using System;
using System.Linq;

using SOLRELIO.Common;
using SOLRELIO.Configuration;


namespace SOLRELIO.Controls
{
    [Serializable]
    public class WidgetDefinition : ContainerDefinition
    {
        /// <summary>
        /// Base constructors run first, so these values replace any defaults set there;
        /// LoadOnStartup and WidgetType are not set and stay false and null.
        /// </summary>
        public WidgetDefinition()
        {
            //setting some default values
            CanSubscribe = true;
            UpdateInterval = 0;
            SyncDataOnLoad = true;
            LoadAckAll = false;
            Target = "ContentHolderWidget";
            IsSearch = true;
            ShowHeader = true;
            ShowHelp = false;
            base.Value = "0";
            Style = false;
        }

        #region PROPERTIES
        [ConfigXMLField("target")]
        public string Target { get; set; }
        [ConfigXMLField("style")]
        public bool Style { get; set; }
        [ConfigXMLField("showHelp")]
        public bool ShowHelp { get; set; }
        [ConfigXMLField("showHeader")]
        public bool ShowHeader { get; set; }
        [ConfigXMLField("loadAckAll")]
        public bool LoadAckAll { get; set; }
        [ConfigXMLField("isSearch")]
        public bool IsSearch { get; set; }
        [ConfigXMLField("loadOnStartup")]
        public bool LoadOnStartup { get; set; }
        [ConfigXMLField("canSubscribe")]
        public bool CanSubscribe { get; set; }
        [ConfigXMLField("updateInterval")]
        public int UpdateInterval { get; set; }
        [ConfigXMLField("syncDataOnLoad")]
        public bool SyncDataOnLoad { get; set; }
        [ConfigXMLField("widgetType")]
        public string WidgetType { get; set; }
        /// <summary>
        /// Returns the view definition of the control)
        /// </summary>
        public ViewDefinition View
        {
            get
            {
                // Returns null when GetElement returns null or returns something that is not a
                // ViewDefinition.
                return GetElement("View") as ViewDefinition;
            }
        }
        #endregion
    }

    [Serializable]
    public class ViewDefinition : LayoutDefinition
    {
        public ViewDefinition()
        {
            // Gives every view the name "View", the same string that the View properties pass to
            // GetElement.
            base.Name = "View";
        }
    }
    [Serializable]
    public class MethodPageLayoutDefinition : LayoutDefinition
    {
        public ViewDefinition View
        {
            get
            {
                return GetElement("View") as ViewDefinition;
            }
        }
        public SubscriptionCollctionDefinition Subscriptions
        {
            get
            {
                SubscriptionCollctionDefinition ScollObj = null;
                // Compares exact runtime types, so a subclass of SubscriptionCollctionDefinition
                // does not match; only the first match is returned, and no match yields null.
                IConfigurationElement Scoll = (from C in Children where C.GetType() == typeof(SubscriptionCollctionDefinition) select C).FirstOrDefault();
                if (Scoll != null)
                {
                    // This cast cannot fail after the exact-type check, so ScollObj is null only
                    // when no child matched.
                    ScollObj = Scoll as SubscriptionCollctionDefinition;
                }
                return ScollObj;
            }
        }

        public WidgetMediatorsDefinition Mediators
        {
            get
            {
                WidgetMediatorsDefinition wm = null;
                // Uses the same exact-type search, so a plain WidgetMediatorDefinition child, the
                // base of WidgetMediatorsDefinition, is never returned here.
                IConfigurationElement wmIC = (from M in Children where M.GetType() == typeof(WidgetMediatorsDefinition) select M).FirstOrDefault();
                if (wmIC != null)
                {
                    wm = wmIC as WidgetMediatorsDefinition;
                }
                return wm;
            }
        }
    }

    [Serializable]
    public class WidgetMediatorsDefinition : WidgetMediatorDefinition
    {
    }

    [Serializable]
    public class WidgetMediatorDefinition : ConfigurationElement
    {
        [ConfigXMLField("includeIf")]
        public string IncludeIf { get; set; }
    }

    [Serializable]
    public class EventSubscriptionDefinition : ConfigurationElement
    {
    }
    [Serializable]
    public class EventDefinition : ConfigurationElement
    {
        [ConfigXMLField("includeIf")]
        public string IncludeIf { get; set; }
    }

    [Serializable]
    public class SubscriptionCollctionDefinition : ConfigurationElement
    {
    }
}
