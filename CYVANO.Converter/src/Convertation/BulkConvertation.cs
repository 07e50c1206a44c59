/*
 * Converts each data item of an archive into XML documents and can also return them as memory
 * streams. DefaultConvertToXML picks a generator by each item's action and passes it the archive's
 * sender code and one timestamp. It stops at the first generator error and returns the documents
 * made so far with that error. Items with any other action are skipped without an error.
 * DefaultConvertToStream runs the XML conversion first and saves each resulting document into its
 * own stream.
 */
using CYVANO.Converter.Interfaces;
using System.Xml.Linq;
using System.Collections.Generic;
using CYVANO.Converter.Convertation.Default;
using System.IO;
using System;
using CYVANO.Converter.Helpers;

namespace CYVANO.Converter.Convertation
{
  internal sealed class BulkConvertation : IRepositoryConverter
  {
    private string senderCode;
    private DateTime dateTimeConvertation;

    public BulkConvertation()
    {
    }

    public List<XDocument> DefaultConvertToXML(IArchiveItem Archive, out string error)
    {
      List<XDocument> result = new List<XDocument>();

      senderCode = Archive.SenderCode;
      // The timestamp is taken once per call, so every generator in a call gets the same
      // conversion time.
      dateTimeConvertation = DateTime.Now;
      foreach (IDataItem file in Archive.Files)
      {
        switch (file.Action)
        {
          case MessageAction.Trade:
          case MessageAction.TradeCorr:
            GenerateFpMLTrade instrs = new GenerateFpMLTrade(senderCode, dateTimeConvertation);
            List<XDocument> results = instrs.ConvertMessages(file.Action, file, out error);
            result.AddRange(results);
            // Any error other than an empty string stops the loop, and the error goes out with the
            // documents built so far, this item's included.
            if (error != string.Empty)
              return result;
            break;

          case MessageAction.Amendment:
            GenerateFpMLTrade tr = new GenerateFpMLTrade(senderCode, dateTimeConvertation);
            List<XDocument> trResult = tr.ConvertMessages(MessageAction.Amendment, file, out error);
            result.AddRange(trResult);
            if (error != string.Empty)
              return result;
            break;

          case MessageAction.ExecutionStatus:
          case MessageAction.ExecutionStatusCorr:
            GenerateExecutionStatus executions = new GenerateExecutionStatus(senderCode, dateTimeConvertation);
            List<XDocument> resultsExec = executions.ConvertMessages(file.Action, file, out error);
            result.AddRange(resultsExec);
            if (error != string.Empty)
              return result;
            break;

          case MessageAction.FairValue:
          case MessageAction.FairValueCorr:
            GenerateFairValue fv = new GenerateFairValue(senderCode, dateTimeConvertation);
            List<XDocument> fvResults = fv.ConvertMessages(file.Action, file, out error);
            result.AddRange(fvResults);
            if (error != string.Empty)
              return result;
            break;
        }
      }

      error = string.Empty;
      return result;
    }

    public List<Stream> DefaultConvertToStream(IArchiveItem Archive, out string error)
    {
      List<Stream> result = new List<Stream>();

      List<XDocument> xmlList = DefaultConvertToXML(Archive, out error);

      foreach (XDocument doc in xmlList)
      {
        // Save leaves each stream positioned at its end, so a reader must seek back to 0. The list
        // is built even when error is set.
        MemoryStream ms = new MemoryStream();
        doc.Save(ms);
        result.Add(ms);
      }

      return result;
    }
  }
}
