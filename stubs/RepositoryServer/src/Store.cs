/*
 * Keeps repository items in memory, in six collections that each give new ids as their prefix plus
 * a six-digit counter, such as "IN000001". Add and Change give every stored version the next value
 * of one store-wide revision counter and add the non-empty party codes to the item. Change with
 * null XML reuses the current version's XML. Every public Store method takes the lock on Sync.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RepositoryServer
{
    public sealed class Attachment
    {
        public string Name { get; set; }
        public string ContentType { get; set; }
        public byte[] Content { get; set; }
    }

    /// <summary>One version of an item: its state, its XML and the attachment that came with it.</summary>
    public sealed class ItemVersion
    {
        public ItemInfo Info { get; set; }
        public byte[] Xml { get; set; }
        public Attachment Attachment { get; set; }
    }

    public sealed class Item
    {
        public string Id { get; set; }
        public List<ItemVersion> Versions { get; } = new List<ItemVersion>();

        /// <summary>REP codes of the parties that see the item.</summary>
        public HashSet<string> Parties { get; } = new HashSet<string>();

        public ItemVersion Current => Versions[Versions.Count - 1];
        public ItemInfo Info => Current.Info;
    }

    public sealed class Collection
    {
        private int _lastNumber;

        public Collection(string name, Type infoType, string idPrefix, bool hasHistory)
        {
            Name = name;
            InfoType = infoType;
            IdPrefix = idPrefix;
            HasHistory = hasHistory;
        }

        public string Name { get; }
        public Type InfoType { get; }
        public string IdPrefix { get; }
        public bool HasHistory { get; }
        public Dictionary<string, Item> Items { get; } = new Dictionary<string, Item>();

        public string NewId() => IdPrefix + (++_lastNumber).ToString("D6");
    }

    /// <summary>
    /// All items in memory, numbered by one rising revision counter: an item takes the next
    /// revision when it is created and at every change. Callers lock <see cref="Sync"/> to read.
    /// </summary>
    public sealed class Store
    {
        private long _revision;

        public object Sync { get; } = new object();

        public Collection InMessages { get; } = new Collection("in-messages", typeof(InMessageInfo), "IN", true);
        public Collection OutMessages { get; } = new Collection("out-messages", typeof(OutMessageInfo), "OUT", false);
        public Collection MasterAgreements { get; } = new Collection("master-agreements", typeof(MasterAgreementInfo), "MA", true);
        public Collection MarginAmountsReports { get; } = new Collection("margin-amounts-reports", typeof(MarginAmountsReportInfo), "MAR", true);
        public Collection FairValueReports { get; } = new Collection("fair-value-reports", typeof(FairValueReportInfo), "FVR", true);
        public Collection RegisteredTrades { get; } = new Collection("registered-trades", typeof(TradeInfo), "TR", true);

        public IEnumerable<Collection> All => new[] { InMessages, OutMessages, MasterAgreements, MarginAmountsReports, FairValueReports, RegisteredTrades };

        public string NewId(Collection collection)
        {
            lock (Sync)
                return collection.NewId();
        }

        /// <summary>Stores the first version of a new item (info.Id names it).</summary>
        public Item Add(Collection collection, ItemInfo info, byte[] xml, Attachment attachment, IEnumerable<string> parties)
        {
            lock (Sync)
            {
                var item = new Item { Id = info.Id };
                item.Parties.UnionWith(parties.Where(p => !string.IsNullOrEmpty(p)));
                collection.Items.Add(item.Id, item);
                AddVersion(item, info, xml, attachment);
                return item;
            }
        }

        /// <summary>Stores a new version of an item; null XML keeps the current one.</summary>
        public ItemInfo Change(Item item, ItemInfo info, byte[] xml, Attachment attachment, IEnumerable<string> parties = null)
        {
            lock (Sync)
            {
                if (parties != null)
                    item.Parties.UnionWith(parties.Where(p => !string.IsNullOrEmpty(p)));
                return AddVersion(item, info, xml ?? item.Current.Xml, attachment);
            }
        }

        public Item Find(Collection collection, string id)
        {
            lock (Sync)
                return id != null && collection.Items.TryGetValue(id, out var item) ? item : null;
        }

        private ItemInfo AddVersion(Item item, ItemInfo info, byte[] xml, Attachment attachment)
        {
            info.Id = item.Id;
            info.Revision = ++_revision;
            item.Versions.Add(new ItemVersion { Info = info, Xml = xml, Attachment = attachment });
            return info;
        }
    }
}
