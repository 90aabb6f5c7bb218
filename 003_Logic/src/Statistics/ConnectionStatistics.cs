/*
 * Keeps the live counters of one connection session, folds them into totals read from a history
 * file, and exposes everything as localized text properties for data binding. Callers set the
 * session upload, download, time and rate values. Each change raises notifications for the session
 * text and for the week, month and history texts built from it. updateHistory reloads the file
 * into the week, month and since-reset totals and then re-raises every text. The delta fields hold
 * the part of the session counted before the last ResetHistory, so it is subtracted from the
 * totals.
 */
using System;
using System.Windows;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Logic.Objects;
using Calvalin.SOLDAFEN.Debug;
using Calvalin.SOLDAFEN.Win7Client.RegistryManagement;
using Logic.Lang;
using Logic.Common;
namespace Logic.Statistics
{
    public class ConnectionStatistics : WMObject
    {
        //bytes per seconds
        private ulong m_sessionUploadRate = 0;
        //bytes per seconds
        private ulong m_sessionDownloadRate = 0;
        /// <summary>
        /// The session time is in milliseconds, because GetFormatedTime divides it by 1000 before
        /// formatting.
        /// </summary>
        private ulong m_sessionUpload = 0;
        private ulong m_sessionDownload = 0;
        private ulong m_sessionTime = 0;
        #region Constants
        private const string HISTORY_DAT_FILE_NAME = "history.dat";
        /// <summary>
        /// Decimal multiples of 1000, not 1024. They serve as thresholds and divisors both for byte
        /// counts and for bit rates.
        /// </summary>
        private const double cKiloByte = 1000;
        private const double cMegaByte = 1000 * 1000;
        private const double cGigaByte = 1000 * 1000 * 1000;
        /// <summary>
        /// Built from RegistryManager.WMCorePath on the first updateHistory call and reused after
        /// that.
        /// </summary>
        private string cashedHistoryFilePath;
        #endregion
        #region Member Variables
        /// <summary>
        /// Totals from the history file: week sums records that started in the last 7 days, month
        /// sums records since the first of the current month, and history sums records since the
        /// reset time. The time values add up record lengths in milliseconds.
        /// </summary>
        private ulong m_weekUpload = 0;
        private ulong m_weekDownlad = 0;
        private ulong m_weekTime = 0;
        private ulong m_monthUpload = 0;
        private ulong m_monthDownlad = 0;
        private ulong m_monthTime = 0;
        private ulong m_historyUpload = 0;
        private ulong m_historyDownlad = 0;
        private ulong m_historyTime = 0;

        /// <summary>
        /// Read from the file's first line as seconds since 1970. If the file is missing or that
        /// line does not parse, it is set to DateTime.Now.
        /// </summary>
        private DateTime m_resetTime;

        /// <summary>
        /// Session amounts captured by ResetHistory, subtracted so that traffic from before the
        /// reset stays out of the totals. They are cleared by ResetSession and when the matching
        /// session value is set to 0.
        /// </summary>
        private ulong m_deltaUpload = 0;
        private ulong m_deltaDownload = 0;
        private ulong m_deltaTime = 0;
        #endregion
        /// <summary>
        /// Hidden makes GetFormatedByteRates return an empty string. Setting ShowDataRates raises
        /// only its own notification, so the rate texts refresh on their next change or on
        /// UpdateTexts.
        /// </summary>
        private Visibility showDataRates;
        /// <summary>
        /// When true, the week and month texts show the file totals alone, without the live
        /// session. updateHistory sets it true only while disconnected, and nothing in this class
        /// sets it back to false.
        /// </summary>
        private bool historyFileUpdated = false;
        #region Properties
        public Visibility ShowDataRates
        {
            get { return showDataRates; }
            set
            {
                showDataRates = value;
                OnPropertyChanged("ShowDataRates");
            }
        }
        public bool HistoryFileUpdated
        {
            get { return historyFileUpdated; }
            set { historyFileUpdated = value; }
        }


