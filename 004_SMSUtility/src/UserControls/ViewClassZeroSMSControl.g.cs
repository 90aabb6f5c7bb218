#pragma warning disable 1591

namespace SMSUtility.UserControls {
    using System;
    
    
    /// <summary>
    /// ViewClassZeroSMSControl
    /// </summary>
    public class ViewClassZeroSMSControl : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        #line 26 "..\..\..\..\UserControls\ViewClassZeroSMSControl.xaml"
        internal System.Windows.Controls.Button closeButton;
        
        #line default
        #line hidden
        
        /// <summary>
        /// The ClosePressed event handler
        /// </summary>
        public event System.EventHandler ClosePressed;
        
        private bool _contentLoaded;
        
        public ViewClassZeroSMSControl(Logic.Objects.SMSObject sms) {
            InitializeComponent();
            this.DataContext = sms;
        }
        
        private void CloseBtnClick(object sender, System.Windows.RoutedEventArgs e) {
            if (ClosePressed != null) {
                ClosePressed(this, new EventArgs());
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
            System.Uri resourceLocater = new System.Uri("/SMSUtility;component/usercontrols/viewclasszerosmscontrol.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\UserControls\ViewClassZeroSMSControl.xaml"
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
            this.closeButton = ((System.Windows.Controls.Button)(target));
            
            #line 31 "..\..\..\..\UserControls\ViewClassZeroSMSControl.xaml"
            this.closeButton.Click += new System.Windows.RoutedEventHandler(this.CloseBtnClick);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
