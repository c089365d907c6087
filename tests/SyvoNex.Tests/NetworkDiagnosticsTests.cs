/*
 * Checks that a token cancelled before the call stops the diagnostics. A lone trace route throws,
 * while RunAllDiagnosticsAsync turns the cancellation into a failed result. The configs come from
 * fresh temp paths, so neither test needs the lab.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using SyvoNex.Configuration;
using SyvoNex.Services;
using Xunit;

namespace SyvoNex.Tests
{
    public class NetworkDiagnosticsTests
    {
        [Fact]
        public async Task StopCancelsTraceRoute()
        {
            var config = new AppConfig(Path.Combine(TestSupport.NewTempDir(), "config.xml"));
            // Uses the loopback address so the test needs no network.
            config.TraceRouteHosts = new[] { "127.0.0.1" };
            var diagnostics = new NetworkDiagnostics(config);
            using (var stop = new CancellationTokenSource())
            {
                // Cancelling before the call makes the outcome independent of timing.
                stop.Cancel();

                // ThrowsAnyAsync also accepts derived types such as TaskCanceledException.
                await Assert.ThrowsAnyAsync<OperationCanceledException>(
                    () => diagnostics.RunTraceRouteDiagnosticsAsync(stop.Token));
            }
        }

        [Fact]
        public async Task StopEndsStartAllAsCancelled()
        {
            var diagnostics = new NetworkDiagnostics(new AppConfig(Path.Combine(TestSupport.NewTempDir(), "config.xml")));
            using (var stop = new CancellationTokenSource())
            {
                stop.Cancel();

                var result = await diagnostics.RunAllDiagnosticsAsync(stop.Token);

                Assert.False(result.Success);
                Assert.Equal("Operation was cancelled by user", result.ErrorMessage);
                // No ping result was collected, so cancellation took effect before the first stage
                // produced anything.
                Assert.Empty(result.PingResults);
            }
        }
    }
}
