/*
 * Plain row data for a list: a numeric id, row text, image name and detail text.
 */
namespace MiroLia.Models
{
    public class ListViewClass
    {
        public int RowId { get; set; }

        public string RowText { get; set; }
        public string ImageName { get; set; }
        public string RowDetail { get; set; }
    }
}
