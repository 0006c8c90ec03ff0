// Stand-in for Android.Runtime.ResourceDesignerAttribute of Mono.Android: names the app's generated Resource class,
// through which the stand-in maps resource names to ids and back.
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }

        public string FullName { get; }
        public bool IsApplication { get; set; }
    }
}
