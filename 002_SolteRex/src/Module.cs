/*
 * Defines the shared vocabulary that modules use to report events, errors, thread states and
 * module kinds, plus delegate signatures for module events, raw received bytes and thread
 * callbacks. Each enum splits its values into numbered ranges, so a value's category can be read
 * from its hundreds digit.
 */
using System;
using System.Threading;
using System.Xml.Serialization;

namespace SolteRex
{
	public delegate void ModuleEventHandler( object sender, ModuleEventArgs args);
	public delegate void ModuleDataReceivedEventHandler (object sender, byte[] buffer);
    public delegate void ModuleThreadDelegate( object sender, object data);

    public enum ModuleEvent {
		None = 0,
	
		/// <summary>
		/// ChannelBase sets the channel range, so ChannelOpened to ChannelError take 101 to 103,
		/// and the Mirevel events below take 201 and 202.
		/// </summary>
		ChannelBase = 100,
		ChannelOpened,
		ChannelClosed,
		ChannelError,
	
		MirevelDeviceBase = 200,
		MirevelUsbConnect,
		MirevelUsbDisconnect
	}

	public enum ModuleErrorCode {
		None = 0,
		Exception = 1,
		/// <summary>
		/// Counting up from 50, the codes run from WrongParam at 51 to Interrupted at 60.
		/// </summary>
		AccessDenied = 50,
		WrongParam,
		WrongPortName,
		NotOpened,
		AlreadyOpen,
		PortNotPresent,
		SendToClosed,
		SendError,
		BufferIsNull,
		Timeout,
		Interrupted
	}

    public enum ModuleThreadState {
        Unknow = 0,

        Run,
        Runing,

        Suspending,
        Suspend,

        Stoping,
        Stop
    }

    public enum ModuleTyp {
        Unknow = 0,

        Channel = 100,
        ChannelTcp,
        ChannelUdp,
        ChannelUsb,
        ChannelSerial,
        ChannelModem,
        ChannelData,
        ChannelVoice,

        Proto = 200,
        ProtoMsrv,
        ProtoBrmi,
        ProtoCid,
        ProtoMjgs,
        ProtoXmodem,
        ProtMscLib,
        ProtoHTTP,
        ProtoRs485,
        ProtoWia,
        ProtoSber,

        Device = 300,
        DeviceConnect,
        DeviceConnectManagerUsb,
        DeviceConnectManagerTcp,
        DeviceConnectManagerPcn,
        DeviceConnectManagerUsbVirtCom,
        /// <summary>
        /// The explicit 306 is the value that would follow DeviceConnectManagerUsbVirtCom (305)
        /// anyway.
        /// </summary>
        DEVICE_MANAGER_PCN = 306,
    }
}
