/*
 * Draws a label as a filled pill shape: a left half-disc, a middle rectangle and a right
 * half-disc, each as high as the control. The fill colour lives in its own field, exposed through
 * a replacement BackColor property. Both the property setter and OnPaint keep the base Label's
 * background transparent, so the base paint only adds the text on top of the shape.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;


namespace SeldaNia.Classes
{
    public class RoundLabel : System.Windows.Forms.Label
    {
        /// <summary>
        /// Fill colour for the shape. The base BackColor is forced to Transparent, so this field is
        /// the only place the visible colour is kept.
        /// </summary>
        System.Drawing.Color myBackColor = Color.Lime;
        public RoundLabel()
        {
            SetStyle(ControlStyles.UserPaint, true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle rectangle = new Rectangle(0, 0, this.Width - 1, this.Height);
            // The call rewrites rectangle to the middle section, so the brush below spans only
            // that part. Both brush colours are the same, so the fill is solid.
            GraphicsPath path = GetRoundRectPath(ref rectangle);
            LinearGradientBrush linearGrBrush = new LinearGradientBrush(rectangle, myBackColor, myBackColor, LinearGradientMode.Horizontal);
            e.Graphics.FillPath(linearGrBrush, path);
            linearGrBrush.Dispose();
            path.Dispose();
            rectangle.Inflate(-10, 0);
            base.BackColor = Color.Transparent;
            base.OnPaint(e);
        }

        private static GraphicsPath GetRoundRectPath(ref Rectangle rect)
        {
            GraphicsPath path = new GraphicsPath();

            float diameter = rect.Height;
            float radius = diameter / 2;
            float X = rect.X + radius;
            // Example: a 101-wide, 30-high label gives rect (0,0,100,30). That makes diameter 30,
            // radius 15, X 15 and Width 68, so the middle rectangle covers 15..83. The right pie
            // at 68 draws its right half from 83 to 98.
            float Width = rect.X + rect.Width - diameter - 2; ;
            float Y = rect.Y;
            float Height = rect.Y + diameter;
            RectangleF rectangle = new RectangleF(X, Y, Width, Height);

            path.AddPie(rect.X, Y, diameter, diameter, 270, -180);
            path.AddRectangle(rectangle);
            path.AddPie(Width, Y, diameter, diameter, 270, 180);

            // The caller's rectangle is rewritten to the middle part, because it is passed by ref.
            // It stays at least 1 wide, as the brush built from it needs a width.
            rect.X = (int)X;
            rect.Y = (int)Y;
            rect.Width = System.Math.Max((int)Width - 2, 1);

            path.CloseFigure();
            return path;

        }



        /// <summary>
        /// Hides Label.BackColor, so setting the colour through this property changes the shape
        /// fill while the base background stays transparent.
        /// </summary>
        public new Color BackColor
        {
            get
            {
                return myBackColor;
            }

            set
            {
                myBackColor = value;
                base.BackColor = Color.Transparent;
                UpdateStyles();
            }
        } 
    }
}
