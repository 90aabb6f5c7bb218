/*
 * Tests of the phone book, contact group and message box answer stores, run against the real files
 * in the user data folder. xUnit builds a new instance for each test. The constructor copies and
 * deletes the three store files before every test, and Dispose writes them back or deletes what
 * the test made. Every test therefore starts from stores that do not yet exist on disk, which is
 * what makes the expected first IDs and the four starting groups hold.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Logic.Common;
using Logic.Controls;
using Logic.DataSource;
using Logic.Lang;
using Logic.Objects;
using Xunit;

namespace Logic.Tests
{
    /// <summary>
    /// SMS jobs "phone book add, edit and delete", "import and export the phone book", "contact
    /// groups" and "copy the SIM's contacts" (the remembered answer): the stores in the user's data
    /// folder as SMSManager, PhoneBook and ContactGroups use them. Each test puts back the user's
    /// files.
    /// </summary>
    public class SmsContactsTests : IDisposable
    {
        /// <summary>
        /// Store files a test may create or change. All three are saved and removed together, so a
        /// test cannot see another test's contacts, groups or remembered answers.
        /// </summary>
        private static readonly string[] m_files = { "PhoneBook.xml", "ContactGroups.xml", "MessageBoxes.xml" };
        /// <summary>
        /// Maps the full path to the file's bytes before the test, or to null when there was no
        /// file, which Dispose reads as "delete whatever the test left".
        /// </summary>
        private readonly Dictionary<string, byte[]> m_savedFiles = new Dictionary<string, byte[]>();

        public SmsContactsTests()
        {
            foreach (string name in m_files)
            {
                string file = GlobalProperties.UserDataPath + name;
                m_savedFiles[file] = File.Exists(file) ? File.ReadAllBytes(file) : null;
                // Deleting a missing file does not throw in .NET, so a file that was never there
                // needs no check.
                File.Delete(file);
            }
        }

        public void Dispose()
        {
            foreach (KeyValuePair<string, byte[]> saved in m_savedFiles)
            {
                // Null means the user had no such file, so any file the test wrote is removed
                // instead of restored.
                if (saved.Value != null)
                {
                    File.WriteAllBytes(saved.Key, saved.Value);
                }
                else
                {
                    File.Delete(saved.Key);
                }
            }
        }

        [Fact]
        public void PhoneBookKeepsAddedEditedAndDeletedContacts()
        {
            // As SMSManager.SavePostToPhoneBook and DeletePostFromPhoneBook store a contact.
            PhoneBookXmlDataSource store = new PhoneBookXmlDataSource();
            // On an empty store the first insert gets ID 1.
            PhoneBookPostObject anna = store.InsertPost(new PhoneBookPostObject { Name = "Anna", MobileNumber = "0701", EmailAddress = "anna@example.com" });
            // UpdatePost on a contact that was never stored adds it. The IDs read back are 1 and
            // 2, so Bo took the next ID.
            PhoneBookPostObject bo = store.UpdatePost(new PhoneBookPostObject { Name = "Bo", WorkNumber = "0802", WorkNumberSimID = 4, IsSavedOnSim = true });
            anna.HomeNumber = "0803";
            // Updating a stored contact must keep its other fields; the e-mail checked below was
            // set only at insert.
            store.UpdatePost(anna);

            List<PhoneBookPostObject> posts = store.GetPosts();
            Assert.Equal(new[] { 1, 2 }, posts.Select(p => p.ID));
            Assert.Equal("0803", posts[0].HomeNumber);
            Assert.Equal("anna@example.com", posts[0].EmailAddress);
            Assert.Equal(4, posts[1].WorkNumberSimID);
            Assert.True(posts[1].IsSavedOnSim);

            // DeletePost returns how many posts it removed: 1 the first time, and 0 once the
            // contact is already gone.
            Assert.Equal(1, store.DeletePost(bo));
            Assert.Equal(0, store.DeletePost(bo));
            Assert.Equal("Anna", store.GetPosts().Single().Name);
            // After Bo (ID 2) is deleted only ID 1 is left, and Cleo gets 2 again. A new ID
            // therefore follows the highest one stored, not a count of all contacts ever added.
            Assert.Equal(2, store.InsertPost(new PhoneBookPostObject { Name = "Cleo" }).ID);
        }

        [Fact]
        public void ExportedPhoneBookImportsBackAndAFileWithADtdIsRefused()
        {
            // A unique name in the temp folder keeps the export away from the user's own files;
            // the finally block deletes it.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            ObservableCollection<PhoneBookPostObject> posts = new ObservableCollection<PhoneBookPostObject>
            {
                new PhoneBookPostObject { Name = "Anna", MobileNumber = "0701", OtherNumber = "0704", EmailAddress = "anna@example.com" },
                new PhoneBookPostObject { Name = "Bo", HomeNumber = "0803", LegacyNumberFormat = true }
            };
            try
            {
                Assert.True(PhoneBookXmlDataSource.ExportPhoneBook(posts, file));
                // The exported file must pass the same check that decides whether import reads it
                // as XML.
                Assert.True(PhoneBookXmlDataSource.IsXMLValid(file));
                List<PhoneBookPostObject> imported = PhoneBookXmlDataSource.ImportPhoneBook(file);
                Assert.Equal(new[] { "Anna", "Bo" }, imported.Select(p => p.Name));
                Assert.Equal("0704", imported[0].OtherNumber);
                Assert.Equal("anna@example.com", imported[0].EmailAddress);
                Assert.Equal("0803", imported[1].HomeNumber);
                Assert.True(imported[1].LegacyNumberFormat);

                // PhoneBook.ImportPhoneBook then reads the file as CSV.
                File.WriteAllText(file, "<!DOCTYPE PhoneBook [<!ENTITY name \"Anna\">]><PhoneBook/>");
                // A document type declaration makes the file invalid, so it is not parsed as a
                // phone book and import gives null instead of contacts.
                Assert.False(PhoneBookXmlDataSource.IsXMLValid(file));
                Assert.Null(PhoneBookXmlDataSource.ImportPhoneBook(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void GroupsStartWithFourAndKeepTheirMembersAndNumbers()
        {
            SmsMessage message = SmsMessage.Instance();
            ObservableCollection<ContactGroupObject> groups = ContactGroupsDataSource.GetGroupsOnDisk();
            // A new groups file holds four groups in this order, named from the current language's
            // SmsMessage texts.
            Assert.Equal(new[] { message.GroupFriends, message.GroupCollegues, message.GroupFamily, message.GroupOthers }, groups.Select(g => g.Name));

            ContactGroupObject team = new ContactGroupObject { Name = "Team", Contacts = new ObservableCollection<ContactGroupPost> { new ContactGroupPost { PhoneBookPostID = 9, UseWorkNumber = true } } };
            // The first UpdateGroup adds the group and the second renames it. If the second call
            // added another group, the count of four after one delete would fail.
            ContactGroupsDataSource.UpdateGroup(team);
            team.Name = "Team B";
            ContactGroupsDataSource.UpdateGroup(team);

            // The added group gets ID 5, the first after the four starting ones.
            ContactGroupObject read = ContactGroupsDataSource.GetGroupsOnDisk().Single(g => g.GroupID == 5);
            Assert.Equal("Team B", read.Name);
            ContactGroupPost member = read.Contacts.Single();
            Assert.Equal(9, member.PhoneBookPostID);
            // Only the number flag set on the member is kept; the other three read back false.
            Assert.True(member.UseWorkNumber && !member.UseMobileNumber && !member.UseHomeNumber && !member.UseOtherNumber);

            // Deleting the group returns 1, and 0 once it no longer exists on disk.
            Assert.Equal(1, ContactGroupsDataSource.DeleteGroup(team));
            Assert.Equal(0, ContactGroupsDataSource.DeleteGroup(team));
            Assert.Equal(4, ContactGroupsDataSource.GetGroupsOnDisk().Count);
        }

        [Fact]
        public void GroupsLinkTheirContactsAndAnEditIsCancelledToTheNameBefore()
        {
            ContactGroupObject friends = ContactGroupsDataSource.GetGroupsOnDisk().First();
            friends.Contacts.Add(new ContactGroupPost { PhoneBookPostID = 1, UseHomeNumber = true });
            friends.Contacts.Add(new ContactGroupPost { PhoneBookPostID = 2, UseMobileNumber = true });
            // Both members go to disk so that the effect of linking can be checked against the
            // file afterwards.
            ContactGroupsDataSource.UpdateGroup(friends);
            PhoneBookPostObject anna = new PhoneBookPostObject { ID = 1, Name = "Anna", HomeNumber = "0803" };

            // As SMSManager.initProperties hands the phone book to the groups; contact 2 is gone.
            ContactGroups groups = ContactGroups.Instance();
            groups.SetPhoneBook(new ObservableCollection<PhoneBookPostObject> { anna });
            ContactGroupObject linked = groups.Groups.First();
            // Linking sets each member's Contact to the very phone book object with its
            // PhoneBookPostID.
            Assert.Same(anna, linked.Contacts.Single().Contact);
            // Member 2 has no contact in the phone book, so linking drops it and saves the group.
            // The file now holds only member 1.
            Assert.Single(ContactGroupsDataSource.GetGroupsOnDisk().First().Contacts);

            linked.StartEdit();
            // Starting an edit ticks the number the member uses on the contact itself, here Anna's
            // home number.
            Assert.True(anna.HomeNumberIsSelected);
            linked.Name = "Pals";
            linked.CancelEdit();
            // Cancel puts back the name from before StartEdit and ends the edit.
            Assert.Equal(friends.Name, linked.Name);
            Assert.False(linked.IsEditing);

            // A new group is saved at once; cancelling its first edit leaves it without a name, and
            // the groups view then removes it.
            ContactGroupObject added = groups.AddGroup();
            // AddGroup stores the group at once, so it takes ID 5 after the four starting groups.
            Assert.Equal(5, added.GroupID);
            added.StartEdit();
            added.Name = "Team";
            added.CancelEdit();
            // A new group had no name before its first edit, so cancelling restores null.
            Assert.Null(added.Name);
        }

        [Fact]
        public void AnswerToCopyTheSimsContactsIsRememberedPerSim()
        {
            string name = MessageBoxName.ImportContacts.ToString();
            // SimICCID is static and shared by the process, so the test keeps it and puts it back
            // in finally.
            string iccid = SMSManager.SimICCID;
            try
            {
                // As Logic.Controls.MessageBox keeps the answer when "don't ask again" is ticked.
                SMSManager.SimICCID = "89460000000000000011";
                // Saves "don't show again" with the answer Yes under the current SIM's ICCID.
                MessageBoxDataSource.SetShowMsgBoxProperies("SMS", name, false, MessageBoxResult.Yes.ToString());
                Assert.False(MessageBoxDataSource.GetShowMsgBoxAgain("SMS", name));
                Assert.Equal("Yes", MessageBoxDataSource.GetMsgBoxAnswer("SMS", name));

                SMSManager.SimICCID = "89460000000000000029";
                // A different ICCID has no stored answer: the box asks again and the answer is
                // empty.
                Assert.True(MessageBoxDataSource.GetShowMsgBoxAgain("SMS", name));
                Assert.Equal(string.Empty, MessageBoxDataSource.GetMsgBoxAnswer("SMS", name));
            }
            finally
            {
                SMSManager.SimICCID = iccid;
            }
        }

        [Fact]
        public void CancelledGroupEditLeavesTheReceiversPickedForANewMessage()
        {
            ContactGroupObject friends = ContactGroupsDataSource.GetGroupsOnDisk().First();
            friends.Contacts.Add(new ContactGroupPost { PhoneBookPostID = 1, UseHomeNumber = true });
            ContactGroupsDataSource.UpdateGroup(friends);
            PhoneBookPostObject anna = new PhoneBookPostObject { ID = 1, Name = "Anna", MobileNumber = "0701", HomeNumber = "0803" };
            PhoneBookPostObject bo = new PhoneBookPostObject { ID = 2, Name = "Bo", WorkNumber = "0802" };
            ContactGroups groups = ContactGroups.Instance();
            groups.SetPhoneBook(new ObservableCollection<PhoneBookPostObject> { anna, bo });
            // Picked in the new message's phone book, whose check boxes set these flags. SaveEdit
            // shows a MessageBox, which does not load here; it puts the flags back the same way.
            anna.MobileNumberIsSelected = true;

            ContactGroupObject linked = groups.Groups.First();
            // StartEdit swaps the selection flags to the group's members, turning Anna's home
            // number on and her picked mobile number off.
            linked.StartEdit();
            Assert.True(anna.HomeNumberIsSelected && !anna.MobileNumberIsSelected);
            bo.WorkNumberIsSelected = true;
            // A second StartEdit while already editing must not take a new snapshot; otherwise the
            // cancel below would bring back Bo's work number.
            linked.StartEdit();
            linked.CancelEdit();
            // Cancel restores the flags from before the first StartEdit: only Anna's mobile number
            // is on, and nothing on Bo.
            Assert.True(anna.MobileNumberIsSelected && !anna.HomeNumberIsSelected && !bo.WorkNumberIsSelected);
        }
    }
}
