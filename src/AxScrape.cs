/*
 * Lists scraped leads, turns them into dictionaries for storage, and writes them to a timestamped
 * Excel file under the program's Exports folder.
 */
using Newtonsoft.Json.Linq;
using OfficeOpenXml;
using Sunny.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Obsalin
{
    // The Results tab: one row a lead; opening a row raises OpenUrl with the lead's address.
    public class AxScrape : AxGrid<Lead>
    {
        public event EventHandler<string> OpenUrl;

        public AxScrape()
        {
            Grid.CellDoubleClick += (s, e) =>
            {
                // Header clicks have row index -1 and are ignored, as are leads without an
                // address.
                if (e.RowIndex >= 0 && Grid.Rows[e.RowIndex].DataBoundItem is Lead lead && !string.IsNullOrEmpty(lead.Url))
                    OpenUrl?.Invoke(this, lead.Url);
            };
        }

        public List<Lead> List => Datas;

        /// <summary>
        /// Each lead passes through JSON, so property names become the keys; the list is built anew
        /// on every read.
        /// </summary>
        public List<Dictionary<string, object>> Rows => Datas.Select(x => JObject.FromObject(x).ToObject<Dictionary<string, object>>()).ToList();

        public override void Translate()
        {
            Text = BaseConfig<TranslationTexts>.Current.Results;
        }

        public string ExportData(string name)
        {
            // The name is followed by seventeen time digits, from year down to milliseconds, so
            // one export does not overwrite another.
            var file = new FileInfo(Path.Combine(App.PathRoot, "Exports", name + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".xlsx"));
            file.Directory.Create();
            using (var package = new ExcelPackage(file))
            {
                var sheet = package.Workbook.Worksheets.Add(name);
                sheet.Cells[1, 1].LoadFromCollection(Datas, true);
                // Date cells get an explicit format; without it Excel would show them as plain
                // serial numbers.
                foreach (var cell in sheet.Cells.Where(c => c.Value is DateTime))
                    cell.Style.Numberformat.Format = "yyyy-mm-dd hh:mm:ss";
                package.Save();
            }
            UIMessageTip.ShowOk(BaseConfig<TranslationTexts>.Current.Exported + " " + file.FullName, 3000);
            return file.FullName;
        }
    }
}
