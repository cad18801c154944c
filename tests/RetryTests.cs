/*
 * Exercises Retry.Do with four cases: work that throws once, work that always returns false, the
 * retryOnlyOnException flag, and an invalid attempt count. Each test counts calls in a closure to
 * pin down how often the work ran.
 */
using System;
using Quaretix.Installer.Bootstrap.Utils;
using Xunit;

namespace Quaretix.Installer.Bootstrap.Tests
{
    public class RetryTests
    {
        [Fact]
        public void Do_RetriesAFailingWorkUntilItSucceeds()
        {
            var calls = 0;
            Exception latestException = null;

            // The first call throws and the second succeeds, so Do returns true after 2 calls and
            // latestException is left null.
            Assert.True(Retry.Do(() => { if (++calls < 2) throw new InvalidOperationException("first call fails"); }, ref latestException, 3, 1));
            Assert.Equal(2, calls);
            Assert.Null(latestException);
        }

        [Fact]
        public void Do_CallsTheWorkAttemptsPlusOneTimesWhenItNeverSucceeds()
        {
            var calls = 0;
            Exception latestException = null;

            // The expression ++calls < 0 is always false, so 2 attempts mean the first call plus
            // two retries, 3 calls.
            Assert.False(Retry.Do(() => ++calls < 0, ref latestException, 2, 1));
            Assert.Equal(3, calls);
        }

        [Fact]
        public void Do_WithRetryOnlyOnException_StopsOnAFalseResult()
        {
            var calls = 0;
            Exception latestException = null;

            // A plain false result ends the loop after one call when retrying is limited to
            // exceptions.
            Assert.False(Retry.Do(() => ++calls < 0, ref latestException, 3, 1, retryOnlyOnException: true));
            Assert.Equal(1, calls);
        }

        [Fact]
        public void Do_WithFewerThanOneAttempt_ThrowsBeforeAnyWork()
        {
            var calls = 0;
            Exception latestException = null;

            Assert.Throws<ArgumentOutOfRangeException>(() => Retry.Do(() => ++calls < 0, ref latestException, 0));
            // A count of zero means the range check runs before the work is ever called.
            Assert.Equal(0, calls);
        }
    }
}
