/*
 * Declares alert-related configuration elements that store string settings under ConfigXMLField
 * keys and add no behaviour beyond holding properties. AlertDefinition carries an alert's text,
 * code, resolution, severity, image and linked widget. AlertConditionDefinition inherits every one
 * of those keys unchanged. AlertLinkDefinition pairs a link with a description, and
 * AlertConditionsDefinition declares nothing of its own.
 */
using System;

using SOLRELIO.Common;
using SOLRELIO.Configuration;


namespace SOLRELIO.Controls
{
    [Serializable]
    public class AlertDefinition : ConfigurationElement
    {
        #region FIELDS
        /// <summary>
        /// Each backing field starts as an empty string, so reading an unconfigured property yields
        /// "" rather than null.
        /// </summary>
        private string _alertCode = string.Empty;
        private string _resolution = string.Empty;
        private string _imageSource = string.Empty;
        private string _additionalInfoWidget = string.Empty;
        private string _severity = string.Empty;
        private string _Description = string.Empty;

        #endregion

        #region PROPERTIES
        [ConfigXMLField("description")]
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        [ConfigXMLField("alertCode")]
        public string AlertCode
        {
            get { return _alertCode; }
            set { _alertCode = value; }
        }
        [ConfigXMLField("resolution")]
        public string Resolution
        {
            get { return _resolution; }
            set { _resolution = value; }
        }

        [ConfigXMLField("additionalInfoWidget")]
        public string AdditionalInfoWidget
        {
            get { return _additionalInfoWidget; }
            set { _additionalInfoWidget = value; }
        }

        [ConfigXMLField("imgSource")]
        public string ImageSource
        {
            get { return _imageSource; }
            set { _imageSource = value; }
        }

        [ConfigXMLField("severity")]
        public string Severity
        {
            get { return _severity; }
            set { _severity = value; }
        }

        /// <summary>
        /// Unlike the properties above, this auto-property has no initialised backing field, so it
        /// stays null until assigned.
        /// </summary>
        [ConfigXMLField("includeIf")]
        public string IncludeIf { get; set; }

        #endregion
    }

    [Serializable]
    public class AlertLinkDefinition : ConfigurationElement
    {
        #region PROPERTIES
        /// <summary>
        /// Both link properties are null until set.
        /// </summary>
        [ConfigXMLField("link")]
        public string WidgetLink { get; set; }

        [ConfigXMLField("description")]
        public string Description { get; set; }
        #endregion
    }

    [Serializable]
    public class AlertConditionsDefinition : ConfigurationElement
    {
    }

    /// <summary>
    /// Empty body: a condition is an AlertDefinition under another type name.
    /// </summary>
    [Serializable]
    public class AlertConditionDefinition : AlertDefinition
    {
    }
}
