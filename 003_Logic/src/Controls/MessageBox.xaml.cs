/*
 * A themed dialog window with static Show entry points. They marshal to a main UI dispatcher,
 * build a private view model for the XAML, and return either a MessageBoxResult or, in PIN mode,
 * the typed PIN. The public Show that takes a MessageBoxName consults MessageBoxDataSource first:
 * it shows the dialog only when the stored setting allows it, and otherwise returns the answer
 * saved earlier. A static flag carries the dialog's show-next-time value from the view model back
 * to that overload, which stores it together with the result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Windows.Threading;
using System.Windows.Media;
using System.Runtime.CompilerServices;

using Logic.Objects;
using Logic.Customization;
using Logic.Lang;
using Logic.DataSource;

namespace Logic.Controls
{
    /// <summary>
    /// Interaction logic for MessageBox.xaml
    /// </summary>
    public partial class MessageBox : Window
    {



        /// <summary>
        /// Stays None if the window closes by any path other than the six button handlers.
        /// </summary>
        public MessageBoxResult Result { get; set; }
        /// <summary>
        /// Must hold the UI thread's dispatcher before any Show call; while it is null, no dialog
        /// is displayed and the private Show returns MessageBoxResult.None.
        /// </summary>
        public static Dispatcher MainDispatcher { get; set; }
        public static MessageBox m_instance;
        /// <summary>
        /// Shared by all dialogs through MessageBoxHelper.ShowMsgBoxNextTime. It is reset to true
        /// before each dialog and read by the persisting Show overload after the dialog closes.
        /// </summary>
        private static bool m_ShowMsgBoxNextTime;

        


        /// <summary>
        /// Protected, so outside code goes through the static Show methods rather than constructing
        /// a dialog directly.
        /// </summary>
        protected MessageBox()
        {
            InitializeComponent();

            //Properies Of window

            Result = MessageBoxResult.None;

            this.ShowInTaskbar = false;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Centred, topmost and without a taskbar entry, so the dialog appears above the
            // application's other windows.
            this.Topmost = true;



        }

        /// <summary>
        /// Each handler stores its result before Close because ShowDialog returns as soon as the
        /// window closes, and ShowMessageBox reads Result straight after.
        /// </summary>
        private void YesClick(object sender, RoutedEventArgs e)
        {

            this.Result = MessageBoxResult.Yes;
            this.Close();

        }

        private void NoClick(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.No;
            this.Close();
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.OK;
            this.Close();
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {

            this.Result = MessageBoxResult.Cancel;
            this.Close();
        }

        private void SaveClick(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.Save;
            this.Close();
        }

        private void ChangeClick(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.Change;
            this.Close();
        }

        public static MessageBoxResult Show(string text, string header,
            MessageBoxButtons buttons, MessageBoxImage image, MessageBoxIcon icon)
        {
             // Defaults to a 300 by 150 window, with no checkbox and MessageBoxName.None.
             return (MessageBoxResult)Show(text, header, buttons, image, icon, 300, 150, false,false, MessageBoxName.None);
        }

        public static MessageBoxResult Show(string text, string header,
            MessageBoxButtons buttons, MessageBoxImage image, MessageBoxIcon icon, int Width, int Height)
        {
            return (MessageBoxResult)Show(text, header, buttons, image, icon, Width, Height, false, false, MessageBoxName.None);
        }

        public static MessageBoxResult Show(string text, string header,
            MessageBoxButtons buttons, MessageBoxImage image, MessageBoxIcon icon,
            int Width, int Height, bool showCheckBox, MessageBoxName messageBoxName)
        {
            // Saved answers are keyed by the icon name and the message box name, for example WM
            // and None.
            MessageBoxResult result;

            // Message box will be showen if it's true 
            if (MessageBoxDataSource.GetShowMsgBoxAgain(icon.ToString(), messageBoxName.ToString()))
            {
                // Shown with the caller's showCheckBox setting. Afterwards the checkbox flag and
                // the result text, such as Yes, are saved so that later calls with the same key
                // can skip the dialog.
                result = (MessageBoxResult)Show(text, header, buttons, image, icon, Width, Height, false, showCheckBox, messageBoxName);
                MessageBoxDataSource.SetShowMsgBoxProperies(icon.ToString(), messageBoxName.ToString(), MessageBox.m_ShowMsgBoxNextTime, result.ToString());
            }
            else // it's false so there is no need to show Message box
            {
                string storedAnswer = MessageBoxDataSource.GetMsgBoxAnswer(icon.ToString(), messageBoxName.ToString());

                // An empty stored answer maps to Undefined. A non-empty one must match a
                // MessageBoxResult member name, otherwise Enum.Parse throws.
                if (storedAnswer != string.Empty)
                {
                    result = (MessageBoxResult)Enum.Parse(typeof(MessageBoxResult), storedAnswer);
                }
                else
                {
                    result = MessageBoxResult.Undefined;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the typed text. Any close other than Yes clears it to empty.
        /// </summary>
        public static string ShowPinRequest(string text, string header)
        {
            // Uses YesNo buttons with the question image, so Yes confirms the PIN, while No or
            // closing the window returns an empty string.
            return (string)Show(text, header, MessageBoxButtons.YesNo, MessageBoxImage.Question, MessageBoxIcon.WM, 300, 150, true, false, MessageBoxName.None);
        }

        private static object Show(string text, string header,
            MessageBoxButtons buttons, MessageBoxImage image, MessageBoxIcon icon,
            int Width, int Height, bool showPinRequest, bool showCheckBox, MessageBoxName messageBoxName)
        {
            if (MainDispatcher == null)
                return MessageBoxResult.None;
           
           
            // Comparing the calling thread's dispatcher with MainDispatcher tells whether the call
            // is already on the UI thread; if it is, the dialog is shown inline.
            if (Dispatcher.CurrentDispatcher == MainDispatcher)
            {
                return ShowMessageBox(text,header,buttons,image,icon,Width,Height,showPinRequest,showCheckBox,messageBoxName);
            }
            else
            {
                // From any other thread, the work is queued at ApplicationIdle priority and the
                // caller blocks on this event until the dialog has closed and its result is in
                // mbr.
                AutoResetEvent ar = new AutoResetEvent(false);
                object mbr = MessageBoxResult.None;

                MainDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new ThreadStart(
                    delegate()
                    {
                        mbr = ShowMessageBox(text,header,buttons,image,icon,Width,Height,showPinRequest,showCheckBox,messageBoxName);
                        ar.Set();
                    }));
                // Returns only after the UI thread has processed the queued work, so the UI thread
                // must be free to run its queue.
                ar.WaitOne();
                return mbr;
            }

            
        }

        /// <summary>
        /// Runs on the UI thread. Sizes the window from the arguments, fills a MessageBoxHelper as
        /// its DataContext, and blocks in ShowDialog until the window closes.
        /// </summary>
        private static object ShowMessageBox(string text, string header,
            MessageBoxButtons buttons, MessageBoxImage image, MessageBoxIcon icon,
            int Width, int Height, bool showPinRequest, bool showCheckBox, MessageBoxName messageBoxName)
        {
            MessageBox messageBox = new MessageBox();
            messageBox.Width = Width;
            messageBox.Height = Height;

            MessageBoxHelper helper = new MessageBoxHelper();
            helper.Text = text;
            helper.Caption = header;
            helper.ShowPinRequest = showPinRequest;
            helper.ShowCheckBox = showCheckBox;
            // Resets the shared static flag so each dialog starts with show-next-time set to true,
            // whatever the previous dialog left behind.
            helper.ShowMsgBoxNextTime = true;

            // Error, Hand and Stop share the forbidden image, Information and Asterisk share the
            // info image, and None leaves no image.
            switch (image)
            {
                case MessageBoxImage.None:
                    helper.Image = null;
                    break;
                case MessageBoxImage.Error:
                    helper.Image = WMCustomization.Instance().MessageBoxForbiddenImage;
                    break;
                case MessageBoxImage.Hand:
                    helper.Image = WMCustomization.Instance().MessageBoxForbiddenImage;
                    break;
                case MessageBoxImage.Stop:
                    helper.Image = WMCustomization.Instance().MessageBoxForbiddenImage;
                    break;
                case MessageBoxImage.Question:
                    helper.Image = WMCustomization.Instance().MessageBoxQuestionImage;
                    break;
                case MessageBoxImage.Exclamation:
                    helper.Image = WMCustomization.Instance().MessageBoxExclamationImage;
                    break;
                case MessageBoxImage.Warning:
                    helper.Image = WMCustomization.Instance().MessageBoxWarningImage;
                    break;
                case MessageBoxImage.Information:
                    helper.Image = WMCustomization.Instance().MessageBoxInfoImage;
                    break;
                case MessageBoxImage.Asterisk:
                    helper.Image = WMCustomization.Instance().MessageBoxInfoImage;
                    break;
            }

            // Icon values other than WM, SMS and GPS leave Icon null.
            switch (icon)
            {
                case MessageBoxIcon.WM:
                    helper.Icon = WMCustomization.Instance().WMApplicationIcon;
                    break;
                case MessageBoxIcon.SMS:
                    helper.Icon = SMSCustomization.Instance().SMSApplicationIcon;
                    break;
                case MessageBoxIcon.GPS:
                    helper.Icon = GPSCustomization.Instance().GPSApplicationIcon;
                    break;
            }

            // Each case turns on only its own flags; a value not listed here leaves every button
            // hidden.
            switch (buttons)
            {
                case MessageBoxButtons.OK:
                    helper.IsOKVisible = true;
                    break;
                case MessageBoxButtons.OKCancel:
                    helper.IsOKVisible = true;
                    helper.IsCancelVisible = true;
                    break;
                case MessageBoxButtons.YesNo:
                    helper.IsYesVisible = true;
                    helper.IsNoVisible = true;
                    break;
                case MessageBoxButtons.YesNoCancel:
                    helper.IsYesVisible = true;
                    helper.IsNoVisible = true;
                    helper.IsCancelVisible = true;
                    break;

                case MessageBoxButtons.SaveChange:
                    helper.IsChangeVisible = true;
                    helper.IsSaveVisible = true;
                    break;
            }

            messageBox.DataContext = helper;
            // Blocks until the window closes; Result then holds whatever the clicked handler
            // stored, or None.
            messageBox.ShowDialog();

            // In PIN mode the return value is a string rather than a MessageBoxResult, and the
            // callers cast it accordingly.
            if (showPinRequest)
            {
                // Unless Yes is clicked the textbox must be empty
                if (messageBox.Result != MessageBoxResult.Yes)
                {
                    helper.Pin = string.Empty;
                }
                return helper.Pin;
            }
            else
            {
                return messageBox.Result;
            }

        }

        /// <summary>
        /// View model for the dialog's XAML; it derives from WMObject so the Pin setter can raise
        /// change notifications.
        /// </summary>
        private class MessageBoxHelper : WMObject
        {
            public string Text
            {
                get;
                set;
            }

            public string Caption
            {
                get;
                set;
            }

            public ImageSource Icon
            {
                get;
                set;
            }

            public ImageSource Image
            {
                get;
                set;
            }

            /// <summary>
            /// Returns the singleton on every read rather than holding its own reference.
            /// </summary>
            public WMCustomization Customization
            {
                get
                {
                    return WMCustomization.Instance();
                }
            }


            public WMMessage Message
            {
                get
                {
                    return WMMessage.Instance();
                }
            }


            public bool IsOKVisible
            {
                get;
                set;
            }

            public bool IsCancelVisible
            {
                get;
                set;
            }

            public bool IsAbortVisible
            {
                get;
                set;
            }

            public bool IsRetryVisible
            {
                get;
                set;
            }

            public bool IsIgnoreVisible
            {
                get;
                set;
            }

            public bool IsYesVisible
            {
                get;
                set;
            }

            public bool IsNoVisible
            {
                get;
                set;
            }
            public bool IsSaveVisible
            {
                get;
                set;
            }
            public bool IsChangeVisible
            {
                get;
                set;
            }


            private string m_pin;
            public bool ShowPinRequest
            {
                get;
                set;
            }
            public bool ShowCheckBox
            {
                get;
                set;
            }
            /// <summary>
            /// Forwards to the static field instead of storing a per-instance value, so the value
            /// outlives the helper and is visible to the persisting Show.
            /// </summary>
            public bool ShowMsgBoxNextTime
            {
                get
                {
                    return MessageBox.m_ShowMsgBoxNextTime;
                }
                set
                {
                    MessageBox.m_ShowMsgBoxNextTime = value;
                }
            }
            public string Pin
            {
                get
                {
                    return m_pin;
                }
                set
                {
                    // Raising IsPinValid along with Pin lets bindings re-evaluate validity after
                    // every change to the text.
                    m_pin = value;
                    OnPropertyChanged("Pin");
                    OnPropertyChanged("IsPinValid");
                }
            }

            /// <summary>
            /// Always valid outside PIN mode. In PIN mode the PIN must be non-null, 4 to 8
            /// characters long, and every character must pass Char.IsDigit. For example, 123 fails
            /// on length, 12a4 fails on the letter, and 0000 passes. Char.IsDigit also accepts
            /// decimal digits from other scripts.
            /// </summary>
            public bool IsPinValid
            {
                get
                {
                    if (!ShowPinRequest)
                        return true;


                    if (m_pin == null)
                        return false;

                    foreach (var q in m_pin)
                    {
                        if (!Char.IsDigit(q))
                        {
                            return false;
                        }
                    }


                    if (m_pin.Length < 4 || m_pin.Length > 8)
                        return false;

                    return true;

                }
            }

            public MessageBoxHelper()
            {
                ShowPinRequest = false;
                // Starts empty, so IsPinValid is false in PIN mode until at least four digits have
                // been typed.
                m_pin = "";
            }
        }
    }
}
