using System.Runtime.Serialization;
using Calvalin.SOLDAFEN;
using Logic.Lang;
using Xunit;

namespace Logic.Tests
{
    /// <summary>
    /// GPS jobs "turn GPS on/off" and "show GPS state": the state the device reports becomes the
    /// status text and the start/stop button text. GPSManager's constructor loads the WPF
    /// customization, so the manager is taken without it; these texts read only the state.
    /// </summary>
    public class GpsStatusTests
    {
        [Theory]
        [InlineData(GPSStatus.gpsStatusOff, GpsTemperatureStatus.gpsTempNormal, "GpsTurnedOff", "BtnStart")]
        [InlineData(GPSStatus.gpsStatusOff, GpsTemperatureStatus.gpsTempOverheated, "OffOverheated", "BtnStart")]
        [InlineData(GPSStatus.gpsStatusIdle, GpsTemperatureStatus.gpsTempNormal, "Searching", "BtnStop")]
        [InlineData(GPSStatus.gpsStatusLocked, GpsTemperatureStatus.gpsTempNormal, "LockedAndTracking", "BtnStop")]
        public void DeviceStateGivesStatusAndButtonText(GPSStatus status, GpsTemperatureStatus temperature, string statusText, string buttonText)
        {
            GPSManager manager = (GPSManager)FormatterServices.GetUninitializedObject(typeof(GPSManager));

            manager.GpsStatus = status;
            manager.GpsTempStatus = temperature;

            GpsMessage message = GpsMessage.Instance();
            Assert.Equal(typeof(GpsMessage).GetProperty(statusText).GetValue(message), manager.GpsGuiStatusString);
            Assert.Equal(typeof(GpsMessage).GetProperty(buttonText).GetValue(message), manager.StartStopGpsButtonText);
        }
    }
}
