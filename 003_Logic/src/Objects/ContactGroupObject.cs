/*
 * Holds one named contact group and runs its edit cycle against the shared phonebook, whose
 * contacts carry per-number selection flags that the UI binds to. StartEdit saves the name and the
 * flags currently set on the phonebook contacts, then sets the flags to match this group's
 * members. SaveEdit turns the flags back into member posts, stores the group and ends the edit,
 * while CancelEdit reverts the name. Either way of ending an edit passes through the IsEditing
 * setter and CancelEdit, which put the saved flags back. ContactGroupPost links one member to its
 * phonebook contact, both as an object and by ID, with one flag for each number to use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using Logic.Lang;
using Logic.Customization;
using Logic.Controls;
using Logic.DataSource;

namespace Logic.Objects
{
    public class ContactGroupObject : INotifyPropertyChanged
    {
        public int GroupID { get; set; }
        /// <summary>
        /// StartEdit and SaveEdit iterate this collection, so it must be non-null before either is
        /// called.
        /// </summary>
        public ObservableCollection<ContactGroupPost> Contacts { get; set; }
        public String Name { get; set; }


        /// <summary>
        /// Has no change notification of its own; StartEdit raises IsExpanded itself after setting
        /// it.
        /// </summary>
        public bool IsExpanded { get; set; }

        private bool m_isEditing;

        public bool IsEditing
        {
            get { return m_isEditing; }
            // Setting it to false while editing calls CancelEdit, so every path that ends an edit
            // restores the picker flags; setting it to true does nothing more.
            set
            {
                if (m_isEditing != value)
                {
                    m_isEditing = value;
                    if (!value)
                        CancelEdit();
                    OnPropertyChanged("IsEditing");
                }
            }
        }

        private String m_originalName;

        /// <summary>
        /// The new-message picker's selection flags, which the edit borrows on the same shared
        /// phonebook objects; kept from StartEdit until the edit is saved or cancelled.
        /// </summary>
        private List<KeyValuePair<PhoneBookPostObject, bool[]>> m_pickerSelection;

        /// <summary>
        /// Shared phonebook set through setContacts; PhoneBook reads from it, so it must be set
        /// before an edit starts.
        /// </summary>
        private ObservableCollection<PhoneBookPostObject> m_contacts;

        public SmsMessage Message
        {
            get { return SmsMessage.Instance(); }
        }

        public SMSCustomization Customization
        {
            get { return SMSCustomization.Instance(); }
        }

        public List<PhoneBookPostObject> PhoneBook
        {
            get
            {
                // Builds a new name-sorted list on every read; the list is new, but it holds the
                // shared contact objects, so flag changes made through it also reach the picker.
                var pb = from p in m_contacts orderby p.Name select p;
                return pb.ToList();
            }
        }


        public void setContacts(ObservableCollection<PhoneBookPostObject> con)
        {
            m_contacts = con;
        }

        public void CancelEdit()
        {
            // Only an open edit is reverted, to the name from StartEdit; a new group goes back to
            // having none.
            if (m_isEditing)
            {
                Name = m_originalName;
                OnPropertyChanged("Name");
            }
            // When CancelEdit is called directly during an edit, this assignment re-enters
            // CancelEdit with m_isEditing already false; that inner call restores the flags, and
            // the outer restore then finds nothing left to do.
            IsEditing = false;
            // The shared contacts get back the picker's selection, not this group's. SaveEdit
            // comes here too, through the IsEditing setter.
            RestorePickerSelection();
        }

        public void StartEdit() 
        {
            m_originalName = Name;
            // A second Edit while editing keeps the selection taken by the first.
            if (m_pickerSelection == null)
            {
                // Stores the four flags in the order Home, Mobile, Other, Work, which
                // RestorePickerSelection reads back by index.
                m_pickerSelection = PhoneBook.Select(p => new KeyValuePair<PhoneBookPostObject, bool[]>(p,
                    new[] { p.HomeNumberIsSelected, p.MobileNumberIsSelected, p.OtherNumberIsSelected, p.WorkNumberIsSelected })).ToList();
            }

            // Clears every flag first, so only this group's members end up selected.
            foreach (var item in PhoneBook)
            {
                item.HomeNumberIsSelected = false;
                item.MobileNumberIsSelected = false;
                item.OtherNumberIsSelected = false;
                item.WorkNumberIsSelected = false;
            }

            foreach (var item in Contacts)
            {
                // Posts whose contact was not resolved are skipped.
                if (item.Contact != null)
                {
                    item.Contact.HomeNumberIsSelected = item.UseHomeNumber;
                    item.Contact.MobileNumberIsSelected = item.UseMobileNumber;
                    item.Contact.OtherNumberIsSelected = item.UseOtherNumber;
                    item.Contact.WorkNumberIsSelected = item.UseWorkNumber;
                }
            }

            OnPropertyChanged("PhoneBook");
            // Set after the flags, so the edit opens on this group's selection.
            IsEditing = true;
            IsExpanded = true;
            OnPropertyChanged("IsExpanded");
        }

        public void SaveEdit()
        {
            // A null or whitespace-only name shows a notice and returns with the edit still open
            // and nothing changed.
            if (Name == null || Name.Trim().Equals(String.Empty))
            {
                MessageBox.Show(Message.StateName + "!",
                                Message.Information,
                                MessageBoxButtons.OK,
                                MessageBoxImage.Information,
                                MessageBoxIcon.SMS);
                return;
            }

            // Cleared before IsEditing is set to false below, so no name from an earlier edit
            // is left behind.
            m_originalName = null;

            // The member list is rebuilt from scratch: a contact with only Mobile flagged, for
            // example, becomes a post with UseMobileNumber true and the other three false.
            Contacts.Clear();
            foreach (var phoneBookContact in this.PhoneBook)
            {
                if (phoneBookContact.HomeNumberIsSelected || phoneBookContact.MobileNumberIsSelected || phoneBookContact.OtherNumberIsSelected || phoneBookContact.WorkNumberIsSelected)
                {
                    ContactGroupPost cgpost = new ContactGroupPost();
                    cgpost.Contact = phoneBookContact;
                    cgpost.PhoneBookPostID = phoneBookContact.ID;
                    cgpost.UseHomeNumber = phoneBookContact.HomeNumberIsSelected;
                    cgpost.UseMobileNumber = phoneBookContact.MobileNumberIsSelected;
                    cgpost.UseOtherNumber = phoneBookContact.OtherNumberIsSelected;
                    cgpost.UseWorkNumber = phoneBookContact.WorkNumberIsSelected;
                    
                    Contacts.Add(cgpost);
                }

                // Called for every phonebook contact, member or not, so contacts just removed from
                // the group are updated too.
                phoneBookContact.UpdateIsInGroups();
            }
            // Stores the rebuilt group before IsEditing is cleared, which is the step that
            // restores the picker flags.
            ContactGroupsDataSource.UpdateGroup(this);

            // Passes through the setter into CancelEdit; because m_isEditing is already false
            // there, the new name is kept and only the flags are restored.
            IsEditing = false;

            OnPropertyChanged("Name");
        }

        private void RestorePickerSelection()
        {
            // There is nothing to restore if no edit was started or the flags were already
            // restored.
            if (m_pickerSelection == null)
                return;
            foreach (var item in m_pickerSelection)
            {
                item.Key.HomeNumberIsSelected = item.Value[0];
                item.Key.MobileNumberIsSelected = item.Value[1];
                item.Key.OtherNumberIsSelected = item.Value[2];
                item.Key.WorkNumberIsSelected = item.Value[3];
            }
            // Cleared so that the next StartEdit takes a fresh snapshot.
            m_pickerSelection = null;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(String name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }

    public class ContactGroupPost
    {
        public PhoneBookPostObject Contact { get; set; }
        /// <summary>
        /// The ID is kept alongside the object so the link can be resolved again against a freshly
        /// loaded phonebook.
        /// </summary>
        public int PhoneBookPostID { get; set; }
        public bool UseMobileNumber { get; set; }
        public bool UseHomeNumber { get; set; }
        public bool UseWorkNumber { get; set; }
        public bool UseOtherNumber { get; set; }

        public SmsMessage Message
        {
            get { return SmsMessage.Instance(); }
        }

        public SMSCustomization Customization
        {
            get { return SMSCustomization.Instance(); }
        }
    }
}
