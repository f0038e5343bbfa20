/*
 * Base page that gives derived pages a translation lookup and a wait that keeps the UI responsive.
 */
using Sunny.UI;
using System;
using System.Threading;
using System.Windows.Forms;

namespace Obsalin
{
    public class FrmWithCallBack : UIPage
    {
        /// <summary>
        /// Falls back to key itself when TranslationTexts has no property of that name.
        /// </summary>
        public string GetText(string key)
        {
            return BaseConfig<TranslationTexts>.Current.GetText(key);
        }

        // Waits without freezing the page: its messages go on being handled.
        public void Sleep(int milliseconds, string text = null)
        {
            if (!string.IsNullOrEmpty(text)) UIMessageTip.Show(text, InfoType.Loading, milliseconds);
            var until = DateTime.Now.AddMilliseconds(milliseconds);
            // Checks the clock about every 10 ms and pumps messages in between, so clicks and
            // timers run during the wait and event handlers can re-enter.
            while (DateTime.Now < until)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }
    }
}
