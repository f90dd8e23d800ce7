using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace DorbeRex.Business.Synchronization
{
    /// <summary>
    /// A player of the OnGame notes file: Class is the colour class, TimeStamp the client's stamp
    /// (unix milliseconds).
    /// </summary>
    public class OnGamePlayer
    {
        public string Name { get; set; }
        public string Class { get; set; }
        public string Notes { get; set; }
        public string TimeStamp { get; set; }
    }

    /// <summary>
    /// The OnGame notes file (playernames.properties), a Java properties file with one entry a
    /// player: <c>name=class|timestamp|notes</c>. Java escaping applies (\\, \n, \r, \t, \=, \:,
    /// \#, \!, "\ " in names, \uXXXX for characters outside printable ASCII); the notes come last,
    /// so they may hold '|'. Comment lines (# or !) and blank lines are skipped on loading;
    /// continuation lines (ending in an odd number of backslashes) are joined. An entry with
    /// fewer fields leaves the missing ones "". LoadFile throws a NonFatalException for a missing
    /// or unreadable file, as the other client files do.
    /// </summary>
    public class OnGameNotes
    {
        private const string What = "OnGame notes";
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        public List<OnGamePlayer> Players { get; set; } = new List<OnGamePlayer>();

        public static OnGameNotes LoadFile(string fileName)
        {
            string[] lines = ClientNoteFile.Read(fileName, What, () => File.ReadAllLines(fileName, Latin1));
            OnGameNotes file = new OnGameNotes();
            string entry = null;
            foreach (string raw in lines)
            {
                string line = raw.TrimStart(' ', '\t', '\f');
                if (entry == null)
                {
                    if (line.Length == 0 || line[0] == '#' || line[0] == '!')
                    {
                        continue;
                    }
                    entry = line;
                }
                else
                {
                    entry += line;
                }
                if (EndsInEscape(entry))
                {
                    entry = entry.Substring(0, entry.Length - 1);
                    continue;
                }
                file.Players.Add(Parse(entry));
                entry = null;
            }
            if (entry != null)
            {
                file.Players.Add(Parse(entry));
            }
            return file;
        }

        public void SaveFile(string fileName)
        {
            StringBuilder text = new StringBuilder();
            foreach (OnGamePlayer player in Players)
            {
                text.Append(Escape(player.Name, true)).Append('=')
                    .Append(Escape((player.Class ?? "") + "|" + (player.TimeStamp ?? "") + "|" + (player.Notes ?? ""), false))
                    .Append("\r\n");
            }
            ClientNoteFile.Write(fileName, What, Latin1.GetBytes(text.ToString()));
        }

        private static bool EndsInEscape(string line)
        {
            int count = 0;
            for (int i = line.Length - 1; i >= 0 && line[i] == '\\'; i--)
            {
                count++;
            }
            return count % 2 == 1;
        }

        private static OnGamePlayer Parse(string entry)
        {
            int at = 0;
            string name = Unescape(entry, ref at, true);
            while (at < entry.Length && (entry[at] == ' ' || entry[at] == '\t' || entry[at] == '\f'))
            {
                at++;
            }
            if (at < entry.Length && (entry[at] == '=' || entry[at] == ':'))
            {
                at++;
            }
            while (at < entry.Length && (entry[at] == ' ' || entry[at] == '\t' || entry[at] == '\f'))
            {
                at++;
            }
            string[] fields = Unescape(entry, ref at, false).Split(new[] { '|' }, 3);
            return new OnGamePlayer
            {
                Name = name,
                Class = fields[0],
                TimeStamp = fields.Length > 1 ? fields[1] : "",
                Notes = fields.Length > 2 ? fields[2] : ""
            };
        }

        /// <summary>
        /// Reads from <paramref name="at"/> to the end, or for a name to the first unescaped
        /// '=', ':' or white space, resolving the escapes.
        /// </summary>
        private static string Unescape(string entry, ref int at, bool isName)
        {
            StringBuilder text = new StringBuilder();
            while (at < entry.Length)
            {
                char c = entry[at];
                if (isName && (c == '=' || c == ':' || c == ' ' || c == '\t' || c == '\f'))
                {
                    break;
                }
                at++;
                if (c != '\\' || at == entry.Length)
                {
                    text.Append(c);
                    continue;
                }
                c = entry[at++];
                switch (c)
                {
                    case 'n': text.Append('\n'); break;
                    case 'r': text.Append('\r'); break;
                    case 't': text.Append('\t'); break;
                    case 'f': text.Append('\f'); break;
                    case 'u':
                        if (at + 4 <= entry.Length && int.TryParse(entry.Substring(at, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int code))
                        {
                            text.Append((char)code);
                            at += 4;
                        }
                        else
                        {
                            text.Append('u');
                        }
                        break;
                    default: text.Append(c); break;
                }
            }
            return text.ToString();
        }

        private static string Escape(string value, bool isName)
        {
            StringBuilder text = new StringBuilder();
            foreach (char c in value ?? "")
            {
                switch (c)
                {
                    case '\\': text.Append("\\\\"); break;
                    case '\n': text.Append("\\n"); break;
                    case '\r': text.Append("\\r"); break;
                    case '\t': text.Append("\\t"); break;
                    case '\f': text.Append("\\f"); break;
                    case '=': case ':': case '#': case '!': text.Append('\\').Append(c); break;
                    case ' ': text.Append(isName || text.Length == 0 ? "\\ " : " "); break;
                    default:
                        if (c < 0x20 || c > 0x7e)
                        {
                            text.Append("\\u").Append(((int)c).ToString("X4"));
                        }
                        else
                        {
                            text.Append(c);
                        }
                        break;
                }
            }
            return text.ToString();
        }
    }
}
