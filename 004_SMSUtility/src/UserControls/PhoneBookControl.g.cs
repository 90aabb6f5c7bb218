#pragma warning disable 1591

namespace SMSUtility.UserControls {
    
    
    /// <summary>
    /// PhoneBookControl
    /// </summary>
    public class PhoneBookControl : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
        
        private Logic.SMSInterface m_smsManager;

        
        private System.Windows.Controls.TextBox m_contactNameField;

        
        private bool m_isSavedToSim;

        
        #line 27 "..\..\..\..\UserControls\PhoneBookControl.xaml"
        internal System.Windows.Controls.Grid theGrid;

        
        #line default
        #line hidden

        
        #line 42 "..\..\..\..\UserControls\PhoneBookControl.xaml"
        internal System.Windows.Controls.ListView phoneBookList;

        
        #line default
        #line hidden

        private bool _contentLoaded;

        public PhoneBookControl(Logic.SMSInterface p_smsManager) {
            InitializeComponent();
            m_smsManager = p_smsManager;
            theGrid.DataContext = m_smsManager;
            m_smsManager.NewPostInPhoneBook += new Logic.NewPostInPhoneBookEventHandler(m_smsManager_NewPostInPhoneBook);
        }

        private void m_smsManager_NewPostInPhoneBook(Logic.Objects.PhoneBookPostObject post) {
            phoneBookList.ScrollIntoView(post);
        }

        private void AddPostButtonClick(object sender, System.Windows.RoutedEventArgs e) {
            Logic.Objects.PhoneBookPostObject post = m_smsManager.PhoneBook.AddNewPost();
            phoneBookList.ScrollIntoView(post);
        }

        private void CancelEditPostButtonClick(object sender, System.Windows.RoutedEventArgs e) {
            Logic.Objects.PhoneBookPostObject post = ((System.Windows.Controls.Button)sender).CommandParameter as Logic.Objects.PhoneBookPostObject;
            post.CancelEdit();
            if (post.ID < 0) {
                m_smsManager.DeletePostFromPhoneBook(post);
            }
        }

        private void EditPostButtonClick(object sender, System.Windows.RoutedEventArgs e) {
            Logic.Objects.PhoneBookPostObject post = ((System.Windows.Controls.Button)sender).CommandParameter as Logic.Objects.PhoneBookPostObject;
            post.BeginEdit();
            post.UpdateEditGroups();
        }

        private void SavePostButtonClick(object sender, System.Windows.RoutedEventArgs e) {
            // The contact of this button is checked, not the name field and SIM box of whichever
            // row was loaded last.
            Logic.Objects.PhoneBookPostObject post = ((System.Windows.Controls.Button)sender).CommandParameter as Logic.Objects.PhoneBookPostObject;
            if (post.Name.Length > 16 && post.IsSavedOnSim) {
                Logic.Controls.MessageBoxResult result = Logic.Controls.MessageBox.Show(
                    Logic.Lang.SmsMessage.Instance().MessageBoxSaveToSimNameText,
                    Logic.Lang.SmsMessage.Instance().MessageBoxSaveToSimNameHeader,
                    Logic.Controls.MessageBoxButtons.OkCancel,
                    Logic.Controls.MessageBoxImage.Warning,
                    Logic.Controls.MessageBoxIcon.Application);
                if (result == Logic.Controls.MessageBoxResult.Ok) {
                    m_smsManager.SavePostToPhoneBook(post);
                }
            } else {
                m_smsManager.SavePostToPhoneBook(post);
            }
        }

        private void GroupsButtonClick(object sender, System.Windows.RoutedEventArgs e) {
            Logic.Objects.PhoneBookPostObject post = ((System.Windows.Controls.Button)sender).CommandParameter as Logic.Objects.PhoneBookPostObject;
            post.ShowGroups = true;
        }

        private void DeletePostButtonClick(object sender, System.Windows.RoutedEventArgs e) {
            Logic.Objects.PhoneBookPostObject post = ((System.Windows.Controls.Button)sender).CommandParameter as Logic.Objects.PhoneBookPostObject;
            m_smsManager.DeletePostFromPhoneBook(post);
        }

