// Stand-in for the Sunny.UI library (not served by any registry here): its controls as plain Windows Forms controls; colours and styles are only stored.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Sunny.UI
{
    public class UISplitContainer : SplitContainer
    {
        public enum UICollapsePanel { None, Panel1, Panel2 }

        /// <summary>
        /// CollapsePanel is only stored in this stub. In Sunny.UI it picks the panel that the arrow
        /// on the splitter collapses, so with this stub no panel ever collapses.
        /// </summary>
        public UICollapsePanel CollapsePanel { get; set; }
        public Color ArrowColor { get; set; }
        public UIStyle Style { get; set; }
        public string TagString { get; set; }
        public Rectangle ZoomScaleRect { get; set; }

        public new void BeginInit()
        {
        }

        public new void EndInit()
        {
        }
    }

    public class UITabControl : TabControl
    {
        public new TabDrawMode DrawMode { get; set; }
        public Color FillColor { get; set; }
        public object Frame { get; set; }
        public string MainPage { get; set; }
        public UIStyle Style { get; set; }
        public Color TabSelectedForeColor { get; set; }
        public Color TabSelectedHighColor { get; set; }
        public Rectangle ZoomScaleRect { get; set; }
    }

    public class UIButton : Button
    {
        public Color FillColor { get; set; }
        public Color FillColor2 { get; set; }
        public Color FillHoverColor { get; set; }
        public Color FillPressColor { get; set; }
        public Color FillSelectedColor { get; set; }
        public Color RectColor { get; set; }
        public Color RectHoverColor { get; set; }
        public Color RectPressColor { get; set; }
        public Color RectSelectedColor { get; set; }
        public UIStyle Style { get; set; }
        public bool StyleCustomMode { get; set; }
        public Font TipsFont { get; set; }
        public Rectangle ZoomScaleRect { get; set; }
    }

    public class UISymbolButton : UIButton
    {
        public bool IsCircle { get; set; }
        public int Symbol { get; set; }
        public int SymbolSize { get; set; }
    }

    public class UICheckBox : CheckBox
    {
        public Color CheckBoxColor { get; set; }
        public UIStyle Style { get; set; }
        public Rectangle ZoomScaleRect { get; set; }
    }

    public class UILabel : Label
    {
        public UIStyle Style { get; set; }
        public Rectangle ZoomScaleRect { get; set; }
    }

    public class UITextBox : TextBox
    {
        public enum UIEditType { String, Integer, Double }

        public UIEditType Type { get; set; }
        public bool ShowText { get; set; }
        public Color ButtonFillColor { get; set; }
        public Color ButtonFillHoverColor { get; set; }
        public Color ButtonFillPressColor { get; set; }
        public Color ButtonRectColor { get; set; }
        public Color ButtonRectHoverColor { get; set; }
        public Color ButtonRectPressColor { get; set; }
        public Color FillColor2 { get; set; }
        public Color RectColor { get; set; }
        public Color ScrollBarColor { get; set; }
        public UIStyle Style { get; set; }
        public ContentAlignment TextAlignment { get; set; }
        public string Watermark { get; set; }
        public Rectangle ZoomScaleRect { get; set; }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            var c = e.KeyChar;
            if (Type != UIEditType.String && !char.IsControl(c) && !(c >= '0' && c <= '9') && c != '-' && !(Type == UIEditType.Double && c == '.')) e.Handled = true;
            base.OnKeyPress(e);
        }
    }

    public class UIComboBox : ComboBox
    {
        public new UIDropDownStyle DropDownStyle { get; set; }
        public int FilterMaxCount { get; set; }
        public Color FillColor { get; set; }
        public Color FillColor2 { get; set; }
        public Color ItemHoverColor { get; set; }
        public Color ItemSelectBackColor { get; set; }
        public Color ItemSelectForeColor { get; set; }
        public Color RectColor { get; set; }
        public UIStyle Style { get; set; }
        public ContentAlignment TextAlignment { get; set; }
        public string Watermark { get; set; }
        public Rectangle ZoomScaleRect { get; set; }
    }

    public class UIProcessBar : ProgressBar
    {
        public Color FillColor { get; set; }
        public Color RectColor { get; set; }
        public UIStyle Style { get; set; }
        public Rectangle ZoomScaleRect { get; set; }

        public new int Value
        {
            get => base.Value;
            set => base.Value = Math.Max(Minimum, Math.Min(Maximum, value));
        }
    }

    public class UIProgressIndicator : Control
    {
        private readonly Timer timer = new Timer { Interval = 120 };
        private int step;

        public UIStyle Style { get; set; }
        public Rectangle ZoomScaleRect { get; set; }

        public UIProgressIndicator()
        {
            DoubleBuffered = true;
            timer.Tick += (s, e) =>
            {
                step = (step + 1) % 8;
                Invalidate();
            };
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            timer.Enabled = Visible;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            float r = Math.Min(Width, Height) / 2f, d = r / 3;
            for (var i = 0; i < 8; i++)
            {
                var a = i * Math.PI / 4;
                using (var b = new SolidBrush(Color.FromArgb(255 - ((step - i + 8) % 8) * 28, ForeColor)))
                {
                    e.Graphics.FillEllipse(b, (float)(r + (r - d) * Math.Cos(a) - d / 2), (float)(r + (r - d) * Math.Sin(a) - d / 2), d, d);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) timer.Dispose();
            base.Dispose(disposing);
        }
    }

    public class UIContextMenuStrip : ContextMenuStrip
    {
        public UIStyle Style { get; set; }
        public Rectangle ZoomScaleRect { get; set; }
    }

    public class UIComboTreeView : Control, IMessageFilter
    {
        public class Node
        {
            public string Text { get; set; }
            public string Value { get; set; }
            public bool Checked { get; set; }
            public object Tag { get; set; }
            public Node Group { get; set; }
            public List<Node> Children { get; set; } = new List<Node>();
        }

        private readonly TreeView tree = new TreeView { Dock = DockStyle.Fill };
        private readonly Form popup = new Form { FormBorderStyle = FormBorderStyle.None, ShowInTaskbar = false, StartPosition = FormStartPosition.Manual };
        private List<Node> listNodes = new List<Node>();

        public UIDropDownStyle DropDownStyle { get; set; }
        public int DropDownHeight { get; set; } = 200;
        public Node Z_ValueItem { get; set; }
        public Color FillColor { get; set; }
        public Color FillColor2 { get; set; }
        public Color RectColor { get; set; }
        public UIStyle Style { get; set; }
        public ContentAlignment TextAlignment { get; set; }
        public string Watermark { get; set; }
        public Rectangle ZoomScaleRect { get; set; }

        public UIComboTreeView()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.White;
            popup.Controls.Add(tree);
            popup.Deactivate += (s, e) => popup.Hide();
            popup.VisibleChanged += (s, e) =>
            {
                if (popup.Visible) Application.AddMessageFilter(this);
                else Application.RemoveMessageFilter(this);
            };
            tree.AfterCheck += (s, e) =>
            {
                if (e.Node.Tag is Node n) n.Checked = e.Node.Checked;
                Invalidate();
            };
        }

        public TreeNodeCollection Nodes => tree.Nodes;

        public bool CheckBoxes
        {
            get => tree.CheckBoxes;
            set => tree.CheckBoxes = value;
        }

        public List<Node> ListNodes
        {
            get => listNodes;
            set
            {
                listNodes = value ?? new List<Node>();
                tree.Nodes.Clear();
                AddNodes(tree.Nodes, listNodes);
                Invalidate();
            }
        }

        public List<string> ValueList
        {
            get => AllNodes().Where(t => t.Checked && !string.IsNullOrEmpty(t.Name)).Select(t => t.Name).ToList();
            set
            {
                foreach (var t in AllNodes()) t.Checked = value != null && value.Contains(t.Name);
            }
        }

        public object SelectedValue
        {
            get
            {
                var t = new[] { tree.SelectedNode }.Concat(AllNodes()).FirstOrDefault(n => n != null && n.Checked && !string.IsNullOrEmpty(n.Name));
                return t?.Name;
            }
        }

        public override string Text
        {
            get => string.Join("; ", AllNodes().Where(t => t.Checked).Select(t => t.Text));
            set => base.Text = value;
        }

        public void ExpandAll()
        {
            tree.ExpandAll();
        }

        private static void AddNodes(TreeNodeCollection target, List<Node> nodes)
        {
            foreach (var n in nodes)
            {
                var t = target.Add(n.Value, n.Text);
                t.Checked = n.Checked;
                t.Tag = n;
                if (n.Children != null) AddNodes(t.Nodes, n.Children);
            }
        }

        private IEnumerable<TreeNode> AllNodes(TreeNodeCollection nodes = null)
        {
            return (nodes ?? tree.Nodes).Cast<TreeNode>().SelectMany(t => new[] { t }.Concat(AllNodes(t.Nodes)));
        }

        public bool PreFilterMessage(ref Message m)
        {
            var c = Control.FromHandle(m.HWnd);
            if ((m.Msg == 0x201 || m.Msg == 0x204 || m.Msg == 0xA1) && c != this && c?.FindForm() != popup) popup.Hide();
            return false;
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (popup.Visible)
            {
                popup.Hide();
                return;
            }
            popup.Bounds = new Rectangle(PointToScreen(new Point(0, Height)), new Size(Math.Max(Width, 250), DropDownHeight));
            popup.Show(TopLevelControl);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            ControlPaint.DrawBorder(e.Graphics, ClientRectangle, Color.Gray, ButtonBorderStyle.Solid);
            TextRenderer.DrawText(e.Graphics, Text, Font, new Rectangle(4, 0, Width - 26, Height), Enabled ? ForeColor : SystemColors.GrayText, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            ControlPaint.DrawComboButton(e.Graphics, Width - 21, 1, 20, Height - 2, Enabled ? ButtonState.Normal : ButtonState.Inactive);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) popup.Dispose();
            base.Dispose(disposing);
        }
    }
}
