/*
 * Starts the form and follows category changes: on load it resets paging, prepares the browser and
 * fills the data list, and on a new category it stores the choice in the session and navigates the
 * browser to that category's listing page.
 */
using Sunny.UI;
using System;

namespace Obsalin
{
    public partial class FrmBezaatComTunisia : FrmWithCallBack
    {
        private async void FrmBezaatComTunisia_Load(object sender, EventArgs e)
        {
            PageIndex = 1;
            // The browser is set up before InitDataAndBrowser, which comes next in the load
            // sequence.
            SetupBrowser();
            InitDataAndBrowser();
            await SetDataList(true);
        }

        private async void Category_SelectedIndexChanged(object sender, EventArgs e)
        {
            int step = 0;
            try
            {
                step = 1;
                // Shows the position as one-based, for example SelectedIndex 2 of 10 items gives
                // "(3/10)".
                LblCategory.Text = Module1.SERT("") + string.Format("({0}/{1})", ((UIComboBox)sender).SelectedIndex + 1, ((UIComboBox)sender).Items.Count);
                Session.Category = Category.Text;
                resultMsg.Text = Category.Text;
                // A new category always starts again from the first page.
                PageIndex = 1;
                step = 2;
                string categoryId = GetCategoryId(Session.Category);
                step = 3;
                string targetUrl = UrlUtama + Module1.SERT("ዋ", 832115428) + categoryId;
                step = 4;
                if (Browser != null)
                {
                    // Stops any page still loading before navigating to the new category.
                    Browser.WebView.Stop();
                    await Browser.NavigateAndWaitAsync(targetUrl, Browser.Cfg.TimeOut);
                }
            }
            catch (Exception ex)
            {
                // The step number tells how far the change got before the failure.
                AddLog(string.Format(Module1.SERT("", 876267199), step, ex.Message), Module1.SERT("虑虦虦虻虦", 1739884052), true);
            }
        }
    }
}
