#pragma warning disable 1591

namespace SMSUtility.UserControls {
    
    
    /// <summary>
    /// SearchUserControl
    /// </summary>
    public class SearchUserControl : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        #line 24 "..\..\..\..\UserControls\SearchUserControl.xaml"
        internal System.Windows.Controls.ListView searchList;
        
        #line default
        #line hidden
        
        private Logic.SMSInterface m_smsManager;
        
        private PhoneBookControl m_phoneBook;
        
        private GroupsUserControl m_groups;
        
        private bool _contentLoaded;
        
        public SearchUserControl(Logic.SMSInterface p_smsManager, PhoneBookControl phoneBook, GroupsUserControl groups) {
            InitializeComponent();
            m_smsManager = p_smsManager;
            this.DataContext = m_smsManager;
            m_phoneBook = phoneBook;
            m_groups = groups;
        }
        
        private void ViewSearchItem_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            if (searchList.SelectedItem == null) {
                return;
            }
            object value = ((Logic.Objects.SearchResultObject)searchList.SelectedItem).Value;
            if (value.GetType() == typeof(Logic.Objects.SMSObject)) {
                m_smsManager.ShowSMS((Logic.Objects.SMSObject)value);
                return;
            }
            if (value.GetType() == typeof(Logic.Objects.PhoneBookPostObject)) {
                m_smsManager.SelectedTab = (int)Logic.Enums.SMSGuiTabs.PhoneBook;
                m_smsManager.SelectedContactTab = (int)Logic.SMSManager.ConteactTabs.Contacts;
                Logic.Objects.PhoneBookPostObject post = (Logic.Objects.PhoneBookPostObject)value;
                m_phoneBook.phoneBookList.ScrollIntoView(post);
                m_phoneBook.phoneBookList.SelectedItem = post;
                return;
            }
            if (value.GetType() == typeof(Logic.Objects.ContactGroupObject)) {
                m_smsManager.SelectedTab = (int)Logic.Enums.SMSGuiTabs.PhoneBook;
                m_smsManager.SelectedContactTab = (int)Logic.SMSManager.ConteactTabs.Groups;
                Logic.Objects.ContactGroupObject group = (Logic.Objects.ContactGroupObject)value;
                m_groups.groupsList.ScrollIntoView(group);
                m_groups.groupsList.SelectedItem = group;
            }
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
            System.Uri resourceLocater = new System.Uri("/SMSUtility;component/usercontrols/searchusercontrol.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\UserControls\SearchUserControl.xaml"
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
            case 1:
            this.searchList = ((System.Windows.Controls.ListView)(target));
            
            #line 25 "..\..\..\..\UserControls\SearchUserControl.xaml"
            this.searchList.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(this.ViewSearchItem_MouseDoubleClick);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
