// Stand-in for Mono.Android's Android.Views, Android.Widget and Android.Graphics: windows, views
// (looked up by id: one view per id, of the type asked for), buttons that can be tapped, text
// views, layouts, toasts, colors and bitmaps.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace Android.Graphics
{
    public readonly struct Color
    {
        public Color(int r, int g, int b, int a)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }

        public static Color DarkBlue => new(0, 0, 139, 255);
    }

    public class Bitmap : Java.Lang.Object
    {
    }
}

namespace Android.Views
{
    public enum WindowFeatures
    {
        NoTitle = 1,
    }

    [Flags]
    public enum WindowManagerFlags
    {
        Fullscreen = 0x400,
        TurnScreenOn = 0x200000,
    }

    public class Window : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; private set; }

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
    }

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    public enum TextAlignment
    {
        Center = 4,
    }

    [Flags]
    public enum GravityFlags
    {
        Center = 0x11,
    }

    /// <summary>The views of a layout: one view per id, made on first look-up.</summary>
    internal sealed class ViewLookup
    {
        readonly Dictionary<int, View> _views = new();

        public T Find<T>(int id) where T : View
        {
            lock (_views)
            {
                if (_views.TryGetValue(id, out var view) && view is T found)
                    return found;
                // Never returns null in this stub: an unknown id, or one holding a view of another
                // type, gets a new view of the asked type, while Android returns null when the
                // layout has no such view.
                var created = (T)Activator.CreateInstance(typeof(T));
                created.Id = id;
                _views[id] = created;
                return created;
            }
        }

        public View Find(int id)
        {
            lock (_views)
                return _views.TryGetValue(id, out var view) ? view : null;
        }
    }

    public class View : Java.Lang.Object
    {
        readonly ViewLookup _views = new();

        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public Android.Graphics.Color BackgroundColor { get; private set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public event EventHandler Click;

        public T FindViewById<T>(int id) where T : View => _views.Find<T>(id);

        public void SetBackgroundColor(Android.Graphics.Color color) => BackgroundColor = color;

        /// <summary>A tap on the view.</summary>
        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }
    }

    public class ViewGroup : View
    {
        public class LayoutParams : Java.Lang.Object
        {
            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; }
            public int Height { get; }
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        /// <summary>
        /// Builds no view tree in this stub and ignores root: the result is an empty ViewGroup
        /// whose Id is the layout id, while Android inflates the layout's views.
        /// </summary>
        public View Inflate(int resource, ViewGroup root) => new ViewGroup { Id = resource };
    }

    public interface IMenuItem
    {
        Android.Graphics.Drawables.Drawable Icon { get; }
        IMenuItem SetIcon(Android.Graphics.Drawables.Drawable icon);
    }

    public interface IMenu
    {
        int Size();
        IMenuItem GetItem(int index);
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
    }

    public class LayerDrawable : Drawable
    {
        public LayerDrawable(Drawable[] layers)
        {
            Layers = layers;
        }

        public Drawable[] Layers { get; }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class TextView : View
    {
        public string Text { get; private set; }
        public GravityFlags Gravity { get; set; }
        public TextAlignment TextAlignment { get; set; }

        public void SetText(char[] text, int start, int len) => Text = new string(text, start, len);
    }

    public class Button : TextView
    {
    }

    public class ImageView : View
    {
    }

    public class ImageButton : ImageView
    {
    }

    public class LinearLayout : ViewGroup
    {
    }

    public enum LayoutRules
    {
        AlignParentBottom = 12,
    }

    public class RelativeLayout : ViewGroup
    {
        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public List<LayoutRules> Rules { get; } = new();

            public void AddRule(LayoutRules verb) => Rules.Add(verb);
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    /// <summary>Shown toasts go to AndroidHost.Toasts.</summary>
    public class Toast : Java.Lang.Object
    {
        string _text;

        /// <summary>
        /// The context and duration are ignored in this stub; only the text is kept for Show.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new() { _text = text };

        public void Show()
        {
            lock (AndroidHost.Toasts)
                AndroidHost.Toasts.Add(_text);
        }
    }
}
