/*
 * Base for device commands. A derived class supplies the request payload and the parsing of the
 * reply; this class holds the target address, command code, result and data buffers around them.
 * FillSend stores the derived payload in Data. FillAnswer later parses whatever Data holds, and
 * only when Result is Ok, so both must be set from the reply before it is called. GetText turns a
 * result code into a Russian message and is also used for result bytes taken straight from device
 * replies.
 */
namespace SolteRex
{
    public abstract class MsrvCommand
    {
        #region PV - Private variables

        /// <summary>
        /// Address of the device record the command targets; commands with no address of their own
        /// pass 0.
        /// </summary>
        private int _addrRecord;
        private MsrvCommandCode _code;
        private MsrvCommandResult _result;

        /// <summary>
        /// One buffer serves both directions: FillSend writes the outgoing payload into it and
        /// FillAnswer reads the reply from it, so the reply must replace the payload before
        /// FillAnswer runs.
        /// </summary>
        private byte[] _data;
        private byte[] _dataPartial;

        #endregion PV - Private variables

        #region PP - Public properties

        public int Addr { get { return _addrRecord; } set { _addrRecord = value; } }
        public MsrvCommandCode Code { get { return _code; } set { _code = value; } }
        public MsrvCommandResult Result { get { return _result; } set { _result = value; } }

        public byte[] Data { get { return _data; } set { _data = value; } }
        public byte[] DataPartial { get { return _dataPartial; } set { _dataPartial = value; } }

        #endregion PP - Public properties

        #region MF - Methods

        #region MF - Constructors

        public MsrvCommand(int addr, MsrvCommandCode cmdCode)
        {
            Addr = addr;
            Code = cmdCode;
            // Unknow is the starting result, so FillAnswer does nothing until Result is set to Ok.
            Result = MsrvCommandResult.Unknow;

            Data = null;
            DataPartial = null;
        }

        #endregion MF - Constructors

        #region MF - Users

        public void FillSend()
        {
            // A derived command may return null to mean an empty payload, as the DS1820 search
            // does.
            Data = OnFillSend();
        }

        public void FillAnswer()
        {
            // A non-Ok result leaves the derived command's parsed fields at the values its
            // constructor gave them.
            if (Result == MsrvCommandResult.Ok)
                OnFillAnswer(Data);
        }

        #endregion MF - Users

        #region MF - Statics

