/*
 * Holds the criteria for the draft message list: a sent flag, one free-text string and a
 * generation date range. Each setter stores the value, asks the shared IModel to refresh, and then
 * raises PropertyChanged. This order means the model has already recomputed before any bound view
 * hears of the change.
 */
using CYVANO.Gateway.Interfaces;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CYVANO.Gateway.Filters
{
    public class DraftMessageFilter : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool? isSent;
        public bool? IsSent
        {
            get
            {
                return isSent;
            }
            set
            {
                // Nothing compares the old and new values, so assigning the same value again still
                // triggers a refresh and a notification.
                isSent = value;
                _model.Refresh();
                NotifyPropertyChanged();
            }
        }

        private string idOrFileOrPacketOrType;
        public string IdOrFileOrPacketOrType
        {
            get
            {
                return idOrFileOrPacketOrType;
            }
            set
            {
                idOrFileOrPacketOrType = value;
                _model.Refresh();
                NotifyPropertyChanged();
            }
        }

        private DateTime? startGenerateDate;
        public DateTime? StartGenerateDate
        {
            get
            {
                return startGenerateDate;
            }
            set
            {
                startGenerateDate = value;
                _model.Refresh();
                NotifyPropertyChanged();
            }
        }

        private DateTime? endGenerateDate;
        public DateTime? EndGenerateDate
        {
            get
            {
                return endGenerateDate;
            }
            set
            {
                endGenerateDate = value;
                _model.Refresh();
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// This must be non-null before any property is set, because every setter calls Refresh on
        /// it.
        /// </summary>
        private IModel _model;

        public DraftMessageFilter(IModel model)
        {
            _model = model;
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, for example "IsSent" from that
        /// setter. If there are no subscribers, the null-conditional call raises nothing.
        /// </summary>
        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
