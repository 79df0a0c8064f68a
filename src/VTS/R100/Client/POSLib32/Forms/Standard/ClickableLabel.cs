/*
 * Custom label control that paints its own border and text and raises its own LabelClick and
 * DoubleClick events from mouse-down and mouse-up handling. OnMouseDown uses the time since the
 * last recorded press to decide whether a press is a double click. It sets lastEvent_ so the
 * matching OnMouseUp knows whether to raise LabelClick. The font and alignment setters invalidate
 * the control so OnPaint redraws with the new values.
 */
using System;
using System.Drawing;
using System.Runtime;
using System.Windows.Forms;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Standard
{
    internal class ClickableLabel : UserControl
    {
        public event EventHandler LabelClick;
        public new event EventHandler DoubleClick;
        private Font font_ = null;
        private ContentAlignment textAlignment_ = ContentAlignment.TopCenter;
        /// <summary>
        /// Starts five seconds in the past so the first press is not taken for a double click.
        /// </summary>
        private DateTime previousTime_ = DateTime.Now.AddSeconds(-5);
        private bool lastEvent_ = false;

        public ClickableLabel(Font dataFont)
        {
            font_ = dataFont;
            InitialiseComponent();
        }


        public Font LabelFont
        {
            get { return font_; }
            set
            {
                font_ = value;
                Invalidate();
            }
        }

        public ContentAlignment TextAlignment
        {
            get { return textAlignment_; }
            set
            {
                textAlignment_ = value;
                Invalidate();
            }
        }

        private void InitialiseComponent()
        {
            TabStop = true;
            this.Font = font_;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            TimeSpan doubleClickTime = TimeSpan.FromMilliseconds(SystemInformation.DoubleClickTime);
            DateTime now = DateTime.Now;
            // previousTime_ is only updated on single presses. With a 500 ms double-click time,
            // presses at 0, 300 and 450 ms therefore raise DoubleClick for both the second and the
            // third press.
            if ((now - previousTime_) <= doubleClickTime)
            {
                DoubleClick(this, EventArgs.Empty);
                lastEvent_ = true;
            }
            else
            {
                previousTime_ = now;
                lastEvent_ = false;
            }
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (!lastEvent_)
            {
                // e is in client coordinates while Bounds is in the parent's, so adding Left and
                // Top converts the point; with Left 50, a release at X 10 is tested as 60.
                bool pointWasInControl = Bounds.Contains(e.X + Left, e.Y + Top);
                if (pointWasInControl)
                {
                    LabelClick(this, EventArgs.Empty);
                }
            }
            Invalidate();
        }

        //Draws the border and the text.
        protected override void OnPaint(PaintEventArgs pe)
        {

            Graphics g = pe.Graphics;
            //Create the pens for the control contents.
            Pen p = new Pen(Color.Black);
            SolidBrush textBrush = new SolidBrush(ForeColor);
            // A new Font is built from font_ on each paint and is disposed in the finally block
            // along with the pen and brush.
            Font myFont = new Font(font_.Name, font_.Size, font_.Style);

            try
            {
                //Draw the border
                if (BorderStyle == BorderStyle.FixedSingle)
                {
                    g.DrawRectangle(p, new Rectangle(0, 0, Width - 1, Height - 1));
                }
                else if (BorderStyle == BorderStyle.Fixed3D)
                {
                    g.DrawRectangle(p, new Rectangle(0, 0, Width - 1, Height));
                }
                            
                SizeF s = g.MeasureString(Text, myFont);

                // Only the three top alignments draw text; any other value leaves the label blank.
                // TopCenter centres on both axes, so width 100 and text 40 wide give X 30. TopLeft
                // and TopRight keep a 2-pixel margin and centre vertically.
                switch (textAlignment_){
                    case System.Drawing.ContentAlignment.TopCenter: 

                        g.DrawString(Text, myFont, textBrush, (Width - s.Width) / 2.0f, (Height - s.Height) / 2.0f);
                
                        break;
                    case System.Drawing.ContentAlignment.TopLeft:

                        g.DrawString(Text, myFont, textBrush, 2, (Height - s.Height) / 2.0f);
                
                        break;
                    case System.Drawing.ContentAlignment.TopRight:
                                                
                        g.DrawString(Text, myFont, textBrush, Width - s.Width - 2, (Height - s.Height) / 2.0f);
                
                        break;
                }
                        
                
                

            }
            finally
            {
                p.Dispose();
                textBrush.Dispose();
                myFont.Dispose();
                base.OnPaint(pe);
            }
        }
    }
}
