/*
 * Holds the editable SUPL settings of a GPS configuration for data binding. Most values live in a
 * wrapped GpsSuplConfig, while the five authentication flags and the automatic SLP address flag
 * are kept in fields and derived from it when a config is loaded through SetGpsSuplConfigStruct.
 * Every setter that changes a value raises its own name and HasChanged, then asks the owning
 * GpsConfigObject to raise HasPopUpChanged. HasChanged compares the current values with the
 * inherited originalValues snapshot while editing. GetGpsSuplConfigStruct hands the wrapped config
 * back, with its authentication string rebuilt on each flag change.
 */
using System;
using System.ComponentModel;
using Calvalin.SOLDAFEN;
using System.Collections.Generic;
using System.Linq;

namespace Logic.Objects
{
    public class SuplConfig : BindableObject
    {
        /// <summary>
        /// Backing config that most properties read and write directly; SetGpsSuplConfigStruct
        /// replaces it as a whole.
        /// </summary>
        private GpsSuplConfig m_suplConfig;
        /// <summary>
        /// Each authentication flag mirrors one character of authenticationProtocols and is only
        /// written back to that string through updateAuthString.
        /// </summary>
        private bool m_authNone;
        private bool m_authPAP;
        private bool m_authCHAP;
        private bool m_authMsCHAP;
        private bool m_authMsCHAPv2;
        /// <summary>
        /// Owning configuration, notified on every change so it can refresh HasPopUpChanged; the
        /// constructor argument must not be null or every changing setter throws.
        /// </summary>
        private GpsConfigObject mConfig;
        /// <summary>
        /// True when the last loaded SLP address was empty.
        /// </summary>
        private bool m_isSlpAddressAutoConfig;


        public bool EnableSupl
        {
            get { return m_suplConfig.enableSupl; }
            set
            {
                if (value != m_suplConfig.enableSupl)
                {
                    m_suplConfig.enableSupl = value;
                    OnPropertyChanged("EnableSupl");
                    OnPropertyChanged("HasChanged");
                    mConfig.FirePropertyChanged("HasPopUpChanged");
                }
            }
        }
        public bool AllowNetworkInitiatedSupl
        {
            get { return m_suplConfig.allowNetworkInitiatedSupl; }
            set
            {
                if (value != m_suplConfig.allowNetworkInitiatedSupl)
                {
                    m_suplConfig.allowNetworkInitiatedSupl = value;
                    OnPropertyChanged("AllowNetworkInitiatedSupl");
                    OnPropertyChanged("HasChanged");
                    mConfig.FirePropertyChanged("HasPopUpChanged");
                }
            }
        }
        /// <summary>
        /// Unlike the other setters, this one raises its notifications even when the value is
        /// unchanged.
        /// </summary>
        public bool IsAutoConfig
        {
            get { return m_suplConfig.isAutomaticSuplConfigUsed; }
            set
            {
                m_suplConfig.isAutomaticSuplConfigUsed = value;
                OnPropertyChanged("IsAutoConfig");
                OnPropertyChanged("HasChanged");
                mConfig.FirePropertyChanged("HasPopUpChanged");
            }
        }
        public string SLPAddress
        {
            get { return m_suplConfig.slpAddress; }
            set
            {
                // Equals is called on the stored string, so slpAddress must not be null in the
                // wrapped config before a value is set; the same holds for UserName, Password and
                // APN.
                if (!m_suplConfig.slpAddress.Equals(value))
                {
                    m_suplConfig.slpAddress = value;
                    OnPropertyChanged("SLPAddress");
                    OnPropertyChanged("HasChanged");
                    mConfig.FirePropertyChanged("HasPopUpChanged");
                }
            }
        }
        public string UserName
        {
            get { return m_suplConfig.userName; }
            set
            {
                if (!m_suplConfig.userName.Equals(value))
                {
                    m_suplConfig.userName = value;
                    OnPropertyChanged("UserName");
                    OnPropertyChanged("HasChanged");
                    mConfig.FirePropertyChanged("HasPopUpChanged");
                }
            }
        }
        public string Password
        {
            get { return m_suplConfig.password; }
            set
            {
                if (!m_suplConfig.password.Equals(value))
                {
                    m_suplConfig.password = value;
                    OnPropertyChanged("Password");
                    OnPropertyChanged("HasChanged");
                    mConfig.FirePropertyChanged("HasPopUpChanged");
                }
            }
        }
        public string APN
        {
            get { return m_suplConfig.apn; }
            set
            {
                if (!m_suplConfig.apn.Equals(value))
                {
                    m_suplConfig.apn = value;
                    OnPropertyChanged("APN");
                    OnPropertyChanged("HasChanged");
                    mConfig.FirePropertyChanged("HasPopUpChanged");
                }
            }
        }


