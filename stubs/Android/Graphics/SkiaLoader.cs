// Part of the stand-in for Android.Graphics (no Android type): SkiaSharp's Linux native library expects
// fontconfig, freetype and libuuid to be loaded into the process already (on Android the system provides its own
// Skia). They are loaded globally when this assembly loads, so that photos can be decoded and encoded.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Android.Graphics
{
    static class SkiaLoader
    {
        const int RtldNow = 2, RtldGlobal = 0x100;

        [DllImport("libdl.so.2")]
        static extern IntPtr dlopen(string file, int mode);

        [ModuleInitializer]
        internal static void Load()
        {
            if (!OperatingSystem.IsLinux())
                return;
            try
            {
                foreach (var lib in new[] { "libuuid.so.1", "libfreetype.so.6", "libfontconfig.so.1" })
                    dlopen(lib, RtldNow | RtldGlobal);
            }
            catch (DllNotFoundException)
            {
            }
        }
    }
}
