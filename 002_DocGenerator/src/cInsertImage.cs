using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Word = Microsoft.Office.Interop.Word;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace DocGenerator
{
    /// <summary>
    /// Opens the generated Word document with Word Interop, appends each step's sentence with a
    /// bookmark and its screenshot, then saves and quits Word.
    /// </summary>
    public class cInsertImage
    {
        object missing = System.Reflection.Missing.Value;                
        XmlDocument document = new XmlDocument();
        Word.Application wordApp = null;
        object saveChanges = Word.WdSaveOptions.wdSaveChanges;
        object originalFormat = Word.WdOriginalFormat.wdWordDocument;

        XmlNode docRoot = null;
        XmlNode nodeSteps = null;
        string strImageFolder;
        
        /// <summary>
      
        /// It Inserts the Image in word document
        /// <returns></returns>
        public string InsertImageInWord(object docPath, string sentenceXml, out string error)
        {
            // Starts a Word process; every path below ends in Quit so the process does not stay
            // running.
            wordApp = new Word.ApplicationClass();
                        
            int charCount = 0;
            string strSentence = "";
            XmlNode sentenceNode = null;
                        
            int bookmarkCount = 0;

            string strMousePointerPath = "";
            error = "";

            try
            {
                //loads the sentence.xml file
                document.Load(sentenceXml);
                docRoot = document.DocumentElement;

                // if word file does not exist  then create a new word file
                if (!File.Exists(docPath.ToString()))
                {
                    // Word cannot open a missing path, so an empty file is created first.
                    FileStream fs = File.Create(docPath.ToString());
                    fs.Close();
                }

                try
                {
                    //read word document
                    StreamReader sr = new StreamReader(docPath.ToString());
                    sr.Close();
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                }
                

                // if error with in word file, file is already open so exit
                if (error != "")
                {
                    throw new Exception(docPath +" File open,Please close it before proceding");
                }
                wordApp.Documents.Open(ref docPath, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);

                // Get the MousePointer image path
                strMousePointerPath = MousePointerPath(out error);

                if (error != "")
                {
                    throw new Exception(error);
                }

                // Read MousePointer Image
                Bitmap bmpMouse = new Bitmap(strMousePointerPath);
                // The cursor is re-saved as BMP at a fixed path in the C root, which needs write
                // access there, and that path is what InsertImage combines.
                strMousePointerPath = "C:\\mouse.bmp";
                bmpMouse.Save(strMousePointerPath, ImageFormat.Bmp);
                bmpMouse.Dispose();

                // Get the image folder path
                strImageFolder = ImagePath(sentenceXml, out error);

                if (error != "")
                {
                    throw new Exception(error);
                }

                // Gets the end point of the last range
                charCount = wordApp.Selection.Document.Characters.Count;
                int totalBookmark = wordApp.Selection.Document.Bookmarks.Count;
                // New bookmarks are numbered after the existing ones so names like Step1 are not
                // reused when appending to an existing document.
                if (totalBookmark > 0)
                {
                    bookmarkCount = wordApp.Selection.Document.Bookmarks.Count + 1;
                }
                else
                {
                    bookmarkCount = 1;
                }

                nodeSteps = docRoot.SelectSingleNode("Steps");
                XmlNodeList nodeStepList = nodeSteps.SelectNodes("Step");
                
                //Read each step from SentenceXml
                foreach (XmlNode nodeStep in nodeStepList)
                {
                    //Gets the sentence and add sentence into word.doc               
                    strSentence = "";

                    charCount = wordApp.Selection.Document.Characters.Count;

                    sentenceNode = nodeStep.SelectSingleNode("Sentence");

                    if (sentenceNode != null)
                    {
                        strSentence = sentenceNode.InnerText;
                    }

                    // Starts one character before the end so the new text replaces the final
                    // paragraph mark instead of going after it.
                    object start = charCount - 1;
                    object end = wordApp.Selection.Document.Content.End;

                    Word.Range rng = wordApp.Selection.Document.Range(ref start, ref end);
                    
                    //gets the start point of the sentence
                    Object startPoint = rng.Start + 1;

                    // gets the end point of the sentence
                    Object endPoint = rng.Start + 1 + strSentence.Length;

                    // if sentence is present, add it in doc
                    if (strSentence != "")
                    {                        
                        // Reassigning Text writes the old range text back before the sentence,
                        // keeping what was there.
                        rng.Text = rng.Text + strSentence + Environment.NewLine;

                        Object range = wordApp.Selection.Document.Range(ref startPoint, ref endPoint);

                        // Adds bookmark to each sentence with number + step no
                        wordApp.Selection.Document.Bookmarks.Add("Step" + bookmarkCount, ref range);

                        // Taken from the live count so a failed or duplicate Add does not skip
                        // numbers.
                        bookmarkCount = wordApp.Selection.Document.Bookmarks.Count + 1;
                    }

                    // If image tag is present in the InputXml then add image in word.doc
                    XmlNode imageNode = nodeStep.SelectSingleNode("Image");

                    if ((imageNode != null) && (imageNode.InnerText != ""))
                    {
                        InsertImage(nodeStep, sentenceXml, strMousePointerPath, out error);

                        if (error != "")
                        {
                            throw new Exception(error);
                        }
                        // Gets end point of the image to start next sentence on the new line
                        charCount = wordApp.Selection.Document.Characters.Count;

                        start = charCount - 1;
                        end = wordApp.Selection.Document.Content.End;

                        Word.Range imgRange = wordApp.Selection.Document.Range(ref start, ref end);
                        // Replacing the last character with a newline ends the paragraph after the
                        // picture so the next sentence starts on its own line.
                        imgRange.Text = "\n";
                    }
                }
             }
            // Catch Exceptions
            catch (IOException ex)
            {
                // The IOException path quits without saving and returns its message; the other
                // catches fall through to save.
                wordApp.Quit(ref missing, ref missing, ref missing);
                error = ex.Message;
                return error;
            }
            
            catch (System.Runtime.InteropServices.COMException ex)
            {
                
                error = ex.Message;
            }

            catch (Exception ex)
            {
                error = ex.Message;                
            }

            // Runs after COM and general errors too, so a partly built document is still saved; with
            // no document open there is nothing to save.
            if (wordApp.Documents.Count > 0)
                wordApp.Documents.Save(ref missing, ref originalFormat);
            wordApp.Quit(ref saveChanges, ref originalFormat, ref missing);
            wordApp = null;
          
            // Always returns an empty string; failures are reported only through error.
            return "";
        }

        /// <summary>      
        /// Inserts Image at determined location
        /// <returns></returns>
        private string InsertImage(XmlNode nodeStep, string sentenceXml, string strTempMouse, out string error)
        {
            XmlNode imageNode = null;
            string strImagePath = "";
            int charCount = 0;
            string strImageTempPath = "";
            charCount = wordApp.Selection.Document.Characters.Count;
            string xCordinate="";
            string yCordinate="";
            string strComImagePath="";
            string strPicturePath="";
            error = "";
            
            try
            {
                // Get Image tag from input.xml
                imageNode = nodeStep.SelectSingleNode("Image");
                strImagePath = imageNode.InnerText;

                // Same end-of-document range as the caller, so the picture replaces the final
                // paragraph mark.
                object start = charCount - 1;
                object end = wordApp.Selection.Document.Content.End;

                object rng = wordApp.Selection.Document.Range(ref start, ref end); 
                
                XmlNode cordinateXNode = nodeStep.SelectSingleNode("X");
                
                // if X node is present
                if ((cordinateXNode != null) && (cordinateXNode.InnerText != ""))
                {
                    xCordinate = cordinateXNode.InnerText;
                }
                // Default value of X
                else xCordinate = "0";

                XmlNode cordinateYNode = nodeStep.SelectSingleNode("Y");

                // if Y tag is present
                if ((cordinateYNode != null) && (cordinateYNode.InnerText != ""))
                {
                    yCordinate = cordinateYNode.InnerText;
                }
                // Default value of Y
                else yCordinate = "0";

                // Non-numeric X or Y throws FormatException, which the general catch returns as
                // the error.
                int xPoint = Convert.ToInt32(xCordinate);
                int yPoint = Convert.ToInt32(yCordinate);

                strComImagePath = "";
                strPicturePath = "";

                    // if image path is given
                    if (strImageFolder != "")
                    {
                        // The image name is resolved against the folder from ImagePath, not
                        // against the capture file.
                        strPicturePath = strImageFolder + Path.DirectorySeparatorChar + strImagePath;
                        strImageTempPath = strPicturePath;

                        Bitmap b = new Bitmap(strImageTempPath);
                        strImageTempPath = "C:\\Step.bmp";
                        // Re-saved as BMP at a fixed path before combining, which is why the temp
                        // file is deleted below.
                        b.Save(strImageTempPath, ImageFormat.Bmp);
                        b.Dispose();
                                            
                        cCombineImage objCombineImage = new cCombineImage();

                        strComImagePath = "C:\\Combine.png";

                        // A point on either axis at 0 is treated as no position, so the cursor is
                        // not drawn.
                        if ((xPoint != 0) && (yPoint != 0))
                        {
                             objCombineImage.Combine2Image(strImageTempPath, strTempMouse, strComImagePath, xPoint, yPoint);
                            wordApp.Selection.Document.InlineShapes.AddPicture(strComImagePath, ref missing, ref missing, ref rng);                            
                        }
                        else
                            wordApp.Selection.Document.InlineShapes.AddPicture(strPicturePath, ref missing, ref missing, ref rng);
                    }

                // File.Delete does not throw for a missing file, so this is fine when no temp
                // files were made.
                File.Delete(strImageTempPath);
                File.Delete(strComImagePath);
                
            }
            // Catch exceptions
            catch (FileNotFoundException)
            {
                error = "Image file is not found";
            }
            catch (BadImageFormatException)
            {
                error = "Image format is not valid";
            }
            catch (ArgumentException)
            {
                // ArgumentException covers an empty image name or a folder with invalid
                // characters, since both end up as the Bitmap path.
                error = "Image folder ("+strImageFolder +") or image file ("+ strImageFolder+"\\"+ strImagePath + ") missing ";
                return error;
            }
            catch (Exception ex)
            {
                error = ex.Message;               
            }

            return "";
        }


        /// <summary>
        /// Get Image folder path from sentencce XML file
        /// </summary>
        /// <returns></returns>
        private string ImagePath(string sentenceXml, out string error)
        {
            error = "";
            string imagePath = "";

            try
            {
                //loads the input xml document
                document.Load(sentenceXml);

                //gets the root node
                docRoot = document.DocumentElement;

                XmlNode nodeHeader = docRoot.SelectSingleNode("Header");

                XmlNode nodeCaptureFile = nodeHeader.SelectSingleNode("CaptureFile");
                string strPath = "";

                if (nodeCaptureFile != null)
                {
                    strPath = nodeCaptureFile.InnerText;
                }
                else
                    throw new Exception();
            
                imagePath = strPath.Replace("\\Capture\\","\\Image\\");

                // If path contain /Capture/
                if (imagePath.Equals(strPath))
                {
                    // Replace /Capture/ with /Image/
                    imagePath = strPath.Replace("/Capture/", "/Image/");
                }
                int pathLength = imagePath.Length;

                // Remove 4 letter extension .XML
                imagePath = imagePath.Remove(pathLength - 4);
                
            }
            // Catch Exceptions
            catch (Exception)
            {
                error = "Image folder path not found in " + sentenceXml;
            }
            
            return imagePath;
        }


        /// <summary>
        /// /MousePointerPath get the path of Mouse Pointer Image
        /// <returns>it returns the cursor file path with cursor name</returns>
        protected internal string MousePointerPath(out string error)
        {
            string strCursorPath = "";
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
                    // A drive root such as "C:\" already ends in a separator, so none is added
                    // before Common.
                    if (objDirParent.ToString().EndsWith("\\"))
                    {
                        // Plain ordinal string comparison; a path that differs only in case is not
                        // matched.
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
                            fileExist = Object.Equals(strFile, strDir + Path.DirectorySeparatorChar + "Cursor.gif");

                            // If cursor file is found
                            if (fileExist)
                            {
                                strCursorPath = strFile;
                                return strCursorPath;
                            }
                        }
                        // If file not present , through exception
                        throw new FileNotFoundException();
                    }                    
                }
            }
                // Catch Exceptions
            catch (DirectoryNotFoundException )
            {
                error = "Directory is not found";
            }
            catch (FileNotFoundException)
            {
                error = "Cursor File is not found";
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            // If no Common folder exists, returns an empty path with no error set.
            return strCursorPath;
        }
    }
}
