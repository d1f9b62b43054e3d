using Xamarin.Forms;

namespace PrineNo.Controls
{
    /// <summary>An Entry with an icon beside it, and a flag the platform shows when the input is not valid.</summary>
    public class ImageEntry : Entry
    {
        public static readonly BindableProperty ImageProperty = BindableProperty.Create(nameof(Image), typeof(string), typeof(ImageEntry), string.Empty);

        public static readonly BindableProperty IsValidProperty = BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(ImageEntry), true);

        public string Image
        {
            get => (string)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);
            set => SetValue(IsValidProperty, value);
        }
    }

    /// <summary>A Label that the platform draws with the app's own text rendering.</summary>
    public class CustomLabel : Label
    {
    }
}
