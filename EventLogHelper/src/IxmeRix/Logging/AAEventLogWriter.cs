/*
 * Writes single entries to a named Windows event log, returning true when the entry is written and
 * false when anything throws. Both methods open an EventLog, set its source, write, and dispose of
 * it in finally; they differ only in the target log name.
 */
using System;
using System.Diagnostics;

namespace IxmeRix.Logging
{
    class AAEventLogWriter
    {
        public static bool WriteToAnvilEventLog(string applicationName, int eventID, string eventLogEntry, EventLogEntryType eventLogType) {
            bool success = false;
            string logName = "AuthAnvil";

            EventLog eventLog = new EventLog(logName);
            eventLog.Source = applicationName;
           
            try
            {
                eventLog.WriteEntry(eventLogEntry, eventLogType, eventID);
                success = true;
            }
            catch (Exception ex)
            {
                success = false;
            }
            finally
            {
                eventLog.Dispose();
            }

            return success;
        }

        public static bool WriteToApplicationEventLog(string applicationName, int eventID, string eventLogEntry, EventLogEntryType eventLogType)
        {
            bool success = false;
            string logName = "Application";

            EventLog eventLog = new EventLog(logName);
            // Source must be set before WriteEntry. If the source is not yet registered,
            // WriteEntry tries to register it, which needs administrative rights and otherwise
            // throws, so the method returns false.
            eventLog.Source = applicationName;
            
            try
            {
                eventLog.WriteEntry(eventLogEntry, eventLogType, eventID);
                success = true;
            }
            catch (Exception ex)
            {
                success = false;
            }
            finally
            {
                eventLog.Dispose();
            }
            return success;
        }
    }
}
