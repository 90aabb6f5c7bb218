/*
 * Stores contact groups as XML in ContactGroups.xml under the user data path and converts between
 * that file and ContactGroupObject lists. Every public method takes the shared lock, creates a
 * default file if none exists, loads the whole document, works on it in memory and, when it
 * changes something, saves the whole document back. Groups are matched by their GroupID text. Each
 * group holds a Posts element whose Contact children record a phone book post ID and four flags
 * that choose which numbers to use. When the file cannot be loaded, the failure is logged and the
 * caller gets an empty result.
 */
using System;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml.Linq;
using Logic.Objects;

namespace Logic.DataSource
{
    /// <summary>
    /// Static, so every caller in the process shares one file path and one lock.
    /// </summary>
    public static class ContactGroupsDataSource
    {
        /// <summary>
        /// These element names define the file layout: a ContactGroups root, Group elements with
        /// GroupID, GroupName and Posts, and Contact elements under Posts. Renaming any of them
        /// stops these methods from reading existing files.
        /// </summary>
        private const string GROUPS_XML_ROOT_NAME = "ContactGroups";

        private const string GROUPS_XML_GROUP = "Group";
        private const string GROUPS_XML_GROUP_NAME = "GroupName";
        private const string GROUPS_XML_GROUP_ID = "GroupID";
        private const string GROUPS_XML_GROUP_POSTS = "Posts";

        private const string GROUPS_XML_POST = "Contact";
        private const string GROUPS_XML_POST_ID = "PostID";
        private const string GROUPS_XML_POST_USE_MOBILE_NUMBER = "UseMobileNumber";
        private const string GROUPS_XML_POST_USE_HOME_NUMBER = "UseHomeNumber";
        private const string GROUPS_XML_POST_USE_WORK_NUMBER = "UseWorkNumber";
        private const string GROUPS_XML_POST_USE_OTHER_NUMBER = "UseOtherNumber";


        /// <summary>
        /// Built once at type initialization by plain concatenation, so UserDataPath must already
        /// end with a directory separator.
        /// </summary>
        private static string GROUPS_FILE_NAME = Logic.Common.GlobalProperties.UserDataPath + @"ContactGroups.xml";

        /// <summary>
        /// Makes the load-modify-save sequences of the three public methods run one at a time
        /// within this process, so one call's save cannot overwrite changes saved by another call
        /// in between.
        /// </summary>
        private static object m_lock = new object();

