/*
 * Empty ConfigurationElement subclass that declares no keys or behaviour of its own.
 */
using System;

using SOLRELIO.Common;
using SOLRELIO.Configuration;


namespace SOLRELIO.Controls
{
    [Serializable]
    public class MethodPagesDefinition : ConfigurationElement
    {
    }
}
