/*
 * Plain data holder bundling a device type, an entry type, a detailed entry type, an index and two
 * WPF Visibility values, all filled by one constructor.
 */
using System.Windows;

namespace SolteRex {
    public class ShlFlagInfo {
        public int Idx { get; set; }
        public MirevelDeviceTyp DeviceTyp { get; set; }
        public MirevelShlTyp ShlTyp { get; set; }
        public MirevelShlTypDetailed ShlTypDetailed { get; set; }
        public Visibility ScheduleVisible { get; set; }
        public Visibility PcnFireInvertAutoVisible { get; set; }

        /// <summary>
        /// Takes idx as the last argument although Idx is the first property, so callers must pass
        /// arguments in this order.
        /// </summary>
        public ShlFlagInfo(MirevelDeviceTyp deviceTyp, MirevelShlTyp shlTyp, MirevelShlTypDetailed shlTypDetailed, Visibility scheduleVisible, Visibility pcnFireInvertAutoVisible, int idx) {
            Idx = idx;
            DeviceTyp = deviceTyp;
            ShlTyp = shlTyp;
            ShlTypDetailed = shlTypDetailed;
            ScheduleVisible = scheduleVisible;
            PcnFireInvertAutoVisible = pcnFireInvertAutoVisible;
        }
    }
}
