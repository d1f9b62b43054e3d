/*
 * Hooks an Entry's TextChanged and, whenever the new text holds a non-digit, writes back only its
 * digits, so typing "12a4" leaves "124". The handler is removed on detach.
 */
using System.Linq;
using Xamarin.Forms;

namespace PrineNo.Controls
{
    /// <summary>Keeps only the digits of what is typed into a PIN entry.</summary>
    public class PinEntryBehavior : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry entry)
        {
            base.OnAttachedTo(entry);
            entry.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(entry);
        }

        static void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Setting Text raises TextChanged again, but the stripped text is all digits, so the
            // second pass stops here.
            if (e.NewTextValue != null && !e.NewTextValue.All(char.IsDigit))
                ((Entry)sender).Text = new string(e.NewTextValue.Where(char.IsDigit).ToArray());
        }
    }
}
