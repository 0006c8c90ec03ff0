// Stand-in for Android.Text.InputTypes and TextChangedEventArgs of Mono.Android.
using System;
using System.Collections.Generic;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        ClassNumber = 2,
        NumberFlagSigned = 0x1000,
        NumberFlagDecimal = 0x2000
    }

    public class TextChangedEventArgs : EventArgs
    {
        internal TextChangedEventArgs(string text)
        {
            Text = text;
        }

        /// <summary>The whole new text (a string, so ToString() gives it back).</summary>
        public IEnumerable<char> Text { get; }
    }
}
