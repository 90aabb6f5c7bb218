/*
 * Holds status text for the wireless manager, firmware, core driver, modem, subscriber, SIM, radio
 * and network connection as string properties. Each setter stores the new value and calls the
 * inherited OnPropertyChanged with the property's name, but only when the value differs. Two
 * flags, IsSubscriberVoiceNumberAvailable and IsDNS2Available, have no fields and are recomputed
 * on each read from their source fields. For that reason the setters of those source values also
 * announce the flag by name. Nothing here parses or validates the strings, and every field stays
 * null until its property is first set.
 */
using System;
using Jalsanix.Wireless.Framework.WBMObjects.WBMFIMBModem;

namespace Logic.Objects
{
    /// <summary>
    /// Derives from WMObject, whose OnPropertyChanged every setter below calls with the property
    /// name as a string literal, so renaming a property without changing that literal would leave
    /// listeners watching the old name.
    /// </summary>
    public class InformationObject : WMObject
    {
        /// <summary>
        /// Backing fields are read and written through the matching properties, except that the two
        /// flags read m_subscriberVoiceNumber and m_networkDNS2 directly rather than through their
        /// getters.
        /// </summary>
        private string m_wirelessManagerVersion;
        private string m_wirelessManagerBuildDate;

        private string m_firmwareVersion;
        private string m_firmwareBuildDate;
        private string m_firmwareCustomization;

        private string m_coreDriverVersion;

        private string m_wbmModemModel;
        private string m_wbmVersion;
        private string m_wbmSerialNumber;

        /// <summary>
        /// Subscriber values are stored exactly as supplied; only the voice number is inspected, by
        /// IsSubscriberVoiceNumberAvailable.
        /// </summary>
        private string m_subscriberNumber;
        private string m_subscriberVoiceNumber;
        private string m_subscriberSMSServiceCenter;
        private string m_subscriberICCID;
        
        /// <summary>
        /// SIM and radio states are strings, not bools, so they hold whatever text the writer
        /// supplies and no code here interprets them.
        /// </summary>
        private string m_simInserted;
        private string m_simUnlocked;
        
        private string m_radioOn;
        private string m_radioRegistered;
        private string m_radioAttached;
        
        /// <summary>
        /// Network values, including the IP and DNS addresses, are raw text; IsDNS2Available
        /// recognizes an unset second DNS server only by an exact text match.
        /// </summary>
        private string m_networkStatus;
        private string m_networkProfile;
        private string m_networkAPN;
        
        private string m_networkIP;
        private string m_networkDNS1;
        private string m_networkDNS2;

        public string WirelessManagerVersion
        {
            get { return m_wirelessManagerVersion; }
            set
            {
                // String != compares contents, so assigning an equal string, or null over null,
                // changes nothing and raises no notification; the same guard appears in every
                // setter in this class.
                if (value != m_wirelessManagerVersion)
                {
                    m_wirelessManagerVersion = value;
                    OnPropertyChanged("WirelessManagerVersion");
                }
            }
        }

        public string WirelessManagerBuildDate
        {
            get { return m_wirelessManagerBuildDate; }
            set
            {
                if (value != m_wirelessManagerBuildDate)
                {
                    m_wirelessManagerBuildDate = value;
                    OnPropertyChanged("WirelessManagerBuildDate");
                }
            }
        }

        public string FirmwareVersion
        {
            get { return m_firmwareVersion; }
            set
            {
                if (value != m_firmwareVersion)
                {
                    m_firmwareVersion = value;
                    OnPropertyChanged("FirmwareVersion");
                }
            }
        }

        public string FirmwareBuildDate
        {
            get { return m_firmwareBuildDate; }
            set
            {
                if (value != m_firmwareBuildDate)
                {
                    m_firmwareBuildDate = value;
                    OnPropertyChanged("FirmwareBuildDate");
                }
            }
        }
        
        public string FirmwareCustomization
        {
            get { return m_firmwareCustomization; }
            set
            {
                if (value != m_firmwareCustomization)
                {
                    m_firmwareCustomization = value;
                    OnPropertyChanged("FirmwareCustomization");
                }
            }
        }

        public string CoreDriverVersion
        {
            get { return m_coreDriverVersion; }
            set
            {
                if (value != m_coreDriverVersion)
                {
                    m_coreDriverVersion = value;
                    OnPropertyChanged("CoreDriverVersion");
                }
            }
        }

        /// <summary>
        /// The modem, version and serial values follow the same store-then-notify pattern with no
        /// derived flag attached.
        /// </summary>
        public string WBMModemModel
        {
            get { return m_wbmModemModel; }
            set
            {
                if (value != m_wbmModemModel)
                {
                    m_wbmModemModel = value;
                    OnPropertyChanged("WBMModemModel");
                }
            }
        }

        public string WBMVersion
        {
            get { return m_wbmVersion; }
            set
            {
                if (value != m_wbmVersion)
                {
                    m_wbmVersion = value;
                    OnPropertyChanged("WBMVersion");
                }
            }
        }

        public string WBMSerialNumber
        {
            get { return m_wbmSerialNumber; }
            set
            {
                if (value != m_wbmSerialNumber)
                {
                    m_wbmSerialNumber = value;
                    OnPropertyChanged("WBMSerialNumber");
                }
            }
        }

