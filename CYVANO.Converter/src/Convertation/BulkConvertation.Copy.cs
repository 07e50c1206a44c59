/*
 * Turns one parsed archive into FpML XML documents by sending each contained data item to a
 * generator chosen by its message action, and can also write those documents into memory streams.
 * DefaultConvertToXML stores the sender code and a single conversion time in instance fields
 * before the loop, and each generator is built from them, so every document of one call shares
 * both values. DefaultConvertToStream calls DefaultConvertToXML, wraps each result document in a
 * stream and passes its error out unchanged.
 */
using CYVANO.Converter.Convertation.Default;
using CYVANO.Converter.Helpers;
using CYVANO.Converter.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace CYVANO.Converter.Convertation
{
    internal sealed class BulkConvertation : IRepositoryConverter
    {
        /// <summary>
        /// Overwritten at the start of every DefaultConvertToXML call, so an instance only carries
        /// the values of its latest call.
        /// </summary>
        string senderCode;
        DateTime dateTimeConvertation;

        public BulkConvertation() { }


        /// <summary>
        /// Items are converted in list order and their documents are appended to one list. At the
        /// first item whose generator reports a non-empty error, the documents gathered so far,
        /// that item's included, are returned together with that error.
        /// </summary>
        public List<XDocument> DefaultConvertToXML(IArchiveItem Archive, out string error)
        {
            List<XDocument> res = new List<XDocument>();

            senderCode = Archive.SenderCode;
            dateTimeConvertation = DateTime.Now;

            foreach (var item in Archive.Files)
            {
                // Trade and its correction share one generator, as do the execution-status pair
                // and the fair-value pair; the item's own action is passed so the generator can
                // tell an original from a correction.
                switch (item.Action)
                {
                    case MessageAction.Trade:
                    case MessageAction.TradeCorr:
                        {
                            var docList = new GenerateFpMLTrade(senderCode, dateTimeConvertation).ConvertMessages(item.Action, item, out error);
                            res.AddRange(docList);
                            if (error != string.Empty)
                                return res;
                        }
                        break;
                    case MessageAction.Amendment:
                        {
                            // Here the action is given as a constant, which equals item.Action in
                            // this branch.
                            var docList = new GenerateFpMLTrade(senderCode, dateTimeConvertation).ConvertMessages(MessageAction.Amendment, item, out error);
                            res.AddRange(docList);
                            if (error != string.Empty)
                                return res;
                        }
                        break;
                    case MessageAction.ExecutionStatus:
                    case MessageAction.ExecutionStatusCorr:
                        {
                            var docList = new GenerateExecutionStatus(senderCode, dateTimeConvertation).ConvertMessages(item.Action, item, out error);
                            res.AddRange(docList);
                            if (error != string.Empty)
                                return res;
                        }
                        break;
                    case MessageAction.FairValue:
                    case MessageAction.FairValueCorr:
                        {
                            var docList = new GenerateFairValue(senderCode, dateTimeConvertation).ConvertMessages(item.Action, item, out error);
                            res.AddRange(docList);
                            if (error != string.Empty)
                                return res;
                        }
                        break;
                    // Items with any other action, Undef included, add no documents and raise no
                    // error.
                    default:
                        break;
                }
            }

            // Also assigns the out parameter when the loop ran zero times or only hit the default
            // branch, where error was never set.
            error=string.Empty;
            return res;
        }


        /// <summary>
        /// On a conversion error, streams are still returned for the documents made before the
        /// stop, and error carries the message.
        /// </summary>
        public List<Stream> DefaultConvertToStream(IArchiveItem Archive, out string error)
        {
            List<Stream> Res = new List<Stream>();

            foreach (var item in DefaultConvertToXML(Archive, out error))
            {
                MemoryStream streamDoc = new MemoryStream();
                // Save leaves the stream positioned after the written XML, so a reader must seek
                // back to 0 before reading.
                item.Save(streamDoc);
                Res.Add(streamDoc);
            }

            return Res;
        }
    }
}
