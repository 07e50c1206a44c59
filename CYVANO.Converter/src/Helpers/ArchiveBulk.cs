/*
 * Holds one parsed archive: the sender code, inner file type, shared action and parsed data files.
 */
using CYVANO.Converter.Interfaces;
using System.Collections.Generic;

namespace CYVANO.Converter.Helpers
{
  internal class ArchiveBulk: IArchiveItem, IBulkItem
  {
    public string SenderCode { get; set; }
    public FileType InnerFileType { get; set; }
    public MessageAction Action { get; set; }
    public List<IDataItem> Files { get; set; }
  }
}
