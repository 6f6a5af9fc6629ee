/*
 * Three configuration elements: ItemDefinition and UpDownGroupDefinition, which declare no fields
 * of their own, and TaskDefinition, which carries an integer priority.
 */
using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    [Serializable]
    #region Item Definition
    public class ItemDefinition : ConfigurationElement
    {
       
    }
    #endregion

    #region Task Definition
    [Serializable]
    public class TaskDefinition : ConfigurationElement
    {
        public TaskDefinition()
        {

        }
        /// <summary>
        /// The only numeric field in this file; the priority attribute is bound to an int rather
        /// than a string.
        /// </summary>
        [ConfigXMLField("priority")]
        public int Priority { get; set; }
    }
    #endregion

    #region UP Down GroupDefinition
    [Serializable]
    public class UpDownGroupDefinition : ConfigurationElement
    {
        public UpDownGroupDefinition()
        {

        }
    }
    #endregion

}
