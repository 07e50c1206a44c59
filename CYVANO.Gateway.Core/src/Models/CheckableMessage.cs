/*
 * Derived rows route their setters through SetValue, which raises PropertyChanged only when a
 * value actually changes, naming the calling property.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CYVANO.Gateway.Models
{
    /// <summary>
    /// A row of a message list: its database id and the state of its check box.
    /// </summary>
    public abstract class CheckableMessage : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public long Id { get; set; }

        private bool isChecked;
        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                SetValue(ref isChecked, value);
            }
        }

        /// <summary>
        /// CallerMemberName fills propertyName with the calling property's name, so IsChecked
        /// raises "IsChecked". Setting an equal value, for example true over true, changes nothing
        /// and raises no event.
        /// </summary>
        protected void SetValue<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
