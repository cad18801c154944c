/*
 * Holds a fixed version number and build timestamp, both set as constants in code.
 */
using System;

namespace Quaretix.Installer
{
    internal static class BuildInfo
    {
        public static readonly Version Version = new Version(1,0,1613);
        public static readonly DateTime BuildTimestamp = new DateTime(2025, 5, 29, 8, 36, 51);
    }
}
