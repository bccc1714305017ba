using System.Collections.Generic;

namespace Outbound_Link_Checker
{
    /// <summary>
    /// One outbound domain linked from one internal page of the crawled website.
    /// </summary>
    public class WebsiteDetails
    {
        // The linked host in lower case, with its port when the link names one, and no scheme.
        public string URL;

        // The absolute address of the internal page that holds the link.
        public string SourcePage;

        // The text of each link on the source page to this host.
        public List<string> AnchorTextList = new List<string>();
    }
}
