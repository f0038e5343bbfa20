using Obsalin;
using System;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Host
{
    // The host's menu form, as the page sees it: it takes any member the page invokes and shows it in the window title.
    public class Menu : DynamicObject
    {
        public Form Window;

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            Window.Text = binder.Name + "(" + string.Join(", ", args.Select(x => x is Account a ? a.Id : x)) + ")";
            result = null;
            return true;
        }
    }

    public static class Program
    {
        // Host.exe [main address]: the page browses the main address (default: the sample site beside the program).
        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(CreatePage(args.Length > 0 ? args[0] : new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample", "category.html")).AbsoluteUri + "?c="));
        }

        public static FrmBezaatComTunisia CreatePage(string mainAddress)
        {
            var menu = new Menu();
            var page = new FrmBezaatComTunisia(new Account { Id = "1001", Code = "demo", CountryCode = "TN" }, menu) { UrlUtama = mainAddress };
            menu.Window = page;
            return page;
        }
    }
}
