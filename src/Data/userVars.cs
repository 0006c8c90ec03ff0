namespace SysaVia.Data
{
    /// <summary>
    /// Process-wide login state. LoginHelper sets the ids after a login; UserData hands them to
    /// every query, so all data is scoped to this user and company.
    /// </summary>
    public static class userVars
    {
        public static int serverUserId;
        public static int serverComapanyId;
        public static bool logout;
    }
}
