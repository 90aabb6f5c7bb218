/*
 * Holds the time of a delivery report and writes it to XML as a tick count.
 */
using System;
using System.Xml.Linq;

namespace Logic.Objects
{
    public class DeliveryReportObject
    {
        public DateTime TimeStamp { get; set; }

        public DeliveryReportObject()
        {   
        }

        public DeliveryReportObject(XElement xml)
        {
            // With null XML, the time stays at its default value.
            if (xml != null)
            {
                try
                {
                    TimeStamp = new DateTime(long.Parse(xml.Element("TimeStamp").Value));
                }
                catch
                {
                    // A missing element or an unparsable value also gives the default DateTime
                    // instead of throwing.
                    TimeStamp = new DateTime();
                }
            }
        }

        internal XElement ToXmlElement()
        {
            // Writes Ticks, the form that the XML constructor parses back.
            return new XElement("DeliveryReport",
                                        new XElement("TimeStamp", TimeStamp.Ticks));
        }
    }
}