        #region Public Methods
        /// <summary>
        /// Builds a fresh collection on each call, so changes to the returned objects reach the
        /// file only through UpdateGroup.
        /// </summary>
        public static ObservableCollection<ContactGroupObject> GetGroupsOnDisk()
        {
            lock (m_lock)
            {
                // Runs inside the lock, so the default file is created at most once even when
                // several threads read first.
                CheckForXmlFile();

                XElement xGroups;
                try
                {
                    xGroups = XElement.Load(GROUPS_FILE_NAME);
                }
                catch (Exception e)
                {
                    Calvalin.SOLDAFEN.Debug.SoldafenDbg.Logg(Calvalin.SOLDAFEN.Debug.Severity.WARNING, Calvalin.SOLDAFEN.Debug.Block.SOLDAFEN_IO, "ContactGroupsDataSource.GetGroupsOnDisk", "Couldn't read Groups Database " + e.Message);
                    // An unreadable file yields an empty list, which callers cannot tell apart
                    // from a file that has no groups.
                    return new ObservableCollection<ContactGroupObject>();
                }

                ObservableCollection<ContactGroupObject> groupList = new ObservableCollection<ContactGroupObject>();

                foreach (var element in xGroups.Elements(GROUPS_XML_GROUP))
                {                    
                    ContactGroupObject gObject = new ContactGroupObject();
                    // The GroupID text must be a decimal integer. Int32.Parse throws otherwise,
                    // and that exception is not caught in this method.
                    gObject.GroupID = element.Element(GROUPS_XML_GROUP_ID).Value != null ? Int32.Parse(element.Element(GROUPS_XML_GROUP_ID).Value) : -1;
                    gObject.Name = element.Element(GROUPS_XML_GROUP_NAME).Value != null ? element.Element(GROUPS_XML_GROUP_NAME).Value :string.Empty;
                    gObject.Contacts = new ObservableCollection<ContactGroupPost>();

                    // A group with no Posts element still gets an empty, non-null Contacts
                    // collection.
                    XElement posts = element.Element(GROUPS_XML_GROUP_POSTS);
                    if (posts != null)
                    {
                        foreach (var post in posts.Elements(GROUPS_XML_POST))
                        {
                            ContactGroupPost contact = new ContactGroupPost();
                            // Each missing child falls back to -1 for the post ID or false for a
                            // flag. Present values go through Int32.Parse and Boolean.Parse, which
                            // accept the "True"/"False" text that UpdateGroup writes.
                            contact.PhoneBookPostID = post.Element(GROUPS_XML_POST_ID) != null ? Int32.Parse(post.Element(GROUPS_XML_POST_ID).Value) : -1;
                            contact.UseMobileNumber = post.Element(GROUPS_XML_POST_USE_MOBILE_NUMBER) != null ? Boolean.Parse(post.Element(GROUPS_XML_POST_USE_MOBILE_NUMBER).Value) : false;
                            contact.UseHomeNumber = post.Element(GROUPS_XML_POST_USE_HOME_NUMBER) != null ? Boolean.Parse(post.Element(GROUPS_XML_POST_USE_HOME_NUMBER).Value) : false;
                            contact.UseWorkNumber = post.Element(GROUPS_XML_POST_USE_WORK_NUMBER) != null ? Boolean.Parse(post.Element(GROUPS_XML_POST_USE_WORK_NUMBER).Value) : false;
                            contact.UseOtherNumber = post.Element(GROUPS_XML_POST_USE_OTHER_NUMBER) != null ? Boolean.Parse(post.Element(GROUPS_XML_POST_USE_OTHER_NUMBER).Value) : false;
                            gObject.Contacts.Add(contact);
                        }
                    }
                    groupList.Add(gObject);
                }
                return groupList;
            }
        }

