using System.Collections.Generic;
using Calvalin.SOLDAFEN;
using System.Windows.Threading;
using System.Threading;
using System.Linq;
using Logic.Customization;
using Logic.Lang;

namespace Logic.Objects
{
    /// <summary>
    /// Holds the network location request waiting for the user's answer, plus a newest-first
    /// history of answered or replaced requests.
    /// </summary>
    public class SuplEventHandler : BindableObject
    {
        private Dispatcher m_dispatcher;
        private LinkedList<SuplEventObject> m_history;
        private bool m_isVisible;


        public List<SuplEventObject> History
        {
            get
            {
                // Return a new list to avoid lock problems
                IEnumerable<SuplEventObject> objs = from o in m_history
                                              select o;
                // A copy is returned, so callers can enumerate it while the handler keeps adding
                // entries.
                return objs.ToList();
            }
        }

        public SuplEventObject CurrentEvent { get; set; }
        public string WindowTitle { get; set; }
        public bool HasCurrentEvent { get; set; }
        public GPSCustomization Customization { get; set; }
        public GpsMessage Message { get { return GpsMessage.Instance(); } }
        public bool IsVisible
        {
            get { return m_isVisible; }
            set 
            {
                m_isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        public SuplEventHandler()
        {
            m_history = new LinkedList<SuplEventObject>();
            // Captured at construction, so the handler has to be created on the UI thread whose
            // dispatcher should run AddNewEvent.
            m_dispatcher = Dispatcher.CurrentDispatcher;
            IsVisible = false;
            Customization = GPSCustomization.Instance();
        }

        /// <summary>
        /// Adds a new gps event to the handling window. Clears old event if no already responded to.
        /// </summary>
        /// <param name="newEvent"> The new event to handle.</param>
        public void AddNewEvent(SuplEventObject newEvent)
        {
            // Marshalled onto the UI thread at background priority, so it may run after this
            // method returns and can be called from any thread.
            m_dispatcher.BeginInvoke(DispatcherPriority.Background, (ThreadStart)delegate()
            {
                if (CurrentEvent != null)
                {
                    // A request still waiting when a new one arrives goes to history as "No
                    // Response" instead of being lost.
                    finishCurrentEvent("No Response");
                }
                
                CurrentEvent = newEvent;
                OnPropertyChanged("CurrentEvent");
                IsVisible = true;
            });
        }

        /// <summary>
        /// Finishes the current event request and hides the window.
        /// </summary>
        /// <param name="response">The response to the event request.</param>
        public void FinishCurrentEvent(string response)
        {
            // Records the response before hiding the window. If no request is pending, it only
            // hides the window.
            finishCurrentEvent(response);
            IsVisible = false;
        }

        private void finishCurrentEvent(string response)
        {
            if (CurrentEvent != null)
            {
                CurrentEvent.Response = response;
                // AddFirst keeps the most recent request at the front of History.
                m_history.AddFirst(CurrentEvent);
                CurrentEvent = null;
                OnPropertyChanged("History");
            }
        }

    }

}
