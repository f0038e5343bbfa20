using System.Linq;
using Xunit;

namespace Obsalin.Tests
{
    // The list and detail flow of FrmBezaatComTunisia.Browsing.cs, each from its start on a sample page; the hidden
    // selectors and SQL lead where they lead.
    public class DetailTests
    {
        const string Detail = "<html><body><pre>\nModel: Peugeot, 208, Active\nYear: 2019\nGearbox: Manual\nFullName: Garage Ben Arous\nPhone: +216 22 333 444\n</pre></body></html>";

        // GetList's hidden selector finds no listing and the hidden next-page button is not there: the run stops.
        [Fact]
        public void ScrollAndNextPageStopsWhereThereIsNoNextPage()
        {
            var page = Ui.OpenPage(Detail);
            Ui.Run(() =>
            {
                page.Get<AppSession>("Session").IsProcessing = true;
                page.ScrollAndNextPage();
            });
            Assert.False(page.Get<AppSession>("Session").IsProcessing);
            Assert.Contains("鴼鴽鵽鵡鴳䳀", Ui.Logs(page));
            Ui.Close(page);
        }

        // The detail text read through the Gemini stand-in is saved once, then the flow goes on to the next page.
        [Fact]
        public void GetDetailSavesTheReadDetailAndGoesOnToTheNextPage()
        {
            var page = Ui.OpenPage(Detail);
            var url = page.UrlUtama + "ﶤ﵎ﴣﳭﴤﯩﳥ﷌ﵧﳦﳣ﵌ﴆ";
            Ui.Run(() =>
            {
                page.Get<AppSession>("Session").IsProcessing = true;
                page.GetType().GetField("Url", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(page, url);
                page.GetDetail();
            });
            var row = Ui.Rows("DetailItems").Single();
            Assert.Equal(url, row["DetailUrl"]);
            Assert.Equal(new object[] { "Peugeot", "208", "Active", "2019", "Manual" }, new[] { row["Make"], row["Version"], row["Trim"], row["Year"], row["Gearbox"] });
            Assert.Equal(new object[] { "Garage Ben Arous", "+216 22 333 444" }, new[] { row["FullName"], row["Phones"] });
            Assert.Contains(url, Ui.Logs(page));
            Assert.Contains("鴼鴽鵽鵡鴳䳀", Ui.Logs(page));
            Ui.Close(page);
        }
    }
}