        public ulong SessionUpload
        {
            get { return m_sessionUpload; }
            // Notifies only on a real change. The dependent week, month and history texts are
            // raised too, because they add the session value. A value of 0 also clears the delta,
            // so a delta taken from the old session is not subtracted from the new one.
            set
            {
                if (m_sessionUpload != value)
                {
                    m_sessionUpload = value;
                    if (m_sessionUpload == 0)
                    {
                        m_deltaUpload = 0;
                    }
                    OnPropertyChanged("SessionUpload");
                    OnPropertyChanged("SessionUploadText");
                    OnPropertyChanged("WeekUploadText");
                    OnPropertyChanged("MonthUploadText");
                    OnPropertyChanged("HistoryUploadText");
                }
            }
        }
        public ulong SessionUploadRate
        {
            get { return m_sessionUploadRate; }
            set
            {
                if (m_sessionUploadRate != value)
                {
                    m_sessionUploadRate = value;
                    OnPropertyChanged("SessionUploadRate");
                    OnPropertyChanged("SessionUploadRateText");
                }
            }
        }
        public ulong SessionDownload
        {
            get { return m_sessionDownload; }
            set
            {
                if (m_sessionDownload != value)
                {
                    m_sessionDownload = value;
                    if (m_sessionDownload == 0)
                    {
                        m_deltaDownload = 0;
                    }
                    OnPropertyChanged("SessionDownload");
                    OnPropertyChanged("SessionDownloadText");
                    OnPropertyChanged("WeekDownloadText");
                    OnPropertyChanged("MonthDownloadText");
                    OnPropertyChanged("HistoryDownloadText");
                }
            }
        }
        public ulong SessionDownloadRate
        {
            get { return m_sessionDownloadRate; }
            set
            {
                if (m_sessionDownloadRate != value)
                {
                    m_sessionDownloadRate = value;
                    OnPropertyChanged("SessionDownloadRate");
                    OnPropertyChanged("SessionDownloadRateText");
                }
            }
        }
        public ulong SessionTime
        {
            get { return m_sessionTime; }
            set
            {
                if (m_sessionTime != value)
                {
                    m_sessionTime = value;
                    if (m_sessionTime == 0)
                    {
                        m_deltaTime = 0;
                    }
                    OnPropertyChanged("SessionTime");
                    OnPropertyChanged("SessionTimeText");
                    OnPropertyChanged("WeekTimeText");
                    OnPropertyChanged("MonthTimeText");
                    OnPropertyChanged("HistoryTimeText");
                }
            }
        }

