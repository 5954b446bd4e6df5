// Stands in for Plugin.Maui.Calendar (not served): EventCollection, the EventIndicatorType enum and
// a Calendar view that shows the selected day's events through EventTemplate, or EmptyTemplate.
using System.Collections;
using System.Globalization;
using Plugin.Maui.Calendar.Enums;
using Plugin.Maui.Calendar.Models;

namespace Plugin.Maui.Calendar.Models
{
    /// <summary>Events keyed by their date: each key holds that date's events.</summary>
    public class EventCollection : Dictionary<DateTime, ICollection>
    {
    }
}

namespace Plugin.Maui.Calendar.Enums
{
    public enum EventIndicatorType { BottomDot, TopDot, Background, BackgroundFull }
}

namespace Plugin.Maui.Calendar.Controls
{
    public class Calendar : ContentView
    {
        public static readonly BindableProperty EventsProperty = BindableProperty.Create(nameof(Events), typeof(EventCollection), typeof(Calendar),
            defaultValueCreator: b => new EventCollection(), propertyChanged: Refresh);
        public static readonly BindableProperty SelectedDateProperty = BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(Calendar),
            null, BindingMode.TwoWay, propertyChanged: Refresh);
        public static readonly BindableProperty CultureProperty = BindableProperty.Create(nameof(Culture), typeof(CultureInfo), typeof(Calendar),
            CultureInfo.InvariantCulture, BindingMode.TwoWay);
        public static readonly BindableProperty EventsScrollViewVisibleProperty = BindableProperty.Create(nameof(EventsScrollViewVisible), typeof(bool), typeof(Calendar),
            false, propertyChanged: (b, o, n) => ((Calendar)b)._events.IsVisible = (bool)n);
        public static readonly BindableProperty EventIndicatorTypeProperty = BindableProperty.Create(nameof(EventIndicatorType), typeof(EventIndicatorType), typeof(Calendar),
            EventIndicatorType.BottomDot);
        public static readonly BindableProperty FooterSectionVisibleProperty = BindableProperty.Create(nameof(FooterSectionVisible), typeof(bool), typeof(Calendar), true);
        public static readonly BindableProperty HeaderSectionTemplateProperty = BindableProperty.Create(nameof(HeaderSectionTemplate), typeof(View), typeof(Calendar),
            null, propertyChanged: (b, o, n) => ((Calendar)b)._header.Content = (View)n);
        public static readonly BindableProperty EventTemplateProperty = BindableProperty.Create(nameof(EventTemplate), typeof(DataTemplate), typeof(Calendar),
            null, propertyChanged: Refresh);
        public static readonly BindableProperty EmptyTemplateProperty = BindableProperty.Create(nameof(EmptyTemplate), typeof(DataTemplate), typeof(Calendar),
            null, propertyChanged: Refresh);

        private readonly ContentView _header = new ContentView();
        private readonly VerticalStackLayout _events = new VerticalStackLayout { IsVisible = false };

        public Calendar()
        {
            // La cabecera se enlaza al propio calendario, como en el paquete.
            _header.BindingContext = this;
            // Only the header and the selected day's events are shown, unlike the plugin, which
            // also draws a month grid, day cells and a footer. So Culture, EventIndicatorType and
            // FooterSectionVisible are stored but change nothing, and SelectedDate changes only
            // when it is set from code or a binding.
            Content = new VerticalStackLayout { _header, _events };
            ShowSelectedDayEvents();
        }

        public EventCollection Events { get => (EventCollection)GetValue(EventsProperty); set => SetValue(EventsProperty, value); }
        public DateTime? SelectedDate { get => (DateTime?)GetValue(SelectedDateProperty); set => SetValue(SelectedDateProperty, value); }
        public CultureInfo Culture { get => (CultureInfo)GetValue(CultureProperty); set => SetValue(CultureProperty, value); }
        public bool EventsScrollViewVisible { get => (bool)GetValue(EventsScrollViewVisibleProperty); set => SetValue(EventsScrollViewVisibleProperty, value); }
        public EventIndicatorType EventIndicatorType { get => (EventIndicatorType)GetValue(EventIndicatorTypeProperty); set => SetValue(EventIndicatorTypeProperty, value); }
        public bool FooterSectionVisible { get => (bool)GetValue(FooterSectionVisibleProperty); set => SetValue(FooterSectionVisibleProperty, value); }
        public View HeaderSectionTemplate { get => (View)GetValue(HeaderSectionTemplateProperty); set => SetValue(HeaderSectionTemplateProperty, value); }
        public DataTemplate EventTemplate { get => (DataTemplate)GetValue(EventTemplateProperty); set => SetValue(EventTemplateProperty, value); }
        public DataTemplate EmptyTemplate { get => (DataTemplate)GetValue(EmptyTemplateProperty); set => SetValue(EmptyTemplateProperty, value); }

        /// <summary>The events section: one view per event of the selected day, or the empty view.</summary>
        public VerticalStackLayout EventsSection => _events;

        private static void Refresh(BindableObject bindable, object oldValue, object newValue) => ((Calendar)bindable).ShowSelectedDayEvents();

        private void ShowSelectedDayEvents()
        {
            _events.Clear();
            if (SelectedDate is DateTime date && Events != null && Events.TryGetValue(date.Date, out ICollection dayEvents) && dayEvents.Count > 0)
            {
                foreach (var item in dayEvents)
                {
                    var view = EventTemplate?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                    view.BindingContext = item;
                    _events.Add(view);
                }
            }
            else if (EmptyTemplate?.CreateContent() is View empty)
            {
                _events.Add(empty);
            }
        }
    }
}
