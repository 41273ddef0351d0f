using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace SolteRex
{
  /// <summary>
  /// Атрибут объекта HTTP.
  /// </summary>
  public class HttpAttribute
  {
    /// Имя атрибута.
    public string Name;
    /// Значение атрибута.
    public string Value;
  }

  /// <summary>
  /// Объект пакета HTTP (произвольный).
  /// </summary>
  public class HttpObject
  {
    /// Имя объекта.
    public string Name;

    /// Установить имя объекта.
    public void SetName(string NewName)
    {
      Name = NewName;
    }

    /// Перечень атрибутов объекта.
    public List<HttpAttribute> Attributes = new List<HttpAttribute>();

    /// Получить атрибут объекта (создать если не было).
    public HttpAttribute GetAttribyte(string AttributeName)
    {
      foreach (HttpAttribute a in Attributes)
        if (a.Name == AttributeName)
          return a;
      return AddAttribute(AttributeName);
    }

    /// Разобрать строку из HTTP.
    public bool FromString(string StrObject)
    {
      // Attributes are split on spaces, so a quoted value that contains a space breaks parsing.
      string[] Attrs = StrObject.Split(' ');
      Attributes.Clear();
      foreach (string Attr in Attrs)
      {
        string[] attr = Attr.Split(new char[] { '=' }, 2);
        // Any token without '=' makes the whole line invalid; the list has already been cleared by
        // then.
        if (attr.Length != 2)
          return false;
        // The "name" key sets the object name rather than becoming an attribute; quotes are
        // removed from every value.
        if (attr[0] == "name")
        {
          Name = attr[1].Replace("\"", "");
        }
        else
        {
          HttpAttribute a = new HttpAttribute();
          a.Name = attr[0];
          a.Value = attr[1].Replace("\"", "");
          Attributes.Add(a);
        }
      }
      return true;
    }

    public override string ToString()
    {
      StringBuilder Builder = new StringBuilder();
      // The strings go through AppendFormat, so a name or value containing braces can throw a
      // FormatException.
      Builder.AppendFormat("name=\"" + Name + "\"");
      foreach (HttpAttribute a in Attributes)
      {
        Builder.AppendFormat(" " + a.Name + "=\"" + a.Value + "\"");
      }
      Builder.AppendFormat("\r\n");
      return Builder.ToString();
    }

    /// Добавить атрибут с указанным именем.
    private HttpAttribute AddAttribute(string AttributeName)
    {
      HttpAttribute attr = new HttpAttribute();
      attr.Name = AttributeName;
      Attributes.Add(attr);
      return attr;
    }
  }

  /// <summary>
  /// Пакет HTTP.
  /// </summary>
  public class HttpPacket
  {
    /// Перечень объектов в пакете.
    public List<HttpObject> Objects = new List<HttpObject>();
    /// Размер содержимого.
    public int ContentLength = 0;

    /// Разобрать строку.
    public bool Parse(byte[] buffer, int Count, ref int PacketLength)
    {
      // Bytes are decoded as ASCII, so character offsets match byte offsets, which the buffer
      // trimming in Receive relies on.
      string text = Encoding.ASCII.GetString(buffer, 0, Count);
      PacketLength = 0;
      ContentLength = 0;
      if (text == null)
        return false;
      int LengthBody = text.IndexOf("\r\n\r\n");
      if (LengthBody == -1)
        return false;
      if (!ParseHeader(text.Substring(0, LengthBody)))
        return false;
      // A negative Content-Length is rejected.
      if (ContentLength < 0)
        return false;
      // A body shorter than Content-Length means the packet is incomplete; false is returned and
      // the caller waits for more bytes.
      if ((text.Length - LengthBody - 4) < ContentLength)
        return false;
      if (!ParseBody(text.Substring(LengthBody + 4, ContentLength)))
        return false;
      // Total packet length is the header, 4 bytes of blank line and the body, e.g. a
      // 100-character header and 20-byte body give 124.
      PacketLength = (LengthBody + 4 + ContentLength);
      return true;
    }

    public override string ToString()
    {
      string Packet = "";
      // Each outgoing packet carries a fixed status line and a fixed Date header.
      Packet = "HTTP/1.1 200 OK\r\nDate: Thu, 04 Dec 2014 04:34:59 GMT\r\n";
      string Body = "";
      foreach (HttpObject o in Objects)
      {
        Body += o.ToString();
      }
      // The length is in characters, which equals bytes only because the packet is encoded as
      // ASCII when sent.
      Packet += "Content-Length: " + Body.Length + "\r\n";
      Packet += "Content-Type: text/plain; charset=Windows-1251\r\n\r\n";
      Packet += Body;
      return Packet;
    }

    private bool ParseBody(string Body)
    {
      string[] PacketLines = Body.Split(new string[] { "\r\n" }, StringSplitOptions.None);
      Objects.Clear();
      foreach (string Line in PacketLines)
      {
        // Empty lines, including the one after the last CRLF, are skipped.
        if (Line == "")
          continue;
        HttpObject Obj = new HttpObject();
        if (!Obj.FromString(Line))
          return false;
        Objects.Add(Obj);
      }
      return true;
    }

    /// Разобрать заголовок пакета HTTP и определить размер содержимого.
    private bool ParseHeader(string Header)
    {
      string[] HeaderLines = Header.Split(new string[] { "\r\n" }, StringSplitOptions.None);
      ContentLength = 0;
      try
      {
        foreach (string Line in HeaderLines)
        {
          // Разобрать на параметры
          string[] Attrs = Line.Split(new char[] { ':' });
          // Lines with more or fewer than one ':' are ignored.
          if (Attrs.Length == 2)
          {
            // Header names are matched case-sensitively; a number that fails to parse makes the
            // whole header invalid.
            if (Attrs[0] == "Content-Length")
              ContentLength = int.Parse(Attrs[1].Trim());
          }
        }
      }
      catch { return false; }
      return true;
    }

    /// Получить первый найденный объект по имени.
    public HttpObject Get(string Name)
    {
      foreach (HttpObject o in Objects)
      {
        if (o.Name == Name)
          return o;
      }
      return null;
    }
  }

  /// <summary>
  /// Информация об устройстве.
  /// </summary>
  public class HttpDeviceInfo
  {
    /// Тип устройства.
    public int Type = 0;
    /// Серийный номер.
    public int Serial = 0;
    /// Версия ПО.
    public string Version = "";
  }

  /// <summary>
  /// Действие устройства.
  /// </summary>
  public class HttpDeviceAction
  {
    /// Код действия
    public string Code;
    /// Номер банка.
    public string Bank;
  }

  /// <summary>
  /// Действие устройства - передача прошивки в WFW.
  /// </summary>
  public class HttpDeviceWFWAction : HttpDeviceAction
  {
    /// Результат обработки.
    public int Result = 0;
    /// Номер.
    public int PacketNumber = 0;
    /// Размер.
    public int PacketSize = 0;
  }

  /// <summary>
  /// Модуль протокола HTTP.
  /// </summary>
  public class ProtoHttp : LinkBase
  {
    /// <summary>
    /// Канал связи.
    /// </summary>
    public LinkBase Channel
    {
      get { return _channel; }
      set { _channel = value; }
    }
    private LinkBase _channel;

    /// <summary>
    /// Таймаут на ответ запросов, мсек.
    /// </summary>
    public int TimeOut
    {
      get { return _timeOut; }
      set { _timeOut = value; }
    }
    private int _timeOut;

    // Буфер входных данных.
    private byte[] _bufIn;
    // Количество байт в буфере входных данных.
    private int _countIn;
    // Событие получения пакета.
    private AutoResetEvent _eventRead;
    // Последний полученный пакет.
    private HttpPacket _readPacket;

    /// <summary>
    /// Информация об устройстве.
    /// </summary>
    public HttpDeviceInfo DeviceInfo = new HttpDeviceInfo();
    /// <summary>
    /// Действие устройства.
    /// </summary>
    public HttpDeviceAction DeviceAction = new HttpDeviceAction();

    // Конструктор модуля.
    public ProtoHttp()
      : base(ModuleTyp.ProtoHTTP, "HTTP")
    {
      _channel = null;
      // Fixed 65535-byte receive buffer; a single chunk larger than this is dropped.
      _bufIn = new byte[65535];
      ResetProto();
      _eventRead = new AutoResetEvent(false);
      TimeOut = 3000;
      _readPacket = null;
    }

    // Открыть модуль.
    protected override bool OnOpen()
    {
      ResetProto();
      _channel.DataReceived += EventDataReceived;
      // Open succeeds only if some packet arrives within one second; otherwise the handler is
      // detached again.
      if (WaitInfo())
        return true;
      _channel.DataReceived -= EventDataReceived;
      return false;
    }

    // Закрыть модуль.
    protected override bool OnClose()
    {
      _channel.DataReceived -= EventDataReceived;
      return true;
    }

    // Послать данные в канал.
    protected override bool OnSend(byte[] buffer)
    {
      bool Res = _channel.SendBytes(buffer);
      return Res;
    }

    // Получить данные из канала.
    private void EventDataReceived(object sender, byte[] buffer)
    {
      Receive(buffer);
    }

    public void Receive(byte[] buffer)
    {
      // Записать полученный буфер.
      HttpPacket pack = new HttpPacket();
      // On overflow the accumulated bytes are discarded and reception restarts with this chunk.
      if (buffer.Length > _bufIn.Length - _countIn)
      {
        // Накопленные данные не помещаются в буфер - начать прием заново.
        ResetProto();
        if (buffer.Length > _bufIn.Length)
          return;
      }
      Array.Copy(buffer, 0, _bufIn, _countIn, buffer.Length);
      _countIn += buffer.Length;
      // Several packets in one buffer are handled in turn; an incomplete tail is left for the next
      // chunk.
      int TextLength = 0;
      // Разбор полученного буфера.
      while (pack.Parse(_bufIn, _countIn, ref TextLength))
      {
        // Удалить из буфера.
        // This comes before the fields are read, so a packet whose fields throw below is not
        // parsed again.
        Array.Copy(_bufIn, TextLength, _bufIn, 0, _countIn - TextLength);
        _countIn -= TextLength;
        // Информация об устройстве.
        HttpObject d = pack.Get("DEVICE");
        if (d != null)
        {
          // Parse failures or missing attributes throw out of the receive handler; GetAttribyte
          // creates an attribute with a null value when it is absent.
          DeviceInfo.Type = int.Parse(d.GetAttribyte("typ").Value);
          DeviceInfo.Serial = int.Parse(d.GetAttribyte("serial").Value);
          DeviceInfo.Version = d.GetAttribyte("ver").Value;
        }
        // Действие устройства.
        HttpObject s = pack.Get("SBIN");
        if (s != null)
        {
          // An SBIN object expects an ACTION object in the same packet; without one, a is null and
          // this throws.
          HttpObject a = pack.Get("ACTION");
          DeviceAction = new HttpDeviceWFWAction();
          DeviceAction.Code = a.GetAttribyte("code").Value;
          DeviceAction.Bank = a.GetAttribyte("bank").Value;
          HttpDeviceWFWAction devicewfw = DeviceAction as HttpDeviceWFWAction;
          devicewfw.Result = int.Parse(s.GetAttribyte("res").Value);
          // Packet number and size are read only when the result is zero.
          if (devicewfw.Result == 0)
          {
            devicewfw.PacketNumber = int.Parse(s.GetAttribyte("packet").Value);
            devicewfw.PacketSize = int.Parse(s.GetAttribyte("size").Value);
          }
        }
        else
          DeviceAction = new HttpDeviceAction();
        // Получен очередной пакет.
        OnPacket(pack);
        // Each packet is parsed into an HttpPacket of its own, so the one handed to the waiter is
        // not overwritten by the next pass.
        pack = new HttpPacket();
      }; // while
    }
    
    // Сброс протокола.
    private void ResetProto()
    {
      _countIn = 0;
    }

    #region События протокола

    // Пакет получен.
    private void OnPacket(HttpPacket packet)
    {
      _readPacket = packet;
      // The auto-reset event releases one waiter, which then reads _readPacket.
      _eventRead.Set();
    }

    #endregion

    #region Отправка и ожидание ответа

    // Ожидание пакета.
    public HttpPacket WaitPacket(int timeout)
    {
      HttpPacket pack = null;
      int n = 0;
      if (EventInterrupt != null)
        n = WaitHandle.WaitAny(new WaitHandle[] { _eventRead, EventInterrupt }, timeout);
      else
        n = WaitHandle.WaitAny(new WaitHandle[] { _eventRead }, timeout);
      if (n == 0)
      {
        // Success is also recorded through an Exception error code carrying the Ok text.
        LastError = new ModuleError(ModuleErrorCode.Exception, ProtoError.Ok.ToText());
        pack = _readPacket;
      }
      else
        if (n == 1)
          LastError = new ModuleError(ModuleErrorCode.Exception, ProtoError.Interrupted.ToText());
        else
          LastError = new ModuleError(ModuleErrorCode.Exception, ProtoError.Timeout.ToText());
      return pack;
    }

    /// Ожидание информации об устройстве.
    public bool WaitInfo()
    {
      trace_NOTIFY("Синхронизация с устройством (HTTP)");
      _readPacket = null;
      HttpPacket packet = WaitPacket(1000);
      if (packet == null)
        return false;
      return true;
    }

    // Подать пакет в канал и получить ответ от нагрузки.
    public HttpPacket SendPacketGetAnswer(HttpPacket Packet, int timeoutMsOverride = 0)
    {
      // Подготовить для записи в канал.
      byte[] buf = PreparePacket(Packet);
      // Отправить в канал.
      _readPacket = null;
      _eventRead.Reset();
      if (!OnSend(buf))
      {
        // Ошибка при передаче в канале.
        LastError = _channel.LastError;
        return null;
      }
      // Ожидать ответ - пакет.
      HttpPacket arrivedPacket = null;
      arrivedPacket = WaitPacket(this.TimeOut);
      if (arrivedPacket != null)
        return arrivedPacket;
      // Не было ответа...
      return null;
    }
    #endregion
    /// Подготовка пакета к отправке.
    public byte[] PreparePacket(HttpPacket buffer)
    {
      if (buffer == null)
        return null;
      string StrPack = buffer.ToString();
      byte[] BytePack = Encoding.ASCII.GetBytes(StrPack);

      return BytePack;
    }
  }
}
