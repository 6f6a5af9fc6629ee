/*
 * Config-change monitor that tracks the single parameter ConfigChangeCounter and passes the device
 * and monitor interval to its base.
 */
using SOLRELIO.Client;
using SOLRELIO.Device;
using SOLRELIO.Util;
using System.Collections.Generic;

namespace DTM4000
{
    public class DTM4000ChangeCounterConfig : ConfigChangeManager
    {
        public DTM4000ChangeCounterConfig(IClientDevice device, int monitorInterval, ILogger logger)
            :base(device, monitorInterval)
        { }

        public override List<string> GetConfigParameters()
        {
            return new List<string>()
            {
                "ConfigChangeCounter"
            };
        }
    }
}
