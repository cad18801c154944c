/*
 * Lists the five kinds of failure the bootstrap can name.
 */
namespace Quaretix.Installer.Bootstrap
{
    enum Error
    {
        Exception,
        DownloadCorrupted,
        DownloadError,
        CorruptedSetup,
        ServerNotResponding
    }
}
