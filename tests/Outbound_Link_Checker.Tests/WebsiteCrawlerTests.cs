using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xunit;

namespace Outbound_Link_Checker.Tests
{
    public class WebsiteCrawlerTests
    {
        [Fact]
        public void CrawlCollectsEachPagesOutboundHostsWithTheirAnchors()
        {
            // Nothing listens on the outbound port; its links must still be recorded without an
            // error.
            int outboundPort = TestSite.FreePort();
            string outbound = "localhost:" + outboundPort;
            Dictionary<string, string> pages = new Dictionary<string, string>();

            using (TestSite site = new TestSite(request => pages.TryGetValue(request.Url.AbsolutePath, out string html) ? html : null))
            {
                pages["/"] = "<html><body><a href=\"/about\">About</a> <a href=\"page2.html\">Page two</a> <a href=\"/missing\">Broken</a>"
                    + " <a href=\"#top\">Top</a> <a href=\"mailto:me@other.example\">Mail</a>"
                    + " <a href=\"http://" + outbound + "/offer\">Cheap &amp; cheerful casino</a>"
                    + " <a href=\"HTTP://LOCALHOST:" + outboundPort + "/x#part\">\n  Second </a>"
                    + " <a href=\"http://www." + site.Domain + "/about\">About again</a></body></html>";
                pages["/about"] = "<html><body><a href=\"http://" + outbound + "/\">Home</a> <a href=\"https://Other.example/\">Other</a>"
                    + " <a href=\"/\">Back</a></body></html>";
                pages["/page2.html"] = "<html><body><a href=\"http://" + site.Domain + "/about\">About</a></body></html>";

                WebsiteCrawler WC = new WebsiteCrawler();
                WC.WebsiteDomain = site.Domain;
                WC.PopulateWithWebsites(CancellationToken.None);

                string root = "http://" + site.Domain + "/";
                Assert.False(WC.ErrorHasOccured);
                Assert.Equal(new[] { root, root + "about", root + "page2.html", root + "missing", "http://www." + site.Domain + "/about" }, WC.internalURLs);
                Assert.Equal(3, WC.InternalCrawlCounter);
                // There is one entry per host and source page. Anchors to one host on one page
                // merge, entities are decoded, whitespace is trimmed, and hosts are lower-cased
                // whatever the scheme.
                Assert.Equal(new[]
                {
                    outbound + " " + root + " Cheap & cheerful casino|Second",
                    outbound + " " + root + "about Home",
                    "other.example " + root + "about Other"
                }, WC.ListOfWebsites.Select(found => found.URL + " " + found.SourcePage + " " + string.Join("|", found.AnchorTextList)));

                // The flag waits until the copying task has taken the last links.
                Assert.False(WC.NoMoreWebsitesToReturn);
                // This locks on the same string literal the crawler uses; literals are interned,
                // so both refer to one lock object.
                lock ("WebsiteCrawler")
                {
                    WC.ListOfWebsites.Clear();
                }
                Assert.True(WC.NoMoreWebsitesToReturn);
            }
        }

        [Fact]
        public void StartPageThatCannotBeDownloadedIsAnError()
        {
            WebsiteCrawler WC = new WebsiteCrawler();
            WC.WebsiteDomain = "127.0.0.1:" + TestSite.FreePort();
            WC.PopulateWithWebsites(CancellationToken.None);

            Assert.True(WC.ErrorHasOccured);
            Assert.Equal(0, WC.InternalCrawlCounter);
        }

        [Fact]
        public void CancelledCrawlReturnsWithoutCrawling()
        {
            using (TestSite site = new TestSite(request => "<html><body><a href=\"http://other.example/\">Other</a></body></html>"))
            {
                WebsiteCrawler WC = new WebsiteCrawler();
                WC.WebsiteDomain = site.Domain;
                // A token cancelled up front stops the crawl before even the start page is
                // counted.
                WC.PopulateWithWebsites(new CancellationToken(true));

                Assert.Equal(0, WC.InternalCrawlCounter);
                Assert.Empty(WC.ListOfWebsites);
            }
        }
    }
}
