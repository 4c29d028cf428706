using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>EvlaVex's jobs, through new EvlaVex.Program() and the game's side.</summary>
    public class EvlaVexTests
    {
        static HostSide Start()
        {
            var host = new HostSide("settings.txt", "Admin = secret\nPort = {port}\nIP = 127.0.0.1\n");
            host.Start(() => new EvlaVex.Program());
            host.WaitFor("IS_MST", p => (string)p["Msg"] == "/msg ^8EvlaVex InSim Connected");
            return host;
        }

        [Fact]
        public void StartReadsSettingsConnectsAndAsksForConnectionsAndPlayers()
        {
            HostSide host = Start();
            Assert.Equal("secret", (string)host.WaitFor("IS_ISI")["Admin"]);
            Assert.Equal(new[] { "TINY_NCN", "TINY_NPL" }, host.WaitFor("IS_TINY", 2).Select(p => (string)p["SubT"]));
        }
    }
}
