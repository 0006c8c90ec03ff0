namespace SysaVia.Droid
{
    /// <summary>
    /// Values of the "shortcutCode" extra that a home-screen shortcut starts the app with.
    /// MainMenuActivity opens the matching add screen; DoNothing is the value when the extra is
    /// missing.
    /// </summary>
    public static class ShortcutCodes
    {
        public const int DoNothing = 0;
        public const int AddHour = 1;
        public const int AddAvik = 2;
        public const int AddNote = 3;
    }
}
