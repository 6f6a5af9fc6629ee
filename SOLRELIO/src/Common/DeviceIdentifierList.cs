/*
 * A plain list of DeviceIdentity entries that adds nothing to the base list.
 */
using System.Collections.Generic;

namespace SOLRELIO.Common
{
    public class DeviceIdentifierList : List<DeviceIdentity>
    {
        public DeviceIdentifierList()
            : base() { }
    }
}
