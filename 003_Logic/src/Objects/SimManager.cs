using Calvalin.SOLDAFEN;
using Calvalin.SOLDAFEN.Debug;
using Logic.Customization;
using Logic.Enums;
using Logic.Lang;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Media;


namespace Logic.Objects
{
	/// <summary>
	/// Turns the modem's SIM lock state into bindable texts, sizes and tab index, and forwards
	/// unlock, PIN change and PIN lock requests to the core device.
	/// </summary>
	public class SimManager : WMObject
	{
		/// <summary>
		/// Stays null until Initialize runs, so ChangePinCode, ToggelSimLockEnable, UnlockSim and
		/// getErrorText need Initialize to have been called first.
		/// </summary>
		private IDevice m_wmCore;
		private WMMessage m_message;
		private bool m_shouldViewChangePinDialog;
		private LockType m_lockType;
		private ImageSource m_statusImage;
		private Icon m_statusIcon;
		private string m_errorText;
		private bool m_simLockEnabled;
		private bool m_guiSimLockEnabled;
		private SimLockStatus m_simLockStatus;
		private string m_changeLockErrorText;
		private int m_pinAttemptsLeft;

		public LockType LockType
		{
			get
			{
				return m_lockType;
			}
			set
			{
				// The field must be stored before handleLockState runs, because that method and
				// the derived text getters read the current lock type.
				m_lockType = value;

				// Runs before the change notifications so SimLockStatus and SimTabIndex already
				// match the new lock type when the views refresh.
				handleLockState(m_lockType);

				// These dependent properties have no backing fields of their own and are derived
				// from LockType, so each one is raised here for the bindings to re-read.
				OnPropertyChanged("LockType");				
				OnPropertyChanged("InfoText");
				OnPropertyChanged("SimLockedInfoText");
				OnPropertyChanged("SimInsertedText");
				OnPropertyChanged("SimUnlockText");
				OnPropertyChanged("SimLockedPasswordLength");
				OnPropertyChanged("SimLockedTextBoxWidth");
			}
		}

		public bool ShouldViewChangePinDialog { get { return m_shouldViewChangePinDialog; } }

		/// <summary>
		/// The bound property ChangeLockPinCode and the validity check in
		/// SimLockHasChangedAndValidInput both read this field directly.
		/// </summary>
		public string m_changeLockPinCode = string.Empty;

		/// <summary>
		/// Displayed in the start view. 
		/// Binded to by the image in the view
		/// </summary>
		public ImageSource StatusImage
		{
			get { return m_statusImage; }
			set
			{
				if (value != m_statusImage)
				{
					m_statusImage = value;
					OnPropertyChanged("StatusImage");
				}
			}
		}

		public Icon StatusIcon
		{
			get { return m_statusIcon; }
			set
			{
				if (value != m_statusIcon)
				{
					m_statusIcon = value;
					OnPropertyChanged("StatusIcon");
				}
			}
		}

		/// <summary>
		/// The error message to be displayed in the start view
		/// </summary>
		public string ErrorText
		{
			get { return m_errorText; }
			set
			{
				if (value != m_errorText)
				{
					m_errorText = value;
					OnPropertyChanged("ErrorText");
				}
			}
		}

		/// <summary>
		/// The Information Text to be displayed in the start view
		/// </summary>
		public string InfoText
		{
			get
			{
				// Lock types with no case here, such as eReady or eNoSim, give an empty string.
				string tInfoText = string.Empty;

				switch (LockType)
				{
					case LockType.ePinOne:
						tInfoText = m_message.SimPinLoginText;
						break;
					case LockType.ePukOne:
						tInfoText = m_message.SimPukLoginText;
						break;
					case LockType.ePinTwo:
						tInfoText = m_message.SimInfoTextPinTwo;
						break;
					case LockType.ePukTwo:
						tInfoText = m_message.SimInfoTextPukTwo;
						break;
					case LockType.ePhoneLock:
						tInfoText = m_message.SimInfoTextPhone;
						break;
					case LockType.eNetworkLock:
						tInfoText = m_message.SimInfoTextNetwork;
						break;
					case LockType.eNetworkSubLock:
						tInfoText = m_message.SimInfoTextNetworkSubset;
						break;
					case LockType.eServiceProviderLock:
						tInfoText = m_message.SimInfoTextServiceProvider;
						break;
					case LockType.eCorporateLock:
						tInfoText = m_message.SimInfoTextCorporate;
						break;
					case LockType.eUsimNetSubLock:
						tInfoText = m_message.SimInfoTextExtended;
						break;
				}

				return tInfoText;
			}
		}

