/*
 * Appends text to one log file, opening the file in Windows-1251 encoding for each call and
 * closing it again. Writes through one instance are serialized by a lock. An empty file name turns
 * logging off, and any I/O exception is silently swallowed.
 */
using System.Text;
using System.IO;
using System.Windows.Forms;

namespace SolteRex
{
    public class Logger
    {
        #region Private fileds

        private string _fileName;
        /// <summary>
        /// Per-instance lock, so two Logger objects pointing at the same file do not serialize with
        /// each other.
        /// </summary>
        object _locker;

        #endregion

        #region Public properties

        public string FileName { get { return _fileName; } }

        #endregion

        #region Constructor / Destructor

        public Logger()
        {
            _fileName = "";
            _locker = new object();
        }

        public Logger(string fileName): this()
        {
            _fileName = fileName;
        }

        #endregion

        #region Public functions

        public void Write(string text)
        {
            if (_fileName != "")
            {
                lock(_locker)
                { 
                try
                {
                    using (StreamWriter m_streamWriter = new StreamWriter(_fileName, true, Encoding.GetEncoding(1251)))
                    {
                        m_streamWriter.Write(text);
                    }
                }
                catch
                { }
                }
            }
        }

        public void WriteLine(string text)
        {
            // Adds a CRLF pair after the text.
            this.Write(text + "\r\n");
        }

        #endregion
    }
}
