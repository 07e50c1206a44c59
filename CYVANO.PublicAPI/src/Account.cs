/*
 * Plain data contract for an account, exchanged under the name "account" with camelCase member
 * names; its debugger display shows the login followed by the three name parts.
 */
using System.Runtime.Serialization;
using System.Diagnostics;


namespace CYVANO.PublicAPI
{
  [DebuggerDisplay("ACCOUNT {Login} {FirstName} {MiddleName} {LastName}")]
  [DataContract(Namespace = "", Name = "account")]
  public sealed class Account
  {
    [DataMember(Name = "login")]
    public string Login { get; set; }

    [DataMember(Name = "firstName")]
    public string FirstName { get; set; }

    [DataMember(Name = "middleName")]
    public string MiddleName { get; set; }

    [DataMember(Name = "lastName")]
    public string LastName { get; set; }
  }
}
