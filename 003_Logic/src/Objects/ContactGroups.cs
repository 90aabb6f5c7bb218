/*
 * Keeps the process-wide list of contact groups in step with the phonebook and with the groups
 * stored on disk. SetPhoneBook must run first: it loads the groups, gives each one the phonebook,
 * links every member post to its contact by ID, and removes posts whose contact no longer exists
 * before saving those groups again. Adding a group, removing one and deleting a contact then
 * change the list in memory and write the affected groups through ContactGroupsDataSource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Logic.Events;
using System.Collections.ObjectModel;
using Logic.Controls;
using Logic.Lang;
using Logic.Customization;
using System.Windows;
using Logic.DataSource;

namespace Logic.Objects
{
    public class ContactGroups
    {
        #region static
        private static ContactGroups m_instance;

        #endregion

        protected ContactGroups()
        {
        }

        /// <summary>
        /// Created on the first call; every later caller gets the same instance.
        /// </summary>
        public static ContactGroups Instance()
        {
            if (m_instance == null)
                m_instance = new ContactGroups();
            return m_instance;
        }

        private ObservableCollection<PhoneBookPostObject> m_contacts;

        public ObservableCollection<ContactGroupObject> Groups { get; set; }

        public void SetPhoneBook(ObservableCollection<PhoneBookPostObject> contacts)
        {
            // Replaces Groups with the list loaded from disk.
            Groups = ContactGroupsDataSource.GetGroupsOnDisk();


            m_contacts = contacts;
            foreach (var item in Groups)
            {
                item.setContacts(m_contacts);
                foreach (var contact in item.Contacts)
                {
                    // Matches by ID: the first match wins, and no match leaves Contact null.
                    var cont = from p in contacts where p.ID == contact.PhoneBookPostID select p;
                    contact.Contact = cont.Count() > 0 ? cont.First() : null;
                }
                
                // Unresolved posts are removed and the group is written again, so the stored group
                // loses them as well.
                var remlist = from p in item.Contacts where p.Contact == null select p;
                if (remlist.Count() > 0)
                {
                    // Copied to a list first because the query is lazy over the collection that is
                    // being removed from.
                    List<ContactGroupPost> list = remlist.ToList();
                    foreach (var p in list)
                        item.Contacts.Remove(p);
                    ContactGroupsDataSource.UpdateGroup(item);
                }
            }
        }

        public void RemoveGroup(ContactGroupObject cgo)
        {
            ContactGroupsDataSource.DeleteGroup(cgo);
            Groups.Remove(cgo);
            // A contact's group markers are refreshed only when groups are shown in contacts.
            if (SMSCustomization.Instance().ShowGroupsInContact)
            {
                foreach (var item in m_contacts)
                    item.UpdateIsInGroups();
            }
        }

        public ContactGroupObject AddGroup()
        {
            // The new group has no name and no members and is saved at once.
            ContactGroupObject cgo = new ContactGroupObject()
                                        {
                                            Contacts = new ObservableCollection<ContactGroupPost>()
                                        };
            cgo.setContacts(m_contacts);
            ContactGroupsDataSource.UpdateGroup(cgo);
            Groups.Add(cgo);


            return cgo;
        }

        internal void ContactDeletedFromPhonebook(PhoneBookPostObject post)
        {
            foreach (ContactGroupObject item in Groups)
            {
                var remlist = from p in item.Contacts where p.PhoneBookPostID == post.ID select p;
                // Only groups that held the contact are written again.
                if (remlist.Count() > 0)
                {
                    List<ContactGroupPost> list = remlist.ToList();
                    foreach(ContactGroupPost p in list)
                        item.Contacts.Remove(p);
                    ContactGroupsDataSource.UpdateGroup(item);
                }
            }
        }
    }
}
