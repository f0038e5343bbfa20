/*
 * Gets the page ready and starts a run. InitDataAndBrowser loads the list data, waits for Browser
 * to exist and then starts it. SaveSetting, run when the user starts, copies the form's choices
 * into Session, locks the inputs, resets the counters, saves the session and opens the driver.
 * Both methods are async void, so no caller can await them. Each catches its own exceptions and
 * logs, through AddLog, the step it had reached. SaveSetting relies on Browser having been set by
 * then: if it is null, InitDriver fails in step 6.
 */
using Microsoft.CSharp.RuntimeBinder;
using Obsalin.Shared;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Obsalin
{
    public partial class FrmBezaatComTunisia : FrmWithCallBack
    {
        /// <summary>
        /// Dynamic call site, built on first use in SaveSetting and then reused. It calls on
        /// FrmMenu the member named by a Module1.SERT string, passing Account and a string, and
        /// discards the result.
        /// </summary>
        private static CallSite<Action<CallSite, object, Account, string>> menuCallSite;

        public async void InitDataAndBrowser()
        {
            // step is raised before each stage, so the catch can report how far the method got.
            int step = 0;
            try
            {
                step = 1;
                await SetDataList(false);

                step = 2;
                int maxWait = 10000;
                // Checks every 100 ms, at most maxWait / 100 = 100 times (about 10 seconds), for
                // Browser to be set elsewhere. If it is still null after that, the loop just ends
                // and the InitBrowser call in step 3 throws into the catch.
                for (int waited = 0; waited < maxWait / 100; waited++)
                {
                    if (Browser != null)
                    {
                        break;
                    }
                    await Task.Delay(100);
                }

                step = 3;
                await Browser.InitBrowser();
            }
            catch (Exception ex)
            {
                // The error is logged with its step, for example "InitDataAndBrowser(3): …" when
                // Browser never appeared, and is not rethrown.
                AddLog(string.Format("InitDataAndBrowser({0}): {1}", step, ex.Message), global::Module1.SERT("魫魌魄魍", 1654299426), true);
            }
        }

        public async void SaveSetting()
        {
            int step = 0;
            try
            {
                step = 1;
                // With nothing in SaveSetting's SaveToList.Text the method warns and returns
                // before BtnProses is disabled, so the button stays usable.
                if (string.IsNullOrEmpty(SaveToList.Text))
                {
                    ShowWarningDialog(Sunny.UI.BaseConfig<TranslationTexts>.Current.SelectListBeforeStart, false);
                    return;
                }

                step = 2;
                // Disabled before any work, so a second click cannot start a second run during
                // setup; only the catch turns it back on.
                BtnProses.Enabled = false;

                step = 3;
                Session.Category = Category.Text;
                // Convert.ToInt32 throws on text that is not a whole number, including an empty
                // string, and that lands in the catch as step 3.
                Session.TargetLimit = Convert.ToInt32(LimitResults.Text);
                Session.IsDebug = IsDebug.Checked;
                Session.IsLoadImage = IsLoadImages.Checked;

                step = 4;
                // LastProcess marks the stage the session is in; ApplyInitialUiState reads it when
                // the page is opened again.
                Session.LastProcess = global::Module1.SERT("ᵯᵈᵝᵎᵈᵯᵟᵎᵝᵌᵙ", 838081852);
                AddLog(Sunny.UI.BaseConfig<TranslationTexts>.Current.Starting, global::Module1.SERT("\uE5FD\uE5DA\uE5D2\uE5DB", 1749083572), true);

                // Built only once, under the null check. The argument flags bind FrmMenu by its
                // run-time type, while Account and the constant string keep their compile-time
                // types.
                if (menuCallSite == null)
                {
                    menuCallSite = CallSite<Action<CallSite, object, Account, string>>.Create(
                        Binder.InvokeMember(
                            CSharpBinderFlags.ResultDiscarded,
                            global::Module1.SERT("မုှဇုဤဿသဥဥဦှဣ်", 2110459978),
                            null,
                            typeof(FrmBezaatComTunisia),
                            new[]
                            {
                                CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null),
                                CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.UseCompileTimeType, null),
                                CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.UseCompileTimeType | CSharpArgumentInfoFlags.Constant, null)
                            }));
                }
                menuCallSite.Target(menuCallSite, FrmMenu, Account, global::Module1.SERT("窽", 1936095885));

                // Results, logs and targets of an earlier run are dropped before the session is
                // filled again.
                Log.ClearData();
                Result.ClearData();
                Session.Targets.Clear();
                // LimitResults is overwritten with a fixed value when it holds one particular
                // string, before TargetLimit is read again below.
                if (LimitResults.Text == global::Module1.SERT("\uDEC4", 1212014324))
                {
                    LimitResults.Text = global::Module1.SERT("怟怞", 884760622);
                }

                Session.SearchKeyword = "";
                // Category and TargetLimit are set a second time after the LimitResults check, so
                // TargetLimit reflects any replacement made just above.
                Session.Category = Category.Text;
                Session.TargetLimit = Convert.ToInt32(LimitResults.Text);
                // Both lists walk the same ticked nodes, at any depth, in the same order, so
                // ListIds (names) and ListIdsStr (texts) match up by index.
                Session.ListIds = SaveToList.Nodes.Descendants().Where(n => n.Checked).Select(n => n.Name).ToList();
                Session.ListIdsStr = SaveToList.Nodes.Descendants().Where(n => n.Checked).Select(n => n.Text).ToList();
                Session.IsDebug = IsDebug.Checked;

                Category.Enabled = false;
                LimitResults.Enabled = false;
                SaveToList.Enabled = false;
                BtnAddList.Enabled = false;
                BtnRefreshList.Enabled = false;
                BtnOtherOptions.Enabled = false;
                BtnActions.Enabled = false;
                Progres.Visible = false;
                BtnExportToExcel.Visible = Result.Datas.Count > 0;
                // Page and scroll counters restart at 1, and the insert, update and ignore counts
                // restart at 0, for every new run.
                Session.Page = 1;
                Session.ScrollKe = 1;
                Session.IsProcessing = true;
                Session.IsStopScroll = false;

                BtnProses.Text = Sunny.UI.BaseConfig<TranslationTexts>.Current.Stop;
                Session.JmlInsert = 0;
                Session.JmlUpdate = 0;
                Session.JmlIgnored = 0;

                step = 5;
                // The save timers run only while processing; ApplyStoppedUiState turns them off
                // again.
                timerSaveSetting.Enabled = true;
                timerSaveToDb.Enabled = true;
                Session.LastUpdate = DateTime.UtcNow;
                // The session, now marked as processing, is saved before the driver starts, so the
                // stored state shows a run even if InitDriver then fails.
                SaveSession(false);

                step = 6;
                await Browser.InitDriver("");
            }
            catch (Exception ex)
            {
                // Only BtnProses is turned back on here; every other control keeps whatever state
                // it had reached when the exception was thrown.
                AddLog(string.Format("SaveSetting({0}): {1}", step, ex.Message), global::Module1.SERT("⡺⡍⡍⡐⡍", 495921215), true);
                BtnProses.Enabled = true;
            }
        }
    }
}
