namespace Common
{
    /// <summary>
    /// Connection settings read by Loadifno from ConnInfo.txt.
    /// </summary>
    public class clsConst
    {
        public string DRIVER;
        public string DATASOURCE;
        public string USERID;
        public string PASSWORD;
        public string CATEGORY;
    }
}
