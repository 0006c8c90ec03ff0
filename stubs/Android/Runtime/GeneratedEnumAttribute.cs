// Stand-in for Android.Runtime.GeneratedEnumAttribute of Mono.Android: marks enum parameters of bound overrides.
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}
