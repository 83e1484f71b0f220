/*
 * Writes timestamped lines through System.Diagnostics.Trace to a rotating set of text files in the
 * user's add-on log folder. Initialize stores an id, and GetLogger builds the single shared
 * instance only once that id is set; the constructor reads level, size and count limits from the
 * current user's registry and picks the first file to use. Each Write drops messages above the
 * configured level; then, if no listener is attached or the current file has reached the size
 * limit, it moves to the next file in the ring and attaches a new listener, truncating a reused
 * file. File names combine the id with a zero-padded index from 1 to the file count.
 */
using System;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;

namespace VALBETRO.Addon
{
    public class Logger
    {
        /// <summary>
        /// Static so Initialize can set it before any instance exists; GetLogger returns null while
        /// it is empty.
        /// </summary>
        private static string mExtID = string.Empty;
        private TraceLevel mMaxLevel = TraceLevel.Error;
        /// <summary>
        /// Defaults are 1 MiB per file and two files; GetLogParams may override both from the
        /// registry.
        /// </summary>
        private long mFileSize = 1024 * 1024;
        private int mFileCount = 2;
        /// <summary>
        /// 1-based index of the file in use, set by GetLogFileFullName.
        /// </summary>
        private int mCurrentFile = 1;
        private string mLogFileFullName = string.Empty;
        private static Logger m_Instance = null;
        private Logger()
        {
            GetLogParams();
            GetLogFileFullName(1);
        }

        /// <summary>
        /// Flushes and closes the first Trace listener if it is a text writer, then clears all
        /// listeners; any error is swallowed.
        /// </summary>
        ~Logger()
        {
            try
            {
                TextWriterTraceListener twTraceListener = Trace.Listeners[0] as TextWriterTraceListener;
                if (twTraceListener != null)
                {
                    twTraceListener.Flush();
                    twTraceListener.Close();
                }

                Trace.Listeners.Clear();
            }
            catch (System.Exception)
            {
            }
        }

        public static void Initialize(string strExtID)
        {
            mExtID = strExtID;
        }

        public static Logger GetLogger()
        {
            // Not synchronized; the instance is created only once mExtID is non-empty, so calls
            // before Initialize get null.
            if (m_Instance == null)
            {
                if (!string.IsNullOrEmpty(mExtID))
                {
                    m_Instance = new Logger();
                }
            }

            return m_Instance;
        }

        public void Error(string message, params object[] args)
        {
            // message is a composite format string, so literal braces in it must be doubled or
            // string.Format throws.
            Write(string.Format(message, args), TraceLevel.Error);
        }

        public void Info(string message, params object[] args)
        {
            Write(string.Format(message, args), TraceLevel.Info);
        }

        public void Warning(string message, params object[] args)
        {
            Write(string.Format(message, args), TraceLevel.Warning);
        }

        public void Debug(string message, params object[] args)
        {
            Write(string.Format(message, args), TraceLevel.Verbose);
        }

        public void Write(string message, TraceLevel level)
        {
            // TraceLevel runs Off, Error, Warning, Info, Verbose in rising order, so with the
            // default Error level only Error messages pass.
            if (level > mMaxLevel)
            {
                return;
            }

            // Empty when no log file could be chosen, which turns logging off.
            if (string.IsNullOrEmpty(mLogFileFullName))
            {
                return;
            }

            // Makes up to mFileCount attempts to get a usable listener, leaving at once if one is
            // attached and the file is under the size limit.
            for (int i = 0; i < mFileCount; i++)
            {
                if (0 < Trace.Listeners.Count && !IsOverSizeLimit())
                {
                    break;
                }

                // Rotation target, e.g. with 2 files and mCurrentFile 2, the first pass gives
                // nCurrent 0, so the search starts at file 1; with mCurrentFile 1 it starts at
                // file 2.
                int nCurrent = (mCurrentFile + i) % mFileCount;
                try
                {
                    // Moving to a full file also clears the listeners (GetLogFileFullName does
                    // that), and the new writer opens with append false, truncating the reused
                    // file; otherwise it appends.
                    bool bOverWrite = IsOverSizeLimit();
                    if (bOverWrite)
                    {
                        GetLogFileFullName(nCurrent + 1);
                    }

                    if (0 >= Trace.Listeners.Count)
                    {
                        TextWriterTraceListener twTraceListener = new TextWriterTraceListener(new StreamWriter(mLogFileFullName, !bOverWrite));
                        Trace.Listeners.Add(twTraceListener);
                        Trace.AutoFlush = true;
                        break;
                    }
                }
                catch (System.Exception)
                {
                    // If opening fails, tries the file after the next one, unless nCurrent is
                    // already the last index.
                    if (nCurrent < mFileCount - 1)
                    {
                        GetLogFileFullName(nCurrent + 2);
                    }
                }
            }

            try
            {
                DateTime datetime = DateTime.Now;
                // The second argument is the Trace category, so each line is written as the date,
                // time with milliseconds and padded level name, then a colon and the message.
                Trace.WriteLine(
                    message,
                    datetime.ToShortDateString()
                    + " " + string.Format("{0:D2}:{1:D2}:{2:D2}.{3:D3}", datetime.Hour, datetime.Minute, datetime.Second, datetime.Millisecond)
                    + "\t" + string.Format("{0,-7}", level.ToString())
                    + "\t"
                    );
            }
            catch (System.Exception)
            {
            }
        }

