/*
 * Plain data holders: an image with id, url and size, and an address with city, zip and
 * coordinates. Their property names are lowercase.
 */
namespace Obsalin
{
    public class OlxUserImages
    {
        public long id { get; set; }
        public string url { get; set; }
        public int width { get; set; }
        public int height { get; set; }
    }

    public class OlxShowroomAddress
    {
        public string address { get; set; }
        public string city { get; set; }
        public string zip { get; set; }
        public double lat { get; set; }
        public double lon { get; set; }
    }
}
