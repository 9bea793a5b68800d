using System.Diagnostics;
using System.IO;

namespace Certes.AuctionSearcher.Client.DEBUG
{
    /// <summary>
    /// Used for logging DEBUG info 
    /// </summary>
    public class DebugEx
    {
        public DebugEx()
        {
        }

        /// <summary>
        /// Calls to this method are dropped entirely from builds without the DEBUG symbol.
        /// </summary>
        [Conditional("DEBUG")]
        public static void LogToExistingFile(string filename, string message)
        {
            // Append mode creates the file if it is absent; any I/O error is ignored so logging
            // never disturbs the caller, and the file is closed either way.
            try
            {
                using (StreamWriter sw=new StreamWriter(new FileStream(filename, FileMode.Append, FileAccess.Write)))
                {
                    sw.WriteLine(message);
                    sw.Flush();
                }
            }
            catch
            {}
        }

        [Conditional("DEBUG")]
        public static void LogToNewFile(string filename, string message)
        {
            try
            {
                // FileMode.Create truncates an existing file, so only the latest message remains.
                using (StreamWriter sw=new StreamWriter(new FileStream(filename, FileMode.Create, FileAccess.Write)))
                {
                    sw.WriteLine(message);
                    sw.Flush();
                }
            }
            catch
            {}
        }
    }
}
