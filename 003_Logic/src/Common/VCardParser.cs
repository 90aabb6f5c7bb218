/*
 * Recognises vCard text and turns it into a PhoneBookPostObject. IsVCard checks only the BEGIN/END
 * framing. ParseVCard splits the card into lines, reads the version from the second line, and
 * walks the property lines to fill Name and four phone fields, passing quoted-printable names
 * through decodeQuotedPrintable. Parse errors are logged, not thrown, and the caller learns of
 * them through wasParsedOK.
 */
using System;
using System.Linq;
using Logic.Objects;
using Logic.WMEventMessage;
using System.Globalization;
using Calvalin.SOLDAFEN.Debug;

namespace Logic.Common
{
    public static class VCardParser
    { 
        /// <summary>
        /// A null string throws here. The end must include a line break, so text ending in
        /// "END:VCARD" with no newline returns false.
        /// </summary>
        public static Boolean IsVCard(string vCard)
        {
            if (!vCard.StartsWith("BEGIN:VCARD"))
                return false;

            if (!vCard.EndsWith("END:VCARD\n") && !vCard.EndsWith("END:VCARD\r\n"))
                return false;

            return true;
        }

        public static PhoneBookPostObject ParseVCard(string vCard, ref bool wasParsedOK)
        {
            try
            {
                PhoneBookPostObject parsedVCard = new PhoneBookPostObject();

                // Splitting on both separators gives one element per line for CRLF and for bare LF
                // cards. With a trailing newline, the last element is the empty string.
                String[] deli = { Environment.NewLine, "\n"};
                string[] lineElements = vCard.Split(deli, StringSplitOptions.None);
                // && binds tighter than ||. The card is therefore rejected when the first line is
                // not BEGIN:VCARD, or when neither of the last two elements is END:VCARD.
                if (!lineElements[0].Equals("BEGIN:VCARD")
                    || (!lineElements[lineElements.Length - 1].Equals("END:VCARD")) && (!lineElements[lineElements.Length - 2].Equals("END:VCARD")))
                {
                    wasParsedOK = false;
                    return parsedVCard;
                }

                // A fixed "." separator makes "VERSION:2.1" parse as 2.1 whatever the machine
                // culture is. A second line without a colon throws into the outer catch.
                NumberFormatInfo formatProvider = new NumberFormatInfo();
                formatProvider.NumberDecimalSeparator = ".";
                double version = double.Parse(lineElements[1].Split(':')[1], formatProvider);

                for (int i = 2; i < lineElements.Length - 2; i++) // <- the first two and the last two are uninteresting
                {
                    // The property and its ';'-separated parameters come before the first colon.
                    // The value is the text between the first and second colon. For example,
                    // "TEL;CELL:123" gives left {"TEL","CELL"} and right {"123"}.
                    String[] l = lineElements[i].Split(':');
                    String[] left = l[0].Split(';');

                    if (l.Length <= 1)
                        continue;

                    String[] right = l[1].Split(';');

                    #region parse Name
                    if (left[0].Equals("N"))
                    {
                        if (left.Length > 1)
                        {
                            if (left[1].Equals("ENCODING=QUOTED-PRINTABLE"))
                            {
                                parsedVCard.Name = decodeQuotedPrintable(right[0]);
                            }
                        }
                        else
                        {
                            // "N:Doe;John" becomes "John Doe", and "N:Doe" becomes "Doe". An N
                            // line with any parameter other than quoted-printable leaves Name
                            // unchanged.
                            if (right.Length >= 2)
                                parsedVCard.Name = right[1] + " ";

                            parsedVCard.Name += right[0];
                        }
                    }

                    // FN and N both write Name, so whichever appears later in the card wins.
                    if (left[0].Equals("FN"))
                    {
                        if (left.Length > 1)
                        {
                            if (left[1].Equals("ENCODING=QUOTED-PRINTABLE"))
                            {
                                parsedVCard.Name = decodeQuotedPrintable(right[0]);
                            }
                        }
                        else
                        {
                            parsedVCard.Name = right[0];
                        }
                    }
                    #endregion

                    // currently only "home", "work", "cell", "pref" makes it to the contactlist...
                    // any type that isn't recognized as any of these (("fax"|"pager")|"etc") will be
                    // ignored
                    #region parse Tel
                    if (left[0].Equals("TEL"))
                    {
                        string type = string.Empty;

                        try
                        {
                            // For version 3.0, "TEL;TYPE=CELL,VOICE:123" yields "CELL". A 3.0 TEL
                            // with no parameter makes left[1] throw. The catch logs it, type stays
                            // empty, and the number is dropped.
                            if (version >= 3.0)
                            {
                                // check for multi type (type=CELL,VOICE)
                                string typestring = left[1].Split('=')[1];
                                type = typestring.Split(',')[0];
                            }
                            else
                            {
                                // if this is the only element of the left vector, then the phone number is of unspecified
                                // type, and should not be added...
                                if (left.Length == 1)
                                    continue;

                                // For version 2.1, only the first parameter counts. "TEL;WORK:555"
                                // is stored as WORK, but "TEL;VOICE;CELL:555" gives VOICE and is
                                // dropped.
                                type = left[1];
                            }
                        }
                        catch (Exception e)
                        {
                            SoldafenDbg.Logg(Calvalin.SOLDAFEN.Debug.Severity.NORMAL, Calvalin.SOLDAFEN.Debug.Block.LOGIC, "VCardParser.ParseVCard", "Parsing Tel " + e.Message + " " + vCard);
                        }

                        // Matching is exact and case-sensitive. A later TEL line of the same type
                        // overwrites an earlier one.
                        if (type.Equals("CELL"))
                        {
                            parsedVCard.MobileNumber = right[0];
                        }
                        else if (type.Equals("WORK"))
                        {
                            parsedVCard.WorkNumber = right[0];
                        }
                        else if (type.Equals("HOME"))
                        {
                            parsedVCard.HomeNumber = right[0];
                        }
                        else if (type.Equals("PREF"))
                        {
                            parsedVCard.OtherNumber = right[0];
                        }
                    }
                    #endregion
                }

                wasParsedOK = true;
                return parsedVCard;

            }
            catch (Exception e)
            {
                SoldafenDbg.Logg(Calvalin.SOLDAFEN.Debug.Severity.NORMAL, Calvalin.SOLDAFEN.Debug.Block.LOGIC, "VCardParser.ParseVCard", "Parsing... " + e.Message + " " + vCard);
            }

            // On any exception, a fresh empty object is returned, not the partly filled one.
            wasParsedOK = false;
            return new PhoneBookPostObject();            
        }

        private static string decodeQuotedPrintable(string p)
        {
            String retVal = p;

            // quotedprintable supports hex character in strings like 
            //=XX where XX is in the set (0123456789ABCDEF)
            while (retVal.Contains('='))
            {
                // Each pass replaces the first "=XX" with the single char whose code is hex XX,
                // then rescans from the start. For example, "Caf=E9" becomes "Café". An '='
                // without two following chars makes Substring throw, and ParseVCard's catch
                // handles it.
                int indexOfEq = retVal.IndexOf('=');
                String subStringLeft = retVal.Substring(0, indexOfEq);
                String hexChar = retVal.Substring(indexOfEq + 1, 2);
                char charasBytes = (char)(int.Parse(hexChar, System.Globalization.NumberStyles.HexNumber));
                String subStringRight = retVal.Substring(indexOfEq + 3, retVal.Length - (indexOfEq + 3));

                retVal = subStringLeft + charasBytes + subStringRight;
            }

            return retVal;
        }
    }
}
