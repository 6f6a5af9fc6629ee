/*
 * Configuration element holding four version-information strings (vendor, version, descriptor and
 * date), each read from the attribute of that name. Date is kept as text and is not parsed here.
 */
using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    [Serializable]
     public class DtmVersionInformation : ConfigurationElement
    {
        [ConfigXMLField("vendor")]
        public string Vendor
        {
            set;
            get;
        }

        [ConfigXMLField("version")]
        public string Version
        {
            set;
            get;
        }

        [ConfigXMLField("descriptor")]
        public string Descriptor
        {
            set;
            get;
        }

        [ConfigXMLField("date")]
        public string Date
        {
            set;
            get;
        }

    }
}
