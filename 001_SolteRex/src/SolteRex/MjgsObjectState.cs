/*
 * Defines two object enums: sequential timer indexes ending in a count entry, and bit flags that
 * pack alarm, guard, channel and status state into one integer.
 */
namespace SolteRex {
	enum MjgsObjectTimer {
		MS_OBJECT_TIMER_LIVE = 0,
		MS_OBJECT_TIMER_TCPIP,
		MS_OBJECT_TIMER_TCPIP_GSM,
		MS_OBJECT_TIMER_TCPIP_CDMA,
		MS_OBJECT_TIMER_TCPIP_EM,
		MS_OBJECT_TIMER_CHANNEL_GSM,
		MS_OBJECT_TIMER_CHANNEL_CDMA,
		MS_OBJECT_TIMER_CHANNEL_EM,
		/// <summary>
		/// Equals 8, the number of timers above it, because they count up from 0 to 7.
		/// </summary>
		MS_OBJECT_TIMER_MAX
	}

	enum MjgsObjectState {
		/// <summary>
		/// Low byte holds sensor alarm bits; each MS_ flag after it takes one higher bit, so flags
		/// combine with OR and are tested with AND.
		/// </summary>
		MS_OBJECT_STATE_ALARM_SENSOR_MASK       = 0x000000FF,
		MS_OBJECT_STATE_ALARM_AKB               = 0x00000100,
		MS_OBJECT_STATE_ALARM_220               = 0x00000200,
		MS_OBJECT_STATE_ALARM_RS485             = 0x00000400,
		MS_OBJECT_STATE_ALARM_TAMPER            = 0x00000800,
		MS_OBJECT_STATE_ALARM_SLOT              = 0x00001000,
		MS_OBJECT_STATE_ALARM_GUARD             = 0x00002000,
		MS_OBJECT_STATE_ALARM_ACTIVITY          = 0x00004000,
		MS_OBJECT_STATE_ALARM_SUPPRESSION       = 0x00008000,
		MS_OBJECT_STATE_ON_GUARD                = 0x00010000,
		MS_OBJECT_STATE_ALARM_TCPIP             = 0x00020000,
		MS_OBJECT_STATE_ALARM_SCHEDULE          = 0x00040000,
		MS_OBJECT_STATE_VOICE                   = 0x00080000, 

		/// <summary>
		/// Each channel's failure bit is 16 times smaller than its link bit, e.g. GSM 0x00100000
		/// versus 0x01000000.
		/// </summary>
		MS_OBJECT_STATE_FAIL_TCPIP_GSM          = 0x00100000,
		MS_OBJECT_STATE_FAIL_TCPIP_CDMA         = 0x00200000,
		MS_OBJECT_STATE_FAIL_TCPIP_EM           = 0x00400000,
		MS_OBJECT_STATE_TCPIP_GSM               = 0x01000000,
		MS_OBJECT_STATE_TCPIP_CDMA              = 0x02000000,
		MS_OBJECT_STATE_TCPIP_EM                = 0x04000000,

		MS_OBJECT_STATE_STATE_UPDATED           = 0x10000000,
		MS_OBJECT_STATE_STATE_DISABLED          = 0x20000000,

		/// <summary>
		/// These values fall inside the sensor mask's low byte.
		/// </summary>
		GPS_OBJECT_DYNAMIC_STATE_CONNECTED      = 0x01,
		GPS_OBJECT_DYNAMIC_STATE_INVALID_DATA   = 0x02
	};
}
