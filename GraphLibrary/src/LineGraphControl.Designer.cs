using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GraphLib;

namespace GraphLibrary
{
    public interface IQuavaRenGraph
    {
        void Init();
    }

    partial class LineGraphControl
    {
        
        private System.ComponentModel.IContainer components;
        public PlotterDisplayEx Graph;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.Graph = new GraphLib.PlotterDisplayEx();
            this.SuspendLayout();
            // 
            // Graph
            // 
            this.Graph.BackColor = System.Drawing.Color.Transparent;
            this.Graph.BackgroundColorBot = System.Drawing.Color.White;
            this.Graph.BackgroundColorTop = System.Drawing.Color.White;
            this.Graph.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.Graph.DashedGridColor = System.Drawing.Color.DarkGray;
            this.Graph.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Graph.DoubleBuffering = false;
            this.Graph.Location = new System.Drawing.Point(0, 0);
            this.Graph.Margin = new System.Windows.Forms.Padding(0);
            this.Graph.Name = "Graph";
            this.Graph.PlaySpeed = 0.5F;
            this.Graph.Size = new System.Drawing.Size(133, 123);
            this.Graph.SolidGridColor = System.Drawing.Color.DarkGray;
            this.Graph.TabIndex = 0;
			
            // 
            // LineGraphControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.Graph);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "LineGraphControl";
            this.Size = new System.Drawing.Size(133, 123);
            this.ResumeLayout(false);
        }

       
    }
}
