using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CYVANO.Gateway.Models
{
    /// <summary>
    /// What the running service reports about itself.
    /// </summary>
    public class ServiceStatusModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool isRunning;
        public bool IsRunning
        {
            get
            {
                return isRunning;
            }
            set
            {
                isRunning = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// When the service last read the repository's streams; null until the first poll.
        /// </summary>
        private DateTime? lastPollDateTime;
        public DateTime? LastPollDateTime
        {
            get
            {
                return lastPollDateTime;
            }
            set
            {
                lastPollDateTime = value;
                NotifyPropertyChanged();
            }
        }

        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
