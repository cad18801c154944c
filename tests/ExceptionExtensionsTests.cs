/*
 * Checks that Is<T> looks through InnerException at every depth and matches derived types:
 * ArgumentNullException, two levels down, counts as ArgumentException.
 */
using System;
using Quaretix.Installer.Utils;
using Xunit;

namespace Quaretix.Installer.Bootstrap.Tests
{
    public class ExceptionExtensionsTests
    {
        [Fact]
        public void Is_FindsTheTypeDownTheInnerExceptionChainAndNotWhereItIsAbsent()
        {
            var exception = new Exception("outer", new InvalidOperationException("middle", new ArgumentNullException("inner")));

            Assert.True(exception.Is<ArgumentException>());
            Assert.False(exception.Is<TimeoutException>());
        }
    }
}
