using System.Threading.Tasks;

namespace CYVANO.Gateway.Interfaces
{
    /// <summary>
    /// A message list as its control and its filter use it.
    /// </summary>
    public interface IModel
    {
        /// <summary>
        /// Shows again the rows the filter selects.
        /// </summary>
        void Refresh();

        void ClearFilters();

        /// <summary>
        /// Checks or unchecks every row shown.
        /// </summary>
        void CheckCurrentItems(bool isChecked);

        /// <summary>
        /// Called after a row's check box changed either way.
        /// </summary>
        void CheckCurrentItem();

        /// <summary>
        /// Writes each checked row as an .xml file.
        /// </summary>
        Task DownloadXmlSelectedMessages();

        /// <summary>
        /// Writes the checked rows into one .csv file.
        /// </summary>
        void DownloadCsvSelectedMessages();

        /// <summary>
        /// Reads the whole list again.
        /// </summary>
        Task GetAllMessages();
    }
}
