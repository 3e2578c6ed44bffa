/*
 * Lets subclasses tell WPF bindings that a property changed, by name; when nothing has subscribed,
 * the call does nothing.
 */
using System.ComponentModel;

namespace RvRoomLink.ViewModels
{
    public class ObservableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
