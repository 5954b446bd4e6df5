namespace MiroLia.Controls;

/// <summary>
/// Encabezado de los calendarios (HeaderSectionTemplate de Calendar).
/// </summary>
public partial class CalendarHeader : ContentView
{
    public CalendarHeader()
    {
        InitializeComponent();
    }
}
