using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using log4net;

namespace DorroTo.ScreenCapture
{
    /// <summary>
    /// Interop class to GDIStuff
    /// </summary>
    internal class GDIStuff
    {
        #region Predefined constants

        /// <summary>
        /// Used as the raster operation for BitBlt.
        /// </summary>
        public const int SRCCOPY = 0x00CC0020; /* dest = source */

        #endregion

        /// <summary>
        /// A DC from CreateDC is released with DeleteDC.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateDC(
           IntPtr lpszDriver, // driver name 
           string lpszDevice, // device name
           IntPtr lpszOutput, // not used; must be NULL 
           IntPtr lpInitData); // optional printer data
        

        [DllImport("gdi32.dll")]
        public static extern IntPtr DeleteDC(IntPtr hDc);

        /// <summary>
        /// Takes any GDI object handle despite the parameter name, such as a bitmap from
        /// CreateCompatibleBitmap.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr DeleteObject(IntPtr hDc);

        [DllImport("gdi32.dll")]
        public static extern bool BitBlt(IntPtr hdcDest, // handle to destination DC
           int xDest,  // x-coord of destination upper-left corner
           int yDest,  // y-coord of destination upper-left corner
           int wDest,  // width of destination rectangle
           int hDest,  // height of destination rectangle
           IntPtr hdcSource, // handle to source DC
           int xSrc,   // x-coordinate of source upper-left corner
           int ySrc,   // y-coordinate of source upper-left corner
           int RasterOp // raster operation code
           );



        /// <summary>
        /// The bitmap should be compatible with the source DC; a bitmap made from a fresh memory DC
        /// is monochrome.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr
        CreateCompatibleBitmap(
        IntPtr hdc,
        int nWidth,
        int nHeight
        );

        [DllImport("gdi32.dll")]
        public static extern IntPtr
        CreateCompatibleDC(
            IntPtr hdc
            );

        /// <summary>
        /// Returns the previously selected object, which is selected back before the DC is deleted.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr bmp);

 
    }

}
