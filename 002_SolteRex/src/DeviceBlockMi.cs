/*
 * Concrete Mi block that reuses the shared Mi layout and tags the base with the Mi type.
 */
namespace SolteRex
{
    public class DeviceBlockMi : DeviceBlockMiBase
    {
        public DeviceBlockMi() : base(DeviceBlockBaseTyp.Mi)
        {
        }
    }
}