        private void GetLogParams()
        {
            try
            {
                // Any failure here, such as a missing key, keeps the defaults for every value not
                // yet read.
                RegistryKey rkAddOn = Registry.CurrentUser.OpenSubKey("Software\\SAP\\SAP Manage\\SAP Business One\\AddOn");
                object oLevel = rkAddOn.GetValue("LoggingLevel");
                if (null != oLevel)
                {
                    // Registry levels 1 to 6 map onto TraceLevel: 4 to 6 all mean Verbose, and
                    // unknown values mean Error.
                    switch (oLevel.ToString())
                    {
                        case "1": // Error
                            mMaxLevel = TraceLevel.Error;
                            break;
                        case "2": // Warning
                            mMaxLevel = TraceLevel.Warning;
                            break;
                        case "3": // Info
                            mMaxLevel = TraceLevel.Info;
                            break;
                        case "4": // Verbose
                        case "5": // Verbose+1
                        case "6": // Verbose+2
                            mMaxLevel = TraceLevel.Verbose;
                            break;
                        default:  // Error
                            mMaxLevel = TraceLevel.Error;
                            break;
                    }
                }

                try
                {
                    // Each limit is read on its own and only when stored as a DWORD; a missing
                    // value or one of another type keeps the default.
                    mFileSize = (int)rkAddOn.GetValue("LogFileSize");
                }
                catch
                {
                }

                try
                {
                    mFileCount = (int)rkAddOn.GetValue("LogFileCount");
                }
                catch
                {
                }
            }
            catch (System.Exception)
            {
                return;
            }
        }

        private void GetLogFileFullName(int fileStartingFrom)
        {
            // Without an id the name stays unchanged (empty on the first call), which keeps Write
            // from logging.
            if (string.IsNullOrEmpty(mExtID))
            {
                return;
            }

            mLogFileFullName = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            if (string.IsNullOrEmpty(mLogFileFullName))
            {
                return;
            }

            // Ends with a separator, so FileInfo.DirectoryName on the first loop pass yields this
            // folder.
            mLogFileFullName = Path.Combine(mLogFileFullName, "Local Settings", "Application Data", "SAP", "SAP Business One", "Log", "Addon") + Path.DirectorySeparatorChar;
            if (!Directory.Exists(mLogFileFullName))
            {
                try
                {
                    Directory.CreateDirectory(mLogFileFullName);
                }
                catch (System.Exception)
                {
                    return;
                }
            }

            int i = fileStartingFrom;
            while (true)
            {
                // On the first pass mLogFileFullName holds the folder with a trailing separator,
                // so DirectoryName yields that folder; later passes take the folder from the
                // previous file path.
                FileInfo fi = new FileInfo(mLogFileFullName);
                // The index is padded to ceil(log10(count) + 1) digits, e.g. id EFMRT, 2 files and
                // i 1 give Addon_EFMRT_01.txt.
                mLogFileFullName = Path.Combine(fi.DirectoryName, "Addon_" + mExtID + "_" + i.ToString().PadLeft((int)Math.Ceiling(Math.Log10(mFileCount) + 1), '0') + ".txt");
                // A missing file is created empty and taken at once.
                if (!File.Exists(mLogFileFullName))
                {
                    try
                    {
                        FileStream fileStream = File.Create(mLogFileFullName);
                        fileStream.Close();
                    }
                    catch (System.Exception)
                    {
                        return;
                    }

                    mCurrentFile = i;
                    break;
                }

                // An existing file under the size limit is reused.
                if (!IsOverSizeLimit())
                {
                    mCurrentFile = i;
                    break;
                }
                else
                {
                    // j is the previous index in the ring, with 0 wrapping to mFileCount, e.g.
                    // with 2 files, i 1 gives j 2 and i 2 gives j 1; with a single file j equals i
                    // and that file is taken.
                    int j = (i - 1) % mFileCount;
                    j = j > 0 ? j : mFileCount;
                    if (j == i)
                    {
                        mCurrentFile = i;
                        break;
                    }
                    else
                    {
                        fi = new FileInfo(mLogFileFullName);
                        FileInfo fiHead = new FileInfo(Path.Combine(fi.DirectoryName, "Addon_" + mExtID + "_" + j.ToString().PadLeft((int)Math.Ceiling(Math.Log10(mFileCount) + 1), '0') + ".txt"));
                        if (fiHead != null)
                        {
                            if (fiHead.Exists && fiHead.Length >= mFileSize)
                            {
                                // A full file written no later than its full predecessor is where
                                // the ring wrapped, so it is the oldest and is chosen for
                                // overwriting.
                                if (fi.LastWriteTime.CompareTo(fiHead.LastWriteTime) <= 0)
                                {
                                    mCurrentFile = i;
                                    break;
                                }
                            }
                        }        
                    }
                }

                // Wraps past the last index, e.g. with 2 files index 3 becomes 1.
                i++;
                if (i > mFileCount)
                {
                    i = i % mFileCount;
                }
            }

            // Detaching the current listener makes Write open a new one on the newly chosen file.
            if (0 < Trace.Listeners.Count)
            {
                Trace.Listeners[0].Flush();
                Trace.Listeners[0].Close();
                Trace.Listeners.Clear();
            }
        }

        private bool IsOverSizeLimit()
        {
            if (string.IsNullOrEmpty(mLogFileFullName))
            {
                return false;
            }

            // A file of exactly mFileSize bytes already counts as over the limit and triggers
            // rotation.
            FileInfo fi = new FileInfo(mLogFileFullName);
            return (fi.Length >= mFileSize);
        }
    }
}