        /// <summary>
        /// Inserts p_group when no stored group has its GroupID, and otherwise replaces the stored
        /// group's contents; then it saves. Returns p_group itself, with GroupID possibly
        /// reassigned, or a new empty ContactGroupObject when loading or saving fails.
        /// </summary>
        public static ContactGroupObject UpdateGroup(ContactGroupObject p_group)
        {
            lock (m_lock)
            {
                CheckForXmlFile();

                XElement xGroups;
                try
                {
                    xGroups = XElement.Load(GROUPS_FILE_NAME);
                }
                catch (Exception e)
                {
                    Calvalin.SOLDAFEN.Debug.SoldafenDbg.Logg(Calvalin.SOLDAFEN.Debug.Severity.WARNING, Calvalin.SOLDAFEN.Debug.Block.SOLDAFEN_IO, "ContactGroupsDataSource.UpdateGroup", "Couldn't read Group Database " + e.Message);
                    return new ContactGroupObject();
                }

                // IDs are compared as text against GroupID.ToString(), so a stored "01" does not
                // match ID 1.
                var GroupToUpdate = from p in xGroups.Elements(GROUPS_XML_GROUP)
                                    where ((String)p.Element(GROUPS_XML_GROUP_ID)).Equals(p_group.GroupID.ToString())
                                    select p;

                // Any ID that is not found, including 0 or -1, takes the insert path, and the
                // caller's GroupID is overwritten with a newly assigned one.
                if (GroupToUpdate.Count() == 0)
                {
                    var groups = from p in xGroups.Elements(GROUPS_XML_GROUP)
                                 select p;

                    // A new ID is one above the largest stored ID. With groups 1, 2, 3 and 7 the
                    // new group gets 8, and an empty file gives 1. A freed ID is reused only if it
                    // was the highest.
                    if (groups.Count() == 0)
                        p_group.GroupID = 1;
                    else
                        p_group.GroupID = groups.Max(p => Int32.Parse(p.Element(GROUPS_XML_GROUP_ID).Value)) + 1;

                    // Children are written in the order GroupID, GroupName, Posts, the same layout
                    // that GetGroupsOnDisk reads.
                    XElement xGroup = new XElement(GROUPS_XML_GROUP,
                                                        new XElement(GROUPS_XML_GROUP_ID, p_group.GroupID.ToString()),
                                                        new XElement(GROUPS_XML_GROUP_NAME, p_group.Name));

                    XElement xPosts = new XElement(GROUPS_XML_GROUP_POSTS);

                    foreach (ContactGroupPost post in p_group.Contacts)
                    {
                        XElement xPost = new XElement(GROUPS_XML_POST,
                                                        new XElement(GROUPS_XML_POST_ID, post.PhoneBookPostID.ToString()),
                                                        new XElement(GROUPS_XML_POST_USE_MOBILE_NUMBER, post.UseMobileNumber.ToString()),
                                                        new XElement(GROUPS_XML_POST_USE_HOME_NUMBER, post.UseHomeNumber.ToString()),
                                                        new XElement(GROUPS_XML_POST_USE_WORK_NUMBER, post.UseWorkNumber.ToString()),
                                                        new XElement(GROUPS_XML_POST_USE_OTHER_NUMBER, post.UseOtherNumber.ToString()));
                        xPosts.Add(xPost);
                    }
                    xGroup.Add(xPosts);

                    // The new group is appended after the existing ones, so GetGroupsOnDisk
                    // returns it last.
                    xGroups.Add(xGroup);
                }
                else
                {
                    // Two or more groups with the same ID stop the update with an exception before
                    // anything is saved.
                    if (GroupToUpdate.Count() != 1)
                    {
                        throw new SystemException("XML SMS List is corrupted");
                    }
                    foreach (XElement element in GroupToUpdate)
                    {
                        XElement old = element;
                        // RemoveAll drops the old children and attributes but keeps the element
                        // itself in place, so the group keeps its position in the file.
                        old.RemoveAll();

                        old.Add(new XElement(GROUPS_XML_GROUP_ID, p_group.GroupID.ToString()),
                                new XElement(GROUPS_XML_GROUP_NAME, p_group.Name));

                        XElement xPosts = new XElement(GROUPS_XML_GROUP_POSTS);

                        foreach (ContactGroupPost post in p_group.Contacts)
                        {
                            XElement xPost = new XElement(GROUPS_XML_POST,
                                                            new XElement(GROUPS_XML_POST_ID, post.PhoneBookPostID.ToString()),
                                                            new XElement(GROUPS_XML_POST_USE_MOBILE_NUMBER, post.UseMobileNumber.ToString()),
                                                            new XElement(GROUPS_XML_POST_USE_HOME_NUMBER, post.UseHomeNumber.ToString()),
                                                            new XElement(GROUPS_XML_POST_USE_WORK_NUMBER, post.UseWorkNumber.ToString()),
                                                            new XElement(GROUPS_XML_POST_USE_OTHER_NUMBER, post.UseOtherNumber.ToString()));
                            xPosts.Add(xPost);
                        }

                        old.Add(xPosts);
                    }
                }
                
                // A failed save is logged and the caller receives an empty group, as when the file
                // cannot be read.
                try
                {
                    xGroups.Save(GROUPS_FILE_NAME);
                }
                catch (Exception e)
                {
                    Calvalin.SOLDAFEN.Debug.SoldafenDbg.Logg(Calvalin.SOLDAFEN.Debug.Severity.ERROR, Calvalin.SOLDAFEN.Debug.Block.SOLDAFEN_IO, "ContactGroupsDataSource.UpdateGroup", e.Message);
                    return new ContactGroupObject();
                }
                Calvalin.SOLDAFEN.Debug.SoldafenDbg.Logg(Calvalin.SOLDAFEN.Debug.Severity.INFORM, Calvalin.SOLDAFEN.Debug.Block.SOLDAFEN_IO, "ContactGroupsDataSource.UpdateGroup", "Update Group");
            }
            // On success the caller's own instance comes back, carrying any new GroupID assigned
            // above.
            return p_group;
        }

