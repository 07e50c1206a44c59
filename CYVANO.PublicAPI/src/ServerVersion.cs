/*
 * Server version held as three integers, major, minor and build, shown in the debugger as
 * Major.Minor.Build, for example 2.5.1.
 */
using System.Runtime.Serialization;
using System.Diagnostics;


namespace CYVANO.PublicAPI
{
  [DebuggerDisplay("VER {Major}.{Minor}.{Build}")]
  [DataContract(Namespace = "", Name = "version")]
  public sealed class ServerVersion
  {
    [DataMember(Name = "major")]
    public int Major { get; set; }

    [DataMember(Name = "minor")]
    public int Minor { get; set; }

    [DataMember(Name = "build")]
    public int Build { get; set; }
  }
}
