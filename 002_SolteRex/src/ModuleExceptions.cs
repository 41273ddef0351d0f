using System;

namespace SolteRex
{
  //----------------------------------------------------------------------------
  // Типы объекта
  //----------------------------------------------------------------------------
  public enum ModuleTyp
  {
    // любые
    Module, LogModule,
    
    // Subpackets, они же протоколы взаимодействия 
    LocalTransport, SmProto, HccProto,  Racw, LockHost, MsrvProto,

    /// <summary>
    /// Members take implicit sequential values, so inserting one renumbers every later member.
    /// ProtoXmodem passes this one to its base constructor.
    /// </summary>
    ProtoXmodem,           // Xmodem
    
    // Каналы передачи
    SmSocket, LocalSocket, MsrvSocket,
    Serial, UsbBulk, WiFi, UsbHid, HccLink,
    TcpIp, TcpIpEmulator,  TcpIpClient, TcpIpServer, // TcpIp каналы
    ProcessModule, DataBaseModule, // База данных и пр

    // Устройства
    Device, UmuDevice, MrmDevice, UsbHidDev,        
    MsrvMsServerEmul, SmGmMuxEmul, SmHostConsole, SmTtHostConsole, SmTtHostConsole2, SmTtHostConsole3,
    SmCcServerMskEmul,
    SmGmHostConsole,
    
    GR40TESTER,
    HccServerTest, HccServer, HccNode,
    AudioControl,
    // Блоки устройств
    PhysLayer, PhysLayerUsbBulk, PhysLayerSerial, PhysLayerWiFi, PhysLayerUsbHid, PhysLayerHccLink,
    PhysLayerTcpIp, PhysLayerTcpIpEmulator,PhysLayerTcpIpClient, PhysLayerTcpIpServer,
    PhysLayerModbusTcpIpEmulator, PhysLayerMsrvServerEmulator,
    G9_TGE_MERCURIY36_TCP, G9_TGE_MERCURIY36, G9_TRY_MODBUS_TCP, G9_MELPOWER_2B, G9_STIMGRP, G9_TRY_MODBUS_TTY,
    G9_TRY_MODBUS, G9_TRY, G9_TGE, G9_TGE_MERCURIY36_MODBUS,
    RIF_RD_77,
    MskMultiplexer, // мультиплексор
    MskAdapterServer, // адаптер между серверами
    MskAdapterHcc, // адаптер между сервером, вводом выводом TRY и HCC

    // проекты
    SetupDecoder, ReportPro, VbVisualControl, XioVisualControl, SetupDecoderContol,

    G9CodecAFS, G9Codec, G9ApplProtoMuks, 
    VisualMuxPro, SinMeasure
  }

  //----------------------------------------------------------------------------
  // Список событий которые может генерировать модуль
  //----------------------------------------------------------------------------
  public enum ModuleEvent
  {
    /// <summary>
    /// None is 0 and is the default event in ModuleEventArgs.
    /// </summary>
    None,           // ничего
    Exception,      // возникло исключение
    Open,           // порт открылся
    Close,          // порт закрылся    
    Notify,         // информационное сообщение
    Error,          // ошибка модуля
    Modified,       // содержимое аргументов изменено
    ReceiveStart,   // начало приема
    ReceiveDone,    // прием конец
    ReceiveProgress, // ход приема
    RemoteNodeAddressChanged, // адрес внешнего абонента изменен
    DeviceInfo,      // информация об устройстве изменена
    Packet,          // получен пакет
    Disconnect
  }

  //----------------------------------------------------------------------------
  // Код ошибки модуля
  //----------------------------------------------------------------------------
  public enum ModuleErrorCode
  {
    /// <summary>
    /// Every member needs a case in the ModuleError(code) constructor, which throws for a code
    /// without default text. Values are implicit, so order matters wherever they are stored as
    /// numbers.
    /// </summary>
    None, AccessDenied, NotOpened, AlreadyOpen, Exception, WrongParam, WrongPortName, 
    PortNotPresent, SendToClosed, BufferIsNull, Timeout, Interrupted
  }

  //----------------------------------------------------------------------------
  // Код ошибки протокола
  //----------------------------------------------------------------------------
  public enum ProtoError
  {
    /// <summary>
    /// Each member carries its display text in EnumText. WaitPacket puts the Ok, Interrupted and
    /// Timeout texts into LastError through ToText().
    /// </summary>
    [EnumText("Ok")]
    Ok,
    [EnumText("Таймаут операции")]
    Timeout,
    [EnumText("Отмена операций")]
    Interrupted,
    [EnumText("Канал не открыт")]
    NotOpened,
    [EnumText("Превышен размер буфера")]
    BufferOverrun,
    [EnumText("Не соответствует код команды")]
    ReplyCodeInvalid,
    [EnumText("Внутренняя ошибка протокола")]
    Internal,
    [EnumText("Ошибка при выделении памяти")]
    Alloc,
    [EnumText("Ведомый занят подготовкой к работе")]
    IsNotReady,
    [EnumText("Ведомый занят выполнением предыдущей команды")]
    IsBusy,
    [EnumText("Hccp пакет не удается распаковать")]
    WrongHccp,
    [EnumText("Ответ от утройства не распознан")]
    WrongAnswer,
    [EnumText("Ошибка при передачи пакета")]
    PacketError,
    [EnumText("Ошибка в принятом пакете")]
    PacketFault
  }

}
