namespace CYVANO.Converter.Interfaces
{
    // Документ, включающий в себя множество файлов
    interface IBulkItem
    {
        /// <summary>
        /// The sender code applies to the whole bulk document.
        /// </summary>
        string SenderCode { get; set; }
    }
}
