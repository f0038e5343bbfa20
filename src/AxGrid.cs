/*
 * Shows a list of items in a read-only, full-row-select DataGridView, and rebinds whenever Datas
 * is replaced or a caller sets AdaPerubahan.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Obsalin
{
    // A read-only grid over a list that the page fills; setting AdaPerubahan ("there is a change") shows the list anew.
    public class AxGrid<T> : UserControl
    {
        protected readonly DataGridView Grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
        List<T> datas = new List<T>();

        public AxGrid()
        {
            Controls.Add(Grid);
        }

        public List<T> Datas
        {
            get => datas;
            // Replacing the list redraws at once. Adding to the list does not, which is why
            // callers set AdaPerubahan after Add.
            set { datas = value; AdaPerubahan = true; }
        }

        public bool AdaPerubahan
        {
            // Always reads false; only setting true has an effect.
            get => false;
            set { if (value) ShowDatas(); }
        }

        public void ClearData()
        {
            Datas.Clear();
            ShowDatas();
        }

        public void Stop()
        {
            ShowDatas();
        }

        public virtual void Translate()
        {
        }

        void ShowDatas()
        {
            if (InvokeRequired)
            {
                // Calls from worker threads are queued to the UI thread, so the redraw may happen
                // after the caller has returned.
                BeginInvoke(new MethodInvoker(ShowDatas));
                return;
            }
            // A fresh copy is bound each time, so the grid notices the change, and later edits to
            // Datas stay off-screen until the next redraw.
            Grid.DataSource = Datas.ToList();
        }
    }
}
