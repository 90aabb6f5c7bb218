#pragma warning disable 1591

namespace SMSUtility.UserControls {
    
    
    /// <summary>
    /// ViewMessageControl
    /// </summary>
    public class ViewMessageControl : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
        
        #line 26 "..\..\..\..\UserControls\ViewMessageControl.xaml"
        internal System.Windows.Controls.Button closeButton;
        
        #line default
        #line hidden
        
        #line 32 "..\..\..\..\UserControls\ViewMessageControl.xaml"
        internal System.Windows.Controls.ScrollViewer smsMessageScrollViewer;
        
        #line default
        #line hidden
        
        #line 82 "..\..\..\..\UserControls\ViewMessageControl.xaml"
        internal System.Windows.Controls.Button editBtn;
        
        #line default
        #line hidden
        
        #line 90 "..\..\..\..\UserControls\ViewMessageControl.xaml"
        internal System.Windows.Controls.Button resendBtn;
        
        #line default
        #line hidden
        
        #line 98 "..\..\..\..\UserControls\ViewMessageControl.xaml"
        internal System.Windows.Controls.Button replyBtn;
        
        #line default
        #line hidden
        
        #line 106 "..\..\..\..\UserControls\ViewMessageControl.xaml"
        internal System.Windows.Controls.Button forwardBtn;
        
        #line default
        #line hidden
        
        #line 114 "..\..\..\..\UserControls\ViewMessageControl.xaml"
        internal System.Windows.Controls.Button sendBtn;
        
        #line default
        #line hidden
        
        #line 122 "..\..\..\..\UserControls\ViewMessageControl.xaml"
        internal System.Windows.Controls.Button DeleteBtn;
        
        #line default
        #line hidden
        
        #line 130 "..\..\..\..\UserControls\ViewMessageControl.xaml"
        internal System.Windows.Controls.Button RecoverBtn;
        
        #line default
        #line hidden
        
        #line 137 "..\..\..\..\UserControls\ViewMessageControl.xaml"
        internal System.Windows.Controls.Button SimBtn;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        public Logic.SMSInterface m_smsManager { get; set; }
        
        public delegate void OnSetFocus();
        
        public ViewMessageControl(Logic.SMSInterface p_smsManager) {
            InitializeComponent();
            m_smsManager = p_smsManager;
            this.DataContext = m_smsManager;
            m_smsManager.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(m_smsManager_PropertyChanged);
            SimBtn.Visibility = System.Windows.Visibility.Collapsed;
            forwardBtn.Visibility = System.Windows.Visibility.Collapsed;
            replyBtn.Visibility = System.Windows.Visibility.Collapsed;
            editBtn.Visibility = System.Windows.Visibility.Collapsed;
            resendBtn.Visibility = System.Windows.Visibility.Collapsed;
            sendBtn.Visibility = System.Windows.Visibility.Collapsed;
            RecoverBtn.Visibility = System.Windows.Visibility.Collapsed;
            DeleteBtn.Visibility = System.Windows.Visibility.Collapsed;
        }
        
