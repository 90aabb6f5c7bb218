using System;
using System.Collections.Generic;
using Calvalin.SOLDAFEN;
using Calvalin.SOLDAFEN.Debug;
using Logic.Common;

namespace Logic.Objects
{
    /// <summary>
    /// SIM toolkit (STK) support of the WirelessManager. It owns the SimToolkitAtHandler that
    /// parses the toolkit's unsolicited AT lines and logs the menu, item list and display text
    /// the handler has collected. It is only started where the installation enables the SIM
    /// toolkit (RegistryHandler.GetIsSimToolkitEnabled).
    /// </summary>
    public class SimToolkitComponent : IDisposable
    {
        private static SimToolkitComponent m_instance;

        private SimToolkitAtHandler m_atHandler;

        public static SimToolkitComponent Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new SimToolkitComponent();
                }
                return m_instance;
            }
        }

        private SimToolkitComponent()
        {
        }

        /// <summary>
        /// Starts the toolkit for the given device. A second call, or a call where the SIM toolkit
        /// is not enabled, does nothing.
        /// </summary>
        public void Initialize(IDevice device)
        {
            if (m_atHandler != null || !RegistryHandler.GetIsSimToolkitEnabled())
            {
                return;
            }

            // The handler calls these without a null check, so all three are set before it gets
            // its first line.
            m_atHandler = new SimToolkitAtHandler();
            m_atHandler.MenuRecived = OnMenuRecived;
            m_atHandler.ItemMenuRecived = OnItemMenuRecived;
            m_atHandler.DisplayRecived = OnDisplayRecived;
            SoldafenDbg.Logg(Severity.INFO, Block.BLOCK_LOGIC, "SimToolkitComponent.Initialize", "SIM toolkit started");
        }

        /// <summary>
        /// Stops the toolkit; Initialize can start it again.
        /// </summary>
        public void Dispose()
        {
            m_atHandler = null;
        }

        #region SimToolkitAtHandler callbacks

        private void OnMenuRecived(string title, List<ToolkitMenuItem> menu)
        {
            SoldafenDbg.Logg(Severity.INFO, Block.BLOCK_LOGIC, "SimToolkitComponent.OnMenuRecived", "Menu {0} with {1} entries", title, menu.Count);
        }

        private void OnItemMenuRecived(string title, List<ToolkitMenuItem> menu)
        {
            SoldafenDbg.Logg(Severity.INFO, Block.BLOCK_LOGIC, "SimToolkitComponent.OnItemMenuRecived", "Item list {0} with {1} entries", title, menu.Count);
        }

        private void OnDisplayRecived(string text)
        {
            SoldafenDbg.Logg(Severity.INFO, Block.BLOCK_LOGIC, "SimToolkitComponent.OnDisplayRecived", "Display text {0}", text);
        }

        #endregion
    }
}
