/*
 * Base class that raises PropertyChanged for a named property. The default empty name tells WPF
 * bindings that all properties changed.
 */
using System.ComponentModel;

namespace InstUI.ViewModel
{
    //INotifyPropertyChangedがListBoxで使えないらしいので継承を作りました
    public class NotificationObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
