using System;
using System.IO;
using CImageCapture;
using DocGenerator;
using ExtraNodeRemoval;

namespace Example
{
    /// <summary>
    /// Starts the three parts the way the recording program would. Run it from this folder, so
    /// that DocGenerator finds ../Common.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length == 3 && args[0] == "capture")
            {
                // Takes count numbered screenshots into the folder, which ends in a separator.
                CCapture objCapture = new CCapture();
                objCapture.ImagePath = args[1];
                objCapture.SetCounter(true);
                for (int nStep = 1; nStep <= Convert.ToInt32(args[2]); nStep++)
                {
                    long ImgHeight, ImgWidth;
                    objCapture.Update(out ImgHeight, out ImgWidth);
                    Console.WriteLine("Step{0}.png: {1} x {2}", nStep, ImgWidth, ImgHeight);
                }
            }
            else if (args.Length == 4 && args[0] == "document")
            {
                // The pictures are found in Image/<name>/ beside Capture/<name>.xml, by its full path.
                string strCapture = Path.GetFullPath(args[1]);
                string error;
                new Optimizer().OptimizedXml(strCapture);
                Console.WriteLine(new cDocument().generateSentence(strCapture, args[2], out error));
                if (error != "")
                    Console.WriteLine("Error: " + error);
                new cInsertImage().InsertImageInWord(args[3], args[2], out error);
                if (error != "")
                    Console.WriteLine("Error: " + error);
            }
            else
            {
                Console.WriteLine("Usage: Example capture <folder/> <count> | Example document <Capture/name.xml> <sentence.xml> <document>");
            }
        }
    }
}
