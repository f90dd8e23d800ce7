using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DorbeRex.Business;

namespace RennoRio.Business
{
    /// <summary>
    /// Works out the notes of a player that are made from his other notes: the composite notes.
    /// </summary>
    public class NoteCache
    {
        private readonly CaddyModel model;

        /// <summary>
        /// False stops the cache's background work.
        /// </summary>
        public bool IsRunning { get; set; }

        public NoteCache(CaddyModel model)
        {
            this.model = model;
            IsRunning = true;
        }

        /// <summary>
        /// Evaluates the composite definition's expression (ExpressionParser) on the player's
        /// notes and adds or updates its note (Text = the definition's output, 1/1) when the result
        /// is not 0, else removes it. NC.Name or NC."Name with spaces" is the success percentage
        /// of the player's note of that definition (0 when he has none and IsUseZeroForNotFound,
        /// else the composite fails: no note); HEM.Stat_Name is a host statistic (underscores for
        /// spaces), which only Holdem Manager gives: standalone, or when the host gives no value,
        /// the composite fails. debug tells each value, the result and what was done.
        /// </summary>
        public static void SetCompositeNotes(Player player, List<NoteDetails> notes, CaddyModel model, out string debug, string name, ReadDescription definition)
        {
            StringBuilder log = new StringBuilder();
            string expression = definition?.CompositeExpression ?? "";
            log.AppendLine("Composite " + (string.IsNullOrEmpty(name) ? definition?.Name : name) + ": " + expression);
            if (player == null || notes == null || definition == null)
            {
                debug = log + "No player, notes or definition: nothing evaluated.";
                return;
            }
            Hashtable values = new Hashtable();
            bool failed = false;
            string parsed = Regex.Replace(expression, @"\b(NC|HEM)\.(""([^""]*)""|\w+)", m =>
            {
                string item = m.Groups[3].Success ? m.Groups[3].Value : m.Groups[2].Value, variable = "v" + values.Count;
                double? value = m.Groups[1].Value == "NC" ? NoteValue(item, player, notes, definition, log) : StatValue(item.Replace("_", " "), player, model, log);
                failed |= value == null;
                values[variable] = value ?? 0;
                return variable;
            });
            NoteDetails existing = notes.FirstOrDefault(n => n.Definition != null && n.Definition.ID == definition.ID);
            double result = 0;
            if (!failed)
            {
                try
                {
                    result = new ExpressionParser().Parse(parsed, values);
                    log.AppendLine("Result: " + result + (result != 0 ? ": note earned" : ": no note"));
                }
                catch (FormatException ex)
                {
                    failed = true;
                    log.AppendLine("The expression is wrong: " + ex.Message);
                }
            }
            else
                log.AppendLine("Not evaluated: the composite fails.");
            if (failed || result == 0)
                notes.Remove(existing);
            else
            {
                if (existing == null)
                    notes.Add(existing = new NoteDetails { Definition = definition, Player = player, PlayerID = player.Id, PlayerName = player.Name });
                existing.Text = definition.Output;
                existing.Instances = existing.Opportunities = 1;
            }
            debug = log.ToString().TrimEnd();
        }

        private static double? NoteValue(string name, Player player, List<NoteDetails> notes, ReadDescription composite, StringBuilder log)
        {
            NoteDetails note = notes.FirstOrDefault(n => n.Definition != null && n.Definition.Name == name && n.Definition.ID != composite.ID);
            if (note != null)
            {
                log.AppendLine("NC." + name + " = " + note.Success + " (" + note.Instances + "/" + note.Opportunities + ")");
                return note.Success;
            }
            log.AppendLine("NC." + name + ": " + player.Name + " has no note of it" + (composite.IsUseZeroForNotFound ? ", 0 used" : ""));
            return composite.IsUseZeroForNotFound ? 0 : (double?)null;
        }

        private static double? StatValue(string stat, Player player, CaddyModel model, StringBuilder log)
        {
            if (model == null || !model.IsEmbedded)
            {
                log.AppendLine("HEM." + stat + ": host statistics exist only when DorbeRex runs inside Holdem Manager");
                return null;
            }
            try
            {
                HM2StatValueRequestEventArgs request = new HM2StatValueRequestEventArgs { Stat = stat, PlayerName = player.Name };
                model.cd_requestStatValue(null, request);
                log.AppendLine("HEM." + stat + " = " + request.Value);
                return request.Value;
            }
            catch (Exception ex)
            {
                log.AppendLine("HEM." + stat + ": the host gave no value (" + ex.Message + ")");
                return null;
            }
        }
    }
}
