using System.Collections.Generic;
using Xunit;

namespace Outbound_Link_Checker.Tests
{
    public class URLResultGeneratorTests
    {
        // One generator checks domain after domain, as MainWindow's checker task does.
        private readonly URLResultGenerator ResultGenerator = new URLResultGenerator();

        // The fresh checks in MainWindow's order: OBL, foreign, adult, live, malware, cloaking, niche.
        private string[] Check(string domain)
        {
            WebsiteDetails site = new WebsiteDetails { URL = domain };
            // FetchHTML must come first; the later checks take no domain and read what this fetch
            // left behind.
            ResultGenerator.FetchHTML(site.URL);
            int OBL = ResultGenerator.GetOBLCount(site);
            string foreign = ResultGenerator.Foreign();
            string adult = ResultGenerator.IsItAdult();
            string liveOrDead = ResultGenerator.IsItLiveOrDead("127.0.0.1");
            string malware = ResultGenerator.IsItMalware();
            string cloaking = ResultGenerator.IsItCloaking();
            PageNicheObject PNO = ResultGenerator.GetNicheOfPage();
            // Every result becomes a string, so one array compare covers all seven checks.
            return new[] { OBL.ToString(), foreign, adult, liveOrDead, malware, cloaking, PNO.WasThereaErrorChecking ? "error" : PNO.PageNiche };
        }

        [Fact]
        public void EachCheckAnswersForACleanAndABadPageAndADeadDomain()
        {
            using (TestSite clean = new TestSite(request => "<html lang=\"en-GB\"><head><title>Gadgets</title></head><body>"
                + "<p>Software and computer news. We escorted the xxxl parcel.</p><script>var porn = 0;</script>"
                + "<a href=\"/contact\">Contact</a> <a href=\"http://www." + request.Url.Authority + "/\">Same site</a>"
                + " <a href=\"http://localhost:1/a\">A</a> <a href=\"https://www.other.example/\">B</a></body></html>"))
            using (TestSite bad = new TestSite(request => "<html lang=\"fr\"><head><title>"
                + (request.UserAgent.Contains("Googlebot") ? "Banque" : "Casino") + "</title>"
                + "<script>eval(unescape('%61%6C%65%72%74'))</script></head><body>"
                + "<p>Casino, poker et jackpot : photos NUDE.</p><a href=\"http://other.example/\">Jouer</a></body></html>"))
            {
                Assert.Equal(new[] { "2", "No", "No", "Live", "No", "No", "Technology" }, Check(clean.Domain));
                Assert.Equal(new[] { "1", "Yes", "Yes", "Live", "Yes", "Yes", "Gambling" }, Check(bad.Domain));
            }

            // A free port with no listener stands for a dead domain: OBL -1, Unknown for foreign
            // and cloaking, and a niche error.
            Assert.Equal(new[] { "-1", "Unknown", "No", "Dead", "No", "Unknown", "error" }, Check("127.0.0.1:" + TestSite.FreePort()));
        }

        [Fact]
        public void SpammyAnchorIsTheFirstHoldingASpammyWord()
        {
            // Matching ignores case and returns the first item holding a spammy word. A word found
            // only inside a longer one, as in Pokerface, does not count.
            Assert.Equal("Yes (Best CASINO bonus)", ResultGenerator.CheckForSpammyAnchors(new List<string> { "Home", "Best CASINO bonus", "Cheap viagra" }));
            Assert.Equal("No", ResultGenerator.CheckForSpammyAnchors(new List<string> { "Home", "Pokerface lyrics" }));
        }
    }
}
