// Stand-in for Java.Util.Locale of Mono.Android: the phone's language is the host's UI culture.
using System.Globalization;

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        Locale(string language)
        {
            Language = language;
        }

        public static Locale Default => new Locale(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);

        public string Language { get; }
    }
}
