/*
 * Reduces a thumbprint to its hex digits in upper case, so thumbprints written with spaces, colons
 * or lower case compare equal.
 */
using System;
using System.Text;


namespace CYVANO.PublicAPI
{
  internal static class CertificateThumbprintHelper
  {
    public static string Normalize(string thumbprint)
    {
      if(thumbprint == null)
      {
        throw new ArgumentNullException("thumbprint");
      }

      var builder = new StringBuilder();
      // Any other character is dropped: "ab cd:12" becomes "ABCD12". Char.IsDigit also accepts
      // non-ASCII decimal digits, which pass through unchanged.
      foreach(char ch in thumbprint)
      {
        if(Char.IsDigit(ch))
        {
          builder.Append(ch);
        }
        else if((ch >= 'a') && (ch <= 'f'))
        {
          builder.Append(Char.ToUpperInvariant(ch));
        }
        else if((ch >= 'A') && (ch <= 'F'))
        {
          builder.Append(ch);
        }
      }
      return builder.ToString();
    }
  }
}
