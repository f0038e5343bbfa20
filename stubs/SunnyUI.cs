// Stand-in for the Sunny.UI library (not served by any registry here): pages, dialogs, tips, config and helpers on plain Windows Forms.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Sunny.UI
{
    public enum UIStyle { Custom, Blue, Green, Orange, Red, Gray, Purple, LayuiGreen, Colorful, Black, White }

    public enum InfoType { Info, Success, Warning, Error, Loading }

    public enum UIDropDownStyle { DropDown, DropDownList }

    public static class UILocalize
    {
        public static string UITipLoading = "Loading...";
    }

    public class BaseConfig<T> where T : new()
    {
        public static T Current { get; set; } = new T();
    }

    public class UIPage : Form
    {
        public int PageIndex { get; set; }
        public bool AllowShowTitle { get; set; }
        public bool ShowTitle { get; set; }
        public int Symbol { get; set; }
        public Color RectColor { get; set; } = Color.FromArgb(80, 160, 255);
        public UIStyle Style { get; set; }

        /// <summary>
        /// The style and showMask arguments are ignored in this stub, which shows a plain Windows
        /// Forms box, while Sunny.UI colors its dialog by the style and can dim the owner form
        /// under a mask when showMask is true.
        /// </summary>
        public bool ShowAskDialog(string title, string message, UIStyle style, bool showMask)
        {
            return UIMessageForm.ShowMessage(this, title, message, true);
        }

        public void ShowWarningDialog(string message, bool showMask)
        {
            UIMessageForm.ShowMessage(this, "Warning", message, false);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!ShowTitle || Padding.Top <= 0) return;
            var bar = new Rectangle(0, 0, ClientSize.Width, Padding.Top);
            using (var b = new SolidBrush(RectColor)) e.Graphics.FillRectangle(b, bar);
            TextRenderer.DrawText(e.Graphics, Text, Font, bar, Color.White, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
        }
    }

    public class UIForm : Form
    {
        public void Render()
        {
        }
    }

    public class UIMessageForm : Form
    {
        public UIMessageForm(string title, string message, bool ask)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            var h = TextRenderer.MeasureText(message ?? "", Font, new Size(380, 0), TextFormatFlags.WordBreak).Height;
            ClientSize = new Size(420, Math.Max(50, h + 20) + 45);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(5) };
            var ok = new Button { Name = "BtnOK", Text = "OK", DialogResult = DialogResult.OK };
            AcceptButton = CancelButton = ok;
            if (ask)
            {
                var cancel = new Button { Name = "BtnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
                buttons.Controls.Add(cancel);
                CancelButton = cancel;
            }
            buttons.Controls.Add(ok);
            Controls.Add(new Label { Name = "LblMessage", Text = message, Dock = DockStyle.Fill, Padding = new Padding(15, 10, 15, 0), TextAlign = ContentAlignment.MiddleLeft });
            Controls.Add(buttons);
        }

        public static bool ShowMessage(Control owner, string title, string message, bool ask)
        {
            using (var f = new UIMessageForm(title, message, ask))
            {
                return f.ShowDialog(owner != null && owner.Visible ? owner.TopLevelControl : null) == DialogResult.OK;
            }
        }
    }

    public static class UIMessageTip
    {
        private class TipForm : Form
        {
            protected override bool ShowWithoutActivation => true;
        }

        public static void Show(string text, InfoType type = InfoType.Info, int delay = 1000, bool isCenter = false, bool floating = false, string title = null, Image image = null)
        {
            var tip = new TipForm
            {
                FormBorderStyle = FormBorderStyle.None,
                StartPosition = FormStartPosition.Manual,
                ShowInTaskbar = false,
                TopMost = true,
                Padding = new Padding(8),
                BackColor = type == InfoType.Error ? Color.MistyRose : type == InfoType.Warning ? Color.LemonChiffon : type == InfoType.Success ? Color.Honeydew : Color.AliceBlue,
            };
            var msg = string.IsNullOrEmpty(title) ? text : title + Environment.NewLine + text;
            var size = TextRenderer.MeasureText(msg ?? "", tip.Font);
            tip.ClientSize = new Size(size.Width + 24 + (image != null ? 40 : 0), Math.Max(size.Height, 32) + 16);
            tip.Controls.Add(new Label { Text = msg, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft });
            if (image != null) tip.Controls.Add(new PictureBox { Image = image, Dock = DockStyle.Left, Width = 40, SizeMode = PictureBoxSizeMode.Zoom });
            var screen = Screen.FromPoint(Cursor.Position).WorkingArea;
            tip.Location = isCenter
                ? new Point(screen.Left + (screen.Width - tip.Width) / 2, screen.Top + (screen.Height - tip.Height) / 2)
                : new Point(Cursor.Position.X + 12, Cursor.Position.Y + 12);
            var timer = new Timer { Interval = delay > 0 ? delay : 1500 };
            timer.Tick += (s, e) =>
            {
                timer.Dispose();
                tip.Close();
            };
            tip.Show();
            timer.Start();
        }

        public static void ShowOk(string text, int delay = 1000, string title = null, Image image = null, bool isCenter = false)
        {
            Show(text, InfoType.Success, delay, isCenter, false, title, image);
        }
    }

    public static class UIExtensions
    {
        public static bool IsNumber(this string s) => int.TryParse(s, out _);

        public static bool IsNullOrEmpty(this string s) => string.IsNullOrEmpty(s);

        public static void ShowContextMenuStrip(this Control control, ContextMenuStrip menu, int x = 0, int y = 0)
        {
            menu.Show(control, new Point(x, y));
        }
    }
}
