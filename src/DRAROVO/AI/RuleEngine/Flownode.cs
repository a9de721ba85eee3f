/*
 * Paints one element of a flow diagram onto a Graphics surface, choosing the shape from Type.
 * Disease and Symptom nodes are drawn inside Location with Purename centred. Link and Arrow nodes
 * ignore Location and use the From and To points instead. A caller sets the public fields and then
 * calls Draw.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace DRAROVO.AI.RuleEngine
{
    public class Flownode
    {
        public int Level = 0;
        public NodeStyle Type = NodeStyle.None;
        public int Links = 0;
        public string Name = "";
        public string Purename = "";

        public Rectangle Location = new Rectangle(0,0,1,1);
        public Point From = new Point();
        public Point To = new Point();
        public Color BrushColor = Color.Black;
        public Color Background = Color.White;
        public float BoardWidth = 1;

        public void Draw(Graphics g)
        {
            // A new font is created on each call and disposed at the end of Draw, so the caller
            // does not own it.
            Font font = new Font("宋体", 10);
            SizeF sf = g.MeasureString(Purename, font);
            switch (Type)
            {
                case NodeStyle.Disease:
                    g.FillEllipse(new SolidBrush(Background), Location);
                    g.DrawEllipse(new Pen(Color.Gray), Location);
                    // Centres the text: with Location at X=100 and Width=80, and a measured text
                    // width of 30, the string starts at 100+40-15=125.
                    g.DrawString(Purename, font, new SolidBrush(BrushColor), Location.X + Location.Width / 2 - sf.Width / 2, Location.Y + Location.Height / 2 - sf.Height / 2);
                    break;
                case NodeStyle.Link:
                    g.DrawLine(new Pen(BrushColor, BoardWidth), From, To);
                    // Draws an 11×11 dot whose centre is the To point, marking the end of the
                    // link.
                    g.FillEllipse(new SolidBrush(BrushColor), new Rectangle(To.X - 5, To.Y - 5, 11, 11));
                    break;
                case NodeStyle.Symptom:
                    g.FillRectangle(new SolidBrush(Background), Location);
                    // A white BrushColor would make the border invisible on a white background, so
                    // the outline switches to gray in that case.
                    g.DrawRectangle(new Pen((BrushColor == Color.White) ? Color.Gray : BrushColor, BoardWidth), Location);
                    g.DrawString(Purename, font, new SolidBrush(BrushColor), Location.X + Location.Width / 2 - sf.Width / 2, Location.Y + Location.Height / 2 - sf.Height / 2);
                    break;
                case NodeStyle.Arrow:
                    // Builds a triangle with its tip at To and a vertical base 20 pixels tall
                    // centred on From.
                    Point[] pa = new Point[3];
                    pa[0].X = To.X;
                    pa[0].Y = To.Y;
                    pa[1].X = From.X;
                    pa[1].Y = From.Y - 10;
                    pa[2].X = From.X;
                    pa[2].Y = From.Y + 10;

                    g.FillPolygon(new SolidBrush(Background), pa);
                    g.DrawPolygon(new Pen(BrushColor), pa);
                    break;
            }
            font.Dispose();
        }
    }
}
