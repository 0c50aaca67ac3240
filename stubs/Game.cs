// Stand-in for the game's own types that the plug-in reads: the game state and the lobby's loadout
// page with its player bars. The host program (example/ or a test) fills them in.
using UnityEngine;

public enum eGameStateName
{
    Lobby,
    InLevel,
}

public static class GameStateManager
{
    public static eGameStateName CurrentStateName { get; set; }
}

public sealed class MainMenuGuiLayer
{
    public static MainMenuGuiLayer Current { get; set; }
    public LoadoutPage PageLoadout { get; set; }
}

public sealed class LoadoutPage : Component
{
    public PlayerLobbyBar[] m_playerLobbyBars { get; set; }
}

public sealed class PlayerLobbyBar
{
    public LobbyPlayer m_player { get; set; }
    /// <summary>The nickname label; its object holds the nameplate's renderers.</summary>
    public Component m_nickText { get; set; }
}

public sealed class LobbyPlayer
{
    public string NickName { get; set; }
    /// <summary>The player's Steam ID.</summary>
    public ulong Lookup { get; set; }
    public bool IsBot { get; set; }
    public bool IsLocal { get; set; }
}
