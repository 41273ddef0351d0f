using System;
using SolteRex;

namespace SolteRex
{
    /// <summary>
    /// Класс блока кодов пользователей.
    /// </summary>
    public class DeviceBlockKeys : DeviceBlockBase
    {
        /// <summary>
        /// This is the index of the last of the 32 key slots.
        /// </summary>
        public const int USER_INDEX_NIGHT_MODE = 31;
        //-------------------------------------------------------------------
        /// <summary>Размер зарезервированного поля.</summary>
        private const int RESERVED_0_SIZE = 7;
        private const int RESERVED_1_SIZE = 16;
        //- PROPERTIES --------------------------------------------------------
        byte[] _reserved_0;
        DallasRomId[] _keys;
        byte[] _reserved_1;
        //===========================================================================
        #region public byte[] Reserved_0 //
        /// <summary>
        /// Зарезервировано для будущих применений. Невидимо для Конфигуратора.
        /// </summary>
        public byte[] Reserved_0
        {
            get { return _reserved_0; }
            set { _reserved_0 = value; }
        }
        #endregion
        #region public DallasRomId[] Keys //
        /// <summary>
        /// Коды пользователей. Всего 31 + 1(для сервисного кода).
        /// </summary>
        public DallasRomId[] Keys
        {
            get { return _keys; }
            set { _keys = value; }
        }
        #endregion
        #region public byte[] Reserved_1 //
        /// <summary>
        /// Зарезервировано для будущих применений. Невидимо для Конфигуратора.
        /// </summary>
        public byte[] Reserved_1
        {
            get { return _reserved_1; }
            set { _reserved_1 = value; }
        }
        //===========================================================================
        #endregion
        /// <summary>
        /// Конструктор.
        /// </summary>
        public DeviceBlockKeys()
            : base(DeviceBlockBaseTyp.Keys)
        {
            this.Reserved_0 = new byte[RESERVED_0_SIZE];
            // There are 32 slots of 8 bytes each. With Version (1) and the reserved fields (7 and
            // 16), the serialized block is 280 bytes.
            this.Keys = new DallasRomId[32];
            for (int i = 0; i < 32; i++)
            {
                this.Keys[i] = new DallasRomId();
            }
            this.Reserved_1 = new byte[RESERVED_1_SIZE];
        }
        //--------------------------------------------
        /// <summary>
        /// Вернуться к заводским настройкам.
        /// </summary>
        protected override void OnFactory()
        {
            this.Reserved_0 = new byte[RESERVED_0_SIZE];
            this.Reserved_1 = new byte[RESERVED_1_SIZE];
            for (int i = 0; i < 32; i++)
            {
                // An all-zero value marks a slot as empty, and IsUsedServiceCode relies on this.
                this.Keys[i].Value64 = 0x0000000000000000;
            }
        }
        //--------------------------------------------
        /// <summary>
        /// Получить данные в объект из буфера.
        /// </summary>
        /// <param name="buffer">Буфер с данными блока.</param>
        override protected bool OnWrite(byte[] buffer)
        {
            ByteList list = new ByteList((byte[])buffer);
            this.Version = list.GetByte8();
            this.Reserved_0 = list.GetBuffer(RESERVED_0_SIZE);
            for (int i = 0; i < 32; i++)
            {
                // This fills the existing DallasRomId objects, so all 32 must be non-null.
                this._keys[i].Buffer = list.GetBuffer(8);
            }
            this.Reserved_1 = list.GetBuffer(RESERVED_1_SIZE);
            return true;
        }
        //--------------------------------------------
        /// <summary>
        /// Отдать данные в буфер из объекта.
        /// </summary>
        /// <returns>Буфер с данными блока.</returns>
        override protected byte[] OnRead()
        {
            ByteList list = new ByteList();
            list.AddByte8(this.Version);
            list.AddBuffer(this.Reserved_0);

            // The slot is zeroed in the object itself before serializing. The key is therefore
            // lost from the model as well, not only from the output.
            if ((TypDevice == MirevelDeviceTyp.Mirag_A8_01
              || TypDevice == MirevelDeviceTyp.Mirag_A4_03
              || TypDevice == MirevelDeviceTyp.Mirag_A8_03))
            {
                // Ограничение внутренних ключей для Мираж А4 и Мираж А8
                this.Keys[USER_INDEX_NIGHT_MODE].Buffer = new byte[8];
            }

            for (int i = 0; i < 32; i++)
            {
                list.AddBuffer(this._keys[i].Buffer);
            }
            list.AddBuffer(this.Reserved_1);
            return list.Buffer;
        }
        //--------------------------------------------
        /// <summary>
        /// Проверить наличие сервисного кода в блоке.
        /// </summary>
        /// <param name="code">Проверяемый код.</param>
        /// <returns>False - нет кода, True - такой код уже есть.</returns>
        public bool IsUsedServiceCode(string code)
        {
            // Only the first GetKeysCount(TypDevice) slots are searched, and that count must not
            // exceed 32.
            int max = MirevelDeviceModelConst.GetKeysCount(TypDevice);
            byte[] Value = new Byte[8];

            for (int i = 0; i < max; i++)
            {
                // Empty all-zero slots are skipped. The match uses the string that
                // DallasRomId.KeyToStr builds from the key.
                if (!Mem.Compare(Keys[i].Buffer, Value) && DallasRomId.KeyToStr(Keys[i].Buffer, 0, 1) == code)
                {
                    // Shows an error dialog with the 1-based user number and stops at the first
                    // match.
                    WindowMessageBox.ShowError("Дубликат сервисного кода не допускается, этот код уже присвоен пользователю " + (i + 1).ToString());
                    return true;
                }
            }
            return false;
        }
    }
}
