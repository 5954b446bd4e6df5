// Stands in for CommunityToolkit.Maui (not served): UseMauiCommunityToolkit, Views.Popup with
// ShowPopup/Close, and Behaviors.IconTintColorBehavior; only the members MiroLia uses.
using CommunityToolkit.Maui.Views;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Behaviors")]

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}

namespace CommunityToolkit.Maui.Views
{
    /// <summary>A pop-up page: its content is shown over the page that opened it until Close.</summary>
    public class Popup : ContentView
    {
        public static readonly BindableProperty SizeProperty =
            BindableProperty.Create(nameof(Size), typeof(Size), typeof(Popup), default(Size));

        public static readonly BindableProperty CanBeDismissedByTappingOutsideOfPopupProperty =
            BindableProperty.Create(nameof(CanBeDismissedByTappingOutsideOfPopup), typeof(bool), typeof(Popup), true);

        /// <summary>The pop-up shown now, or null when none is open.</summary>
        public static Popup Current { get; private set; }

        public Size Size
        {
            get => (Size)GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }

        public bool CanBeDismissedByTappingOutsideOfPopup
        {
            get => (bool)GetValue(CanBeDismissedByTappingOutsideOfPopupProperty);
            set => SetValue(CanBeDismissedByTappingOutsideOfPopupProperty, value);
        }

        internal void Open(Page page)
        {
            Parent = page;
            Current = this;
        }

        public void Close()
        {
            if (Current == this)
                Current = null;
            Parent = null;
        }
    }

    public static class PopupExtensions
    {
        /// <summary>Shows the pop-up over the page; it stays the shown one until it closes.</summary>
        public static void ShowPopup<TPopup>(this Page page, TPopup popup) where TPopup : Popup
            => popup.Open(page);
    }
}

namespace CommunityToolkit.Maui.Behaviors
{
    /// <summary>Tints an image's icon with TintColor.</summary>
    public class IconTintColorBehavior : Behavior<View>
    {
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(IconTintColorBehavior), null);

        public Color TintColor
        {
            get => (Color)GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }
    }
}
