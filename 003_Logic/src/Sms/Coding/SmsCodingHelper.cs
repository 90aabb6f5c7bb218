using System;
using System.Collections.Generic;

using Calvalin.SOLDAFEN.Debug;

namespace Logic.Sms.Coding
{
    /// <summary>
    /// Holds the set of 8-bit values that have no 7-bit equivalent and answers per character
    /// whether 7-bit coding applies.
    /// </summary>
    public class SmsCodingHelper
    {
        /// <summary>
        /// The Hashset contains 8-bits values that can not be coded among the
        /// 7-bits values as described in [GSM TS 23.038 7.1.2.2].
        /// </summary>
        private HashSet<int> nonGsm7Values = new HashSet<int>();
        public SmsCodingHelper()
        {
            InitializeAsciiHelper();
        }
        /// <summary>
        /// initialize the hashset <c>nonGsm7Values</c>,which contains 8-bits 
        /// values that can not be coded with 7bits.
        /// </summary>
        private void InitializeAsciiHelper()
        {
            try
            {
                //These ranges are the characters that can not be coded with 7 bits
                AddRangeToAsciiHelper(0x0000, 0x0009);
                // Single values sit between ranges because their neighbours, such as 0x000a and
                // 0x000c, must stay out of the set.
                nonGsm7Values.Add(0x000b);
                AddRangeToAsciiHelper(0x000e, 0x001F);
                nonGsm7Values.Add(0x007f);
                nonGsm7Values.Add(0x0081);
                AddRangeToAsciiHelper(0x0085, 0x0089);
                AddRangeToAsciiHelper(0x008d, 0x0090);
                nonGsm7Values.Add(0x0099);
                nonGsm7Values.Add(0x009d);
                nonGsm7Values.Add(0x009e);
                nonGsm7Values.Add(0x00a9);
                nonGsm7Values.Add(0x00aa);
                nonGsm7Values.Add(0x00ac);
                AddRangeToAsciiHelper(0x00ae, 0x00b1);
                AddRangeToAsciiHelper(0x00b6, 0x00b8);
                nonGsm7Values.Add(0x00ba);
                AddRangeToAsciiHelper(0x00bc, 0x00be);
                nonGsm7Values.Add(0x00de);
                nonGsm7Values.Add(0x00f0);
                nonGsm7Values.Add(0x00fe);
            }
            catch (Exception e)
            {
                SoldafenDbg.LogException(e, Block.BLOCK_SMS_OPERATION, "SmsCodingHelper.InitializeAsciiHelper",
                    "Init HashSet Exception.", "");
                // Rethrowing after logging lets a failed table build abort the constructor, so no
                // helper exists with a partly filled set.
                throw e;
            }
        }
        /// <summary>
        /// Add a range of <c>int</c> to the <c>nonGsm7Values</c> <br/>
        /// </summary>
        /// <param name="start">The start of the range</param>
        /// <param name="stop">The end of the range</param>
        private void AddRangeToAsciiHelper(int start, int stop)
        {
            // The bounds are inclusive: (0x000e, 0x001F) adds 18 values, from 0x0e through 0x1f.
            for (int i = start; i <= stop; i++)
            {
                nonGsm7Values.Add(i);
            }
        }
        /// <summary>
        /// Check if the character should be encoded with 7 bits
        /// </summary>
        /// <param name="character"> The character that is to check</param>
        /// <returns></returns>
        public bool CodeWith7Bits(int character)
        {
            bool b = false;
            // Membership means the value cannot be coded in 7 bits, so the result is the negation
            // of Contains: any value not listed, including negatives and values above 0xFF, counts
            // as 7-bit codable.
            if (!nonGsm7Values.Contains(character))
            {
                b = true;
            }
            return b;
        }
    }
}
