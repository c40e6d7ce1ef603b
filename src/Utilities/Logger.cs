/*
 * Appends timestamped lines to a debug.log file under the user's application data folder, through
 * one shared instance created on the first GetInstance call. The private constructor creates the
 * folder and file when missing, writes a banner only for a new file, then appends a blank line and
 * a start message. Each write opens the file in append mode and closes it again, so no handle
 * stays open between calls. The console methods also print the text, and WriteHeading and
 * LogAndPromptError colour it.
 */
using System;
using System.IO;

namespace ZalmeRia.Utilities
{
    public class Logger
    {
        static string addonTitle = "OppHistory4Act";
        static string logFileFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\ZalmeRia\\" + addonTitle;
        static string logFilePath = logFileFolderPath + "\\debug.log";
        private static Logger logger;

        public static string GetFolderPath()
        {
            return logFileFolderPath;
        }

        /// <summary>
        /// The instance is created lazily on the first call, and every later call returns that same
        /// object.
        /// </summary>
        public static Logger GetInstance()
        {
            if (logger == null)
            {
                logger = new Logger();
            }
            return logger;
        }

        private Logger()
        {
            if (!Directory.Exists(logFileFolderPath))
            {
                Directory.CreateDirectory(logFileFolderPath);
            }
            if (!File.Exists(logFilePath))
            {
                File.Create(logFilePath).Close();
                // WriteAllText replaces the content of the empty file just created, so the banner
                // becomes its first text.
                string text = "\r\n------------- " + addonTitle + " Log File -------------\r\n\r\n";
                File.WriteAllText(logFilePath, text);
            }

            // The blank line separates this run's entries from earlier runs in the same file.
            File.AppendAllText(logFilePath, "\r\n");
            Write("Program Started.");

        }

        ~Logger()
        {
            Write("Program Closed.");
        }

        public void Write(string text)
        {
            // Normalizes bare newlines so multi-line messages read correctly on Windows; existing
            // "\r\n" stays as it is.
            text = text.Replace("\r\n", "\n").Replace("\n", "\r\n");
            DateTime currentDate = DateTime.Now;
            // The prefix looks like "[date time]:\t", and the date and time formats follow the
            // current culture.
            string date = "[" + currentDate.ToShortDateString() + " " + currentDate.ToLongTimeString() + "]:\t";
            StreamWriter writer = new StreamWriter(logFilePath, true);
            writer.WriteLine(date + RemoveLeadingNewLineChars(text));
            writer.Close();
        }

        public void PrintLine(string text)
        {
            Console.WriteLine(text);
            Write(text);
        }

        public void LogError(string text)
        {
            Write("[-ERROR-] " + text);
        }

        public void LogWarning(string text)
        {
            Write("[-WARNING-] " + text);
        }

        public void WriteHeading(string text)
        {
            SetHeadingColor();
            Console.WriteLine(text);
            Write(text);
            Console.ResetColor();
        }


        /// <summary>
        /// Remove all leading newline characters
        /// </summary>
        string RemoveLeadingNewLineChars(string text)
        {
            string tempText = text;
            // Strips each leading "\r\n" pair, so "\r\n\r\nDone" becomes "Done".
            while (tempText.StartsWith("\r\n"))
            {
                if (tempText.Length > 1)
                {
                    tempText = tempText.Substring(2);
                }
                else
                {
                    break;
                }
            }
            return tempText;
        }

        private void SetHeadingColor()
        {
            Console.ForegroundColor = ConsoleColor.Yellow;
        }

        public void LogAndPromptError(string text)
        {
            SetErrorColor();
            Console.WriteLine("\nERROR: " + text );
            LogError(text);
            Console.ResetColor();
        }

        private void SetErrorColor()
        {
            Console.ForegroundColor = ConsoleColor.Red;
        }
    }
}
