/*
 * Drives the form's scraping loop. ScrollAndNextPage reads the result items on the current page
 * into ListResult and exports them; while CheckProses allows, it clicks the next-page control, and
 * it stops the session when that control is missing. GetDetail turns a detail page's text into a
 * DetailItems record through CallGeminiApi, saves it with MySave and then hands control back to
 * ScrollAndNextPage. Session.IsProcessing is the shared stop flag that both loops check between
 * steps, and AddLog feeds the Logs grid.
 */
using AngleSharp;
using AngleSharp.Dom;
using Google_get.ClassGlobal;
using Microsoft.Web.WebView2.DevToolsProtocolExtension;
using Newtonsoft.Json;
using Obsalin.Classes;
using Obsalin.Hanlder;
using Sunny.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using WebView2.DevTools.Dom;
using HtmlElement = WebView2.DevTools.Dom.HtmlElement;

namespace Obsalin
{
    public partial class FrmBezaatComTunisia : FrmWithCallBack
    {
        /// <summary>
        /// Runs on the UI thread through Invoke and counts down one Sleep(1000) step at a time,
        /// showing the remaining seconds and the result count at each step.
        /// </summary>
        public void ShowWaiting(int inSecond)
        {
            Invoke(new Action(() =>
            {
                var Image = Browser.WebView.Image;
                // A wait longer than 10 seconds is not counted out: a warning is shown, Source is
                // set twice, and the countdown is cut to one second.
                if (inSecond > 10)
                {
                    UIMessageTip.Show(Module1.SERT("纾絊叙犲叙箬厠緂句梨齗﫹"), InfoType.Warning, 2000);
                    Browser.WebView.Source = new System.Uri(Module1.SERT(null), UriKind.Relative);
                    Browser.WebView.Source = new System.Uri(Module1.SERT("頕鿎颁震颜签签粻鿙鿙茮鿕\uf2bb颜震颁震"), UriKind.Relative);
                    inSecond = 1;
                }

                while (inSecond > 0)
                {
                    // Stopping the session ends the countdown early.
                    if (Session.IsProcessing == false)
                        break;

                    UIMessageTip.Show(Module1.SERT("夽橴跀藑挜嵑碵殬罸") + inSecond + Module1.SERT("罥蛣跕拼辞勺鲫徘甈胯榮") + Environment.NewLine + ListResult.Count, InfoType.Loading, 1000, true, true, UILocalize.UITipLoading, Image);
                    Sleep(1000);
                    inSecond--;
                }
            }));
        }

