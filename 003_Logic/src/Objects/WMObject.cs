/*
 * A base class that gives view models INotifyPropertyChanged, with OnPropertyChanged raising the
 * event through the current thread's Dispatcher.
 */
using System.Xml.XPath;
using System.Windows;
using System.ComponentModel;
using System.Windows.Threading;
using System.Threading;

using Calvalin.SOLDAFEN.Debug;


namespace Logic.Objects
{
    public class WMObject : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members
       
        public event PropertyChangedEventHandler PropertyChanged;
        

        /// <summary>
        /// Convenience overload; pass the exact property name that bindings use, such as Pin.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Copying the handler to a local means that a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;

            if (handler != null)
            {

                // Dispatcher.CurrentDispatcher returns the dispatcher of the calling thread,
                // creating one if that thread has none yet.
                Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
                if (dispatcher.Thread == System.Threading.Thread.CurrentThread)
                {
                    // We are already on the dispatcher thread so we can
                    // raise the event directly
                    handler(this, e);
                }
                else
                {
                    // Raise on the dispatcher thread
                    dispatcher.BeginInvoke(
                        DispatcherPriority.DataBind,
                        new ThreadStart(delegate() { handler(this, e); }));
                }
            }
        }
        #endregion INotifyPropertyChanged Members
    }
}
