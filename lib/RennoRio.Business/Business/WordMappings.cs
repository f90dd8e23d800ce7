using System.IO;
using System.Xml.Serialization;

namespace RennoRio.Business
{
    /// <summary>
    /// The words notes are printed with in place of the program's own names (defaultmappings.xml).
    /// </summary>
    public class WordMappings
    {
        public SerializableDictionary<string, string> Words { get; set; } = new SerializableDictionary<string, string>();

        /// <summary>
        /// Reads the mappings from a file; a missing file gives the default mappings.
        /// </summary>
        public static WordMappings LoadFromFile(string fileName)
        {
            using (TextReader reader = File.Exists(fileName) ? (TextReader)File.OpenText(fileName) : new StringReader(DefaultColors.DefaultMappings))
            {
                return (WordMappings)new XmlSerializer(typeof(WordMappings)).Deserialize(reader);
            }
        }

        public void SaveToFile(string fileName)
        {
            using (FileStream stream = File.Create(fileName))
            {
                new XmlSerializer(typeof(WordMappings)).Serialize(stream, this);
            }
        }
    }

    /// <summary>
    /// Defaults written when the user has none.
    /// </summary>
    public static class DefaultColors
    {
        /// <summary>
        /// The default word mappings file: the display names of the positions.
        /// </summary>
        public const string DefaultMappings = @"<?xml version=""1.0"" encoding=""utf-8""?>
<WordMappings>
  <Words>
    <item key=""SmallBlind"" value=""Small Blind"" />
    <item key=""BigBlind"" value=""Big Blind"" />
    <item key=""UnderTheGun"" value=""Under The Gun"" />
    <item key=""UnderTheGunPlusOne"" value=""Under The Gun+1"" />
    <item key=""UnderTheGunPlusTwo"" value=""Under The Gun+2"" />
    <item key=""MiddlePosition"" value=""Middle Position"" />
    <item key=""MiddlePositionTwo"" value=""Middle Position 2"" />
    <item key=""MiddlePositionThree"" value=""Middle Position 3"" />
    <item key=""Cutoff"" value=""Cutoff"" />
    <item key=""Button"" value=""Button"" />
  </Words>
</WordMappings>";
    }
}
