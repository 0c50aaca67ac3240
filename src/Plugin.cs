/*
 * Entry point for the BepInEx plug-in. On load it keeps the plug-in's logger in a static field,
 * binds two boolean settings from the config file, loads the stored notes and only then adds the
 * NoteOverlay component.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using BepInEx.Unity.IL2CPP;

namespace LobbyNotes
{
    [BepInPlugin("LobbyNotes", "LobbyNotes", "1.0.0")]
    public class Plugin : BasePlugin
    {
        public static ManualLogSource L;
        public static ConfigEntry<bool> DebugLog;
        public static ConfigEntry<bool> ShowOnSelf;

        public override void Load()
        {
            L = Log;
            DebugLog = Config.Bind("General", "DebugLog", false, "Log [Diag] lines and [Click] misses.");
            ShowOnSelf = Config.Bind("General", "ShowOnSelf", false, "Draw the note icon on your own nameplate too.");
            NoteStore.Load();
            // Registers NoteOverlay with Il2CppInterop and puts it on a persistent object.
            AddComponent<NoteOverlay>();
        }
    }
}
