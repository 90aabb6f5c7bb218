// Stand-in for the modem and its core service behind the device core SDK: an in-process simulated modem (the real device and core can't be had here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Calvalin.SOLDAFEN.Debug;
using Calvalin.SOLDAFEN.Win7Client.RegistryManagement;

namespace Calvalin.SOLDAFEN
{
    /// <summary>
    /// The simulated modem returned by Device.GetDeviceInterface(), one per process. Its state is
    /// plain fields that the calls change: getters answer from them, and the events follow from
    /// the calls. Events go only to handlers given to RegisterCallback for types started with
    /// StartNotify, on the modem's own background thread, a moment after the causing call has
    /// returned. The identity (IMSI, ICCID, MSISDN, PIN, PUK, operator) is plain data below; the
    /// files the core writes (ConnectionProfiles.csv, history.dat) are in RegistryManager.WMCorePath,
    /// beside the state file with what the SIM and the core keep across starts.
    /// </summary>
    public class SimulatedModem : IDevice
    {
        #region Error codes
        private const int ERROR_SUCCESS = 0;
        private const int ERROR_INVALID_PARAMETER = 1002;
        private const int ERROR_CORE_NOT_RUNNING = 1003;
        private const int ERROR_NOT_SUPPORTED = (int)CalvalinErrorCode.ERC_ERROR_API_CALLS_NOT_SUPPORTED;
        private const int ERROR_SIM_NOT_READY = 1205;
        private const int ERROR_PASSWORD_WRONG = 1207;
        private const int ERROR_PASSWORD_BLOCKED = 1208;
        private const int ERROR_PROFILE_NOT_DEFINED = 1300;
        private const int ERROR_NETWORK_NOT_ALLOWED = 1401;
        private const int ERROR_NO_SERVICE = 1500;
        private const int ERROR_CONNECTION_ONGOING = 1502;
        private const int ERROR_NOT_CONNECTED = 1808;
        private const int ERROR_SMS_NO_SERVICE = 2200;
        private const int ERROR_SMS_NUMBER_NOT_ALLOWED = 2201;
        private const int ERROR_SIM_MEMORY_FULL = 2300;

        private static readonly Dictionary<int, string> m_errorTexts = new Dictionary<int, string>
        {
            { ERROR_INVALID_PARAMETER, "The device does not accept the given value." },
            { ERROR_CORE_NOT_RUNNING, "The connection to the core service is closed." },
            { ERROR_NOT_SUPPORTED, "The device does not support this function." },
            { ERROR_SIM_NOT_READY, "The SIM card is locked." },
            { ERROR_PASSWORD_WRONG, "Wrong code." },
            { ERROR_PASSWORD_BLOCKED, "The code is blocked." },
            { ERROR_PROFILE_NOT_DEFINED, "The profile does not exist." },
            { ERROR_NETWORK_NOT_ALLOWED, "The network is not allowed." },
            { ERROR_NO_SERVICE, "There is no network service." },
            { ERROR_CONNECTION_ONGOING, "A connection is already up or being set up." },
            { ERROR_NOT_CONNECTED, "There is no connection." },
            { ERROR_SMS_NO_SERVICE, "The message could not be sent: no network service." },
            { ERROR_SMS_NUMBER_NOT_ALLOWED, "The message could not be sent: the number is not allowed." },
            { ERROR_SIM_MEMORY_FULL, "The SIM memory is full." }
        };
        #endregion

        #region Timing (ms)
        private const int EVENT_DELAY = 50;
        private const int SMS_SENT_DELAY = 500;
        private const int SMS_DELIVERY_DELAY = 1000;
        private const int NETWORK_SCAN_TIME = 1500;
        private const int CONNECT_TIME = 500;
        private const int DATA_COUNTERS_INTERVAL = 1000;
        private const int GPS_START_TIME = 500;
        private const int GPS_FIX_TIME = 3000;
        #endregion

        /// <summary>
        /// A call or an event due at a time; the event thread runs the action, or delivers the
        /// event, when it is due.
        /// </summary>
        private class Pending
        {
            public DateTime Due;
            public Action Action;
            public EventType Type;
            public EventArgs Args;
        }

        private readonly object m_lock = new object();
        private readonly List<Pending> m_pending = new List<Pending>();
        private readonly Dictionary<EventType, List<Delegate>> m_callbacks = new Dictionary<EventType, List<Delegate>>();
        private readonly List<EventType> m_startedNotifications = new List<EventType>();
        private bool m_isOpen;
        private bool m_isPoweredUp;
        private const string STATE_FILE_NAME = "SimulatedModem.txt";

        /// <summary>
        /// What the SIM (codes, tries, PIN lock, messages, phone book) and the core (profiles,
        /// radio, connection and network settings, frequency bands, GPS configs, reference
        /// counters) keep across starts, in the state file.
        /// </summary>
        private static readonly FieldInfo[] m_keptFields = new[]
        {
            nameof(m_pin), nameof(m_puk), nameof(m_pinTriesLeft), nameof(m_pukTriesLeft), nameof(m_pinLockEnabled), nameof(m_simSms), nameof(m_phoneBook),
            nameof(m_profiles), nameof(m_nextProfileId), nameof(m_currentProfileId), nameof(m_autoRadioOn), nameof(m_sleepRadioOn), nameof(m_radioMode),
            nameof(m_autoConnect), nameof(m_autoConnectAfterSleep), nameof(m_plmnSelectionMode), nameof(m_manualNetwork), nameof(m_frequencyBands),
            nameof(m_gpsSuplConfig), nameof(m_gpsAutoSensingConfig), nameof(m_nextDeliveryReference), nameof(m_nextMessageReference)
        }.Select(name => typeof(SimulatedModem).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)).ToArray();

        // Identity
        private string m_imei = "350000000000001";
        private string m_imsi = "240990000000001";
        private string m_iccid = "89460990000000000001";
        private string m_msisdn = "+46700000001";
        private int m_mncLength = 2;
        private string m_serviceCenter = "+46700000099";
        private string m_operatorProfileName = "Simulated Operator Internet";
        private string m_operatorApn = "internet.simulated";

        // SIM
        private string m_pin = "1234";
        private string m_puk = "12345678";
        private const int PIN_TRIES = 3;
        private const int PUK_TRIES = 10;
        private int m_pinTriesLeft = PIN_TRIES;
        private int m_pukTriesLeft = PUK_TRIES;
        private bool m_pinLockEnabled;
        private LockType m_lockType;

        // Radio and network: index 0 is the home network of the SIM (its IMSI prefix).
        private readonly NetworkData[] m_networks =
        {
            new NetworkData { networkCode = "24099", name = "Simulated Operator", availability = Availability.Home },
            new NetworkData { networkCode = "24001", name = "Partner Network", availability = Availability.Available },
            new NetworkData { networkCode = "24002", name = "Barred Network", availability = Availability.Forbidden }
        };
        private readonly int[] m_networkBars = { 4, 3, 2 };
        private const int HOME_NETWORK = 0;
        private const int NO_NETWORK = -1;
        private int m_network = NO_NETWORK;
        private int m_plmnSelectionMode;
        private int m_manualNetwork = HOME_NETWORK;
        private bool m_radioOn;
        private bool m_autoRadioOn = true;
        private bool m_sleepRadioOn;
        private RadioMode m_radioMode = RadioMode.RadioAutoPreferred3G;
        private readonly List<FrequencyBand> m_frequencyBands = new List<FrequencyBand>();

