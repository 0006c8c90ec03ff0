namespace SysaVia.Droid
{
    /// <summary>
    /// Request codes for StartActivityForResult and RequestPermissions, and the pending change an
    /// add screen applies when its single image view closes. All values are distinct and below 256,
    /// the limit support fragments put on permission request codes.
    /// </summary>
    public static class RequestCode
    {
        public const int DoNothing = 0;
        public const int Add = 1;
        public const int Update = 2;
        public const int Delete = 3;
        public const int UpdateImage = 4;
        public const int Camera = 5;
        public const int Gallery = 6;
        public const int WriteExternalStorage = 7;
    }
}
