// Stand-in for Java.Lang.Object of Mono.Android: the base of every peer type; disposable as in Xamarin.
namespace Java.Lang
{
    public class Object : System.IDisposable
    {
        public virtual void Dispose() { }
    }
}
