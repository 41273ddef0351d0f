/*
 * Serializes a fixed table of twenty 16-byte SoftwdtItem records as one device configuration
 * block. Each record holds a little-endian Time and Value pair plus 8 reserved bytes, and the
 * table sits behind a version byte, 15 reserved bytes and two phone strings. DeviceBlockSoftwdt
 * creates its item objects once and refills the same objects on every Factory and Write, so anyone
 * holding an item sees it change. OnRead and OnWrite walk one field order on a single ByteList,
 * and each item packs and unpacks itself through its Buffer property.
 */
using System;

namespace SolteRex
{
    //Элемент таблице SOFTWDT
    public class SoftwdtItem
    {
        /// <summary>
        /// Width of the reserved tail; with two 4-byte integers it gives TOTAL_SIZE: 4 + 4 + 8 =
        /// 16.
        /// </summary>
        private const int RESERVED_SIZE = 8;
        
        /// <summary>
        /// Slice length that DeviceBlockSoftwdt.OnWrite cuts for each item; it must equal the bytes
        /// Read emits, or every later item in the block lands misaligned.
        /// </summary>
        public const int TOTAL_SIZE = 16;

        #region private ..

        private uint _time;
        private uint _value;
        private byte[] _reserved;

        #endregion

        #region public properties ..

        #region Time

        public uint Time
        {
            get { return _time; }
            set { _time = value; }
        }

        #endregion
        #region Value

        public uint Value
        {
            get { return _value; }
            set { _value = value; }
        }

        #endregion
        #region Reserved

        public byte[] Reserved
        {
            get { return _reserved; }
            set { _reserved = value; }
        }

        #endregion
        #region Buffer

        /// <summary>
        /// Computed on each access rather than stored, so it is kept out of XML serialization; get
        /// builds a fresh array from the fields and set parses an array into Time, Value and
        /// Reserved.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public byte[] Buffer
        {
            get { return (Read()); }
            set { Write(value); }
        }

        #endregion

        #endregion

        #region SoftwdtItem constructor

        public SoftwdtItem()
        {
            Reserved = new byte[RESERVED_SIZE];
        }

        #endregion

        #region SoftwdtItem public methods ..

        /// <summary>
        /// Resets Time and Value to zero and replaces Reserved with a fresh zeroed array, dropping
        /// any array a caller supplied.
        /// </summary>
        public void Factory()
        {
            Reserved = new byte[RESERVED_SIZE];
            Time = 0;
            Value = 0;
        }

        #endregion

        #region SoftwdtItem private methods ..

        /// <summary>
        /// Packs in fixed order; Reserved is appended as it stands, so it must stay RESERVED_SIZE
        /// bytes long for the output to be TOTAL_SIZE.
        /// </summary>
        byte[] Read()
        {
            ByteList list = new ByteList();

            list.AddByte32(Time, Endianess.Little);
            list.AddByte32(Value, Endianess.Little);
            list.AddBuffer(Reserved);

            return (list.Buffer);
        }

        /// <summary>
        /// Reads the fields in the same order Read writes them, because the ByteList advances after
        /// each get.
        /// </summary>
        void Write(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            Time = list.GetByte32(Endianess.Little);
            Value = list.GetByte32(Endianess.Little);
            Reserved = list.GetBuffer(RESERVED_SIZE);
        }

        #endregion
    }
    public class DeviceBlockSoftwdt : DeviceBlockBase
    {
        #region public consts ..

        /// <summary>
        /// OnWrite takes 1 version byte, 15 reserved bytes, two strings of width 16 and twenty
        /// 16-byte items, which is 368 bytes when each string width is consumed in full.
        /// </summary>
        const int RESERVED_SIZE = 15;
        const int PHONE_SIZE = 16;
        /// <summary>
        /// Slot indices into Items; all are below the 20-element array length, and only these named
        /// slots receive non-zero factory values.
        /// </summary>
        public const int SOFTWDT_ID_SMS_1 = 0;
        public const int SOFTWDT_ID_CALL_1 = 1;
        private const int SOFTWDT_ID_PPP_1 = 2;
        private const int SOFTWDT_ID_MI_1 = 3;
        private const int SOFTWDT_ID_SMS_2 = 8;
        private const int SOFTWDT_ID_CALL_2 = 9;
        private const int SOFTWDT_ID_PPP_2 = 10;
        private const int SOFTWDT_ID_MI_2 = 11;
        private const int SOFTWDT_ID_ETH = 16;

