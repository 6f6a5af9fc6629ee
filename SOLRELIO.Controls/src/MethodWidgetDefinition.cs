/*
 * Extends WidgetDefinition with two string keys, both null unless configured; all other defaults
 * come from the WidgetDefinition constructor.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
namespace SOLRELIO.Controls
{
    [Serializable]
    public class MethodWidgetDefinition : WidgetDefinition
    {
        #region PROPERTIES
        [ConfigXMLField("defaultMethodPage")]
        public string DefaultMethodPage { get; set; }
        [ConfigXMLField("abortMethodType")]
        public string AbortMethodType { get; set; }
        #endregion


    }
}
