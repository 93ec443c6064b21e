/*
 * Wraps one PlotterDisplayEx, docked to fill the control, and switches it among seven fixed color
 * themes. ApplyColorSchema picks a palette array, colors each existing data source from it by
 * cycling through the entries, sets the background and grid colors, and records the theme in
 * m_curColorSchema. GetGraphLineColor reads that recorded theme back to return the palette color
 * for a line index, so its answers match the lines' colors once ApplyColorSchema has run.
 * Exceptions inside ApplyColorSchema are logged through the shared static logger instead of
 * reaching the caller; SetPlaySpeed and RefreshGraph pass straight through to the graph.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CustomLogger;
using GraphLib;
using System.Reflection;

namespace GraphLibrary
{
    /// <summary>
    /// Each value selects one palette array plus a background and grid color set in
    /// ApplyColorSchema. DARK_GREEN is the value 0, so it is also what an unset field of this type
    /// holds.
    /// </summary>
    public enum GraphColorSchema
    {
        DARK_GREEN,
        WHITE,
        BLUE,
        GRAY,
        RED,
        LIGHT_BLUE,
        BLACK,
    }

    public partial class LineGraphControl : UserControl,IQuavaRenGraph
    {
        /// <summary>
        /// Static, so every instance writes through this one logger.
        /// </summary>
        private static ILogger m_logger = MyLogFactory.GetInstance(LoggerType.TWO_FILES).GetLogger(Assembly.GetExecutingAssembly(), typeof(LineGraphControl));
        /// <summary>
        /// All seven entries are the same green, so every line drawn in this theme gets one color
        /// no matter its index.
        /// </summary>
        private Color[] DARK_GREEN_THEME_PALETTE = new Color[]{ Color.FromArgb(000,255,000), 
                                                            Color.FromArgb(000,255,000),
                                                            Color.FromArgb(000,255,000),
                                                            Color.FromArgb(000,255,000),
                                                            Color.FromArgb(000,255,000),
                                                            Color.FromArgb(000,255,000),
                                                            Color.FromArgb(000,255,000)};
        /// <summary>
        /// Holds the same seven colors, in the same order, as LIGHT_BLUE_THEME_PALETTE; the two
        /// themes differ only in background and grid colors.
        /// </summary>
        private Color[] WHITE_THEME_PALETTE = new Color[] { Color.DarkRed,
            Color.DarkSlateGray,
            Color.DarkCyan,
            Color.DarkGreen,
            Color.DarkBlue ,
            Color.DarkMagenta,
            Color.DeepPink};

        private Color[] BLUE_THEME_PALETTE = new Color[] { Color.Red,
                                                            Color.Orange,
                                                            Color.Yellow,
                                                            Color.LightGreen,
                                                            Color.Blue, 
                                                            Color.DarkSalmon,
                                                            Color.LightPink};
        /// <summary>
        /// Sixteen entries against seven in every other palette, so lines repeat colors only after
        /// the sixteenth source.
        /// </summary>
        private Color[] GRAY_THEME_PALETTE = new Color[] { Color.Crimson,
                                                            Color.Navy,
                                                            Color.Lime, 
                                                            Color.Purple, 
                                                            Color.Olive, 
                                                            Color.Orange, 
                                                            Color.Teal, 
                                                            Color.Brown,
                                                            Color.DarkOrchid,
                                                            Color.SteelBlue, 
                                                            Color.Tomato, 
                                                            Color.DeepSkyBlue, 
                                                            Color.Pink, 
                                                            Color.Aqua, 
                                                            Color.DarkKhaki, 
                                                            Color.Magenta};
        private Color[] RED_THEME_PALETTE = new Color[] { Color.White,
            Color.Yellow,
            Color.DarkCyan,
            Color.DarkGreen,
            Color.DarkBlue,
            Color.DarkMagenta,
            Color.DeepPink};

        private Color[] LIGHT_BLUE_THEME_PALETTE = new Color[] { Color.DarkRed,
            Color.DarkSlateGray,
            Color.DarkCyan,
            Color.DarkGreen,
            Color.DarkBlue ,
            Color.DarkMagenta,
            Color.DeepPink};

        private Color[] BLACK_THEME_PALETTE = new Color[] { Color.FromArgb(255,0,0),
            Color.FromArgb(0,255,0),
            Color.FromArgb(255,255,0),
            Color.FromArgb(64,64,255),
            Color.FromArgb(0,255,255),
            Color.FromArgb(255,0,255),
            Color.FromArgb(255,128,000)};
        /// <summary>
        /// Starts as DARK_GREEN by enum default even though the designer gives the graph white
        /// backgrounds, so before the first ApplyColorSchema call, GetGraphLineColor reports green
        /// colors that the graph is not showing.
        /// </summary>
        private GraphColorSchema m_curColorSchema;

        /// <summary>
        /// Builds the child graph with the designer's white backgrounds and dark gray grids; no
        /// theme is applied here.
        /// </summary>
        public LineGraphControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Recolors only the data sources present at the time of the call, so sources added later
        /// keep whatever color they were given unless this runs again. The method makes no redraw
        /// call of its own.
        /// </summary>
        public void ApplyColorSchema(GraphColorSchema schema)
        {
            try
            {
                Color[] palette = null;

                // A value outside the declared members matches no case, so the graph's colors are
                // left as they were.
                switch (schema)
                {
                    case GraphColorSchema.DARK_GREEN:
                        palette = DARK_GREEN_THEME_PALETTE;
                        // Colors cycle by index modulo the palette length, e.g. with nine sources
                        // under BLUE (seven entries), source 7 gets palette[0] Red and source 8
                        // gets palette[1] Orange.
                        for (int i = 0; i < Graph.DataSources.Count; i++)
                        {
                            Graph.DataSources[i].GraphColor = palette[i % palette.Length];
                        }
                        Graph.BackgroundColorTop = Color.FromArgb(0, 64, 0);
                        Graph.BackgroundColorBot = Color.FromArgb(0, 64, 0);
                        Graph.SolidGridColor = Color.FromArgb(0, 128, 0);
                        Graph.DashedGridColor = Color.FromArgb(0, 128, 0);
                        break;
                    case GraphColorSchema.WHITE:
                        palette = WHITE_THEME_PALETTE;
                        for (int i = 0; i < Graph.DataSources.Count; i++)
                        {
                            Graph.DataSources[i].GraphColor = palette[i % palette.Length];
                        }
                        Graph.BackgroundColorTop = Color.White;
                        Graph.BackgroundColorBot = Color.White;
                        Graph.SolidGridColor = Color.LightGray;
                        Graph.DashedGridColor = Color.LightGray;
                        break;
                    case GraphColorSchema.BLUE:
                        palette = BLUE_THEME_PALETTE;
                        for (int i = 0; i < Graph.DataSources.Count; i++)
                        {
                            Graph.DataSources[i].GraphColor = palette[i % palette.Length];
                        }
                        Graph.BackgroundColorTop = Color.Navy;
                        Graph.BackgroundColorBot = Color.FromArgb(0, 0, 64);
                        Graph.SolidGridColor = Color.Blue;
                        Graph.DashedGridColor = Color.Blue;
                        break;
                    case GraphColorSchema.GRAY:
                        palette = GRAY_THEME_PALETTE;
                        for (int i = 0; i < Graph.DataSources.Count; i++)
                        {
                            Graph.DataSources[i].GraphColor = palette[i % palette.Length];
                        }
                        Graph.BackgroundColorTop = Color.LightGray;
                        Graph.BackgroundColorBot = Color.LightGray;
                        Graph.SolidGridColor = Color.Gray;
                        Graph.DashedGridColor = Color.Gray;
                        break;
                    case GraphColorSchema.RED:
                        palette = RED_THEME_PALETTE;
                        for (int i = 0; i < Graph.DataSources.Count; i++)
                        {
                            Graph.DataSources[i].GraphColor = palette[i % palette.Length];
                        }
                        Graph.BackgroundColorTop = Color.DarkRed;
                        Graph.BackgroundColorBot = Color.Black;
                        Graph.SolidGridColor = Color.Red;
                        Graph.DashedGridColor = Color.Red;
                        break;
                    case GraphColorSchema.LIGHT_BLUE:
                        palette = LIGHT_BLUE_THEME_PALETTE;
                        for (int i = 0; i < Graph.DataSources.Count; i++)
                        {
                            Graph.DataSources[i].GraphColor = palette[i % palette.Length];
                        }
                        Graph.BackgroundColorTop = Color.White;
                        Graph.BackgroundColorBot = Color.FromArgb(183,183,255);
                        Graph.SolidGridColor = Color.Blue;
                        Graph.DashedGridColor = Color.Blue;
                        break;
                    case GraphColorSchema.BLACK:
                        palette = BLACK_THEME_PALETTE;
                        for (int i = 0; i < Graph.DataSources.Count; i++)
                        {
                            Graph.DataSources[i].GraphColor = palette[i % palette.Length];
                        }
                        Graph.BackgroundColorTop = Color.Black;
                        Graph.BackgroundColorBot = Color.Black;
                        Graph.SolidGridColor = Color.DarkGray;
                        Graph.DashedGridColor = Color.DarkGray;
                        break;
                }
                // Reached only if the switch completed; if an exception is thrown partway, some
                // lines or backgrounds may already be recolored while the previously recorded
                // theme stays in place.
                m_curColorSchema = schema;
            }
            catch (Exception e)
            {
                // Swallows the exception after logging, so the caller cannot tell that the theme
                // was not fully applied.
                m_logger.Error(e);
            }
        }

        /// <summary>
        /// The int is widened to the graph's floating-point PlaySpeed, so fractional speeds such as
        /// the designer's 0.5 cannot be set through this method.
        /// </summary>
        public void SetPlaySpeed(int playSpeed)
        {
            this.Graph.PlaySpeed = playSpeed;            
        }

        /// <summary>
        /// Uses the same index-modulo-length rule as ApplyColorSchema, so for index i it returns
        /// the color assigned to DataSources[i] under the last applied theme. The index must be
        /// zero or more: in C# a negative index gives a negative remainder and therefore an
        /// out-of-range array index.
        /// </summary>
        public Color GetGraphLineColor(int index)
        {
            Color[] palette = null;

            try
            {
                // Maps the recorded theme back to its palette array without changing the graph
                // itself.
                switch (m_curColorSchema)
                {
                    case GraphColorSchema.DARK_GREEN:
                        palette = DARK_GREEN_THEME_PALETTE;break;
                    case GraphColorSchema.WHITE:
                        palette = WHITE_THEME_PALETTE; break;
                    case GraphColorSchema.BLUE:
                        palette = BLUE_THEME_PALETTE; break;
                    case GraphColorSchema.GRAY:
                        palette = GRAY_THEME_PALETTE; break;
                    case GraphColorSchema.RED:
                        palette = RED_THEME_PALETTE; break;
                    case GraphColorSchema.LIGHT_BLUE:
                        palette = LIGHT_BLUE_THEME_PALETTE; break;
                    case GraphColorSchema.BLACK:
                        palette = BLACK_THEME_PALETTE; break;
                }
            }
            catch (Exception e)
            {
                m_logger.Error(e);                
            }

            // Sits outside the try block, so an exception here reaches the caller instead of being
            // logged; e.g. index 9 under GRAY (sixteen entries) returns palette[9], SteelBlue.
            return palette[index % palette.Length];
        }

        /// <summary>
        /// Control.Refresh invalidates the graph and repaints it at once, which lets callers show
        /// color changes made by ApplyColorSchema.
        /// </summary>
        public void RefreshGraph()
        {
            this.Graph.Refresh();
        }
        /// <summary>
        /// Empty body that satisfies IQuavaRenGraph. Derived controls override it to add their own
        /// setup.
        /// </summary>
        public virtual void Init()
        {
        }
    }
}
