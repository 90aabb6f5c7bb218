/*
 * Reads NMEA text from a serial port, parses it, and exposes the latest fix as bindable string
 * properties. Port must be set before Open, which creates the port, subscribes OnDataReceived and
 * writes a fixed command. Each read is prepended to two logs, split into lines and passed to an
 * NMEAParser. The parser's events feed the property setters, which raise PropertyChanged. Open and
 * Close share a lock, and only the parameterless constructor wires the parser.
 */
using System;
using System.IO.Ports;
using System.ComponentModel;
using Calvalin.SOLDAFEN.Debug;
using Logic.Common;
using System.Windows;
 

namespace Logic.GPS
{
    public class NMEAReader : IDisposable, INotifyPropertyChanged
    {
        #region private fields
        /// <summary>
        /// Serializes Open and Close so the port is created or disposed by one caller at a time;
        /// m_SerialPort is null when no port exists.
        /// </summary>
        private object mLockOpenAndClose = new object();
        private Logic.Common.SerialPortEx m_SerialPort;
        private NMEAParser m_nmeaParser;
        private string m_longitud;
        private string m_latitude;
        private string m_speed;
        private string m_altitude;
        private string m_course;
        private string m_gpsTime;
        private string m_nbrOfSatellites;
        private string m_horizontalDilution;
        private string m_nmeaLogg = "";
        #endregion

        #region INotifyPropertyChanged members
        /// <summary>
        /// Handles the PropertyChanged event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">Name of the property that has changed.</param>
        protected void OnPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.ComponentModel.PropertyChangedEventArgs"/> that contains the event data.</param>
        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            this.PropertyChanged?.Invoke(this, e);
        }
        #endregion

        #region Properties
        public string Longitud
        {
            get
            {
                return m_longitud;
            }
            set
            {
                m_longitud = value;
                OnPropertyChanged("Longitud");
            }
        }

        public string Latitude
        {
            get
            {
                return m_latitude;
            }
            set
            {
                m_latitude = value;
                OnPropertyChanged("Latitude");
            }
        }

        public string Speed
        {
            get
            {
                return m_speed;
            }
            set
            {
                m_speed = value;
                OnPropertyChanged("Speed");
            }
        }

        public string Altitude
        {
            get
            {
                return m_altitude;
            }
            set
            {
                m_altitude = value;
                OnPropertyChanged("Altitude");
            }
        }

        public string Course
        {
            get
            {
                return m_course;
            }
            set
            {
                m_course = value;
                OnPropertyChanged("Course");
            }
        }

        /// <summary>
        /// The setter stores the raw hhmmss text from the parser, and the getter formats it on
        /// every read.
        /// </summary>
        public string GPSTime
        {
            get
            {
                return FormatGpsTime();
            }
            set
            {
                m_gpsTime = value;
                OnPropertyChanged("GPSTime");
            }
        }

        public string NumberOfSatellites
        {
            get
            {
                return m_nbrOfSatellites;
            }
            set
            {
                m_nbrOfSatellites = value;
                OnPropertyChanged("NumberOfSatellites");
            }
        }

        public string HorizontalDilution
        {
            get
            {
                return m_horizontalDilution;
            }
            set
            {
                m_horizontalDilution = value;
                OnPropertyChanged("HorizontalDilution");
            }
        }

        /// <summary>
        /// Example: "123519" becomes 12:35:19 on today's UTC date, shown with the current culture's
        /// long time pattern. Characters after the sixth, such as fractional seconds, are ignored.
        /// An out-of-range part such as hour 25 makes the DateTime constructor throw.
        /// </summary>
        private string FormatGpsTime()
        {
            // Falls back to the raw text when it cannot be formatted, including a null or
            // too-short string.
            string formattedGpsTime = m_gpsTime;
            try
            {
                int hour = Convert.ToInt32((m_gpsTime.Substring(0, 2)));
                int minute = Convert.ToInt32((m_gpsTime.Substring(2, 2)));
                int second = Convert.ToInt32((m_gpsTime.Substring(4, 2)));

                DateTime currentUtc = DateTime.Now.ToUniversalTime();
                DateTime formattedTime = new DateTime(currentUtc.Year, currentUtc.Month, currentUtc.Day, hour, minute, second,0);
                 
                formattedGpsTime = formattedTime.ToLongTimeString();
            }
            catch (Exception ex)
            {
                SoldafenDbg.LogException(ex, Block.GIS, "NMEAReader.FormatGpsTime", "Could not format GPS time string: {0}", m_gpsTime);
            }

            return formattedGpsTime;
        }

        /// <summary>
        /// Name given to the port in Open; Open refuses a null or empty value.
        /// </summary>
        public string Port { get; set;}

        /// <summary>
        /// The equality check keeps PropertyChanged from firing when the text is unchanged.
        /// </summary>
        public string ViewNMEALogg
        {
            get
            {
                return m_nmeaLogg;
            }
            set
            {
                if (value != m_nmeaLogg)
                {
                    m_nmeaLogg = value;
                    OnPropertyChanged("ViewNMEALogg");
                }
            }
        }

