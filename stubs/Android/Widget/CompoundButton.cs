// Stand-in for Android.Widget.CompoundButton, CheckBox, Switch, RadioButton and RadioGroup of Mono.Android:
// a checked state (android:checked) raising CheckedChange when it changes; a tap toggles it before Click, as on
// Android; checking a radio button unchecks the other radio buttons of its RadioGroup.
using System;
using Android.Content;

namespace Android.Widget
{
    public class CompoundButton : Button
    {
        bool isChecked;

        public CompoundButton(Context context) : base(context)
        {
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value)
                    return;
                isChecked = value;
                if (value && this is RadioButton radio && Parent is RadioGroup group)
                    group.UncheckOthers(radio);
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        /// <summary>What a tap does to the state: flips it (a radio button only turns on).</summary>
        internal virtual void Toggle()
        {
            Checked = !Checked;
        }

        internal override bool PerformClick()
        {
            if (!Enabled)
                return false;
            Toggle();
            RaiseClick();
            return true;
        }

        internal override void Inflated(Func<string, string> attr)
        {
            base.Inflated(attr);
            isChecked = attr("checked") == "true";
        }

        internal override string Details()
        {
            return (isChecked ? " [x]" : " [ ]") + base.Details();
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            internal CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context)
        {
        }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context)
        {
        }

        internal override void Toggle()
        {
            Checked = true;
        }
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context)
        {
        }

        public void ClearCheck()
        {
            UncheckOthers(null);
        }

        internal void UncheckOthers(RadioButton keep)
        {
            for (int i = 0; i < ChildCount; i++)
                if (GetChildAt(i) is RadioButton r && r != keep)
                    r.Checked = false;
        }
    }
}