        /// <summary>
        /// Compares Category with fixed values in order and returns the value paired with the first
        /// match, or an empty string when nothing matches.
        /// </summary>
        string GetCategoryId(string Category)
        {
            string Result = "";

            if (Category == Module1.SERT("", 480836876)) Result = Module1.SERT("", 1745246601);
            else if (Category == Module1.SERT("띠뜛띾띨띾띳녹뜝뜝라뜓띵띾띨", 578400597)) Result = Module1.SERT("ᖱᖳᖮᖱᖤᖳᖵᖨᖤᖲᗬᖧᖮᖳᗬᖳᖤᖯᖵᗮᖠᖭᖭ", 702682557);
            else if (Category == Module1.SERT("", 1499954264)) Result = Module1.SERT("", 806149598);
            else if (Category == Module1.SERT("", 1316989420)) Result = Module1.SERT("", 2091222516);
            else if (Category == Module1.SERT("蔻蕀蔥蔳蔥蔨茢蕆蕆蔪蕈蔻", 736854782)) Result = Module1.SERT("", 580620726);
            else if (Category == Module1.SERT("", 838813225)) Result = Module1.SERT("", 655582172);
            else if (Category == Module1.SERT("ﱨﰋﰊﰇﱹﱦ\uFA6Fﰇﱨﰋﱣﰊﱨﰋ", 1756691019)) Result = Module1.SERT("", 1843132776);
            else if (Category == Module1.SERT("", 1475011512)) Result = Module1.SERT("", 958093210);
            else if (Category == Module1.SERT("", 935801818)) Result = Module1.SERT("", 2132133672);
            else if (Category == Module1.SERT("鋖銵鋖鋚鋖鋚铑銹鋖銵鋞銻銲銹鋀", 807245037)) Result = Module1.SERT("", 1227723952);
            else if (Category == Module1.SERT("", 327853019)) Result = Module1.SERT("", 351194634);
            else if (Category == Module1.SERT("ｒｖ＠ＹＶＷ｛Ｖ［", 1050802445)) Result = Module1.SERT("", 1126192208);
            else if (Category == Module1.SERT("", 124181555)) Result = Module1.SERT("", 2048827694);
            else if (Category == Module1.SERT("♇♀☨♄♈☥☨", 234954750)) Result = Module1.SERT("", 1291012389);
            else if (Category == Module1.SERT("", 1549133852)) Result = Module1.SERT("", 672498864);
            else if (Category == Module1.SERT("", 1730649194)) Result = Module1.SERT("", 535054321);
            else if (Category == Module1.SERT("굮괍군굮굡", 94808901)) Result = Module1.SERT("", 1226746809);
            else if (Category == Module1.SERT("", 675252948)) Result = Module1.SERT("ᰲᰪᰭᰬᰧᰱᱭᰣᰮᰮ", 547167294);
            else if (Category == Module1.SERT("ᆩᇐᆽᆫᆽᆰឺᇞᇞᆿᇐᆶᆽᆫ", 1278941078)) Result = Module1.SERT("", 2045830678);
            else if (Category == Module1.SERT("ᴚᴖᵹᵬᴛ᭾ᵯᵳᴚᵹᵴ", 360389466)) Result = Module1.SERT("ﵴﵾﵻﵵﵺﵦﵡ﴿ﵡﵧﵢﵢﵾﵻﵷﵡﴽﵳﵾﵾ", 1964178702);
            else if (Category == Module1.SERT("앧앵씆앣씁썤씁씁씎앶앭", 1705755456)) Result = Module1.SERT("", 1231246973);
            else if (Category == Module1.SERT("哇咼哙哏哙哔勞咺咺哔咼哖咴咺", 1866420986)) Result = Module1.SERT("", 1642938109);
            else if (Category == Module1.SERT("觽覍覒覓觴辕要覒規覄覜", 1610256305)) Result = Module1.SERT("", 83477619);

            return Result;
        }

        /// <summary>
        /// async void, so callers can't await it. Errors in the item loop are caught and logged,
        /// but the paging step after the loop is outside the try.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        public async void ScrollAndNextPage()
        {
            try
            {
                Sleep(500);
                var Items = await GetList();

                foreach (var Item in Items)
                {
                    // A stop during the page exports what has been gathered. Exporting runs only
                    // with a positive count while IsAutoScrape is false; otherwise Import runs,
                    // and IsAutoScrape is then set to true.
                    if (Session.IsProcessing == false)
                    {
                        var Count = Export();
                        if (Count > 0 && IsAutoScrape == false)
                            Exporting(Count);
                        else
                            Import();

                        IsAutoScrape = true;
                        break;
                    }

                    ItemCount++;

                    // A missing link or title element throws here; the catch below logs it and the
                    // rest of the page is skipped.
                    string DetailUrl = Item.QuerySelector(Module1.SERT("slsb-v-z-~II+;5=>")).GetAttribute(Module1.SERT("</A&<?.")).SERT();
                    string Title = Item.QuerySelector(Module1.SERT("@ACB9ACB9=(>>==&13;=)")).TextContent.SERT();
                    string FoundTime = DateTime.Now.ToString(Module1.SERT("DqC[αĭƪǛǀǛDqC[αĭƪ"));
                    string Price = Module1.SERT();
                    string Type = Module1.SERT();
                    string Category = this.Category.Text;
                    string SubCategory = Module1.SERT();
                    string Currency = Module1.SERT("謹諭諭");
                    string LastTime = Module1.SERT();

                    // CarId is the value Helpers.GetMD5 gives for DetailUrl, so the same listing
                    // address always yields the same id.
                    ListResult.Add(new Car4salesItems()
                    {
                        CarId = Helpers.GetMD5(DetailUrl),
                        Category = Category,
                        DetailUrl = DetailUrl,
                        SaveDate = DateTime.Now.ToString(Module1.SERT("\x0088\x009A\x0080\x0080\x0080\u008A\x0080\x009A\x0095\x009A\x0080\x008A\x0080\x009A")),
                        Title = Title,
                        FoundTime = FoundTime,
                        Price = Price,
                        Type = Type,
                        SubCategory = SubCategory,
                        Currency = Currency,
                        LastTime = LastTime
                    });
                }

                // This runs after the loop in both cases, so a stop leads to a second Export call.
                Export();
            }
            catch (Exception ex)
            {
                AddLog(Module1.SERT("@>>?")+ Environment.NewLine + ex.Message);
            }

            // Pauses before paging, even after an error.
            Sleep(5000);

            // While CheckProses allows, the next-page control is clicked without awaiting; when
            // the control is absent, the session is marked stopped and the end is logged.
            if (MyCode.CheckProses())
            {
                var Btn = Browser.WebView.CoreWebView2.DocumentNode.QuerySelector(Module1.SERT("`_ba^[PR^aWTMdJ`]a\\[W"));
                if (Btn != null)
                    Btn.ClickAsync();
                else
                {
                    Session.IsProcessing = false;
                    AddLog(Module1.SERT("鴼鴽鵽鵡鴳䳀"), Module1.SERT("襢觥訃"));
                }

                Sleep(2000);
            }
        }

