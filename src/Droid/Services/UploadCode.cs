namespace SysaVia.Droid.Services
{
    /// <summary>
    /// What UploadService sends, passed as the "UploadCode" extra. All is 1, the value the service
    /// falls back to when the extra is missing.
    /// </summary>
    public static class UploadCode
    {
        public const int All = 1;
        public const int Hours = 2;
        public const int Avvik = 3;
        public const int Notes = 4;
        public const int Vernerunde = 5;
    }
}
