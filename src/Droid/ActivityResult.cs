namespace SysaVia.Droid
{
    /// <summary>
    /// What an add screen did, sent back as an int extra under the key name. Readers fall back to
    /// 0 or -1 when the extra is missing, so Add, Update and Delete are neither.
    /// </summary>
    public static class ActivityResult
    {
        public const string name = "ActivityResult";

        public const int DoNothing = 0;
        public const int Add = 1;
        public const int Update = 2;
        public const int Delete = 3;
    }
}
