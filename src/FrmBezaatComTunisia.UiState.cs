/*
 * Sets the page's controls and Session flags for each state of the page: on opening, during a run
 * and after stopping. It also passes the configured URL filters to the browser.
 * ApplyInitialUiState resumes an unfinished session by locking the inputs, starting the save
 * timers and calling GetDetail. ApplyStoppedUiState reverses those locks, stops the timers and
 * saves the session. The two methods write the same controls with opposite values, so they have to
 * be kept in step with each other and with SaveSetting.
 */
using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using Mapster;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.DevToolsProtocolExtension;
using Microsoft.Web.WebView2.WinForms;
using Newtonsoft.Json.Linq;
using Obsalin.Hanlder;
using Sunny.UI;
using System;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using System.Windows.Forms;

namespace Obsalin
{
    public partial class FrmBezaatComTunisia : FrmWithCallBack
    {
        private void ApplyInitialUiState()
        {
            BtnContinue.Visible = false;
            // A session is resumed only when LastProcess equals this stage value. Any other value
            // leaves the controls as designed, apart from hiding BtnContinue.
            if (Session.LastProcess == Module1.SERT("oolo", 128063387))
            {
                Category.Enabled = false;
                LimitResults.Enabled = false;
                SaveToList.Enabled = false;
                BtnOtherOptions.Enabled = false;
                BtnActions.Enabled = false;
                Progres.Visible = true;
                BtnExportToExcel.Visible = false;
                Session.IsProcessing = true;
                // IsStopScroll is true here, whereas SaveSetting sets it false; a resumed session
                // goes straight to GetDetail instead of scrolling.
                Session.IsStopScroll = true;
                BtnProses.Text = BaseConfig<TranslationTexts>.Current.Stop;
                BtnProses.Enabled = true;
                timerSaveSetting.Enabled = true;
                timerSaveToDb.Enabled = true;
                GetDetail();
            }
        }
        private void HideWaitingIndicator()
        {
            TimerWaiting.Stop();
            Waiting.Visible = false;
        }
        private void ApplyFilterUrls()
        {
            if (!string.IsNullOrEmpty(Session.Config.FilterUrls))
            {
                // FilterUrls holds several URLs in one string, split on a Module1.SERT separator
                // with empty parts kept. A null or empty setting adds no filter at all.
                var filterUrls = Session.Config.FilterUrls.Split(Module1.SERT("佭", 520965905), StringSplitOptions.None);
                Browser.InitFilterUrl(filterUrls, CoreWebView2WebResourceContext.All);
            }
        }
        private void ApplyStoppedUiState()
        {
            Session.IsStopScroll = true;
            Session.IsProcessing = false;
            Category.Enabled = true;
            LimitResults.Enabled = true;
            SaveToList.Enabled = true;
            BtnAddList.Enabled = true;
            BtnRefreshList.Enabled = true;
            BtnOtherOptions.Enabled = true;
            BtnActions.Enabled = true;
            BtnProses.Text = BaseConfig<TranslationTexts>.Current.Start;
            BtnProses.Enabled = true;
            Progres.Visible = false;
            // The export button is shown only if the run left data in Result.
            BtnExportToExcel.Visible = Result.Datas.Count > 0;
            timerSaveSetting.Enabled = false;
            timerSaveToDb.Enabled = false;
            // LastUpdate is stamped in UTC, as in SaveSetting, before the session is saved.
            Session.LastUpdate = DateTime.UtcNow;
            SaveSession(false);
        }
        private void AdvanceProgress()
        {
            Progres.Value += 1;
        }
    }
}