		public string SimLockedInfoText
		{
			get
			{
				string tInfoText = string.Empty;

				switch (LockType)
				{
					case LockType.ePinOne:
						tInfoText = m_message.SimPinLoginInfoText;
						break;
					case LockType.ePukOne:
						tInfoText = m_message.SimPukLoginInfoText;
						break;
					case LockType.ePinTwo:
						tInfoText = m_message.SimLockedInfoTextPinTwo;
						break;
					case LockType.ePukTwo:
						tInfoText = m_message.SimLockedInfoTextPukTwo;
						break;
					case LockType.ePhoneLock:
						tInfoText = m_message.SimLockedInfoTextPhone;
						break;
					case LockType.eNetworkLock:
						tInfoText = m_message.SimLockedInfoTextNetwork;
						break;
					case LockType.eNetworkSubLock:
						tInfoText = m_message.SimLockedInfoTextNetworkSubset;
						break;
					case LockType.eServiceProviderLock:
						tInfoText = m_message.SimLockedInfoTextServiceProvider;
						break;
					case LockType.eCorporateLock:
						tInfoText = m_message.SimLockedInfoTextCorporate;
						break;
					case LockType.eUsimNetSubLock:
						tInfoText = m_message.SimLockedInfoTextExtended;
						break;
				}

				SoldafenDbg.Logg(Severity.eVerbose, Block.eMobility, "Objects.SimManager.SimLockedInfoText", "Requested Pin for LockType = " + LockType);

				return tInfoText;
			}
		}

		/// <summary>
		/// A short hand to get the correct textbox size out of the code lenght
		/// </summary>
		public int SimLockedTextBoxWidth
		{
			get
			{

				// Any lock type not listed keeps this 80 default. Network style locks get 130
				// because their codes may be up to 16 digits, against 8 for PIN style codes.
				int tTextBoxSize = 80;

				switch (LockType)
				{
					case LockType.ePinOne:
						tTextBoxSize = 80;
						break;
					case LockType.ePukOne:
						tTextBoxSize = 80;
						break;
					case LockType.ePinTwo:
						tTextBoxSize = 80;
						break;
					case LockType.ePukTwo:
						tTextBoxSize = 80;
						break;
					case LockType.ePhoneLock:
						tTextBoxSize = 80;
						break;
					case LockType.eNetworkLock:
						tTextBoxSize = 130;
						break;
					case LockType.eNetworkSubLock:
						tTextBoxSize = 130;
						break;
					case LockType.eServiceProviderLock:
						tTextBoxSize = 130;
						break;
					case LockType.eCorporateLock:
						tTextBoxSize = 130;
						break;
					case LockType.eUsimNetSubLock:
						tTextBoxSize = 130;
						break;
				}

				return tTextBoxSize;
			}
		}

		/// <summary>
		/// A short hand to get the correct password length out of the lock type
		/// </summary>
		public int SimLockedPasswordLength
		{
			get
			{
				// These lengths match the upper bounds in ValidateUnlockCode. Lock types with no
				// case keep the 16 default.
				int tLength = 16;

				switch (LockType)
				{
					case LockType.ePinOne:
						tLength = 8;
						break;
					case LockType.ePukOne:
						tLength = 8;
						break;
					case LockType.ePinTwo:
						tLength = 8;
						break;
					case LockType.ePukTwo:
						tLength = 8;
						break;
					case LockType.ePhoneLock:
						tLength = 8;
						break;
					case LockType.eNetworkLock:
						tLength = 16;
						break;
					case LockType.eNetworkSubLock:
						tLength = 16;
						break;
					case LockType.eServiceProviderLock:
						tLength = 16;
						break;
					case LockType.eCorporateLock:
						tLength = 16;
						break;
					case LockType.eUsimNetSubLock:
						tLength = 16;
						break;
				}

				return tLength;
			}
		}

