/*
 * Appends text to a log file in code page 1251, opening and closing the file on every write. A
 * logger built without a file name writes nothing.
 */
namespace SolteRex {
  using System;
  using System.Text;
  using System.IO;

  public class Logger {

    string _fileName;
    public String FileName{ get { return _fileName; } }
    private object _locker;
    public Logger(){
      _fileName = "";
      _locker = new object();
    }

    public Logger(string fileName)
      : this() {
      _fileName = fileName;
    }

    public void Write(String text) {
      if (FileName != ""){
        // The lock serializes writes through this instance. Any I/O error is swallowed, and the
        // text of that call is lost.
        lock(_locker){
          try {
            using (StreamWriter sw = new StreamWriter(FileName, true, Encoding.GetEncoding(1251)))
            {
              sw.Write(text);
            }
          }catch{}
        }  
      }
    }

    public void WriteLine(String text) {
      Write(text + "\r\n");
    }
  
  }
}
