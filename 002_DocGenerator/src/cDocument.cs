using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using System.Xml;
using System.IO;

namespace DocGenerator
{   public class cDocument
    {
        /// <summary>
        /// Keys are element names used in the rule XPath; values are XPaths selected relative to
        /// each input Step. Filled by LoadCollections on every generateSentence call.
        /// </summary>
        NameValueCollection col_Keywords = new NameValueCollection();
        NameValueCollection col_Data = new NameValueCollection();
        /// <summary>
        /// XmlResolver is null so loading the input file does not fetch external DTDs or entities.
        /// </summary>
        XmlDocument xmlDoc = new XmlDocument() { XmlResolver = null };
        XmlDocument document = new XmlDocument();
        XmlNode processRoot = null;
        cRuleMatch objRuleMatch = new cRuleMatch();
        cGenerateSentence objGenerateSentence = new cGenerateSentence();
        CwriteDocument objCWriteDocument = new CwriteDocument();
        cCreateXml objCreateXml = new cCreateXml();
        string m_RulePath = "";

        /// <summary>
        /// /generateSentence is a public method used to generate sentence from the given inputxml
        /// on the basis of Rule.xml
        /// <returns></returns>
        public string generateSentence(string inputXmlFile, string sentenceXml, out string error)
        {
            cLoadCollection objLoadCollection = new cLoadCollection();
            string strSyntax = "Rule[//";
            XmlNode syntaxNode = null;
            string strSymbol = "";
            XmlNodeList stpnodes = null;
            string strKey = "";
            string strValue = "";
            int KeyCounter = 0;
            string strOut = "";
            error = "";

            // Recreates the sentence XML with an empty Header/CaptureFile and Steps on every call,
            // so earlier steps in that file are discarded.
            objCreateXml.createXml(sentenceXml);
                      
            // The shared collections are emptied first, since NameValueCollection.Add would append a
            // second value under an existing key on a repeat call.
            col_Keywords.Clear();
            col_Data.Clear();
            objLoadCollection.LoadCollections(col_Keywords, col_Data);

            try
            {
                xmlDoc.Load(inputXmlFile);
                processRoot = xmlDoc.DocumentElement; 
                
                // Get the Rule file path from Rule file
                m_RulePath = objRuleMatch.GetRuleFile(out error);

                // Every later writeDocument, RuleMatch and GenerateSentence call overwrites error,
                // so after the loop only the last step's error is visible.
                if (error == "")
                {
                    // Reads each Step of the given input xml
                    stpnodes = processRoot.SelectNodes("Step");

                    foreach (XmlNode stepNode in stpnodes)
                    {
                        XmlNode actionnode = stepNode.SelectSingleNode("Action");

                        if (actionnode == null)
                        {
                            // Steps with no Action are still written, with an empty sentence, so
                            // their image and coordinates reach the sentence XML.
                            objCWriteDocument.writeDocument("", stepNode, inputXmlFile, sentenceXml, out error);
                            continue;
                        }

                        // The XPath builders are reset per step; KeyCounter also counts across
                        // keywords, so the match check below only succeeds once both keywords are
                        // found.
                        strSyntax = "Rule[//";
                        strSymbol = "";
                        KeyCounter = 0;
                        string strAction = "";

                        // one by one for each node in  Step
                        for (int KeyIndex = 0; KeyIndex < col_Keywords.Count; KeyIndex++)
                        {                            
                            strKey = col_Keywords.GetKey(KeyIndex);
                            strValue = col_Keywords.Get(KeyIndex);                            
                            syntaxNode = stepNode.SelectSingleNode(strValue);

                            if (syntaxNode != null)
                            {
                                // Iterates the selected node's children but appends the parent's
                                // text once per child, so an element with one text child adds
                                // exactly one predicate.
                                foreach (XmlNode innerNode in syntaxNode)
                                {                                    
                                    // creates the Xpath
                                    if (strSyntax.Equals("Rule[//"))
                                        strSyntax += strKey + " |";
                                    else
                                        strSyntax += " //" + strKey + " |";

                                    // Values are quoted with single quotes; a value containing an
                                    // apostrophe makes an invalid XPath, which RuleMatch reports
                                    // as an error.
                                    strSymbol = strSymbol + "[" + strKey + "='" + syntaxNode.InnerText + "']";
                                    
                                    if (strKey.Equals("Action"))
                                        strAction = syntaxNode.InnerText;
                                    KeyCounter++;
                                }
                            }
                        
                            // If more than one  element found in a step.
                            if (KeyCounter > 1)
                            {                                
                                // Example: "Rule[//Action | //MSAA/MsaaRoleId |" gets "]", then
                                // the "|" two places from the end is removed, giving
                                // "Rule[//Action | //MSAA/MsaaRoleId ]" followed by the predicates
                                // and "/Syntax".
                                strSyntax += "]";
                                strSyntax = strSyntax.Remove(strSyntax.Length - 2, 1);
                                strSyntax = strSyntax + strSymbol + "/Syntax";

                                string strSentWithSymbol = objRuleMatch.RuleMatch(strSyntax, m_RulePath, out error);

                                // If RuleMatch not found than check with Action and MSAA/Role Id
                                if (strSentWithSymbol.Length ==0)
                                {
                                    // Fallback: match the Action with a rule whose role id is the
                                    // literal ALL.
                                    strSyntax = "Rule[//Action | //MSAA/MsaaRoleId ]";
                                    strSyntax = strSyntax + "[Action='" + strAction + "']";
                                    strSyntax += "[MSAA/MsaaRoleId='ALL']/Syntax";

                                    strSentWithSymbol = objRuleMatch.RuleMatch(strSyntax, m_RulePath, out error);
                                }
                                
                                // An empty rule result yields an empty sentence, and the step is
                                // still written when no error is raised; a rule error is kept.
                                if (error == "")
                                    strOut = objGenerateSentence.GenerateSentence(strSentWithSymbol, stepNode, col_Keywords, col_Data, out error);
                                                              
                                if (error == "")
                                {                                    
                                    objCWriteDocument.writeDocument(strOut, stepNode, inputXmlFile, sentenceXml, out error);                                    
                                }
                               
                            }
                        }
                    }
                }
            }            
            catch (System.Xml.XmlException ex)
            {
                error = ex.Message;
            }
            catch (System.ArgumentException)
            {

                error = "File not found";                
            }
            catch (FileNotFoundException)
            {
                error = " InputXml or SentenceXml missing";                
            }

            catch (DirectoryNotFoundException)
            {
                error = "Folder is not found";
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }        
            // Returns only the sentence of the last step processed; the per-step sentences live in
            // the sentence XML.
            return strOut;
        }

        /// <summary>
        /// GetXPath will return the XPath of match node 
        /// </summary>       
        /// <returns>return Xpath</returns>
        public string GetXPath(string inputXmlFile,out XmlNode stepNode , string sentenceXml, out string strAction, out string error)
        {
            stepNode = null;
            strAction = "";
            error = "";
            XmlNodeList stpnodes = null;
            string strSyntax = "Rule[//";
            string strSymbol = "";
            string strKey = "";
            string strValue = "";
            int KeyCounter = 0;

            XmlNode syntaxNode;

           // Reads each  node of the input xml
            stpnodes = processRoot.SelectNodes("Step");
               
            // Returns the XPath of the first step where two keywords match; stepNode then holds
            // that step. If none match, it returns the last step's partial XPath.
            foreach (XmlNode stepNodeTmp in stpnodes)
            {
                stepNode = stepNodeTmp;

                XmlNode actionnode = stepNode.SelectSingleNode("Action");
                
                if (actionnode == null)
                {
                    // Like generateSentence, appends Action-less steps to the sentence XML, so
                    // calling both writes such steps twice.
                    objCWriteDocument.writeDocument("", stepNode, inputXmlFile, sentenceXml, out error);
                    continue;
                }
                strSyntax = "Rule[//";
                strSymbol = "";                
                KeyCounter = 0;
                
               // check Xml with all possiblities from likeliest to least likely
                for (int KeyIndex = 0; KeyIndex < col_Keywords.Count; KeyIndex++)
                {                    
                    strKey = col_Keywords.GetKey(KeyIndex);
                    strValue = col_Keywords.Get(KeyIndex);
                    
                    // Selects the named node as mentioned in col_Keywords
                    syntaxNode = stepNode.SelectSingleNode(strValue);

                    // if syntax node is found
                    if (syntaxNode != null)
                    {
                        foreach (XmlNode innerNode in syntaxNode)
                        {                            
                            // creates the Xpath
                            if (strSyntax.Equals("Rule[//"))
                                strSyntax += strKey + " |";
                            else
                                strSyntax += " //" + strKey + " |";

                            strSymbol = strSymbol + "[" + strKey + "='" + syntaxNode.InnerText + "']";

                            // Mantain value of Action for making compound xpath
                            if (strKey.Equals("Action"))
                                strAction = syntaxNode.InnerText;
                            
                            // Count for number of node matched in the Step
                            KeyCounter++;
                        }
                    }

                   // if more than one keyword is matched
                    if (KeyCounter > 1)
                    {
                        strSyntax += "]";
                        strSyntax = strSyntax.Remove(strSyntax.Length - 2, 1);
                        strSyntax = strSyntax + strSymbol + "/Syntax";
                       
                        return strSyntax;
                    }
                }
            }
            return strSyntax;
        }
    }
}
