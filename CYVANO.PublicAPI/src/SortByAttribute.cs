/*
 * Property attribute that records a sort key name as a string. Each typed constructor takes a
 * member of one sort-by enum and keeps that member's name.
 */
namespace CYVANO.PublicAPI
{
  [System.AttributeUsage(System.AttributeTargets.Property)]
  internal sealed class SortByAttribute: System.Attribute
  {
    public SortByAttribute(string expression)
    {
      Expression = expression;
    }

    public SortByAttribute(OutgoingMessageSortBy expression)
    {
      // Enum ToString yields the member name, so TradeSortBy.UTI is stored as "UTI"; a value not
      // defined in the enum would give its number as text.
      Expression = expression.ToString();
    }

    public SortByAttribute(IncomingMessageSortBy expression)
    {
      Expression = expression.ToString();
    }

    public SortByAttribute(MasterAgreementSortBy expression)
    {
      Expression = expression.ToString();
    }

    public SortByAttribute(MarginAmountsReportSortBy expression)
    {
      Expression = expression.ToString();
    }

    public SortByAttribute(FairValueReportSortBy expression)
    {
      Expression = expression.ToString();
    }

    public SortByAttribute(TradeSortBy expression)
    {
      Expression = expression.ToString();
    }

    public string Expression
    {
      get;
    }
  }
}
