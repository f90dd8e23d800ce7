// Stand-in for the maker's online service (licence authentication, definition digest, definition
// downloads, update check, coaching-pack requests), which cannot be had. It always refuses: every call
// fails the way an unreachable service does, so licences stay unauthorised and nothing is downloaded.
using System;
using System.Collections.Generic;
using System.Net;

namespace RennoRio.Business.ServiceReference1
{
    /// <summary>
    /// A list of definition IDs sent to the service.
    /// </summary>
    public class ArrayOfLong : List<long>
    {
    }

    /// <summary>
    /// A definition listed in the online library.
    /// </summary>
    public class NoteDefinition
    {
        public long ID { get; set; }
        public Guid DefinitionID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime DateAdded { get; set; }
    }

    /// <summary>
    /// A definition's file, as the library sends it.
    /// </summary>
    public class NoteDefinitionXML
    {
        public string XML { get; set; }
    }

    /// <summary>
    /// A tag given to a library definition.
    /// </summary>
    public class DefinitionTag
    {
        public long NoteDefinitionID { get; set; }
        public int TagType { get; set; }
    }

    /// <summary>
    /// A kind of tag.
    /// </summary>
    public class DefinitionTagType
    {
        public int ID { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// The client of the online service. The service cannot be reached from here: every call
    /// throws the WebException an unreachable service gives.
    /// </summary>
    public class AuthUpdateSoapClient
    {
        private static WebException Refused()
        {
            return new WebException("The DorbeRex online service could not be reached", WebExceptionStatus.ConnectFailure);
        }

        public NoteDefinition[] GetDigestListing() { throw Refused(); }
        public DefinitionTag[] GetAllDefinitionTags() { throw Refused(); }
        public DefinitionTagType[] GetAllDefinitionTagTypes() { throw Refused(); }
        public NoteDefinitionXML[] GetNoteDefinitionsXml(ArrayOfLong ids) { throw Refused(); }

        /// <summary>
        /// The games (bit 1 Hold'em, bit 2 Omaha) the licence key is authorised for.
        /// </summary>
        public int Authenticate(string licenseKey, string version) { throw Refused(); }

        public string GetLatestVersion() { throw Refused(); }
        public NoteDefinition[] GetDefaultDefinitions(long gameType) { throw Refused(); }
        public void RequestNewAdvantageDownloads(string licenseKey) { throw Refused(); }
    }
}
