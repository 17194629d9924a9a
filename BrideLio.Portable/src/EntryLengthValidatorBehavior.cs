/*
 * Trims the Entry's text on every change. Setting Text again raises TextChanged once more, but the
 * shorter text then passes the length check, so the loop stops.
 */
using Xamarin.Forms;

namespace BrideLio.Portable
{
    /// <summary>
    /// Cuts the entry's text to MaxLength characters as it is typed.
    /// </summary>
    public class EntryLengthValidatorBehavior : Behavior<Entry>
    {
        public int MaxLength { get; set; }

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(bindable);
        }

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Null text is skipped. With MaxLength 5 and "abcdefg" typed, Substring(0, 5) leaves
            // "abcde". MaxLength defaults to 0, which empties any text that is not empty.
            if (e.NewTextValue != null && e.NewTextValue.Length > MaxLength)
                ((Entry)sender).Text = e.NewTextValue.Substring(0, MaxLength);
        }
    }
}
