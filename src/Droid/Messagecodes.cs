namespace SysaVia.Droid
{
    /// <summary>
    /// Codes of the info messages shown once. InfomessagesData stores a code when its message is
    /// shown, so the values must never change.
    /// </summary>
    public static class Messagecodes
    {
        public const int AddedFirstImage = 1;
        public const int DeleteRowRecyclerView = 2;
        public const int FirstViewSingleImage = 3;
        public const int PickMultipleFromGallery = 4;
        public const int UseCamera = 5;
    }
}
