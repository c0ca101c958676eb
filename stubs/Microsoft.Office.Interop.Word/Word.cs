// Stand-in for Microsoft Word's interop assembly. Word is a host program that can't run here, so
// this holds only what DocGenerator calls, in the same call forms, over Word's plain text model:
// a document's text always ends in its last paragraph mark "\r", which setting a range's Text
// never removes; a picture is one character of the text. Save writes the document to its path as
// plain XML (the text, each bookmark's range, each picture's position and bytes), and Open of such
// a file gives that document back; Open of an empty file gives a new document.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Word
{
    public enum WdSaveOptions { wdSaveChanges = -1 }

    public enum WdOriginalFormat { wdWordDocument = 0 }

    public class Application
    {
        List<Document> m_Documents = new List<Document>();

        public Documents Documents { get { return new Documents(m_Documents); } }

        public Selection Selection { get { return new Selection(m_Documents.Last()); } }

        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            if (WdSaveOptions.wdSaveChanges.Equals(SaveChanges))
                m_Documents.ForEach(objDocument => objDocument.Save());
            m_Documents.Clear();
        }
    }

    public class ApplicationClass : Application
    {
    }

    public class Documents
    {
        List<Document> m_Documents;

        internal Documents(List<Document> documents)
        {
            m_Documents = documents;
        }

        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible)
        {
            Document objDocument = new Document(FileName.ToString());
            m_Documents.Add(objDocument);
            return objDocument;
        }

        public int Count { get { return m_Documents.Count; } }

        // Like Word, refuses when no document is open.
        public void Save(ref object NoPrompt, ref object OriginalFormat)
        {
            if (m_Documents.Count == 0)
                throw new System.Runtime.InteropServices.COMException("This command is not available because no document is open.");
            foreach (Document objDocument in m_Documents)
                objDocument.Save();
        }
    }

    public class Selection
    {
        internal Selection(Document document)
        {
            Document = document;
        }

        public Document Document { get; private set; }
    }

    public class Document
    {
        // The character that stands for a picture in the text.
        internal const char PictureMark = '\uFFFC';

        internal StringBuilder m_Text = new StringBuilder("\r");
        // The pictures' bytes, in the order of their marks in the text.
        internal List<byte[]> m_Pictures = new List<byte[]>();
        internal List<Range> m_Bookmarks = new List<Range>();
        string m_Path;

        internal Document(string path)
        {
            m_Path = path;
            if (new FileInfo(path).Length == 0)
                return;
            XElement xDocument = XDocument.Load(path, LoadOptions.PreserveWhitespace).Root;
            m_Text = new StringBuilder(xDocument.Element("Text").Value);
            foreach (XElement xBookmark in xDocument.Elements("Bookmark"))
                m_Bookmarks.Add(new Range(this, (int)xBookmark.Attribute("Start"), (int)xBookmark.Attribute("End")) { Name = (string)xBookmark.Attribute("Name") });
            m_Pictures = xDocument.Elements("Picture").Select(xPicture => Convert.FromBase64String(xPicture.Value)).ToList();
        }

        public Characters Characters { get { return new Characters(m_Text.Length); } }

        public Range Content { get { return new Range(this, 0, m_Text.Length); } }

        public Bookmarks Bookmarks { get { return new Bookmarks(this); } }

        public InlineShapes InlineShapes { get { return new InlineShapes(this); } }

        public Range Range(ref object Start, ref object End)
        {
            return new Range(this, Convert.ToInt32(Start), Convert.ToInt32(End));
        }

        // Puts value in place of start..end, keeping the last paragraph mark.
        internal void Replace(int start, int end, string value)
        {
            end = Math.Min(end, m_Text.Length - 1);
            start = Math.Min(start, end);
            m_Pictures.RemoveRange(PicturesBefore(start), PicturesBefore(end) - PicturesBefore(start));
            m_Text.Remove(start, end - start).Insert(start, value);
        }

        internal int PicturesBefore(int position)
        {
            return m_Text.ToString(0, position).Count(c => c == PictureMark);
        }

        internal void Save()
        {
            string strText = m_Text.ToString();
            int[] arrPictureAt = Enumerable.Range(0, strText.Length).Where(i => strText[i] == PictureMark).ToArray();
            XElement xDocument = new XElement("Document", new XElement("Text", strText),
                m_Bookmarks.Select(objBookmark => new XElement("Bookmark", new XAttribute("Name", objBookmark.Name),
                    new XAttribute("Start", objBookmark.Start), new XAttribute("End", objBookmark.End))),
                m_Pictures.Select((bytPicture, nIndex) => new XElement("Picture",
                    new XAttribute("Position", arrPictureAt[nIndex]), Convert.ToBase64String(bytPicture))));
            XmlWriterSettings settings = new XmlWriterSettings { NewLineHandling = NewLineHandling.Entitize };
            using (XmlWriter writer = XmlWriter.Create(m_Path, settings))
                xDocument.Save(writer);
        }
    }

    public class Range
    {
        Document m_Document;

        internal Range(Document document, int start, int end)
        {
            m_Document = document;
            Start = start;
            End = end;
        }

        internal string Name { get; set; }

        public int Start { get; set; }

        public int End { get; set; }

        public string Text
        {
            get { return m_Document.m_Text.ToString(Start, End - Start); }
            set
            {
                m_Document.Replace(Start, End, value);
                End = Start + value.Length;
            }
        }
    }

    public class Characters
    {
        internal Characters(int count)
        {
            Count = count;
        }

        public int Count { get; private set; }
    }

    public class Bookmarks
    {
        Document m_Document;

        internal Bookmarks(Document document)
        {
            m_Document = document;
        }

        public int Count { get { return m_Document.m_Bookmarks.Count; } }

        public void Add(string Name, ref object Range)
        {
            Range objRange = (Range)Range;
            m_Document.m_Bookmarks.RemoveAll(objBookmark => objBookmark.Name == Name);
            m_Document.m_Bookmarks.Add(new Range(m_Document, objRange.Start, objRange.End) { Name = Name });
        }
    }

    public class InlineShapes
    {
        Document m_Document;

        internal InlineShapes(Document document)
        {
            m_Document = document;
        }

        // The picture's bytes are read at once; it goes in at the range's start.
        public void AddPicture(string FileName, ref object LinkToFile, ref object SaveWithDocument, ref object Range)
        {
            int nStart = ((Range)Range).Start;
            byte[] bytPicture = File.ReadAllBytes(FileName);
            m_Document.Replace(nStart, nStart, Document.PictureMark.ToString());
            m_Document.m_Pictures.Insert(m_Document.PicturesBefore(nStart), bytPicture);
        }
    }
}