        /// <summary>
        /// Removes the group whose GroupID text matches p_group and saves the file. Returns 1 when
        /// a group was removed and saved, and 0 when the file cannot be read, no group matches or
        /// the save fails.
        /// </summary>
        public static int DeleteGroup(ContactGroupObject p_group)
        {
            lock (m_lock)
            {
                CheckForXmlFile();
                XElement xGroups;
                try
                {
                    xGroups = XElement.Load(GROUPS_FILE_NAME);
                }
                catch (Exception e)
                {
                    Calvalin.SOLDAFEN.Debug.SoldafenDbg.Logg(Calvalin.SOLDAFEN.Debug.Severity.WARNING, Calvalin.SOLDAFEN.Debug.Block.SOLDAFEN_IO, "ContactGroupsDataSource.DeleteGroup", "Couldn't read Group Database " + e.Message);
                    return 0;
                }

                var GroupToDelete = from p in xGroups.Elements(GROUPS_XML_GROUP)
                                    where ((String)p.Element(GROUPS_XML_GROUP_ID)).Equals(p_group.GroupID.ToString())
                                    select p;

                if (GroupToDelete.Count() == 0)
                    return 0;

                // Duplicate IDs throw instead of deleting anything, leaving the file unchanged.
                if (GroupToDelete.Count() != 1)
                {
                    throw new SystemException("XML SMS list is corrupted");
                }
                foreach (XElement element in GroupToDelete)
                {
                    // Delete Group
                    element.Remove();
                }
                //Save to file
                try
                {
                    xGroups.Save(GROUPS_FILE_NAME);
                }
                catch (Exception e)
                {
                    Calvalin.SOLDAFEN.Debug.SoldafenDbg.Logg(Calvalin.SOLDAFEN.Debug.Severity.ERROR, Calvalin.SOLDAFEN.Debug.Block.SOLDAFEN_IO, "ContactGroupsDataSource.DeleteGroup", "Group was not deleted " + e.Message);
                    return 0;
                }
                Calvalin.SOLDAFEN.Debug.SoldafenDbg.Logg(Calvalin.SOLDAFEN.Debug.Severity.INFORM, Calvalin.SOLDAFEN.Debug.Block.SOLDAFEN_IO, "ContactGroupsDataSource.DeleteGroup", "Group Deleted from notebook");
            }
            return 1;
        }
        #endregion

        /// <summary>
        /// Callers already hold m_lock; this method takes no lock of its own. It writes a starter
        /// file with four groups, IDs 1 to 4, so the next new group receives ID 5. The group names
        /// come from the current language resources and are stored as text, so a later language
        /// change does not rename them.
        /// </summary>
        private static void CheckForXmlFile()
        {
                if (!File.Exists(GROUPS_FILE_NAME))
                {
                    XElement xmlDoc = new XElement(GROUPS_XML_ROOT_NAME,
                                                    new XElement(GROUPS_XML_GROUP,
                                                        new XElement(GROUPS_XML_GROUP_ID, "1"),
                                                        new XElement(GROUPS_XML_GROUP_NAME, Logic.Lang.SmsMessage.Instance().GroupFriends)),
                                                    new XElement(GROUPS_XML_GROUP,
                                                        new XElement(GROUPS_XML_GROUP_ID, "2"),
                                                        new XElement(GROUPS_XML_GROUP_NAME, Logic.Lang.SmsMessage.Instance().GroupCollegues)),
                                                    new XElement(GROUPS_XML_GROUP,
                                                        new XElement(GROUPS_XML_GROUP_ID, "3"),
                                                        new XElement(GROUPS_XML_GROUP_NAME, Logic.Lang.SmsMessage.Instance().GroupFamily)),
                                                    new XElement(GROUPS_XML_GROUP,
                                                        new XElement(GROUPS_XML_GROUP_ID, "4"),
                                                        new XElement(GROUPS_XML_GROUP_NAME, Logic.Lang.SmsMessage.Instance().GroupOthers)));
                    xmlDoc.Save(GROUPS_FILE_NAME);
                }
        }
    }
}
