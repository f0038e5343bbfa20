using Obsalin.Classes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Obsalin.Tests
{
    // Runs the page on one UI thread with a message loop, and builds it as the example host does. Every control is made
    // on that thread: the first control made decides which thread the page's awaits come back to.
    public static class Ui
    {
        static Control dispatcher;

        static Ui()
        {
            var ready = new ManualResetEventSlim();
            Control control = null;
            var thread = new Thread(() =>
            {
                control = new Control();
                control.CreateControl();
                var handle = control.Handle;
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
            dispatcher = control;
        }

        public static T Run<T>(Func<T> func) => (T)dispatcher.Invoke(func);

        public static void Run(Action action) => dispatcher.Invoke(action);

        public static void WaitFor(Func<bool> condition, int timeout = 40000)
        {
            var until = DateTime.Now.AddMilliseconds(timeout);
            while (!Run(condition))
            {
                Assert.True(DateTime.Now < until, "timed out");
                Thread.Sleep(50);
            }
        }

        // A member of the page (or of what it holds) by name, public or not.
        public static T Get<T>(this object owner, string name)
        {
            var type = owner.GetType();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var field = type.GetField(name, flags);
            return (T)(field != null ? field.GetValue(owner) : type.GetProperty(name, flags).GetValue(owner));
        }

        public static void Call(this object owner, string name, params object[] args)
        {
            owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(owner, args);
        }

        // A fresh program folder with a sample site holding the given category page; the page opens on it and is ready
        // once its wait state has enabled its buttons (before it asks about an unfinished session).
        public static FrmBezaatComTunisia OpenPage(string categoryHtml, Action<string> prepare = null)
        {
            App.PathRoot = Path.Combine(Path.GetTempPath(), "obsalin-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(App.PathRoot);
            var site = Path.Combine(App.PathRoot, "category.html");
            File.WriteAllText(site, categoryHtml);
            prepare?.Invoke(App.PathRoot);
            var page = Run(() =>
            {
                var p = Host.Program.CreatePage(new Uri(site).AbsoluteUri + "?c=");
                p.Show();
                return p;
            });
            WaitFor(() => page.Get<Sunny.UI.UIButton>("BtnActions").Enabled);
            return page;
        }

        public static string Logs(FrmBezaatComTunisia page) => string.Join("\n", page.Get<AxLog>("Log").Datas.ToList().Select(x => x.Message));

        // The rows of a table of the program's SQLite file, read through the page's own record class.
        public static List<Dictionary<string, object>> Rows(string table)
        {
            var connection = new AxDbSqlite().Open(null).Result;
            var record = new AxDataRecord();
            record.QueryAsync(connection, "SELECT * FROM \"" + table + "\"").Wait();
            connection.Close();
            return record.Rows;
        }

        public static Form Dialog() => Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Controls.Find("BtnOK", true).Any());

        public static void Close(FrmBezaatComTunisia page) => Run(() => { page.Stop(); page.Close(); });
    }
}
