/*
 * Checks the Logger singleton's output in debug.log under GetFolderPath(): the banner at the start
 * of the file, timestamped "[...]:\t" entries, and the error and warning tags. It also checks that
 * console writes are copied into the log. Every test instance writes a fresh GUID, so its lines
 * can be found in the shared, growing file.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;
using ZalmeRia.Utilities;

namespace ZalmeRia.Tests
{
    public class LoggerTests
    {
        private readonly Logger _logger = Logger.GetInstance();
        private readonly string _id = Guid.NewGuid().ToString();

        internal static string LogFile()
        {
            return File.ReadAllText(Logger.GetFolderPath() + "\\debug.log");
        }

        [Fact]
        public void WritesTimestampedLinesUnderTheBanner()
        {
            // The regex below needs the timestamp prefix and "note" on one line, so the two
            // leading newlines must not land between them.
            _logger.Write("\n\nnote " + _id);
            _logger.LogError("error " + _id);
            _logger.LogWarning("warning " + _id);

            string log = LogFile();
            // The banner must open the file itself, starting and ending with CRLF.
            Assert.StartsWith("\r\n------------- OppHistory4Act Log File -------------\r\n", log);
            Assert.Matches(new Regex(@"^\[[^\]]+\]:\tnote " + _id + "$", RegexOptions.Multiline), log);
            Assert.Contains("]:\t[-ERROR-] error " + _id, log);
            Assert.Contains("]:\t[-WARNING-] warning " + _id, log);
        }

        [Fact]
        public void ConsoleWritesAreLoggedToo()
        {
            StringWriter console = new StringWriter();
            TextWriter original = Console.Out;
            // Captures console output; the finally block restores it so a failing write cannot
            // leave later tests printing into this StringWriter.
            Console.SetOut(console);
            try
            {
                _logger.PrintLine("line " + _id);
                _logger.WriteHeading("heading " + _id);
                _logger.LogAndPromptError("prompt " + _id);
            }
            finally
            {
                Console.SetOut(original);
            }

            // CRLF is folded to LF so the check holds for either newline. The console shows
            // "ERROR: " after a blank line, while the log tags the same text [-ERROR-].
            Assert.Equal("line " + _id + "\nheading " + _id + "\n\nERROR: prompt " + _id + "\n", console.ToString().Replace("\r\n", "\n"));
            string log = LogFile();
            Assert.Contains("]:\tline " + _id, log);
            Assert.Contains("]:\theading " + _id, log);
            Assert.Contains("]:\t[-ERROR-] prompt " + _id, log);
        }
    }
}