        private void ImportButtonClick(object sender, System.Windows.RoutedEventArgs e) {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "csv files (*.csv)|*.csv|xml files (*.xml)|*.xml|All files (*.*)|*.*";
            if (dialog.ShowDialog() == true) {
                m_smsManager.PhoneBook.ImportPhoneBook(dialog.FileName);
            }
        }

        private void ExportButtonClick(object sender, System.Windows.RoutedEventArgs e) {
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.DefaultExt = "xml";
            dialog.Filter = "xml files (*.xml)|*.xml|csv files (*.csv)|*.csv";
            if (dialog.ShowDialog() == true) {
                m_smsManager.PhoneBook.ExportPhoneBook(dialog.FileName);
            }
        }

        private void OnDeleteContacts(object sender, System.Windows.RoutedEventArgs e) {
            DeleteContactFromList();
        }

        private void OnDeleteAllContacts(object sender, System.Windows.RoutedEventArgs e) {
            phoneBookList.SelectAll();
            DeleteContactFromList();
        }

        private void SendSMSButtonClick(object sender, System.Windows.RoutedEventArgs e) {
            m_smsManager.ClearSmsText();
            Logic.Objects.PhoneBookPostObject post = ((System.Windows.Controls.Button)sender).CommandParameter as Logic.Objects.PhoneBookPostObject;
            bool numberAdded = false;
            if (!post.MobileNumber.Equals(string.Empty)) {
                m_smsManager.AddItemToSelectedSmsContactNumberList(post.MobileNumber, post);
                numberAdded = true;
            } else if (!post.WorkNumber.Equals(string.Empty)) {
                m_smsManager.AddItemToSelectedSmsContactNumberList(post.WorkNumber, post);
                numberAdded = true;
            } else if (!post.HomeNumber.Equals(string.Empty)) {
                m_smsManager.AddItemToSelectedSmsContactNumberList(post.HomeNumber, post);
                numberAdded = true;
            } else if (!post.OtherNumber.Equals(string.Empty)) {
                m_smsManager.AddItemToSelectedSmsContactNumberList(post.OtherNumber, post);
                numberAdded = true;
            }
            if (numberAdded) {
                m_smsManager.SendToContact = post.Name;
                m_smsManager.SelectedTab = (int)Logic.Enums.SMSGuiTabs.NewMessage;
            }
        }

