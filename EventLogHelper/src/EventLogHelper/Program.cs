/*
 * Writes one message, taken from the first command-line argument, to the Windows Application event
 * log under a fixed source name. An optional second argument picks the entry type. The switch maps
 * that number to an EventLogEntryType, and every branch calls the writer's Application-log method
 * with event ID 0. The boolean result becomes the process exit code: 0 on success, and 1 on a
 * failed write or when no arguments are given.
 */
using System;
using System.Diagnostics;
using IxmeRix.Logging;

namespace EventLogHelper
{
    class Program
    {
        static void Main(string[] args)
        {
            int retCode = 0;
            // The default type 2 maps to Information when no second argument is supplied.
            int EventLogType = 2;
            int EventID = 0;

            string appName = "AuthAnvil Install";

            if (args.Length > 0)
            {
                string EventMessage = args[0];
                // The type is read only when exactly two arguments arrive, so with three or more
                // the defaults stay in place. A non-numeric second argument makes Convert.ToInt32
                // throw a FormatException that nothing here catches.
                if (args.Length == 2)
                {
                    EventLogType  = System.Convert.ToInt32(args[1]);
                }

                // The mapping is 0 Error, 1 FailureAudit, 2 Information, 3 SuccessAudit and 4
                // Warning. Any other number, for example 7 or -1, falls to default and writes
                // Information.
                switch (EventLogType)
                {
                    case 0:
                        {
                            if (AAEventLogWriter.WriteToApplicationEventLog(appName, EventID, EventMessage, EventLogEntryType.Error))
                            {
                                retCode = 0;
                            }
                            else
                            {
                                retCode = 1;
                            }
                            break;
                        }
                    case 1:
                        {
                            if (AAEventLogWriter.WriteToApplicationEventLog(appName, EventID, EventMessage, EventLogEntryType.FailureAudit))
                            {
                                retCode = 0;
                            }
                            else
                            {
                                retCode = 1;
                            }
                            break;
                        }
                    case 2:
                        {
                            if (AAEventLogWriter.WriteToApplicationEventLog(appName, EventID, EventMessage, EventLogEntryType.Information))
                            {
                                retCode = 0;
                            }
                            else
                            {
                                retCode = 1;
                            }
                            break;
                        }
                    case 3:
                        {
                            if (AAEventLogWriter.WriteToApplicationEventLog(appName, EventID, EventMessage, EventLogEntryType.SuccessAudit))
                            {
                                retCode = 0;
                            }
                            else
                            {
                                retCode = 1;
                            }
                            break;
                        }
                    case 4:
                        {
                            if (AAEventLogWriter.WriteToApplicationEventLog(appName, EventID, EventMessage, EventLogEntryType.Warning))
                            {
                                retCode = 0;
                            }
                            else
                            {
                                retCode = 1;
                            }
                            break;
                        }
                    default:
                        {
                            if (AAEventLogWriter.WriteToApplicationEventLog(appName, EventID, EventMessage, EventLogEntryType.Information))
                            {
                                retCode = 0;
                            }
                            else
                            {
                                retCode = 1;
                            }
                            break;
                        }
                }
            }
            else
            {
                // Without a message argument nothing is written, and the run reports failure.
                retCode = 1;
            }
            // Main returns void, so the exit status reaches the calling process through ExitCode.
            Environment.ExitCode = retCode;
        }
    }
}
