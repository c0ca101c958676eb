using System;
using System.Collections.Specialized;

namespace DocGenerator
{
    class cLoadCollection
    {
        /// <summary>
        /// /LoadCollections will load the collections with the keywords to be searched in Rule.xml
        /// and the data nodes used to replace the symbols in a sentence.
        /// </summary>
        protected internal void LoadCollections(NameValueCollection col_Keywords, NameValueCollection col_Data)
        {
            // Creates the Hashtable of keys to be used in InputXml 
            col_Keywords.Add("Action", "Action");
            // Keyword order is the order keys are added to the rule XPath.
            col_Keywords.Add("MSAA/MsaaRoleId", "MSAA/MsaaRoleId");

            // Creates Hashtable of values to be used in Sentence for replacing the symbols
            col_Data.Add("MsaaName", "MSAA/MsaaName");
            col_Data.Add("MsaaRoleText", "MSAA/MsaaRoleText");
            col_Data.Add("Wparam", "Wparam");
            col_Data.Add("NoOfTimes", "NoOfTimes");
            
        }
    }
}
