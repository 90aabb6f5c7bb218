/*
 * Declares the WirelessManager contract that SingleAppInterface hands out as WMManager: change
 * events, the connection, module, SIM and customization state views read, the two tab selections,
 * and the two calls for the GPS and SMS utilities.
 */
using System.ComponentModel;
using System.Windows.Input;
using Logic.Customization;
using Logic.Enums;
using Logic.Events;
using Logic.Lang;
using Logic.Objects;

namespace Logic
{
    /// <summary>
    /// What the WirelessManager views use of WMManager.
    /// </summary>
    public interface WMInterface
    {
        event PropertyChangedEventHandler PropertyChanged;
        event WMCoreEventHandler WMCoreEvent;

        ConnectionObject Connection { get; }
        WMCustomization Customization { get; }
        ICommand HelpCommand { get; }
        WMMessage Message { get; }
        ModuleState ModuleState { get; }
        SimManager SIM { get; }
        int SelectedGUITab { get; set; }
        int SelectedSettingsTab { get; set; }

        /// <summary>
        /// Not IDisposable; callers call it directly.
        /// </summary>
        void Dispose();
        void OpenNewInstanceOfGPSUtility();
        void OpenNewInstanceOfSMSUtility();
    }
}
