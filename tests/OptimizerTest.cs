using System.IO;
using System.Linq;
using System.Xml;
using ExtraNodeRemoval;
using Xunit;

public class OptimizerTest
{
    static string Step(string action, string name, string role, string inner = "")
    {
        return "<Step><Action>" + action + "</Action><MSAA><MsaaName>" + name + "</MsaaName><MsaaRoleText>"
            + role + "</MsaaRoleText></MSAA>" + inner + "</Step>";
    }

    [Fact]
    public void OptimizedXmlCleansTheRecordingInPlace()
    {
        string strFile = Path.GetTempFileName();
        File.WriteAllText(strFile, "<Capture>"
            + "<Step><Image>Step1.png</Image></Step><Step><Image>Step2.png</Image></Step>"
            + Step("513", "File", "menu item") + Step("6", "File", "menu item")
            + Step("2560", "Name", "editable text", "<Wparam>a</Wparam><NoOfTimes>1</NoOfTimes>")
            + Step("2560", "Name", "editable text", "<Wparam>b</Wparam><NoOfTimes>1</NoOfTimes>")
            + Step("513", "OK", "push button") + Step("515", "OK", "push button")
            + "<Step><Image>Step3.png</Image></Step></Capture>");

        new Optimizer().OptimizedXml(strFile);

        XmlDocument doc = new XmlDocument();
        doc.Load(strFile);
        XmlNodeList steps = doc.DocumentElement.SelectNodes("Step");
        Assert.Equal(new[] { "", "513", "2560", "515", "" },
            steps.Cast<XmlNode>().Select(s => s.SelectSingleNode("Action")?.InnerText ?? ""));
        Assert.Equal("Step2.png", steps[0].SelectSingleNode("Image").InnerText);
        Assert.Equal("ab", steps[2].SelectSingleNode("Wparam").InnerText);
        File.Delete(strFile);
    }

    [Fact]
    public void OptimizedXmlLeavesAMissingFileAlone()
    {
        string strFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        new Optimizer().OptimizedXml(strFile);
        Assert.False(File.Exists(strFile));
    }
}
