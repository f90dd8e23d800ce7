using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace RennoRio.Business
{
    /// <summary>
    /// The tags definitions can be labelled with (DorbeRexTags.xml).
    /// </summary>
    public class TagCollection
    {
        public List<string> Tags { get; set; } = new List<string>();

        /// <summary>
        /// Reads the tags from a file; a missing file gives none.
        /// </summary>
        public static TagCollection LoadFromFile(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return new TagCollection();
            }
            using (FileStream stream = File.OpenRead(fileName))
            {
                return (TagCollection)new XmlSerializer(typeof(TagCollection)).Deserialize(stream);
            }
        }

        public void SaveToFile(string fileName)
        {
            using (FileStream stream = File.Create(fileName))
            {
                new XmlSerializer(typeof(TagCollection)).Serialize(stream, this);
            }
        }
    }
}
