/*
 * Drives each job of the page end to end through `Ui`, with the sample listing HTML loaded in
 * place of the live site. The page's private controls, fields and handlers are reached by name
 * through `Get` and `Call`. Database state is checked through `DbHelper` and export files through
 * EPPlus. Every test opens its own page and closes it at the end, after waiting with `Ui.WaitFor`
 * for any run it started to finish.
 */
using OfficeOpenXml;
using Sunny.UI;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace Obsalin.Tests
{
    // The page's jobs, each through the page as the example host builds it, on a sample page of the test's own.
    public class JobTests
    {
        /// <summary>
        /// The sample has six listings whose ids follow the last dash of their titles. One id
        /// (2001) repeats, one listing (2004) has no `tel:` link, and one (2006) reuses an earlier
        /// phone. The `next.html` link is the target of the Continue test, and the
        /// `conversation-members` profile link is what Add List stores.
        /// </summary>
        const string Listings = @"<html><body>
<a href='next.html'>씓앨씍씛씍씀쌊앮앮씏애씆씍씛</a>
<aze><div class='store-title' title='Auto Sfax-2001'>Auto Sfax</div><a href='tel:+21620111222'>+216 20 111 222</a></aze>
<aze><div class='store-title' title='Garage-2002'>Garage</div><a href='tel:+21622333444'>+216 22 333 444</a></aze>
<aze><div class='store-title' title='Auto Sfax again-2001'>Auto Sfax again</div><a href='tel:+21620999999'>+216 20 999 999</a></aze>
<aze><div class='store-title' title='No phone-2004'>No phone</div></aze>
<aze><div class='store-title' title='Sousse Motors-2003'>Sousse Motors</div><a href='tel:+21698555666'>+216 98 555 666</a></aze>
<aze><div class='store-title' title='Sfax Center-2006'>Sfax Center</div><a href='tel:+21620111222'>+216 20 111 222</a></aze>
<div id='conversation-members'><span class='ancestor-name'><a href='profile/garage-ben-arous'>Garage</a></span></div>
</body></html>";

        /// <summary>
        /// The translated texts the page writes into its log and labels, so assertions compare
        /// against these rather than fixed strings.
        /// </summary>
        static TranslationTexts Texts => BaseConfig<TranslationTexts>.Current;

        /// <summary>
        /// These helpers read the page's named members through `Get`, so each test reads the page's
        /// own instances rather than copies.
        /// </summary>
        static AppSession Session(FrmBezaatComTunisia page) => page.Get<AppSession>("Session");

        static AxBrowser Browser(FrmBezaatComTunisia page) => page.Get<AxBrowser>("Browser");

        static T Control<T>(FrmBezaatComTunisia page, string name) => page.Get<T>(name);

        /// <summary>
        /// Calls the named event handler directly, with the page as sender and `EventArgs.Empty`,
        /// inside `Ui.Run`.
        /// </summary>
        static void Click(FrmBezaatComTunisia page, string handler) => Ui.Run(() => page.Call(handler, page, EventArgs.Empty));

        static void SetText(FrmBezaatComTunisia page, string box, string text) => Ui.Run(() => { Control<UITextBox>(page, box).Text = text; });

        /// <summary>
        /// The number of rows currently in the named table, read through `Ui.Rows`.
        /// </summary>
        static int Count(string table) => Ui.Rows(table).Count;

        static void CheckAList(FrmBezaatComTunisia page) => Ui.Run(() =>
        {
            // Replaces the list tree with one checked node whose `Value` is "7". The `ListIds` and
            // `ListId` assertions in later tests expect this value.
            Control<UIComboTreeView>(page, "SaveToList").ListNodes = [new UIComboTreeView.Node { Text = "My list", Value = "7", Checked = true, Children = [] }];
        });

        [Fact]
        public void StartUpGivesSessionTabsAndBrowserOnTheCategoryPage()
        {
            var page = Ui.OpenPage(Listings);
            Ui.Run(() =>
            {
                // On open, the session takes the page's tool code, the log and result views sit in
                // their tabs, and the browser is docked in `Panel1` at a source starting with
                // `UrlUtama`. The start button is enabled and the ready text is logged.
                Assert.Equal(page.ToolCode, Session(page).Code);
                Assert.Contains(page.Get<AxLog>("Log"), Control<TabPage>(page, "TabLogs").Controls.Cast<Control>());
                Assert.Contains(page.Get<AxScrape>("Result"), Control<TabPage>(page, "TabResult").Controls.Cast<Control>());
                Assert.StartsWith(page.UrlUtama, Browser(page).WebView.Source.ToString());
                Assert.Same(Control<UISplitContainer>(page, "MainContainer").Panel1, Browser(page).WebView.Parent);
                Assert.True(Control<UIButton>(page, "BtnProses").Enabled);
                Assert.Contains(Texts.ReadyToStart, Ui.Logs(page));
            });
            Ui.Close(page);
        }

        [Fact]
        public void ChoosingACategoryShowsItAndBrowsesToIt()
        {
            var page = Ui.OpenPage(Listings);
            var combo = Control<UIComboBox>(page, "Category");
            // Index 1 is the second item, so the one-based label reads "(2/N)" with N the item
            // count. The result message and the session take the combo's text.
            Ui.Run(() => { combo.SelectedIndex = 1; });
            var text = Ui.Run(() => combo.Text);
            Assert.Equal("(2/" + combo.Items.Count + ")", Ui.Run(() => Control<UILabel>(page, "LblCategory").Text));
            Assert.Equal(text, Ui.Run(() => Control<UILabel>(page, "resultMsg").Text));
            Assert.Equal(text, Session(page).Category);
            // The test passes only once the browser source equals `UrlUtama` with that suffix,
            // compared in `Uri`-normalised form.
            Ui.WaitFor(() => Browser(page).WebView.Source.ToString() == new Uri(page.UrlUtama + "ዋ").ToString());
            Ui.Close(page);
        }

        [Fact]
        public void LimitDebugAndImagesSetTheSessionAndBrowser()
        {
            var page = Ui.OpenPage(Listings);
            // A whole number sets `TargetLimit`. The empty and "1.5" entries that follow leave the
            // previous 2 in place, so non-integer input is ignored, not reset.
            SetText(page, "LimitResults", "2");
            Assert.Equal(2, Session(page).TargetLimit);
            SetText(page, "LimitResults", "");
            Assert.Equal(2, Session(page).TargetLimit);
            SetText(page, "LimitResults", "1.5");
            Assert.Equal(2, Session(page).TargetLimit);
            Ui.Run(() => { Control<UICheckBox>(page, "IsDebug").Checked = true; Control<UICheckBox>(page, "IsLoadImages").Checked = true; });
            Assert.True(Session(page).IsDebug && Browser(page).Cfg.IsDebug && Browser(page).Cfg.IsAllowImages);

            SetText(page, "LimitResults", "2");
            // Enter in the limit box starts a run as the start button does. With the limit at 2,
            // the result grid stops at two leads.
            Ui.Run(() => page.Call("LimitResults_KeyDown", page, new KeyEventArgs(Keys.Enter)));
            Ui.WaitFor(() => page.Get<AxScrape>("Result").Datas.Count == 2 && !Session(page).IsProcessing);
            Ui.Close(page);
        }

        [Fact]
        public void StartCollectsEachListingWithAPhoneOnceUpToTheLimitAndSavesTheSession()
        {
            var page = Ui.OpenPage(Listings);
            // Worked trace with limit 3: 2001 and 2002 are kept, the repeated 2001 is skipped,
            // 2004 has no phone and is skipped, and 2003 fills the third place, so 2006 is never
            // reached.
            SetText(page, "LimitResults", "3");
            Ui.Run(() => Control<UIButton>(page, "BtnProses").PerformClick());
            Ui.WaitFor(() => !Session(page).IsProcessing && Ui.Logs(page).Contains(Texts.ResultFinish));

            var leads = page.Get<AxScrape>("Result").Datas;
            Assert.Equal(new[] { "2001", "2002", "2003" }, leads.Select(x => x.Id));
            Assert.Equal(new[] { "Auto Sfax-2001", "+21620111222" }, new[] { leads[0].Name, leads[0].Phone });
            // After the run the button text returns to Start and export becomes visible. The saved
            // session for account 1001 records three results, includes the third title, and is
            // marked completed.
            Assert.Equal(Texts.Start, Ui.Run(() => Control<UIButton>(page, "BtnProses").Text));
            Assert.True(Ui.Run(() => Control<UIButton>(page, "BtnExportToExcel").Visible));
            var saved = DbHelper.LastSession(page.ToolCode, "1001");
            Assert.Equal(3, saved.CountResult);
            Assert.Contains("Sousse Motors-2003", saved.ResultJSON);
            Assert.True(saved.IsCompleted);
            Ui.Close(page);
        }

        [Fact]
        public void StopEndsARunAndTheSaveTimerMergesItsResults()
        {
            var page = Ui.OpenPage(Listings);
            SetText(page, "LimitResults", "50");
            Ui.Run(() => Control<UIButton>(page, "BtnProses").PerformClick());
            // A second `PerformClick` on the same button acts as stop. The test first waits for
            // three rows in that table, then checks the save timer is running.
            Ui.WaitFor(() => Count("朞暣暡晵晴暶晢暣") == 3);
            Assert.True(page.Get<System.Timers.Timer>("timerSaveSetting").Enabled);
            Ui.Run(() => Control<UIButton>(page, "BtnProses").PerformClick());
            // The run ends, and saves its session, once its loop has seen the stop: only then is the page closed.
            Ui.WaitFor(() => !Session(page).IsProcessing && Ui.Logs(page).Contains(Texts.StopByUser) && Ui.Logs(page).Contains(Texts.ResultFinish));
            Ui.Close(page);
        }

        [Fact]
        public void APageWithNoListingEndsTheRun()
        {
            // With no listing markup, the run logs the no-result text, stops processing and leaves
            // the result grid empty.
            var page = Ui.OpenPage("<html><body><p>nothing here</p></body></html>");
            Ui.Run(() => Control<UIButton>(page, "BtnProses").PerformClick());
            Ui.WaitFor(() => !Session(page).IsProcessing && Ui.Logs(page).Contains(Texts.NoResultStop));
            Assert.Empty(page.Get<AxScrape>("Result").Datas);
            Ui.Close(page);
        }

        [Fact]
        public void SaveSettingWarnsWithoutAListAndOtherwiseLocksAndStartsTheDriver()
        {
            var page = Ui.OpenPage(Listings);
            Ui.Run(() => { Application.OpenForms.OfType<Form>().ToList(); });
            var warned = false;
            // `SaveSetting` is posted with `BeginInvoke` so this call returns before its message
            // dialog opens. The test then waits for the dialog, reads `LblMessage` and closes it
            // with OK.
            Ui.Run(() => page.BeginInvoke(new Action(page.SaveSetting)));
            Ui.WaitFor(() => Ui.Dialog() != null);
            Ui.Run(() =>
            {
                warned = Ui.Dialog().Controls.Find("LblMessage", true)[0].Text == Texts.SelectListBeforeStart;
                ((Button)Ui.Dialog().Controls.Find("BtnOK", true)[0]).PerformClick();
            });
            Assert.True(warned);
            // With no list checked, the warning is shown and no run starts.
            Assert.False(Session(page).IsProcessing);

            CheckAList(page);
            // A checked list with an empty limit logs "SaveSetting(3)" and still starts nothing,
            // leaving the start button enabled.
            SetText(page, "LimitResults", "");
            Ui.Run(page.SaveSetting);
            Assert.Contains("SaveSetting(3)", Ui.Logs(page));
            Assert.False(Session(page).IsProcessing);
            Assert.True(Ui.Run(() => Control<UIButton>(page, "BtnProses").Enabled));

            // With a valid limit, a driver is created and processing begins. `ListIds` holds the
            // checked node's value, the category combo is locked, and the title shows account
            // 1001.
            SetText(page, "LimitResults", "4");
            Ui.Run(page.SaveSetting);
            Ui.WaitFor(() => page.Get<object>("Driver") != null);
            Assert.True(Session(page).IsProcessing);
            Assert.Equal(new[] { "7" }, Session(page).ListIds);
            Assert.False(Ui.Run(() => Control<UIComboBox>(page, "Category").Enabled));
            Assert.Contains("1001", Ui.Run(() => page.Text));
            Ui.Close(page);
        }

        [Fact]
        public void ListsComeFromTheDatabaseAndAddListAddsTheLinkedMember()
        {
            var page = Ui.OpenPage(Listings);
            // The log names SQLite once the page has opened, and Add List writes the checked list
            // (ListId 7) with the profile link from the sample's `conversation-members` block as
            // its username.
            Assert.Contains("SQLite", Ui.Logs(page));
            CheckAList(page);
            Click(page, "BtnAddList_Click");
            Ui.WaitFor(() => DbHelper.Search(new DbQuery("SELECT * FROM Lists WHERE ListId = @id", new DbParam("id", 7))).Count == 1);
            Assert.EndsWith("profile/garage-ben-arous", DbHelper.Search(new DbQuery("SELECT * FROM Lists")).Single().Username);
            Ui.Close(page);
        }

        [Fact]
        public void ExportWritesTheResultRowsToAnExcelFile()
        {
            var page = Ui.OpenPage(Listings);
            // One lead is set directly, then export is clicked three times. The assertion of three
            // files means each click writes a new file instead of overwriting one.
            Ui.Run(() => { page.Get<AxScrape>("Result").Datas = [new Lead { Id = "2001", Name = "Auto Sfax-2001", Phone = "+216 20 111 222", DateCreated = new DateTime(2026, 12, 14, 9, 30, 0) }]; });
            for (var i = 0; i < 3; i++)
                Click(page, "BtnExportToExcel_Click");
            var files = Directory.GetFiles(Path.Combine(App.PathRoot, "Exports"), "*.xlsx");
            Assert.Equal(3, files.Length);
            using (var package = new ExcelPackage(new FileInfo(files[0])))
            {
                // Row 1 holds headers and row 2 the lead. Name is column 3 and Phone column 4, and
                // `DateCreated` in column 9 is written as "yyyy-MM-dd HH:mm:ss".
                var sheet = package.Workbook.Worksheets[1];
                Assert.Equal("Name", sheet.Cells[1, 3].Text);
                Assert.Equal("Auto Sfax-2001", sheet.Cells[2, 3].Text);
                Assert.Equal("+216 20 111 222", sheet.Cells[2, 4].Text);
                Assert.Equal("2026-12-14 09:30:00", sheet.Cells[2, 9].Text);
            }
            Ui.Close(page);
        }

        [Fact]
        public void ClearCacheClearsThisToolAndAccountsResultsAndTheBrowserCache()
        {
            var page = Ui.OpenPage(Listings);
            // `SaveToMyObsaLin` stores both leads, so that table counts 2 before the clear.
            Ui.Run(() => { page.Get<AxScrape>("Result").Datas = [new Lead { Id = "2001", Phone = "1" }, new Lead { Id = "2002", Phone = "2" }]; });
            Ui.Run(page.SaveToMyObsaLin);
            Assert.Equal(2, Count("朞暣暡晵晴暶晢暣"));
            var cache = Path.Combine(Browser(page).Cfg.SessionFolder, "Cache");
            Assert.True(Directory.Exists(cache));
            Ui.Run(() => Control<ToolStripMenuItem>(page, "MnClearCache").PerformClick());
            // Clearing writes two log lines starting with the `ClearData` text. After them the
            // table is back to 0 and the browser's `Cache` folder is gone.
            Ui.WaitFor(() => Ui.Logs(page).Split('\n').Count(x => x.StartsWith(Texts.ClearData)) == 2);
            Assert.Equal(0, Count("朞暣暡晵晴暶晢暣"));
            Assert.False(Directory.Exists(cache));
            Ui.Close(page);
        }

        [Fact]
        public void OtherOptionsEditsTheSettingsAndANewFilterRebuildsTheBrowser()
        {
            var page = Ui.OpenPage(Listings);
            var before = Browser(page);
            // The settings dialog is opened through `BeginInvoke` for the same reason as the
            // `SaveSetting` warning. Setting `FilterUrls` and pressing OK replaces the browser
            // instance, which the test detects by reference.
            Ui.Run(() => page.BeginInvoke(new Action(() => Control<UIButton>(page, "BtnOtherOptions").PerformClick())));
            Ui.WaitFor(() => Ui.Dialog() is FrmBezaatComTunisiaSetting);
            Ui.Run(() =>
            {
                var dialog = Ui.Dialog();
                ((AppSettings)((PropertyGrid)dialog.Controls.Find("Grid", true)[0]).SelectedObject).FilterUrls = "next.html";
                ((Button)dialog.Controls.Find("BtnOK", true)[0]).PerformClick();
            });
            Ui.WaitFor(() => Browser(page) != before);
            Assert.Equal("next.html", Session(page).Config.FilterUrls);
            // With `next.html` now filtered, Continue must not leave the browser on that page.
            Click(page, "BtnContinue_Click");
            Assert.DoesNotContain("next.html", Browser(page).WebView.Source.ToString());
            Ui.Close(page);
        }

        [Fact]
        public async Task AnUnfinishedSessionAsksAndOkResumesItWhileCancelStartsAfresh()
        {
            // The third session's rows were too many to keep: it is saved with the page's marker text in their place.
            const string rows = "[{\"Id\":\"9\",\"Phone\":\"+216 1\"}]";
            // Three cases run, each as (answer, stored rows): OK with real rows, Cancel with the
            // same rows, and OK with the marker text that stands in for rows too many to keep.
            foreach (var (ok, json) in new[] { (true, rows), (false, rows), (true, Module1.SERT("曊曙曚而曝曙曎曒曘曝曗曊曙曚")) })
            {
                // The answering task starts before the page opens, since the resume question
                // appears while the page is still opening.
                var answer = Task.Run(() =>
                {
                    Ui.WaitFor(() => Ui.Dialog() != null);
                    Ui.Run(() => ((Button)Ui.Dialog().Controls.Find(ok ? "BtnOK" : "BtnCancel", true)[0]).PerformClick());
                });
                var page = Ui.OpenPage(Listings, root =>
                {
                    // Before the page loads, this saves a session for account 1001 carrying the
                    // case's rows and one earlier log line.
                    var session = new AppSessionDb { Code = "", AccountId = "1001", ResultJSON = json, Logs = [new Log { Message = "earlier line" }] };
                    DbHelper.Save(RepositorySession.Fields, session);
                });
                await answer;
                Ui.WaitFor(() => page.Get<System.Timers.Timer>("timerSaveSetting").Enabled);
                Ui.Run(() =>
                {
                    // Only OK shows Continue, restores the earlier log line and puts the account
                    // in the title. Rows come back ("9") only when OK meets real rows: the marker
                    // case resumes with an empty grid, and Cancel starts afresh.
                    Assert.Equal(ok, Control<UIButton>(page, "BtnContinue").Visible);
                    Assert.Equal(ok && json == rows ? "9" : "", string.Join(",", page.Get<AxScrape>("Result").Datas.Select(x => x.Id)));
                    Assert.Equal(ok, Ui.Logs(page).Contains("earlier line"));
                    Assert.Equal(ok, page.Text.Contains("1001"));
                });
                Ui.Close(page);
            }
        }

        [Fact]
        public void ContinueClicksTheCategoryInThePageAndOpeningAResultShowsIt()
        {
            var page = Ui.OpenPage(Listings);
            // Index 2 then Continue makes the page follow the sample's `next.html` link.
            Ui.Run(() => { Control<UIComboBox>(page, "Category").SelectedIndex = 2; });
            Click(page, "BtnContinue_Click");
            Ui.WaitFor(() => Browser(page).WebView.Source.ToString().EndsWith("next.html"));

            Ui.Run(() =>
            {
                var result = page.Get<AxScrape>("Result");
                result.Datas = [new Lead { Id = "1", Url = page.UrlUtama + "opened" }];
                // A double-click on row 0 sends the browser to that lead's `Url`.
                result.Get<DataGridView>("Grid").Call("OnCellDoubleClick", new DataGridViewCellEventArgs(0, 0));
            });
            Assert.EndsWith("opened", Browser(page).WebView.Source.ToString());
            Ui.Close(page);
        }

        [Fact]
        public void PublicCallsStopResetWaitAndTranslate()
        {
            var page = Ui.OpenPage(Listings);
            Ui.Run(() =>
            {
                // `ResetCount` zeroes the new-message counter, and `TranslateForm` rewrites label
                // and tab texts from `Texts`, overwriting the "x" set just before.
                page.CountNewMessage = 5;
                page.ResetCount();
                Assert.Equal(0, page.CountNewMessage);

                Control<UILabel>(page, "LblCategory").Text = "x";
                page.TranslateForm();
                Assert.Equal(Texts.Category, Control<UILabel>(page, "LblCategory").Text);
                Assert.Equal(Texts.Logs, Control<TabPage>(page, "TabLogs").Text);
            });

            // The wait shows its tips and counts down every second asked for, and the page answers meanwhile.
            TimeSpan? waited = null;
            var started = DateTime.Now;
            // `IsProcessing` is set first. `ShowWaiting(3)` is posted so the test can see
            // `TipForm` open while `waited` is still null, showing the page stays responsive.
            Session(page).IsProcessing = true;
            Ui.Run(() => page.BeginInvoke(new Action(() => { page.ShowWaiting(3); waited = DateTime.Now - started; })));
            Ui.WaitFor(() => Application.OpenForms.Cast<Form>().Any(f => f.GetType().Name == "TipForm"));
            Assert.Null(waited);
            Ui.WaitFor(() => waited != null);
            // Three requested seconds must take at least 2.9, leaving a tenth of a second for
            // timer slack.
            Assert.True(waited >= TimeSpan.FromSeconds(2.9), waited.ToString());

            Ui.Run(() =>
            {
                // `Stop` clears processing and disposes the web view, and the page is then closed
                // directly within the same `Ui.Run`.
                page.Stop();
                Assert.False(Session(page).IsProcessing);
                Assert.True(Browser(page).WebView.IsDisposed);
                page.Close();
            });
        }
    }
}
