using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Color = Android.Graphics.Color;

namespace MiroLia.Droid.CustomRenderers.CustomBackground
{
    /// <summary>
    /// Contador que se dibuja sobre el ícono de un item del toolbar
    /// </summary>
    public class BadgeDrawable : Drawable
    {
        public string Text { get; set; }
        public Color BackgroundColor { get; set; }
        public Color TextColor { get; set; }

        /// <summary>
        /// Pone el contador sobre el ícono del item
        /// </summary>
        public static void SetBadgeText(Context context, IMenuItem menuItem, string badgeText, Color backgroundColor, Color textColor)
        {
            var badge = new BadgeDrawable { Text = badgeText, BackgroundColor = backgroundColor, TextColor = textColor };
            menuItem.SetIcon(new LayerDrawable(new Drawable[] { menuItem.Icon, badge }));
        }
    }
}