		/// <summary>
		/// Sets the SimLock enabled value.
		/// Is called when: 
		/// (A) page is loaded
		/// (B) when radio button changes state
		/// </summary>
		public bool SimLockEnabled
		{
			get
			{
				return m_simLockEnabled;
			}
			set
			{
				m_simLockEnabled = value;
				// A value from the core also resets the GUI copy, so SimLockHasChanged reads false
				// right after a load.
				GuiSimLockEnabled = value;
				OnPropertyChanged("SimLockEnabled");
			}
		}

		public bool GuiSimLockEnabled
		{
			get
			{
				return m_guiSimLockEnabled;
			}
			set
			{
				// The radio button writes only this copy. The core value changes only through
				// SimLockEnabled.
				m_guiSimLockEnabled = value;
				OnPropertyChanged("GuiSimLockEnabled");
				OnPropertyChanged("SimLockHasChanged");
			}
		}

		/// <summary>
		/// Returns true if the core Simmanager has a diffren value compared to the gui value
		/// </summary>
		public bool SimLockHasChanged
		{
			get
			{
				return m_guiSimLockEnabled != m_simLockEnabled;
			}
		}

		/// <summary>
		/// returns true if the sim lock has changed and valid input has been entered
		/// </summary>
		public bool SimLockHasChangedAndValidInput
		{
			get
			{
				// The entered PIN is always checked against the PIN1 rules of 4 to 8 digits,
				// whatever the current LockType is.
				return((m_guiSimLockEnabled != m_simLockEnabled) && ValidateUnlockCode(m_changeLockPinCode, LockType.ePinOne));
			}
		}
		
		/// <summary>
		/// Used in the SimLock view. Is binded to the pin text box
		/// </summary>
		public string ChangeLockPinCode
		{
			get
			{
				return m_changeLockPinCode;
			}
			set
			{
				m_changeLockPinCode = value;
				// The change only alters the result of the combined validity check, so that is the
				// property raised for the bindings.
				OnPropertyChanged("SimLockHasChangedAndValidInput");
			}
		}

		/// <summary>
		/// Indicates what state the sim is in
		/// </summary>
		public SimLockStatus SimLockStatus
		{
			get
			{
				return m_simLockStatus;
			}
			set
			{
				if (value != m_simLockStatus)
				{
					m_simLockStatus = value;
					OnPropertyChanged("SimLockStatus");
					OnPropertyChanged("SimTabIndex");
				}
			}
		}

		public int SimTabIndex
		{
			get
			{
				// The tab index is the numeric enum value, so the order of the SimLockStatus
				// members must match the order of the view's tabs.
				return (int)m_simLockStatus;
			}
		}

		/// <summary>
		/// Displayed in the SimLock view if something is wrong
		/// </summary>
		public string ChangeLockErrorText
		{
			get
			{
				return m_changeLockErrorText;
			}
			set
			{
				if (value != m_changeLockErrorText)
				{
					m_changeLockErrorText = value;
					OnPropertyChanged("ChangeLockErrorText");
				}
			}
		}

		/// <summary>
		/// Displayd as information in the main window. Indicates the Sim state
		/// Example : SIM inserted : yes
		/// </summary>
		public string SimInsertedText
		{
			get
			{
				// Every state defaults to "yes" except the three listed below, which mean no
				// usable SIM.
				string tString = m_message.Yes;
				switch ((int)LockType)
				{
					case (int)LockType.eErrorUnknown:
						tString = m_message.No;
						break;
					case (int)LockType.eNoSim:
						tString = m_message.No;
						break;
					case (int)LockType.eLockedByOtherInstance:
						tString = m_message.No;
						break;
					default:
						break;
				}

				return tString;
			}
		}