        // Profiles: id 0 is the system profile the core picks for the SIM's operator.
        private readonly List<Profile> m_profiles = new List<Profile>();
        private int m_nextProfileId = 1;
        private int m_currentProfileId = (int)SystemProfilesEnum.HPSettings;

        // Connection
        private ConnectionState m_connectionState = ConnectionState.Disconnected;
        private int m_connectionSession;
        private DateTime m_connectedAt;
        private bool m_autoConnect;
        private bool m_autoConnectAfterSleep;
        private string m_ipAddress = "10.64.12.34";
        private string m_dns1 = "10.64.0.1";
        private string m_dns2 = "10.64.0.2";
        private const ulong DOWNLOAD_RATE = 24000;
        private const ulong UPLOAD_RATE = 3000;
        private const string HISTORY_FILE_NAME = "history.dat";
        private const string PROFILES_FILE_NAME = "ConnectionProfiles.csv";

        // SMS and phone book
        private SMSMode m_smsMode = SMSMode.Device;
        private SMSConfig m_smsConfig;
        private readonly List<SMSContent> m_simSms = new List<SMSContent>();
        private const int SIM_SMS_SPACE = 20;
        private int m_nextDeliveryReference = 1;
        private int m_nextMessageReference;
        private readonly List<PhoneBookPost> m_phoneBook = new List<PhoneBookPost>();
        private const int PHONE_BOOK_SPACE = 100;
        private const int PHONE_BOOK_NAME_LENGTH = 18;

        // GPS
        private GpsSupport m_gpsSupport = new GpsSupport { standAlone = true, lto = true, supl = true, singleShot = true };
        private GpsState m_gpsState;
        private int m_gpsSession;
        private GpsSuplConfig m_gpsSuplConfig;
        private GpsAutoSensingConfig m_gpsAutoSensingConfig;

        public SimulatedModem()
        {
            m_smsConfig = defaultSmsConfig();
            m_gpsState.gpsStatus = GPSStatus.gpsStatusOff;
            m_gpsState.gpsMode = GPSMode.gpsModeOff;
            m_gpsSuplConfig = new GpsSuplConfig
            {
                allowNetworkInitiatedSupl = true,
                isAutomaticSuplConfigUsed = true,
                slpAddress = string.Empty,
                userName = string.Empty,
                password = string.Empty,
                apn = string.Empty,
                authenticationProtocols = "00001"
            };
            m_gpsAutoSensingConfig = new GpsAutoSensingConfig { gpsMode = GPSMode.gpsModeStandalone, fixInterrval = 1 };
            foreach (FrequencyBands band in new[] { FrequencyBands.WCDMA_I, FrequencyBands.WCDMA_II, FrequencyBands.WCDMA_V, FrequencyBands.WCDMA_VIII,
                FrequencyBands.GSM_850, FrequencyBands.EGSM_900, FrequencyBands.DCS_1800, FrequencyBands.PCS_1900 })
            {
                m_frequencyBands.Add(new FrequencyBand { type = band, isEnabled = true });
            }
            m_profiles.Add(new Profile
            {
                id = (int)SystemProfilesEnum.HPSettings,
                profileName = m_operatorProfileName,
                apn = m_operatorApn,
                name = string.Empty,
                password = string.Empty,
                authenticationProtocols = "00001",
                dns1 = string.Empty,
                dns2 = string.Empty,
                staticIP = string.Empty
            });
            writeConnectionProfiles();
            writeHistory(null, null);

            Thread eventThread = new Thread(eventLoop);
            eventThread.IsBackground = true;
            eventThread.Name = "SimulatedModem";
            eventThread.Start();
        }

        /// <summary>
        /// At the first Open the module powers up with what the SIM and the core kept: the SIM
        /// wants its PUK when the PIN tries are used up, else its PIN when the PIN lock is on; the
        /// radio takes the start-up state and registers as at any unlock.
        /// </summary>
        public int Open()
        {
            lock (m_lock)
            {
                if (!m_isPoweredUp)
                {
                    m_isPoweredUp = true;
                    readState();
                    m_lockType = m_pukTriesLeft == 0 ? LockType.Sim_Blocked : m_pinTriesLeft == 0 ? LockType.Puk1 : m_pinLockEnabled ? LockType.Pin1 : LockType.Unlocked;
                    m_radioOn = m_autoRadioOn;
                    updateRegistration();
                }
                m_isOpen = true;
                return ERROR_SUCCESS;
            }
        }

