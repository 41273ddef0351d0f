namespace SolteRex
{
    /// <summary>
    /// Outputs configuration block as seen by the views that only need to know which tactics the
    /// device offers, not its binary layout.
    /// </summary>
    public abstract class CommonBlockOutputs : DeviceBlockBase
    {
        /// <summary>
        /// Whether the firmware offers the newer tactics (alarm, mode on/off); set by the block
        /// from the device model and version.
        /// </summary>
        public bool IsNewTacticItemsSupported { get; set; } = false;

        protected CommonBlockOutputs(DeviceBlockBaseTyp typ) : base(typ)
        {
        }
    }
}