		/// <summary>
		/// Displayd as information in the main window. Indicates the Sim state
		/// Example : 'Pin required', 'SIM not inserted', 'Sim locked'
		/// </summary>
		public string SimUnlockText
		{
			get
			{
				string tString = string.Empty;

				switch ((int)LockType)
				{
					case (int)LockType.eErrorUnknown:
						tString = m_message.Unknown;
						break;
					case (int)LockType.eNoSim:
						tString = m_message.InformationNoSim;
						break;
					case (int)LockType.eReady:
						tString = m_message.InformationReady;
						break;
					case (int)LockType.ePinOne:
						tString = m_message.InformationPin;
						break;
					case (int)LockType.ePukOne:
						tString = m_message.InformationPuk;
						break;
					case (int)LockType.eLockedByOtherInstance:
						tString = m_message.InformationOther;
						break;
					default:
						break;
				}

				return tString;
			}
		}

		public int PinAttemptsLeft
		{
			get
			{
				return m_pinAttemptsLeft;
			}
			// No change notification is raised here. getErrorText reads this value when it builds
			// its message.
			set
			{
				m_pinAttemptsLeft = value;
			}
		}
		public SimManager(WMMessage p_Message)
		{

			m_message = p_Message;
			// The setter raises PropertyChanged, so the WMObject base must be ready to raise
			// events when this runs.
			StatusIcon = WMCustomization.Instance().IconInit;
			// The view starts on the locked page until a LockType arrives.
			SimLockStatus = Enums.SimLockStatus.Locked;

			// Subscribes for the life of the message object, so the language-dependent texts are
			// raised again on every language switch.
			m_message.LanguageChanged += new LanguageChangedEventHandler(OnLanguageChanged);
		}


		/// <summary>
		/// Reinitalize the language dependent strings
		/// </summary>
		private void OnLanguageChanged()
		{
			OnPropertyChanged("InfoText");
			OnPropertyChanged("SimLockedInfoText");
			OnPropertyChanged("SimInsertedText");
			OnPropertyChanged("SimUnlockText");
		}


		public void Initialize(IDevice p_wmCore)
		{
			m_wmCore = p_wmCore;
		}

        /// <summary>
        /// Takes the locktype change and handles the logic needed to go to right sim locked wizzard page
        /// </summary>
        /// <param name="p_lockType"></param>
		private void handleLockState(LockType p_lockType)
		{
			switch (p_lockType)
			{
				case LockType.eErrorUnknown:
					break;
				case LockType.eNoSim:
					break;
				case LockType.eReady:
					// Reaching ready after a PUK unlock opens the change-PIN page. The flag was
					// set in UnlockSim before the verify call.
					if (ShouldViewChangePinDialog)
						SimLockStatus = Enums.SimLockStatus.ChangePinAfterPukUnlocked;
					break;
				case LockType.ePinOne:
					SimLockStatus = Enums.SimLockStatus.Locked;
					break;
				case LockType.ePukOne:
					SimLockStatus = Enums.SimLockStatus.Locked;
					break;
				case LockType.ePinTwo:
					SimLockStatus = Enums.SimLockStatus.Locked;
					break;
				case LockType.ePukTwo:
					SimLockStatus = Enums.SimLockStatus.Locked;
					break;
				case LockType.ePhoneLock:
					SimLockStatus = Enums.SimLockStatus.Locked;
					break;
				case LockType.eNetworkLock:
					SimLockStatus = Enums.SimLockStatus.Locked;
					break;
				case LockType.eNetworkSubLock:
					SimLockStatus = Enums.SimLockStatus.Locked;
					break;
				case LockType.eServiceProviderLock:
					SimLockStatus = Enums.SimLockStatus.Locked;
					break;
				case LockType.eCorporateLock:
					SimLockStatus = Enums.SimLockStatus.Locked;
					break;
				case LockType.eUsimNetSubLock:
					SimLockStatus = Enums.SimLockStatus.Locked;
					break;
				case LockType.eLockedByOtherInstance:
					break;
				// States with no case leave SimLockStatus unchanged.
				default:
					break;
			}
		}

