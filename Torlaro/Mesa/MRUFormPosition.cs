using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Mesa
{
    /// <summary>
    /// Remembers where a dialog was last shown: the form's position and size are restored, under
    /// its section name, when it loads and stored when it closes. The positions of all sections
    /// are kept in one file of the user's application data.
    /// </summary>
    public class MRUFormPosition
    {
        private static Dictionary<string, Rectangle> _positions;
        private readonly Form _form;
        private readonly string _section;

        public MRUFormPosition(Form form, string section)
        {
            _form = form;
            _section = section;
            _form.Load += OnFormLoad;
            _form.FormClosed += OnFormClosed;
        }

        /// <summary>
        /// When set, only the position is restored and the form keeps its designed size.
        /// </summary>
        public bool IgnoreSize { get; set; }

        private static string FilePath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Torlaro", "FormPositions.xml");
            }
        }

        private static Dictionary<string, Rectangle> Positions
        {
            get
            {
                if (_positions == null)
                {
                    _positions = new Dictionary<string, Rectangle>(StringComparer.OrdinalIgnoreCase);
                    try
                    {
                        if (File.Exists(FilePath))
                        {
                            XmlDocument doc = new XmlDocument();
                            doc.Load(FilePath);
                            foreach (XmlElement e in doc.DocumentElement.ChildNodes)
                            {
                                _positions[e.GetAttribute("name")] = new Rectangle(int.Parse(e.GetAttribute("x")), int.Parse(e.GetAttribute("y")),
                                    int.Parse(e.GetAttribute("width")), int.Parse(e.GetAttribute("height")));
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // An unreadable file only loses the remembered positions.
                    }
                }
                return _positions;
            }
        }

        private void OnFormLoad(object sender, EventArgs e)
        {
            Rectangle bounds;
            if (!Positions.TryGetValue(_section, out bounds))
            {
                return;
            }
            if (IgnoreSize)
            {
                bounds.Size = _form.Size;
            }
            // A position that lies on no screen any more (a removed monitor) is not restored.
            foreach (Screen screen in Screen.AllScreens)
            {
                if (screen.WorkingArea.IntersectsWith(bounds))
                {
                    _form.StartPosition = FormStartPosition.Manual;
                    _form.Bounds = bounds;
                    break;
                }
            }
        }

        private void OnFormClosed(object sender, FormClosedEventArgs e)
        {
            // A minimized or maximized form stores its normal bounds.
            Positions[_section] = _form.WindowState == FormWindowState.Normal ? _form.Bounds : _form.RestoreBounds;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                XmlDocument doc = new XmlDocument();
                XmlElement root = doc.CreateElement("positions");
                doc.AppendChild(root);
                foreach (KeyValuePair<string, Rectangle> pos in Positions)
                {
                    XmlElement e2 = doc.CreateElement("form");
                    e2.SetAttribute("name", pos.Key);
                    e2.SetAttribute("x", pos.Value.X.ToString());
                    e2.SetAttribute("y", pos.Value.Y.ToString());
                    e2.SetAttribute("width", pos.Value.Width.ToString());
                    e2.SetAttribute("height", pos.Value.Height.ToString());
                    root.AppendChild(e2);
                }
                doc.Save(FilePath);
            }
            catch (Exception)
            {
                // Positions that cannot be written are only lost.
            }
        }
    }
}
