/*
 * Gathers machine information and finds and opens devices on Windows. The static constructor fills
 * the six info fields once, and the three list methods each look devices up a different way:
 * SetupAPI interface paths, WMI serial ports and the registry serial map. Each list method returns
 * an empty list when its lookup finds nothing. OpenDevice and CloseDevice work as a pair on one
 * raw handle, so each handle from OpenDevice should be passed to CloseDevice once.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Management;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace SolteRex {
  public class Hardware {
    public static String MachineName { get { return System.Environment.MachineName; } }

    public static OperatingSystemInfo   OSInfo;     // Информация о текущей операционной системе
    public static FrameworkInfo         DotNetInfo; // Информация о .NET Framework
    public static ProcessorInfo         ProcInfo;   // Информация о процессоре
    public static MemoryInfo            MemoryInfo; // Информация об оперативной памяти
    public static MonitorInfo           MonitorInfo;// Информация о мониторе
    public static HardwareFolders       Folders;    // Информация о папках ОС

    /// <summary>
    /// Runs once, before the first access to any static member, so all six info fields are set
    /// before any caller can read them.
    /// </summary>
    static Hardware() {
      OSInfo       = new OperatingSystemInfo();
      DotNetInfo   = new FrameworkInfo();
      ProcInfo     = new ProcessorInfo();
      MemoryInfo   = new MemoryInfo();
      MonitorInfo  = new MonitorInfo();
      Folders      = new HardwareFolders();
    }

    /// <summary>
    /// Lists present devices that expose the interface class in HID_class_guid and keeps the device
    /// paths containing vid_face&amp;pid_0333. An invalid device set gives an empty list.
    /// </summary>
    public static List<String> GetListMirevelUsb(){
      List<string> devices_list = new List<string>();
      Guid HID_class_guid = new Guid("{a5dcbf10-6530-11d2-901f-00c04fb951ed}" );
      IntPtr hdevinfo = WinApi.SetupDiGetClassDevs(
         ref HID_class_guid, null, IntPtr.Zero, WinApi.DIGCF_PRESENT | WinApi.DIGCF_DEVICEINTERFACE);  
      if (hdevinfo == WinApi.InvalidHandle){        
         return devices_list;
      }

       WinApi.SP_DEVINFO_DATA devin = new WinApi.SP_DEVINFO_DATA();
       devin.cbSize = Marshal.SizeOf(devin);
       WinApi.SP_DEVICE_INTERFACE_DATA spid = new WinApi.SP_DEVICE_INTERFACE_DATA();
       spid.cbSize = Marshal.SizeOf(spid);
       WinApi.SP_DEVICE_INTERFACE_DETAIL_DATA DevDetail = new WinApi.SP_DEVICE_INTERFACE_DETAIL_DATA();
       WinApi.SP_DEVICE_INTERFACE_DETAIL_DATA_WITH_PATH deviid = new WinApi.SP_DEVICE_INTERFACE_DETAIL_DATA_WITH_PATH();
       // cbSize must be the size of the fixed header only, not the whole struct with its path
       // buffer. On 64-bit the expected value is 8, so it is set explicitly there.
       deviid.cbSize = Marshal.SizeOf(DevDetail);
       if (IntPtr.Size == 8)
         deviid.cbSize = 8;

       int i = 0;
       // перебираем все устройства до тех пор пока не найдем наше
       while (WinApi.SetupDiEnumDeviceInfo(hdevinfo, i, ref devin) == true){
        i += 1;
        uint j = 0;        
        // Interfaces are indexed per device starting at j = 0. The loop ends at the first
        // interface whose detail is read, whether its path matches or not.
        while (WinApi.SetupDiEnumDeviceInterfaces(
            hdevinfo, ref devin, ref HID_class_guid, j, ref spid) == true){
          j += 1;
          UInt32 nBytes = 0;
          // The full struct size, path buffer included, is passed as the buffer length SetupAPI
          // may fill.
          nBytes = (uint)Marshal.SizeOf(deviid);          
          if (!WinApi.SetupDiGetDeviceInterfaceDetail(hdevinfo, ref spid, ref deviid, nBytes, IntPtr.Zero, IntPtr.Zero)){
            WinApi.GetLastError();
          }else{
            String path = deviid.DevicePath;
            if (path.IndexOf("vid_face&pid_0333")<0) break;
            devices_list.Add(path);
            break;
          }
        }
       }
      // освобождаем ресурсы связанные со структурой hdevinfo 
      WinApi.SetupDiDestroyDeviceInfoList(hdevinfo);
      return devices_list;
    }        

    /// <summary>
    /// Queries WMI for Win32_SerialPort and returns the DeviceID of each port whose PNPDeviceID
    /// contains VID_04D8&amp;PID_00DF. The match is case-sensitive.
    /// </summary>
    public static List<String> GetListMirevelUsbVirtCom(){
      List<String> ports = new List<string>();
      ManagementObjectCollection com_coll = null;
      // Any exception is swallowed, so the list keeps only the ports found before the failure.
      try{
        using (ManagementObjectSearcher search = new ManagementObjectSearcher("Select * From Win32_SerialPort")){
          com_coll = search.Get();
        }
        foreach (var cm in com_coll){
          String PNPDeviceID = (String)cm.GetPropertyValue("PNPDeviceID");
          if (PNPDeviceID.IndexOf("VID_04D8&PID_00DF")>=0){
            String devcId=(String)cm.GetPropertyValue("DeviceID");
            ports.Add(devcId);              
          }
        }
      }catch (Exception){
      }
      // The collection is disposed here, not in the using block, because it is still enumerated
      // after the searcher is disposed.
      if (com_coll!=null) 
        com_coll.Dispose();
      return ports;
    }


    /// <summary>
    /// Reads HKLM\HARDWARE\DEVICEMAP\SERIALCOMM. Each value name becomes Name, and its data, turned
    /// into a string, becomes Desc. If the SERIALCOMM key is absent, the list is empty.
    /// </summary>
    public static List<SerialDeviceInfo> EnumSerial() {
      List<SerialDeviceInfo> list = new List<SerialDeviceInfo>();
      RegistryKey LocalMachine = Registry.LocalMachine;
      LocalMachine.GetSubKeyNames();
      RegistryKey RK = LocalMachine.OpenSubKey("HARDWARE");
      RK.GetSubKeyNames();
      RK = RK.OpenSubKey("DEVICEMAP");
      RK.GetSubKeyNames();
      RK = RK.OpenSubKey("SERIALCOMM");      
      if (RK!=null){
        String[] names = RK.GetValueNames();
        foreach (String deviceName in names){
          SerialDeviceInfo devInfo = new SerialDeviceInfo();
          devInfo.Name = deviceName;
          devInfo.Desc = RK.GetValue(deviceName).ToString();
          list.Add(devInfo);
        }
      }
      return list;
    }

    /// <summary>
    /// Opens the path for read and write with share mode 0, so no other handle can open it while
    /// this one is held. The overlapped flag lets reads and writes on the handle run
    /// asynchronously.
    /// </summary>
    public static IntPtr OpenDevice(String name) {
      IntPtr handle = WinApi.CreateFile(
        name,                                            // File name
        WinApi.GENERIC_READ | WinApi.GENERIC_WRITE,      // Desired access        
        0,                                               // Share mode
        IntPtr.Zero,                                     // No Security
        WinApi.OPEN_EXISTING,
        WinApi.FILE_FLAG_OVERLAPPED | WinApi.FILE_ATTRIBUTE_NORMAL,  //Flags and Attributes
        null);                                           // Template file
      WinApi.Check(handle);          
      return handle;
    }

    public static void CloseDevice(IntPtr handle) {
      WinApi.CloseHandle(handle);
    }

  } // End of Hardware class

} // End of SolteRex namespace