        /// <summary>
        /// Holds every read, newest first, with no trimming and no change notification.
        /// </summary>
        public string CompleateNMEALogg { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Subscribes to all three parser events, so each accepted sentence updates the properties.
        /// </summary>
        public NMEAReader()
        {
            m_nmeaParser = new NMEAParser();
            m_nmeaParser.GPRMCMessageRecieved += new NMEAParser.GPRMCMessageRecivedEventHandler(OnGPRMCMessageRecieved);
            m_nmeaParser.GPGGAMessageRecieved += new NMEAParser.GPGGAMessageRecivedEventHandler(OnGPGGAMessageRecieved);
            m_nmeaParser.GPGSAMessageRecieved += new NMEAParser.GPGSAMessageRecivedEventHandler(OnGPGSAMessageRecieved);
        }

        /// <summary>
        /// Assigns through the setters, so PropertyChanged fires once per value. No parser is
        /// created or subscribed, and HorizontalDilution stays null.
        /// </summary>
        public NMEAReader(string Longitud, string Latitude, string Speed, string Altitude, string Course, string GPSTime, string NumberOfSatellites)
        {
            this.Longitud = Longitud;
            this.Latitude = Latitude;
            this.Speed = Speed;
            this.Altitude = Altitude;
            this.Course = Course;
            this.GPSTime = GPSTime;
            this.NumberOfSatellites = NumberOfSatellites;
        }

        #endregion
        #region IDisposable Members
        /// <summary>
        /// Disposes the port if one was created; the field is not cleared, so a later Open returns
        /// false.
        /// </summary>
        public void Dispose()
        {
            if (m_SerialPort != null)
                m_SerialPort.Dispose();
        }
        #endregion

        #region Public Method(s)

        /// <summary>
        /// Returns false when Port is empty, when a port already exists, or when opening fails. A
        /// failed attempt leaves m_SerialPort set, so Close must run before Open can be tried
        /// again.
        /// </summary>
        public bool Open()
        {
            lock (mLockOpenAndClose)
            {
                if (Port == null || Port.Equals(string.Empty) || m_SerialPort != null)
                    return false;
                
                m_SerialPort = new Logic.Common.SerialPortEx();
                m_SerialPort.DataReceived += new SerialDataReceivedEventHandler(OnDataReceived);
                m_SerialPort.PortName = Port;
                try
                {
                    m_SerialPort.Open();
                }
                catch
                {
                    return false;
                }
                // SerialPortEx.Open swallows a failure, so the port state tells whether it opened.
                if (!m_SerialPort.IsOpen)
                    return false;

                m_SerialPort.Write("AT*E2GPSNPD\r");

                return true;
            }
        }

        /// <summary>
        /// Returns true on every path: with no port there is nothing to do, and an exception from
        /// Dispose is swallowed. Clearing the field lets a later Open create a new port.
        /// </summary>
        public bool Close()
        {
            lock (mLockOpenAndClose)
            {
                if (m_SerialPort == null)
                    return true;

                try
                {
                    m_SerialPort.Dispose();
                    m_SerialPort = null;
                }
                catch
                { }

                return true;
            }
        }

        #endregion
 
        #region private method(s)

        /// <summary>
        /// Reads everything buffered and prepends it to both logs, so the newest text comes first.
        /// ViewNMEALogg is then cut to its first 500 characters, which drops the oldest text.
        /// Example: with 480 characters logged and a 40-character read, the view keeps the new 40
        /// plus the newest 460 of the old text.
        /// </summary>
        private void OnDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                String s = m_SerialPort.ReadExisting();
                // Only the text just read is parsed, one line at a time. A sentence split across
                // two reads is not joined.
                m_SerialPort.DiscardInBuffer();
                // Each assignment goes through the setter, so the view raises PropertyChanged for
                // the prepend and again for the trim.
                ViewNMEALogg = s + ViewNMEALogg;
                if (ViewNMEALogg.Length > 500)
                {
                    ViewNMEALogg = ViewNMEALogg.Substring(0, 500);
                }
                CompleateNMEALogg = s + CompleateNMEALogg;

                // Lines keep their trailing "\r", but Parse matches only the first field. The
                // handlers drop incomplete lines through their field checks or caught exceptions.
                foreach (string sentence in s.Split('\n'))
                    m_nmeaParser.Parse(sentence);
            }
            catch (System.Exception ex)
            {
                // The null-conditional lets the log call run even when Close has already cleared
                // the port.
                SoldafenDbg.LogException(ex, Block.GPS, "NMEAReader.OnDataReceived", "Exception when reading NMEA data. Serial port open: {0}. ", m_SerialPort?.IsOpen ?? false);
            }
        }

        /// <summary>
        /// RMC and GGA both set position and time, so those properties show whichever of the two
        /// was parsed last. Speed and course come only from RMC.
        /// </summary>
        private void OnGPRMCMessageRecieved(NMEAParser.GPRMC message)
        {
            this.Latitude = message.latitudeOfFix;
            this.Longitud = message.longitudeOfFix;
            this.GPSTime = message.utcTimeOfFIX;
            this.Speed = message.speedInKnots;
            this.Course = message.courseInDegrees;
        }

        /// <summary>
        /// Altitude and satellite count come only from GGA.
        /// </summary>
        private void OnGPGGAMessageRecieved(NMEAParser.GPGGA message)
        {
            this.Latitude = message.latitude;
            this.Longitud = message.longitude;
            this.Altitude = message.altitude;
            this.NumberOfSatellites = message.numberOfSatellitesUsed;
            this.GPSTime = message.utcOfPosition;
        }

        private void OnGPGSAMessageRecieved(NMEAParser.GPGSA message)
        {
            this.HorizontalDilution = message.horizontalDilution;
        }

        #endregion
    }
}
