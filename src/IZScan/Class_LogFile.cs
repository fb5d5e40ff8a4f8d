/*
 * Appends timestamped, colour-coded lines to one HTML log file per day in a shared static folder,
 * and removes old log files. Both SaveLogFile overloads build a span line and pass it to
 * WriteFile, which appends under a lock so concurrent callers in this process do not interleave.
 * CreatNewLogFile moves today's file aside and purges dated files older than ten days, while
 * DeleteAllLogs purges by an age the caller gives. The folder must be set, through the constructor
 * or m_LogPath, before any call.
 */
using System;

namespace IZScan
{
    class LogFiles
    {
        /// <summary>
        /// Serializes appends across threads in this process only.
        /// </summary>
        static object csFileLock = new object();
        private static string m_strLogPath;

        /// <summary>
        /// Sets the static folder, so creating any instance changes the path for every caller.
        /// </summary>
        public LogFiles(string filePath)
        {
            m_strLogPath = filePath;
        }
        #region  Properties

        public static string m_LogPath
        {
            get { return m_strLogPath; }
            set
            {
                m_strLogPath = value;
            }
        }
        #endregion  Properties

        public static void SaveLogFile(byte[] _cmd, int _size, int _color)
        {
            if (!Config.LogActive)
                return;

            string strContent;
            string fPath;

            strContent = DateTime.Now.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss # ");
            // BitConverter renders the bytes as hyphen-separated hex, for example {0x0A, 0xFF}
            // becomes "0A-FF"; only the first _size bytes are logged.
            strContent += BitConverter.ToString(_cmd, 0, _size);

            // The yyyyMMdd prefix is what the cleanup methods parse to work out a file's age.
            fPath = m_strLogPath + "/" + DateTime.Now.ToLocalTime().ToString("yyyyMMdd") + "_log.html";


            string strColor;
            // Codes 1, 2 and 4 choose red, blue and yellow; any other code, including the 3 used
            // by the cleanup error paths, gives green.
            switch (_color)
            {
                case 1:
                    strColor = "red";
                    break;
                case 2:
                    strColor = "blue";
                    break;
                case 4:
                    strColor = "yellow";
                    break;
                default:
                    strColor = "green";
                    break;
            }

            strContent = "<span style='color:" + strColor + "'>" + strContent + "</span>";

            strContent = strContent + "</BR>";

            WriteFile(fPath, strContent);
        }

        public static void SaveLogFile(string _message, int _color)
        {
            if (!Config.LogActive)
                return;

            string strContent;
            string fPath;

            strContent = DateTime.Now.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss ");
            strContent += _message;

            fPath = m_strLogPath + "/" + DateTime.Now.ToLocalTime().ToString("yyyyMMdd") + "_log.html";


            string strColor;
            switch (_color)
            {
                case 1:
                    strColor = "red";
                    break;
                case 2:
                    strColor = "blue";
                    break;
                case 4:
                    strColor = "yellow";
                    break;
                default:
                    strColor = "green";
                    break;
            }

            strContent = "<span style='color:" + strColor + "'>" + strContent + "</span>";

            strContent = strContent + "</BR>";

            WriteFile(fPath, strContent);
        }

        private static void WriteFile(string _path, string _content)
        {
            if (!Config.LogActive)
                return;

            lock (csFileLock)
            {
                try
                {
                    // Opens in append mode and creates the file if needed; a new writer for each
                    // line means the file is not held open between calls.
                    System.IO.StreamWriter sw = new System.IO.StreamWriter(_path, true);
                    sw.Write(_content);
                    sw.Close();
                    return;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        public static void CreatNewLogFile()
        {
            if (!Config.LogActive)
                return;

            //check and rename file if exists
            string fPath = m_strLogPath + "/" + DateTime.Now.ToLocalTime().ToString("yyyyMMdd") + "_log.html";
            // Today's file is renamed with the time appended, so the next write starts a new file;
            // the renamed file still begins with the date and is purged like the others later.
            string fRPath = m_strLogPath + "/" + DateTime.Now.ToLocalTime().ToString("yyyyMMdd_HHmmss") + "_log.html";
            if (System.IO.File.Exists(fPath))
            {
                System.IO.File.Move(fPath, fRPath);
                System.IO.File.Delete(fPath);
            }
            long yyyymmdd;
            DateTime selDate = DateTime.Now.AddDays(-10);
            // The cutoff is kept as a number: yyyyMMdd values compare in date order, so any file
            // whose prefix is numerically smaller is more than ten days old.
            long.TryParse(selDate.ToString("yyyyMMdd"), out yyyymmdd);

            string[] tmpFilesList = System.IO.Directory.GetFiles(m_strLogPath, ("*.html"));
            string fName;
            long fInYear;

            foreach (string logFile in tmpFilesList)
            {
                fName = System.IO.Path.GetFileName(logFile);

                try
                {
                    if (fName.Length > 8)
                    {
                        long.TryParse(fName.Substring(0, 8), out fInYear);

                        // Names whose first eight characters are not digits parse to 0 and fail
                        // this check, so those files are kept.
                        if (fInYear > 2000)
                        {
                            if (yyyymmdd > fInYear)
                                System.IO.File.Delete(logFile);
                        }
                    }
                }
                catch (System.IO.IOException ex)
                {
                    SaveLogFile(ex.Message, 3);
                }
            }
        }

        public static void DeleteAllLogs(int _olderThenDays)
        {
            string[] tmpFilesList = System.IO.Directory.GetFiles(m_strLogPath, ("*.*"));
            string fName;
            DateTime sCurDate = DateTime.Now;
            DateTime sFileDate;

            foreach (string logFile in tmpFilesList)
            {
                fName = System.IO.Path.GetFileName(logFile);

                if (fName.Length > 8)
                {
                    // Rebuilds the prefix as yyyy/MM/dd and parses it with the current culture.
                    // Days counts whole days from the file date's midnight to now, so with
                    // _olderThenDays of 10 a file from eleven days back is deleted, while one from
                    // ten days and some hours back is kept. Unlike CreatNewLogFile, this scans
                    // files of every extension.
                    if (DateTime.TryParse(String.Format("{0}/{1}/{2}", fName.Substring(0, 4), fName.Substring(4, 2), fName.Substring(6, 2)), out sFileDate)
                        && sCurDate.Subtract(sFileDate).Days > _olderThenDays)
                    {
                        try
                        {
                            System.IO.File.Delete(logFile);
                        }
                        catch (Exception e)
                        {
                            SaveLogFile(String.Format("df - {0}", e.ToString()), 3);
                        }
                    }
                }
            }
        }
    }
}
