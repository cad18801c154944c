/*
 * Tests whether an exception, or any exception in its InnerException chain, has a given type.
 */
using System;
using JetBrains.Annotations;

namespace Quaretix.Installer.Utils
{
    internal static class ExceptionExtensions
    {
        public static bool Is<T>([CanBeNull] this Exception exception) where T : Exception
        {
            if (exception is null) return false;

            try
            {
                if (exception is T) return true;
            }
            catch { }

            // A null inner makes the recursive call return false and also ends the loop.
            while (exception is not null)
            {
                exception = exception.InnerException;
                if (exception.Is<T>()) return true;
            }

            return false;
        }
    }
}
