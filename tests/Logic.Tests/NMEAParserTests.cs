/*
 * Feeds sample NMEA sentences to NMEAParser, and through NMEAReader's private parser, then checks
 * the display strings in the typed GPRMC, GPGGA and GPGSA events or the reader's properties. A
 * sentence counts as dropped when its event never fires.
 */
using System;
using System.Globalization;
using System.Reflection;
using Logic.GPS;
using Xunit;

namespace Logic.Tests
{
    /// <summary>
    /// GPS job "show the position": NMEA sentences from the receiver become the display texts.
    /// Units follow the machine's region, so a value with a unit is compared in the region's unit.
    /// </summary>
    public class NMEAParserTests
    {
        [Fact]
        public void RmcSentenceGivesPositionCourseAndTime()
        {
            NMEAParser parser = new NMEAParser();
            // Nullable so that HasValue shows whether the event fired; the handler only stores the
            // struct it receives.
            NMEAParser.GPRMC? received = null;
            parser.GPRMCMessageRecieved += m => received = m;

            parser.Parse("$GPRMC,123519,A,4807.038,N,01131.000,E,022.4,084.4,230394,003.1,W*6A");

            Assert.True(received.HasValue);
            // The latitude field 4807.038 splits into 48 degrees and 07.038 minutes, and the
            // longitude field 01131.000 keeps three degree digits, 011.
            Assert.Equal("N 48° 07.038'", received.Value.latitudeOfFix);
            Assert.Equal("E 011° 31.000'", received.Value.longitudeOfFix);
            Assert.Equal("123519", received.Value.utcTimeOfFIX);
            Assert.Equal("230394", received.Value.utcDateOfFix);
            Assert.Equal("084.4°", received.Value.courseInDegrees);
        }

        [Fact]
        public void GsaSentenceGivesHorizontalDilution()
        {
            NMEAParser parser = new NMEAParser();
            NMEAParser.GPGSA? received = null;
            parser.GPGSAMessageRecieved += m => received = m;

            parser.Parse("$GPGSA,A,3,04,05,,09,12,,,24,,,,,2.5,1.3,2.1*39");

            Assert.True(received.HasValue);
            // The horizontal dilution is 1.3, the middle one of the last three values. The
            // expected text is that value times ten, 13 m, or 13 × 3.28 = 42.64 ft where the
            // region is not metric.
            Assert.Equal(RegionInfo.CurrentRegion.IsMetric ? "13 m" : "42.64 ft", received.Value.horizontalDilution);
        }

        [Fact]
        public void SentenceWithEmptyRequiredFieldOrVoidFixIsDropped()
        {
            NMEAParser parser = new NMEAParser();
            bool raised = false;
            parser.GPRMCMessageRecieved += m => raised = true;

            // The position fields are empty, and the next sentence is a void fix; neither may
            // raise the event.
            parser.Parse("$GPRMC,123519,V,,,,,,,230394,,*6A");
            // A void fix that still carries the last coordinates.
            parser.Parse("$GPRMC,123519,V,4807.038,N,01131.000,E,022.4,084.4,230394,003.1,W*7D");

            Assert.False(raised);
        }

        [Fact]
        public void GgaAtSeaLevelWithNoSatellitesIsKept()
        {
            NMEAParser parser = new NMEAParser();
            NMEAParser.GPGGA? received = null;
            parser.GPGGAMessageRecieved += m => received = m;

            parser.Parse("$GPGGA,123519,4807.038,N,01131.000,E,1,00,0.9,0,M,46.9,M,,*47");

            Assert.True(received.HasValue);
            // An altitude of 0 still gives a value and a unit, and the satellite count 00 loses
            // its leading zero.
            Assert.StartsWith("0 ", received.Value.altitude);
            Assert.Equal("0", received.Value.numberOfSatellitesUsed);
        }

        [Fact]
        public void ReaderShowsThePositionFromTheSentences()
        {
            NMEAReader reader = new NMEAReader();
            // The reader's own parser, as its serial port hands it each sentence read.
            NMEAParser parser = (NMEAParser)typeof(NMEAReader).GetField("m_nmeaParser", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(reader);

            // The GGA sentence follows the RMC one with a later time and a moved position, so the
            // reader must show the latest values. The trailing carriage returns must not break
            // parsing.
            parser.Parse("$GPRMC,123519,A,4807.038,N,01131.000,E,022.4,084.4,230394,003.1,W*6A\r");
            parser.Parse("$GPGGA,123520,4807.040,N,01131.002,E,1,08,0.9,545.4,M,46.9,M,,*47\r");
            parser.Parse("$GPGSA,A,3,04,05,,09,12,,,24,,,,,2.5,1.3,2.1*39\r");

            Assert.Equal("N 48° 07.040'", reader.Latitude);
            Assert.Equal("E 011° 31.002'", reader.Longitud);
            // The time 123520 comes from GGA and is shown as 12:35:20 today in the long time
            // format. The course comes from RMC, because GGA carries none.
            Assert.Equal(DateTime.Today.Add(new TimeSpan(12, 35, 20)).ToLongTimeString(), reader.GPSTime);
            Assert.Equal("084.4°", reader.Course);
            Assert.Equal("8", reader.NumberOfSatellites);
            Assert.NotNull(reader.Speed);
            Assert.NotNull(reader.Altitude);
            Assert.NotNull(reader.HorizontalDilution);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("COM99")]
        public void PortThatCannotBeOpenedIsReportedNotThrown(string port)
        {
            NMEAReader reader = new NMEAReader();
            reader.Port = port;

            // Open reports a null port or one that cannot be opened by returning false, not by
            // throwing.
            Assert.False(reader.Open());
        }
    }
}
