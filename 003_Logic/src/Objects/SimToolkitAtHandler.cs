/*
 * Parses SIM toolkit AT output one line at a time and builds AT command strings. A header line
 * starting with "*" sets the menu type, title and expected row count. Each later non-header line
 * adds one item until that count is reached; then the matching callback fires and the state
 * resets. Display headers fire their callback at once. Hex-encoded text is decoded as byte-swapped
 * UTF-16 through the extension methods at the end.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Calvalin.SOLDAFEN.Debug;

namespace Logic.Objects
{
    /// <summary>
    ///     This class helps us parse and send the AT-commands.
    /// </summary>
    internal class SimToolkitAtHandler
    {
        /// <summary>
        /// A value of -1 means no menu is pending, and non-header lines are ignored while this is
        /// not positive.
        /// </summary>
        private int mNbrOfRowsInMenu = -1;
        private string mTitle;
        private List<ToolkitMenuItem> mMenu;
        private SimToolkitUnsolicitedType mType;

        public Action<string, List<ToolkitMenuItem>> MenuRecived { get; set; }
        public Action<string, List<ToolkitMenuItem>> ItemMenuRecived { get; set; }
        public Action<string> DisplayRecived { get; set; }

        internal void ParseAtCommadLine(string line)
        {
            var seperator1 = new[] { ':' };
            var seperator2 = new[] { ',' };

            line = line.Trim();

            try
            {
                if (line.StartsWith("*"))
                {
                    var info = line.Split(seperator1);
                    if (info[0].Equals("*ESTKSMENU") || info[0].Equals("*ESTKMENU") ||
                        info[0].Equals("*ESTKITEM") || info[0].Equals("*ESTKDISP"))
                    {
                        // An *ESTKMENU line split into three parts on ':' takes its fields from
                        // after the second colon; every other header takes them from after the
                        // first.
                        var fields = info[0].Equals("*ESTKMENU") && info.Length == 3
                                           ? info[2].Trim().Split(seperator2)
                                           : info[1].Trim().Split(seperator2);
                        // A header with at most one comma-separated field is dropped and leaves
                        // the pending state as it was.
                        if (fields.Length <= 1)
                        {
                            return;
                        }
                        mType = CastHeaderToType(info[0]);

                        //If we got a display notification we might as well send it to the display part.
                        if (mType == SimToolkitUnsolicitedType.Display)
                        {
                            // A display header needs at least four fields; with fewer, the index
                            // throws and the catch below logs it.
                            DisplayRecived(fields[3]);
                            mNbrOfRowsInMenu = -1;
                            mType = SimToolkitUnsolicitedType.Unknown;
                            mTitle = "";
                            mMenu = null;
                            return;
                        }

                        // A second field of "0" marks a plain title; any other value means the
                        // title is hex-encoded UTF-16.
                        mTitle = fields[1].Equals("0") ? fields[0] : DecodeHexUtf16(fields[0]);

                        // With a count of zero, no row is ever collected and neither menu callback
                        // fires.
                        mNbrOfRowsInMenu = Int32.Parse(fields[2]);
                        mMenu = new List<ToolkitMenuItem>();
                    }
                    return;
                }

                if (mNbrOfRowsInMenu > 0)
                {
                    var values = line.Trim().Split(seperator2);
                    var menu = new ToolkitMenuItem { Id = Int32.Parse(values[0]) };
                    // Only a third column of exactly "1" marks the name as hex-encoded; two-column
                    // rows keep their raw text.
                    var shouldFormat = (values.Length == 3 && values[2].Equals("1"));

                    menu.Name = shouldFormat ? DecodeHexUtf16(values[1]) : values[1];

                    mMenu.Add(menu);

                    //When the values has been looped -> push event
                    if (mMenu.Count != mNbrOfRowsInMenu)
                    {
                        return;
                    }
                    // No branch handles Unknown, so a completed menu of that type is cleared
                    // without any callback.
                    switch (mType)
                    {
                        case SimToolkitUnsolicitedType.Menu:
                            MenuRecived(mTitle, mMenu);
                            break;
                        case SimToolkitUnsolicitedType.Item:
                            ItemMenuRecived(mTitle, mMenu);
                            break;
                    }

                    // Resetting here makes further rows be ignored until a new header arrives.
                    mNbrOfRowsInMenu = -1;
                    mType = SimToolkitUnsolicitedType.Unknown;
                    mTitle = "";
                    mMenu = null;
                }
            }
            catch (Exception ex)
            {
                // Parse errors are logged with the offending line; the state is not reset, so a
                // partly filled menu remains pending.
                SoldafenDbg.LogException(ex, Block.BLOCK_LOGIC,
                                    "SimToolkitComponent.ParseAtCommadLine", "Tried to parse line: {0}", line);
            }
        }
        internal string GetSelectFromMenuCommand(int id)
        {
            //AT*ESTKMENU=1
            return "AT*ESTKMENU=" + id + "\r\n";
        }
        /// <summary>
        /// The chosen id follows the fixed leading values 4 and 0.
        /// </summary>
        internal string GetSelectFromItemMenuCommand(int id)
        {
            //AT*ESTKRES=4,0,1
            return "AT*ESTKRES=4,0," + id + "\r\n";
        }
        internal string GetCancelCommand()
        {
            //AT*ESTKRES=4,16
            return "AT*ESTKRES=4,16\r\n";
        }
        internal string GetBackCommand()
        {
            //AT*ESTKRES=4,17
            return "AT*ESTKRES=4,17\r\n";
        }
        internal string GetMenuCommand()
        {
            //AT*ESTKMENU?
            return "AT*ESTKMENU?\r\n";
        }

        /// <summary>
        /// Both menu headers map to Menu, so they share the MenuRecived path.
        /// </summary>
        private SimToolkitUnsolicitedType CastHeaderToType(string header)
        {
            switch (header)
            {
                case "*ESTKSMENU" :
                case "*ESTKMENU"  :
                    return SimToolkitUnsolicitedType.Menu;
                case "*ESTKITEM"  :
                    return SimToolkitUnsolicitedType.Item;
                case "*ESTKDISP"  :
                    return SimToolkitUnsolicitedType.Display;
                default           :
                    return SimToolkitUnsolicitedType.Unknown;
            }
        }

        /// <summary>
        /// Pseudo description of the string: 
        /// "Tethering on    Enabled0" 
        /// Two characters represent one character. With this in mind take a 
        /// character (with length of 2) and count it to its int-value. 
        /// 
        /// Wierd? Yes! 
        /// 
        /// </summary>
        /// <param name="str">The HEX-value-string to be converted.</param>
        /// <returns></returns>
        private string DecodeHexUtf16(string str)
        {
            // Two hex digits form one byte, and a trailing odd digit is ignored. For example,
            // "0041" gives bytes 00 41, swapped to 41 00, which decodes as little-endian UTF-16 to
            // "A".
            int noOfBytes = str.Length/2;
            var bytes1 = new byte[noOfBytes];
            bytes1.ParseHexAscii(str);
            bytes1.SwapBytes();
            var en = new UnicodeEncoding();
            return en.GetString(bytes1);
        }
    }

    public static class MbnExtensions
    {
        /// <summary>
        /// Swaps each adjacent pair in place, turning big-endian UTF-16 into little-endian; an odd
        /// length throws on the last pair.
        /// </summary>
        public static void SwapBytes(this byte[] bytes)
        {
            for (int i = 0; i < bytes.Length; i += 2)
            {
                byte tmp = bytes[i];
                bytes[i] = bytes[i + 1];
                bytes[i + 1] = tmp;
            }
        }

        public static void ParseHexAscii(this byte[] bytes, string str)
        {
            for (int i = 0; i < bytes.Length; i++)
            {
                // Reads two characters at offset i*2, so the string must have at least twice as
                // many characters as there are bytes.
                bytes[i] = byte.Parse(str.Substring(i * 2, 2), NumberStyles.HexNumber);
            }
        }
        
    }
}
