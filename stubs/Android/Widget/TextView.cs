// Stand-in for Android.Widget.TextView, EditText and Button of Mono.Android: text and hint (android:text,
// android:hint, @string/ resolved); setting Text raises TextChanged as on Android.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Text;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        string text = "";

        public TextView(Context context) : base(context)
        {
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public string Text
        {
            get => text;
            set
            {
                text = value ?? "";
                TextChanged?.Invoke(this, new TextChangedEventArgs(text));
            }
        }

        internal string Hint { get; set; }

        public int Length()
        {
            return text.Length;
        }

        /// <summary>
        /// Ignored here, as is SetSingleLine below; Android changes the field's input type and
        /// keyboard.
        /// </summary>
        public void SetRawInputType(InputTypes type)
        {
        }

        public void SetSingleLine()
        {
        }

        /// <summary>Device: the user replaces the text (raises TextChanged); false when disabled.</summary>
        internal bool Type(string value)
        {
            if (!Enabled)
                return false;
            Text = value;
            return true;
        }

        internal override void Inflated(Func<string, string> attr)
        {
            text = Resources.App.Text(attr("text")) ?? "";
            Hint = Resources.App.Text(attr("hint"));
        }

        internal override string Details()
        {
            string s = "";
            if (text.Length > 0)
                s += " \"" + text + "\"";
            if (Hint != null && text.Length == 0)
                s += " (" + Hint + ")";
            return s;
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }

        internal int Selection { get; private set; }

        /// <summary>
        /// Any index is kept here; Android's EditText throws IndexOutOfBoundsException for one
        /// beyond the text's length.
        /// </summary>
        public void SetSelection(int index)
        {
            Selection = index;
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }
}