        public string SubscriberNumber
        {
            get { return m_subscriberNumber; }
            set
            {
                if (value != m_subscriberNumber)
                {
                    m_subscriberNumber = value;
                    OnPropertyChanged("SubscriberNumber");
                }
            }
        }

        public string SubscriberVoiceNumber
        {
            get { return m_subscriberVoiceNumber; }
            set
            {
                if (value != m_subscriberVoiceNumber)
                {
                    m_subscriberVoiceNumber = value;
                    OnPropertyChanged("SubscriberVoiceNumber");
                    // The flag depends only on this field, so it is announced here; without this
                    // call, a listener on IsSubscriberVoiceNumberAvailable would keep its old
                    // result after the number changes.
                    OnPropertyChanged("IsSubscriberVoiceNumberAvailable");
                }
            }
        }
        
        /// <summary>
        /// Example: null, "" and "N/A" give false, and "12345" gives true; Equals compares exactly
        /// and case-sensitively, so "n/a" or a single space counts as available.
        /// </summary>
        public bool IsSubscriberVoiceNumberAvailable
        {
            get
            {
                // Checked first because calling Equals on a null reference would throw a
                // NullReferenceException.
                if (m_subscriberVoiceNumber == null)
                    return false;
                
                if (m_subscriberVoiceNumber.Equals(String.Empty) || m_subscriberVoiceNumber.Equals("N/A"))
                    return false;
                return true;
            }
        }

        public string SubscriberSMSServiceCenter
        {
            get { return m_subscriberSMSServiceCenter; }
            set
            {
                if (value != m_subscriberSMSServiceCenter)
                {
                    m_subscriberSMSServiceCenter = value;
                    OnPropertyChanged("SubscriberSMSServiceCenter");
                }
            }
        }

        public string SubscriberICCID
        {
            get { return m_subscriberICCID; }
            set
            {
                if (value != m_subscriberICCID)
                {
                    m_subscriberICCID = value;
                    OnPropertyChanged("SubscriberICCID");
                }
            }
        }

        public string SIMInserted
        {
            get { return m_simInserted; }
            set
            {
                if (value != m_simInserted)
                {
                    m_simInserted = value;
                    OnPropertyChanged("SIMInserted");
                }
            }
        }

        public string SIMUnlocked
        {
            get { return m_simUnlocked; }
            set
            {
                if (value != m_simUnlocked)
                {
                    m_simUnlocked = value;
                    OnPropertyChanged("SIMUnlocked");
                }
            }
        }

        public string RadioOn
        {
            get { return m_radioOn; }
            set
            {
                if (value != m_radioOn)
                {
                    m_radioOn = value;
                    OnPropertyChanged("RadioOn");
                }
            }
        }

        public string RadioRegistered
        {
            get { return m_radioRegistered; }
            set
            {
                if (value != m_radioRegistered)
                {
                    m_radioRegistered = value;
                    OnPropertyChanged("RadioRegistered");
                }
            }
        }

        public string RadioAttached
        {
            get { return m_radioAttached; }
            set
            {
                if (value != m_radioAttached)
                {
                    m_radioAttached = value;
                    OnPropertyChanged("RadioAttached");
                }
            }
        }

        public string NetworkStatus
        {
            get { return m_networkStatus; }
            set
            {
                if (value != m_networkStatus)
                {
                    m_networkStatus = value;
                    OnPropertyChanged("NetworkStatus");
                }
            }
        }

        public string NetworkProfile
        {
            get { return m_networkProfile; }
            set
            {
                if (value != m_networkProfile)
                {
                    m_networkProfile = value;
                    OnPropertyChanged("NetworkProfile");
                }
            }
        }

        public string NetworkAPN
        {
            get { return m_networkAPN; }
            set
            {
                if (value != m_networkAPN)
                {
                    m_networkAPN = value;
                    OnPropertyChanged("NetworkAPN");
                }
            }
        }

        public string NetworkIP
        {
            get { return m_networkIP; }
            set
            {
                if (value != m_networkIP)
                {
                    m_networkIP = value;
                    OnPropertyChanged("NetworkIP");
                }
            }
        }

        public string NetworkDNS1
        {
            get { return m_networkDNS1; }
            set
            {
                if (value != m_networkDNS1)
                {
                    m_networkDNS1 = value;
                    OnPropertyChanged("NetworkDNS1");
                }
            }
        }

        public string NetworkDNS2
        {
            get { return m_networkDNS2; }
            set
            {
                if (value != m_networkDNS2)
                {
                    m_networkDNS2 = value;
                    OnPropertyChanged("NetworkDNS2");
                    // IsDNS2Available is computed from this field, so it is announced together
                    // with NetworkDNS2, the same pairing used for the voice number.
                    OnPropertyChanged("IsDNS2Available");
                }
            }
        }
        
        public bool IsDNS2Available
        {
            get
            {
                // Guards the Equals calls below, which would throw on a null reference.
                if (m_networkDNS2 == null)
                    return false;

                if (m_networkDNS2.Equals(String.Empty) || m_networkDNS2.Equals("0.0.0.0"))
                    return false;
                return true;
            }
            
            set
            {
                // The value is derived from NetworkDNS2, so a set only makes bindings read it again.
                if (value != IsDNS2Available)
                {
                    OnPropertyChanged("IsDNS2Available");
                }
            }
        }
    }
}
