/*
 * Holds one bookable program entry: a display name, an image file name and a booking link.
 */
namespace MiroLia.Appointment.Models;

public class EAppointment
{
    public string Career_Name { get; set; }
    public string Image { get; set; }
    public string Url { get; set; }
}