        private void m_smsManager_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            if (e.PropertyName.Equals("SMSToShow") && m_smsManager.SMSToShow != null) {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new System.Threading.ThreadStart(() => {
                    DeleteBtn.Visibility = System.Windows.Visibility.Visible;
                    if (m_smsManager.SMSToShow == null) {
                        return;
                    }
                    switch (m_smsManager.SMSToShow.Status) {
                    case Logic.Enums.SMSGuiStatus.Inbox:
                        SimBtn.Visibility = System.Windows.Visibility.Visible;
                        forwardBtn.Visibility = System.Windows.Visibility.Visible;
                        replyBtn.Visibility = m_smsManager.SMSToShow.IsAlfaNumericSender() ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
                        editBtn.Visibility = System.Windows.Visibility.Collapsed;
                        resendBtn.Visibility = System.Windows.Visibility.Collapsed;
                        sendBtn.Visibility = System.Windows.Visibility.Collapsed;
                        RecoverBtn.Visibility = System.Windows.Visibility.Collapsed;
                        break;
                    case Logic.Enums.SMSGuiStatus.Sent:
                        forwardBtn.Visibility = System.Windows.Visibility.Visible;
                        replyBtn.Visibility = System.Windows.Visibility.Collapsed;
                        editBtn.Visibility = System.Windows.Visibility.Collapsed;
                        resendBtn.Visibility = System.Windows.Visibility.Visible;
                        sendBtn.Visibility = System.Windows.Visibility.Collapsed;
                        SimBtn.Visibility = System.Windows.Visibility.Visible;
                        RecoverBtn.Visibility = System.Windows.Visibility.Collapsed;
                        break;
                    case Logic.Enums.SMSGuiStatus.Draft:
                    case Logic.Enums.SMSGuiStatus.Outbox:
                        forwardBtn.Visibility = System.Windows.Visibility.Collapsed;
                        replyBtn.Visibility = System.Windows.Visibility.Collapsed;
                        editBtn.Visibility = System.Windows.Visibility.Visible;
                        resendBtn.Visibility = System.Windows.Visibility.Collapsed;
                        sendBtn.Visibility = System.Windows.Visibility.Visible;
                        SimBtn.Visibility = System.Windows.Visibility.Visible;
                        RecoverBtn.Visibility = System.Windows.Visibility.Collapsed;
                        break;
                    case Logic.Enums.SMSGuiStatus.Trash:
                        forwardBtn.Visibility = System.Windows.Visibility.Collapsed;
                        replyBtn.Visibility = System.Windows.Visibility.Collapsed;
                        editBtn.Visibility = System.Windows.Visibility.Collapsed;
                        resendBtn.Visibility = System.Windows.Visibility.Collapsed;
                        sendBtn.Visibility = System.Windows.Visibility.Collapsed;
                        SimBtn.Visibility = System.Windows.Visibility.Collapsed;
                        RecoverBtn.Visibility = System.Windows.Visibility.Visible;
                        break;
                    }
                }));
            }
        }
        
        private void CloseBtnClick(object sender, System.Windows.RoutedEventArgs e) {
            m_smsManager.ClearSmsText();
            m_smsManager.CloseSMS();
        }
        
        private void DeleteButtonClick(object sender, System.Windows.RoutedEventArgs e) {
            m_smsManager.DeleteSMS();
            m_smsManager.CloseSMS();
        }
        
        private void ToggleSimStoredClick(object sender, System.Windows.RoutedEventArgs e) {
            m_smsManager.ToggleSimStoredClick(m_smsManager.SMSToShow);
        }
        
        private void AddPostButtonClick(object sender, System.Windows.RoutedEventArgs e) {
            System.Windows.Controls.Button button = sender as System.Windows.Controls.Button;
            Logic.Objects.SMSReciverObject reciver = button.CommandParameter as Logic.Objects.SMSReciverObject;
            m_smsManager.AddNumberToPhoneBook(reciver.PhoneNumber);
            m_smsManager.CloseSMS();
        }
        
        private void EditButtonClick(object sender, System.Windows.RoutedEventArgs e) {
            m_smsManager.ClearSelectedPhoneBookPosts();
            m_smsManager.EditDraft(m_smsManager.SMSToShow);
            m_smsManager.SelectedTab = (int)Logic.Enums.SMSGuiTabs.NewMessage;
            m_smsManager.CloseSMS();
        }
        
        private void ResendButtonClick(object sender, System.Windows.RoutedEventArgs e) {
            m_smsManager.SMSToShow.IsProcessing = true;
            Logic.Objects.SMSObject sms = m_smsManager.SMSToShow;
            m_smsManager.ResendSMS(sms);
            m_smsManager.SMSToShow.IsProcessing = false;
        }
        
        private void SendButtonClick(object sender, System.Windows.RoutedEventArgs e) {
            m_smsManager.SMSToShow.IsProcessing = true;
            Logic.Objects.SMSObject sms = m_smsManager.SMSToShow;
            m_smsManager.SendDraft(sms);
            m_smsManager.SMSToShow.IsProcessing = false;
        }
        
        private void RecoverButtonClick(object sender, System.Windows.RoutedEventArgs e) {
            m_smsManager.SMSToShow.IsProcessing = true;
            Logic.Objects.SMSObject sms = m_smsManager.SMSToShow;
            System.Collections.IList messages = new System.Collections.Generic.List<Logic.Objects.SMSObject>();
            messages.Add(sms);
            (m_smsManager as Logic.SMSManager).RecoverFromTrash(messages);
            m_smsManager.SMSToShow.IsProcessing = false;
            m_smsManager.CloseSMS();
        }
        
        private void ForwardButtonClick(object sender, System.Windows.RoutedEventArgs e) {
            m_smsManager.SMSToShow.IsProcessing = true;
            m_smsManager.ClearSmsText();
            m_smsManager.ClearSelectedPhoneBookPosts();
            Logic.Objects.SMSObject sms = new Logic.Objects.SMSObject() { Text = m_smsManager.SMSToShow.Text };
            m_smsManager.SendToNumbers = string.Empty;
            m_smsManager.EditForwardMessage(sms);
            m_smsManager.SelectedTab = (int)Logic.Enums.SMSGuiTabs.NewMessage;
            m_smsManager.SMSToShow.IsProcessing = false;
            m_smsManager.CloseSMS();
        }
        
        private void ReplyButtonClick(object sender, System.Windows.RoutedEventArgs e) {
            m_smsManager.SMSToShow.IsProcessing = true;
            m_smsManager.ClearSmsText();
            m_smsManager.ClearSelectedPhoneBookPosts();
            Logic.Objects.SMSObject sms = m_smsManager.SMSToShow;
            Logic.Objects.PhoneBookPostObject post = sms.Recivers.GetFirst().PhoneBookPost;
            string number = sms.Recivers.GetFirst().PhoneNumber;
            m_smsManager.AddItemToSelectedSmsContactNumberList(number, post);
            if (post != null) {
                m_smsManager.SendToContact = post.Name;
            } else {
                m_smsManager.SendToContact = number;
            }
            if (m_smsManager.Configuration.IncludeSMSBodyInReply) {
                m_smsManager.NewSMS.Text = sms.Text;
            }
            m_smsManager.NewSMS.ReplyReference = sms;
            m_smsManager.SelectedTab = (int)Logic.Enums.SMSGuiTabs.NewMessage;
            m_smsManager.SMSToShow.IsProcessing = false;
            m_smsManager.CloseReplySMS();
        }
        
        public void SetFocus() {
            closeButton.Focus();
            smsMessageScrollViewer.ScrollToHome();
        }
        
        private void Grid_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e) {
            closeButton.Dispatcher.BeginInvoke(new OnSetFocus(SetFocus), new object[0]);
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
            System.Uri resourceLocater = new System.Uri("/SMSUtility;component/usercontrols/viewmessagecontrol.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\UserControls\ViewMessageControl.xaml"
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
            case 2:
            
            #line 14 "..\..\..\..\UserControls\ViewMessageControl.xaml"
            ((System.Windows.Controls.Grid)(target)).IsVisibleChanged += new System.Windows.DependencyPropertyChangedEventHandler(this.Grid_IsVisibleChanged);
            
            #line default
            #line hidden
            return;
            case 3:
            this.closeButton = ((System.Windows.Controls.Button)(target));
            
            #line 28 "..\..\..\..\UserControls\ViewMessageControl.xaml"
            this.closeButton.Click += new System.Windows.RoutedEventHandler(this.CloseBtnClick);
            
            #line default
            #line hidden
            return;
            case 4:
            this.smsMessageScrollViewer = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 5:
            this.editBtn = ((System.Windows.Controls.Button)(target));
            
            #line 84 "..\..\..\..\UserControls\ViewMessageControl.xaml"
            this.editBtn.Click += new System.Windows.RoutedEventHandler(this.EditButtonClick);
            
            #line default
            #line hidden
            return;
            case 6:
            this.resendBtn = ((System.Windows.Controls.Button)(target));
            
            #line 92 "..\..\..\..\UserControls\ViewMessageControl.xaml"
            this.resendBtn.Click += new System.Windows.RoutedEventHandler(this.ResendButtonClick);
            
            #line default
            #line hidden
            return;
            case 7:
            this.replyBtn = ((System.Windows.Controls.Button)(target));
            
            #line 100 "..\..\..\..\UserControls\ViewMessageControl.xaml"
            this.replyBtn.Click += new System.Windows.RoutedEventHandler(this.ReplyButtonClick);
            
            #line default
            #line hidden
            return;
            case 8:
            this.forwardBtn = ((System.Windows.Controls.Button)(target));
            
            #line 108 "..\..\..\..\UserControls\ViewMessageControl.xaml"
            this.forwardBtn.Click += new System.Windows.RoutedEventHandler(this.ForwardButtonClick);
            
            #line default
            #line hidden
            return;
            case 9:
            this.sendBtn = ((System.Windows.Controls.Button)(target));
            
            #line 116 "..\..\..\..\UserControls\ViewMessageControl.xaml"
            this.sendBtn.Click += new System.Windows.RoutedEventHandler(this.SendButtonClick);
            
            #line default
            #line hidden
            return;
            case 10:
            this.DeleteBtn = ((System.Windows.Controls.Button)(target));
            
            #line 124 "..\..\..\..\UserControls\ViewMessageControl.xaml"
            this.DeleteBtn.Click += new System.Windows.RoutedEventHandler(this.DeleteButtonClick);
            
            #line default
            #line hidden
            return;
            case 11:
            this.RecoverBtn = ((System.Windows.Controls.Button)(target));
            
            #line 131 "..\..\..\..\UserControls\ViewMessageControl.xaml"
            this.RecoverBtn.Click += new System.Windows.RoutedEventHandler(this.RecoverButtonClick);
            
            #line default
            #line hidden
            return;
            case 12:
            this.SimBtn = ((System.Windows.Controls.Button)(target));
            
            #line 139 "..\..\..\..\UserControls\ViewMessageControl.xaml"
            this.SimBtn.Click += new System.Windows.RoutedEventHandler(this.ToggleSimStoredClick);
            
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
            
            #line 61 "..\..\..\..\UserControls\ViewMessageControl.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.AddPostButtonClick);
            
            #line default
            #line hidden
            break;
            }
        }
    }
}

#pragma warning restore 1591
