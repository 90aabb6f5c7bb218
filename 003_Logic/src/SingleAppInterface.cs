using Logic.Events;

namespace Logic
{
    /// <summary>
    /// What the single-app window uses of SingleAppManager: the two managers it hosts and the
    /// events for the window.
    /// </summary>
    public interface SingleAppInterface
    {
        event WMCoreEventHandler WMCoreEvent;

        WMInterface WMManager { get; }
        SMSInterface SMSManager { get; }
    }
}