        private void CommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e) {
            if (Logic.SMSManager.IsResendingOutbox) {
                e.CanExecute = false;
            }
            if (!Logic.SMSManager.IsResendingOutbox) {
                e.CanExecute = true;
            }
        }

        private void CommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
            DeleteContactFromList();
        }

        private void DeleteContactFromList() {
            if (phoneBookList.SelectedItems == null) {
                return;
            }
            Logic.Lang.SmsMessage messages = Logic.Lang.SmsMessage.Instance();
            bool allSelected = phoneBookList.SelectedItems.Count == phoneBookList.Items.Count;
            bool severalSelected = phoneBookList.SelectedItems.Count > 1;
            string question;
            if (allSelected) {
                question = messages.DeleteAllContactsQuestion;
            } else if (severalSelected) {
                question = messages.DeleteContactsQuestion;
            } else {
                question = messages.DeleteContactQuestion;
            }
            Logic.Controls.MessageBoxResult result = Logic.Controls.MessageBox.Show(
                question,
                messages.DeleteContact,
                Logic.Controls.MessageBoxButtons.YesNo,
                Logic.Controls.MessageBoxImage.Question,
                Logic.Controls.MessageBoxIcon.Application);
            if (result == Logic.Controls.MessageBoxResult.Yes) {
                int index = 0;
                int[] ids = new int[phoneBookList.SelectedItems.Count];
                foreach (Logic.Objects.PhoneBookPostObject post in phoneBookList.SelectedItems) {
                    ids[index++] = post.ID;
                }
                m_smsManager.DeletePostFromPhoneBook(ids);
            }
            phoneBookList.UnselectAll();
        }

        private void Expander_Expanded(object sender, System.Windows.RoutedEventArgs e) {
            System.Windows.Controls.Expander expander = sender as System.Windows.Controls.Expander;
            expander.BringIntoView();
        }

        private void ContactNameField_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            m_contactNameField = sender as System.Windows.Controls.TextBox;
        }

        private void SavedToSimCheckBox_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            m_isSavedToSim = (sender as System.Windows.Controls.CheckBox).IsChecked.Value;
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/SMSUtility;component/usercontrols/phonebookcontrol.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\UserControls\PhoneBookControl.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 10:
            this.theGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 11:
            this.phoneBookList = ((System.Windows.Controls.ListView)(target));
            return;
            case 12:
            
            #line 37 "..\..\..\..\UserControls\PhoneBookControl.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute);
            
            #line default
            #line hidden
            
            #line 38 "..\..\..\..\UserControls\PhoneBookControl.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
            
            #line default
            #line hidden
            return;
            case 13:
            
            #line 60 "..\..\..\..\UserControls\PhoneBookControl.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnDeleteContacts);
            
            #line default
            #line hidden
            return;
            case 14:
            
            #line 61 "..\..\..\..\UserControls\PhoneBookControl.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnDeleteAllContacts);
            
            #line default
            #line hidden
            return;
            case 15:
            
            #line 109 "..\..\..\..\UserControls\PhoneBookControl.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.ImportButtonClick);
            
            #line default
            #line hidden
            return;
            case 16:
            
            #line 118 "..\..\..\..\UserControls\PhoneBookControl.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.ExportButtonClick);
            
            #line default
            #line hidden
            return;
            case 17:
            
            #line 127 "..\..\..\..\UserControls\PhoneBookControl.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.AddPostButtonClick);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            
            #line 64 "..\..\..\..\UserControls\PhoneBookControl.xaml"
            ((System.Windows.Controls.Expander)(target)).Expanded += new System.Windows.RoutedEventHandler(this.Expander_Expanded);
            
            #line default
            #line hidden
            break;
            case 2:
            
            #line 232 "..\..\..\..\UserControls\PhoneBookControl.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.SendSMSButtonClick);
            
            #line default
            #line hidden
            break;
            case 3:
            
            #line 239 "..\..\..\..\UserControls\PhoneBookControl.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.DeletePostButtonClick);
            
            #line default
            #line hidden
            break;
            case 4:
            
            #line 246 "..\..\..\..\UserControls\PhoneBookControl.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.EditPostButtonClick);
            
            #line default
            #line hidden
            break;
            case 5:
            
            #line 263 "..\..\..\..\UserControls\PhoneBookControl.xaml"
            ((Logic.Controls.InfoTextBox)(target)).Loaded += new System.Windows.RoutedEventHandler(this.ContactNameField_Loaded);
            
            #line default
            #line hidden
            break;
            case 6:
            
            #line 277 "..\..\..\..\UserControls\PhoneBookControl.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.GroupsButtonClick);
            
            #line default
            #line hidden
            break;
            case 7:
            
            #line 337 "..\..\..\..\UserControls\PhoneBookControl.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.SavePostButtonClick);
            
            #line default
            #line hidden
            break;
            case 8:
            
            #line 344 "..\..\..\..\UserControls\PhoneBookControl.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.CancelEditPostButtonClick);
            
            #line default
            #line hidden
            break;
            case 9:
            
            #line 383 "..\..\..\..\UserControls\PhoneBookControl.xaml"
            ((System.Windows.Controls.CheckBox)(target)).Click += new System.Windows.RoutedEventHandler(this.SavedToSimCheckBox_Loaded);
            
            #line default
            #line hidden
            
            #line 383 "..\..\..\..\UserControls\PhoneBookControl.xaml"
            ((System.Windows.Controls.CheckBox)(target)).Loaded += new System.Windows.RoutedEventHandler(this.SavedToSimCheckBox_Loaded);
            
            #line default
            #line hidden
            break;
            }
        }
        
        private void Button_ImageFailed(object sender, System.Windows.ExceptionRoutedEventArgs e) {
        }
    }
}

#pragma warning restore 1591
