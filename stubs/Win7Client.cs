// Stand-in for the device core SDK's Win7 client parts (registry settings, SIM unblock tool, PDU helpers) and the OEM component; the real ones can't be had here.
using System;
using System.IO;
using Calvalin.SOLDAFEN.Debug;

namespace Calvalin.SOLDAFEN.Win7Client.RegistryManagement
{
    /// <summary>
    /// What the installed core supports. Both spellings mean the core supports the Windows 7
    /// API.
    /// </summary>
    public enum WMCoreCaps
    {
        Capable = 0,
        Win7 = Capable
    }

    /// <summary>
    /// The core's settings. The core's files live in a folder under the user's local data
    /// folder.
    /// </summary>
    public static class RegistryManager
    {
        public static WMCoreCaps WMCoreCapability
        {
            get { return WMCoreCaps.Capable; }
        }

        /// <summary>
        /// Folder of the core's files, ending with a path separator so a file name can be
        /// appended. The folder is created when it does not exist.
        /// </summary>
        public static string WMCorePath
        {
            get
            {
                string path = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Calvalin"), "WMCore");
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (Exception ex)
                {
                    SoldafenDbg.LogException(ex, Block.BLOCK_WM_CORE, "RegistryManager.WMCorePath", "Could not create {0}", path);
                }
                return path + Path.DirectorySeparatorChar;
            }
        }
    }
}

namespace Calvalin.SOLDAFEN.Win7Client.Unblock
{
    /// <summary>
    /// The "unblock PUK NEWPIN" command: unblocks the SIM with its PUK and sets a new PIN.
    /// </summary>
    public static class Unblocker
    {
        /// <summary>
        /// Returns 0 on success, otherwise the device's error code (used as the exit code).
        /// </summary>
        public static int Unblock(string puk, string newPin)
        {
            IDevice device = Device.GetDeviceInterface();
            int result = device.Open();
            if (result == 0)
            {
                // For the PUK the device takes the new PIN first and the PUK second.
                result = device.SIMVerify(SimUnlockType.ePukOneLock, newPin, puk);
                device.Close();
            }
            SoldafenDbg.Logg(Severity.INFO, Block.BLOCK_FRAMEWORK, "Unblocker.Unblock", "Unblock result: {0}", result);
            return result;
        }
    }
}

namespace Calvalin.SOLDAFEN.Win7Client.Convert.PduParser
{
    /// <summary>
    /// SMS text rules of the GSM 03.38 7-bit default alphabet.
    /// </summary>
    public static class EncodedBytes
    {
        /// <summary>
        /// Characters of the default alphabet (one septet each; the escape code itself is left
        /// out).
        /// </summary>
        private const string BASIC_CHARACTERS =
            "@£$¥èéùìòÇ\nØø\rÅåΔ_ΦΓΛΩΠΨΣΘΞÆæßÉ !\"#¤%&'()*+,-./0123456789:;<=>?" +
            "¡ABCDEFGHIJKLMNOPQRSTUVWXYZÄÖÑÜ§¿abcdefghijklmnopqrstuvwxyzäöñüà";

        /// <summary>
        /// Characters of the extension table (escape + one septet: two septets each).
        /// </summary>
        private const string EXTENSION_CHARACTERS = "\f^{}\\[~]|€";

        private const int SEPTETS_SINGLE_MESSAGE = 160;
        private const int SEPTETS_PER_PART = 153;
        private const int UCS2_SINGLE_MESSAGE = 70;
        private const int UCS2_PER_PART = 67;

        /// <summary>
        /// True when every character is in the default alphabet or its extension table. An empty
        /// text is encodable.
        /// </summary>
        public static bool Is7BitEncodable(string text)
        {
            if (text == null)
            {
                return true;
            }
            foreach (char character in text)
            {
                if (septets(character) == 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Counts the text as 7-bit: 160 septets in a single message, 153 per part of a
        /// concatenated one; extension characters take two septets and are never split between
        /// parts. Gives the number of messages, the septets still free in the last message and
        /// the septets used in it (free + used is the size of that message). An empty text gives
        /// no message and 160 free. A text that is not 7-bit encodable is counted as UCS2 (70 in
        /// a single message, 67 per part).
        /// </summary>
        public static void Calculate7BitSpace(string text, out int nbrOfMessages, out int charsLeftInMessage, out int charsInMessage)
        {
            if (text == null)
            {
                text = string.Empty;
            }

            bool isSevenBit = Is7BitEncodable(text);
            int singleSize = isSevenBit ? SEPTETS_SINGLE_MESSAGE : UCS2_SINGLE_MESSAGE;
            int partSize = isSevenBit ? SEPTETS_PER_PART : UCS2_PER_PART;

            int total = 0;
            foreach (char character in text)
            {
                total += isSevenBit ? septets(character) : 1;
            }

            if (total == 0)
            {
                nbrOfMessages = 0;
                charsInMessage = 0;
                charsLeftInMessage = singleSize;
                return;
            }

            if (total <= singleSize)
            {
                nbrOfMessages = 1;
                charsInMessage = total;
                charsLeftInMessage = singleSize - total;
                return;
            }

            int parts = 1;
            int usedInPart = 0;
            foreach (char character in text)
            {
                int size = isSevenBit ? septets(character) : 1;
                if (usedInPart + size > partSize)
                {
                    parts++;
                    usedInPart = 0;
                }
                usedInPart += size;
            }

            nbrOfMessages = parts;
            charsInMessage = usedInPart;
            charsLeftInMessage = partSize - usedInPart;
        }

        /// <summary>
        /// Septets a character takes in the default alphabet, 0 when it is not in it.
        /// </summary>
        private static int septets(char character)
        {
            if (BASIC_CHARACTERS.IndexOf(character) >= 0)
            {
                return 1;
            }
            if (EXTENSION_CHARACTERS.IndexOf(character) >= 0)
            {
                return 2;
            }
            return 0;
        }
    }
}

namespace Calvalin.SOLDAFEN.Win7Client.MAPI
{
    /// <summary>
    /// The OEM component, started once by the Wireless Manager.
    /// </summary>
    public class HpCaslComponent
    {
        private static readonly HpCaslComponent m_instance = new HpCaslComponent();

        private HpCaslComponent()
        {
        }

        public static HpCaslComponent Instance
        {
            get { return m_instance; }
        }

        /// <summary>
        /// The stand-in has nothing to start.
        /// </summary>
        public void InitializeComponent()
        {
        }
    }
}
