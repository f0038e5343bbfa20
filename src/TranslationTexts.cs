/*
 * Holds every user-facing string as a property with an English default, and lets code look one up
 * by name. Code reaches these texts through BaseConfig<TranslationTexts>.Current. GetText finds
 * properties by reflection, so a property's name is its key. Renaming a property therefore makes
 * lookups of the old name quietly return the key itself instead of failing.
 */
namespace Obsalin
{
    public class TranslationTexts
    {
        public string Category { get; set; } = "Category";
        public string LimitResults { get; set; } = "Limit results";
        public string Data { get; set; } = "data";
        public string SaveToList { get; set; } = "Save to list";
        public string Options { get; set; } = "Options";
        public string IsDebug { get; set; } = "Debug";
        public string IsLoadImages { get; set; } = "Load images";
        public string Start { get; set; } = "Start";
        public string Stop { get; set; } = "Stop";
        public string Continue { get; set; } = "Continue";
        public string ExportToExcel { get; set; } = "Export to Excel";
        public string OtherOptions { get; set; } = "Other options";
        public string Actions { get; set; } = "Actions";
        public string ClearCache { get; set; } = "Clear cache";
        public string Test { get; set; } = "Test";
        public string Process { get; set; } = "Process";
        public string Results { get; set; } = "Results";
        public string Logs { get; set; } = "Logs";
        public string Load { get; set; } = "Loading";
        public string Count { get; set; } = "Count";
        public string ClearData { get; set; } = "Clearing data";
        public string StopByUser { get; set; } = "Stopped by user";
        public string ReadyToStart { get; set; } = "Ready to start";
        public string SessionNotCompleted { get; set; } = "The last session is not completed. Continue it?";
        public string Starting { get; set; } = "Starting...";
        public string SelectListBeforeStart { get; set; } = "Select a list before you start.";
        public string NoResultStop { get; set; } = "No result on this page: stopped.";
        public string Successfully { get; set; } = "Done successfully";
        public string AddingList { get; set; } = "adding the list";
        public string ResultProcessing { get; set; } = "Processing...";
        public string ResultStarting { get; set; } = "Collecting results...";
        public string ResultStart { get; set; } = "Start";
        public string ResultFinish { get; set; } = "Finished";
        public string Exported { get; set; } = "Exported to";

        public string GetText(string key)
        {
            // Looks up a public instance property called key. A missing property or a null value
            // returns key, so GetText("Stop") gives "Stop" by default and GetText("Nope") gives
            // "Nope". A null key makes GetProperty throw.
            return GetType().GetProperty(key)?.GetValue(this) as string ?? key;
        }
    }
}
