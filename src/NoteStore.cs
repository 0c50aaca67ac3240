using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using BepInEx;

namespace LobbyNotes
{
    /// <summary>Notes per Steam ID, each with the player's name, in a JSON file in the loader's config folder.</summary>
    internal static class NoteStore
    {
        private sealed class Note
        {
            public string Name { get; set; }
            public string Text { get; set; }
        }

        private static readonly string FilePath = Path.Combine(Paths.ConfigPath, "LobbyNotes.notes.json");
        private static readonly JsonSerializerOptions Indented = new JsonSerializerOptions { WriteIndented = true };
        private static Dictionary<ulong, Note> _notes = new Dictionary<ulong, Note>();

        /// <summary>Reads the notes file; with no file there are no notes yet.</summary>
        public static void Load()
        {
            _notes = File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<ulong, Note>>(File.ReadAllText(FilePath))
                : new Dictionary<ulong, Note>();
        }

        public static string Get(ulong id) => _notes.TryGetValue(id, out var note) ? note.Text : "";

        public static bool HasNote(ulong id) => _notes.ContainsKey(id);

        /// <summary>Keeps the text with the player's name, or removes the note when the text is empty; written at once.</summary>
        public static void Set(ulong id, string name, string text)
        {
            if (string.IsNullOrEmpty(text)) _notes.Remove(id);
            else _notes[id] = new Note { Name = name, Text = text };
            Directory.CreateDirectory(Paths.ConfigPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(_notes, Indented));
        }
    }
}