		public bool ChangePinCode(string p_oldPin, string p_newPin, string p_newPinTest)
		{
			// Equals throws if p_newPin is null. The match is checked before the core is called so
			// that a typo costs no PIN attempt.
			if (!p_newPin.Equals(p_newPinTest))
			{
				ErrorText = m_message.SimPinCodesDontMatchInfoText;
				return false;
			}
			
			int tResult = m_wmCore.SetSIMPassword(p_oldPin, p_newPin);

			// A result of 0 means success. Any other value is an error code passed to
			// getErrorText.
			if (tResult == 0)
			{
				SimLockStatus = Enums.SimLockStatus.ChangePin;
				ErrorText = m_message.SimPinCodeChanged;
				return true;
			}

			ErrorText = getErrorText(tResult);
			return false;
		}

		public void DoneViewingTheChangePinDialog()
		{
			m_shouldViewChangePinDialog = false;
		}

		public void ShouldViewTheChangePinDialog()
		{
			m_shouldViewChangePinDialog = true;
		}

		public bool ToggelSimLockEnable(string pin)
		{
			// An empty PIN is rejected without calling the core. A null PIN throws here.
			if (pin.Equals(""))
			{
				ErrorText = m_message.SimPinLoginText;
				return false;
			}
			
			// Asks for the opposite of the stored core state, not the GUI value. The caller is
			// expected to update SimLockEnabled after a success.
			int tResult = m_wmCore.SetSIMLock(SimUnlockType.ePinOneLock, !m_simLockEnabled, pin);

			if (tResult == 0)
			{
				ChangeLockErrorText = string.Empty;
				return true;
			}

			ChangeLockErrorText = getErrorText(tResult);
			return false;
		}

		/// <summary>
		/// Generates a human readable language correct error text out of a CSL error.
		/// </summary>
		/// <param name="err"></param>
		/// <returns></returns>
		private string getErrorText(int err)
		{
			string tVal = string.Empty;
			if (err != 1208)
			{
				// While tries remain, the message is that count plus the localized suffix, for
				// example 2 attempts left gives "2" followed by SimVerifyAttemptsLeft.
				if (PinAttemptsLeft > 0)
				{
					return PinAttemptsLeft + m_message.SimVerifyAttemptsLeft;
				}
				else
					switch (err)
					{
						case 1207:
							tVal = m_message.SimWrongPinCode;
							break;
						case 1010:
							tVal = m_message.SimWrongPinCode;
							break;
						case 1209:
							tVal = m_message.SimWrongPinCode;
							break;
						default:
							// For other error codes the core supplies the text. err is passed by
							// ref, so the call may overwrite it.
							tVal = m_wmCore.GetErrorMessage(err, ref err);
							break;
					}
			}

			return tVal;

		}

		/// <summary>
		/// Validates that the input pin code is correct (just digits)
		/// </summary>
		/// <param name="p"></param>
		/// <returns></returns>
		public bool ValidateUnlockCode(string p)
		{
			// Checks against the current lock type.
			return ValidateUnlockCode(p, m_lockType);
		}


		/// <summary>
		/// Validates that the input pin code is correct (just digits)
		/// </summary>
		/// <param name="p"></param>
		/// <returns></returns>
		public bool ValidateUnlockCode(string p, LockType lockType)
		{
			switch (lockType)
			{

				case LockType.ePinOne:
					// An empty string passes isDigits, so it is the length checks that reject it.
					// A null string throws.
					if (!isDigits(p))
						return false;
					if (p.Length < 4)
						return false;
					// PIN style codes must be 4 to 8 digits. For example, "1234" passes and "123"
					// fails.
					return (p.Length <= 8);

				case LockType.ePukOne:
					if (!isDigits(p))
						return false;
					// PUK codes must be exactly 8 digits.
					if (p.Length < 8)
						return false;
					return (p.Length <= 8);

				case LockType.ePinTwo:
					if (!isDigits(p))
						return false;
					if (p.Length < 4)
						return false;
					return (p.Length <= 8);
					
				case LockType.ePukTwo:
					if (!isDigits(p))
						return false;
					if (p.Length < 8)
						return false;
					return (p.Length <= 8);
				
				case LockType.ePhoneLock:
					if (!isDigits(p))
						return false;
					if (p.Length < 4)
						return false;
					return (p.Length <= 8);

				case LockType.eNetworkLock:
					if (!isDigits(p))
						return false;
					// Network style unlock codes must be 8 to 16 digits.
					if (p.Length < 8)
						return false;
					return (p.Length <= 16);
					
				case LockType.eNetworkSubLock:
					if (!isDigits(p))
						return false;
					if (p.Length < 8)
						return false;
					return (p.Length <= 16);

				case LockType.eServiceProviderLock:
					if (!isDigits(p))
						return false;
					if (p.Length < 8)
						return false;
					return (p.Length <= 16);

				case LockType.eCorporateLock:
					if (!isDigits(p))
						return false;
					if (p.Length < 8)
						return false;
					return (p.Length <= 16);

				case LockType.eUsimNetSubLock:
					if (!isDigits(p))
						return false;
					if (p.Length < 8)
						return false;
					return (p.Length <= 16);

				default:
					// States that need no code, such as eReady or eNoSim, accept any input.
					return true;
			}
		}

