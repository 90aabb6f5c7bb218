/*
 * A WPF text box for entering an IPv4 address in a fixed 15-character layout: four 3-character
 * blocks separated by dots at indexes 3, 7 and 11. Each block holds its digits followed by padding
 * spaces. Every assignment to Text is coerced through NormalizeIpAddress, so the text is either
 * this layout with each block in 0-255 or the empty mask. Typed text and the Delete, Backspace,
 * Space and Right keys are intercepted. Each edit is applied to a copy with spaces stripped and
 * blocks re-padded, then validated and written back, and the caret is placed from the block
 * positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Text.RegularExpressions;
using DbgBlock = Calvalin.SOLDAFEN.Debug.Block;

namespace Logic.Controls
{
    public class IpNumberTextbox : TextBox
    {
        /// <summary>
        /// Four blocks of three spaces. This mask is returned whenever a value cannot be
        /// normalized, and its length of 15 bounds the caret scan in the Right key handler.
        /// </summary>
        private const string cIpAddressStyle = "   .   .   .   ";

        /// <summary>
        /// The ordinal times four is the block's start index in the text;
        /// GetUpdatedSelectionStartPosition relies on this.
        /// </summary>
        private enum IPBlock
        {
            One,
            Two,
            Three,
            Four
        }

        #region CLR
        public IpNumberTextbox()
        {
        }

        /// <summary>
        /// Type ctor
        /// </summary>
        static IpNumberTextbox()
        {

            // Coercion runs on every Text assignment, including those made by RefreshText, so the
            // layout rules hold no matter who sets the text.
            TextProperty.OverrideMetadata(
                typeof(IpNumberTextbox),
                new FrameworkPropertyMetadata
                {
                    CoerceValueCallback = OnCoerceTextValueCallback,
                });
        }

        /// <summary>
        /// OnCoerceTextValueCallback
        /// </summary>
        /// <param name="d"></param>
        /// <param name="o"></param>
        /// <returns></returns>
        private static object OnCoerceTextValueCallback(DependencyObject d, object o)
        {
            // A null or non-string value becomes empty, which normalizes to the mask because it
            // splits into only one block.
            string value = o as string;

            if (value == null)
            {
                value = "";
            }

            // Validate the value
            value = NormalizeIpAddress(value);

            return value;
        }


        private static string NormalizeIpAddress(string oldIpAddress)
        {
            string[] addrBlocks = oldIpAddress.Replace(" ", "").Split('.');

            string newIpAddress = "";
            int i = 0;
            bool lengthValid = true;
            foreach (string ipString in addrBlocks)
            {
                if (ipString.Length > 3)
                {
                    lengthValid = false;
                    break;
                }
                else
                {
                    string tempStr = ipString;
                    while (tempStr.Length < 3)
                    {
                        tempStr += " ";
                    }
                    newIpAddress += tempStr;
                    if (i < 3)
                        newIpAddress += ".";
                }
                i++;
            }

            // A count other than four blocks yields the mask. So does any block outside 0-255,
            // such as "300".
            if (addrBlocks.Length != 4)
            {
                lengthValid = false;
            }
            if (lengthValid && IsValid(newIpAddress))
            {
                return newIpAddress;
            }
            else
            {
                return cIpAddressStyle;
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            int selectionStartPosition = 0;

            try
            {
                selectionStartPosition = this.SelectionStart;

                // Delete edits only when the character under the caret is a digit. At a dot, a
                // padding space or the end of the text it does nothing. Marking the key handled
                // stops the base text box from deleting anything itself.
                if (e.Key == Key.Delete && selectionStartPosition < this.Text.Length)
                {
                    if (this.Text[selectionStartPosition] != '.' && this.Text[selectionStartPosition] != ' ')
                    {
                        string updatedAddress = DeleteDigit(selectionStartPosition, true);
                        // The post-decrement passes the unchanged position, so the caret stays in
                        // place after the digit to its right is removed.
                        RefreshTextDelete(updatedAddress, selectionStartPosition--);
                    }
                    e.Handled = true;
                }
                else if (e.Key == Key.Space)
                {
                    e.Handled = true;
                }
                else if (e.Key == Key.Back)
                {
                    if (selectionStartPosition > 0)
                    {
                        if (this.Text[selectionStartPosition - 1] != '.' && this.Text[selectionStartPosition - 1] != ' ')
                        {
                            // Backspace over a digit removes that digit and lets
                            // GetUpdatedSelectionStartPosition place the caret after the block's
                            // remaining digits.
                            string updatedAddress = DeleteDigit(selectionStartPosition, false);
                            RefreshText(updatedAddress, selectionStartPosition--);
                        }
                        else if (this.Text[selectionStartPosition - 1] == '.' || this.Text[selectionStartPosition - 1] == ' ')
                        {
                            // Over a dot or a padding space, Backspace only steps the caret one
                            // place left; at position 0 it does nothing.
                            this.SelectionStart = selectionStartPosition = selectionStartPosition - 1;
                        }
                    }
                    e.Handled = true;
                }
                else if (e.Key == Key.Right)
                {
                    IPBlock currentBlock = GetCurrentBlock(selectionStartPosition);

                    // If IP address is "    .    .    .    " or current position is at the last block position update. 
                    if (currentBlock == IPBlock.Four)
                    {
                        // In the last block, Right moves the caret one place, up to the end of the
                        // text.
                        if (selectionStartPosition < this.Text.Length)
                        {
                            this.SelectionStart = selectionStartPosition = selectionStartPosition + 1;
                        }
                    }
                    else
                    {
                        // Elsewhere the caret skips any run of spaces and dots and then moves one
                        // more place. Example: in "1  .2  .   .   " with the caret at 1, the scan
                        // passes the spaces at 1 and 2 and the dot at 3, stops at 4, and the caret
                        // lands at 5, just after the 2. On a digit the caret simply moves one
                        // place.
                        if (this.Text[selectionStartPosition] == ' ' || this.Text[selectionStartPosition] == '.')
                        {
                            // Skip spaces and '.' to move to the next block if available
                            while (this.Text[selectionStartPosition] == ' ' || this.Text[selectionStartPosition] == '.')
                            {
                                selectionStartPosition++;
                                if (selectionStartPosition >= cIpAddressStyle.Length)
                                {
                                    break;
                                    // This snippet makes sure that that the execution is not leaking out of the loop.
                                }
                            }
                        }
                        this.SelectionStart = selectionStartPosition = selectionStartPosition + 1;
                    }
                    // Marked handled so the base class does not move the caret a second time.
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                Calvalin.SOLDAFEN.Debug.SoldafenDbg.LogException(ex, DbgBlock.Gui, "IpNumberTextbox.OnPreviewKeyDown",
                    "IP address: {0}, position: {1}, Key: {2}",
                    Text, selectionStartPosition, e.Key);
                throw ex;
            }
        }

        /// <summary>
        /// Handle input from keyboard
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            int currentPositon = this.SelectionStart;
            string updatedIpAddress = "";
            bool validAddress = false;

            // Input is accepted only when the caret's block has fewer than three digits and every
            // typed character is a digit. Dots and letters are never inserted, so the caret moves
            // between blocks only by auto-advance and the arrow keys.
            if (SpaceInCurrentBlock(currentPositon) && e.Text.All(char.IsDigit))
            {
                updatedIpAddress = GetUpdatedIPAddress(e.Text, currentPositon);
                // The range check runs on the candidate text, so a digit that would push a block
                // past 255 is dropped and the text stays as it was.
                validAddress = IsValid(updatedIpAddress);

                if (validAddress)
                {
                    RefreshText(updatedIpAddress, currentPositon);
                }
            }

            e.Handled = true;

            base.OnPreviewTextInput(e);
        }

        #endregion


        /// <summary>
        /// Refreshes the text box with new ip address. 
        /// Also moves the cursor position to proper block and position.
        /// </summary>
        /// <param name="address">Ip Address.</param>
        /// <param name="position">Position of updated ip address.</param>
        private void RefreshText(string address, int position)
        {
            this.Text = address;
            this.SelectionStart = GetUpdatedSelectionStartPosition(position);
        }

        private void RefreshTextDelete(string address, int position)
        {
            this.Text = address;
            this.SelectionStart = position;
        }


        /// <summary>
        /// Validates the given ip address.
        /// </summary>
        /// <param name="address">Ip Address.</param>
        /// <returns>Validation result.</returns>
        private static bool IsValid(string address)
        {
            bool valid = true;
            // Each non-empty block must be in 0-255: up to three digits with leading zeros, such
            // as 007, pass, while 256 fails. Empty blocks are skipped so that partly typed
            // addresses are accepted. The number of blocks is not checked here.
            string pattern = @"^([01]?[0-9]?[0-9]|2[0-4][0-9]|25[0-5])$";

            string[] addrBlocks = address.Replace(" ", "").Split('.');
            foreach (string block in addrBlocks)
            {
                if ((block != "") && !Regex.IsMatch(block, pattern))
                {
                    valid = false;
                    break;
                }
            }
            return valid;
        }

        /// <summary>
        /// Checks if the current block has maximum 3 digits.
        /// </summary>
        /// <param name="position">Cursor position.</param>
        /// <returns>Boolean indicating whether current block has space or not.</returns>
        private bool SpaceInCurrentBlock(int position)
        {
            bool valid = true;

            IPBlock block = GetCurrentBlock(position);
            string currentBlock = GetBlockDigits(block);

            if (currentBlock.Length == 3)
            {
                valid = false;
            }

            return valid;
        }


        /// <summary>
        /// Gets the digits of all the blocks that are actually entered by the user.
        /// Here 3 is used for easier readibility.
        /// </summary>
        /// <param name="block">Current cursor block.</param>
        /// <returns>Digit in the current block.</returns>
        private string GetBlockDigits(IPBlock block)
        {
            int startIndex = GetStartIndexPosition(block);

            // Reads the block's three characters and strips the padding; this relies on the
            // 15-character layout that coercion maintains.
            return this.Text.Substring(startIndex, 3).Replace(" ", "");
        }


        /// <summary>
        /// Gets the start index position of the current block
        /// Here 3 is used for easier readibility.
        /// </summary>
        /// <param name="block">Current block.</param>
        /// <returns>Start index position of the given block.</returns>
        private int GetStartIndexPosition(IPBlock block)
        {
            int startIndex = 0;

            switch (block)
            {
                case IPBlock.One:
                    startIndex = 0;
                    break;
                case IPBlock.Two:
                    startIndex = 4;
                    break;
                case IPBlock.Three:
                    startIndex = 8;
                    break;
                case IPBlock.Four:
                    startIndex = 12;
                    break;
            }

            return startIndex;
        }

        /// <summary>
        /// Gets the current block based on the position.
        /// </summary>
        /// <param name="position">Current position of the cursor.</param>
        /// <returns>Block corresponding to the given position.</returns>
        private IPBlock GetCurrentBlock(int position)
        {
            IPBlock block;

            // Position 3, just after a block's third character, still counts as block one, and
            // likewise 7 and 11. Anything not matched, including 12-15, is block four.
            if (position >= 0 && position <= 3)
            {
                block = IPBlock.One;
            }
            else if (position > 3 && position <= 7)
            {
                block = IPBlock.Two;
            }
            else if (position > 7 && position <= 11)
            {
                block = IPBlock.Three;
            }
            else
            {
                block = IPBlock.Four;
            }

            return block;
        }

        private string DeleteDigit(int position, bool increment)
        {
            int seekValue = 1;
            string updatedAddress = "";
            // Delete uses +1 and Backspace uses -1. A space is inserted next to the caret, then
            // the character at the caret index is removed; because the insert shifts the text,
            // this removes the digit to the caret's right for Delete or to its left for Backspace.
            // Example: Backspace at 2 in "123." inserts at 1 to give "1 23.", removing index 2
            // leaves "1 3.", and the block becomes "13 ".
            if (!increment)
            {
                seekValue = -1;
            }
            try
            {

                string address = this.Text.Insert(position + seekValue, " ");
                address = address.Remove(position, 1);
                // Stripping spaces discards the inserted space and all the padding before the
                // blocks are re-padded to three characters.
                string[] addrBlocks = address.Replace(" ", "").Split('.');
                int blockCount = 0;
                foreach (string block in addrBlocks)
                {
                    string newBlock = block;
                    while (newBlock.Length < 3)
                    {
                        newBlock += " ";
                    }
                    updatedAddress += newBlock;
                    if (blockCount < 3)
                        updatedAddress += ".";
                    blockCount++;
                }
            }
            catch (Exception ex)
            {
                Calvalin.SOLDAFEN.Debug.SoldafenDbg.LogException(ex, DbgBlock.Gui, "IpNumberTextbox.DeleteDigit",
                     "IP address: {0}, position: {1}, Increment: {2}",
                     Text, position, increment);
                throw ex;
            }

            return updatedAddress;

        }

        /// <summary>
        /// Gets updated selection start position after updating Ip address
        /// </summary>
        /// <param name="position">Start position of the cursor</param>
        /// <returns>New position</returns>
        private int GetUpdatedSelectionStartPosition(int position)
        {
            int selectionStartPosition = position;
            IPBlock currentBlock = GetCurrentBlock(position);
            int blockDigitsCount = GetBlockDigits(currentBlock).Replace(" ", "").Length;
            // The caret is placed after the block's last digit, not where the edit happened. For
            // example, two digits in block two give 4 + 2 = 6.
            selectionStartPosition = blockDigitsCount + ((int)currentBlock * 4);

            // A full block moves the caret past the dot to the next block, so typing 1, 2, 3 in
            // block one leaves it at 4; in block four it stays at 15.
            if (blockDigitsCount == 3 && currentBlock != IPBlock.Four)
            {
                selectionStartPosition = selectionStartPosition + 1;
            }

            return selectionStartPosition;
        }

        /// <summary>
        /// Gets the updated Ip Address.
        /// </summary>
        /// <param name="digit">Current input digit.</param>
        /// <returns> Updated Ip String.</returns>
        private string GetUpdatedIPAddress(string digit, int position)
        {
            string updatedIpAddress = "";

            try
            {
                // Concatenate the new input to the address based on position
                string address = this.Text.Insert(position, digit);
                // Example: text "1  .   .   .   " with the caret at 1 and digit 2 gives "12  .   .
                // .   ". This splits into 12 and three empty blocks and is rebuilt as "12 .   .
                // .   ". A digit typed just before a dot joins the block to its left.
                string[] addrBlocks = address.Replace(" ", "").Split('.');

                int blockCount = 0;
                foreach (string block in addrBlocks)
                {
                    // Also add space if a block has single or double digits
                    string newBlock = block;
                    while (newBlock.Length < 3)
                    {
                        newBlock += " ";
                    }
                    updatedIpAddress += newBlock;
                    if (blockCount < 3)
                        updatedIpAddress += ".";
                    blockCount++;
                }
            }
            catch (Exception ex)
            {
                Calvalin.SOLDAFEN.Debug.SoldafenDbg.LogException(ex, DbgBlock.Gui, "IpNumberTextbox.GetUpdatedIPAddress",
                    "IP address: {0}, position: {1}, digit: {2}", Text, position, digit);
                throw ex;
            }

            return updatedIpAddress;
        }
    }
}
