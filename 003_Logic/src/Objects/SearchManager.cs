/*
 * Searches SMS messages, contacts and contact groups for entries starting with the search text,
 * ignoring case under the current culture. Setting SearchString rebuilds the result list
 * synchronously and then raises HasResult and SearchResult so bindings re-read them. Empty text
 * gives no results. Each read of SearchResult wraps the same list in a new CollectionViewSource
 * grouped by each result's Type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using Logic.Lang;

namespace Logic.Objects
{
    public class SearchManager : INotifyPropertyChanged
    {
        private SMSList m_smsList;
        private PhoneBook m_contacts;
        private ContactGroups m_groups;

        public bool HasResult
        {
            get
            {
                // Reflects the list built by the last UpdateSearchResult.
                return m_result.Count > 0;
            }
        }

        private string m_searchString = string.Empty;

        public string SearchString
        {
            get
            {
                return m_searchString;
            }
            set
            {
                //Only update if the search string really changed.
                if (!m_searchString.Equals(value))
                {
                    m_searchString = value;
                    OnPropertyChanged("SearchString");
                    UpdateSearchResult();
                    OnPropertyChanged("HasResult");
                    OnPropertyChanged("SearchResult");
                }
            }
        }

        private List<SearchResultObject> m_result = new List<SearchResultObject>();

        public CollectionViewSource SearchResult
        {
            get
            {
                // A new view is created on every read, so grouping state is not shared between
                // reads.
                CollectionViewSource searchCollection = new CollectionViewSource();
                searchCollection.Source = m_result;
                PropertyGroupDescription groupByTypeDescription = new PropertyGroupDescription("Type");
                searchCollection.GroupDescriptions.Add(groupByTypeDescription);

                return searchCollection;
            }
        }

        public SearchManager(SMSList sms, PhoneBook contacts, ContactGroups groups)
        {
            m_smsList = sms;
            m_contacts = contacts;
            m_groups = groups;
        }

        /// <summary>
        /// Clears the previous results, then appends matches in a fixed order: SMS messages first,
        /// then contacts, then groups.
        /// </summary>
        private void UpdateSearchResult()
        {
            m_result.Clear();
            //Search SMS
            var SMSresults =
                from SMSObject sms in m_smsList.SMSs
                where (isSMSInFilter(sms))
                select sms;

            foreach (var search in SMSresults)
            {
                // SMS results are grouped under their status text. Contacts and groups use the
                // localized "Contacts" and "Groups" headings instead.
                SearchResultObject result = new SearchResultObject() { Type = search.SMSStatusText, Value = search, ObjectType = SearchResultObjectType.SMS.ToString() };
                m_result.Add(result);
            }

            //Search Contacts
            if (!m_searchString.Equals(string.Empty))
            {
                var ContactResults =
                    from PhoneBookPostObject post in m_contacts.ThePhoneBook
                    where post.Name.StartsWith(m_searchString, StringComparison.CurrentCultureIgnoreCase)
                    select post;

                foreach (var search in ContactResults)
                {
                    SearchResultObject result = new SearchResultObject() { Type = SmsMessage.Instance().Contacts, Value = search, ObjectType = SearchResultObjectType.Contact.ToString() };
                    m_result.Add(result);
                }
            }

            //Search Groups
            if (!m_searchString.Equals(string.Empty))
            {
                var GroupsResults =
                    from ContactGroupObject groups in m_groups.Groups
                    where groups.Name.StartsWith(m_searchString, StringComparison.CurrentCultureIgnoreCase)
                    select groups;

                foreach (var search in GroupsResults)
                {
                    SearchResultObject result = new SearchResultObject() { Type = SmsMessage.Instance().Groups, Value = search, ObjectType = SearchResultObjectType.Group.ToString() };
                    m_result.Add(result);
                }
            }
        }

        /// <summary>
        /// An SMS matches when any receiver's phone number, or the name of its linked phonebook
        /// entry, starts with the search text. Receivers without a linked entry are matched only by
        /// number.
        /// </summary>
        private bool isSMSInFilter(SMSObject sms)
        {
            if (m_searchString.Equals(""))
                return false;
            foreach (var reciver in sms.Recivers.TheRecivers)
            {
                if (!m_searchString.Equals("") && reciver.PhoneNumber.StartsWith(m_searchString, StringComparison.CurrentCultureIgnoreCase))
                    return true;
                if (!m_searchString.Equals("") && reciver.PhoneBookPost != null && reciver.PhoneBookPost.Name.StartsWith(m_searchString, StringComparison.CurrentCultureIgnoreCase))
                    return true;
            }
            return false;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Only subscribed handlers are called; with no subscribers nothing is raised.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #endregion
    }
}
