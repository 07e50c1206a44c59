/*
 * Holds the criteria for the received-message list: one free-text string and a date range. They
 * are kept in fields and pushed to the IModel given at construction. Each setter refreshes the
 * model first and notifies afterwards, so listeners see the updated model.
 */
using CYVANO.Gateway.Interfaces;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CYVANO.Gateway.Filters
{
    public class ReceivedMessageFilter : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string idOrTypeOrContent;
        public string IdOrTypeOrContent
        {
            get
            {
                return idOrTypeOrContent;
            }
            set
            {
                // Null is stored and refreshed like any other value, and the same holds for the
                // two date bounds.
                idOrTypeOrContent = value;
                _model.Refresh();
                NotifyPropertyChanged();
            }
        }

        private DateTime? startDate;
        public DateTime? StartDate
        {
            get
            {
                return startDate;
            }
            set
            {
                startDate = value;
                _model.Refresh();
                NotifyPropertyChanged();
            }
        }

        private DateTime? endDate;
        public DateTime? EndDate
        {
            get
            {
                return endDate;
            }
            set
            {
                endDate = value;
                _model.Refresh();
                NotifyPropertyChanged();
            }
        }

        private IModel _model;

        public ReceivedMessageFilter(IModel model)
        {
            _model = model;
        }

        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // This is raised only after the refresh. The compiler supplies propertyName, so
            // renaming a property changes the name that is sent with no other edits.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
