/*
 * Turns single NMEA 0183 text sentences into display-ready strings and hands them out through
 * three events. Parse splits the sentence on commas and picks a handler by the first field. Each
 * handler checks the fields it needs, formats them with the Format helpers, fills one struct and
 * raises the matching event. Decimal numbers are read with a "." separator, and units follow the
 * current region's IsMetric setting. An exception inside a handler is logged, and that sentence
 * raises no event.
 */
using System;
using Calvalin.SOLDAFEN.Debug;
using System.Globalization;

namespace Logic.GPS
{
    public class NMEAParser
    {
        #region TypeDefs

        /// <summary>
        /// Every field holds already formatted text, not a number.
        /// </summary>
        public struct GPRMC
        {
            public string utcTimeOfFIX;
            public string latitudeOfFix;
            public string longitudeOfFix;
            public string utcDateOfFix;
            public string speedInKnots;
            public string courseInDegrees;
        }

        public struct GPGGA
        {
            public string utcOfPosition;
            public string latitude;
            public string longitude;
            public string altitude;
            public string numberOfSatellitesUsed;
        }

        public struct GPGSA
        {
            public string horizontalDilution;
        }

        #endregion

        public event GPRMCMessageRecivedEventHandler GPRMCMessageRecieved;
        public event GPGGAMessageRecivedEventHandler GPGGAMessageRecieved;
        public event GPGSAMessageRecivedEventHandler GPGSAMessageRecieved;

        /// <summary>
        /// Only the first comma-separated field is compared, so a trailing checksum or line ending
        /// elsewhere does not affect the match. Split yields at least one element, so an empty
        /// string reaches the default branch and is ignored. Unlisted sentence types are ignored in
        /// the same way.
        /// </summary>
        public void Parse(string sentence)
        {
            switch (GetWords(sentence)[0])
            {
                case "$GPRMC":
                    ParseGPRMC(sentence);
                    break;
                case "$GPGGA":
                    ParseGPGGA(sentence);
                    break;
                case "$GPGSV":
                    ParseGPGSV(sentence);
                    break;
                case "$GPGSA":
                    ParseGPGSA(sentence);
                    break;
                default:
                    break;
            }
        }

        private void ParseGPRMC(string sentence)
        {   
            try
            {
                // RMC fields are 1 UTC time, 2 status, 3/4 latitude and hemisphere, 5/6 longitude
                // and hemisphere, 7 speed, 8 course and 9 date.
                string[] arrMsg = GetWords(sentence);
                
                // Only a fix with status "A" and non-empty time, position, course and date raises
                // the event. A sentence with fewer than ten fields throws IndexOutOfRangeException
                // on these lookups, and the catch logs it.
                if ("" != arrMsg[3] && "" != arrMsg[4]
                    && "" != arrMsg[5] && "" != arrMsg[6]
                    && "" != arrMsg[1] && "" != arrMsg[9] && "" != arrMsg[8]
                    && "A" == arrMsg[2])
                {
                    GPRMC gprmc = new GPRMC();
                    gprmc.latitudeOfFix = FormatLatitude(arrMsg[3], arrMsg[4]);
                    gprmc.longitudeOfFix = FormatLongitude(arrMsg[5], arrMsg[6]);
                    gprmc.utcTimeOfFIX = arrMsg[1];
                    gprmc.utcDateOfFix = arrMsg[9];
                    gprmc.speedInKnots = FormatSpeed(arrMsg[7]);
                    gprmc.courseInDegrees = FormatCourse(arrMsg[8]);
                    // Example: latitude 4807.038,N and longitude 01131.000,E arrive as "N 48°
                    // 07.038'" and "E 011° 31.000'", and course 084.4 as "084.4°".
                    this.GPRMCMessageRecieved(gprmc);
                }
            }
            catch (Exception ex)
            {
                SoldafenDbg.Logg(Severity.Error, Block.GIS, "NMEAParser.ParseGPRMC", "Message: " + ex.Message);
            }
        }

        private void ParseGPGGA(string sentence)
        {
            try
            {
                string[] arrMsg = GetWords(sentence);

                // GGA fields are 1 UTC time, 2/3 latitude, 4/5 longitude, 7 satellites used, 9
                // altitude and 10 altitude unit. The unit field must be present but is not read,
                // and FormatAltitude treats the value as meters.
                if ("" != arrMsg[2] && "" != arrMsg[3]
                    && "" != arrMsg[4] && "" != arrMsg[5]
                    && "" != arrMsg[9] && "" != arrMsg[10]
                    && "" != arrMsg[1] && "" != arrMsg[7])
                {
                    GPGGA gpgga = new GPGGA();
                    gpgga.utcOfPosition = arrMsg[1];
                    gpgga.latitude = FormatLatitude(arrMsg[2], arrMsg[3]);
                    gpgga.longitude = FormatLongitude(arrMsg[4], arrMsg[5]);
                    gpgga.altitude = FormatAltitude(arrMsg[9]);
                    gpgga.numberOfSatellitesUsed = FormatNumberOfSatellites(arrMsg[7]);
                    this.GPGGAMessageRecieved(gpgga);
                }
            }
            catch (Exception ex)
            {
                SoldafenDbg.Logg(Severity.Error, Block.GIS, "NMEAParser.ParseGPGGA", "Message: " + ex.Message);
            }
        }

        private void ParseGPGSV(string sentence)
        {
        }

        private void ParseGPGSA(string sentence)
        {
            try
            {
                string[] arrMsg = GetWords(sentence);

                // Field 16 of a GSA sentence is HDOP, after mode, fix type, twelve satellite slots
                // and PDOP. A shorter sentence throws, and the catch logs it.
                if ("" != arrMsg[16])
                {
                    GPGSA gpgsa = new GPGSA();
                    gpgsa.horizontalDilution = FormatHDOP(arrMsg[16]);
                    this.GPGSAMessageRecieved(gpgsa);
                }
            }
            catch (Exception ex)
            {
                SoldafenDbg.Logg(Severity.Error, Block.GIS, "NMEAParser.ParseGPGSA", "Message: " + ex.Message);
            }
        }
        
