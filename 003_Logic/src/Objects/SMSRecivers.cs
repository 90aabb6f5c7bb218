/*
 * Holds the receivers of one SMS and gives SMSObject display text, phone-number strings, lookups
 * by delivery or message reference, and XML reading and writing of the Recivers element.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Calvalin.SOLDAFEN;

namespace Logic.Objects
{
    public class SMSRecivers
    {

        #region Properties

        /// <summary>
        /// This list is shared with SMSObject, which reads its count and first entry.
        /// </summary>
        public List<SMSReciverObject> TheRecivers { get; set; }

        public string Presentation 
        {
            get
            {
                string text = string.Empty;

                // Get all reciver and add add the presentation ", "
                foreach (SMSReciverObject reciver in TheRecivers) {
                    // For example, receivers "Anna" and "Bo" give "Anna, Bo, " (10 characters),
                    // which becomes "Anna, Bo". Any text of 22 or more characters becomes its
                    // first 17 characters plus "...".
                    text = text + reciver.Presentation + ", ";
                }

                // Remove the lasting ", " if its small otherwise get the first 17 chars and add "..."
                if (text.Length < 22 && text.Length >= 2) {
                    text = text.Substring(0, text.Length - 2);
                }
                else if( text.Length > 0) {
                    // A single empty presentation gives ", " (length 2), which the first branch
                    // turns into an empty string.
                    text = text.Substring(0, 17) + "...";
                }

                return text;
            }
        }

        #endregion Properties

        #region Constructors

        public SMSRecivers() 
        {
            TheRecivers = new List<SMSReciverObject>();
        }

        public SMSRecivers(XElement xml)
        {
            this.TheRecivers = new List<SMSReciverObject>();

            if (xml != null)
            {
                // Only child elements named Reciver are read; others are ignored.
                foreach(XElement reciver in xml.Elements("Reciver") )
                {
                    this.TheRecivers.Add(new SMSReciverObject(reciver));
                }
            }
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Returns null for an empty list, which callers in SMSObject test for.
        /// </summary>
        public SMSReciverObject GetFirst() 
        {
            if (TheRecivers.Count > 0) {
                return TheRecivers[0];
            }
            return null;
        }

        /// <summary>
        /// The first receiver with a matching delivery reference is returned, or null if there is
        /// none.
        /// </summary>
        internal SMSReciverObject GetReciver(int deliveryReference)
        {
            foreach (SMSReciverObject reciver in TheRecivers)
            {
                if (reciver.DeliveryReference == deliveryReference)
                {
                    return reciver;
                }
            }

            return null;
        }

        /// <summary>
        /// A match also requires the receiver to be in the Sent status.
        /// </summary>
        internal SMSReciverObject GetReciverByMessageRefernece(int messageReference)
        {
            foreach (SMSReciverObject reciver in TheRecivers)
            {
                if (reciver.MessageReference == messageReference && reciver.SMSStatus == SMSStatus.Sent)
                {
                    return reciver;
                }
            }

            return null;
        }
        #endregion Methods

        /// <summary>
        /// Clears the given element and rewrites it from the current list, so removed receivers
        /// disappear from it.
        /// </summary>
        internal void UpdateXmlElement(XElement recivers)
        {
            recivers.RemoveAll();
            foreach (SMSReciverObject reciver in this.TheRecivers) {
                recivers.Add(reciver.ToXmlElement());
            }
        }

        internal XElement ToXmlElement()
        {
            XElement recivers = new XElement("Recivers");
            foreach (SMSReciverObject reciver in this.TheRecivers) {
                recivers.Add(reciver.ToXmlElement());
            }
            return recivers;
        }

        /// <summary>
        /// Phone numbers are joined with ";" and no trailing separator; an empty list gives "".
        /// </summary>
        public override string ToString() {
            StringBuilder recivers = new StringBuilder();
            for (int i = 0; i < TheRecivers.Count; i++) {
                recivers.Append(TheRecivers[i].PhoneNumber);
                if (i != TheRecivers.Count - 1) { 
                    recivers.Append(";");
                }
            }
            return recivers.ToString();
        }

        internal string GetReciverNumberString() {
            string phone = string.Empty;

            foreach (SMSReciverObject reciver in TheRecivers) {
                phone = phone + reciver.PhoneNumber + ";";
            }

            // The trailing ";" is removed only when the string is longer than 2 characters. For
            // example, "12;" gives "12", but a single one-character number "1;" gives an empty
            // string.
            if(phone.Length > 2) {
                return phone.Substring(0, phone.Length - 1);
            }

            return string.Empty;

        }

    }
}
