// Stand-in for the GraphLib plotting control that LineGraphControl wraps: only the members that
// GraphLibrary uses. It paints its background in a gradient from the top colour to the bottom
// colour and a grid in its solid and dashed grid colours; that is all it draws.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GraphLib
{
    public class DataSource
    {
        public Color GraphColor { get; set; }
    }

    public class PlotterDisplayEx : UserControl
    {
        private const int GridCells = 8;

        public Color BackgroundColorTop { get; set; }
        public Color BackgroundColorBot { get; set; }
        public Color SolidGridColor { get; set; }
        public Color DashedGridColor { get; set; }
        public float PlaySpeed { get; set; }
        public List<DataSource> DataSources { get; } = new List<DataSource>();

        public bool DoubleBuffering
        {
            get { return DoubleBuffered; }
            set { DoubleBuffered = value; }
        }

        /// <summary>
        /// The grid's outer and middle lines are solid, the others dashed.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle area = ClientRectangle;
            if (area.Width > 0 && area.Height > 0)
            {
                using (LinearGradientBrush background = new LinearGradientBrush(area, BackgroundColorTop, BackgroundColorBot, LinearGradientMode.Vertical))
                using (Pen solid = new Pen(SolidGridColor))
                using (Pen dashed = new Pen(DashedGridColor) { DashStyle = DashStyle.Dash })
                {
                    e.Graphics.FillRectangle(background, area);
                    for (int i = 0; i <= GridCells; i++)
                    {
                        Pen pen = i % (GridCells / 2) == 0 ? solid : dashed;
                        int x = area.Left + i * (area.Width - 1) / GridCells;
                        int y = area.Top + i * (area.Height - 1) / GridCells;
                        e.Graphics.DrawLine(pen, x, area.Top, x, area.Bottom - 1);
                        e.Graphics.DrawLine(pen, area.Left, y, area.Right - 1, y);
                    }
                }
            }
            base.OnPaint(e);
        }
    }
}
