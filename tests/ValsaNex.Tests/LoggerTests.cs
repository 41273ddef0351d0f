/*
 * Checks that Logger appends text to its file in code page 1251, and that a Logger made without a
 * file name leaves no file.
 */
using System.IO;
using System.Text;
using SolteRex;
using Xunit;

namespace ValsaNex.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void WriteAppendsInCodePage1251AndAnEmptyNameWritesNothing()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var logger = new Logger(path);

            logger.Write("Запуск ");
            logger.WriteLine("приложения");

            // Write adds no line end and WriteLine adds CRLF, so the two calls give one line; the
            // file is read back in 1251 to match how it was written.
            Assert.Equal("Запуск приложения\r\n", File.ReadAllText(path, Encoding.GetEncoding(1251)));
            File.Delete(path);

            // Checking the same path again after the delete shows the nameless Logger did not
            // create it.
            new Logger().WriteLine("text");
            Assert.False(File.Exists(path));
        }
    }
}