        public string SessionUploadText
        {
            get
            {
                return GetFormatedBytes(m_sessionUpload);
            }
        }
        public string SessionUploadRateText
        {
            get
            {
                return GetFormatedByteRates(m_sessionUploadRate);
            }
        }
        public string SessionDownloadText
        {
            get
            {
                return GetFormatedBytes(m_sessionDownload);
            }
        }
        public string SessionDownloadRateText
        {
            get
            {
                return GetFormatedByteRates(m_sessionDownloadRate);
            }
        }
        public string SessionTimeText
        {
            get
            {
                return GetFormatedTime(m_sessionTime);
            }
        }
        /// <summary>
        /// Example: weekUpload 5000, session 3000 and delta 1000 give 7000 bytes, shown as "7" with
        /// the kilobyte unit.
        /// </summary>
        public string WeekUploadText
        {
            get
            {
                if (!historyFileUpdated)
                {
                    return GetFormatedBytes(m_weekUpload + m_sessionUpload - m_deltaUpload);
                }
                else
                {
                    return GetFormatedBytes(m_weekUpload);
                }
            }
        }
        public string WeekDownloadText
        {
            get
            {
                if (!historyFileUpdated)
                {
                    return GetFormatedBytes(m_weekDownlad + m_sessionDownload - m_deltaDownload);
                }
                else
                {
                    return GetFormatedBytes(m_weekDownlad);
                }
            }
        }
        public string WeekTimeText
        {
            get
            {
                if (!historyFileUpdated)
                {
                    return GetFormatedTime(m_weekTime + m_sessionTime - m_deltaTime);
                }
                else
                {
                    return GetFormatedTime(m_weekTime);
                }
            }
        }
        public string MonthUploadText
        {
            get
            {
                if (!historyFileUpdated)
                {
                    return GetFormatedBytes(m_monthUpload + m_sessionUpload - m_deltaUpload);
                }
                else
                {
                    return GetFormatedBytes(m_monthUpload);
                }
            }
        }
        public string MonthDownloadText
        {
            get
            {
                if (!historyFileUpdated)
                {
                    return GetFormatedBytes(m_monthDownlad + m_sessionDownload - m_deltaDownload);
                }
                else
                {
                    return GetFormatedBytes(m_monthDownlad);
                }
            }
        }
        public string MonthTimeText
        {
            get
            {
                if (!historyFileUpdated)
                {
                    return GetFormatedTime(m_monthTime + m_sessionTime - m_deltaTime);
                }
                else
                {
                    return GetFormatedTime(m_monthTime);
                }
            }
        }
        /// <summary>
        /// Unlike the week and month texts, these always add the session minus the delta, whatever
        /// historyFileUpdated says.
        /// </summary>
        public string HistoryUploadText
        {
            get
            {
                return GetFormatedBytes(m_historyUpload + m_sessionUpload - m_deltaUpload);
            }
        }
        public string HistoryDownloadText
        {
            get
            {
                return GetFormatedBytes(m_historyDownlad + m_sessionDownload - m_deltaDownload);
            }
        }
        public string HistoryTimeText
        {
            get
            {
                return GetFormatedTime(m_historyTime + m_sessionTime - m_deltaTime);
            }

        }
        public string HistoryResetTimeText
        {
            get
            {
                // Formatted with the current culture's short date pattern.
                return m_resetTime.ToShortDateString();
            }

        }
        #endregion
        /// <summary>
        /// ResetSession reads the history file at once, so the totals are loaded on construction.
        /// The language subscription re-raises the texts, because the unit words come from
        /// WMMessage each time a getter runs.
        /// </summary>
        public ConnectionStatistics()
        {
            ResetSession();
            WMMessage.Instance().LanguageChanged += OnLanguageChanged;
            this.showDataRates = Visibility.Visible;
        }
        #region Private Methods
        private void OnLanguageChanged()
        {
            UpdateTexts();
        }
        #endregion

