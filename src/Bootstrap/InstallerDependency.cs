/*
 * Describes one downloadable package: where it is fetched from, the file name it is saved under in
 * the temp root, and its expected SHA-256. Once the file exists, HasValidChecksum verifies it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;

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

    /// <summary>
    /// True when the SHA-256 of the file at FullPath is PackageChecksum, in hex of either case.
    /// </summary>
    public bool HasValidChecksum()
    {
      // File.OpenRead throws if the file at FullPath does not exist.
      using (var sha256 = SHA256.Create())
      using (var stream = File.OpenRead(FullPath))
      {
        // BitConverter produces text such as "AB-01-..."; removing the dashes leaves 64 uppercase
        // hex digits.
        var checksum = BitConverter.ToString(sha256.ComputeHash(stream)).Replace("-", "");
        return string.Equals(checksum, PackageChecksum, StringComparison.OrdinalIgnoreCase);
      }
    }

    public override int GetHashCode()
    {
      // The hash XORs the hashes of all four members, so Url, Name and PackageChecksum must be
      // non-null when it is called.
      return Url.GetHashCode() ^ Name.GetHashCode() ^ PackageChecksum.GetHashCode() ^ Type.GetHashCode();
    }
  }
}
