/*
 * Checks LineGraphControl on a real Form: how its PlotterDisplayEx is docked, immediate repaint,
 * colour schemas, play speed and error logging. GraphOnForm adds the control to the form before
 * filling it with empty DataSource objects. Each test disposes its form with using. The colour
 * tests expect schema colours to be given to data sources by index.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GraphLib;
using GraphLibrary;
using Xunit;

namespace Tests
{
    public class GraphTests
    {
        private static LineGraphControl GraphOnForm(Form form, int sources)
        {
            LineGraphControl graph = new LineGraphControl { Dock = DockStyle.Fill };
            form.Controls.Add(graph);
            for (int i = 0; i < sources; i++)
                graph.Graph.DataSources.Add(new DataSource());
            return graph;
        }

        [Fact]
        public void FormShowsThePlotterDockedAndRefreshGraphRepaintsAtOnce()
        {
            using (Form form = new Form())
            {
                LineGraphControl graph = GraphOnForm(form, 0);
                // Show creates the window handles that the paint check needs.
                form.Show();
                Assert.Same(graph, graph.Graph.Parent);
                Assert.Equal(graph.ClientRectangle, graph.Graph.Bounds);
                bool painted = false;
                graph.Graph.Paint += (sender, e) => painted = true;
                // painted is true as soon as the call returns, so RefreshGraph paints
                // synchronously instead of only invalidating.
                graph.RefreshGraph();
                Assert.True(painted);
            }
        }

        [Fact]
        public void ApplyColorSchemaRecoloursEverySourceModuloThePalette()
        {
            using (Form form = new Form())
            {
                LineGraphControl graph = GraphOnForm(form, 9);
                graph.ApplyColorSchema(GraphColorSchema.BLUE);
                PlotterDisplayEx plotter = graph.Graph;
                Assert.Equal(Color.LightPink, plotter.DataSources[6].GraphColor);
                Assert.Equal(Color.Red, plotter.DataSources[7].GraphColor);
                Assert.Equal(Color.Orange, plotter.DataSources[8].GraphColor);
                Assert.Equal(Color.Navy, plotter.BackgroundColorTop);
                Assert.Equal(Color.FromArgb(0, 0, 64), plotter.BackgroundColorBot);
                Assert.Equal(Color.Blue, plotter.SolidGridColor);
                Assert.Equal(Color.Blue, plotter.DashedGridColor);
            }
        }

        [Fact]
        public void GraphLineColorFollowsTheSchemaLastApplied()
        {
            using (Form form = new Form())
            {
                LineGraphControl graph = GraphOnForm(form, 0);
                // Before any ApplyColorSchema, the control reports pure green, (0, 255, 0), for
                // index 3.
                Assert.Equal(Color.FromArgb(0, 255, 0), graph.GetGraphLineColor(3));
                graph.ApplyColorSchema(GraphColorSchema.GRAY);
                Assert.Equal(Color.Navy, graph.GetGraphLineColor(17));
            }
        }

        [Fact]
        public void SetPlaySpeedSetsThePlottersSpeed()
        {
            using (Form form = new Form())
            {
                LineGraphControl graph = GraphOnForm(form, 0);
                graph.SetPlaySpeed(3);
                Assert.Equal(3f, graph.Graph.PlaySpeed);
            }
        }

        [Fact]
        public void ExceptionInApplyColorSchemaIsLoggedToBothFilesAndKeepsTheSchema()
        {
            string[] logs = { "GraphLibrary.log", "GraphLibrary.error.log" };
            for (int i = 0; i < logs.Length; i++)
            {
                logs[i] = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, logs[i]);
                // Deleting both logs first means any NullReferenceException text found later came
                // from this test.
                File.Delete(logs[i]);
            }
            using (Form form = new Form())
            {
                LineGraphControl graph = GraphOnForm(form, 1);
                graph.ApplyColorSchema(GraphColorSchema.BLUE);
                // A null source makes recolouring fail inside ApplyColorSchema, and the call below
                // still returns normally, so the exception is logged rather than thrown.
                graph.Graph.DataSources.Add(null);
                graph.ApplyColorSchema(GraphColorSchema.GRAY);
                // Orange is what BLUE gives index 1, so the failed GRAY call left the BLUE colours
                // in place.
                Assert.Equal(Color.Orange, graph.GetGraphLineColor(1));
            }
            // Both files are named after the GraphLibrary assembly and sit in the program's base
            // folder.
            foreach (string log in logs)
                Assert.Contains("NullReferenceException", File.ReadAllText(log));
        }
    }
}
