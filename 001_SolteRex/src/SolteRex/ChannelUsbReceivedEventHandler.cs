using System;

namespace SolteRex
{
    // ------------------------------------------------------------------------
    public delegate void ChannelUsbReceivedEventHandler(Object sender, ChannelUsbEventArgs e);
}
