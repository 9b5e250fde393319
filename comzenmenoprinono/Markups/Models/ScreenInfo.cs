/*
 * Holds a screen's width, height and size class. Only the size class can change after
 * construction.
 */
using com.zenmeno.prinono.Markups.Enums;

namespace com.zenmeno.prinono.Markups.Models
{
    public class ScreenInfo
    {
        public ScreenInfo(int width, int height, eScreenSizes screenSize)
        {
            ScreenSize = screenSize;
            Width = width;
            Height = height;
        }

        public eScreenSizes ScreenSize { get; set; }

        public int Width { get; } = 0;

        public int Height { get; } = 0;
    }
}
