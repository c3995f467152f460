namespace Common
{
    /// <summary>
    /// One item of the downloaded news. A button opens URLLink when it has one, otherwise acts on
    /// InGameLink (STORE or FEEDBACK).
    /// </summary>
    public class NewsItem
    {
        public string ID;
        public string Text;
        public string URLLink;
        public string InGameLink;
    }
}
