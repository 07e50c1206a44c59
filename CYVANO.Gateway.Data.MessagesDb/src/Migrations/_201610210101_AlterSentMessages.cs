using FluentMigrator;
// ReSharper disable InconsistentNaming

namespace CYVANO.Gateway.Data.MessagesDb.Migrations
{
    [Migration(2016, 10, 21, 1, 1, TransactionBehavior.Default)]
    public class _201610210101_AlterSentMessages : Migration
    {
        public override void Up()
        {
            {
                var table = new TableMetadata<SentMessage>();

                {
                    var columnName = table.Column<string>( _ => _.UTI);
                    // Nullable, so existing sent rows stay valid without a value.
                    Alter.Table(table.Name)
                        .AddColumn(columnName).AsString().Nullable();
                }
            }
        }

        public override void Down()
        {
            // Not throwing exception because it can better to roll back to prev version
        }
    }
}
