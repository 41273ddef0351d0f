/*
 * Concrete DVN block; its constructor only passes DeviceBlockBaseTyp.Dvn to the shared base.
 */
using System.Windows;
using System.Xml.Serialization;

namespace SolteRex
{
    public class DeviceBlockDvn : DeviceBlockDvnBase
    {
        public DeviceBlockDvn()
            : base(DeviceBlockBaseTyp.Dvn)
        {
        }
    }
}
