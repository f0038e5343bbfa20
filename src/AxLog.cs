/*
 * Adds log rows stamped with the current time and refreshes the grid after each one; with
 * addToDebug the line also goes to debugger output as "tool: message".
 */
using Sunny.UI;
using System;

namespace Obsalin
{
    // The Logs tab: one row a log line.
    public class AxLog : AxGrid<Log>
    {
        public void AddData(string toolName, string message, string category, bool addToDebug)
        {
            Datas.Add(new Log { Date = DateTime.Now, ToolName = toolName, Message = message, Category = category });
            if (addToDebug) System.Diagnostics.Debug.WriteLine(toolName + ": " + message);
            AdaPerubahan = true;
        }

        public override void Translate()
        {
            Text = BaseConfig<TranslationTexts>.Current.Logs;
        }
    }
}
