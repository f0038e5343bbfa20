/*
 * Reads the results page shown in the embedded browser into lead targets. StartApi waits for the
 * listing elements and keeps each non-empty one, storing its outer HTML in LstStr at the same
 * index. It then pulls a store name and phone number from each element and adds a LeadTarget to
 * Session.Targets until TargetLimit is reached; AddResults later turns those targets into result
 * rows. A step counter records how far it got, so a failure can be logged with its stage. The
 * cache button clears the browser cache after confirmation and reloads the address it returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using AngleSharp.Dom;
using Sunny.UI;
using WebView2.DevTools.Dom;
using HtmlElement = WebView2.DevTools.Dom.HtmlElement;

namespace Obsalin
{
    public partial class FrmBezaatComTunisia : FrmWithCallBack
    {
        public async Task<List<HtmlElement>> StartApi()
        {
            // Each stage sets step first, so the catch block can report where it stopped; an
            // exception while reading a phone link, for example, is logged as "StartApi: 8
            // |message".
            var step = 0;
            var products = new List<HtmlElement>();

            try
            {
                step = 1;
                Session.LastProcess = "";
                // LstStr is cleared here and then filled in step with products, so LstStr[i]
                // always holds the HTML of products[i].
                LstStr.Clear();

                step = 2;
                var collection = await Driver.WaitElementsSafe("aze", true, Browser.Cfg.DefaultTimeout);
                for (int i = 0; i < collection.Length; i++)
                {
                    var item = collection[i];
                    var html = await item.GetOuterHtmlAsync();

                    // Elements with empty outer HTML are left out of both lists, which keeps the
                    // two indexes aligned.
                    if (!string.IsNullOrEmpty(html))
                    {
                        LstStr.Add(html);
                        products.Add(item);
                    }
                }

                step = 3;
                // No listings ends the run early with a log entry and an empty list.
                if (products.Count == 0)
                {
                    AddLog(Sunny.UI.BaseConfig<TranslationTexts>.Current.NoResultStop, "", true);
                    return products;
                }

                step = 4;
                var index = 0;

                foreach (var item in products)
                {
                    step = 5;
                    // Stops reading further listings once enough targets are collected, for
                    // example with TargetLimit 50 and 50 targets already present.
                    if (Session.Targets.Count >= Session.TargetLimit)
                    {
                        break;
                    }

                    step = 6;
                    var name = "";
                    var phone = "";
                    var html = LstStr[index];
                    var document = Parser.ParseDocument(html);
                    index = index + 1;

                    step = 7;
                    var divs = document.GetElementsByTagName("div");
                    // The parsed copy only decides whether the listing has any div; the name and
                    // phone are read from the live element through XPath.
                    if (divs.Length > 0)
                    {
                        step = 8;
                        var storeTitles = await item.XPathAsync(".//div[@class='store-title']");
                        if (storeTitles != null && storeTitles.Length > 0)
                        {
                            name = await storeTitles[0].GetAttributeAsync("title");
                        }

                        var phoneLinks = await item.XPathAsync(".//a[contains(@href,'tel:')]");
                        if (phoneLinks != null && phoneLinks.Length > 0)
                        {
                            // Only the first tel: link is used, with its "tel:" prefix removed to
                            // leave the number.
                            phone = (await phoneLinks[0].GetAttributeAsync("href")).Replace("tel:", "");
                        }
                    }

                    step = 10;
                    // Listings without a phone never become targets.
                    if (!string.IsNullOrEmpty(phone))
                    {
                        var extId = name.SplitLast("-");
                        // A target whose ExtId is already in Session.Targets is not added twice.
                        if (Session.Targets.Where(x => x.ExtId == extId).Count() == 0)
                        {
                            Session.Targets.Add(new LeadTarget(extId, phone, name,
                                ToolCode, Session.SearchKeyword));
                        }
                    }
                }

                Session.LastUpdate = DateTime.UtcNow;
            }
            catch (Exception ex)
            {
                // Errors are logged rather than thrown, and the products gathered so far are still
                // returned.
                AddLog(string.Format("StartApi: {0} |{1}", step, ex.Message), "", true);
            }


            return products;
        }

        private async void btnClearCache_Click(object sender, EventArgs e)
        {
            // Nothing is cleared unless the user confirms the dialog.
            if (!ShowAskDialog("", "\u2D9Dⶮⶹⷼ\u2DAFⶩⶮⶹⷼⶸⶹⶰⶹⶨⶹⷼⶾⶮⶳⶫ\u2DAFⶹⶮⷼ\u2DBFⶽ\u2DBFⶴⶹⷣ", UIStyle.Orange, false))
            {
                return;
            }

            var url = await WebView2Helper.ClearCache(Browser.WebView);
            // ClearCache returns an address to reload; on an empty result no message is shown and
            // the page is not reloaded.
            if (!string.IsNullOrEmpty(url))
            {
                UIMessageTip.ShowOk(Sunny.UI.BaseConfig<TranslationTexts>.Current.Successfully, -1, null, null, false);
                await Browser.NavigateToAsync(url);
            }
        }
    }
}
