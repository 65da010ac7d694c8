/*
 * Keeps an ordered list of Image objects and adds nothing beyond List<Image>.
 */
using System.Collections.Generic;
using System.Drawing;

namespace CoolPrintPreview
{
    class PageImageList : List<Image>
    {
        public PageImageList()
        {
        }
    }
}
