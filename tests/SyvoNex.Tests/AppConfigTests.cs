/*
 * Checks how AppConfig moves settings between its properties and an XML file. Building one on a
 * path loads that file, and SaveConfiguration writes the current values back. A save given a path
 * moves later parameterless saves to that file. Content that isn't XML gives way to the defaults
 * and a rewritten file.
 */
using System.IO;
using System.Xml;
using SyvoNex.Configuration;
using Xunit;

namespace SyvoNex.Tests
{
    public class AppConfigTests
    {
        [Fact]
        public void SavedSettingsLoadBackUnchanged()
        {
            string path = Path.Combine(TestSupport.NewTempDir(), "config.xml");
            var config = new AppConfig(path);
            config.PingHosts = new[] { "203.0.113.1", "google.com" };
            config.TraceRouteHosts = new[] { "203.0.113.1" };
            config.DnsServers = new[] { "203.0.113.1" };
            config.TcpPingTargets = new[] { "tcp-target.example:80" };
            config.MtuTestTargets = new[] { "203.0.113.1", "mtu-target.example" };
            // Each value differs from its default (for example PingTimeout 5000 and detailed
            // logging on, per the last test), so a value that was never saved or loaded would fail
            // here.
            config.PingTimeout = 1500;
            config.TraceRouteMaxHops = 4;
            config.DnsTimeout = 2500;
            config.LogDirectory = "/tmp/somewhere";
            config.LogFileName = "other.log";
            config.EnableDetailedLogging = false;
            config.SaveConfiguration();

            var loaded = new AppConfig(path);

            Assert.Equal(config.PingHosts, loaded.PingHosts);
            Assert.Equal(config.TraceRouteHosts, loaded.TraceRouteHosts);
            Assert.Equal(config.DnsServers, loaded.DnsServers);
            Assert.Equal(config.TcpPingTargets, loaded.TcpPingTargets);
            Assert.Equal(config.MtuTestTargets, loaded.MtuTestTargets);
            Assert.Equal(1500, loaded.PingTimeout);
            Assert.Equal(4, loaded.TraceRouteMaxHops);
            Assert.Equal(2500, loaded.DnsTimeout);
            Assert.Equal("/tmp/somewhere", loaded.LogDirectory);
            Assert.Equal("other.log", loaded.LogFileName);
            Assert.False(loaded.EnableDetailedLogging);
        }

        [Fact]
        public void SaveToAChosenFileWritesThatFileAndLeavesTheStartupOneAlone()
        {
            string dir = TestSupport.NewTempDir();
            string startup = Path.Combine(dir, "config.xml");
            string chosen = Path.Combine(dir, "chosen", "lab.xml");
            var config = new AppConfig(startup);
            // The startup file can be read before any save, so the constructor has already written
            // it.
            string startupBefore = File.ReadAllText(startup);

            config.PingHosts = new[] { "127.0.0.1" };
            // The chosen path's "chosen" subdirectory does not exist yet; this save has to create
            // it.
            config.SaveConfiguration(chosen);
            config.PingTimeout = 777;
            // This save has no path, yet 777 is found in lab.xml and config.xml keeps its first
            // text, so it goes to the file chosen above.
            config.SaveConfiguration();

            var saved = new AppConfig(chosen);
            Assert.Equal(new[] { "127.0.0.1" }, saved.PingHosts);
            Assert.Equal(777, saved.PingTimeout);
            Assert.Equal(startupBefore, File.ReadAllText(startup));
        }

        [Fact]
        public void FileThatIsNotXmlFallsBackToDefaultsAndIsRewritten()
        {
            string path = Path.Combine(TestSupport.NewTempDir(), "config.xml");
            File.WriteAllText(path, "this is not xml");

            // The constructor doesn't throw on text that isn't XML; it loads the defaults checked
            // below.
            var config = new AppConfig(path);

            Assert.Equal(new[] { "8.8.8.8", "1.1.1.1", "google.com" }, config.PingHosts);
            Assert.Equal(5000, config.PingTimeout);
            Assert.True(config.EnableDetailedLogging);
            // Loading the file as XML shows it was overwritten with a valid document whose root is
            // SyvoNexConfig.
            var doc = new XmlDocument();
            doc.Load(path);
            Assert.Equal("SyvoNexConfig", doc.DocumentElement.Name);
        }
    }
}
