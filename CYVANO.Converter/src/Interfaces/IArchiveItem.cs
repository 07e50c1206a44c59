/*
 * An archived bulk item that exposes its data items as a settable list.
 */
using System.Collections.Generic;

namespace CYVANO.Converter.Interfaces
{
    // Заархивированный блок документов
    interface IArchiveItem : IBulkItem
    {
        List<IDataItem> Files { get; set; }
    }
}
