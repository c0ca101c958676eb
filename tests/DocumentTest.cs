/*
 * Exercises DocGenerator on a small recording written to a per-test temp folder. generateSentence
 * turns capture steps into a sentence XML file, GetXPath picks the rule for the first matching
 * step, and cInsertImage appends sentences, bookmarks and step pictures to a document. The
 * constructor must change the working directory before any of these calls, and Dispose removes the
 * whole folder.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using DocGenerator;
using Xunit;

public class DocumentTest : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets its own folder.
    /// </summary>
    string m_Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    public DocumentTest()
    {
        // DocGenerator finds Common/ beside the working folder, so the tests run from tests/.
        DirectoryInfo dirRoot = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        // Climbs from the build output folder to the first ancestor that holds Common.
        while (!Directory.Exists(Path.Combine(dirRoot.FullName, "Common")))
            dirRoot = dirRoot.Parent;
        Directory.SetCurrentDirectory(Path.Combine(dirRoot.FullName, "tests"));
        // Capture is created here because WriteCapture writes rec.xml into it without creating the
        // folder.
        Directory.CreateDirectory(Path.Combine(m_Folder, "Capture"));
    }

    public void Dispose()
    {
        Directory.Delete(m_Folder, true);
    }

    /// <summary>
    /// Values are pasted in unescaped, so they must be XML-safe text; inner lands after MSAA for
    /// extra elements such as Wparam and NoOfTimes.
    /// </summary>
    internal static string Step(string action, string name, string role, string roleId, string inner = "")
    {
        return "<Step><Action>" + action + "</Action><MSAA><MsaaName>" + name + "</MsaaName><MsaaRoleText>" + role
            + "</MsaaRoleText><MsaaRoleId>" + roleId + "</MsaaRoleId></MSAA>" + inner + "</Step>";
    }

    string WriteCapture()
    {
        string strCapture = Path.Combine(m_Folder, "Capture", "rec.xml");
        // Writes four steps: a click (513) on the OK push button (role id 43), an image-only step
        // with X and Y, typing x 11 times in Age, and typing abc once in Name.
        File.WriteAllText(strCapture, "<Capture>" + Step("513", "OK", "push button", "43")
            + "<Step><Image>Step1.png</Image><X>120</X><Y>45</Y></Step>"
            + Step("2560", "Age", "editable text", "42", "<Wparam>x</Wparam><NoOfTimes>11</NoOfTimes>")
            + Step("2560", "Name", "editable text", "42", "<Wparam>abc</Wparam><NoOfTimes>1</NoOfTimes>") + "</Capture>");
        return strCapture;
    }

    [Fact]
    public void GenerateSentenceWritesTheStepsSentences()
    {
        string strCapture = WriteCapture();
        string strSentenceXml = Path.Combine(m_Folder, "sentence.xml");
        cDocument objDocument = new cDocument();
        string error;

        // The second pass checks that rerunning overwrites sentence.xml instead of adding to it.
        for (int nCall = 0; nCall < 2; nCall++)
        {
            // The return value is the last sentence, and NoOfTimes of 1 gives no count, while 11
            // gives "Type x 11 times".
            Assert.Equal("Type abc in Name", objDocument.generateSentence(strCapture, strSentenceXml, out error));
            Assert.Equal("", error);
            XmlDocument doc = new XmlDocument();
            doc.Load(strSentenceXml);
            Assert.Equal(strCapture, doc.SelectSingleNode("Document/Header/CaptureFile").InnerText);
            Assert.Equal(new[] { "Click the OK button", "Type x 11 times in Age", "Type abc in Name" },
                doc.SelectNodes("Document/Steps/Step/Sentence").Cast<XmlNode>().Select(n => n.InnerText));
            // The image-only step has no sentence of its own; its Image, X and Y are expected on
            // the click step before it.
            XmlNode nodeFirst = doc.SelectSingleNode("Document/Steps/Step");
            Assert.Equal("Step1.png|120|45", string.Join("|", new[] { "Image", "X", "Y" }.Select(s => nodeFirst.SelectSingleNode(s).InnerText)));
        }
    }

    [Fact]
    public void GenerateSentenceReportsAMissingOrUnreadableCapture()
    {
        string error;
        cDocument objDocument = new cDocument();
        // A missing capture gives an empty sentence and a non-empty error.
        Assert.Equal("", objDocument.generateSentence(Path.Combine(m_Folder, "none.xml"), Path.Combine(m_Folder, "s.xml"), out error));
        Assert.NotEqual("", error);
        // A folder passed as the capture path is also reported through error rather than thrown.
        objDocument.generateSentence(m_Folder, Path.Combine(m_Folder, "s.xml"), out error);
        Assert.NotEqual("", error);
    }

    [Fact]
    public void GetXPathGivesTheRuleOfTheFirstMatchingStep()
    {
        string strCapture = WriteCapture();
        string strSentenceXml = Path.Combine(m_Folder, "sentence.xml");
        cDocument objDocument = new cDocument();
        string error, strAction;
        XmlNode stepNode;
        objDocument.generateSentence(strCapture, strSentenceXml, out error);

        // The rule is chosen by the first step's Action 513 and MsaaRoleId 43, and stepNode is
        // that capture step.
        Assert.Equal("Rule[//Action | //MSAA/MsaaRoleId ][Action='513'][MSAA/MsaaRoleId='43']/Syntax",
            objDocument.GetXPath(strCapture, out stepNode, strSentenceXml, out strAction, out error));
        Assert.Equal("513", strAction);
        Assert.Equal("OK", stepNode.SelectSingleNode("MSAA/MsaaName").InnerText);
    }

    string WriteSentenceXml(string image)
    {
        string strSentenceXml = Path.Combine(m_Folder, "sentence.xml");
        // Only the first of the two steps carries a picture, marked at 120,45.
        File.WriteAllText(strSentenceXml, "<Document><Header><CaptureFile>" + Path.Combine(m_Folder, "Capture", "rec.xml")
            + "</CaptureFile></Header><Steps><Step><Sentence>Click the OK button</Sentence><Image>" + image
            + "</Image><X>120</X><Y>45</Y></Step><Step><Sentence>Type abc in Name</Sentence></Step></Steps></Document>");
        return strSentenceXml;
    }

    [Fact]
    public void InsertImageInWordAppendsSentencesBookmarksAndPictures()
    {
        // The picture folder is named rec to match the capture file rec.xml named in the header.
        string strImageFolder = Path.Combine(m_Folder, "Image", "rec");
        Directory.CreateDirectory(strImageFolder);
        // A plain white picture lets the pixel checks below find the mark.
        using (Bitmap bmpStep = new Bitmap(200, 100))
        {
            using (Graphics objGraphics = Graphics.FromImage(bmpStep))
                objGraphics.Clear(Color.White);
            bmpStep.Save(Path.Combine(strImageFolder, "Step1.png"), ImageFormat.Png);
        }
        string strDoc = Path.Combine(m_Folder, "steps.doc");
        string error;
        cInsertImage objInsertImage = new cInsertImage();

        objInsertImage.InsertImageInWord(strDoc, WriteSentenceXml("Step1.png"), out error);
        Assert.Equal("", error);
        // The second call appends, so bookmarks run Step1 to Step4 across both calls, one per
        // sentence, and the text holds the sequence twice.
        objInsertImage.InsertImageInWord(strDoc, WriteSentenceXml("Step1.png"), out error);
        Assert.Equal("", error);

        // The saved document is read back as XML with Text, Bookmark and Picture elements.
        XElement xDocument = XDocument.Load(strDoc, LoadOptions.PreserveWhitespace).Root;
        string strText = xDocument.Element("Text").Value;
        Assert.Equal(new[] { "Step1", "Step2", "Step3", "Step4" }, xDocument.Elements("Bookmark").Select(x => (string)x.Attribute("Name")));
        // A picture is the character U+FFFC of the text.
        string[] arrCall = { "Click the OK button", "\uFFFC", "Type abc in Name" };
        Assert.Equal(arrCall.Concat(arrCall), strText.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
        // The first Picture is base64 image data; black at 120,45 and white at 119,44 show a mark
        // drawn from the step's X,Y.
        using (Bitmap bmpPicture = new Bitmap(new MemoryStream(Convert.FromBase64String(xDocument.Element("Picture").Value))))
        {
            Assert.Equal(Color.Black.ToArgb(), bmpPicture.GetPixel(120, 45).ToArgb());
            Assert.Equal(Color.White.ToArgb(), bmpPicture.GetPixel(119, 44).ToArgb());
        }

        // A sentence that names an image which does not exist must set error.
        objInsertImage.InsertImageInWord(strDoc, WriteSentenceXml("Step9.png"), out error);
        Assert.NotEqual("", error);
        // A document that can't be opened is reported, not thrown.
        objInsertImage.InsertImageInWord(m_Folder, WriteSentenceXml("Step1.png"), out error);
        Assert.NotEqual("", error);
    }
}
