/*
 * Captures the desktop work area into numbered PNG files in a folder. A caller sets ImagePath, and
 * each Update call makes sure the folder exists, raises a per-instance counter and hands a file
 * name to CaptureScreen. CaptureScreen copies the screen pixels with GDI into a memory bitmap,
 * saves it through SaveImageAs and then frees the GDI handles in Cleanup. The saved image's height
 * and width come back through out parameters, or zero when saving fails, and SetCounter restarts
 * the numbering.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace CImageCapture
{
    internal enum UINT
    {
        /// <summary>
        /// Index passed to SystemParametersInfo to ask for the work area, the screen area not
        /// covered by the taskbar.
        /// </summary>
        SPI_GETWORKAREA = 0x0030
    }

    internal enum RASTER
    {
        /// <summary>
        /// Raster operation for BitBlt that copies the source pixels unchanged.
        /// </summary>
        SRCCOPY = 0x00CC0020
    }

    public class CCapture
    {
        /// <summary>
        /// Folder prefix for saved files; it is joined to the file name with no separator added, so
        /// it needs a trailing separator, e.g. "C:\shots\" gives "C:\shots\Step1.png".
        /// </summary>
        public string ImagePath
        {
            set
            {
                mainPath = value;
            }

            get
            {
                return mainPath;
            }
        }

        /// <summary>
        /// Takes one screenshot; the out values are the saved image size, or 0 and 0 when saving
        /// failed.
        /// </summary>
        public void Update(out long ImgHeight, out long ImgWidth)
        {
            CaptureDesk(out ImgHeight, out ImgWidth);
        }

        /// <summary>
        /// Passing false leaves the counter unchanged; after a reset the next capture is numbered 1
        /// again.
        /// </summary>
        public void SetCounter(bool Set)
        {
            if (Set == true)
            {
                //画像の連番カウンターをリセットします。
                m_CountImage = 0;
            }
        }

        private void CaptureDesk(out long ImgHeight, out long ImgWidth)
        {
            // A failure to create the folder is swallowed, so the capture still runs and the save
            // then fails into zero sizes.
            if (Directory.Exists(ImagePath) == false)
                CreateFolder(ImagePath);

            // Incremented before use, so the first file of a run is Step1.png.
            m_CountImage += 1;
            CaptureScreen(ImagePath + "Step" + m_CountImage + ".png", System.Drawing.Imaging.ImageFormat.Png, out ImgHeight, out ImgWidth);
        }

        [DllImport("User32.dll")]
        public static extern int SystemParametersInfo(int WorkArea, int uiParam, out Rectangle rectWorkingArea, int fWinIni);

        [DllImport("User32.dll")]
        public static extern int GetForegroundWindow();

        [DllImport("User32.dll")]
        public static extern int GetDesktopWindow();

        [DllImport("User32.dll")]
        //引数には、DCを取得するウィンドウのウィンドウハンドルを指定します。HDC
        //タイトルバー等を含むウィンドウ全体のデバイスコンテキストを取得します。
        public static extern int GetWindowDC(int hWnd);

        [DllImport("User32.dll")]
        //ウィンドウのクライアント領域のデバイスコンテキストを取得  
        public static extern int GetDC(int hWnd);

        [DllImport("User32.dll")]
        //デバイスコンテキストを開放
        public static extern void ReleaseDC(int hWnd, int hDC);

        [DllImport("User32.dll")]
        //ウィンドウの境界ボックスを構成する座標を取得   ウィンドウのサイズを取得
        public static extern int GetWindowRect(int hWnd, out Rectangle rect);

        [DllImport("User32.dll")]
        //指定されたウィンドウの親のハンドルを取得
        public static extern int GetParent(int hWnd);

        [DllImport("User32.dll")]
        //指定されたウィンドウが指定された親ウィンドウの子ウィンドウであるかどうかを確認
        public static extern bool IsChild(int hParent, int hChild);

        [DllImport("User32.dll")]
        //指定された親ウィンドウのすべての子ウィンドウに先頭にある子ウィンドウのウィンドウハンドルを参照
        public static extern int GetTopWindow(int hWnd);

        [DllImport("User32.dll")]
        //指定されたビットマップを含むリソースから、指定されたモジュールのインスタンスに関連付けられたビットマップを読み込みます。
        public static extern int LoadBitmap(int inst, string fileName);

        [DllImport("User32.dll")]
        //指定されたイメージを読み込みます。
        public static extern int LoadImage(int handle, string fileName, int imgType, int width, int height, int extra);

        [DllImport("GDI32.dll")]
        //srcDC から desDC へビットブロックを転送
        public static extern bool BitBlt(int hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, int hdcSrc, int nXSrc, int nYSrc, int dwRop);

        [DllImport("GDI32.dll")]
        //デバイスに依存するビットマップを作成
        public static extern IntPtr CreateCompatibleBitmap(int hdc, int nWidth, int nHeight);

        [DllImport("GDI32.dll")]
        //デバイスコンテキストを作成
        public static extern int CreateCompatibleDC(int hdc);

        [DllImport("GDI32.dll")]
        //デバイスコンテキストを削除
        public static extern bool DeleteDC(int hdc);

        [DllImport("GDI32.dll")]
        //GDI オブジェクトを削除
        public static extern bool DeleteObject(IntPtr hObject);

        [DllImport("GDI32.dll")]
        //指定されたデバイスに関するデバイス固有の情報を取得
        public static extern int GetDeviceCaps(int hdc, int nIndex);

        [DllImport("GDI32.dll")]
        //指定されたデバイスコンテキスト (DC) に指定されたオブジェクトを選択
        public static extern IntPtr SelectObject(int hdc, IntPtr hgdiobj);

        // GDI
        [DllImport("GDI32+.dll")]
        //指定されたファイルから Image オブジェクトを生成
        public static extern IntPtr FromFile(string FILENAME, bool color);

        [DllImport("Kernel32.dll")]
        //指定されたモジュールの実行ファイルのパスを取得
        public static extern string GetModuleFileName(int hModule, string FileName, int FileSize);

        public void CaptureScreen(string FileName, System.Drawing.Imaging.ImageFormat imgFormat, out long ImgHeight, out long ImgWidth)
        {
            try
            {
                Rectangle TaskBounds;
                TaskBounds = new Rectangle();

                ImgHeight = 0;
                ImgWidth = 0;

                IntPtr hBitmap;
                int hdcDest;
                // The source DC covers the whole desktop window; the memory DC made from it is the
                // target the pixels are copied into.
                int hdcSrc = GetWindowDC(GetDesktopWindow());
                hdcDest = CreateCompatibleDC(hdcSrc);

                int nX = 0;
                int nY = 0;
                int nXSrc;
                int nYSrc;

                // A zero result means the work area could not be read, and the primary screen
                // bounds are used instead.
                int Result = SystemParametersInfo((int)UINT.SPI_GETWORKAREA, 0, out TaskBounds, 0);

                if (Result != 0)
                {
                    nX = TaskBounds.Left;
                    nY = TaskBounds.Top;
                    // The work area arrives as a Win32 RECT, so the fields read as Width and
                    // Height hold the right and bottom edges; subtracting left and top gives the
                    // size, e.g. left 0, top 0, right 1920, bottom 1040 gives 1920 by 1040.
                    nXSrc = TaskBounds.Width - nX;
                    nYSrc = TaskBounds.Height - nY;
                }
                else
                {
                    // In this fallback the copy starts at 0,0, since nX and nY keep their initial
                    // zero.
                    Rectangle rcBounds = Screen.PrimaryScreen.Bounds;
                    nXSrc = rcBounds.Width;
                    nYSrc = rcBounds.Height;
                }

                hBitmap = CreateCompatibleBitmap(hdcSrc, nXSrc, nYSrc);
                // The bitmap must be selected into the memory DC first, because BitBlt draws into
                // whatever bitmap that DC holds.
                SelectObject(hdcDest, hBitmap);
                BitBlt(hdcDest, 0, 0, nXSrc, nYSrc, hdcSrc, nX, nY, (int)RASTER.SRCCOPY);
                SaveImageAs(hBitmap, FileName, imgFormat, out ImgHeight, out ImgWidth);
                // Runs after saving, so the GDI bitmap is only deleted once the managed image has
                // been written.
                Cleanup(hBitmap, hdcSrc, hdcDest);
            }

            catch (System.FormatException)
            {
                ImgHeight = 0;
                ImgWidth = 0;
                return;
            }
        }

        private void SaveImageAs(IntPtr hBitmap, string fileName, System.Drawing.Imaging.ImageFormat imageFormat, out long ImgHeight, out long ImgWidth)
        {
            try
            {
                // Both bitmaps are freed here, also when the save fails.
                using (Image imgScreen = Image.FromHbitmap(hBitmap))
                using (Bitmap im = new Bitmap(imgScreen, imgScreen.Width, imgScreen.Height))
                {
                    im.Save(fileName, imageFormat);

                    // These are set only after Save returns, so a failed save leaves both sizes at
                    // zero through the catch.
                    ImgHeight = im.Height;
                    ImgWidth = im.Width;
                }
            }
            catch (Exception)
            {
                ImgHeight = 0;
                ImgWidth = 0;
                return;
            }
        }

        private void Cleanup(IntPtr hBitmap, int hdcSrc, int hdcDest)
        {
            try
            {
                // Each handle is freed by the call matching how it was made: the window DC is
                // released, the memory DC and bitmap are deleted.
                ReleaseDC(GetDesktopWindow(), hdcSrc);
                DeleteDC(hdcDest);
                DeleteObject(hBitmap);
            }
            catch (Exception)
            {
            }
        }

        private void CreateFolder(string path)
        {
            try
            {
                Directory.CreateDirectory(ImagePath);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Number used in the next file name; it only grows until SetCounter(true) resets it.
        /// </summary>
        private int m_CountImage;
        private string mainPath;
    }
}
