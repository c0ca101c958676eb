/*
 * Locates the rule file and reads sentences from it. GetRuleFile looks for Rule.xml in a Common
 * folder beside the current working directory and returns its path. RuleMatch loads that file on
 * each call, runs an XPath against its root and returns the first hit's text. Both report failure
 * through the out error string and return an empty string, so callers must check error.
 */
using System;
using System.Linq;
using System.Xml;
using System.IO;

namespace DocGenerator
{
    class cRuleMatch
    {
        XmlDocument ruleDoc = new XmlDocument();
        XmlNode ruleRoot = null;

        public string RuleMatch(string strXPath, string rulePath, out string error)
        {
            error = "";
            string strSentence = "";
            XmlNode matchNode = null;

            try
            {
                // Reloading on each call replaces whatever the shared ruleDoc held, so edits to
                // Rule.xml between calls take effect.
                ruleDoc.Load(rulePath);
                //gets the root node
                ruleRoot = ruleDoc.DocumentElement;

                // The path is relative to the root: Rule[//Action |
                // //MSAA/MsaaRoleId][Action='Click']/Syntax picks the Syntax under the first Rule
                // whose Action is Click; the leading // predicate tests the whole document.
                matchNode = ruleRoot.SelectSingleNode(strXPath);

                // No match leaves an empty result with no error, which lets the caller fall back
                // to a broader query.
                if (matchNode != null)
                {
                    strSentence = matchNode.InnerText;
                }

            }
            // Catch Exceptions
            catch (System.Xml.XPath.XPathException ex)
            {
                error = ex.Message;
            }
            catch (FileNotFoundException)
            {
                error = "Rule.xml file not found";
            }
            catch (XmlException ex)
            {
                error = ex.Message;
            }
            catch (ArgumentException)
            {
                error = "Rule File not found";
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            return strSentence;
        }

        /// <summary>
        /// /GetRuleFile get the path of the Rule.xml
        /// <returns>it returns the Rule.xml path with file name</returns>
        protected internal string GetRuleFile(out string error)
        {
            string strPath = "";
            bool sucessDir = false;
            bool fileExist = false;
            error = "";

            try
            {
                // get the current directory
                string strCurDir = Directory.GetCurrentDirectory();

                // get the parent directory
                DirectoryInfo objDirParent = Directory.GetParent(strCurDir);
                

                // get the child directory
                string[] arrDir = Directory.GetDirectories(objDirParent.ToString());

                // Check for each directory
                foreach (string strDir in arrDir)
                {
                    // A drive root such as C:\ already ends in a separator, giving C:\Common;
                    // C:\Tools gives C:\Tools\Common. The match is exact and case-sensitive.
                    if (objDirParent.ToString().EndsWith("\\"))
                    {
                        sucessDir = Object.Equals(strDir, objDirParent + "Common");
                    }
                    else
                    {
                        sucessDir = Object.Equals(strDir, objDirParent + Path.DirectorySeparatorChar.ToString() + "Common");
                    }

                    // If Common Directory is found
                    if (sucessDir)
                    {
                        //get all the files from the directory
                        string[] arrFile = Directory.GetFiles(strDir);
                        
                        foreach (string strFile in arrFile)
                        {
                            // Only an exact, case-sensitive Rule.xml counts; a Common folder
                            // without it throws below.
                            fileExist = Object.Equals(strFile, strDir + Path.DirectorySeparatorChar + "Rule.xml");

                            // If XML file is found
                            if (fileExist)
                            {
                                strPath = strFile;
                                return strPath;
                            }
                        }
                        // If file not present , through exception
                        throw new FileNotFoundException();
                    }                    
                }
            }
            // Catch Exceptions
            catch (DirectoryNotFoundException)
            {
                error = "Directory is not found";
            }
            catch (FileNotFoundException)
            {
                error = "Rule File is not found";
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            // Reached with an empty path and no error when no Common folder exists.
            return strPath;
        }
    }
}
