/*
 * Checks that CCapture grabs the primary screen at its full size. Update saves numbered StepN.png
 * files under ImagePath and reports the height and width through its out parameters. A folder path
 * that cannot be created yields zero for both sizes. CaptureScreen saves one named file in the
 * format it is given. The first test depends on call order, because SetCounter(true) before Update
 * is what makes the numbering start again at 1.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using CImageCapture;
using Xunit;

public class CaptureTest
{
    [Fact]
    public void UpdateSavesNumberedStepsOfTheScreensSize()
    {
        // The folder name ends in a separator because the test appends "Step2.png" directly to it,
        // and the folder is not created here, so Update must create it.
        string strFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + Path.DirectorySeparatorChar;
        CCapture objCapture = new CCapture { ImagePath = strFolder };
        long ImgHeight, ImgWidth;
        objCapture.SetCounter(true);
        objCapture.Update(out ImgHeight, out ImgWidth);
        // After the counter is reset, two updates give Step1 and Step2, so the check on Step2.png
        // below confirms that the counter advanced.
        objCapture.Update(out ImgHeight, out ImgWidth);

        Assert.Equal(Screen.PrimaryScreen.Bounds.Size, new Size((int)ImgWidth, (int)ImgHeight));
        using (Bitmap bmpStep = new Bitmap(strFolder + "Step2.png"))
        {
            Assert.Equal(new Size((int)ImgWidth, (int)ImgHeight), bmpStep.Size);
        }
        // Step1.png is deleted, then the counter is reset and one update is made; Step1 must
        // reappear and Step3 must not exist, which shows that the reset restarts at 1 rather than
        // continuing from 3.
        File.Delete(strFolder + "Step1.png");
        objCapture.SetCounter(true);
        objCapture.Update(out ImgHeight, out ImgWidth);
        Assert.True(File.Exists(strFolder + "Step1.png"));
        Assert.False(File.Exists(strFolder + "Step3.png"));
        Directory.Delete(strFolder, true);
    }

    [Fact]
    public void UpdateWhereTheFolderCannotBeMadeGivesNoSize()
    {
        string strFile = Path.GetTempFileName();
        // The path sits under an existing temp file, where no folder can be made, and Update is
        // expected to return 0 and 0 rather than throw.
        CCapture objCapture = new CCapture { ImagePath = strFile + Path.DirectorySeparatorChar };
        long ImgHeight, ImgWidth;
        objCapture.Update(out ImgHeight, out ImgWidth);
        Assert.Equal(0, ImgHeight);
        Assert.Equal(0, ImgWidth);
        File.Delete(strFile);
    }

    [Fact]
    public void CaptureScreenSavesTheNamedFileInTheFormat()
    {
        string strFile = Path.GetTempFileName();
        long ImgHeight, ImgWidth;
        // The temp file has a .tmp extension, so checking RawFormat shows that the format comes
        // from the argument and not from the file name.
        new CCapture().CaptureScreen(strFile, ImageFormat.Jpeg, out ImgHeight, out ImgWidth);
        using (Image imgSaved = Image.FromFile(strFile))
        {
            Assert.Equal(ImageFormat.Jpeg, imgSaved.RawFormat);
            Assert.Equal(new Size((int)ImgWidth, (int)ImgHeight), imgSaved.Size);
        }
        File.Delete(strFile);
    }
}
