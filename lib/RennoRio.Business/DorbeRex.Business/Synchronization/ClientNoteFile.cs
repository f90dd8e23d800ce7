using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using RennoRio.Business;

namespace DorbeRex.Business.Synchronization
{
    /// <summary>
    /// What the client note files share: opening (a missing, unreadable or foreign file is a
    /// NonFatalException naming the file), saving XML without ever truncating the old file on a
    /// failure, and looking for a client's notes file in the usual folders.
    /// </summary>
    internal static class ClientNoteFile
    {
        /// <summary>
        /// Throws a NonFatalException when no path is given or the file does not exist.
        /// </summary>
        internal static void CheckExists(string fileName, string what)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new NonFatalException("No " + what + " file is set");
            }
            if (!File.Exists(fileName))
            {
                throw new NonFatalException("The " + what + " file " + fileName + " does not exist");
            }
        }

        /// <summary>
        /// Runs a read of the file, turning I/O and XML errors into a NonFatalException.
        /// </summary>
        internal static T Read<T>(string fileName, string what, Func<T> read)
        {
            CheckExists(fileName, what);
            try
            {
                return read();
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is XmlException)
            {
                throw new NonFatalException("The " + what + " file " + fileName + " cannot be read: " + ex.Message);
            }
        }

        /// <summary>
        /// Loads an XML notes file whose root element must be <paramref name="rootName"/>.
        /// </summary>
        internal static XElement LoadXml(string fileName, string rootName, string what)
        {
            XElement root = Read(fileName, what, () => XDocument.Load(fileName, LoadOptions.PreserveWhitespace).Root);
            if (root == null || root.Name.LocalName != rootName)
            {
                throw new NonFatalException("The file " + fileName + " is not a " + what + " file");
            }
            return root;
        }

        /// <summary>
        /// Writes the XML (UTF-8, no BOM) in full to memory first, then over the file. Carriage
        /// returns in texts (and line breaks and tabs in attributes) are written as character
        /// references so they survive a reload.
        /// </summary>
        internal static void SaveXml(string fileName, string what, XElement root)
        {
            XmlWriterSettings settings = new XmlWriterSettings
            {
                Encoding = new UTF8Encoding(false),
                Indent = true,
                NewLineHandling = NewLineHandling.Entitize,
                OmitXmlDeclaration = true
            };
            using (MemoryStream stream = new MemoryStream())
            {
                byte[] declaration = Encoding.ASCII.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + settings.NewLineChars);
                stream.Write(declaration, 0, declaration.Length);
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    new XDocument(root).Save(writer);
                }
                Write(fileName, what, stream.ToArray());
            }
        }

        internal static void Write(string fileName, string what, byte[] content)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new NonFatalException("No " + what + " file is set");
            }
            try
            {
                File.WriteAllBytes(fileName, content);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                throw new NonFatalException("The " + what + " file " + fileName + " cannot be written: " + ex.Message);
            }
        }

        /// <summary>
        /// A text with the characters XML 1.0 cannot hold (control characters, lone surrogates)
        /// left out; null gives "".
        /// </summary>
        internal static string Clean(string text)
        {
            if (text == null)
            {
                return "";
            }
            StringBuilder clean = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                if (i + 1 < text.Length && XmlConvert.IsXmlSurrogatePair(text[i + 1], text[i]))
                {
                    clean.Append(text[i]).Append(text[++i]);
                }
                else if (XmlConvert.IsXmlChar(text[i]))
                {
                    clean.Append(text[i]);
                }
            }
            return clean.ToString();
        }

        /// <summary>
        /// Looks in every folder matching <paramref name="folderPattern"/> directly under the folders
        /// that the environment variables name, and returns the newest file matching
        /// <paramref name="filePattern"/> that <paramref name="accept"/> takes (it throws or returns
        /// false to refuse); null when there is none.
        /// </summary>
        internal static string FindNewest(string[] variables, string folderPattern, string filePattern, Func<string, bool> accept)
        {
            List<FileInfo> files = new List<FileInfo>();
            foreach (string variable in variables)
            {
                string home = Environment.GetEnvironmentVariable(variable);
                try
                {
                    if (!string.IsNullOrEmpty(home) && Directory.Exists(home))
                    {
                        foreach (string folder in Directory.GetDirectories(home, folderPattern))
                        {
                            files.AddRange(new DirectoryInfo(folder).GetFiles(filePattern));
                        }
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    Logger.WriteLog("cannot search " + home + " for notes files: " + ex.Message);
                }
            }
            foreach (FileInfo file in files.OrderByDescending(f => f.LastWriteTimeUtc))
            {
                try
                {
                    if (accept(file.FullName))
                    {
                        return file.FullName;
                    }
                }
                catch (NonFatalException)
                {
                }
            }
            return null;
        }
    }
}