		/// <summary>
		/// Returns true if every character of the string is a digit
		/// </summary>
		/// <param name="p"></param>
		/// <returns></returns>
		private bool isDigits(string p)
		{
			foreach (char tChar in p)
			{
				// char.IsDigit also accepts Unicode decimal digits from other scripts, not only
				// ASCII 0 to 9.
				if (!char.IsDigit(tChar))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Final step before returning to the application. Will call the core and try to unlock the phone with the input pin
		/// </summary>
		/// <returns></returns>
		public bool UnlockSim(string code)
		{
			// States that do not map to an unlock type fall back to the PIN1 unlock type.
			SimUnlockType simUnlockType = SimUnlockType.ePinOneLock;
			switch (LockType)
			{
				case LockType.ePinOne:
					simUnlockType = SimUnlockType.ePinOneLock;
					break;
				case LockType.ePukOne:
					simUnlockType = SimUnlockType.ePukOneLock;
					break;
				case LockType.ePinTwo:
					simUnlockType = SimUnlockType.ePinOneLock;
					break;
				case LockType.ePukTwo:
					simUnlockType = SimUnlockType.ePukOneLock;
					break;
				case LockType.ePhoneLock:
					simUnlockType = SimUnlockType.ePhoneLock;
					break;
				case LockType.eNetworkLock:
					simUnlockType = SimUnlockType.eNetworkLock;
					break;
				case LockType.eNetworkSubLock:
					simUnlockType = SimUnlockType.eNetworkSubsetLock;
					break;
				case LockType.eServiceProviderLock:
					simUnlockType = SimUnlockType.eServiceProviderLock;
					break;
				case LockType.eCorporateLock:
					simUnlockType = SimUnlockType.eCorporateLock;
					break;
				case LockType.eUsimNetSubLock:
					simUnlockType = SimUnlockType.eUsimNetSubLock;
					break;
				default:
					break;
			}

			int tCslResult;

			if (simUnlockType == SimUnlockType.ePukOneLock)
			{
				// The flag is set before verifying, so the next eReady state can route to the
				// change-PIN page. It stays set even if the verify fails.
				ShouldViewTheChangePinDialog();

				// For a PUK unlock, the second argument sets the new PIN that the user is then
				// asked to change. The entered code goes in as the PUK.
				tCslResult = m_wmCore.SIMVerify(simUnlockType, "1234", code);
			}
			else 
				tCslResult = m_wmCore.SIMVerify(simUnlockType, code, ""); 
			
			
			// A result of 0 is the only success value. Any error code is reduced to false here.
			if (tCslResult != 0)
			{
				// wrong pin
				return false;
			}

			// correct pin, simcard unlocked
			return true;
		}

		/// <summary>
		/// Resets the gui simlock value to the value stored in the core
		/// </summary>
		public void RejectChanges()
		{
			// Goes through the setter so that SimLockHasChanged is raised and reads false again.
			GuiSimLockEnabled = SimLockEnabled;
		}

	}


}
