/*
 * Holds the scraper form's session and result storage. SetAccount builds an AppSession, restores
 * the last unfinished session from the database if there is one, and binds the log and result
 * grids to the session's lists. AddResults turns Session.Targets into Lead rows in the result
 * grid. ListResult is a buffer of Car4salesItems that Import fills from an opened SQLite file and
 * Export merges into the database and then empties. MySave merges a single DetailItems record. The
 * nested state-machine parts hold the fields of the startup flow and forward two button handlers.
 */
using AngleSharp.Dom;
using Gemini;
using Mapster;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Obsalin.Classes;
using Sunny.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Obsalin
{
    public partial class FrmBezaatComTunisia : FrmWithCallBack
    {
        /// <summary>
        /// The stored session row restored in SetAccount; it stays null when no unfinished session
        /// exists for this tool and account.
        /// </summary>
        AppSessionDb SessionDb;
        /// <summary>
        /// Starts empty and takes the restored session's Link when a session is resumed.
        /// </summary>
        string Url = "";
        string OuterHtml;
        string EncryptedOwnerId;
        IDocument HtmlDoc;
        IHtmlCollection<IElement> Elements;
        UILabel resultMsg;

        /// <summary>
        /// Buffer shared by Import, which appends to it, and Export, which merges it and then
        /// clears it.
        /// </summary>
        readonly List<Car4salesItems> ListResult = new List<Car4salesItems>();
        readonly AxDbSqlite AxDbSqlite = new AxDbSqlite();
        int ItemCount;
        bool IsAutoScrape;

        private void SetAccount(Account account, object frmMenu)
        {
            Account = account;
            FrmMenu = frmMenu;
            Session = new AppSession(ToolCode, ToolName, new AppSettings());
            // Only an unfinished last session is resumed; a completed one, or none, leaves the
            // fresh session created above in place.
            var last = DbHelper.LastSession(ToolCode, Account.Id);
            if (last != null && !last.IsCompleted)
            {
                last.Adapt(Session);
                // A ResultJSON equal to the SERT constant counts as no results, and a null
                // deserialization or null Logs falls back to an empty list through ?? [], so
                // Session never receives null lists.
                Session.SetData((last.ResultJSON == Module1.SERT("曊曙曚而曝曙曎曒曘曝曗曊曙曚") ? null : JsonConvert.DeserializeObject<List<Lead>>(last.ResultJSON ?? "")) ?? [], last.Logs ?? []);
                SessionDb = last;
                Url = last.Link;
                // AsyncWaitState reads this flag and clears it, so the resume question is asked
                // only once.
                IsLastSessionNotCompleted = true;
            }
            // The grids are built after the restore so they bind to the restored Logs and Results
            // lists, not to the empty ones.
            Log = new AxLog { Dock = DockStyle.Fill, Datas = Session.Logs };
            Result = new AxScrape { Dock = DockStyle.Fill, Datas = Session.Results };
            TabLogs.Controls.Add(Log);
            TabResult.Controls.Add(Result);
            Result.OpenUrl += OnResultOpenUrl;
            Load += FrmBezaatComTunisia_Load;
            timerSaveToDb.Elapsed += OnTimerSaveToDb;
            timerSaveSetting.Elapsed += (s, e) => SaveSession();
            TranslateForm();
        }

        // The listings StartApi found become result rows: no repeat of a lead's id or phone, at most the limit.
        private void AddResults()
        {
            foreach (var target in Session.Targets)
            {
                // The lead keeps the browser's current address, so each row records the page it
                // was found on.
                var matcher = new LeadMatcher { LeadRef = new Lead { Id = target.Id, ExtId = target.ExtId, Name = target.Name, Phone = target.Phone, ToolCode = target.ToolCode, Keyword = target.Keyword, Url = Browser.WebView.Source?.ToString() } };
                // Uses continue rather than break, so once the limit is reached every later target
                // is skipped too; for example, with TargetLimit 20 and 20 rows already present,
                // nothing is added. A target whose ExtId or Phone already appears in a row is
                // dropped.
                if (Result.Datas.Count >= Session.TargetLimit || Result.Datas.Any(matcher.MatchesLeadExtId) || Result.Datas.Any(matcher.MatchesLeadPhone))
                    continue;
                Result.Datas.Add(matcher.LeadRef);
                AdvanceProgress();
            }
            // Flags the grid as changed once, after the whole batch, instead of once per added
            // row.
            Result.AdaPerubahan = true;
        }

        // Asks the Gemini API to read a detail page's text into CarObject's JSON.
        public async Task<string> CallGeminiApi(string category, string text)
        {
            // The serialized empty CarObject gives the model the exact JSON shape to fill.
            var prompt = "Read this " + category + " listing into this JSON and answer with the JSON only:\n"
                + JsonConvert.SerializeObject(new CarObject()) + "\n\n" + text;
            return await new GeminiClient().GenerateContentAsync(prompt);
        }

        public int Export()
        {
            // The count is read before Clear so the caller, for example Exporting, can report how
            // many rows were merged.
            var count = ListResult.Count;
            if (count > 0)
                DbHelper.MergeInto(new DbCommand(nameof(Car4salesItems)), null, ListResult.Select(x => JObject.FromObject(x).ToObject<Dictionary<string, object>>()), nameof(Car4salesItems.CarId), (a, f, s) => true);
            ListResult.Clear();
            return count;
        }

        public void Exporting(int count)
        {
            AddLog(string.Format("{0}: {1}", BaseConfig<TranslationTexts>.Current.Count, count));
            UIMessageTip.ShowOk(BaseConfig<TranslationTexts>.Current.Count + ": " + count, 2000);
        }

        public async void Import()
        {
            // A null connection ends the import and leaves ListResult unchanged.
            var connection = await AxDbSqlite.Open(this);
            if (connection == null) return;
            var record = new AxDataRecord();
            await record.QueryAsync(connection, "SELECT * FROM \"Car4salesItems\"");
            // Rows are appended, not replaced, so repeated imports can buffer the same CarId more
            // than once until Export merges on that key.
            ListResult.AddRange(record.Rows.Select(x => JObject.FromObject(x).ToObject<Car4salesItems>()));
            connection.Close();
        }

        public async Task<bool> MySave(CarObject.DetailItems detailItems)
        {
            try
            {
                // Merged on DetailUrl; any exception becomes a log entry and a false result
                // instead of propagating.
                DbHelper.MergeInto(new DbCommand(nameof(CarObject.DetailItems)), null, [JObject.FromObject(detailItems).ToObject<Dictionary<string, object>>()], nameof(detailItems.DetailUrl), (a, f, s) => true);
                return true;
            }
            catch (Exception ex)
            {
                AddLog(ex.Message, nameof(MySave), false);
                return false;
            }
        }

        private static class NameSiteHolder
        {
            /// <summary>
            /// Dynamic call site built once by AsyncWaitState and reused on later runs.
            /// </summary>
            public static CallSite<Action<CallSite, object, Account, string>> NameSetSite;
        }

        private sealed partial class AsyncWaitState
        {
            /// <summary>
            /// -1 while running, 0 or 1 while waiting on InitDriver, -2 once finished.
            /// </summary>
            public int State;
            public AsyncTaskMethodBuilder Builder;
            public FrmBezaatComTunisia Owner;
            private TaskAwaiter<bool> awaiter;
            private bool continueLastSession;
        }

        private sealed partial class AddListClickState
        {
            void IAsyncStateMachine.MoveNext()
            {
                // Runs the click handler synchronously and then completes the builder at once.
                Owner.BtnAddList_Click(sender, EventData);
                Builder.SetResult();
            }
        }

        private sealed partial class IdleStateMachine
        {
            void IAsyncStateMachine.MoveNext()
            {
                // Runs the refresh handler synchronously and then completes the builder at once.
                Owner.BtnRefreshList_Click(sender, EventData);
                Builder.SetResult();
            }

            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
            }
        }
    }
}
