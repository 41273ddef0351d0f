/*
 * Asks a device for its sensor list, either as a fresh request or as a continuation depending on
 * startSearch, and turns the answer into LiviSearchInfo entries. Each answer clears LiviFoundList
 * and rebuilds it, so the list holds only the latest reply.
 */
using System;
using System.Collections.ObjectModel;

namespace SolteRex
{
    public class MsrvCmdGetLiviSensorsList : MsrvCommand
    {
        const byte GET_SENSORS_LIST = 1;
        const byte SEARCH_SENSOR_CONTINUE = 3;

        ObservableCollection<LiviSearchInfo> _liviFoundList;
        bool _startSearch;
        public ObservableCollection<LiviSearchInfo> LiviFoundList { get { return _liviFoundList; } }

        public MsrvCmdGetLiviSensorsList(int addr, bool startSearch) : base(addr, MsrvCommandCode.MSRV_MANAGE_RSENSORS)
        {
            _liviFoundList = new ObservableCollection<LiviSearchInfo>();
            _startSearch = startSearch;
        }
        protected override byte[] OnFillSend()
        {

            ByteList buffer = new ByteList();

            if (_startSearch)
                buffer.AddByte8(GET_SENSORS_LIST);
            else
                buffer.AddByte8(SEARCH_SENSOR_CONTINUE);

            buffer.AddByte8(19);
            return buffer.Buffer;
        }

        protected override void OnFillAnswer(byte[] data)
        {
            int i, j;
            ByteList buffer = new ByteList(data);
            buffer.GetByte8(); // sub-operation code
            Byte count = buffer.GetByte8(); // sensors
            _liviFoundList.Clear();
            // j indexes the list and runs ahead of i, because a multichannel sensor adds a second
            // entry. With count 2 and the first sensor multichannel, the list ends with three
            // entries at 0, 1 and 2.
            j = 0;
            for (i = 0; i < count; i++)
            {
                _liviFoundList.Add(new LiviSearchInfo(j));
                LiviSearchInfo loc = _liviFoundList[j];
                // Each sensor takes seven bytes of the answer, so a count of n needs 2 + 7n bytes
                // in total.
                loc.Buffer = buffer.GetBuffer(7);
                j++;
                if (loc.DblSensor.LiviIsMultichannel)
                {
                    _liviFoundList.Add(new LiviSearchInfo(j));
                    LiviSearchInfo s = _liviFoundList[j];
                    // The extra entry takes the previous entry's Buffer, then becomes channel 1
                    // with Rssi zeroed and EnabledToAdd off.
                    s.Buffer = _liviFoundList[j - 1].Buffer;
                    s.Rssi = 0;
                    s.LNumCh = 1;
                    s.DblSensor.LNumCh = 1;
                    s.EnabledToAdd = false;
                    j++;
                }
            }
        }
    }
}
