/*
 * Describes one page in a page sequence: the next and previous page names as strings, plus flags
 * for last, cancel and condition pages, each false unless configured.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.Configuration;

namespace SOLRELIO.Controls
{
    [Serializable]
    public class MethodPageDefinition : ConfigurationElement
    {
        #region PROPERTIES
        [ConfigXMLField("nextPage")]
        public string NextPage { get; set; }
        [ConfigXMLField("previousPage")]
        public string PreviousPage { get; set; }
        [ConfigXMLField("isLast")]
        public bool IsLast { get; set; }
        [ConfigXMLField("isCancelPage")]
        public bool IsCancelPage { get; set; }
        [ConfigXMLField("isConditionPage")]
        public bool IsConditionPage { get; set; }

        #endregion
    }
}
