using System.Diagnostics;
using IxmeRix.Logging;

namespace IxmeRix.AuthAnvil
{
    class Log
    {
        /// <summary>
        /// Writes one entry to the AuthAnvil event log, with event ID 0, under this program's own source.
        /// </summary>
        public static void WriteToEventLog(string message, EventLogEntryType type)
        {
            AAEventLogWriter.WriteToAnvilEventLog("IxmeRix AuthAnvil", 0, message, type);
        }
    }
}
