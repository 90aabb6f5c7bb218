using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Calvalin.SOLDAFEN;
using Logic.Enums;

namespace Logic.Objects
{
    /// <summary>
    /// All messages of the SMS utility, in the order they were added, plus the sorted list of the
    /// folder that is shown and the number of unread messages. SMSManager adds and removes
    /// messages on SMSs directly, from the UI thread, the device callback thread and pool threads,
    /// and then asks for the shown list or the counters to be rebuilt. No WPF object is created
    /// here, so the list can be built on any thread; the shown list is replaced as a whole rather
    /// than changed in place, so a binding never sees it change under its feet.
    /// </summary>
    public class SMSList : INotifyPropertyChanged
    {
        private List<SMSObject> m_smss;
        private List<SMSObject> m_filteredSMSs;
        private SMSGuiStatus m_filter;
        private SmsSortOrder m_sortOrder;
        private int m_nbrOfNewSMS;

        #region Properties

        /// <summary>
        /// Every message, in the order added; the last one is the newest.
        /// </summary>
        public List<SMSObject> SMSs
        {
            get { return m_smss; }
        }

        /// <summary>
        /// The messages of the shown folder, sorted by SortOrder.
        /// </summary>
        public List<SMSObject> FilteredSMSs
        {
            get { return m_filteredSMSs; }
        }

        public SmsSortOrder SortOrder
        {
            get { return m_sortOrder; }
            set
            {
                if (value != m_sortOrder)
                {
                    m_sortOrder = value;
                    OnPropertyChanged("SortOrder");
                    updateFilteredList();
                }
            }
        }

        /// <summary>
        /// Unread messages in the Inbox, as counted by the last UpdateCounters.
        /// </summary>
        public int NbrOfNewSMS
        {
            get { return m_nbrOfNewSMS; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Starts with the messages read from disk, showing the Inbox with the newest first.
        /// </summary>
        public SMSList(List<SMSObject> smsOnDisk)
        {
            m_smss = new List<SMSObject>();
            if (smsOnDisk != null)
            {
                m_smss.AddRange(smsOnDisk);
            }
            m_filter = SMSGuiStatus.Inbox;
            m_sortOrder = SmsSortOrder.DateTimeDes;
            m_filteredSMSs = new List<SMSObject>();
            updateFilteredList();
            UpdateCounters();
        }

        #endregion

        #region Public methods

        public void AddSMS(SMSObject sms)
        {
            m_smss.Add(sms);
        }

        /// <summary>
        /// Links every receiver that has no phone book post yet to the post with its number.
        /// </summary>
        public void BindPhoneBookToSMS(PhoneBook phoneBook)
        {
            foreach (SMSObject sms in m_smss.ToArray())
            {
                foreach (SMSReciverObject reciver in sms.Recivers.TheRecivers)
                {
                    if (reciver.PhoneBookPost == null && reciver.PhoneNumber != null)
                    {
                        reciver.PhoneBookPost = phoneBook.GetPost(reciver.PhoneNumber);
                    }
                }
            }
        }

        /// <summary>
        /// The message with a sent receiver that has this message reference (other receivers keep
        /// the default 0). The reference is only 0-255, so the newest such message is returned.
        /// </summary>
        public SMSObject Find(int messageReference)
        {
            SMSObject[] smss = m_smss.ToArray();
            for (int i = smss.Length - 1; i >= 0; i--)
            {
                if (smss[i].Recivers.GetReciverByMessageRefernece(messageReference) != null)
                {
                    return smss[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The message that is the copy of this SIM message, or null when it has none.
        /// </summary>
        public SMSObject Find(string imsi, SMSContent content)
        {
            foreach (SMSObject sms in m_smss.ToArray())
            {
                if (sms.IsMessageStoredOnSim(imsi, content))
                {
                    return sms;
                }
            }
            return null;
        }

        /// <summary>
        /// A sorted copy of the messages of one folder. It is a copy, so the caller may change the
        /// list of messages while going through it.
        /// </summary>
        public List<SMSObject> GetFilteredList(SMSGuiStatus status)
        {
            return sort(m_smss.ToArray().Where(sms => sms.Status == status)).ToList();
        }

        /// <summary>
        /// Shows the given folder, with its current content.
        /// </summary>
        public void UpdateFilter(SMSGuiStatus status)
        {
            m_filter = status;
            updateFilteredList();
        }

        /// <summary>
        /// Shows the folder of the selected message list. The folder list is shown beside every
        /// tab, so it is rebuilt whatever tab is selected.
        /// </summary>
        public void UpdateLists(SMSGuiTabs tab, SMSMessageTabs messageTab)
        {
            UpdateFilter(getFolder(messageTab));
        }

        /// <summary>
        /// Counts all counters again.
        /// </summary>
        public void UpdateCounters()
        {
            updateNbrOfNewSMS();
        }

        /// <summary>
        /// Counts again the counter that messages of this status change. Only received messages
        /// are counted (as new), so other statuses change nothing.
        /// </summary>
        public void UpdateCounters(SMSStatus status)
        {
            if (status == SMSStatus.Inbox || status == SMSStatus.InboxRead)
            {
                updateNbrOfNewSMS();
            }
        }

        #endregion

        #region Private methods

        private void updateFilteredList()
        {
            m_filteredSMSs = GetFilteredList(m_filter);
            OnPropertyChanged("FilteredSMSs");
        }

        private void updateNbrOfNewSMS()
        {
            int nbrOfNewSMS = m_smss.ToArray().Count(sms => sms.Status == SMSGuiStatus.Inbox && sms.SMSStatus == SMSStatus.Inbox);
            if (nbrOfNewSMS != m_nbrOfNewSMS)
            {
                m_nbrOfNewSMS = nbrOfNewSMS;
                OnPropertyChanged("NbrOfNewSMS");
            }
        }

        private IEnumerable<SMSObject> sort(IEnumerable<SMSObject> smss)
        {
            switch (m_sortOrder)
            {
                case SmsSortOrder.DateTimeAsc:
                    return smss.OrderBy(sms => sms.DateTime);
                case SmsSortOrder.NameAsc:
                    return smss.OrderBy(getSortName, StringComparer.CurrentCultureIgnoreCase);
                case SmsSortOrder.NameDes:
                    return smss.OrderByDescending(getSortName, StringComparer.CurrentCultureIgnoreCase);
                default:
                    return smss.OrderByDescending(sms => sms.DateTime);
            }
        }

        /// <summary>
        /// Messages are sorted by name on their first receiver, the sender of a received message.
        /// </summary>
        private static string getSortName(SMSObject sms)
        {
            SMSReciverObject reciver = sms.Recivers.GetFirst();
            return (reciver == null) ? string.Empty : reciver.Presentation;
        }

        private static SMSGuiStatus getFolder(SMSMessageTabs messageTab)
        {
            switch (messageTab)
            {
                case SMSMessageTabs.DRAFT:
                    return SMSGuiStatus.Draft;
                case SMSMessageTabs.SENT:
                    return SMSGuiStatus.Sent;
                case SMSMessageTabs.OUTBOX:
                    return SMSGuiStatus.Outbox;
                case SMSMessageTabs.TRASH:
                    return SMSGuiStatus.Trash;
                default:
                    return SMSGuiStatus.Inbox;
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion
    }
}
