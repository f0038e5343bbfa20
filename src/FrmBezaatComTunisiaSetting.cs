/*
 * Edits AppSettings in a PropertyGrid. Mapster first copies session.Config into a fresh object, so
 * grid edits touch only that copy until OK.
 */
using Mapster;
using Sunny.UI;
using System.Drawing;
using System.Windows.Forms;

namespace Obsalin
{
    // The Other options dialog: edits a copy of the session's settings and writes it back on OK.
    public class FrmBezaatComTunisiaSetting : UIForm
    {
        /// <summary>
        /// Set only by the OK click, so after the dialog closes the caller can tell whether
        /// settings were written back.
        /// </summary>
        public bool IsOK;

        public FrmBezaatComTunisiaSetting(AppSession session)
        {
            var settings = session.Config.Adapt<AppSettings>();
            var grid = new PropertyGrid { Name = "Grid", Dock = DockStyle.Fill, SelectedObject = settings, ToolbarVisible = false };
            var ok = new Button { Name = "BtnOK", Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            ok.Click += (s, e) =>
            {
                // Adapt with a destination maps the values into the existing session.Config
                // object, so every holder of that reference sees the new values.
                settings.Adapt(session.Config);
                IsOK = true;
            };
            Text = BaseConfig<TranslationTexts>.Current.OtherOptions;
            ClientSize = new Size(460, 420);
            Controls.Add(grid);
            Controls.Add(ok);
            AcceptButton = ok;
        }
    }
}
