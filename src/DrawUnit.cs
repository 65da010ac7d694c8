/*
 * Bundles back and fore colours, text and a font in public fields; the font starts null.
 */
using System.Windows.Forms;
using System.Drawing;

public class DrawUnit {
   public Color BackColor = Color.White;
   public Color ForeColor = Color.Black;
   public string Text = "";
   public Font Font = null;
}