        #endregion

        #region private ..

        private byte[] _reserved;
        private string _phone1;
        private string _phone2;
        private SoftwdtItem[] _items;

        #endregion

        #region public properties ..

        #region Reserved

        public byte[] Reserved
        {
            get { return _reserved; }
            set { _reserved = value; }
        }

        #endregion
        #region Phone1

        public string Phone1
        {
            get { return _phone1; }
            set { _phone1 = value; }
        }

        #endregion
        #region Phone2

        public string Phone2
        {
            get { return _phone2; }
            set { _phone2 = value; }
        }

        #endregion
        #region Items

        public SoftwdtItem[] Items
        {
            get { return _items; }
            set { _items = value; }
        }

        #endregion 
        #endregion

        #region DeviceBlockSoftwdt constructor

        public DeviceBlockSoftwdt()
            : base(DeviceBlockBaseTyp.Softwdt)
        {
            Reserved = new byte[RESERVED_SIZE];
            // Twenty is also the loop count in OnFactory, OnRead and OnWrite, so changing it here
            // alone would break the serialized layout.
            Items = new SoftwdtItem[20];
            for (int i = 0; i < 20; ++i)
            {
                Items[i] = new SoftwdtItem();
            }
        }
        #endregion

        #region DeviceBlockSoftwdt overriden methods ..

        /// <summary>
        /// Every item is zeroed first, so the unnamed slots 4-7, 12-15 and 17-19 end with Time 0
        /// and Value 0; the named slots then get their defaults, e.g. SOFTWDT_ID_MI_1 ends with
        /// Time 60 and Value 10000 * 50 = 500000.
        /// </summary>
        protected override void OnFactory()
        {
            Reserved = new byte[RESERVED_SIZE];
            Phone1 = "";
            Phone2 = "";
            for (int i = 0; i < 20; ++i)
            {
                Items[i].Factory();
            }
            Items[SOFTWDT_ID_SMS_1].Time = 180;
            Items[SOFTWDT_ID_SMS_1].Value = 10 * 3;
            Items[SOFTWDT_ID_CALL_1].Time = 360;
            Items[SOFTWDT_ID_CALL_1].Value = 30 * 2;
            Items[SOFTWDT_ID_PPP_1].Time = 180;
            Items[SOFTWDT_ID_PPP_1].Value = 30 * 2;
            Items[SOFTWDT_ID_MI_1].Time = 60; Items[SOFTWDT_ID_MI_1].Value = 10000 * 50;

            Items[SOFTWDT_ID_SMS_2].Time = 60;
            Items[SOFTWDT_ID_SMS_2].Value = 2 * 30;
            Items[SOFTWDT_ID_CALL_2].Time = 60;
            Items[SOFTWDT_ID_CALL_2].Value = 2 * 30;
            Items[SOFTWDT_ID_PPP_2].Time = 60;
            Items[SOFTWDT_ID_PPP_2].Value = 2 * 30;
            Items[SOFTWDT_ID_MI_2].Time = 60;
            Items[SOFTWDT_ID_MI_2].Value = 10000 * 50;

            Items[SOFTWDT_ID_ETH].Time = 60;
            Items[SOFTWDT_ID_ETH].Value = 1000 * 10000;
        }

        /// <summary>
        /// Emits fields in the order OnWrite parses them; each item supplies its own Buffer, so the
        /// block relies on every item producing exactly TOTAL_SIZE bytes.
        /// </summary>
        protected override byte[] OnRead()
        {
            ByteList list = new ByteList();

            list.AddByte8(Version);
            list.AddBuffer(Reserved);
            list.AddString(Phone1, PHONE_SIZE);
            list.AddString(Phone2, PHONE_SIZE);
            for (int i = 0; i < 20; ++i)
            {
                list.AddBuffer(Items[i].Buffer);
            }

            return (list.Buffer);
        }

        /// <summary>
        /// Parses into the existing Items objects rather than replacing them, and returns true
        /// whatever the buffer held.
        /// </summary>
        protected override bool OnWrite(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            Version = list.GetByte8();
            Reserved = list.GetBuffer(RESERVED_SIZE);
            Phone1 = list.GetString(PHONE_SIZE, null);
            Phone2 = list.GetString(PHONE_SIZE, null);
            for (int i = 0; i < 20; ++i)
            {
                Items[i].Buffer = list.GetBuffer(SoftwdtItem.TOTAL_SIZE);
            }

            return (true);
        }
        #endregion
    }
}
