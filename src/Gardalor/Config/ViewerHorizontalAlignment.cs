/*
 * Horizontal viewer alignment; Center is 1 and Stretch is 3, as in ViewerVerticalAlignment.
 */
using System.Diagnostics.CodeAnalysis;
using System.CodeDom.Compiler;

namespace Gardalor.Config
{
    public enum ViewerHorizontalAlignment
    {
        Left    = 0,
        Center  = 1,
        Right   = 2,
        Stretch = 3
    }
}
