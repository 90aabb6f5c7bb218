namespace Logic.Objects
{
    /// <summary>
    /// Raised when the radio is switched off or back on around sleep.
    /// </summary>
    public delegate void SleepRadioStateChangedEventHandler(bool isSleepRadioStateOn);
}
