/*
 * Creates the schema of the messages database: tables for draft, sent and received messages, the
 * two foreign keys that link sent and received rows, and a RepositoryId index on the sent and
 * received tables. Table and column names come from each entity's linq2db mapping through
 * TableMetadata, so the schema follows the entity classes rather than string literals. Up only
 * queues FluentMigrator expressions, and the runner executes them in the order they were queued:
 * tables first, then keys, then indexes. On SQLite, the SQLiteForeignKeys convention folds each
 * key into the CREATE TABLE queued earlier in the same run.
 */
using System;
using FluentMigrator;
// ReSharper disable InconsistentNaming

namespace CYVANO.Gateway.Data.MessagesDb.Migrations
{
    /// <summary>
    /// Version 201602290101 is built from these numbers; later migrations must have larger values
    /// to run after this one.
    /// </summary>
    [Migration(2016, 2, 29, 1, 1, TransactionBehavior.Default)]
    public class InitDatabase : Migration
    {
        /// <summary>
        /// Each entity sits in its own brace block, so the locals table, createExpression and
        /// columnName can be reused by name, and the blocks share no state.
        /// </summary>
        public override void Up()
        {
            {
                // TableMetadata reads linq2db's default mapping schema for DraftMessage, and Name
                // is the mapped table name, so changing the entity's table mapping changes the
                // table this creates.
                var table = new TableMetadata<DraftMessage>();

                // Each table is created only when missing, so a database created before versioning
                // was tracked is not rebuilt.
                if (!Schema.Table(table.Name).Exists())
                {
                    // Only Id is declared here; every other column takes its type and nullability
                    // from the table mapping.
                    var createExpression = Create.Table(table.Name);
                    // Id becomes a 64-bit auto-incremented primary key, and the sent and received
                    // Id columns declared the same way are what the foreign keys below point at.
                    createExpression
                        .WithColumn(table.Column<long>(_ => _.Id)).AsInt64().NotNullable().PrimaryKey().Identity();

                    {
                        // The lambda is turned into the mapped column name: Column strips one
                        // conversion node, takes the member name (here FileName) and finds the
                        // single mapped column with that member, throwing if none or several
                        // match. Column(columnName) then looks the descriptor back up by that
                        // name.
                        var columnName = table.Column<string>(_ => _.FileName);
                        MigrationCreateColumn.Create(createExpression, table.Name, table.Column(columnName));
                    }

                    {
                        var columnName = table.Column<string>(_ => _.PacketName);
                        MigrationCreateColumn.Create(createExpression, table.Name, table.Column(columnName));
                    }

                    {
                        var columnName = table.Column<DateTime>(_ => _.DateTime);
                        MigrationCreateColumn.Create(createExpression, table.Name, table.Column(columnName));
                    }

                    {
                        var columnName = table.Column<string>(_ => _.UserId);
                        MigrationCreateColumn.Create(createExpression, table.Name, table.Column(columnName));
                    }

                    {
                        var columnName = table.Column<string>(_ => _.Type);
                        MigrationCreateColumn.Create(createExpression, table.Name, table.Column(columnName));
                    }

                    {
                        var columnName = table.Column<string>(_ => _.ValidationErrors);
                        MigrationCreateColumn.Create(createExpression, table.Name, table.Column(columnName));
                    }

                    {
                        var columnName = table.Column<string>(_ => _.XmlContent);
                        MigrationCreateColumn.Create(createExpression, table.Name, table.Column(columnName));
                    }
                }
            }

            {
                var table = new TableMetadata<SentMessage>();

                // When SentMessage already exists, this whole block is skipped, so the existing
                // table is not compared with the columns listed here and keeps whatever columns it
                // has.
                if (!Schema.Table(table.Name).Exists())
                {
                    var createExpression = Create.Table(table.Name);
                    createExpression
                        .WithColumn(table.Column<long>(_ => _.Id)).AsInt64().NotNullable().PrimaryKey().Identity();

                    {
                        var columnName = table.Column<DateTime>(_ => _.DateTime);
                        MigrationCreateColumn.Create(createExpression, table.Name, table.Column(columnName));
                    }

                    {
                        // RepositoryId gets the index created at the end, and it is a string
                        // column in both the sent and received tables.
                        var columnName = table.Column<string>(_ => _.RepositoryId);
                        MigrationCreateColumn.Create(createExpression, table.Name, table.Column(columnName));
                    }

                    {
                        var columnName = table.Column<string>(_ => _.UserId);
                        MigrationCreateColumn.Create(createExpression, table.Name, table.Column(columnName));
                    }

                    {
                        // Only the column is added here; the foreign key comes later, after both
                        // tables exist.
                        var columnName = table.Column<long?>(_ => _.ReceivedMessageId);
                        MigrationCreateColumn.Create(createExpression, table.Name, table.Column(columnName));
                    }

                    {
                        var columnName = table.Column<string>(_ => _.Type);
                        MigrationCreateColumn.Create(createExpression, table.Name, table.Column(columnName));
                    }

                    {
                        // CurrentStatus maps the SentMessageStatus enum, and the column's database
                        // type is whatever its mapping gives that property.
                        var columnName = table.Column<SentMessageStatus>(_ => _.CurrentStatus);
                        MigrationCreateColumn.Create(createExpression, table.Name, table.Column(columnName));
                    }

                    {
                        var columnName = table.Column<DateTime>(_ => _.CurrentStatusDateTime);
                        MigrationCreateColumn.Create(createExpression, table.Name, table.Column(columnName));
                    }
                }
            }

            {
                var table = new TableMetadata<ReceivedMessage>();

                if (!Schema.Table(table.Name).Exists())
                {
                    var createExpression = Create.Table(table.Name);
                    createExpression
                        .WithColumn(table.Column<long>(_ => _.Id)).AsInt64().NotNullable().PrimaryKey().Identity();

                    {
                        var columnName = table.Column<DateTime>(_ => _.DateTime);
                        MigrationCreateColumn.Create(createExpression, table.Name, table.Column(columnName));
                    }

                    {
                        var columnName = table.Column<string>(_ => _.RepositoryId);
                        MigrationCreateColumn.Create(createExpression, table.Name, table.Column(columnName));
                    }

                    {
                        // SentMessageId is nullable, so a received row with no matching sent
                        // message holds null, and the reverse key below is built on this column.
                        var columnName = table.Column<long?>(_ => _.SentMessageId);
                        MigrationCreateColumn.Create(createExpression, table.Name, table.Column(columnName));
                    }

                    {
                        // Type here is the ReceivedMessageType enum, while the sent and draft
                        // tables map Type as a string, so the column types can differ across
                        // tables.
                        var columnName = table.Column<ReceivedMessageType>(_ => _.Type);
                        MigrationCreateColumn.Create(createExpression, table.Name, table.Column(columnName));
                    }

                    {
                        var columnName = table.Column<MessageContentType>(_ => _.ContentType);
                        MigrationCreateColumn.Create(createExpression, table.Name, table.Column(columnName));
                    }

                    {
                        var columnName = table.Column<string>(_ => _.Details);
                        MigrationCreateColumn.Create(createExpression, table.Name, table.Column(columnName));
                    }
                }
            }

            {
                // The keys are created after all three tables, because each one refers to a table
                // created in another block.
                var fromTable = new TableMetadata<SentMessage>();
                // SQLiteForeignKeys sees this single-column key on SentMessage, a table created in
                // this run, and writes it into that table's CREATE TABLE. If the SentMessage block
                // was skipped because the table existed, the key is not moved and the SQLite
                // generator refuses it.
                var toTable = new TableMetadata<ReceivedMessage>();
                // Unlike the tables, keys and indexes are not checked for existence, so this
                // migration fails on a database that already has them.
                Create.ForeignKey(SentMessage.FK_Sent_To_Received_Message)
                    .FromTable(fromTable.Name)
                    .ForeignColumn(fromTable.Column(_ => _.ReceivedMessageId))
                    .ToTable(toTable.Name)
                    .PrimaryColumn(toTable.Column(_ => _.Id));
            }

            {
                // With the reverse key, sent and received rows can point at each other, so a
                // linked pair cannot be deleted while either reference is set.
                var fromTable = new TableMetadata<ReceivedMessage>();
                var toTable = new TableMetadata<SentMessage>();
                // The same folding puts this key into ReceivedMessage's CREATE TABLE on
                // SentMessageId, and its name comes from the constant on ReceivedMessage.
                Create.ForeignKey(ReceivedMessage.FK_Received_To_Sent_Message)
                    .FromTable(fromTable.Name)
                    .ForeignColumn(fromTable.Column(_ => _.SentMessageId))
                    .ToTable(toTable.Name)
                    .PrimaryColumn(toTable.Column(_ => _.Id));
            }

            {
                var table = new TableMetadata<SentMessage>();
                // Lookups by RepositoryId use this index; the name must match
                // SentMessage.IX_SentMessage_RepositoryId.
                Create.Index(SentMessage.IX_SentMessage_RepositoryId)
                    .OnTable(table.Name)
                    .OnColumn(table.Column(_ => _.RepositoryId));
            }

            {
                var table = new TableMetadata<ReceivedMessage>();
                // Mirrors the sent-table index, named by ReceivedMessage's own constant rather
                // than SentMessage's.
                Create.Index(ReceivedMessage.IX_ReceivedMessage_RepositoryId)
                    .OnTable(table.Name)
                    .OnColumn(table.Column(_ => _.RepositoryId));
            }
        }

        /// <summary>
        /// Rollback does nothing, so moving down past this version leaves every table in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
