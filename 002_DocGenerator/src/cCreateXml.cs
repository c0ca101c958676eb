/*
 * Writes an empty sentence file at the given path: Document holding Header with an empty
 * CaptureFile, then an empty Steps, with no XML declaration and replacing any existing file.
 */
using System;
using System.Xml;

namespace DocGenerator
{
    class cCreateXml
    {
        public string createXml(string sentenceXml)
        {
            try
            {
                XmlWriterSettings settings = new XmlWriterSettings();

                settings.OmitXmlDeclaration = true;


                XmlWriter writer = XmlWriter.Create(sentenceXml, settings);

                writer.WriteStartElement("Document");

                writer.WriteStartElement("Header");

                writer.WriteStartElement("CaptureFile");

                writer.WriteEndElement();

                writer.WriteEndElement();

                writer.WriteStartElement("Steps");

                writer.WriteEndElement();

                writer.WriteEndElement();

                writer.Close();
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
                // Success returns the path, failure the exception text, so only a comparison with
                // the path tells them apart.
                return sentenceXml;
        }
    }
}
