/*
 * A configuration element with no settings beyond ConfigurationElement.
 */
namespace SOLRELIO.Controls
{
    using SOLRELIO.Configuration;
    using System;

    [Serializable]
    public class SubscribeItemDefination : ConfigurationElement
    {
        public SubscribeItemDefination() : base(){ }
    }
}