        public bool AuthNone
        {
            get { return m_authNone; }
            set
            {
                if (value != m_authNone)
                {
                    m_authNone = value;
                    // Rebuilding the mask before notifying means listeners and
                    // GetGpsSuplConfigStruct see the new protocol string at once; the other four
                    // flag setters do the same.
                    updateAuthString();
                    OnPropertyChanged("AuthNone");
                    OnPropertyChanged("HasChanged");
                    mConfig.FirePropertyChanged("HasPopUpChanged");
                }
            }
        }
        public bool AuthPAP
        {
            get { return m_authPAP; }
            set
            {
                if (value != m_authPAP)
                {
                    m_authPAP = value;
                    updateAuthString();
                    OnPropertyChanged("AuthPAP");
                    OnPropertyChanged("HasChanged");
                    mConfig.FirePropertyChanged("HasPopUpChanged");
                }
            }
        }
        public bool AuthCHAP
        {
            get { return m_authCHAP; }
            set
            {
                if (value != m_authCHAP)
                {
                    m_authCHAP = value;
                    updateAuthString();
                    OnPropertyChanged("AuthCHAP");
                    OnPropertyChanged("HasChanged");
                    mConfig.FirePropertyChanged("HasPopUpChanged");
                }
            }
        }
        public bool AuthMsCHAP
        {
            get { return m_authMsCHAP; }
            set
            {
                if (value != m_authMsCHAP)
                {
                    m_authMsCHAP = value;
                    updateAuthString();
                    OnPropertyChanged("AuthMsCHAP");
                    OnPropertyChanged("HasChanged");
                    mConfig.FirePropertyChanged("HasPopUpChanged");
                }
            }
        }
        public bool AuthMsCHAPv2
        {
            get { return m_authMsCHAPv2; }
            set
            {
                if (value != m_authMsCHAPv2)
                {
                    m_authMsCHAPv2 = value;
                    updateAuthString();
                    OnPropertyChanged("AuthMsCHAPv2");
                    OnPropertyChanged("HasChanged");
                    mConfig.FirePropertyChanged("HasPopUpChanged");
                }
            }
        }
        public bool IsSlpAddressAutoConfig
        {
            get { return m_isSlpAddressAutoConfig; }
            set
            {
                if (value != m_isSlpAddressAutoConfig)
                {
                    m_isSlpAddressAutoConfig = value;
                    OnPropertyChanged("IsSlpAddressAutoConfig");
                    OnPropertyChanged("HasChanged");
                    mConfig.FirePropertyChanged("HasPopUpChanged");
                }
            }
        }