        /// <summary>
        /// Empty fields stay as "" entries, which the handlers test against. The last field keeps
        /// any "*hh" checksum and line ending.
        /// </summary>
        private string[] GetWords(string sentence)
        {
            return sentence.Split(',');
        }

        /// <summary>
        /// Expects ddmm.mmmm text: two degree digits, then up to six characters of minutes.
        /// "4807.038" with "N" gives "N 48° 07.038'", and "4807.03812" is cut to the same result.
        /// Input shorter than two characters throws ArgumentOutOfRangeException, which the calling
        /// handler catches.
        /// </summary>
        private string FormatLatitude(string latOfFix, string pointOfTheCompass)
        {

            string formatedlatitude = pointOfTheCompass + " " + latOfFix.Substring(0, 2) + "° ";
            if (latOfFix.Length >= 8)
            {
                formatedlatitude = formatedlatitude + latOfFix.Substring(2, 6) + "'";
            }
            else
            {
                formatedlatitude = formatedlatitude + latOfFix.Substring(2) + "'";
            }
            return formatedlatitude;
        }

        /// <summary>
        /// Works like FormatLatitude but with three degree digits. For example, "01131.000" with
        /// "E" gives "E 011° 31.000'", and minutes beyond six characters are dropped.
        /// </summary>
        private string FormatLongitude(string longOfFix, string pointOfTheCompass)
        {
            string formatedlongitude = pointOfTheCompass + " " + longOfFix.Substring(0, 3) + "° ";
            if(longOfFix.Length >= 9)
            {
                formatedlongitude = formatedlongitude + longOfFix.Substring(3, 6) + "'";
            }
            else
            {
                formatedlongitude = formatedlongitude + longOfFix.Substring(3) + "'";
            }

            return formatedlongitude;
        }

        /// <summary>
        /// The input is read as meters. In a metric region "100" gives "100 m"; otherwise it is
        /// multiplied by 3.3 and gives "330 ft". ToString uses the current culture, so the replace
        /// turns a decimal comma into ".".
        /// </summary>
        private string FormatAltitude(string altitude)
        {
            // A "." separator makes parsing independent of the current culture. Text that does not
            // parse throws, and the caller's catch logs it.
            NumberFormatInfo nfi = new NumberFormatInfo()
            {
                NumberDecimalSeparator = "."
            };
            double altitudeValue = double.Parse(altitude, nfi);

            double feetPerMeter = 3.3;
            string unit = string.Empty;
            if (RegionInfo.CurrentRegion.IsMetric)
            {
                unit = " m";
            }
            else
            {
                altitudeValue = altitudeValue * feetPerMeter;
                unit = " ft";
            }

            altitude = altitudeValue.ToString();
            altitude = altitude.Replace(',', '.');
            return altitude + unit;
        }

        /// <summary>
        /// Metric regions get knots times 1.9 as km/h, and other regions get knots times 1.2 as
        /// mph: "10" gives "19 km/h" or "12 mph". This result skips the comma replace, so it keeps
        /// the current culture's decimal separator.
        /// </summary>
        private string FormatSpeed(string speedInKnots)
        {
            NumberFormatInfo nfi = new NumberFormatInfo()
            {
                NumberDecimalSeparator = "."
            };

            double formatedKnots = double.Parse(speedInKnots, nfi);
            double kilometerPerHour = 1.9;
            double milesPerHour = 1.2;
            
            if (RegionInfo.CurrentRegion.IsMetric)
            {
                formatedKnots = formatedKnots * kilometerPerHour;
                speedInKnots = formatedKnots.ToString() + " km/h";
            }
            else
            {
                formatedKnots = formatedKnots * milesPerHour;
                speedInKnots = formatedKnots.ToString() + " mph";
            }
            return speedInKnots; 
        }
        
        private string FormatCourse(string course)
        {
            return course + "°";
        }

        /// <summary>
        /// Scales HDOP to a distance: 10 m per unit in metric regions and 32.8 ft per unit
        /// otherwise. For example, "2" gives "20 m" or "65.6 ft".
        /// </summary>
        private string FormatHDOP(string horizontalDilution)
        {
            NumberFormatInfo nfi = new NumberFormatInfo()
            {
                NumberDecimalSeparator = "."
            };
            double metersPerHdop = 10;
            double feetPerHdop = 10 * 3.28; 

            double hdop = double.Parse(horizontalDilution, nfi);
            string unit = string.Empty;
            if (RegionInfo.CurrentRegion.IsMetric)
            {
                hdop = hdop * metersPerHdop;
                unit = " m";
            }
            else
            {
                hdop = hdop * feetPerHdop;
                unit = " ft";
            }

            horizontalDilution = hdop.ToString();
            horizontalDilution = horizontalDilution.Replace(',', '.');
            return horizontalDilution + unit;
        } 

        /// <summary>
        /// A non-numeric field throws FormatException, which ParseGPGGA logs.
        /// </summary>
        private string FormatNumberOfSatellites(string numberOfSatelites)
        {
            // "08" becomes "8" and "00" becomes "0".
            numberOfSatelites = int.Parse(numberOfSatelites, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            return numberOfSatelites;
        }

        public delegate void GPRMCMessageRecivedEventHandler(GPRMC message);
        public delegate void GPGGAMessageRecivedEventHandler(GPGGA message);
        public delegate void GPGSAMessageRecivedEventHandler(GPGSA message);
    }
}
