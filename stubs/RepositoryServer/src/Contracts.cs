/*
 * JSON contract classes for what the API answers. ItemInfo is the base of every collection item,
 * and its Copy makes a shallow MemberwiseClone, so arrays such as ReportingAgents or LocalTradeIds
 * stay shared with the original. Party.WithoutIdentifiers copies the same way and sets Identifiers
 * to null only on the copy. The Order values -3 and -2 put id and revision ahead of the other
 * properties when an item is serialized. ListPage and StreamChunk wrap lists of items of any
 * ItemInfo subtype.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RepositoryServer
{
    // What the API answers, under the JSON names the client's contract classes read. The C#
    // property names of the items are the sort keys the client sends (sortby).

    public sealed class Party
    {
        [JsonProperty("id")] public int Id { get; set; }
        [JsonProperty("shortNameEn")] public string ShortNameEn { get; set; }
        [JsonProperty("shortNameRu")] public string ShortNameRu { get; set; }
        [JsonProperty("fullNameEn")] public string FullNameEn { get; set; }
        [JsonProperty("fullNameRu")] public string FullNameRu { get; set; }
        [JsonProperty("isNonReportingParty")] public bool IsNonReportingParty { get; set; }
        [JsonProperty("identifiers")] public PartyIdentifier[] Identifiers { get; set; }

        public Party WithoutIdentifiers()
        {
            var copy = (Party)MemberwiseClone();
            copy.Identifiers = null;
            return copy;
        }
    }

    public sealed class PartyIdentifier
    {
        [JsonProperty("type")] public string Type { get; set; }
        [JsonProperty("value")] public string Value { get; set; }
    }

    /// <summary>One state of an item of a collection; every change makes a new one.</summary>
    public abstract class ItemInfo
    {
        [JsonProperty("id", Order = -3)] public string Id { get; set; }
        [JsonProperty("revision", Order = -2)] public long Revision { get; set; }
        [JsonProperty("hasAttachment")] public bool HasAttachment { get; set; }

        public ItemInfo Copy() => (ItemInfo)MemberwiseClone();
    }

    public sealed class InMessageInfo : ItemInfo
    {
        [JsonProperty("date")] public DateTime Date { get; set; }
        [JsonProperty("messageId")] public string MessageId { get; set; }
        [JsonProperty("correlationId")] public string CorrelationId { get; set; }
        [JsonProperty("parentCorrelationId")] public string ParentCorrelationId { get; set; }
        [JsonProperty("sender")] public string SenderId { get; set; }
        [JsonProperty("partyA")] public string PartyA { get; set; }
        [JsonProperty("partyB")] public string PartyB { get; set; }
        [JsonProperty("type")] public string MessageType { get; set; }
        [JsonProperty("isCorrection")] public bool IsCorrection { get; set; }
        [JsonProperty("isDuplicate")] public bool IsDuplicate { get; set; }
        [JsonProperty("statusDate")] public DateTime StatusDate { get; set; }
        [JsonProperty("status")] public string Status { get; set; }
    }

    public sealed class OutMessageInfo : ItemInfo
    {
        [JsonProperty("date")] public DateTime Date { get; set; }
        [JsonProperty("inReplyTo")] public string InReplyTo { get; set; }
        [JsonProperty("receiver")] public string Receiver { get; set; }
        [JsonProperty("type")] public string MessageType { get; set; }
    }

    public sealed class MasterAgreementInfo : ItemInfo
    {
        [JsonProperty("partyA")] public string PartyA { get; set; }
        [JsonProperty("partyB")] public string PartyB { get; set; }
        [JsonProperty("registeredDate")] public DateTime RegisteredDate { get; set; }
        [JsonProperty("masterAgreementDate")] public DateTime MasterAgreementDate { get; set; }
        [JsonProperty("terminationDate")] public DateTime? TerminationDate { get; set; }
        [JsonProperty("masterAgreementType")] public string MasterAgreementType { get; set; }
        [JsonProperty("masterAgreementVersion")] public string MasterAgreementVersion { get; set; }
        [JsonProperty("statusDate")] public DateTime StatusDate { get; set; }
        [JsonProperty("status")] public string Status { get; set; }
        [JsonProperty("reportingAgents")] public ReportingAgent[] ReportingAgents { get; set; }
    }

    public sealed class ReportingAgent
    {
        [JsonProperty("party")] public string Party { get; set; }
        [JsonProperty("agent")] public string Agent { get; set; }
        [JsonProperty("product")] public string Product { get; set; }
    }

    public sealed class MarginAmountsReportInfo : ItemInfo
    {
        [JsonProperty("portfolio")] public string Portfolio { get; set; }
        [JsonProperty("registeredDate")] public DateTime RegisteredDate { get; set; }
        [JsonProperty("party")] public string Party { get; set; }
        [JsonProperty("statusDate")] public DateTime StatusDate { get; set; }
        [JsonProperty("status")] public string Status { get; set; }
    }

    public sealed class FairValueReportInfo : ItemInfo
    {
        [JsonProperty("tradeId")] public string TradeId { get; set; }
        [JsonProperty("party")] public string Party { get; set; }
        [JsonProperty("statusDate")] public DateTime StatusDate { get; set; }
        [JsonProperty("status")] public string Status { get; set; }
    }

    public sealed class TradeInfo : ItemInfo
    {
        [JsonProperty("product")] public string Product { get; set; }
        [JsonProperty("tradeDate")] public DateTime TradeDate { get; set; }
        [JsonProperty("masterAgreementId")] public string MasterAgreementId { get; set; }
        [JsonProperty("uti")] public string UTI { get; set; }
        [JsonProperty("partyA")] public string PartyA { get; set; }
        [JsonProperty("partyB")] public string PartyB { get; set; }
        [JsonProperty("statusDate")] public DateTime StatusDate { get; set; }

        /// <summary>The one-letter code of the trade status: O open, T duly terminated, ...</summary>
        [JsonProperty("status")] public string Status { get; set; }
        [JsonProperty("localTradeIds")] public string[] LocalTradeIds { get; set; }
    }

    public sealed class ListPage
    {
        [JsonProperty("totalCount")] public long TotalCount { get; set; }
        [JsonProperty("page")] public int Page { get; set; }
        [JsonProperty("pageSize")] public int PageSize { get; set; }
        [JsonProperty("messages")] public IList<ItemInfo> Messages { get; set; }
        [JsonProperty("nextPageUrl")] public string NextPageUrl { get; set; }
    }

    public sealed class StreamChunk
    {
        [JsonProperty("remainingCount")] public long RemainingCount { get; set; }
        [JsonProperty("lastRevision")] public long LastRevision { get; set; }
        [JsonProperty("chunkSize")] public int ChunkSize { get; set; }
        [JsonProperty("messages")] public IList<ItemInfo> Messages { get; set; }
        [JsonProperty("nextPageUrl")] public string NextPageUrl { get; set; }
    }

    public sealed class ErrorContract
    {
        [JsonProperty("code")] public string Code { get; set; }
        [JsonProperty("message")] public string Message { get; set; }
        [JsonProperty("method")] public string Method { get; set; }
        [JsonProperty("resource")] public string Resource { get; set; }
        [JsonProperty("requestId")] public string RequestId { get; set; }
    }
}
