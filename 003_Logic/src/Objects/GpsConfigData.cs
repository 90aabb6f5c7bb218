/*
 * Plain settings holder for GPS mode, fix interval, startup launch and license acceptance.
 */
namespace Logic.Objects
{
    using Calvalin.SOLDAFEN;

    public class GpsConfigData
    {
        public GPSMode SelectedGpsMode { get; set; }

        public int GpsFixInterval { get; set; }

        public bool StartGpsAtStartup { get; set; }

        public bool HasAcceptedLicense { get; set; }
    }
}
