/*
 * Holds the values parsed from an archive name together with one data item for each entry that was
 * read; the file type and action apply to every entry alike.
 */
using CYVANO.Converter.Interfaces;
using System;
using System.Collections.Generic;

namespace CYVANO.Converter.Helpers
{
    internal class ArchiveBulk : IArchiveItem, IBulkItem
    {
        public string SenderCode { get; set; }
        public FileType InnerFileType { get; set; }
        public MessageAction Action { get; set; }

        public List<Interfaces.IDataItem> Files { get; set; }
    }
}
