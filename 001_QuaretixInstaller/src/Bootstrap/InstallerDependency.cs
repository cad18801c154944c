using System.Diagnostics;
using System.IO;

namespace Quaretix.Installer.Bootstrap
{
  [DebuggerDisplay("{" + nameof(Name) + "} {" + nameof(PackageChecksum) + "}")]
  internal class InstallerDependency
  {
    public string Url { get; set; }
    public string Name { get; set; }
    public string FullPath => Path.Combine(Globals.FullPathRoot, Name);
    public string PackageChecksum { get; set; }
    public ushort Type { get; set; }

    public override int GetHashCode()
    {
      // Throws if Url, Name or PackageChecksum is null. Equals is not overridden, so equality
      // stays by reference.
      return Url.GetHashCode() ^ Name.GetHashCode() ^ PackageChecksum.GetHashCode() ^ Type.GetHashCode();
    }
  }
}
