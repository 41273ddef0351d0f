/*
 * Destination parameters holding two phone-number strings, which convert to and from a fixed-size
 * byte record through the Buffer property. Getting Buffer encodes each phone into a PHONE_SIZE
 * field in order. Setting Buffer decodes two fields of the same size back into the existing Phones
 * array. Buffer is marked XmlIgnore, so XML serialization carries Phones directly.
 */
using System;
using System.Text;
using System.Xml.Serialization;

namespace SolteRex
{
    //************************** Параметры точки назначения ***********************
    public class DeviceBlockEndPoint
    {
        private const int PHONE_COUNT = 2;
        public const int PHONE_SIZE = 16;
        /// <summary>
        /// Equals PHONE_COUNT × PHONE_SIZE = 2 × 16, and DeviceBlockData uses it to slice each
        /// endpoint out of its buffer.
        /// </summary>
        public const int TOTAL_SIZE = 32;

        private string[] _phones;

        public string [] Phones
        {
            get
            {
                return _phones;
            }
            set
            {
                _phones = value;
            }
        }

        //-- Для сериализации -------
        [XmlIgnore]
        public byte[] Buffer
        {
            get
            {
                return Read();
            }
            set
            {
                Write(value);
            }
        }
        //---------------------
        public DeviceBlockEndPoint()
        {
            Phones = new string[PHONE_COUNT];
            for (int i = 0; i < PHONE_COUNT; i++)
            {
                Phones[i] = "";
            }
        } 
        public void Factory()
        {
            //-- заводские настройки -----
            for (int i = 0; i < PHONE_COUNT; i++)
            {
                Phones[i] = "";
            }
        }
        private byte[] Read()
        {
            ByteList b = new ByteList();

            for (int i = 0; i < PHONE_COUNT; i++)
            {
                // A null entry is replaced with an empty string inside Phones itself, so reading
                // Buffer can change the object's state.
                if (Phones[i] == null) Phones[i] = "";
                b.AddString(Phones[i], PHONE_SIZE);
            }
            byte[] buffer = b.Buffer;
            return buffer;
        }
        private void Write(byte[] buffer)
        {
            ByteList b = new ByteList(buffer);

            for (int i = 0; i < PHONE_COUNT; i++)
            {
                // Decoded strings are assigned index by index into the current Phones array, so
                // Write does not allocate a new array.
                Phones[i] = b.GetString(PHONE_SIZE, null);
            }
        }
    }
}