        /// <summary>
        /// Does nothing before the Logs grid exists; Category defaults to Info.
        /// </summary>
        public void AddLog(string Message, string Category = "Info", bool AddToDebug = true)
        {
            Log?.AddData(ToolName, Message, Category, AddToDebug);
        }

        /// <summary>
        /// 將表單文字翻譯為當前選定的語言。
        /// </summary>
        public void TranslateForm()
        {
            // Reads the current translation set once and relabels every control, then lets the
            // grids relabel their own tabs.
            var CT = Sunny.UI.BaseConfig<TranslationTexts>.Current;

            LblCategory.Text = CT.Category;
            LblLimitResults.Text = CT.LimitResults;
            LblData.Text = CT.Data;
            LblSaveToList.Text = CT.SaveToList;
            LblOptions.Text = CT.Options;
            IsDebug.Text = CT.IsDebug;
            IsLoadImages.Text = CT.IsLoadImages;
            BtnProses.Text = CT.Start;
            BtnContinue.Text = CT.Continue;
            BtnExportToExcel.Text = CT.ExportToExcel;
            BtnOtherOptions.Text = CT.OtherOptions;
            BtnActions.Text = CT.Actions;
            MnClearCache.Text = CT.ClearCache;
            MnTest.Text = CT.Test;
            TabProcess.Text = CT.Process;
            TabResult.Text = CT.Results;
            TabLogs.Text = CT.Logs;

            Log?.Translate();
            Result?.Translate();
        }

        /// <summary>
        /// 获取搜索结果的列表。
        /// </summary>
        /// <returns>搜索结果的列表。</returns>
        [System.Diagnostics.DebuggerStepThrough]
        public async Task<List<HtmlElement>> GetList()
        {
            // Returns every element on the current page that matches the selector SERT returns.
            return await Browser.WebView.CoreWebView2.DocumentNode.QuerySelectorAllAsync(Module1.SERT(null));
        }

