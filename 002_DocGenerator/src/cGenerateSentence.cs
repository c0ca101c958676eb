using System;
using System.Linq;
using System.Xml;
using System.Collections.Specialized;

namespace DocGenerator
{
    class cGenerateSentence
    {
        /// <summary>
        /// The rule text is split on '|'; parts starting with '$' are placeholders whose last
        /// character is dropped, the rest is copied literally. Example: "Click |$MsaaName$| button"
        /// with MsaaName "OK" gives "Click OK button".
        /// </summary>
        public string GenerateSentence(string strSentWithSymbol, XmlNode stepNode, NameValueCollection col_Keywords, NameValueCollection col_Data, out string error)
        {
            char[] arrSent = { '|' };
            string[] arrTempSent;
            string strOut = "";
            string strTempValue = "";
            string strTempKey = "";
            string strValue = "";

            error = "";
            try
            {
                arrTempSent = strSentWithSymbol.Split(arrSent, StringSplitOptions.RemoveEmptyEntries);

                foreach (string strTemp in arrTempSent)
                {
                    // Checks for any symbol present in the sentence or any word
                    if (strTemp.Substring(0, 1).Equals("$"))
                    {
                        // Strip of $  sign from the sentnce to get the Keyword      
                        strTempKey = strTemp.Substring(1, strTemp.Length - 2);
                        strTempValue = "";

                        // To get the Value of the corresponding Keyword from collection col_Data
                        strValue = col_Data.Get(strTempKey);
                        if (strValue != null)
                        {
                            XmlNode childNode = stepNode.SelectSingleNode(strValue);

                            // A step missing the mapped child throws NullReferenceException, which
                            // ends the loop and keeps the partial sentence.
                            strTempValue = childNode.InnerText;
                        }
                        // An unknown key adds nothing.
                        strOut += strTempValue;
                    }
                    else strOut += strTemp;
                }
            }
            
                // Catch Exceptions
            
            catch (Exception ex)
            {
                error = ex.Message;
            }

            string strReplace = "";
            string strSpace = "  ";
            string strSingle = " ";
             
            // If a count of exactly one, " 1 times", is found in the sentence (not "11 times")
            if (strOut.Contains(" 1 times"))
            {
                // Replace "1 time" with empty space 
                strOut = strOut.Replace(" 1 times", strReplace);

                // Replace double spaces with single space
                strOut = strOut.Replace(strSpace, strSingle);
            }
            return strOut;
        }
    }
}
