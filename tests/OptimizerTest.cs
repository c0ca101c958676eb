/*
 * Checks that Optimizer.OptimizedXml rewrites a recording file in place. Of the leading image-only
 * steps only the last is kept, a 513 then 6 pair on the same menu item keeps only 513, and two
 * typing steps on the same field merge their Wparam text. A 513 then 515 pair on the same button
 * keeps only 515. A path that does not exist is left alone, and no file is created.
 */
using System.IO;
using System.Linq;
using System.Xml;
using ExtraNodeRemoval;
using Xunit;

public class OptimizerTest
{
    [Fact]
    public void OptimizedXmlCleansTheRecordingInPlace()
    {
        string strFile = Path.GetTempFileName();
        File.WriteAllText(strFile, "<Capture>"
            + "<Step><Image>Step1.png</Image></Step><Step><Image>Step2.png</Image></Step>"
            + DocumentTest.Step("513", "File", "menu item", "12") + DocumentTest.Step("6", "File", "menu item", "12")
            + DocumentTest.Step("2560", "Name", "editable text", "42", "<Wparam>a</Wparam><NoOfTimes>1</NoOfTimes>")
            + DocumentTest.Step("2560", "Name", "editable text", "42", "<Wparam>b</Wparam><NoOfTimes>1</NoOfTimes>")
            + DocumentTest.Step("513", "OK", "push button", "43") + DocumentTest.Step("515", "OK", "push button", "43")
            + "<Step><Image>Step3.png</Image></Step></Capture>");

        new Optimizer().OptimizedXml(strFile);

        XmlDocument doc = new XmlDocument();
        doc.Load(strFile);
        XmlNodeList steps = doc.DocumentElement.SelectNodes("Step");
        // Image-only steps have no Action, so they show as empty strings in the expected order.
        Assert.Equal(new[] { "", "513", "2560", "515", "" },
            steps.Cast<XmlNode>().Select(s => s.SelectSingleNode("Action")?.InnerText ?? ""));
        Assert.Equal("Step2.png", steps[0].SelectSingleNode("Image").InnerText);
        // The two 2560 steps each typed once, a then b, and merging them gives "ab".
        Assert.Equal("ab", steps[2].SelectSingleNode("Wparam").InnerText);
        File.Delete(strFile);
    }

    [Fact]
    public void OptimizedXmlLeavesAMissingFileAlone()
    {
        // The random name is never created, so the file is missing when OptimizedXml runs.
        string strFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        new Optimizer().OptimizedXml(strFile);
        Assert.False(File.Exists(strFile));
    }
}
