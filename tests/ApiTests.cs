using Common;
using Xunit;

namespace Tests
{
    public class ApiTests
    {
        private readonly API api = new API();

        [Fact]
        public void CheckAPI_AnswersTheServerOrThePolicyPage()
        {
            Assert.True(api.CheckAPI(Hosts.Ip, true));
            Hosts.Serve("site/gpoOutput/gpojson.php", "False");
            Assert.False(api.CheckAPI(Hosts.Ip, false));
            Hosts.Serve("site/gpoOutput/gpojson.php", " true\n");
            Assert.True(api.CheckAPI(Hosts.Ip, false));
        }

        [Fact]
        public void CheckAPI_IsFalseForNoServerOrABodyThatIsNoBoolean()
        {
            Assert.False(api.CheckAPI(Hosts.NoServer, true));
            Hosts.Serve("site/gpoOutput/gpojson.php", "1");
            Assert.False(api.CheckAPI(Hosts.Ip, false));
        }

        [Fact]
        public void APIGG_ReportsTheFailedSettingAndLogsTheUrlEncrypted()
        {
            api.APIGG(Hosts.Ip, "C-GG", "x_gpo_default_chrome", "set", "42");
            string url = Hosts.Ip + "/api/pcsetfail?client_id=C-GG&TableField=x_gpo_default_chrome&Action=set&Data=42";
            Assert.Contains("GET " + url, Hosts.Requests());
            Assert.Contains(StringEncrypt.EncryptDES(url), Hosts.Log());
        }

        [Fact]
        public void UserRuleList_AsksLayersOrTheRuleList()
        {
            Hosts.Serve("site/api/gpolayer.php", "layers");
            Hosts.Serve("rule/myrule", "[{\"Id\":\"1\"}]");
            Assert.Equal("layers", api.UserRuleList(Hosts.Ip, "tf", "gpolayer", "C-RL", "0", "g7"));
            Assert.Equal("layers", api.UserRuleList(Hosts.Ip, "tf", "gpolayer", "C-RL", "2", "g7"));
            Assert.Equal("[{\"Id\":\"1\"}]", api.UserRuleList(Hosts.Ip, "tf", "myrule", "C-RL", "0"));
            string requests = Hosts.Requests();
            Assert.Contains("/site/api/gpolayer.php?client_id=C-RL&Layerheight=0&tname=tf\n", requests);
            Assert.Contains("/site/api/gpolayer.php?client_id=C-RL&Layerheight=2&tname=tf&group_id=g7\n", requests);
            Assert.Contains("/rule/myrule?client_id=C-RL&tname=tf\n", requests);
        }

        [Fact]
        public void UserRuleList_IsNGForAnErrorReplyOrNoServer()
        {
            Hosts.Serve("rule/broken", "<br />\n<b>Fatal error</b>: Uncaught PDOException");
            Assert.Equal("NG", api.UserRuleList(Hosts.Ip, "tf", "broken", "C-RL", "0"));
            Assert.Equal("NG", api.UserRuleList(Hosts.Ip, "tf", "missing", "C-RL", "0"));
            Assert.Equal("NG", api.UserRuleList(Hosts.NoServer, "tf", "gpolayer", "C-RL", "0"));
        }

        [Fact]
        public void PostAPI_PostsTheFieldsAndLogsTheOutcome()
        {
            Assert.Equal("OK", api.PostAPI("C-POST", Hosts.Ip, "x_gpo_default_edge", "apply"));
            Assert.Contains("POST " + Hosts.Ip + "/api/aftersetting client_id=C-POST&action=apply&tname=x_gpo_default_edge", Hosts.Requests());
            Assert.Equal("NG", api.PostAPI("C-POST", Hosts.NoServer, "x_gpo_default_edge", "apply"));
            Assert.Contains("client = C-POST，action = apply，API 回饋 = NG", Hosts.Log());
        }

        [Fact]
        public void GetBaseAPI_GivesTheBodyOrNG()
        {
            Hosts.Serve("rule/base", "{\"a\":1}");
            Assert.Equal("{\"a\":1}", api.GetBaseAPI(Hosts.Ip + "/rule/base"));
            Assert.StartsWith("GetBaseAPI NG:", api.GetBaseAPI(Hosts.Ip + "/rule/none"));
        }

        [Fact]
        public void PingHost_TellsWhetherThePortAcceptsConnections()
        {
            Assert.True(api.PingHost("127.0.0.1", 80));
            Assert.False(api.PingHost("127.0.0.1", 1));
        }
    }
}