        /// <summary>
        /// Maps each listed result code to a fixed message. Any other value, including a raw reply
        /// byte cast to the enum that matches no member, falls to the default message, so this
        /// never returns null.
        /// </summary>
        public static string GetText(MsrvCommandResult result)
        {
            string desctiption;
            switch (result)
            {
                case MsrvCommandResult.Unknow: desctiption = "Результат выполнения команды неопределен";  break;
                case MsrvCommandResult.Ok: desctiption = "Операция успешна"; break;
                case MsrvCommandResult.CmdUnknow: desctiption = "Неизвестная команда"; break;
                case MsrvCommandResult.DevNoAnswer: desctiption = "Интерфейсное устройство не отвечает"; break;
                case MsrvCommandResult.DevNotPresent: desctiption = "Интерфейсное устройство не записано в конфигурации"; break;
                case MsrvCommandResult.ReleNotPresent: desctiption = "Реле не записано в конфигурации"; break;
                case MsrvCommandResult.ReleWrongNum: desctiption = "Номер реле вне допустимого диапазона"; break;
                case MsrvCommandResult.ReleNotRemote: desctiption = "Реле не сконфирурировано для удаленного управления"; break;
                case MsrvCommandResult.CmdExecute: desctiption = "Команда выполняется"; break;
                case MsrvCommandResult.RazdelNotPresent: desctiption = "Раздел не существует"; break;
                case MsrvCommandResult.NotDiagnostic: desctiption = "Прибор не в режиме диагностики"; break;
                case MsrvCommandResult.DataLarger: desctiption = "Данных в команде больше, чем требуется"; break;
                case MsrvCommandResult.DataSmaller: desctiption = "Данных в команде меньше, чем требуется"; break;
                case MsrvCommandResult.DataWrong: desctiption = "Неверный формат данных"; break;
                case MsrvCommandResult.PumpAlreadyOn: desctiption = "Насос уже включен"; break;
                case MsrvCommandResult.PumpAlreadyOff: desctiption = "Насос уже выключен"; break;
                case MsrvCommandResult.PhaseNotPresent: desctiption = "Отстутствует фаза"; break;
                case MsrvCommandResult.PressureNotPresent: desctiption = "Отстутствует давление"; break;
                case MsrvCommandResult.NotSupport: desctiption = "Команда не поддерживается"; break;
                case MsrvCommandResult.DestAdrWrong: desctiption = "Вышла из строя микросхема флэш памяти (ошибка адреса)"; break;
                case MsrvCommandResult.ChannelOpen: desctiption = "Невозможно открыть канал"; break;
                case MsrvCommandResult.ChannelClose: desctiption = "Невозможно закрыть канал"; break;
                case MsrvCommandResult.ChannelSend: desctiption = "Невозможно передать данные в канал"; break;
                case MsrvCommandResult.NetworkInit: desctiption = "Ошибка инициализации сети"; break;
                case MsrvCommandResult.InterfaceNotPresent: desctiption = "Отсутствует интерфейс"; break;
                case MsrvCommandResult.InterfaceIdWrong: desctiption = "Неверный идентификатор интерфейса"; break;
                case MsrvCommandResult.OperationNotSupport: desctiption = "Операция не поддерживается"; break;
                case MsrvCommandResult.HeapEof: desctiption = "Нехватка динамической памяти"; break;
                case MsrvCommandResult.BankTypWrong: desctiption = "Неверный идентификатор банка"; break;
                case MsrvCommandResult.UnknowParam: desctiption = "Неизвестный параметр"; break;
                case MsrvCommandResult.UnknowPowerNode: desctiption = "Неизвестный режим энергопотребления"; break;
                case MsrvCommandResult.Error: desctiption = "Ошибка выполнения"; break;
                case MsrvCommandResult.UnknowConfig: desctiption = "Неизвестная конфигурация"; break;
                case MsrvCommandResult.UnknowDiagOperation: desctiption = "Неизвестная операция"; break;
                case MsrvCommandResult.TypMemNotSupport: desctiption = "Неподдерживаемый тип памяти"; break;
                case MsrvCommandResult.IdWrong: desctiption = "Неверный идентификатор"; break;
                case MsrvCommandResult.DevBusy: desctiption = "Устройство занято"; break;
                case MsrvCommandResult.DevNoAnswerBoot: desctiption = "Устройство не отвечает (для boot-загрузки)"; break;
                case MsrvCommandResult.DevBaseExist: desctiption = "Устройство уже существует в конфигурации"; break;
                case MsrvCommandResult.DevBaseOverflow: desctiption = "Нет места в конфигурации для добавления устройства"; break;
                case MsrvCommandResult.DevBaseAbsent: desctiption = "Устройство отсутствует в конфигурации"; break;
                case MsrvCommandResult.SlotAbsent: desctiption = "Отсутствует модуль"; break;
                case MsrvCommandResult.DevReqRestart: desctiption = "Требуется перезагрузка прибора"; break;
                default: desctiption = "Не определен текст ошибки"; break;
            }
            return desctiption;
        }

        #endregion MF - Statics

        #region MF - Override

        /// <summary>
        /// Derived classes return the request payload here, or null for none.
        /// </summary>
        protected abstract byte[] OnFillSend();
        /// <summary>
        /// Called only from FillAnswer, with Data, after an Ok result.
        /// </summary>
        protected abstract void OnFillAnswer(byte[] data);

        #endregion MF - Override

        #endregion MF - Methods
    }
}
