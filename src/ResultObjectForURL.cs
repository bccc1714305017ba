namespace Outbound_Link_Checker
{
    /// <summary>
    /// One row of the results grid: the checks of one outbound domain linked from one page.
    /// </summary>
    public class ResultObjectForURL
    {
        public int IDofResult { get; set; }
        public string URL { get; set; }
        public string SourcePage { get; set; }
        public string OBL { get; set; }
        public string Adult { get; set; }
        public string Malware { get; set; }
        public string Foreign { get; set; }
        public string LiveOrDead { get; set; }
        public string SpammyAnchor { get; set; }
        public string Cloaking { get; set; }
        public string PageNiche { get; set; }
        public string OverallStatus { get; set; }

        // The checker turns a colour "Red" for a bad result and "Black" for an unknown one.
        public string OBLColour { get; set; } = "Green";
        public string AdultColour { get; set; } = "Green";
        public string MalwareColour { get; set; } = "Green";
        public string ForeignColour { get; set; } = "Green";
        public string DeadOrLiveColour { get; set; } = "Green";
        public string SpammyAnchorColour { get; set; } = "Green";
        public string CloakingColour { get; set; } = "Green";

        public ResultObjectForURL ShallowCopy()
        {
            return (ResultObjectForURL)MemberwiseClone();
        }
    }
}