        #region State handling
        public bool HasChanged
        {
            get
            {
                // Outside an edit session there is no snapshot to compare with, so nothing counts
                // as changed.
                if (!IsEditing)
                {
                    return false;
                }

                // Each key must exist in originalValues with the matching type; a missing key or a
                // null string entry throws instead of returning a result.
                if ((bool)originalValues["EnableSupl"] != this.EnableSupl) return true;
                if ((bool)originalValues["AllowNetworkInitiatedSupl"] != this.AllowNetworkInitiatedSupl) return true;
                if (!((string)originalValues["SLPAddress"]).Equals(this.SLPAddress)) return true;
                if (!((string)originalValues["UserName"]).Equals(this.UserName)) return true;
                if (!((string)originalValues["Password"]).Equals(this.Password)) return true;
                if (!((string)originalValues["APN"]).Equals(this.APN)) return true;
                if ((bool)originalValues["IsAutoConfig"] != this.IsAutoConfig) return true;
                if ((bool)originalValues["AuthNone"] != this.AuthNone) return true;
                if ((bool)originalValues["AuthPAP"] != this.AuthPAP) return true;
                if ((bool)originalValues["AuthCHAP"] != this.AuthCHAP) return true;
                if ((bool)originalValues["AuthMsCHAP"] != this.AuthMsCHAP) return true;
                if ((bool)originalValues["AuthMsCHAPv2"] != this.AuthMsCHAPv2) return true;
                if ((bool)originalValues["IsSlpAddressAutoConfig"] != this.IsSlpAddressAutoConfig) return true;

                return false;
            }
        }
        #endregion

        /// <summary>
        /// The wrapped config starts as a new GpsSuplConfig and all flags start false until
        /// SetGpsSuplConfigStruct loads real values.
        /// </summary>
        public SuplConfig(GpsConfigObject config)
        {
            mConfig = config;
            m_suplConfig = new GpsSuplConfig();
        }

        /// <summary>
        /// Returns the wrapped config as last set, with authenticationProtocols reflecting the
        /// latest flag change.
        /// </summary>
        public GpsSuplConfig GetGpsSuplConfigStruct()
        {
            return m_suplConfig;
        }

        public void SetGpsSuplConfigStruct(GpsSuplConfig config)
        {
            // The config is stored first, and the flags are then derived from it.
            m_suplConfig = config;
            
            // With a null protocol string the five flags keep their previous values.
            if (config.authenticationProtocols != null)
            {
                // A string of any other length is read as all protocols cleared.
                if (config.authenticationProtocols.Length != 5) {
                    config.authenticationProtocols = "00000";
                }

                // Index 4 is None and index 0 is MsCHAPv2, the reverse of the property order; for
                // "00011" only AuthNone and AuthPAP become true.
                m_authNone = config.authenticationProtocols[4] == '1';
                m_authPAP = config.authenticationProtocols[3] == '1';
                m_authCHAP = config.authenticationProtocols[2] == '1';
                m_authMsCHAP = config.authenticationProtocols[1] == '1';
                m_authMsCHAPv2 = config.authenticationProtocols[0] == '1';
            }
            // An empty SLP address in the device's config means the address is set automatically.
            m_isSlpAddressAutoConfig = config.slpAddress == string.Empty;

            // Raises a change for every public property by its display name, which is the property
            // name unless an attribute says otherwise, including HasChanged, so bound views reload
            // from the new config.
            IEnumerable<string> names =
                from PropertyDescriptor property in TypeDescriptor.GetProperties(this)
                select property.DisplayName;
            foreach (string name in names) {
                OnPropertyChanged(name);
            }
        }

        /// <summary>
        /// Builds the mask in the order MsCHAPv2, MsCHAP, CHAP, PAP, None, matching the indices
        /// read in SetGpsSuplConfigStruct; with only CHAP and None set it yields "00101".
        /// </summary>
        private void updateAuthString()
        {
            string authString = string.Empty;
            authString += (m_authMsCHAPv2) ? "1" : "0";
            authString += (m_authMsCHAP) ? "1" : "0";
            authString += (m_authCHAP) ? "1" : "0";
            authString += (m_authPAP) ? "1" : "0";
            authString += (m_authNone) ? "1" : "0";
            m_suplConfig.authenticationProtocols = authString;
        }
    }
}
