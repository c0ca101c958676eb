using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Xml;
using System.Collections.Generic;
using Word = Microsoft.Office.Interop.Word;

namespace DocGenerator
{
    class CwriteDocument
    {
        XmlDocument document = new XmlDocument();
        XmlNode docRoot = null;

        /// <summary>
        /// /WriteDocument adds a step with its sentence, image and coordinates to the sentence xml
        /// <returns></returns>
        public string writeDocument(string strSentence, XmlNode stepNode, string inputXmlFile, string sentenceXml, out string error)
        {            
            //loads the input xml document
            document.Load(sentenceXml);

            //gets the root node
            docRoot = document.DocumentElement;

            error = "";

            XmlNode nodeSteps = null;
            XmlNode nodeHeader = null;
            XmlNode nodeCaptureFile = null;

            XmlNode nodeStep = null;
            XmlNode sentenceNode = null;
            XmlNode imageNode = null;

            // Used to make X and Y coordinates Element for image
            XmlNode cordinateX = null;
            XmlNode cordinateY = null;

            // X and Y coordinates of the input step
            XmlNode stepCordinateX = null;
            XmlNode stepCordinateY = null;

            // Gets Child nodes from Steps node.
            nodeSteps = docRoot.SelectSingleNode("Steps");

            // Gets Child nodes from Header node.
            nodeHeader = docRoot.SelectSingleNode("Header");

            // Gets Child nodes from Header node.
            nodeCaptureFile = nodeHeader.SelectSingleNode("CaptureFile");

            // Creates the Step node,Sentence node and Image node
            nodeStep = document.CreateElement("Step");
            sentenceNode = document.CreateElement("Sentence");
            imageNode = document.CreateElement("Image");
            
            // Creates the Cordinate X and Y in the Image node
            cordinateX = document.CreateElement("X");
            cordinateY = document.CreateElement("Y");

            // Image node of the input step
            XmlNode nodeStepToCopy = stepNode.SelectSingleNode("Image");

            // Sets the sentence text
            sentenceNode.InnerText = strSentence;


            // Gets the file path with file name
            nodeCaptureFile.InnerText = inputXmlFile;

            ArrayList childNodeArray = new ArrayList();

            try
            {
                // if image with X coordinates for Mouse Pointer present
                if (nodeStepToCopy != null)
                {
                    // Node copied
                    nodeStep.InnerXml = stepNode.InnerXml;

                    //Enumerates the Image child node
                    IEnumerator ienumChildNodes = nodeStep.GetEnumerator();
                    while (ienumChildNodes.MoveNext())
                    {
                        XmlNode chldNode = (XmlNode)ienumChildNodes.Current;
                        
                        // Adding child nodes to a Array list
                        childNodeArray.Add(chldNode);
                    }
                }

                stepCordinateX = stepNode.SelectSingleNode("X");
                if (stepCordinateX != null)
                {
                    cordinateX.InnerText = stepCordinateX.InnerText;
                }
                else cordinateX.InnerText = "0";

                stepCordinateY = stepNode.SelectSingleNode("Y");
                if (stepCordinateY != null)
                {
                    cordinateY.InnerText = stepCordinateY.InnerText;
                }
                else cordinateY.InnerText = "0";
                // Append Step node to Steps node.
                nodeSteps.AppendChild(nodeStep);

                // Append Sentence node to Step node.
                if (sentenceNode.InnerText != "")
                {
                    nodeStep.AppendChild(sentenceNode);
                }

                if (nodeStepToCopy != null)
                {
                    // When this is not the first step, the copied children go into the previous
                    // Step instead of this one.
                    if (nodeStep.PreviousSibling  == null )
                    {
                        //Enumerates the Image child node
                        IEnumerator ienumChildNodes = childNodeArray.GetEnumerator();
                        while (ienumChildNodes.MoveNext())
                        {
                            XmlNode chldNode = (XmlNode)ienumChildNodes.Current;

                            // Append child nodes to Image node.
                            nodeStep.AppendChild(chldNode);
                        }
                    }
                    else
                    {
                        if (nodeStepToCopy != null)                        
                        {
                            //Enumerates the Image child node
                            IEnumerator ienumChildNodes = childNodeArray.GetEnumerator();
                            while (ienumChildNodes.MoveNext())
                            {
                                XmlNode chldNode = (XmlNode)ienumChildNodes.Current;

                                // Append child nodes to Image node.
                                nodeStep.PreviousSibling.AppendChild(chldNode);
                            }
                        }
                    }
                }


                if ((cordinateX .InnerText != "") && (cordinateX.InnerText != "0") )
                {
                    // Append cordinateX node to Image node.
                    nodeStep.AppendChild(cordinateX);
                }

                if ((cordinateY.InnerText != "") && (cordinateY.InnerText != "0"))
                {
                    // Append cordinateY node to Image node.
                   nodeStep.AppendChild(cordinateY);
                }

                // A step with no sentence and no copied content is dropped, so it does not add an
                // empty Step.
                if(nodeStep.InnerText == "")
                {
                    nodeSteps.RemoveChild(nodeStep); 
                }
                

                document.Save(sentenceXml);
            }
            // Catch Exceptions
            catch (FileNotFoundException)
            {
                error = "File is not found";
            }
            catch (Exception ex)
            {
                error = ex.Message;                
            }
            return sentenceXml;
        }
    }
}
