/*
 * Puts a text badge on one toolbar item of a MAUI page. It finds the current activity's native
 * action bar on the UI thread and draws the badge onto the matching Android menu item through
 * BadgeDrawable.
 */
using System;
using AndroidX.AppCompat.Widget;
using MiroLia.Droid.CustomRenderers.CustomBackground;
using MiroLia.Interfaces;
using Plugin.CurrentActivity;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Platform;
using Android.Views;
using Microsoft.Maui;



namespace MiroLia.Droid.CustomRenderers.CustomBackground
{
    public class ToolbarItemBadgeService : IToolbarItemBadgeService
    {
        public void SetBadge(Microsoft.Maui.Controls.Page page, ToolbarItem item, string value, Color backgroundColor, Color textColor)
        {
            Microsoft.Maui.Controls.Device.BeginInvokeOnMainThread(() =>
            {
                var toolBar = CrossCurrentActivity.Current.Activity.FindViewById(Resource.Id.action_bar) as AndroidX.AppCompat.Widget.Toolbar;
                // A null or empty value, or an activity with no action bar toolbar, leaves the
                // toolbar untouched.
                if (toolBar != null && !string.IsNullOrEmpty(value))
                {
                    var index = page.ToolbarItems.IndexOf(item);
                    // The item's position in page.ToolbarItems is used as the native menu index,
                    // so both lists must keep the same order; indexes past the end of the native
                    // menu are skipped.
                    if (toolBar.Menu.Size() > index)
                    {
                        var menuItem = toolBar.Menu.GetItem(index);
                        BadgeDrawable.SetBadgeText(CrossCurrentActivity.Current.Activity, menuItem, value, backgroundColor.ToAndroid(), textColor.ToAndroid());
                    }
                }
            });
        }
    }
}
