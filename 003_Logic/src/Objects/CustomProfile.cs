/*
 * Holds the bindable settings of one connection profile: names, password, APN, DNS and static IP,
 * and which authentication protocols are allowed. The allowed protocols are kept twice, as five
 * boolean properties and as a five-character string of '0' and '1', and setting either side
 * rewrites the other. The automatic DNS and IP flags are derived from the address fields on their
 * first read, and turning them on clears those fields. The constructor's default protocol string
 * depends on a check, made once per process, of the OS build and a capability value read through
 * RegistryManager.
 */
using Calvalin.SOLDAFEN;
using Calvalin.SOLDAFEN.Win7Client.RegistryManagement;
using Logic.Lang;
using System;

namespace Logic.Objects
{
    /// <summary>
    /// A bindable object that represents a custom profile. Holds username, password, APN, 
    /// and authentication setngs for a customer profile.
    /// </summary>
    public class CustomProfile : BindableObject
    {
        #region constructor

        /// <summary>
        /// CustomProfile constructor
        /// </summary>
        public CustomProfile()
            : base()
        {
            m_id = -1;
            m_name = String.Empty;
            m_profileName = String.Empty;
            m_password = String.Empty;
            m_apn = String.Empty;
            // Goes through the setter so the five Auth flags get parsed: "00111" enables None, PAP
            // and CHAP, and "00110" enables only PAP and CHAP.
            AuthenticationProtocols = CustomProfile.IsWinSevenApi ? "00111" : "00110";
            m_askForPassword = false;
            m_dns1 = String.Empty;
            m_dns2 = String.Empty;
            m_staticIP = String.Empty;
        }
        #endregion

        #region private fields

        private int m_id;
        private string m_name;
        private string m_password;
        private string m_apn;
        private string m_profileName;
        private string m_dns1;
        private string m_dns2;
        private string m_staticIP;
        private bool m_obtainDNSAuto;
        private bool m_obtainIPAuto;
        /// <summary>
        /// Stays true until the first read of ObtainDNSAutomatically, which then derives the value
        /// from the DNS fields.
        /// </summary>
        private bool m_firstGetObtainDNSAuto = true;
        private bool m_firstGetObtainIPAuto = true;
        private String m_authenticationProtocols;
        private bool m_askForPassword;
        private bool m_authNone;
        private bool m_authPAP;
        private bool m_authCHAP;
        private bool m_authMsCHAP;
        private bool m_authMsCHAPv2;

        #endregion

        #region public properties

        public int ID
        {
            get { return m_id; }
            set
            {
                if (value != m_id)
                {
                    m_id = value;
                    OnPropertyChanged("ID");
                }
            }
        }

