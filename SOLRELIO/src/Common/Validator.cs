/*
 * Validator configuration elements. The base definition carries an error description, and each
 * subtype adds its own settings: minimum and maximum values, a dependsOn name, minimum and maximum
 * lengths, or a format. Every setting is bound through ConfigXMLField and kept as a string, so any
 * conversion happens wherever the values are used.
 */
using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    [Serializable]
    #region ValidatorDefnition
    public class ValidatorDefinition : ConfigurationElement
    {
        /// <summary>
        /// Starts as String.Empty, so a definition without an errorDescription attribute reads as
        /// empty rather than null.
        /// </summary>
        private string _ErrorDescription = String.Empty;

        [ConfigXMLField("errorDescription")]
        public string ErrorDescription
        {
            set { _ErrorDescription = value;}
            get { return _ErrorDescription; }
        }
    }
    #endregion

    #region RangeValidator
    /// <summary>
    /// Bounds stay as text; for example, FloatRangeValidator parses the incoming value and passes
    /// these strings on for the range comparison.
    /// </summary>
    [Serializable]
    public class RangeValidatorDefinition : ValidatorDefinition
    {
        [ConfigXMLField("minValue")]
        public string minValue { get; set; }
        [ConfigXMLField("maxValue")]
        public string maxValue { get; set; }
    }
    #endregion

    #region DynamicRangeValidatorDefinition
    /// <summary>
    /// Carries only the name in dependsOn; no bounds are stored here.
    /// </summary>
    [Serializable]
    public class DynamicRangeValidatorDefinition : ValidatorDefinition
    {
        [ConfigXMLField("dependsOn")]
        public string dependsOn { get; set; }
    }
    #endregion

    #region LengthValidatorDefinition
    [Serializable]
    public class LengthValidatorDefinition : ValidatorDefinition
    {
        [ConfigXMLField("minLength")]
        public string minLength { get; set; }
        [ConfigXMLField("maxLength")]
        public string maxLength { get; set; }
    }
    #endregion

    #region FormatValidatorDefinition
    [Serializable]
    public class FormatValidatorDefinition : ValidatorDefinition
    {
        [ConfigXMLField("format")]
        public string format { get; set; }
    }
    #endregion
}