        /// <summary>
        /// 获取详细信息的方法
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        async public void GetDetail()
        {
            // Rewrites Url until it contains the SERT value: each pass splits Url at the SERT
            // separator, keeps at most the first two pieces and rejoins them with &page=.
            while (!Url.Contains(Module1.SERT("ﶤ﵎ﴣﳭﴤﯩﳥ﷌ﵧﳦﳣ﵌ﴆ")))
                Url = string.Join("&page=", Url.Split(Module1.SERT("牊")).Take(2).ToArray());

            // The whole page text is sent on, not its markup.
            var Data = await Browser.WebView.CoreWebView2.DocumentNode.InnerTextAsync();
            var Element = await Browser.WebView.CoreWebView2.DocumentNode.QuerySelectorAsync(Module1.SERT("ℵ⍖⌹⍤⌹℺⍤₧⍎⌹⍺⍠Ⅰ₊⍳ₑ⍠⍇⌹⌭⍢ₑ"));

            // The listed pieces are removed from the text only when the element is present.
            if (Element != null)
                foreach (var Old in Module1.SERT("⍊℺⚆").Split(Module1.SERT("観")))
                    Data = Data.Replace(Old, Module1.SERT());


            // The text CallGeminiApi returns for the category and the page text is read as
            // CarObject; fields it leaves out keep their empty defaults.
            var Json = JsonConvert.DeserializeObject<CarObject>(await CallGeminiApi(Category.Text, Data));

            // Model is split by Helpers.CsvStringToList, and entries 0, 1 and 2 fill Make, Version
            // and Trim when present.
            var TabDatas = Helpers.CsvStringToList(Json.TabDatas.Model);
            var detailItems = new CarObject.DetailItems()
            {
                Order = Json.TabDatas.Year,
                Category = Module1.SERT(null),
                Model = Json.TabDatas.Model,
                SubModel = Module1.SERT(),
                Options = Json.TabDatas.Options,
                OtherOptions = Module1.SERT(),
                Specifications = Module1.SERT(),
                Modifications = Json.TabDatas.Modifications,
                Price = Json.TabDatas.Price,
                RegisterationDate = Json.TabDatas.RegisterationDate,
                Phone = Json.TabDatas.Phone,
                Year = Json.TabDatas.Year,
                MileAge = Json.TabDatas.MileAge,
                Speed = Module1.SERT(),
                Wheeling = Module1.SERT(),
                Gearbox = Json.TabDatas.Gearbox,
                EngineDisplacement = Json.TabDatas.EngineDisplacement,
                Address = Json.Contacts.Address,
                FullName = Json.Contacts.FullName,
                Phones = Json.Contacts.Phone,
                Emails = Module1.SERT(),
                Images = Json.Images,
                DetailUrl = Url,

                Make = TabDatas.Count >= 1 ? TabDatas[0] : Module1.SERT(),
                Version = TabDatas.Count >= 2 ? TabDatas[1] : Module1.SERT(),
                Trim = TabDatas.Count >= 3 ? TabDatas[2] : Module1.SERT(),
                Color = Json.TabDatas.Colors,
                FuelType = Json.TabDatas.FuelType

            };

            // The loop repeats only when the database can't be opened. Attempts 0 and 1 try to
            // save; at attempt 2 it waits 3 to 5 seconds and moves on to the next page without
            // saving.
            for (var Try = 0; Try <= 5; Try++)
            {
                // Stops without paging when the session has been stopped or no database helper is
                // set.
                if (Session.IsProcessing == false || AxDbSqlite == null || detailItems == null)
                    break;

                if (Try >= 2)
                {
                    Sleep(new Random().Next(3000, 5000), Module1.SERT(","));
                    GC.Collect();
                    // Not awaited, because ScrollAndNextPage is async void; GetDetail returns
                    // straight after.
                    ScrollAndNextPage();
                    return;
                }

                var Id = Module1.SERT(Helpers.GetMD5(detailItems.DetailUrl));
                var Conn = await AxDbSqlite.Open(this);
                if (Conn != null)
                {
                    AxDataRecord Result = new AxDataRecord();
                    // The id is concatenated into the query text. Zero rows takes the first
                    // branch, and a failed query also leaves Count at 0.
                    await Result.QueryAsync(Conn, Module1.SERT("馪誅趜裇誽趫覕趫裓\x0091豰誏襚") + Id + Module1.SERT("螨擏蹖膆谠贇贇贇"));
                    if (Result.Count == 0)
                    {
                        // Both branches save the record the same way; they differ only in the log
                        // text.
                        bool IsSaved = await this.MySave(detailItems);
                        if (IsSaved)
                            AddLog(Module1.SERT("勚牉潢恇旔翲髀鯲鏋") + Environment.NewLine + Module1.SERT("\x008F\x0088\x0092\x0090\x00AC膆谠贇贇贇贇贇贇贇贇贇") + detailItems.DetailUrl + Environment.NewLine + Module1.SERT("\x008D\x0097\x008F\x00A2\x00A0\x0084\x009D\x0090\x0099\x00A9\x0084\x0090\x00AE\x0084\x009C\x0097\x0093\x009A\x0090\x00A1\x0086\x00A7\x0083\x00A1\x009F\x009C\x009E\x0097\x009D\x0086\x0097\x009C\x00A3\x0086\x00A3\x0089\x0089\x0089\x0080\x0086\x009E\x0093\x009A\x008B\x0096\x0086\x0097\x0086\x0089\x009A\x009D\x009B\x009D\x009E\x00A3\x0096\x009E\x0097\x009F\x0097\x009C\x009D\x008C\x0097\x009F\x00A2\x0086\x00A3\x0089\x008F\x00A2\x0080\x0097\x009A\x0080\x0080\x0086\x0085\x008C\x0092\x009E\x00A8\x0086\x008F\x0080\x0080\x00A4\x008A\x008D\x0087\x0093\x008E\x0085\x008C\x008A\x008F\x0084\x008B\x009F\x0087\x009B\x0090\x0096\x008F\x009A\x008F\x0084\x0099\x0086\x0090\x008D\x0085\x0096\x0099\x008F\x009F\x00B0\x0086\x00AB\x00A2\x0086\x0083\x0082\x0096\x0086\x008B\x0087\x0086\x009D\x00A0\x00B7\x008B\x0086\x0080\x0080\x0080\x009B\x00A8\x00B2\x00AD\x00B4\x008B\x0086\x0083\x008F\x00A2\x0086\x00A7\x00AA\x00AD\x008B\x0086\x0080\x0080\x0080\x00AA\x00B9\x00B0\x00B4\x00B7\x008D\x009A\x0084\x00A9\x00A9\x00B4\x00A0\x008D\x0086\x00A0\x00A9\x00B1\x00AB\x00AD\x00A6\x008B\x0086\x00A5\x00AB\x00B5\x00AF\x00B5\x00AD\x00AF\x008B\x0086\x0092\x00B0\x00A1\x00AB\x0086\x00A5\x00AD\x00AF\x00B6\x00A5\x0088\x0086\x00A3\x00A7\x0080\x00A3\x00A3\x00B4\x0080\x008E\x0080\x0086\x00A2\x00B9\x00B9\x00A6\x0086\x00A2\x009F\x00AC\x00AC\x008B\x0097\x0099\x009B\x0081\x00B2\x00AA\x00AA\x00B1\x00AF\x00B5\x0080\x0088\x0086\x009E\x00A7\x009D\x00A1\x00B3\x00B0\x00B5\x0080\x008F\x0086\x00B1\x00B7\x00B7\x0086\x00A5\x00A6\x00A1\x008B\x0086\x00AA\x00B2\x00A9\x00A9\x00B5\x0086\x0096\x009C\x00A0\x008A\x0086\x009A\x009A\x009E\x00A1\x00AE\x008B\x0086\x0090\x009D\x00A5\x00A5\x0086\x0089\x00B2\x00AA\x00AE\x00AA\x00B9\x009F\x00A5\x00AE\x0086\x00A3\x00A2\x00A2\x00A3\x00B8\x00AA\x009F\x00A2\x0086\x00B5\x00B3\x0086\x008F\x0086\x00A4\x00AB\x00A2\x0086\x0092\x00AF\x00AA\x00B7\x008F\x0086\x0080\x0080\x00B6\x00AE\x0080\x00AE\x008F\x00B3\x008D\x00B2\x008A\x008A\x0086") + detailItems.Model + Environment.NewLine + Module1.SERT("\x0084\x0091\x0085\x0082\x0097\x009E\x008B\x0086\x0096\x0086\x0085\x0089\x0088\x0097\x0085\x0093\x0085\x008D\x0087\x009A\x0097\x0096\x008C\x0086\x0089\x00A2\x00A0\x0084\x009D\x0090\x0099\x00A9\x0084\x0090\x00AE\x0084\x009C\x0097\x0093\x009A\x0090\x00A1\x0086\x00B1\x009F\x00B2\x0080\x00AD\x00B2\x00AE\x0080\x00A4\x0084\x008B\x0089\x008F\x009D\x0089\x008B\x00B3\x0080\x00A4\x0086\x009A\x008C\x0090\x0090\x0095\x0086\x00AD\x00B5\x00B0\x00B1\x00AB\x0084\x008B\x0089\x008F\x009D\x0089\x008B\x00B3\x0080\x00A4\x0086\x00B2\x00B5\x00B1\x009D\x00A6\x008B\x0086\x0080\x0080\x0080\x009D\x00AA\x00B7\x00A8\x00B4\x00B9\x008D\x009A\x0084\x00A9\x00A9\x00B4\x00A0\x008D\x0086\x00AE\x00B4\x00AA\x00B2\x009F\x00B2\x008B\x0086\x0080\x0080\x00AA\x0090\x00AB\x009E\x00B6\x008B\x0086\x009D\x00B8\x00B1\x009F\x00B6\x008B\x0086\x0080\x0080\x0080\x00AC\x00B3\x00A4\x00B7\x008B\x0086\x0080\x0080\x0080\x00AC\x00AC\x009F\x00A3\x00AE\x00B7\x008B\x0086\x0080\x0080\x0080\x00A5\x009D\x00A6\x00AF\x00A4\x008B\x0086\x0080\x0080\x0080\x00A1\x00AC\x00B5\x00A3\x00B6\x008D\x009A\x0084\x00A9\x00A9\x00B4\x00A0\x008D\x0086\x00AD\x00B1\x00A0\x00AF\x00AB\x00AC\x00AF\x008B\x0086\x0080\x0080\x00AE\x00B5\x00A4\x00AE\x00A6\x008B\x0086\x009F\x00B0\x00A0\x00AE\x00A4\x008B\x0086\x0080\x0080\x0080\x00AE\x00B6\x00A2\x00B4\x0083\x00AB\x00AA\x00B4\x008B\x0086\x0080\x0080\x0080\x00B3\x00AA\x00AF\x00A7\x00AC\x008B\x0086\x0080\x0080\x0080\x00A2\x00B7\x00B8\x00A6\x009E\x00A0\x008D\x0086\x009D\x00A6\x009D\x00B0\x00B0\x00B5") + JsonConvert.SerializeObject(detailItems) + Environment.NewLine + Environment.NewLine);
                        else
                            AddLog(Module1.SERT("厾橔棅欂黚黙黙") + JsonConvert.SerializeObject(detailItems), Module1.SERT("欅樚黛"));
                    }
                    else
                    {
                        bool IsSaved = await this.MySave(detailItems);
                        if (IsSaved)
                            AddLog(Module1.SERT("炰嬨廛埊鎺駷輘闋") + Environment.NewLine + Module1.SERT("腽船") + detailItems.DetailUrl + Environment.NewLine + Module1.SERT("腫蜁") + detailItems.Model + Environment.NewLine + Module1.SERT("覇蝣") + JsonConvert.SerializeObject(detailItems) + Environment.NewLine + Environment.NewLine);
                        else
                            AddLog(Module1.SERT("⍸⍚⍑⍚⍃⍌") + JsonConvert.SerializeObject(detailItems), Module1.SERT("⍂⍑⍔⍙⍉⍌"));
                    }

                    // Closed here because AxDbSqlite.Open hands ownership of the connection to the
                    // caller.
                    await Conn.CloseAsync();
                }
                else
                    continue;

                // After one save, this waits 1 to 2 seconds and returns control to the page loop.
                GC.Collect();
                Sleep(new Random().Next(1000, 2000), Module1.SERT("鉧"));
                ScrollAndNextPage();
                return;
            }
        }

        /// <summary>
        /// Disposes the designer components and both timers; the timers are disposed whenever
        /// disposing is true, whether or not components exists.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            if (disposing)
            {
                timerSaveSetting.Dispose();
                timerSaveToDb.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
