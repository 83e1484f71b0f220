/*
 * Builds and implements error loggers. GetLogger picks one of three IUDOLogger implementations by
 * log type. The console logger shows the message on the B1 status bar and then forwards it to a
 * file logger under the user profile. The file logger appends timestamped entries to a trace file,
 * creating it with a header first. The box logger shows a message box. Failures inside file
 * logging are shown in message boxes and are not rethrown.
 */
using System;
using System.Windows.Forms;
using System.IO;
using SAPbouiCOM;
using Application = SAPbouiCOM.Application;

namespace UDOFormManagement.CommonUtility
{
    abstract class UDOLogManager
    {
        /// <summary>
        /// Any type other than console or message box, including ULT_File and unknown values,
        /// yields a file logger. For the console type, logParam is taken as the Application for
        /// status-bar output, while the inner file logger gets null and so writes under
        /// USERPROFILE.
        /// </summary>
        internal static IUDOLogger GetLogger(UDOLogType type, Object logParam)
        {
            IUDOLogger logger = null;
            switch (type)
            {
                case UDOLogType.ULT_Console:
                    logger = new UDOConsoleLogger(new UDOFileLogger(null), logParam);
                    break;
                case UDOLogType.ULT_MsgBox:
                    logger = new UDOBoxLogger();
                    break;

                case UDOLogType.ULT_File:
                default:
                    {
                        logger = new UDOFileLogger(logParam);
                        break;
                    }
            }

            return logger;
        }
    }

    /// <summary>
    /// Console logger for the UDO framework system.
    /// </summary>
    class UDOConsoleLogger : IUDOLogger
    {
        private IUDOLogger m_Logger;
        private Application m_app;
        /// <summary>
        /// A param that is not an Application leaves m_app null, so messages reach only the inner
        /// logger.
        /// </summary>
        internal UDOConsoleLogger(IUDOLogger logger, Object param)
        {
            m_Logger = logger;
            m_app = param as Application;
        }

        /// <summary>
        /// Shows the text on the status bar first, then passes text and detail to the inner logger;
        /// if the status-bar call throws, that failure is logged before the original message.
        /// </summary>
        public void TraceError(string text, string detailInfo)
        {
            if (m_app != null)
            {
                try
                {
                    // The long display time and the true flag show the message as an error on the
                    // status bar.
                    m_app.SetStatusBarMessage(text, BoMessageTime.bmt_Long, true);
                }
                catch (Exception exc)
                {
                    if (m_Logger != null)
                    {
                        m_Logger.TraceError(UDOResourceManager.FailToDisplayMessage, exc.ToString());
                    }
                }
            }
            
            if (m_Logger != null)
            {
                m_Logger.TraceError(text, detailInfo);
            }
            
        }
    }

    /// <summary>
    /// File logger for the UDO framework system.
    /// </summary>
    class UDOFileLogger : IUDOLogger
    {
        private string m_filePath;
        /// <summary>
        /// A non-string param becomes a null path, so the file resolves against the working
        /// directory.
        /// </summary>
        internal UDOFileLogger(Object param)
        {
            if (param != null)
            {
                string temppath = param as string;
                m_filePath = temppath;
            }
            else
            {
                m_filePath = Environment.GetEnvironmentVariable("USERPROFILE");
            }

            // Example: param "C:\Logs" gives C:\Logs\B1-UDO-trace-log.txt; a null param with
            // USERPROFILE unset gives just the bare file name.
            m_filePath = Path.Combine(m_filePath ?? "", "B1-UDO-trace-log.txt");
        }

        /// <summary>
        /// Each call opens the file, appends two lines (timestamp, then text directly followed by
        /// detailInfo with no separator) and closes it, so no handle is held between calls; nothing
        /// is written if the file could not be created.
        /// </summary>
        public void TraceError(string text, string detailInfo)
        {
            if (CheckFileExist())
            {
                try
                {
                    using (StreamWriter sw = File.AppendText(m_filePath))
                    {

                        sw.WriteLine(UDOResourceManager.LogTimePrefix + DateTime.Now.ToString());
                        sw.WriteLine(UDOResourceManager.LogIssuePrefix + text + detailInfo);
                        
                        
                        sw.Flush();
                    }
                }
                catch (Exception exc)
                {
                    System.Windows.Forms.MessageBox.Show(UDOResourceManager.FailToWriteLog + exc.ToString());
                }
            }
            
        }

        /// <summary>
        /// Returns true when the file already exists or was just created with a header and
        /// separator line, and false only when creation threw.
        /// </summary>
        private bool CheckFileExist()
        {
            bool retBol = true;
            if (!File.Exists(m_filePath))
            {
                try
                {
                    using (StreamWriter sw = File.CreateText(m_filePath))
                    {
                        sw.WriteLine(UDOResourceManager.LogHeaderInfo);
                        sw.WriteLine(UDOResourceManager.LogSpltLine);
                        sw.Flush();
                    }
                }
                catch (Exception exc)
                {
                    System.Windows.Forms.MessageBox.Show(UDOResourceManager.FailToCreateLogFile + exc.ToString());
                    retBol = false;
                }
            }
            return retBol;
        }

    }

    class UDOBoxLogger : IUDOLogger
    {
        internal UDOBoxLogger()
        { 
        }
        public void TraceError(string text, string detailInfo)
        {
            // Text and detail are joined with no separator, and the modal box blocks the caller
            // until it is dismissed.
            System.Windows.Forms.MessageBox.Show(text + detailInfo);
        }

    }
}
