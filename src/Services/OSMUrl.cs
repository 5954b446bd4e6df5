/*
 * Holds base addresses for directions links: an OpenStreetMap walking route and Google Maps
 * directions.
 */
namespace MiroLia.Services
{
    public class OSMUrl
    {
        public OSMUrl()
        {
        }

        public static string Url = "https://www.openstreetmap.org/directions?engine=fossgis_osrm_foot&route=";
        public static string Url2 = "https://www.google.com/maps/dir/";
    }
}
