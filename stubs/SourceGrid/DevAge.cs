// Stand-in for SourceGrid (its DevAge helpers, written from the callers in 002_QuadaRen): the
// value passed with a value-changing event, and the border drawn around the grid's active cell.
using System;
using System.Drawing;

namespace DevAge.ComponentModel
{
    public class ValueEventArgs : EventArgs
    {
        public ValueEventArgs(object value)
        {
        }
    }
}

namespace DevAge.Drawing
{
    /// <summary>A border of one width and colour; it is a value, so a changed copy must be set back.</summary>
    public struct RectangleBorder
    {
        internal int Width;
        internal Color Color;

        public void SetWidth(int width)
        {
            Width = width;
        }

        public void SetColor(Color color)
        {
            Color = color;
        }
    }
}
