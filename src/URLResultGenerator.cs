using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using HtmlAgilityPack;

namespace Outbound_Link_Checker
{
    /// <summary>
    /// Checks one outbound domain at a time: FetchHTML downloads its home page and the checks
    /// after it read that page.
    /// </summary>
    public class URLResultGenerator
    {
        private const string GooglebotUserAgent = "Mozilla/5.0 (compatible; Googlebot/2.1; +http://www.google.com/bot.html)";

        private static readonly string[] AdultWords = { "porn", "porno", "xxx", "nude", "nudes", "escort", "escorts", "hentai" };

        private static readonly string[] SpammyWords = { "casino", "poker", "viagra", "cialis", "payday", "replica" };

        // Marks of script injected into a hacked page.
        private static readonly string[] MalwareMarks = { "eval(unescape(", "eval(atob(", "document.write(unescape(" };

        private static readonly Dictionary<string, string[]> NicheKeywords = new Dictionary<string, string[]>
        {
            { "Gambling", new[] { "casino", "poker", "betting", "slots", "jackpot" } },
            { "Health", new[] { "health", "doctor", "medical", "fitness", "diet" } },
            { "Finance", new[] { "finance", "bank", "loan", "mortgage", "insurance" } },
            { "Technology", new[] { "software", "computer", "technology", "internet", "gadget" } },
            { "Travel", new[] { "travel", "hotel", "flight", "holiday", "tourism" } },
            { "Shopping", new[] { "shop", "cart", "sale", "discount", "delivery" } }
        };

        private string URL;

        // The page FetchHTML got, or null when the download failed.
        private HtmlDocument Page;

        // The page's visible text, without its scripts and styles.
        private string PageText = "";

        public void FetchHTML(string URL)
        {
            this.URL = URL;
            Page = WebsiteCrawler.Download("http://" + URL, WebsiteCrawler.BrowserUserAgent);
            PageText = Page == null ? "" : HtmlEntity.DeEntitize(string.Join(" ", Page.DocumentNode.Descendants()
                .Where(node => node.NodeType == HtmlNodeType.Text && node.ParentNode.Name != "script" && node.ParentNode.Name != "style")
                .Select(node => node.InnerText)));
        }

        /// <summary>
        /// The number of links on the page to other hosts, or -1 when there is no page.
        /// </summary>
        public int GetOBLCount(WebsiteDetails site)
        {
            if (Page == null)
            {
                return -1;
            }

            return WebsiteCrawler.AnchorsOf(Page)
                .Select(anchor => WebsiteCrawler.LinkOf(anchor, "http://" + URL + "/"))
                .Count(link => link != null && !WebsiteCrawler.IsSameHost(WebsiteCrawler.HostOf(link), site.URL));
        }

        public string Foreign()
        {
            HtmlNode html = Page == null ? null : Page.DocumentNode.SelectSingleNode("//html");
            string language = html == null ? "" : html.GetAttributeValue("lang", "").Trim().ToLowerInvariant();

            if (language == "")
            {
                return "Unknown";
            }

            return language == "en" || language.StartsWith("en-") ? "No" : "Yes";
        }

        public string IsItAdult()
        {
            return CountWords(PageText, AdultWords) > 0 ? "Yes" : "No";
        }

        /// <summary>
        /// Whether the domain answered FetchHTML; MainWindow passes the checked website's address.
        /// </summary>
        public string IsItLiveOrDead(string IPAddress)
        {
            return Page != null ? "Live" : "Dead";
        }

        public string IsItMalware()
        {
            return Page != null && MalwareMarks.Any(mark => Page.Text.IndexOf(mark, StringComparison.OrdinalIgnoreCase) >= 0) ? "Yes" : "No";
        }

        /// <summary>
        /// Whether Googlebot is shown a page with another title than a browser.
        /// </summary>
        public string IsItCloaking()
        {
            HtmlDocument googlebotPage = Page == null ? null : WebsiteCrawler.Download("http://" + URL, GooglebotUserAgent);

            if (googlebotPage == null)
            {
                return "Unknown";
            }

            return TitleOf(Page) == TitleOf(googlebotPage) ? "No" : "Yes";
        }

        /// <summary>
        /// The niche whose keywords occur most in the page, or "General" when none occur.
        /// </summary>
        public PageNicheObject GetNicheOfPage()
        {
            PageNicheObject PNO = new PageNicheObject();

            if (Page == null)
            {
                PNO.WasThereaErrorChecking = true;
                return PNO;
            }

            PNO.PageNiche = "General";
            int mostKeywords = 0;

            foreach (KeyValuePair<string, string[]> niche in NicheKeywords)
            {
                int keywords = CountWords(PageText, niche.Value);

                if (keywords > mostKeywords)
                {
                    mostKeywords = keywords;
                    PNO.PageNiche = niche.Key;
                }
            }

            return PNO;
        }

        public string CheckForSpammyAnchors(List<string> AnchorTextList)
        {
            foreach (string anchorText in AnchorTextList)
            {
                if (CountWords(anchorText, SpammyWords) > 0)
                {
                    return "Yes (" + anchorText + ")";
                }
            }

            return "No";
        }

        private static string TitleOf(HtmlDocument document)
        {
            HtmlNode title = document.DocumentNode.SelectSingleNode("//title");
            return title == null ? "" : title.InnerText.Trim();
        }

        // How many times the words occur in the text as whole words, in any case.
        private static int CountWords(string text, string[] words)
        {
            return words.Sum(word => Regex.Matches(text, @"\b" + Regex.Escape(word) + @"\b", RegexOptions.IgnoreCase).Count);
        }
    }
}