        public string Name
        {
            get { return m_name; }
            set
            {
                if (value != m_name)
                {
                    m_name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public string Password
        {
            get { return m_password; }
            set
            {
                if (value != m_password)
                {
                    m_password = value;
                    OnPropertyChanged("Password");
                }
            }
        }

        public string APN
        {
            get { return m_apn; }
            set
            {
                if (value != m_apn)
                {
                    m_apn = value;
                    OnPropertyChanged("APN");
                }
            }
        }

        public string ProfileName
        {
            get { return m_profileName; }
            set
            {
                if (value != m_profileName)
                {
                    m_profileName = value;
                    OnPropertyChanged("ProfileName");
                }
            }
        }

        public string DNS1
        {
            get { return m_dns1; }
            set
            {
                if (value != m_dns1)
                {
                    m_dns1 = value;
                    OnPropertyChanged("DNS1");
                }
            }
        }

        public string DNS2
        {
            get { return m_dns2; }
            set
            {
                if (value != m_dns2)
                {
                    m_dns2 = value;
                    OnPropertyChanged("DNS2");
                }
            }
        }

        public string staticIP
        {
            get { return m_staticIP; }
            set
            {
                if (value != m_staticIP)
                {
                    m_staticIP = value;
                    OnPropertyChanged("staticIP");
                }
            }
        }

        public bool ObtainDNSAutomatically
        {
            get
            {
                // On the first read, automatic DNS means both DNS fields are empty; later reads
                // return the stored value, which only the setter changes.
                if (m_firstGetObtainDNSAuto == true)
                {
                    m_firstGetObtainDNSAuto = false;
                    m_obtainDNSAuto = (DNS1.Equals(String.Empty) && DNS2.Equals(String.Empty));
                }
                return m_obtainDNSAuto;
            }
            set
            {
                m_obtainDNSAuto = value;
                // Turning automatic DNS on clears both addresses; turning it off leaves them
                // unchanged.
                if(value)
                {
                    DNS1 = String.Empty;
                    DNS2 = String.Empty;
                }

                OnPropertyChanged("ObtainDNSAutomatically");
            }
        }


        public bool ObtainIPAutomatically
        {
            get
            {
                if (m_firstGetObtainIPAuto == true)
                {
                    m_firstGetObtainIPAuto = false;
                    // Same first-read rule as DNS: automatic when staticIP is empty.
                    m_obtainIPAuto = (staticIP.Equals(String.Empty));
                }
                return m_obtainIPAuto;
            }
            set
            {
                m_obtainIPAuto = value;
                // Turning automatic IP on clears the static address.
                if (value)
                {
                    staticIP = String.Empty;
                }

                OnPropertyChanged("ObtainIPAutomatically");
            }
        }

        public string AuthenticationProtocols
        {
            get { return m_authenticationProtocols; }
            set
            {
                if (value != m_authenticationProtocols)
                {
                    m_authenticationProtocols = value;
                    
                    // A null string is stored as it is and leaves the five flags unchanged.
                    if (m_authenticationProtocols != null)
                    {
                        // Any string that is not exactly five characters long is replaced by
                        // "00000", which turns every protocol off.
                        if (m_authenticationProtocols.Length != 5)
                        {
                            m_authenticationProtocols = "00000";
                        }
                        // Positions 0 to 4 are MsCHAPv2, MsCHAP, CHAP, PAP and None, and only '1'
                        // counts as on; for example, "10001" enables MsCHAPv2 and None.
                        m_authNone = m_authenticationProtocols[4] == '1';
                        m_authPAP = m_authenticationProtocols[3] == '1';
                        m_authCHAP = m_authenticationProtocols[2] == '1';
                        m_authMsCHAP = m_authenticationProtocols[1] == '1';
                        m_authMsCHAPv2 = m_authenticationProtocols[0] == '1';

                        OnPropertyChanged("AuthNone");
                        OnPropertyChanged("AuthPAP");
                        OnPropertyChanged("AuthCHAP");
                        OnPropertyChanged("AuthMsCHAP");
                        OnPropertyChanged("AuthMsCHAPv2");



                    }
                    OnPropertyChanged("AuthenticationProtocols");
                }
            }
        }

        public bool AskForPassword
        {
            get { return m_askForPassword; }
            set
            {
                if (value != m_askForPassword)
                {
                    m_askForPassword = value;
                    OnPropertyChanged("AskForPassword");
                }
            }
        }

        public bool AuthNone
        {
            get { return m_authNone; }
            set
            {
                if(value != m_authNone)
                {
                    m_authNone = value;                    
                    // Rebuilds the string from all five flags, so a change to one flag shows up in
                    // AuthenticationProtocols.
                    updateAuthString();
                    OnPropertyChanged("AuthNone");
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
                }
            }
        }

        /// <summary>
        /// Boxed so that null can mean "not yet checked"; it is filled on the first read of
        /// IsWinSevenApi.
        /// </summary>
        private static object cashedIsWinSevenApi = null;
        private static bool IsWinSevenApi
        {
            get
            {
                if (cashedIsWinSevenApi == null)
                {
                    // True only when the OS build number is at least 7000 and the registry
                    // capability is Win7.
                    cashedIsWinSevenApi = 
                        Environment.OSVersion.Version.Build >= 7000 && 
                        RegistryManager.WMCoreCapability == WMCoreCaps.Win7;
               }
               return (bool)cashedIsWinSevenApi;
            }
        }
        #endregion

        #region private methodes
        /// <summary>
        /// Writes the field directly instead of going through the setter, so the string is not
        /// parsed back into the flags it came from; for example, PAP and CHAP on gives "00110".
        /// </summary>
        private void updateAuthString()
        {
            string authenticationString = String.Empty;
            authenticationString += m_authMsCHAPv2 ? "1" : "0";
            authenticationString += m_authMsCHAP ? "1" : "0";
            authenticationString += m_authCHAP ? "1" : "0";
            authenticationString += m_authPAP ? "1" : "0";
            authenticationString += m_authNone ? "1" : "0";

            m_authenticationProtocols = authenticationString;

            OnPropertyChanged("AuthenticationProtocols");
        }
        #endregion
    }
}
