/*
 * Describes where to find one X509 certificate: its thumbprint plus the store name and location to
 * search. Unlike the filters, it has no model to refresh. Its setters only store the value and
 * raise PropertyChanged.
 */
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;

namespace CYVANO.Gateway.Models
{
    public class CertificateModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public CertificateModel()
        {
        }

        private string thumbprint;
        public string Thumbprint
        {
            get
            {
                return thumbprint;
            }
            set
            {
                thumbprint = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Until assigned, this field and storeLocation hold the enum default 0, which is not a
        /// named member of either enum.
        /// </summary>
        private StoreName storeName;
        public StoreName StoreName
        {
            get
            {
                return storeName;
            }
            set
            {
                storeName = value;
                NotifyPropertyChanged();
            }
        }

        private StoreLocation storeLocation;
        public StoreLocation StoreLocation
        {
            get
            {
                return storeLocation;
            }
            set
            {
                storeLocation = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Every setter raises the event through here, even when the value is unchanged.
        /// </summary>
        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
