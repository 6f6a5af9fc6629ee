/*
 * Hierarchy of expression configuration elements. ExpressionDefinition is the common base.
 * ComparisonExpressionDefinition adds a precondition, a variable name and a dependency name, and
 * EnumEqualExprDefinition inherits those fields unchanged. AndExprDefinition and OrExprDefinition
 * derive from the base directly and declare no fields of their own.
 */
using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// Base Expression Definition
    /// </summary>
    [Serializable]
    public class ExpressionDefinition : ConfigurationElement
    {
        public ExpressionDefinition()
        {

        }
    }

    /// <summary>
    /// Comparison Expression Definition
    /// </summary>
    [Serializable]
    public class ComparisonExpressionDefinition : ExpressionDefinition
    {
        /// <summary>
        /// Typed as object, unlike the string fields next to it, so whatever the loader assigns for
        /// preCondition is stored as given.
        /// </summary>
        [ConfigXMLField("preCondition")]
        public object PreCondition { get; set; }
        [ConfigXMLField("varName")]
        public string VarName { get; set; }
        [ConfigXMLField("dependsOn")]
        public string DependsOn { get; set; }

        public ComparisonExpressionDefinition()
        {

        }
    }

    /// <summary>
    /// Equal Expression Definition
    /// </summary>
    [Serializable]
    public class EnumEqualExprDefinition : ComparisonExpressionDefinition
    {
        /// <summary>
        /// Adds nothing to ComparisonExpressionDefinition, so its only differences are its type and
        /// the fields it inherits.
        /// </summary>
        public EnumEqualExprDefinition()
        {

        }
    }

    /// <summary>
    /// AND Expression Definition
    /// </summary>
    [Serializable]
    public class AndExprDefinition : ExpressionDefinition
    {

        /// <summary>
        /// Declares no attributes; an AND expression of this type carries only what the
        /// ExpressionDefinition base provides.
        /// </summary>
        public AndExprDefinition()
        {

        }
    }

    /// <summary>
    /// OR Expression Definition
    /// </summary>
    [Serializable]
    public class OrExprDefinition : ExpressionDefinition
    {

        public OrExprDefinition()
        {

        }
    }
}
