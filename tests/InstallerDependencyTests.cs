/*
 * Checks HasValidChecksum against a file written to the dependency's FullPath under
 * Globals.FullPathRoot.
 */
using System;
using System.IO;
using Xunit;

namespace Quaretix.Installer.Bootstrap.Tests
{
    public class InstallerDependencyTests
    {
        [Fact]
        public void HasValidChecksum_IsTrueOnlyForAFileWhoseSha256IsThePackageChecksum()
        {
            // A fresh GUID in the name keeps runs from meeting each other's files. The checksum is
            // expected to match the first content written below and not the second.
            var dependency = new InstallerDependency { Name = "Setup." + Guid.NewGuid() + ".exe", PackageChecksum = "5891B5B522D5DF086D0FF0B110FBD9D21BB4FC7163AF34D08286A2E846F6BE03" };
            Directory.CreateDirectory(Globals.FullPathRoot);
            try
            {
                File.WriteAllText(dependency.FullPath, "hello\n");
                Assert.True(dependency.HasValidChecksum());

                File.WriteAllText(dependency.FullPath, "hello!\n");
                Assert.False(dependency.HasValidChecksum());
            }
            finally
            {
                // Removed in finally, so a failed assert leaves no file behind.
                File.Delete(dependency.FullPath);
            }
        }
    }
}
