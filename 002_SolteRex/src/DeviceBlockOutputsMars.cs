/*
 * Models three output channels of a device and converts their settings to and from a byte buffer.
 * Each DeviceBlockOutputMars keeps its state in a CommonBlockOutput, and its XmlIgnore properties
 * forward to it, so XML serialization only stores CommonDataBlock. DeviceBlockOutputsMars packs
 * three 4-byte records, followed by three invert bytes when IsInvSupported is set. OnSetVerDevice
 * sets that flag and IsNewTacticItemsSupported from the device type and version, then rebuilds the
 * choice lists. It should run before OnRead or OnWrite, because the invert flag changes the buffer
 * length from 12 to 15 bytes.
 */
using System.Windows;
namespace SolteRex
  {
  /// <summary>
  /// Holds a device type together with a tactic name as two plain settable values.
  /// </summary>
  public class OutAttribInfo
    {
    public MirevelDeviceTyp DeviceTyp { get; set;}
    public string OutTactic        { get; set;}
    //---------------------------------------------------------------
    public OutAttribInfo(MirevelDeviceTyp deviceTyp, string outTactic)
      {
      DeviceTyp  = deviceTyp;
      OutTactic = outTactic;
      }
    }
  //=================================================================
  public class DeviceBlockOutputMars
    {
    //---------------------------------------------------------------
    public const int TOTAL_SIZE = 4;
    //---------------------------------------------------------------
    private CommonBlockOutput _commonDataBlock;
    /// <summary>
    /// Every forwarding property below reads and writes this object, so it must not be null before
    /// any of them is used.
    /// </summary>
    public  CommonBlockOutput  CommonDataBlock
      {
      get{return _commonDataBlock;}
      set{_commonDataBlock = value;}
      }
    //---------------------------------------------------------------
    [System.Xml.Serialization.XmlIgnore]
    public int      Index
      {
      get{return _commonDataBlock.Index;}
      set{_commonDataBlock.Index = value;}
      }
    [System.Xml.Serialization.XmlIgnore]
    public string   Name
       {
       get{return _commonDataBlock.Name;}
       set{_commonDataBlock.Name = value;}
       }
    [System.Xml.Serialization.XmlIgnore]
    public byte      Invert
      {
      get{return _commonDataBlock.Invert;}
      set{_commonDataBlock.Invert = value;}
      }
    [System.Xml.Serialization.XmlIgnore]
    public Visibility InvertVisible
      {
      get{return _commonDataBlock.InvertVisible;}
      set{_commonDataBlock.InvertVisible = value;}
      }
    [System.Xml.Serialization.XmlIgnore]
    public byte      Control
      {
      get{return _commonDataBlock.Control;}
      set{_commonDataBlock.Control = value;}
      }
    [System.Xml.Serialization.XmlIgnore]
    public Visibility ControlVisible
      {
      get{return _commonDataBlock.ControlVisible;}
      set{_commonDataBlock.ControlVisible = value;}
      }
    [System.Xml.Serialization.XmlIgnore]
    public OutputTactic   Tactic
      {
      get{return _commonDataBlock.Tactic;}
      set
        {
        // The setter acts only on a real change, and any tactic other than Siren or Fire forces
        // DelaySec to 0. For example, changing an output from Siren to Lamp drops a 300 s delay to
        // 0. Callers must therefore set DelaySec after Tactic.
        if(_commonDataBlock.Tactic != value)
          {
          _commonDataBlock.Tactic = value;
          switch(value)
            {
            case OutputTactic.Siren:
            case OutputTactic.Fire:
              break;
            default:
              _commonDataBlock.DelaySec = 0;
              break;
            }
          }
        }
      }
    [System.Xml.Serialization.XmlIgnore]
    public System.Collections.Generic.List<string> TacticItems
      {
      get{return _commonDataBlock.TacticItems;}
      set{_commonDataBlock.TacticItems = value;}
      }
    [System.Xml.Serialization.XmlIgnore]
    public ushort    DelaySec
      {
      // The cast narrows the stored delay to ushort, matching the two-byte field Read writes.
      get{return (ushort)_commonDataBlock.DelaySec;}
      set{_commonDataBlock.DelaySec = value;}
      }
    //---------------------------------------------------------------
    [System.Xml.Serialization.XmlIgnore]
    public byte[] Buffer
      {
      // The getter serializes the current values into a new array on every access, and the setter
      // parses the given array into the properties.
      get{return Read();}
      set{Write(value);}
      }
    //---------------------------------------------------------------
    public DeviceBlockOutputMars()
      {
      CommonDataBlock = new CommonBlockOutput();
      }
    /// <summary>
    /// Resets control, tactic, delay and invert; Index and Name are left as they are.
    /// </summary>
    public void Factory()
      {
      Control  = 0;
      Tactic    = OutputTactic.Siren;
      DelaySec = 0;
      Invert   = 0;
      }
    /// <summary>
    /// Layout of the TOTAL_SIZE record: byte 0 is Control, byte 1 is Tactic, and bytes 2–3 are
    /// DelaySec little-endian. Example: Control 1, delay 300 = 0x012C gives bytes 01, tactic, 2C,
    /// 01. Invert is not part of this record.
    /// </summary>
    private byte[] Read()
      {
      var bl = new ByteList();
      bl.AddByte8 (Control);
      bl.AddByte8 ((byte)Tactic);
      bl.AddByte16(DelaySec, Endianess.Little);
      return bl.Buffer;
      }
    /// <summary>
    /// Fields are read in the same order as Read writes them. Tactic is assigned before DelaySec,
    /// so a tactic change cannot clear the delay just read from the buffer.
    /// </summary>
    private void Write(byte[] buffer)
      {
      ByteList a = new ByteList(buffer);
      Control         =                 a.GetByte8()          ;
      Tactic          = (OutputTactic)  a.GetByte8()          ;
      DelaySec        =                 a.GetByte16(Endianess.Little);
      }
    }
  //*****************************************************************
  public class DeviceBlockOutputsMars : DeviceBlockBase
    {
    //---------------------------------------------------------------
    private DeviceBlockOutputMars[] _outputs;
    public  DeviceBlockOutputMars[]  Outputs
      {
      get{return _outputs;}
      set{_outputs = value;}
      }
    //---------------------------------------------------------------
    public bool IsNewTacticItemsSupported {get; set;}
    public bool IsInvSupported            {get; set;}
    //---------------------------------------------------------------
    public DeviceBlockOutputsMars() : base(DeviceBlockBaseTyp.OutputsMars)
      {
      // Creates three outputs with Index 1, 2 and 3. Both support flags start true until
      // OnSetVerDevice adjusts them.
      Outputs = new DeviceBlockOutputMars[3];
      for(int i=0; i<3; i++)
        {
        DeviceBlockOutputMars output = new DeviceBlockOutputMars();
        output.Index = i+1;
        Outputs[i] = output;
        }
      IsNewTacticItemsSupported = true;
      IsInvSupported            = true;
      }
    protected override void OnFactory()
      {
      // Factory sets every output to Siren first, so the Fault and Lamp assignments below each
      // clear that output's delay. Output 0 gets its 300 s delay only after its tactic is set.
      for(int i=0; i<3; i++) Outputs[i].Factory();
      Outputs[0].Name   = "R";
      Outputs[0].Tactic = OutputTactic.Siren;
      Outputs[0].DelaySec = 300; //5 min
      Outputs[1].Name   = "D";
      Outputs[1].Tactic = OutputTactic.Fault;
      Outputs[2].Name   = "L";
      Outputs[2].Tactic = OutputTactic.Lamp;
      // Rebuilds the choice lists so each output's default tactic is present among its items.
      UpdateTacticItems();
      }
    protected override bool OnWrite(byte[] buffer)
      {
      var bl = new ByteList(buffer);
      // Each output consumes the next TOTAL_SIZE bytes in order: bytes 0–3, 4–7, then 8–11.
      for(int i=0; i<3; i++) Outputs[i].Buffer = bl.GetBuffer(DeviceBlockOutputMars.TOTAL_SIZE);
      // The three invert bytes follow the records only when the device supports inversion. This
      // flag must match the one used by OnRead so both directions agree on a length of 12 or 15
      // bytes.
      if(IsInvSupported)
        {
        for(int i=0; i<3; i++) Outputs[i].Invert = bl.GetByte8();
        }
      return true;
      }
    protected override byte[] OnRead()
      {
      var bl = new ByteList();
      // Writes the same layout that OnWrite parses.
      for(int i=0; i<3; i++)bl.AddBuffer(Outputs[i].Buffer);
      if(IsInvSupported)
        {
        for(int i=0; i<3; i++)bl.AddByte8(Outputs[i].Invert);
        }
      return bl.Buffer;
      }
    protected override void OnSetVerDevice()
      {
      for(int i=0; i<3; i++)
        {
        // These three fields are hidden for every output. Control is shown only for SKP_12_01 and
        // SKP_ZE.
        Outputs[i].CommonDataBlock.ControlWhenActiveVisible = Visibility.Collapsed;
        Outputs[i].CommonDataBlock.RestartOnNewEventVisible = Visibility.Collapsed;
        Outputs[i].CommonDataBlock.ControlShortVisible      = Visibility.Collapsed;
        if (TypDevice == MirevelDeviceTyp.SKP_12_01 ||
            TypDevice == MirevelDeviceTyp.SKP_ZE    )
          {
          Outputs[i].CommonDataBlock.ControlVisible           = Visibility.Visible;
          }
        else
          {
          Outputs[i].CommonDataBlock.ControlVisible           = Visibility.Collapsed;
          }
        }


      if (TypDevice == MirevelDeviceTyp.SKP_08_02)
        {
        // An unknown version counts as new, so the flag stays true. Only a known version below
        // 2.4.1 removes the mode items. SKP_08_02 never gets invert bytes.
        if(IsVerKnown() && IsVerBelow(2, 4, 1))
          {
          IsNewTacticItemsSupported  = false;
          }
        else
          {
          IsNewTacticItemsSupported  = true;
          }
        IsInvSupported             = false;
        }
      else if(TypDevice == MirevelDeviceTyp.SKP_12_01)
        {
        // SKP_12_01 uses separate thresholds: mode items from 1.0.1 and inversion from 1.1.1. A
        // known 1.0.5, for example, gets mode items but no invert bytes.
        if(IsVerKnown() && IsVerBelow(1, 0, 1))
          {
          IsNewTacticItemsSupported  = false;
          }
        else
          {
          IsNewTacticItemsSupported  = true;
          }
        if(IsVerKnown() && IsVerBelow(1, 1, 1))
          {
          IsInvSupported             = false;
          }
        else
          {
          IsInvSupported             = true;
          }
        }
      else if(TypDevice == MirevelDeviceTyp.SKP_ZE)
        {
        IsNewTacticItemsSupported  = true;
        IsInvSupported             = true;
        }

      else if(TypDevice == MirevelDeviceTyp.SKP_08_03)
        {
        // SKP_08_03 follows the same pattern, with thresholds 0.0.1 for mode items and 1.0.2 for
        // inversion.
        if(IsVerKnown() && IsVerBelow(0, 0, 1))
          {
          IsNewTacticItemsSupported  = false;
          }
        else
          {
          IsNewTacticItemsSupported  = true;
          }
        if(IsVerKnown() && IsVerBelow(1, 0, 2))
          {
          IsInvSupported             = false;
          }
        else
          {
          IsInvSupported             = true;
          }
        }
      else
        {
        // Any other device type gets neither mode items nor invert bytes.
        IsNewTacticItemsSupported = false;
        IsInvSupported            = false;
        }
      // The lists depend on the flags just set, so they are rebuilt here.
      UpdateTacticItems();
      }

    //---------------------------------------------------------------
    
    public void UpdateTacticItems()
      {
      // Each list is cleared first, so repeated calls do not duplicate entries. Every list starts
      // with that output's default tactic (Siren, Fault or Lamp), then Fire, then the two mode
      // items if supported, then Remote and Unknow.
      Outputs[0].TacticItems.Clear();
      Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Siren));
      Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Fire));
      if(IsNewTacticItemsSupported)
        {
        Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOn));
        Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOff));
        }
      Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Remote));
      Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Unknow));
      

      Outputs[1].TacticItems.Clear();
      Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Fault));
      Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Fire));
      if(IsNewTacticItemsSupported)
        {
        Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOn));
        Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOff));
        }
      Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Remote));
      Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Unknow));
     

      Outputs[2].TacticItems.Clear();
      Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.Lamp));
      Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.Fire));
      if(IsNewTacticItemsSupported)
        {
        Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOn));
        Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOff));
        }
      Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.Remote));
      Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.Unknow));

      // Invert visibility follows the same flag that decides whether invert bytes are present in
      // the buffer.
      if(IsInvSupported)
        {
        Outputs[0].InvertVisible = Visibility.Visible;
        Outputs[1].InvertVisible = Visibility.Visible;
        Outputs[2].InvertVisible = Visibility.Visible;
        }
      else
        {
        Outputs[0].InvertVisible = Visibility.Collapsed;
        Outputs[1].InvertVisible = Visibility.Collapsed;
        Outputs[2].InvertVisible = Visibility.Collapsed;
        }
      }
    }
  }
