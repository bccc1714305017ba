namespace Outbound_Link_Checker
{
    /// <summary>
    /// What a page is about, or an error when it could not be checked.
    /// </summary>
    public class PageNicheObject
    {
        public string PageNiche;

        public bool WasThereaErrorChecking;
    }
}