        /// <summary>
        /// Fields are written directly, so no per-property notifications fire here. The texts are
        /// raised by updateHistory's final UpdateTexts, except when the file is missing or its
        /// first line fails to parse.
        /// </summary>
        public void ResetSession()
        {
            m_sessionDownloadRate = 0;
            m_sessionTime = 0;
            m_sessionDownload = 0;
            m_sessionUpload = 0;
            m_sessionUploadRate = 0;

            m_deltaDownload = 0;
            m_deltaUpload = 0;
            m_deltaTime = 0;
            updateHistory();

        }
        /// <summary>
        /// Example: session upload is 4000 at reset and later reaches 6000, so 2000 is added to the
        /// totals. The file is then reloaded for a possibly new reset time.
        /// </summary>
        public void ResetHistory()
        {
            //remove from history to session
            m_deltaDownload = m_sessionDownload;
            m_deltaUpload = m_sessionUpload;
            m_deltaTime = m_sessionTime;
            updateHistory();
        }
        /// <summary>
        /// Milliseconds are truncated to whole seconds, and hours do not wrap at 24. For example,
        /// 90,061,000 ms is 90061 s, or 1 day, 1 h, 1 min and 1 s, shown as "25:01:01".
        /// </summary>
        private string GetFormatedTime(ulong milliseconds)
        {
            ulong seconds = milliseconds / 1000;
            TimeSpan ts = TimeSpan.FromSeconds(seconds);
            int hours = ts.Days * 24 + ts.Hours;
            return hours.ToString("00") + ":" + ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
        }
        /// <summary>
        /// Bytes per second are multiplied by 8 and shown as bits per second. Example: 1500 B/s is
        /// 12000 bit/s, which is under 1,000,000 and divided by 1000, so it shows "12" with the
        /// kilobit unit.
        /// </summary>
        private string GetFormatedByteRates(ulong byteRate)
        {
            string rateText = WMMessage.Instance().ConnectionStatisticsZeroBitsPerSecond;
            ulong bitRate = byteRate * 8;
            if (showDataRates == Visibility.Hidden)
            {
                rateText = "";
            }
            else if (bitRate < cKiloByte)
            {
                rateText = Math.Round((double)bitRate, 1).ToString() + " " + WMMessage.Instance().ConnectionStatisticsBitsPerSecond;
            }
            else if (bitRate < cMegaByte)
            {
                rateText = FormatStatisticsString(bitRate, cKiloByte, 1) + " " + WMMessage.Instance().ConnectionStatisticsKiloBitsPerSecond;
            }
            else
            {
                rateText = FormatStatisticsString(bitRate, cMegaByte, 1) + " " + WMMessage.Instance().ConnectionStatisticsMegaBitsPerSecond;
            }
            return rateText;
        }
        /// <summary>
        /// Example: 1,234,567 bytes is between 10^6 and 10^9, so it is divided by 10^6 and rounded
        /// to 1.2, followed by the megabyte unit.
        /// </summary>
        private string GetFormatedBytes(ulong bytes)
        {
            string bytesText = WMMessage.Instance().ConnectionStatisticsZeroBytes;
            if (bytes < cKiloByte)
            {
                bytesText = bytes + " " + WMMessage.Instance().ConnectionStatisticsBytes;
            }
            else if (bytes < cMegaByte)
            {
                bytesText = FormatStatisticsString(bytes, cKiloByte, 1) + " " + WMMessage.Instance().ConnectionStatisticsKiloBytes;
            }
            else if (bytes < cGigaByte)
            {
                bytesText = FormatStatisticsString(bytes, cMegaByte, 1) + " " + WMMessage.Instance().ConnectionStatisticsMegaBytes;
            }
            else
            {
                bytesText = FormatStatisticsString(bytes, cGigaByte, 1) + " " + WMMessage.Instance().ConnectionStatisticsGigaBytes;
            }
            return bytesText;
        }
        /// <summary>
        /// Math.Round with no mode rounds halves to even, so 1250 / 1000 = 1.25 becomes "1.2".
        /// ToString uses the current culture's decimal separator.
        /// </summary>
        private static string FormatStatisticsString(ulong bytes, double div, int decimals)
        {
            return (Math.Round(bytes / div, decimals)).ToString();
        }

