/*
 * Carries one item's identifier, name, banner image, image, message, link and show flag. Each
 * value is given to the constructor and can still be set afterwards.
 */
namespace MiroLia.Models;

public class Slide
{
    public Slide(int newId, string newName, string bannerImage, string newImage, string message, string url, bool show)
    {
        NewId = newId;
        NewName = newName;
        BannerImage = bannerImage;
        NewImage = newImage;
        Message = message;
        Url = url;
        Show = show;
    }

    /// <summary>
    /// Stored exactly as given; nothing here checks that the id is unique or positive.
    /// </summary>
    public int NewId { get; set; }
    public string NewName { get; set; }
    public string BannerImage { get; set; }
    public string NewImage { get; set; }
    public string Message { get; set; }
    public string Url { get; set; }
    public bool Show { get; set; }
}
