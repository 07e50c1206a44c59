/*
 * Applies the same pattern to sent messages: a free-text string plus a sent-date range. Each
 * change calls IModel.Refresh and then raises PropertyChanged on this instance.
 */
using CYVANO.Gateway.Interfaces;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CYVANO.Gateway.Filters
{
    public class SentMessageFilter : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string idOrStatus;
        public string IdOrStatus
        {
            get
            {
                return idOrStatus;
            }
            set
            {
                // There is no equality check, so re-assigning the current value still refreshes
                // the model.
                idOrStatus = value;
                _model.Refresh();
                NotifyPropertyChanged();
            }
        }

        private DateTime? startSentDate;
        public DateTime? StartSentDate
        {
            get
            {
                return startSentDate;
            }
            set
            {
                startSentDate = value;
                _model.Refresh();
                NotifyPropertyChanged();
            }
        }

        private DateTime? endSentDate;
        public DateTime? EndSentDate
        {
            get
            {
                return endSentDate;
            }
            set
            {
                endSentDate = value;
                _model.Refresh();
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The filter only calls Refresh on this model and never reads its state back.
        /// </summary>
        private IModel _model;

        public SentMessageFilter(IModel model)
        {
            _model = model;
        }

        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Listeners receive names such as "StartSentDate", taken from the calling setter,
            // after the model has refreshed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
