using System;
using System.Collections.Generic;
using Calvalin.SOLDAFEN;
using Calvalin.SOLDAFEN.Debug;
using Logic.Common;

namespace Logic.Objects
{
    /// <summary>
    /// SIM toolkit (STK) support of the WirelessManager. It owns the SimToolkitAtHandler that
    /// parses the toolkit's unsolicited AT lines and keeps the last menu, item list and display
    /// text the handler has collected. It is only started where the installation enables the
    /// SIM toolkit (RegistryHandler.GetIsSimToolkitEnabled).
    /// </summary>
    public class SimToolkitComponent : IDisposable
    {
        private static SimToolkitComponent m_instance;

        private IDevice m_wmCore;
        private SimToolkitAtHandler m_atHandler;
        private string m_menuTitle;
        private List<ToolkitMenuItem> m_menu;
        private string m_itemMenuTitle;
        private List<ToolkitMenuItem> m_itemMenu;
        private string m_displayText;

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

            m_wmCore = device;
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
            if (m_atHandler != null)
            {
                m_atHandler.MenuRecived = null;
                m_atHandler.ItemMenuRecived = null;
                m_atHandler.DisplayRecived = null;
                m_atHandler = null;
            }
            m_wmCore = null;
            m_menuTitle = null;
            m_menu = null;
            m_itemMenuTitle = null;
            m_itemMenu = null;
            m_displayText = null;
        }

        #region SimToolkitAtHandler callbacks

        private void OnMenuRecived(string title, List<ToolkitMenuItem> menu)
        {
            m_menuTitle = title;
            m_menu = menu;
            SoldafenDbg.Logg(Severity.INFO, Block.BLOCK_LOGIC, "SimToolkitComponent.OnMenuRecived", "Menu {0} with {1} entries", title, menu.Count);
        }

        private void OnItemMenuRecived(string title, List<ToolkitMenuItem> menu)
        {
            m_itemMenuTitle = title;
            m_itemMenu = menu;
            SoldafenDbg.Logg(Severity.INFO, Block.BLOCK_LOGIC, "SimToolkitComponent.OnItemMenuRecived", "Item list {0} with {1} entries", title, menu.Count);
        }

        private void OnDisplayRecived(string text)
        {
            m_displayText = text;
            SoldafenDbg.Logg(Severity.INFO, Block.BLOCK_LOGIC, "SimToolkitComponent.OnDisplayRecived", "Display text {0}", text);
        }

        #endregion
    }
}
