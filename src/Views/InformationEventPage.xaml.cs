/*
 * Shows one institutional calendar entry: the constructor sets the localized label, then fills the
 * page from the entry, showing either an event image or the hour range with description.
 */
namespace MiroLia.Views;
public partial class InformationEventPage : ContentPage
{
	public InformationEventPage(ApiAccess.InstitutionalCalendarModel calendarFiltered)
	{
		InitializeComponent();
        InitializeLabel();
        SetData(calendarFiltered);
    }

    private void SetData(ApiAccess.InstitutionalCalendarModel calendarFiltered)
    {
        var cultureInfo = DependencyService.Get<Interfaces.ILocalize>().GetCurrentCultureInfo();
        // The day-month-year pattern is the default; any culture name containing "en" overwrites
        // it with the long date pattern.
        lblDate.Text = calendarFiltered.Date.ToString("dd 'de' MMMM, yyyy");
        if (cultureInfo.Name.Contains("en"))
            lblDate.Text = calendarFiltered.Date.ToString("D");
        // An image hides the details panel, and the early return skips the hour and description.
        if (!String.IsNullOrEmpty(calendarFiltered.EventImage))
        {
            imgEventImage.Source = Services.GeneralSetting.urlFtp + "EventsImages/" + calendarFiltered.EventImage;
            stkDetails.IsVisible = false;
            stkEventImage.IsVisible = true;
            return;
        }
        var HourText = calendarFiltered.StartTime + " - " + calendarFiltered.EndTime;
        // A start and end both of "12:00" is shown as an all-day event.
        if (calendarFiltered.StartTime == "12:00" && calendarFiltered.EndTime == "12:00")
            HourText = "Todo el día";

        lblHour.Text = HourText;
        lblDescription.Text = calendarFiltered.Description;
        stkEventImage.IsVisible = false;
        stkDetails.IsVisible = true;
    }

    private void InitializeLabel()
    {
        lblDetails.Text = MiroLia.Resources.Strings.AppResources.Detailslbl;
    }
}
