/* Stand-in for the Windows desktop's User32.dll and GDI32.dll: built by gcc during the build of
 * CImageCapture as libUser32.so and libGDI32.so, where Mono looks for those DLLs. The screen is a
 * device and is not rebuilt; only the functions that CCapture.CaptureScreen calls are here.
 * A bitmap is a libgdiplus bitmap, the form Mono's Image.FromHbitmap takes. SystemParametersInfo
 * gives no work area, so the caller falls back to the X display's size, and BitBlt copies no
 * pixels, so a capture is a blank picture of the screen's size. */
#include <dlfcn.h>
#include <stddef.h>

#define PIXEL_FORMAT_32BPP_RGB 0x00022009

typedef int (*CreateBitmapFromScan0)(int, int, int, int, void *, void **);
typedef int (*DisposeImage)(void *);

static void *GdiPlus(const char *name)
{
    static void *library;
    if (library == NULL)
        library = dlopen("libgdiplus.so.0", RTLD_NOW);
    return library == NULL ? NULL : dlsym(library, name);
}

int GetDesktopWindow(void) { return 1; }
int GetWindowDC(int hWnd) { return 1; }
void ReleaseDC(int hWnd, int hDC) { }
int SystemParametersInfo(int action, int param, void *rect, int winIni) { return 0; }
int CreateCompatibleDC(int hdc) { return 2; }
int DeleteDC(int hdc) { return 1; }
void *SelectObject(int hdc, void *hObject) { return NULL; }
int BitBlt(int hdcDest, int xDest, int yDest, int width, int height, int hdcSrc, int xSrc, int ySrc, int rop) { return 1; }

void *CreateCompatibleBitmap(int hdc, int width, int height)
{
    CreateBitmapFromScan0 create = (CreateBitmapFromScan0)GdiPlus("GdipCreateBitmapFromScan0");
    void *bitmap = NULL;
    if (create == NULL || create(width, height, 0, PIXEL_FORMAT_32BPP_RGB, NULL, &bitmap) != 0)
        return NULL;
    return bitmap;
}

int DeleteObject(void *hObject)
{
    DisposeImage dispose = (DisposeImage)GdiPlus("GdipDisposeImage");
    return dispose != NULL && hObject != NULL && dispose(hObject) == 0;
}