        /// <summary>
        /// One data line of the history file, in the order StartTime;Length;Upload;Download.
        /// StartTime is compared against seconds since 1970, and Length is in milliseconds.
        /// </summary>
        private class HistoryRecord
        {
            public ulong StartTime;
            public ulong Length; //ms
            public ulong Download;
            public ulong Upload;
        }
        private void updateHistory()
        {
            if (cashedHistoryFilePath == null)
            {
                cashedHistoryFilePath = RegistryManager.WMCorePath + HISTORY_DAT_FILE_NAME;
            }

            // A missing file leaves the week, month and history totals at their previous values
            // and raises only the reset-date text.
            if (File.Exists(cashedHistoryFilePath) == false)
            {
                SoldafenDbg.Logg(Severity.WARNING, Block.BLOCK_CONNECTION, "ConnectionStatistics.updateHistory", "Could Not Find History.dat");

                //resetTime is actual dateTime
                m_resetTime = DateTime.Now;
                OnPropertyChanged("HistoryResetTimeText");
                return;
            }
            // The first line holds the reset time in whole seconds since 1970, as the conversion
            // at the end of the method shows.
            StreamReader streamReader = File.OpenText(cashedHistoryFilePath);
            ulong resetTime = 0;
            bool didParse = ulong.TryParse(streamReader.ReadLine(), out resetTime);

            // A bad first line sets the reset time to now, but it raises no notification and keeps
            // the old totals.
            if (didParse == false)
            {
                m_resetTime = DateTime.Now;
                streamReader.Dispose();
                return;
            }

            List<HistoryRecord> records = new List<HistoryRecord>();
            while (streamReader.EndOfStream == false)
            {
                try
                {
                    // A line with fewer than four fields or a non-numeric field throws. It is
                    // logged and skipped, and reading goes on with the next line.
                    string data = streamReader.ReadLine();
                    string[] dataArr = data.Split(';');
                    HistoryRecord record = new HistoryRecord();
                    record.StartTime = ulong.Parse(dataArr[0]);
                    record.Length = ulong.Parse(dataArr[1]);
                    record.Upload = ulong.Parse(dataArr[2]);
                    record.Download = ulong.Parse(dataArr[3]);
                    records.Add(record);
                }
                catch (Exception e)
                {
                    SoldafenDbg.Logg(Severity.ERROR, Block.BLOCK_CONNECTION, "ConnectionStatistics.updateHistory", "Exception Parsing History Data: " + e.Message);
                }
            }
            streamReader.Dispose();
            // Records that start exactly at the reset time are included (>=).
            var queryHistory = from h in records
                               where h.StartTime >= resetTime
                               select h;
            m_historyTime = 0;
            m_historyUpload = 0;
            m_historyDownlad = 0;
            foreach (HistoryRecord h in queryHistory)
            {
                m_historyTime += h.Length;
                m_historyUpload += h.Upload;
                m_historyDownlad += h.Download;
            }
            // Now is taken as local clock seconds since 1970, and the week window begins 604800
            // seconds (7 × 86400) before it.
            DateTime epoch = new DateTime(1970, 1, 1);
            TimeSpan ts = DateTime.Now - epoch;
            ulong weekStartTime = (ulong)(ts.TotalSeconds - TimeSpan.FromDays(7).TotalSeconds);
            var queryWeek = from h in records
                            where h.StartTime >= weekStartTime
                            select h;
            m_weekTime = 0;
            m_weekUpload = 0;
            m_weekDownlad = 0;
            foreach (HistoryRecord h in queryWeek)
            {
                m_weekTime += h.Length;
                m_weekUpload += h.Upload;
                m_weekDownlad += h.Download;
            }
            // The month window starts at midnight on the first of the current month. For example,
            // on the 3rd at 06:00, the elapsed time is 194400 s, and that is subtracted from now.
            DateTime monthStart = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            TimeSpan monthStartSpan = DateTime.Now - monthStart;
            ulong monthStartTime = (ulong)(ts.TotalSeconds - monthStartSpan.TotalSeconds);
            var queryMonth = from h in records
                             where h.StartTime >= monthStartTime
                             select h;
            m_monthTime = 0;
            m_monthUpload = 0;
            m_monthDownlad = 0;
            foreach (HistoryRecord h in queryMonth)
            {
                m_monthTime += h.Length;
                m_monthUpload += h.Upload;
                m_monthDownlad += h.Download;
            }

            // Seconds are converted to ticks (10,000,000 per second) and added to the 1970 epoch.
            m_resetTime = new DateTime(new DateTime(1970, 1, 1).Ticks + ((long)resetTime) * 10000000);
            // While connected, the flag is left as it is, so the week and month texts can keep
            // adding the live session.
            if (WMManager.Instance().Connection.Connected == false)
            {
                //update texts when we are not connected, otherwise we wait for the OnPropertyStatus to update it
                historyFileUpdated = true;
            }
            UpdateTexts();
        }

        /// <summary>
        /// Raises every text property so that bindings read them again. It runs after a history
        /// reload and after a language change, when the values or their unit words may differ.
        /// </summary>
        private void UpdateTexts()
        {
            OnPropertyChanged("SessionUploadText");
            OnPropertyChanged("SessionUploadRateText");
            OnPropertyChanged("SessionDownloadText");
            OnPropertyChanged("SessionDownloadRateText");
            OnPropertyChanged("SessionTimeText");

            OnPropertyChanged("WeekUploadText");
            OnPropertyChanged("WeekDownloadText");
            OnPropertyChanged("WeekTimeText");

            OnPropertyChanged("MonthUploadText");
            OnPropertyChanged("MonthDownloadText");
            OnPropertyChanged("MonthTimeText");

            OnPropertyChanged("HistoryUploadText");
            OnPropertyChanged("HistoryDownloadText");
            OnPropertyChanged("HistoryTimeText");

            OnPropertyChanged("HistoryResetTimeText");
        }
    }
}
