/*
 * Base for view models that carry a frozen flag and raise property-change events on the UI thread.
 * Freeze and Thaw act only when the state actually changes, so repeated calls do nothing.
 * RaisePropertyChanged hands the event to the UI thread, queueing it through the dispatcher when
 * called from another thread.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Threading;

namespace BrataLio.ViewModel
{
    [DataContract]
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsFrozen { get; private set; }

        public void Freeze()
        {
            if (!IsFrozen)
            {
                // The flag is set before OnFreeze runs, so an override already sees IsFrozen as
                // true; Thaw clears it before OnThaw in the same way.
                IsFrozen = true;
                OnFreeze();
            }
        }

        protected virtual void OnFreeze() { }

        public void Thaw()
        {
            if (IsFrozen)
            {
                IsFrozen = false;
                OnThaw();
            }
        }

        protected virtual void OnThaw() { }

        protected void RaisePropertyChanged(string propertyName)
        {
            // Copying the delegate first means a subscriber leaving between the null check and the
            // call cannot cause a null invocation.
            var handler = this.PropertyChanged;
            if (null != handler)
            {
                var args = new PropertyChangedEventArgs(propertyName);
  
                var dispatcher = Deployment.Current.Dispatcher;
                if (dispatcher.CheckAccess())
                    handler(this, args);  // on the UI thread, raise the event directly
                else
                    dispatcher.BeginInvoke(() => handler(this, args));  // otherwise switch thread to UI thread                    
            }

        }
    }
}
