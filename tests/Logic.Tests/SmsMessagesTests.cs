/*
 * Tests of the SMS message model kept in memory, with no modem or files. Messages and receivers
 * are built directly, written to and read from XML elements, and grouped in an SMSList. Received
 * builds a one-receiver message as it comes from the modem, and several tests feed such messages
 * into SMSList. There they check filtering by folder, sorting, unread counts, and lookups by
 * delivery reference or SIM slot. Other tests check derived values: the folder from the status,
 * the part count from the text, the send error text from the modem's code, and the receiver line
 * shown in lists.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Calvalin.SOLDAFEN;
using Logic.Enums;
using Logic.Lang;
using Logic.Objects;
using Xunit;

namespace Logic.Tests
{
    /// <summary>
    /// SMS jobs "write and send" (parts, receivers and their send errors), "keep messages in
    /// SmsList.xml", "list by folder, sort and read" and "sync the SIM's messages": the message
    /// and receiver objects as SMSManager and SmsXmlDataSource use them.
    /// </summary>
    public class SmsMessagesTests
    {
        /// <summary>
        /// Sets SMSStatus after construction so the folder follows the status as the setter derives
        /// it. The receiver carries the same status and a contact with the given name, which
        /// sorting by name uses.
        /// </summary>
        private static SMSObject Received(string name, DateTime time, SMSStatus status)
        {
            // As SMSManager takes a message from the modem; a status set later moves it to its folder.
            SMSObject sms = new SMSObject(new SMSContent { text = "Hi", dateTime = time });
            sms.SMSStatus = status;
            sms.Recivers.TheRecivers.Add(new SMSReciverObject { PhoneNumber = "0701", SMSStatus = status, PhoneBookPost = new PhoneBookPostObject { Name = name } });
            return sms;
        }

        [Fact]
        public void SentMessageReadsBackFromTheListFile()
        {
            SMSObject sms = new SMSObject();
            sms.ID = 7;
            sms.Text = "See you at 8";
            sms.DateTime = new DateTime(2020, 5, 1, 8, 0, 0);
            sms.SIMIndex = 3;
            sms.IsSMSSavedOnSIM = true;
            sms.IsDeliveryReportRequested = true;
            sms.IsReplyRequested = true;
            sms.HasReplied = true;
            sms.ValidityPeriod = SMSValidityPeriod.One_day;
            sms.SMSStatus = SMSStatus.OutboxSendPending;
            sms.Recivers.TheRecivers.Add(new SMSReciverObject { PhoneNumber = "+46701234567", SMSStatus = SMSStatus.Sent, DeliveryReference = 12, MessageReference = 34, SendErrorCode = "0", DeliveryReport = new DeliveryReportObject { TimeStamp = new DateTime(2020, 5, 1, 8, 0, 5) } });
            sms.Recivers.TheRecivers.Add(new SMSReciverObject { PhoneNumber = "0702", SMSStatus = SMSStatus.OutboxSendPending, SendErrorCode = "2200" });

            // Writes the message as an SMS element and builds a new object from it, so each field
            // asserted below must survive the round trip.
            SMSObject read = new SMSObject(sms.ToXmlElement("SMS"));

            Assert.Equal(7, read.ID);
            Assert.Equal("See you at 8", read.Text);
            Assert.Equal(sms.DateTime, read.DateTime);
            Assert.Equal(3, read.SIMIndex);
            Assert.True(read.IsSMSSavedOnSIM && read.IsDeliveryReportRequested && read.IsReplyRequested && read.HasReplied);
            Assert.Equal(SMSValidityPeriod.One_day, read.ValidityPeriod);
            Assert.Equal(SMSStatus.OutboxSendPending, read.SMSStatus);
            // Status is never set here; OutboxSendPending alone puts the message in the Outbox
            // folder.
            Assert.Equal(SMSGuiStatus.Outbox, read.Status);
            Assert.Equal(2, read.Recivers.TheRecivers.Count);
            SMSReciverObject sent = read.Recivers.TheRecivers[0];
            Assert.Equal("+46701234567", sent.PhoneNumber);
            Assert.Equal(SMSStatus.Sent, sent.SMSStatus);
            Assert.Equal(12, sent.DeliveryReference);
            Assert.Equal(34, sent.MessageReference);
            Assert.Equal(new DateTime(2020, 5, 1, 8, 0, 5), sent.DeliveryReport.TimeStamp);
            // A receiver without a delivery report reads back with null, not an empty report.
            Assert.Null(read.Recivers.TheRecivers[1].DeliveryReport);
            Assert.Equal("2200", read.Recivers.TheRecivers[1].SendErrorCode);
        }

        [Fact]
        public void EntryOfAnOlderFileTakesItsFolderFromTheStatusAndIsBroughtUpToDate()
        {
            SMSObject sms = Received("Anna", new DateTime(2020, 1, 1), SMSStatus.InboxRead);
            XElement entry = sms.ToXmlElement("SMS");
            // Removing Status and IsVCardSavedToPhoneBook makes the element look like one from an
            // older file.
            entry.Element("Status").Remove();
            entry.Element("IsVCardSavedToPhoneBook").Remove();
            // Without a Status element the folder comes from SMSStatus, so InboxRead gives Inbox.
            Assert.Equal(SMSGuiStatus.Inbox, new SMSObject(entry).Status);

            sms.Status = SMSGuiStatus.Trash;
            sms.Recivers.TheRecivers.Clear();
            // UpdateXmlElement writes the current state into the existing element, adding Status
            // back and removing the cleared receivers.
            sms.UpdateXmlElement(entry);

            SMSObject read = new SMSObject(entry);
            Assert.Equal(SMSGuiStatus.Trash, read.Status);
            Assert.Empty(read.Recivers.TheRecivers);
        }

        [Theory]
        [InlineData(SMSStatus.Inbox, SMSGuiStatus.Inbox)]
        [InlineData(SMSStatus.Sent, SMSGuiStatus.Sent)]
        [InlineData(SMSStatus.OutboxSendPending, SMSGuiStatus.Outbox)]
        [InlineData(SMSStatus.OutboxFailed, SMSGuiStatus.Draft)]
        public void StatusPutsTheMessageInItsFolderExceptInTheTrash(SMSStatus status, SMSGuiStatus folder)
        {
            // The start folder differs from the expected one, so the assertion only passes if the
            // SMSStatus setter moved the message.
            SMSObject sms = new SMSObject { Status = (folder == SMSGuiStatus.Inbox) ? SMSGuiStatus.Sent : SMSGuiStatus.Inbox };
            sms.SMSStatus = status;
            Assert.Equal(folder, sms.Status);

            sms.Status = SMSGuiStatus.Trash;
            // In the Trash, a new status leaves the folder unchanged.
            sms.SMSStatus = status;
            Assert.Equal(SMSGuiStatus.Trash, sms.Status);
        }

        /// <summary>
        /// Letters outside the GSM alphabet: below 256 a part holds 140, 128 and then 134; above,
        /// 70, 64 and then 67. A text that fills its last part exactly takes no extra part.
        /// </summary>
        [Theory]
        [InlineData('\u00e2', 140, 1)]
        [InlineData('\u0416', 71, 2)]
        [InlineData('\u0416', 201, 3)]
        [InlineData('\u0416', 202, 4)]
        public void TextTakesPartsByItsAlphabet(char letter, int length, int parts)
        {
            SMSObject sms = new SMSObject();
            // For example, 201 copies of Ж fill three parts of 67 exactly, while 202 copies need a
            // fourth part.
            sms.Text = new string(letter, length);
            // NbrOfSMSString begins with the part count and a space; the rest of the string is not
            // checked.
            Assert.StartsWith(parts + " ", sms.NbrOfSMSString);
        }

        [Fact]
        public void TextOverTheAllowedPartsIsHandedBackToTheTextBox()
        {
            // No settings are loaded here, so the limit is its floor of one part.
            Assert.Equal(1, SMSConfigObject.NbrOfMessagesAllowed);
            SMSObject sms = new SMSObject();
            string handedBack = null;
            sms.SmsMessageTextBoxUpdate += text => handedBack = text;

            // Seventy copies of Ж fit in one part, so the text stays as it is and no event fires.
            sms.Text = new string('\u0416', 70);
            Assert.Null(handedBack);
            Assert.False(sms.IsMessageLongerThenAllowedToSend);

            sms.Text = new string('\u0416', 71);
            // Seventy-one copies need two parts, more than allowed. The event hands back the first
            // 70 characters for the text box, and the message is flagged as too long.
            Assert.Equal(new string('\u0416', 70), handedBack);
            Assert.True(sms.IsMessageLongerThenAllowedToSend);
        }

        [Theory]
        [InlineData("", false, false)]
        [InlineData("0", false, false)]
        [InlineData("2201", true, false)]
        [InlineData("2200", false, true)]
        [InlineData("2203", false, true)]
        public void ReceiverShowsTheSendErrorOfTheModem(string code, bool numberNotAllowed, bool noService)
        {
            SmsMessage message = SmsMessage.Instance();
            // Empty and "0" mean no error; 2201 means the number is not allowed; 2200 and 2203
            // mean no service.
            string expected = numberNotAllowed ? message.ErrorMessageNumberNotAllowed : noService ? message.ErrorMessageNoService : string.Empty;
            Assert.Equal(expected, new SMSReciverObject { SendErrorCode = code }.SendErrorCodeString);
        }

        [Fact]
        public void ReceiversShowContactNamesAndAreCutAfter17Characters()
        {
            SMSRecivers recivers = new SMSRecivers();
            recivers.TheRecivers.Add(new SMSReciverObject { PhoneNumber = "0701", PhoneBookPost = new PhoneBookPostObject { Name = "Anna" } });
            recivers.TheRecivers.Add(new SMSReciverObject { PhoneNumber = "0702" });
            // Presentation shows a contact's name where there is one and the number otherwise,
            // joined by ", "; ToString joins the numbers with ";".
            Assert.Equal("Anna, 0702", recivers.Presentation);
            Assert.Equal("0701;0702", recivers.ToString());

            recivers.TheRecivers.Add(new SMSReciverObject { PhoneNumber = "+46703456789" });
            // "Anna, 0702, +4670" is 17 characters, so the line is cut there and "..." is added.
            Assert.Equal("Anna, 0702, +4670...", recivers.Presentation);

            SMSRecivers hiddenSender = new SMSRecivers();
            hiddenSender.TheRecivers.Add(new SMSReciverObject { PhoneNumber = "" });
            // A receiver with an empty number shows as an empty line.
            Assert.Equal("", hiddenSender.Presentation);
        }

        [Theory]
        [InlineData("+46701234567", SMSStatus.Inbox, false)]
        [InlineData("MyBank", SMSStatus.Inbox, true)]
        [InlineData("MyBank", SMSStatus.Sent, false)]
        public void ReplyIsOfferedOnlyToANumericSender(string sender, SMSStatus status, bool alfaNumeric)
        {
            SMSObject sms = new SMSObject { SMSStatus = status };
            sms.Recivers.TheRecivers.Add(new SMSReciverObject { PhoneNumber = sender });
            // Only a received message with a non-numeric sender counts as alphanumeric; the same
            // name on a sent message does not.
            Assert.Equal(alfaNumeric, sms.IsAlfaNumericSender());
        }

        [Fact]
        public void FolderListsNewestFirstSortsByNameAndCountsTheUnread()
        {
            SMSObject older = Received("Bo", new DateTime(2020, 1, 1), SMSStatus.Inbox);
            SMSObject newer = Received("Anna", new DateTime(2020, 1, 2), SMSStatus.InboxRead);
            SMSObject sent = Received("Cleo", new DateTime(2020, 1, 3), SMSStatus.Sent);
            SMSList list = new SMSList(new List<SMSObject> { older, sent, newer });

            // The list starts at the inbox, newest first, and leaves the sent message out.
            Assert.Equal(new[] { newer, older }, list.FilteredSMSs);
            // Only the Inbox status counts as new; InboxRead does not.
            Assert.Equal(1, list.NbrOfNewSMS);

            list.SortOrder = SmsSortOrder.NameDes;
            // NameDes sorts by contact name from Z to A, so Bo comes before Anna.
            Assert.Equal(new[] { older, newer }, list.FilteredSMSs);

            // Switching to the sent tab filters the list to the Sent folder.
            list.UpdateLists(SMSGuiTabs.Messages, SMSMessageTabs.SENT);
            Assert.Equal(new[] { sent }, list.FilteredSMSs);

            // As SMSManager.CloseSMS marks a shown message read.
            older.SMSStatus = SMSStatus.InboxRead;
            // The counter is not live: it changes only when UpdateCounters recounts after the
            // status change.
            list.UpdateCounters(SMSStatus.Inbox);
            Assert.Equal(0, list.NbrOfNewSMS);
        }

        [Fact]
        public void DeliveryReportFindsTheSentMessageWhoseReceiverGotTheReference()
        {
            // As SMSManager looks up a delivery report; receivers never sent keep reference 0.
            SMSObject sent = Received("Anna", new DateTime(2020, 1, 1), SMSStatus.Sent);
            SMSObject received = Received("Bo", new DateTime(2020, 1, 2), SMSStatus.Inbox);
            SMSObject draft = Received("Cleo", new DateTime(2020, 1, 3), SMSStatus.OutboxFailed);
            SMSList list = new SMSList(new List<SMSObject> { sent, received, draft });

            // The draft and the inbox message also hold receivers with reference 0, yet Find(0)
            // must give the sent message.
            Assert.Same(sent, list.Find(0));
        }

        [Fact]
        public void SimSyncTakesANewMessageInTheSlotOfAnOldOneForNew()
        {
            // A received message keeps the SIM slot it was taken from; later another message
            // lands in that slot.
            SMSObject taken = new SMSObject(new SMSContent { index = 1, text = "Old", smsStatus = SMSStatus.InboxRead });
            SMSList list = new SMSList(new List<SMSObject> { taken });

            // Slot 1 now holds another text with another status, so Find gives no match and the
            // sync takes it as a new message rather than the old one.
            Assert.Null(list.Find("240991234567890", new SMSContent { index = 1, text = "New", smsStatus = SMSStatus.Inbox }));
        }
    }
}
