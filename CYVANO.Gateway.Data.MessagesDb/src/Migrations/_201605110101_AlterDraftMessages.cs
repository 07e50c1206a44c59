using FluentMigrator;
// ReSharper disable InconsistentNaming

namespace CYVANO.Gateway.Data.MessagesDb.Migrations
{
    [Migration(2016, 05, 11, 1, 1, TransactionBehavior.Default)]
    public class _201605110101_AlterDraftMessages : Migration
    {
        public override void Up()
        {
            {
                var table = new TableMetadata<DraftMessage>();

                {
                    // The column is NOT NULL, so the default 'N' fills in existing drafts as not
                    // sent.
                    var columnName = table.Column<YesNoEnum>( _ => _.IsSent);
                    Alter.Table(table.Name)
                        .AddColumn(columnName).AsFixedLengthString(1).NotNullable().WithDefaultValue('N');
                }
            }
        }

        public override void Down()
        {
            // Not throwing exception because it can better to roll back to prev version
        }
    }
}