        public void Close()
        {
            m_isOpen = false;
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// Status of a getter: 1003 while the connection to the core is closed.
        /// </summary>
        private int status()
        {
            return m_isOpen ? ERROR_SUCCESS : ERROR_CORE_NOT_RUNNING;
        }

        /// <summary>
        /// Status of a call that needs the SIM unlocked.
        /// </summary>
        private int simStatus()
        {
            int error = status();
            if (error == ERROR_SUCCESS && m_lockType != LockType.Unlocked)
            {
                error = ERROR_SIM_NOT_READY;
            }
            return error;
        }

        #region State kept across starts

        /// <summary>
        /// Reads the state file: one "field=value" line per kept field, one per item of a list. A
        /// field the file does not name keeps its start value.
        /// </summary>
        private void readState()
        {
            string path = RegistryManager.WMCorePath + STATE_FILE_NAME;
            try
            {
                if (!File.Exists(path))
                {
                    return;
                }
                ILookup<string, string> lines = File.ReadAllLines(path).Select(l => l.Split(new[] { '=' }, 2)).Where(p => p.Length == 2).ToLookup(p => p[0], p => p[1]);
                foreach (FieldInfo field in m_keptFields.Where(f => lines.Contains(f.Name)))
                {
                    IList list = field.GetValue(this) as IList;
                    if (list == null)
                    {
                        field.SetValue(this, fromText(field.FieldType, lines[field.Name].Last()));
                        continue;
                    }
                    list.Clear();
                    foreach (string text in lines[field.Name])
                    {
                        list.Add(fromText(field.FieldType.GetGenericArguments()[0], text));
                    }
                }
            }
            catch (Exception ex)
            {
                SoldafenDbg.LogException(ex, Block.BLOCK_WM_CORE, "SimulatedModem.readState", "Could not read {0}", path);
            }
        }

        /// <summary>
        /// Writes the kept fields to the state file, at each change. Each program has its own
        /// modem on the file, read at its start: the last write wins.
        /// </summary>
        private void writeState()
        {
            string path = RegistryManager.WMCorePath + STATE_FILE_NAME;
            lock (m_lock)
            {
                try
                {
                    List<string> lines = new List<string>();
                    foreach (FieldInfo field in m_keptFields)
                    {
                        object value = field.GetValue(this);
                        lines.AddRange(((value as IList) ?? new[] { value }).Cast<object>().Select(item => field.Name + "=" + toText(item)));
                    }
                    File.WriteAllLines(path, lines.ToArray());
                }
                catch (Exception ex)
                {
                    SoldafenDbg.LogException(ex, Block.BLOCK_WM_CORE, "SimulatedModem.writeState", "Could not write {0}", path);
                }
            }
        }

        /// <summary>
        /// A value as one line of text: a simple value escaped, a record its public fields
        /// separated by tabs.
        /// </summary>
        private static string toText(object value)
        {
            if (value is IConvertible)
            {
                return Uri.EscapeDataString(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            return string.Join("\t", value.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Select(f => toText(f.GetValue(value) ?? string.Empty)));
        }

        private static object fromText(Type type, string text)
        {
            if (typeof(IConvertible).IsAssignableFrom(type))
            {
                text = Uri.UnescapeDataString(text);
                return type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            object record = Activator.CreateInstance(type);
            FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.Instance);
            string[] values = text.Split('\t');
            for (int i = 0; i < fields.Length && i < values.Length; i++)
            {
                fields[i].SetValue(record, fromText(fields[i].FieldType, values[i]));
            }
            return record;
        }

        #endregion

        #region Notifications

        public void StartNotify(EventType type)
        {
            lock (m_lock)
            {
                if (!m_startedNotifications.Contains(type))
                {
                    m_startedNotifications.Add(type);
                }
            }
        }

        public void StopNotify(EventType type)
        {
            lock (m_lock)
            {
                m_startedNotifications.Remove(type);
            }
        }

        private void addCallback(EventType type, Delegate handler)
        {
            if (handler == null)
            {
                return;
            }
            lock (m_lock)
            {
                List<Delegate> handlers;
                if (!m_callbacks.TryGetValue(type, out handlers))
                {
                    handlers = new List<Delegate>();
                    m_callbacks.Add(type, handlers);
                }
                if (!handlers.Contains(handler))
                {
                    handlers.Add(handler);
                }
            }
        }

        public void RegisterCallback(EventType type, CertificateUnknownEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, ConnectionStatisticsEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, ConnectionStatusEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, DeviceCommunicatingEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, DeviceInsertedEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, FacilityLockEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, GPSModeChangedEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, GPSStateChangedEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, GPSStatusEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, GPSSuplNotifyEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, GenericUpdaterEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, GpsSuplConfigUpdatedEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, ManuelPLMNSelectionAllowedChangedEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, NetworkStatusEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, PLMNSelectionModeEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, PLMNsIdentifiedEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, ProfileStatusChangedEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, ProvisioningDocumentRecivedEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, RadioEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, SATUpdatedNotificationEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, SIMLockStatusEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, SIMUnlockEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, SIMUnlockRetryEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, SMSMemoryFullEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, SMSRecivedClassZeroEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, SMSRecivedDeliveryReportEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, SMSRecivedEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, SMSSentEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, SignalStrengthEventhandler handler)
        {
            addCallback(type, handler);
        }

        public void RegisterCallback(EventType type, WirelessDisableStateChangedEventhandler handler)
        {
            addCallback(type, handler);
        }

        /// <summary>
        /// Runs the action on the event thread after the delay. Called with the lock held.
        /// </summary>
        private void after(int milliseconds, Action action)
        {
            m_pending.Add(new Pending { Due = DateTime.UtcNow.AddMilliseconds(milliseconds), Action = action });
            Monitor.PulseAll(m_lock);
        }

        /// <summary>
        /// Queues an event for delivery after the delay. Called with the lock held, so it is never
        /// delivered before the causing call has returned.
        /// </summary>
        private void raise(EventType type, EventArgs args, int milliseconds = EVENT_DELAY)
        {
            m_pending.Add(new Pending { Due = DateTime.UtcNow.AddMilliseconds(milliseconds), Type = type, Args = args });
            Monitor.PulseAll(m_lock);
        }

        private void eventLoop()
        {
            while (true)
            {
                Pending next;
                Delegate[] handlers = new Delegate[0];
                lock (m_lock)
                {
                    // Items due at the same time keep the order they were queued in.
                    next = m_pending.OrderBy(p => p.Due).FirstOrDefault();
                    TimeSpan wait = next == null ? TimeSpan.FromMilliseconds(-1) : next.Due - DateTime.UtcNow;
                    if (next == null || wait > TimeSpan.Zero)
                    {
                        Monitor.Wait(m_lock, wait);
                        continue;
                    }
                    m_pending.Remove(next);
                    if (next.Action != null)
                    {
                        next.Action();
                        continue;
                    }
                    List<Delegate> registered;
                    if (m_isOpen && m_startedNotifications.Contains(next.Type) && m_callbacks.TryGetValue(next.Type, out registered))
                    {
                        handlers = registered.ToArray();
                    }
                }
                foreach (Delegate handler in handlers)
                {
                    try
                    {
                        handler.DynamicInvoke(this, next.Args);
                    }
                    catch (Exception ex)
                    {
                        SoldafenDbg.LogException(ex.InnerException ?? ex, Block.BLOCK_WM_CORE, "SimulatedModem.eventLoop", "Handler of {0} failed", next.Type);
                    }
                }
            }
        }

        #endregion

        #region Device identity and state

        public Diagnosis GetDiagnosis(ref int error)
        {
            lock (m_lock)
            {
                error = status();
                return new Diagnosis { deviceState = m_isOpen ? DeviceState.Ready : DeviceState.Unknown };
            }
        }

        public string GetFirmwareVersion(ref int error)
        {
            error = status();
            return "1.0.0";
        }

        public string GetFirmwareBuildDate(ref int error)
        {
            error = status();
            return "2010-01-01";
        }

        public string GetFirmwareCustomization(ref int error)
        {
            error = status();
            return "Standard";
        }

        public string GetDriverVersion(ref int error)
        {
            error = status();
            return "1.0.0";
        }

        public string GetDeviceType(ref int error)
        {
            error = status();
            return "Simulated modem";
        }

        public string GetHardwareVersion(ref int error)
        {
            error = status();
            return "1.0";
        }

        public string GetIMEI(ref int error)
        {
            error = status();
            return m_imei;
        }

        public string GetIMSI(ref int error)
        {
            lock (m_lock)
            {
                error = simStatus();
                return error == ERROR_SUCCESS ? m_imsi : string.Empty;
            }
        }

        public string GetICCID(ref int error)
        {
            lock (m_lock)
            {
                error = simStatus();
                return error == ERROR_SUCCESS ? m_iccid : string.Empty;
            }
        }

        public string GetMSISDN(ref int error)
        {
            lock (m_lock)
            {
                error = simStatus();
                return error == ERROR_SUCCESS ? m_msisdn : string.Empty;
            }
        }

        public int GetMNCLength(ref int error)
        {
            lock (m_lock)
            {
                error = simStatus();
                return m_mncLength;
            }
        }

        public string GetErrorMessage(int errorCode, ref int error)
        {
            error = ERROR_SUCCESS;
            string text;
            return m_errorTexts.TryGetValue(errorCode, out text) ? text : "Error " + errorCode + ".";
        }

        #endregion

        #region Radio

        public bool GetRadioState(ref int error)
        {
            error = status();
            return m_radioOn;
        }

        /// <summary>
        /// Switches the radio; a new access technology while on changes the service.
        /// </summary>
        public void SetRadioState(bool on, RadioMode mode)
        {
            lock (m_lock)
            {
                bool isModeChanged = mode != m_radioMode;
                m_radioMode = mode;
                writeState();
                if (on != m_radioOn)
                {
                    m_radioOn = on;
                    raise(EventType.Radio, new RadioEventArgs { IsOn = on });
                    updateRegistration();
                }
                else if (isModeChanged && m_network != NO_NETWORK)
                {
                    raiseNetworkStatus();
                }
            }
        }

        public RadioMode GetRadioMode(ref int error)
        {
            error = status();
            return m_radioMode;
        }

        public bool GetAutoRadioState(ref int error)
        {
            error = status();
            return m_autoRadioOn;
        }

        public void SetAutoRadioState(bool on, RadioMode mode)
        {
            m_autoRadioOn = on;
            writeState();
        }

        public bool GetSleepRadioState(ref int error)
        {
            error = status();
            return m_sleepRadioOn;
        }

        public void SetSleepRadioState(bool on)
        {
            m_sleepRadioOn = on;
            writeState();
        }

        public WirelessDisableState GetWirelessDisableState(ref int error)
        {
            error = status();
            return WirelessDisableState.Enabled;
        }

        public List<FrequencyBand> GetFrequencyBands(ref int error)
        {
            lock (m_lock)
            {
                error = status();
                return new List<FrequencyBand>(m_frequencyBands);
            }
        }

        /// <summary>
        /// Takes the enabled flags of supported bands; at least one band must stay enabled.
        /// </summary>
        public int SetFrequencyBands(List<FrequencyBand> bands)
        {
            lock (m_lock)
            {
                if (!m_isOpen)
                {
                    return ERROR_CORE_NOT_RUNNING;
                }
                if (bands == null || !bands.Any(b => b.isEnabled) || bands.Any(b => !m_frequencyBands.Any(s => s.type == b.type)))
                {
                    return ERROR_INVALID_PARAMETER;
                }
                for (int i = 0; i < m_frequencyBands.Count; i++)
                {
                    FrequencyBands type = m_frequencyBands[i].type;
                    m_frequencyBands[i] = new FrequencyBand { type = type, isEnabled = bands.Any(b => b.type == type && b.isEnabled) };
                }
                writeState();
                return ERROR_SUCCESS;
            }
        }

        #endregion

        #region Network

        /// <summary>
        /// Registers on the selected network (the home network in automatic mode) while the radio
        /// is on and the SIM unlocked, otherwise drops the registration and any connection.
        /// Called with the lock held.
        /// </summary>
        private void updateRegistration()
        {
            int network = NO_NETWORK;
            if (m_radioOn && m_lockType == LockType.Unlocked)
            {
                network = m_plmnSelectionMode == 0 ? HOME_NETWORK : m_manualNetwork;
            }
            if (network == m_network)
            {
                return;
            }
            if (m_connectionState != ConnectionState.Disconnected)
            {
                endConnection();
            }
            m_network = network;
            raiseNetworkStatus();
            if (network != NO_NETWORK)
            {
                raise(EventType.SignalStrength, new SignalStrengthEventArgs { Bars = m_networkBars[network] });
                if (m_autoConnect)
                {
                    startConnection();
                }
            }
        }

        private NetworkStatus networkStatus()
        {
            NetworkStatus status = new NetworkStatus { registration = RegistrationType.NotRegistered, service = ServiceType.NoService, networkCode = string.Empty, OperatorName = string.Empty };
            if (m_network != NO_NETWORK)
            {
                status.hasService = true;
                status.registration = m_network == HOME_NETWORK ? RegistrationType.DeviceRegisterHome : RegistrationType.Roaming;
                status.service = m_radioMode == RadioMode.Radio2GOnly ? ServiceType.DeviceServiceEdge : ServiceType.DeviceServiceHspa;
                status.networkCode = m_networks[m_network].networkCode;
                status.OperatorName = m_networks[m_network].name;
            }
            return status;
        }

        private void raiseNetworkStatus()
        {
            NetworkStatus status = networkStatus();
            raise(EventType.NetworkStatus, new NetworkStatusEventArgs
            {
                HasService = status.hasService,
                Registration = status.registration,
                Service = status.service,
                NetworkCode = status.networkCode,
                OperatorName = status.OperatorName
            });
        }

        public NetworkStatus GetNetworkStatus(ref int error)
        {
            lock (m_lock)
            {
                error = status();
                return networkStatus();
            }
        }

        public string GetOperatorDisplayString(ref int error)
        {
            lock (m_lock)
            {
                error = status();
                if (error == ERROR_SUCCESS && m_network == NO_NETWORK)
                {
                    error = ERROR_NO_SERVICE;
                }
                return error == ERROR_SUCCESS ? m_networks[m_network].name : string.Empty;
            }
        }

        public int GetRssiBar(ref int error)
        {
            lock (m_lock)
            {
                error = status();
                return m_network == NO_NETWORK ? 0 : m_networkBars[m_network];
            }
        }

        /// <summary>
        /// Starts a network scan; the networks come with PLMNsIdentified. The scan needs the radio.
        /// </summary>
        public int GetPLMNSelection()
        {
            lock (m_lock)
            {
                int error = status();
                if (error == ERROR_SUCCESS && !m_radioOn)
                {
                    error = ERROR_NO_SERVICE;
                }
                if (error == ERROR_SUCCESS)
                {
                    int rat = m_radioMode == RadioMode.Radio2GOnly ? 0 : 2;
                    List<NetworkData> networks = m_networks.Select(n => new NetworkData { networkCode = n.networkCode, name = n.name, availability = n.availability, rat = rat }).ToList();
                    raise(EventType.PLMNsIdentified, new PLMNsIdentifiedEventArgs { Networks = networks }, NETWORK_SCAN_TIME);
                }
                return error;
            }
        }

        public int GetPLMNSelectionMode(ref int error)
        {
            error = status();
            return m_plmnSelectionMode;
        }

        /// <summary>
        /// Mode 0 selects automatically (the home network), mode 1 the given network; a forbidden
        /// or unknown network is refused.
        /// </summary>
        public int SetPLMNSelectionMode(int mode, PLMNData plmn)
        {
            lock (m_lock)
            {
                int error = status();
                int network = Array.FindIndex(m_networks, n => n.networkCode == plmn.networkCode);
                if (error == ERROR_SUCCESS && mode != 0)
                {
                    if (network == NO_NETWORK || mode != 1)
                    {
                        error = ERROR_INVALID_PARAMETER;
                    }
                    else if (m_networks[network].availability == Availability.Forbidden)
                    {
                        error = ERROR_NETWORK_NOT_ALLOWED;
                    }
                    else if (!m_radioOn)
                    {
                        error = ERROR_NO_SERVICE;
                    }
                }
                if (error != ERROR_SUCCESS)
                {
                    return error;
                }
                m_plmnSelectionMode = mode;
                if (mode == 1)
                {
                    m_manualNetwork = network;
                }
                writeState();
                raise(EventType.PLMNSelectionMode, new PLMNSelectionModeEventArgs { SelectionMode = mode });
                updateRegistration();
                return ERROR_SUCCESS;
            }
        }

        public bool GetIsManualPLMNSelectionModeAllowed(ref int error)
        {
            error = status();
            return true;
        }

        #endregion

        #region Connection

        public int Connect(ConnectionType type)
        {
            lock (m_lock)
            {
                int error = simStatus();
                if (error == ERROR_SUCCESS)
                {
                    error = startConnection();
                }
                return error;
            }
        }

        /// <summary>
        /// Attaches with the current profile and is connected a moment later. Called with the lock
        /// held.
        /// </summary>
        private int startConnection()
        {
            if (m_network == NO_NETWORK)
            {
                return ERROR_NO_SERVICE;
            }
            if (m_connectionState != ConnectionState.Disconnected)
            {
                return ERROR_CONNECTION_ONGOING;
            }
            int session = ++m_connectionSession;
            m_connectionState = ConnectionState.ConnectAuth;
            raise(EventType.ConnectionStatus, new ConnectionStatusEventArgs { State = m_connectionState, IPAddress = string.Empty });
            after(CONNECT_TIME, () =>
            {
                if (session == m_connectionSession)
                {
                    m_connectionState = ConnectionState.Connected;
                    m_connectedAt = DateTime.Now;
                    raise(EventType.ConnectionStatus, new ConnectionStatusEventArgs { State = m_connectionState, IPAddress = m_ipAddress });
                    after(DATA_COUNTERS_INTERVAL, () => countData(session));
                }
            });
            return ERROR_SUCCESS;
        }

        /// <summary>
        /// Reports the session's data counters every second while connected.
        /// </summary>
        private void countData(int session)
        {
            if (session == m_connectionSession && m_connectionState == ConnectionState.Connected)
            {
                raise(EventType.DataCounters, sessionCounters());
                after(DATA_COUNTERS_INTERVAL, () => countData(session));
            }
        }

        /// <summary>
        /// Counters of the current session: the simulated traffic runs at a steady rate.
        /// </summary>
        private ConnectionStatisticsEventArgs sessionCounters()
        {
            ulong milliseconds = (ulong)(DateTime.Now - m_connectedAt).TotalMilliseconds;
            return new ConnectionStatisticsEventArgs
            {
                Milliseconds = milliseconds,
                RxBytes = DOWNLOAD_RATE * milliseconds / 1000,
                TxBytes = UPLOAD_RATE * milliseconds / 1000,
                RxRate = DOWNLOAD_RATE,
                TxRate = UPLOAD_RATE
            };
        }

        /// <summary>
        /// Ends the connection; a session that was connected goes to the history file. Called with
        /// the lock held.
        /// </summary>
        private void endConnection()
        {
            if (m_connectionState == ConnectionState.Connected)
            {
                ConnectionStatisticsEventArgs counters = sessionCounters();
                writeHistory(null, string.Format("{0};{1};{2};{3}", secondsSince1970(m_connectedAt), counters.Milliseconds, counters.TxBytes, counters.RxBytes));
            }
            m_connectionSession++;
            m_connectionState = ConnectionState.Disconnected;
            raise(EventType.ConnectionStatus, new ConnectionStatusEventArgs { State = m_connectionState, IPAddress = string.Empty });
        }

        public int Disconnect()
        {
            lock (m_lock)
            {
                int error = status();
                if (error == ERROR_SUCCESS && m_connectionState == ConnectionState.Disconnected)
                {
                    error = ERROR_NOT_CONNECTED;
                }
                if (error == ERROR_SUCCESS)
                {
                    endConnection();
                }
                return error;
            }
        }

        public ConnectionState GetConnectionState(ref int error)
        {
            error = status();
            return m_connectionState;
        }

        public bool GetAutoConnect(ref int error)
        {
            error = status();
            return m_autoConnect;
        }

        public void SetAutoConnect(bool on)
        {
            m_autoConnect = on;
            writeState();
        }

        public bool GetAutoconnectAfterSleep(ref int error)
        {
            error = status();
            return m_autoConnectAfterSleep;
        }

        public void SetAutoconnectAfterSleep(bool on)
        {
            m_autoConnectAfterSleep = on;
            writeState();
        }

        public string GetIPAddress(ref int error)
        {
            lock (m_lock)
            {
                error = status();
                return m_connectionState == ConnectionState.Connected ? m_ipAddress : string.Empty;
            }
        }

        public int GetDNSAddress(ref string dns1, ref string dns2)
        {
            lock (m_lock)
            {
                bool isConnected = m_connectionState == ConnectionState.Connected;
                dns1 = isConnected ? m_dns1 : string.Empty;
                dns2 = isConnected ? m_dns2 : string.Empty;
                return status();
            }
        }

        /// <summary>
        /// Starts the accumulated statistics anew: the first line of the history file is the reset
        /// time.
        /// </summary>
        public void ResetAccumulativeStatistics(ref int error)
        {
            lock (m_lock)
            {
                error = status();
                if (error == ERROR_SUCCESS)
                {
                    writeHistory(secondsSince1970(DateTime.Now).ToString(), null);
                }
            }
        }

        /// <summary>
        /// Seconds from 1970-01-01 to the local time, the scale of the history file.
        /// </summary>
        private static ulong secondsSince1970(DateTime time)
        {
            return (ulong)(time - new DateTime(1970, 1, 1)).TotalSeconds;
        }

        /// <summary>
        /// The history file: the reset time on the first line, then one
        /// "start;milliseconds;upload;download" line per connection. Makes the file when it is
        /// missing, replaces the first line when a reset time is given, appends the record when one
        /// is given.
        /// </summary>
        private static void writeHistory(string resetTime, string record)
        {
            string path = RegistryManager.WMCorePath + HISTORY_FILE_NAME;
            try
            {
                List<string> lines = File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();
                if (lines.Count > 0 && resetTime == null && record == null)
                {
                    return;
                }
                if (lines.Count == 0)
                {
                    lines.Add(secondsSince1970(DateTime.Now).ToString());
                }
                if (resetTime != null)
                {
                    lines[0] = resetTime;
                }
                if (record != null)
                {
                    lines.Add(record);
                }
                File.WriteAllLines(path, lines.ToArray());
            }
            catch (Exception ex)
            {
                SoldafenDbg.LogException(ex, Block.BLOCK_WM_CORE, "SimulatedModem.writeHistory", "Could not write {0}", path);
            }
        }

        #endregion

        #region Profiles

        /// <summary>
        /// The operator profiles the core ships; the readers pick the rows of the SIM's MCC and MNC.
        /// An existing file is kept.
        /// </summary>
        private void writeConnectionProfiles()
        {
            string path = RegistryManager.WMCorePath + PROFILES_FILE_NAME;
            try
            {
                if (!File.Exists(path))
                {
                    File.WriteAllLines(path, new[]
                    {
                        "; MCC,three digit MNC (T/F),MNCs,profile name,APN,user name,password,DNS,auto load,APN2,DNS2,authentication",
                        string.Join(",", m_imsi.Substring(0, 3), m_mncLength == 3 ? "T" : "F", m_imsi.Substring(3, m_mncLength),
                            m_operatorProfileName, m_operatorApn, "", "", "", "1", "", "", "none")
                    });
                }
            }
            catch (Exception ex)
            {
                SoldafenDbg.LogException(ex, Block.BLOCK_WM_CORE, "SimulatedModem.writeConnectionProfiles", "Could not write {0}", path);
            }
        }

        public CurrentProfile GetCurrentProfile(ref int error)
        {
            lock (m_lock)
            {
                error = status();
                int index = m_profiles.FindIndex(p => p.id == m_currentProfileId);
                if (error == ERROR_SUCCESS && index < 0)
                {
                    error = ERROR_PROFILE_NOT_DEFINED;
                }
                return error == ERROR_SUCCESS
                    ? new CurrentProfile { id = m_currentProfileId, profileName = m_profiles[index].profileName, apn = m_profiles[index].apn }
                    : new CurrentProfile { id = (int)SystemProfilesEnum.NoProfileSelected, profileName = string.Empty, apn = string.Empty };
            }
        }

        /// <summary>
        /// Id 0 lets the core use its profile for the SIM's operator; any other id is the user's
        /// choice.
        /// </summary>
        public int SetCurrentProfile(int id)
        {
            lock (m_lock)
            {
                int index = m_profiles.FindIndex(p => p.id == id);
                int error = status();
                if (error == ERROR_SUCCESS && index < 0)
                {
                    error = ERROR_PROFILE_NOT_DEFINED;
                }
                if (error == ERROR_SUCCESS)
                {
                    m_currentProfileId = id;
                    writeState();
                    raise(EventType.ProfileStatusChanged, new ProfileStatusChangedEventArgs
                    {
                        ProfileStatus = id == (int)SystemProfilesEnum.HPSettings ? ProfileStatus.ModuleProfile : ProfileStatus.ProfileFromUserChoice,
                        Profiles = new List<Profile> { m_profiles[index] }
                    });
                }
                return error;
            }
        }

        public ArrayList GetProfileList(ref int error)
        {
            lock (m_lock)
            {
                error = status();
                return new ArrayList(m_profiles);
            }
        }

        /// <summary>
        /// Stores the profile under a new id and returns the id.
        /// </summary>
        public int AddProfile(Profile profile, ref int error)
        {
            lock (m_lock)
            {
                error = status();
                if (error != ERROR_SUCCESS)
                {
                    return -1;
                }
                profile.id = m_nextProfileId++;
                m_profiles.Add(profile);
                writeState();
                return profile.id;
            }
        }

        public int ModifyProfile(Profile profile)
        {
            lock (m_lock)
            {
                int index = m_profiles.FindIndex(p => p.id == profile.id);
                int error = status();
                if (error == ERROR_SUCCESS && (index < 0 || profile.id == (int)SystemProfilesEnum.HPSettings))
                {
                    error = ERROR_PROFILE_NOT_DEFINED;
                }
                if (error == ERROR_SUCCESS)
                {
                    m_profiles[index] = profile;
                    writeState();
                }
                return error;
            }
        }

        /// <summary>
        /// Removes a user profile; the system profile and the current profile stay.
        /// </summary>
        public int DeleteProfile(int id)
        {
            lock (m_lock)
            {
                int error = status();
                if (error == ERROR_SUCCESS && (id == (int)SystemProfilesEnum.HPSettings || !m_profiles.Any(p => p.id == id)))
                {
                    error = ERROR_PROFILE_NOT_DEFINED;
                }
                else if (error == ERROR_SUCCESS && id == m_currentProfileId)
                {
                    error = ERROR_INVALID_PARAMETER;
                }
                if (error == ERROR_SUCCESS)
                {
                    m_profiles.RemoveAll(p => p.id == id);
                    writeState();
                }
                return error;
            }
        }

        #endregion

        #region SIM

        public LockType GetSIMLockState(ref int error)
        {
            error = status();
            return m_lockType;
        }

        public SimlockFacilityState GetSIMLock(SimUnlockType type, ref int error)
        {
            lock (m_lock)
            {
                error = simStatus();
                return m_pinLockEnabled && type == SimUnlockType.ePinOneLock ? SimlockFacilityState.FacilityActive : SimlockFacilityState.FacilityNotActive;
            }
        }

        /// <summary>
        /// Checks the PIN of an unlocked SIM. A wrong PIN costs a try; after the last try the SIM
        /// wants its PUK. Called with the lock held.
        /// </summary>
        private int checkPin(string pin)
        {
            int error = simStatus();
            if (error != ERROR_SUCCESS)
            {
                return error;
            }
            if (pin == m_pin)
            {
                m_pinTriesLeft = PIN_TRIES;
                return ERROR_SUCCESS;
            }
            return wrongCode();
        }

        /// <summary>
        /// Counts a wrong PIN, or a wrong PUK while the SIM wants its PUK, and locks further when
        /// the tries are used up: PIN to PUK, PUK to blocked. Called with the lock held.
        /// </summary>
        private int wrongCode()
        {
            bool isPuk = m_lockType == LockType.Puk1;
            int triesLeft = isPuk ? --m_pukTriesLeft : --m_pinTriesLeft;
            if (triesLeft > 0)
            {
                return ERROR_PASSWORD_WRONG;
            }
            setLockType(isPuk ? LockType.Sim_Blocked : LockType.Puk1);
            return ERROR_PASSWORD_BLOCKED;
        }

        private void setLockType(LockType lockType)
        {
            m_lockType = lockType;
            raise(EventType.SIMLockStatus, new SIMLockStatusEventArgs { Lock = lockType });
            updateRegistration();
        }

        /// <summary>
        /// Turns the PIN lock on or off; the outcome comes with FacilityLock.
        /// </summary>
        public int SetSIMLock(SimUnlockType type, bool enable, string pin)
        {
            lock (m_lock)
            {
                int error = type == SimUnlockType.ePinOneLock ? checkPin(pin) : ERROR_NOT_SUPPORTED;
                if (error == ERROR_SUCCESS)
                {
                    m_pinLockEnabled = enable;
                }
                raiseFacilityLock(error);
                return error;
            }
        }

        /// <summary>
        /// Changes the PIN (4 to 8 digits); the outcome comes with FacilityLock.
        /// </summary>
        public int SetSIMPassword(string oldPin, string newPin)
        {
            lock (m_lock)
            {
                int error = newPin != null && Regex.IsMatch(newPin, "^[0-9]{4,8}$") ? checkPin(oldPin) : ERROR_INVALID_PARAMETER;
                if (error == ERROR_SUCCESS)
                {
                    m_pin = newPin;
                }
                raiseFacilityLock(error);
                return error;
            }
        }

        private void raiseFacilityLock(int error)
        {
            writeState();
            raise(EventType.FacidilityLock, new FacilityLockEventArgs { ErrorCode = error, SIMLockEnabled = m_pinLockEnabled, PinAttemptsLeft = m_pinTriesLeft });
        }

        /// <summary>
        /// Unlocks the SIM. With ePukOneLock the code is the new PIN and newCode the PUK; otherwise
        /// the code is the PIN. Wrong codes are reported with SIMUnlockRetry.
        /// </summary>
        public int SIMVerify(SimUnlockType type, string code, string newCode)
        {
            lock (m_lock)
            {
                int error = status();
                bool isPuk = type == SimUnlockType.ePukOneLock;
                if (error == ERROR_SUCCESS && (m_lockType != (isPuk ? LockType.Puk1 : LockType.Pin1) || (!isPuk && type != SimUnlockType.ePinOneLock)))
                {
                    error = ERROR_INVALID_PARAMETER;
                }
                if (error != ERROR_SUCCESS)
                {
                    return error;
                }
                if ((isPuk ? newCode : code) != (isPuk ? m_puk : m_pin))
                {
                    error = wrongCode();
                    raise(EventType.SIMUnlockRetry, new SIMUnlockRetryEventArgs { ErrorCode = error, Pin1Attempts = m_pinTriesLeft, PUK1Attempts = m_pukTriesLeft });
                    writeState();
                    return error;
                }
                if (isPuk)
                {
                    m_pin = code;
                    m_pukTriesLeft = PUK_TRIES;
                }
                m_pinTriesLeft = PIN_TRIES;
                writeState();
                raise(EventType.SIMUnlock, new SIMUnlockEventArgs { Success = true });
                setLockType(LockType.Unlocked);
                return ERROR_SUCCESS;
            }
        }

        #endregion

        #region SMS and phone book

        public int SetSMSMode(SMSMode mode)
        {
            lock (m_lock)
            {
                m_smsMode = mode;
                return status();
            }
        }

        private SMSConfig defaultSmsConfig()
        {
            return new SMSConfig { serviceCenter = m_serviceCenter, validityPeriod = SMSValidityPeriod.One_week, connectionType = SMSConnectionType.CircuitSwitchedAuto };
        }

        public SMSConfig GetSMSConfig(ref int error)
        {
            lock (m_lock)
            {
                error = simStatus();
                return m_smsConfig;
            }
        }

        public void SetSMSConfig(SMSConfig config)
        {
            m_smsConfig = config;
        }

        /// <summary>
        /// The SIM's default configuration, with the service centre number stored on the SIM.
        /// </summary>
        public SMSConfig SetSMSDefaultConfig(out int error)
        {
            lock (m_lock)
            {
                error = simStatus();
                return defaultSmsConfig();
            }
        }

        private SMSStorageStatus smsStorageStatus()
        {
            return new SMSStorageStatus { nbrOfSMSOnSIM = m_simSms.Count, spaceOnSIM = SIM_SMS_SPACE, simFull = m_simSms.Count >= SIM_SMS_SPACE };
        }

        public SMSStorageStatus GetSMSStorageStatus(ref int error)
        {
            lock (m_lock)
            {
                error = simStatus();
                return smsStorageStatus();
            }
        }

        public List<SMSContent> GetSMSList(ref int error)
        {
            lock (m_lock)
            {
                error = simStatus();
                return new List<SMSContent>(m_simSms);
            }
        }

        /// <summary>
        /// Sends the message and returns its delivery reference; SMSSent follows with the outcome
        /// and the message reference, and a delivery report when asked for. A message to the
        /// modem's own number comes back as a received message.
        /// </summary>
        public int SendSMS(SMSContent sms, ref int error)
        {
            lock (m_lock)
            {
                error = status();
                int deliveryReference = m_nextDeliveryReference++;
                int messageReference = m_nextMessageReference;
                m_nextMessageReference = (m_nextMessageReference + 1) % 256;
                writeState();
                string number = (sms.phoneNumber ?? string.Empty).Replace(" ", "");
                int sendError = ERROR_SUCCESS;
                if (error != ERROR_SUCCESS || m_network == NO_NETWORK)
                {
                    sendError = ERROR_SMS_NO_SERVICE;
                }
                else if (!Regex.IsMatch(number, @"^\+?[0-9]+$"))
                {
                    sendError = ERROR_SMS_NUMBER_NOT_ALLOWED;
                }
                raise(EventType.SMSSent, new SMSSentEventArgs { DeliveryReference = deliveryReference, ErrorCode = sendError, MessageReference = messageReference }, SMS_SENT_DELAY);
                if (sendError == ERROR_SUCCESS && sms.deliveryReport)
                {
                    raise(EventType.SMSReceivedDeliveryReport, new SMSRecivedDeliveryReportEventArgs { MessageReference = messageReference, TimeStamp = DateTime.Now.AddSeconds(1) }, SMS_SENT_DELAY + SMS_DELIVERY_DELAY);
                }
                if (sendError == ERROR_SUCCESS && isOwnNumber(number))
                {
                    string text = sms.text;
                    after(SMS_SENT_DELAY + SMS_DELIVERY_DELAY, () => receiveSms(text, m_msisdn));
                }
                return deliveryReference;
            }
        }

        /// <summary>
        /// True when the number is the modem's own number in national or international form.
        /// </summary>
        private bool isOwnNumber(string number)
        {
            string own = m_msisdn.TrimStart('+');
            string digits = number.TrimStart('+').TrimStart('0');
            return digits.Length >= 7 && (own.EndsWith(digits) || digits.EndsWith(own));
        }

        /// <summary>
        /// An incoming message lands in a free SIM slot; unless the module keeps its messages
        /// (ReceiveToModule) it is passed on with SMSRecived. A full SIM refuses it. Called with the
        /// lock held.
        /// </summary>
        private void receiveSms(string text, string sender)
        {
            if (m_simSms.Count >= SIM_SMS_SPACE)
            {
                raise(EventType.SMSMemoryFull, new SMSMemoryFullEventArgs { StorageStatus = smsStorageStatus() });
                return;
            }
            SMSContent sms = new SMSContent
            {
                text = text,
                phoneNumber = sender,
                dateTime = DateTime.Now,
                index = firstFreeIndex(m_simSms.Select(s => s.index)),
                smsStatus = SMSStatus.SOLDAFEN_SMS_STATUS_RECEIVED_UNREAD,
                validityPeriod = m_smsConfig.validityPeriod
            };
            m_simSms.Add(sms);
            writeState();
            if (m_smsMode != SMSMode.ReceiveToModule)
            {
                raise(EventType.SMSRecived, new SMSRecivedEventArgs { SMS = sms });
            }
        }

        /// <summary>
        /// Keeps a copy of the message on the SIM and returns its slot.
        /// </summary>
        public int SaveSMS(SMSContent sms, ref int error)
        {
            lock (m_lock)
            {
                error = simStatus();
                if (error == ERROR_SUCCESS && m_simSms.Count >= SIM_SMS_SPACE)
                {
                    error = ERROR_SIM_MEMORY_FULL;
                }
                if (error != ERROR_SUCCESS)
                {
                    return 0;
                }
                sms.index = firstFreeIndex(m_simSms.Select(s => s.index));
                sms.isOnSIM = true;
                m_simSms.Add(sms);
                writeState();
                return sms.index;
            }
        }

        public void DeleteSMS(int index, ref int error)
        {
            lock (m_lock)
            {
                error = simStatus();
                if (error == ERROR_SUCCESS && m_simSms.RemoveAll(s => s.index == index) == 0)
                {
                    error = ERROR_INVALID_PARAMETER;
                }
                writeState();
            }
        }

        public List<PhoneBookPost> GetPhoneBook(ref int error)
        {
            lock (m_lock)
            {
                error = simStatus();
                return m_phoneBook.OrderBy(p => p.index).ToList();
            }
        }

        public PhoneBookStorageStatus GetPhoneBookStorageStatus(ref int error)
        {
            lock (m_lock)
            {
                error = simStatus();
                return new PhoneBookStorageStatus { nbrOfPostsOnSIM = m_phoneBook.Count, spaceOnSIM = PHONE_BOOK_SPACE };
            }
        }

        /// <summary>
        /// Writes the entry to its slot (1 to the SIM's space); a longer name is cut to the SIM's
        /// name length.
        /// </summary>
        public int SavePostToPhoneBook(PhoneBookPost post)
        {
            lock (m_lock)
            {
                int error = simStatus();
                if (error == ERROR_SUCCESS && (post.index < 1 || post.index > PHONE_BOOK_SPACE))
                {
                    error = ERROR_INVALID_PARAMETER;
                }
                if (error == ERROR_SUCCESS)
                {
                    if (post.name != null && post.name.Length > PHONE_BOOK_NAME_LENGTH)
                    {
                        post.name = post.name.Substring(0, PHONE_BOOK_NAME_LENGTH);
                    }
                    m_phoneBook.RemoveAll(p => p.index == post.index);
                    m_phoneBook.Add(post);
                    writeState();
                }
                return error;
            }
        }

        public void DeletePostInPhoneBook(PhoneBookPost post)
        {
            lock (m_lock)
            {
                if (simStatus() == ERROR_SUCCESS)
                {
                    m_phoneBook.RemoveAll(p => p.index == post.index);
                    writeState();
                }
            }
        }

        /// <summary>
        /// SIM storage indexes start at 1.
        /// </summary>
        private static int firstFreeIndex(IEnumerable<int> usedIndexes)
        {
            int index = 1;
            while (usedIndexes.Contains(index))
            {
                index++;
            }
            return index;
        }

        #endregion

        #region GPS

        private bool isGpsModeSupported(GPSMode mode)
        {
            return (mode == GPSMode.gpsModeStandalone && m_gpsSupport.standAlone)
                || (mode == GPSMode.gpsModeAssistedSmartAlpha && m_gpsSupport.supl)
                || (mode == GPSMode.gpsModeAssistedLtoNetwork && m_gpsSupport.lto);
        }

        /// <summary>
        /// Assistance status of a mode: SUPL needs SUPL enabled with a server (or its automatic
        /// configuration), LTO downloads its data over the data connection.
        /// </summary>
        private GPSAgpsStatus agpsStatus(GPSMode mode)
        {
            if (mode == GPSMode.gpsModeAssistedSmartAlpha &&
                (!m_gpsSuplConfig.enableSupl || (!m_gpsSuplConfig.isAutomaticSuplConfigUsed && string.IsNullOrEmpty(m_gpsSuplConfig.slpAddress))))
            {
                return GPSAgpsStatus.agpsSuplConnectionFailure;
            }
            if (mode == GPSMode.gpsModeAssistedLtoNetwork && m_connectionState != ConnectionState.Connected)
            {
                return GPSAgpsStatus.agpsLtoInternetFailure;
            }
            return GPSAgpsStatus.agpsStatusReady;
        }

        private void setGpsStatus(GPSStatus status)
        {
            m_gpsState.gpsStatus = status;
            raise(EventType.GPSStatus, new GPSStatusEventArgs { Status = status });
            raise(EventType.GPSStateChanged, new GPSStateChangedEventArgs { State = m_gpsState });
        }

        /// <summary>
        /// Turns the GPS on in the mode: it turns on, searches and gets a fix a few seconds later.
        /// </summary>
        public int EnableGPS(GPSMode mode, int fixInterval)
        {
            lock (m_lock)
            {
                int error = status();
                if (error == ERROR_SUCCESS && (!isGpsModeSupported(mode) || (fixInterval == 0 && !m_gpsSupport.singleShot)))
                {
                    error = ERROR_NOT_SUPPORTED;
                }
                if (error != ERROR_SUCCESS)
                {
                    return error;
                }
                int session = ++m_gpsSession;
                m_gpsState.gpsMode = mode;
                m_gpsState.fixInterval = fixInterval;
                m_gpsState.gpsAgpsStatus = agpsStatus(mode);
                setGpsStatus(GPSStatus.gpsStatusTurningOn);
                after(GPS_START_TIME, () =>
                {
                    if (session == m_gpsSession)
                    {
                        setGpsStatus(GPSStatus.gpsStatusIdle);
                    }
                });
                after(GPS_FIX_TIME, () =>
                {
                    if (session == m_gpsSession)
                    {
                        setGpsStatus(GPSStatus.gpsStatusLocked);
                    }
                });
                return ERROR_SUCCESS;
            }
        }

        public int DisableGPS()
        {
            lock (m_lock)
            {
                int error = status();
                if (error == ERROR_SUCCESS)
                {
                    m_gpsSession++;
                    m_gpsState.gpsMode = GPSMode.gpsModeOff;
                    m_gpsState.gpsAgpsStatus = GPSAgpsStatus.agpsStatusReady;
                    setGpsStatus(GPSStatus.gpsStatusOff);
                }
                return error;
            }
        }

        public GpsSupport GetGpsSupport(ref int error)
        {
            error = status();
            return m_gpsSupport;
        }

        public GpsState GetGpsState(ref int error)
        {
            lock (m_lock)
            {
                error = status();
                return m_gpsState;
            }
        }

        /// <summary>
        /// No serial port stands behind the stand-in: 0 is no port.
        /// </summary>
        public int GetGPSPort(ref int error)
        {
            error = status();
            return 0;
        }

        public GpsSuplConfig GetGpsSuplConfig(ref int error)
        {
            lock (m_lock)
            {
                error = status();
                return m_gpsSuplConfig;
            }
        }

        /// <summary>
        /// Stores the SUPL configuration; strings are kept non-null.
        /// </summary>
        public int SetGpsSuplConfig(GpsSuplConfig config)
        {
            lock (m_lock)
            {
                int error = status();
                if (error == ERROR_SUCCESS)
                {
                    config.slpAddress = config.slpAddress ?? string.Empty;
                    config.userName = config.userName ?? string.Empty;
                    config.password = config.password ?? string.Empty;
                    config.apn = config.apn ?? string.Empty;
                    config.authenticationProtocols = config.authenticationProtocols ?? "00001";
                    m_gpsSuplConfig = config;
                    writeState();
                }
                return error;
            }
        }

        public GpsAutoSensingConfig GetGpsAutoSensingConfig(out int error)
        {
            lock (m_lock)
            {
                error = status();
                return m_gpsAutoSensingConfig;
            }
        }

        /// <summary>
        /// Stores the auto-sensing configuration: the mode and fix interval the module takes when
        /// it starts the GPS by itself. A running GPS keeps its mode.
        /// </summary>
        public void SetGpsAutoSensingConfig(GpsAutoSensingConfig config)
        {
            lock (m_lock)
            {
                m_gpsAutoSensingConfig = config;
                writeState();
            }
        }

        public void VerifySuplNotification(int reference, bool accepted)
        {
            SoldafenDbg.Logg(Severity.INFO, Block.BLOCK_WM_CORE, "SimulatedModem.VerifySuplNotification", "SUPL request {0} answered: {1}", reference, accepted);
        }

        public void VerifyUnknownCertificate(int reference, bool accepted)
        {
            SoldafenDbg.Logg(Severity.INFO, Block.BLOCK_WM_CORE, "SimulatedModem.VerifyUnknownCertificate", "Certificate {0} answered: {1}", reference, accepted);
        }

        public void VerifyProvisioningDocument(int messageId, bool accepted, string pin)
        {
            SoldafenDbg.Logg(Severity.INFO, Block.BLOCK_WM_CORE, "SimulatedModem.VerifyProvisioningDocument", "Provisioning document {0} answered: {1}", messageId, accepted);
        }

        #endregion
    }
}
