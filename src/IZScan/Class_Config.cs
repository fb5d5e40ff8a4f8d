/*
 * Keeps scanner settings from an INI-style text file in a static table keyed by section and key,
 * and copies the settings the scanner uses into static fields. LoadFile parses the file and
 * upper-cases every line. LoadItems then pulls each known setting through the typed GetSetting
 * overloads, falling back to the defaults in Constants and capping lengths. Property setters
 * update both the field and the table, and the three speed setters cap values at 200 once
 * FirmwareVersion is 2.0 or higher. SaveFile rewrites the file from the fields, so LoadFile must
 * run first to set the path.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace IZScan
{
    class Config
    {
        #region  members
        /// <summary>
        /// Composite key for keyPairs. Struct equality compares both string fields by value, so a
        /// new pair with the same upper-cased section and key finds the stored entry.
        /// </summary>
        private struct SectionPair
        {
            public string Section;
            public string Key;
        }
        /// <summary>
        /// Maps section/key pairs to raw string values. LoadFile fills it, and AddSetting,
        /// DeleteSetting and the property setters change it. A line written without '=' is stored
        /// with a null value.
        /// </summary>
        private static Hashtable keyPairs = new Hashtable();
        /// <summary>
        /// Set by LoadFile and reused by SaveFile; it stays empty until LoadFile runs.
        /// </summary>
        private static string m_strCfgPathFile = "";
        private static string m_strCOM = "COM1";
        private static long m_lScanSpeed = 1000;
        private static long m_lReturnSpeed = 1000;
        private static long m_lScanLength = 20000;
        private static long m_lTrackLength = 20000;
        public static bool Repeat { get; set; } = false;
        public static int RepeatNumber { get; set; } = 2;
        public static int RepeatTimeout { get; set; } = 20;
        public static bool MoveDistance { get; set; } = false;
        private static bool m_bPrescan = false;
        private static long m_lPrescanLength = 0;
        private static long m_lPrescanDelay = 1000;
        private static long m_lPrescanSpeed = 1000;

        /// <summary>
        /// Read by the speed setters; a value of 2.0 or above turns on the 200 cap.
        /// </summary>
        private static double m_dFirmwareVersion = 1.0;


        /// <summary>
        /// An instance is needed because the key names and defaults in Constants are instance
        /// fields.
        /// </summary>
        private static Constants m_const = new Constants();

        #endregion members

        /// <summary>
        /// Resets only these six fields; keyPairs and the other settings keep their values, and
        /// LoadItems later overwrites these from the file or from the Constants defaults.
        /// </summary>
        public Config()
        {
            m_strCfgPathFile = "";
            m_strCOM = "COM1";
            m_lScanSpeed = 1000;
            m_lReturnSpeed = 1000;
            m_lScanLength = 20000;
            m_lTrackLength = 20000;
        }

        public static void LoadFile(string _FilePath)
        {
            System.IO.TextReader tr = null;
            String sLine = null;
            String sCurSection = null;

            String[] sSplitLine = null;

            // Clearing first means a reload drops entries from a previous file and from earlier
            // AddSetting calls.
            keyPairs.Clear();
            m_strCfgPathFile = _FilePath;
            // A missing file is not an error: the table stays empty and LoadItems fills every
            // setting with its default.
            if (System.IO.File.Exists(m_strCfgPathFile))
            {
                try
                {
                    tr = new System.IO.StreamReader(m_strCfgPathFile);
                    sLine = tr.ReadLine();
                    while (sLine != null)
                    {
                        // Upper-casing the whole line makes section, key and value
                        // case-insensitive for lookups, but values such as the COM port name are
                        // also stored in upper case.
                        sLine = sLine.Trim().ToUpper();
                        if (sLine != "")
                        {
                            if (sLine.StartsWith("[") && sLine.EndsWith("]"))
                            {
                                // Strips the brackets, so "[general]" becomes "GENERAL"; every
                                // following line belongs to this section until the next header.
                                sCurSection = sLine.Substring(1, sLine.Length - 2);
                            }
                            else
                            {
                                // The limit of 2 keeps any further '=' inside the value: "A=B=C"
                                // gives key "A" and value "B=C".
                                sSplitLine = sLine.Split(new char[] { '=' }, 2);

                                SectionPair sectionPair;
                                string value = null;

                                // Lines before the first header are filed under ROOT.
                                if (sCurSection == null)
                                    sCurSection = "ROOT";

                                sectionPair.Section = sCurSection;
                                sectionPair.Key = sSplitLine[0];
                                if (sSplitLine.Length > 1)
                                    value = sSplitLine[1];

                                // Hashtable.Add throws ArgumentException when the same key appears
                                // twice in one section, and the rethrow below ends the load.
                                keyPairs.Add(sectionPair, value);
                            }
                        }
                        sLine = tr.ReadLine();
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    // Closes the reader whether parsing finished or threw.
                    if (tr != null)
                    {
                        tr.Close();
                    }
                }
            }
            // Runs after a successful read or when the file is absent, so each field ends up with
            // either its file value or its default.
            LoadItems();
        }

        /// <summary>
        /// Looks up the upper-cased section and key. When the pair is absent it returns Default and
        /// also stores it in the table, so a later call with a different default gets the first one
        /// back.
        /// </summary>
        public static string GetSetting(string sectionName, string settingName, string Default)
        {
            SectionPair sectionPair;
            sectionPair.Section = sectionName.ToUpper();
            sectionPair.Key = settingName.ToUpper();

            string value = "";

            if (keyPairs.ContainsKey(sectionPair))
            {
                value = (string)keyPairs[sectionPair];
            }
            else
            {
                value = Default;
                AddSetting(sectionName, settingName, value);
            }
            return value;
        }

        public static long GetSetting(string sectionName, string settingName, long Default)
        {
            SectionPair sectionPair;
            sectionPair.Section = sectionName.ToUpper();
            sectionPair.Key = settingName.ToUpper();

            long value = 0;

            if (keyPairs.ContainsKey(sectionPair))
            {
                // A present but unparseable entry leaves value at 0 instead of Default, because
                // TryParse sets its out argument to 0 on failure; for example "12X" yields 0.
                long.TryParse((string)keyPairs[sectionPair], out value);
            }
            else
            {
                value = Default;
                AddSetting(sectionName, settingName, value.ToString());
            }
            return value;
        }

        public static int GetSetting(string sectionName, string settingName, int Default)
        {
            SectionPair sectionPair;
            sectionPair.Section = sectionName.ToUpper();
            sectionPair.Key = settingName.ToUpper();

            int value = 0;

            if (keyPairs.ContainsKey(sectionPair))
            {
                // As in the long overload, an unparseable entry gives 0, not Default.
                int.TryParse((string)keyPairs[sectionPair], out value);
            }
            else
            {
                value = Default;
                AddSetting(sectionName, settingName, value.ToString());
            }
            return value;
        }

        public static bool GetSetting(string sectionName, string settingName, bool Default)
        {
            SectionPair sectionPair;
            sectionPair.Section = sectionName.ToUpper();
            sectionPair.Key = settingName.ToUpper();

            bool value = false;

            if (keyPairs.ContainsKey(sectionPair))
            {
                // Only "1" after trimming reads as true; "TRUE" or "YES" read as false.
                value = ((string)keyPairs[sectionPair]).Trim() == "1";
            }
            else
            {
                value = Default;
                // Stored as "1" or "0" so the value round-trips through the comparison above.
                AddSetting(sectionName, settingName, value ? "1" : "0");
            }
            return value;
        }

        /// <summary>
        /// Inserts or overwrites in the table only. Nothing reaches disk until SaveFile, and
        /// SaveFile writes from the fields rather than from this table.
        /// </summary>
        public static void AddSetting(string sectionName, string settingName, string settingValue)
        {
            SectionPair sectionPair;
            sectionPair.Section = sectionName.ToUpper();
            sectionPair.Key = settingName.ToUpper();

            if (keyPairs.ContainsKey(sectionPair))
            {
                keyPairs[sectionPair] = settingValue;
            }
            else
            {
                keyPairs.Add(sectionPair, settingValue);
            }
        }

        public static void DeleteSetting(string sectionName, string settingName)
        {
            SectionPair sectionPair;
            sectionPair.Section = sectionName.ToUpper();
            sectionPair.Key = settingName.ToUpper();

            if (keyPairs.ContainsKey(sectionPair))
            {
                keyPairs.Remove(sectionPair);
            }
        }


        /// <summary>
        /// The defaults here come from Constants, not from the field initializers, so a missing
        /// ScanLength becomes 1000 rather than 20000.
        /// </summary>
        private static void LoadItems()
        {
            m_strCOM = GetSetting(m_const.GENERAL, m_const.COM, m_const.strCom);
            // Assigns the field directly, so the firmware cap in the ScanSpeed setter is not
            // applied to values read from the file.
            m_lScanSpeed = GetSetting(m_const.GENERAL, m_const.SCANSPEED, m_const.lScanSpeed);
            m_lReturnSpeed = GetSetting(m_const.GENERAL, m_const.RETURNPEED, m_const.lReturnSpeed);
            m_lScanLength = GetSetting(m_const.GENERAL, m_const.SCANLENGTH, m_const.lScanLength);
            // Caps file values at Constants.MaxLengthTrack, so a stored 2500 becomes 2000 while
            // the table still holds the text "2500".
            if (m_lScanLength > Constants.MaxLengthTrack)
                m_lScanLength = Constants.MaxLengthTrack;
            m_lTrackLength = GetSetting(m_const.GENERAL, m_const.TRACKLENGTH, m_const.lTrackLength);
            if (m_lTrackLength > Constants.MaxLengthTrack)
                m_lTrackLength = Constants.MaxLengthTrack;
            Repeat = GetSetting(m_const.GENERAL, m_const.REPEATE, m_const.bRepeat);
            RepeatNumber = GetSetting(m_const.GENERAL, m_const.REPEATENUMBER, m_const.iRepeatNumber);
            RepeatTimeout = GetSetting(m_const.GENERAL, m_const.REPEATETIMEOUT, m_const.iRepeatTimeout);
            m_bPrescan = GetSetting(m_const.GENERAL, m_const.PRESCAN, m_const.bPrescan);
            m_lPrescanLength = GetSetting(m_const.GENERAL, m_const.PRESCAN_LENGTH, m_const.lPrescanLength);
            m_lPrescanDelay = GetSetting(m_const.GENERAL, m_const.PRESCAN_DELAY, m_const.lPrescanDelay);
            m_lPrescanSpeed = GetSetting(m_const.GENERAL, m_const.PRESCAN_SPEED, m_const.lPrescanSpeed);
        }

        /// <summary>
        /// Builds the whole file as one GENERAL section from the current fields, so ROOT entries,
        /// other sections and table-only keys are not written back. Key names use their Constants
        /// spelling, and LoadFile upper-cases them again on read.
        /// </summary>
        public static void SaveFile()
        {
            string s = "";
            s += "[" + m_const.GENERAL + "]\r\n";
            s += m_const.COM + "=" + m_strCOM + "\r\n";
            s += m_const.SCANSPEED + "=" + String.Format("{0}", m_lScanSpeed) + "\r\n";
            s += m_const.RETURNPEED + "=" + String.Format("{0}", m_lReturnSpeed) + "\r\n";
            s += m_const.SCANLENGTH + "=" + String.Format("{0}", m_lScanLength) + "\r\n";
            s += m_const.TRACKLENGTH + "=" + String.Format("{0}", m_lTrackLength) + "\r\n";
            s += m_const.REPEATE + "=" + String.Format("{0}", Repeat ? "1" : "0") + "\r\n";
            s += m_const.REPEATENUMBER + "=" + String.Format("{0}", RepeatNumber) + "\r\n";
            s += m_const.REPEATETIMEOUT + "=" + String.Format("{0}", RepeatTimeout) + "\r\n";
            s += m_const.PRESCAN + "=" + String.Format("{0}", Prescan ? "1" : "0") + "\r\n";
            s += m_const.PRESCAN_LENGTH + "=" + String.Format("{0}", m_lPrescanLength) + "\r\n";
            s += m_const.PRESCAN_SPEED + "=" + String.Format("{0}", m_lPrescanSpeed) + "\r\n";
            s += m_const.PRESCAN_DELAY + "=" + String.Format("{0}", m_lPrescanDelay) + "\r\n";

            try
            {
                // Overwrites the file at the path set by LoadFile; with the initial empty path the
                // StreamWriter constructor throws ArgumentException.
                System.IO.StreamWriter sw = new System.IO.StreamWriter(m_strCfgPathFile);
                sw.Write(s);
                sw.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #region properties

        /// <summary>
        /// Each setter keeps its field and its table entry in step through AddSetting.
        /// </summary>
        public static string COM
        {
            get { return m_strCOM; }
            set
            {
                m_strCOM = value;
                AddSetting(m_const.GENERAL, m_const.COM, m_strCOM);
            }
        }

        public static long ScanSpeed
        {
            get { return m_lScanSpeed; }
            set
            {
                // With firmware 2.0 or higher the value is capped: setting 1000 stores 200, while
                // setting 150 stores 150. Lower versions store any value.
                if (FirmwareVersion >= 2.0)
                {
                    m_lScanSpeed = value <= 200 ? value : 200;
                }
                else
                {
                    m_lScanSpeed = value;
                }
                AddSetting(m_const.GENERAL, m_const.SCANSPEED, String.Format("{0}", m_lScanSpeed));
            }
        }

        public static long ReturnSpeed
        {
            get { return m_lReturnSpeed; }
            set
            {
                if (FirmwareVersion >= 2.0)
                {
                    m_lReturnSpeed = value <= 200 ? value : 200;
                }
                else
                {
                    m_lReturnSpeed = value;
                }
                AddSetting(m_const.GENERAL, m_const.RETURNPEED, String.Format("{0}", m_lReturnSpeed));
            }
        }

        /// <summary>
        /// Unlike LoadItems, this setter does not cap at Constants.MaxLengthTrack.
        /// </summary>
        public static long ScanLength_mm
        {
            get { return m_lScanLength; }
            set
            {
                m_lScanLength = value;
                AddSetting(m_const.GENERAL, m_const.SCANLENGTH, String.Format("{0}", m_lScanLength));
            }
        }

        public static long TrackLength_mm
        {
            get { return m_lTrackLength; }
            set
            {
                m_lTrackLength = value;
                AddSetting(m_const.GENERAL, m_const.TRACKLENGTH, String.Format("{0}", m_lTrackLength));
            }
        }


        /// <summary>
        /// Converts millimetres to motor steps with integer division: 2000 mm gives 20,000,000 / 63
        /// = 317460 steps, and the fraction is dropped. Multiplying before dividing keeps the
        /// result exact up to that truncation.
        /// </summary>
        public static long ScanLength_steps
        {
            get
            {
                //1 step -> 0,0063mm
                return (m_lScanLength * 10000) / 63;
            }
        }

        /// <summary>
        /// Uses the same millimetre-to-step conversion for the track length.
        /// </summary>
        public static long TrackLength_steps
        {
            get
            {
                //1 step -> 0,0063mm
                return (m_lTrackLength * 10000) / 63;
            }
        }

        public static bool LogActive
        {
            get
            {
                return true;
            }
            set { }
        }

        public static bool Prescan
        {
            get { return m_bPrescan; }
            set
            {
                m_bPrescan = value;
                // Writes "1" or "0", the form that the bool GetSetting reads back.
                AddSetting(m_const.GENERAL, m_const.PRESCAN, String.Format("{0}", m_bPrescan ? 1 : 0));
            }
        }

        public static long PrescanSpeed
        {
            get { return m_lPrescanSpeed; }
            set
            {
                if (FirmwareVersion >= 2.0)
                {
                    m_lPrescanSpeed = value <= 200 ? value : 200;
                }
                else
                {
                    m_lPrescanSpeed = value;
                }
                AddSetting(m_const.GENERAL, m_const.PRESCAN_SPEED, String.Format("{0}", m_lPrescanSpeed));
            }
        }
        public static long PrescanLength_mm
        {
            get { return m_lPrescanLength; }
            set
            {
                m_lPrescanLength = value;
                AddSetting(m_const.GENERAL, m_const.PRESCAN_LENGTH, String.Format("{0}", m_lPrescanLength));
            }
        }

        /// <summary>
        /// Uses the same conversion; the default length of 0 gives 0 steps.
        /// </summary>
        public static long PrescanLength_steps
        {
            get
            {
                // 1 step -> 0,0063mm
                return (m_lPrescanLength * 10000) / 63;
            }
        }
        public static long PrescanDelay
        {
            get { return m_lPrescanDelay; }
            set
            {
                m_lPrescanDelay = value;
                AddSetting(m_const.GENERAL, m_const.PRESCAN_DELAY, String.Format("{0}", m_lPrescanDelay));
            }
        }

        /// <summary>
        /// Reassigning the three speeds through their setters reapplies the cap for the new
        /// version, so with firmware set to 2.0 a stored 1000 becomes 200. The cap only lowers
        /// values: setting 1.0 afterwards leaves 200, because the earlier value is gone.
        /// </summary>
        public static double FirmwareVersion {
            get { return m_dFirmwareVersion; }
            set
            {
                m_dFirmwareVersion = value;
                ScanSpeed = m_lScanSpeed;
                ReturnSpeed = m_lReturnSpeed;
                PrescanSpeed = m_lPrescanSpeed;
            }
        }
        #endregion properties
    }
}
