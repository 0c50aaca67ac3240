/*
 * xUnit tests that drive the plug-in through a scripted example lobby. A shared fixture writes a
 * config file with DebugLog on, deletes the notes file and sends console output into a buffer. It
 * then starts the lobby with four players and two decoy cameras. Each test issues text commands
 * and checks what was painted, the notes file, the cursor state or the captured log. The fixture
 * is built once for the class, so all tests share one lobby, and each test ends by closing the
 * editor, deleting its note or undoing the cursor, page or state change it made.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BepInEx;
using LobbyNotes.Example;
using UnityEngine;
using Xunit;

namespace LobbyNotes.Tests
{
    /// <summary>The plug-in loaded once, as the example starts it, with DebugLog set in the config file.</summary>
    public sealed class Started
    {
        /// <summary>
        /// The tests read this file to see what a save wrote and write it back to test loading.
        /// </summary>
        public static readonly string NotesFile = Path.Combine(Paths.ConfigPath, "LobbyNotes.notes.json");
        /// <summary>
        /// Console output lands here from startup on; the Camera and Diagnostics tests search it
        /// for the plug-in's log lines.
        /// </summary>
        public static readonly StringWriter Log = new StringWriter();

        public Started()
        {
            Directory.CreateDirectory(Paths.ConfigPath);
            // This is written before Lobby.Start, so the binding in Plugin.Load reads DebugLog as
            // true rather than its default of false, which the first test checks.
            File.WriteAllText(Path.Combine(Paths.ConfigPath, "LobbyNotes.cfg"), "[General]\nDebugLog = true\n");
            // Deleting the file means no player starts with a note, so every icon starts white.
            File.Delete(NotesFile);
            Console.SetOut(Log);
            Lobby.Start();
            // Two cameras that must not be chosen for the nameplates: one skips the UI layer, one renders to a texture.
            Decoy("Decoy", ~(1 << Lobby.UiLayer), null);
            // It sees the UI layer but renders into a 512 by 512 texture, so only the target
            // texture can rule it out.
            Decoy("Portrait", 1 << Lobby.UiLayer, new RenderTexture(512, 512, 16));
            // Only Alice and Bob get icons: the bot never does, and the local player only does
            // when ShowOnSelf is on.
            foreach (var p in new[] { "player Alice 101", "player Botty 102 bot", "player Me 103 local", "player Bob 104" })
                Lobby.Command(p);
        }

        /// <summary>
        /// Depth 9 and size 1000 give the camera a wide view, so the checks on mask and target must
        /// be what rejects it.
        /// </summary>
        private static void Decoy(string name, int mask, RenderTexture target)
        {
            var cam = new GameObject(name).AddComponent<Camera>();
            cam.transform.position = new Vector3(0f, 0f, -10f);
            cam.orthographicSize = 1000f;
            cam.depth = 9f;
            cam.cullingMask = mask;
            cam.targetTexture = target;
        }
    }

    public sealed class LobbyNotesTests : IClassFixture<Started>
    {
        private static readonly Color Orange = new Color(1f, 0.55f, 0.1f, 1f);
        private static Drawn[] Icons => GUI.Painted.Where(d => d.Kind == "texture").ToArray();
        /// <summary>
        /// This is null whenever no editor is open, which the Close and Click tests rely on.
        /// </summary>
        private static string TextArea => GUI.Painted.SingleOrDefault(d => d.Kind == "textarea")?.Text;

        private static void Do(params string[] commands)
        {
            foreach (var c in commands) Lobby.Command(c);
        }

        /// <summary>
        /// "mouse" moves the OS pointer, while "cursor" moves the game's own cursor sprite.
        /// </summary>
        private static void ClickAt(float x, float y) => Do($"mouse {x} {y}", "click");

        // Alice's icon is at (348, 127), Bob's at (1788, 127); the editor's Delete button at (824, 646).
        private static void OpenAlice() => ClickAt(360, 140);
        /// <summary>
        /// Each click lands 12 px right of and 13 px below the icon's corner, inside the icon.
        /// </summary>
        private static void OpenBob() => ClickAt(1800, 140);
        private static void DeleteButton() => ClickAt(870, 660);

        [Fact]
        public void Start_BindsConfigFromFileAndRunsOverlay()
        {
            Assert.True(Plugin.DebugLog.Value);
            Assert.False(Plugin.ShowOnSelf.Value);
            Do("");
            Assert.NotEmpty(Icons);
        }

        [Fact]
        public void Icons_BesideHumansOnlyOnLoadoutPage_TintedUnderGameCursor()
        {
            Do("");
            Assert.Equal(new[] { (348, 127), (1788, 127) }, Icons.Select(d => ((int)MathF.Round(d.Rect.x), (int)MathF.Round(d.Rect.y))));
            Assert.All(Icons, d => Assert.Equal(Color.white, d.Color));
            // The game cursor over Bob's icon tints it halfway from white to yellow.
            Do("cursor 1800 140");
            Assert.Equal(Color.Lerp(Color.white, Color.yellow, 0.5f), Icons[1].Color);
            Do("cursor 960 540");
            // With ShowOnSelf on, the local player's icon sits between the other two, so index 1
            // becomes his at x 1308. The flag is reset before the assert so a failure cannot leave
            // it on; Painted still holds the frame drawn with it on.
            Plugin.ShowOnSelf.Value = true;
            Do("");
            Plugin.ShowOnSelf.Value = false;
            Assert.Equal(1308, MathF.Round(Icons[1].Rect.x));
            // Nothing is painted outside the lobby state or while the loadout page is inactive;
            // the final command restores the page for later tests.
            Do("state InLevel");
            Assert.Empty(GUI.Painted);
            Do("state Lobby", "page off");
            Assert.Empty(GUI.Painted);
            Do("page on");
        }

        [Fact]
        public void Open_ByOsMouseShowsNameAndSteamId()
        {
            OpenAlice();
            Assert.Contains(GUI.Painted, d => d.Text == "Player Note · Alice");
            Assert.Contains(GUI.Painted, d => d.Text.StartsWith("Steam ID: 101 "));
            Do("key esc");
        }

        [Fact]
        public void Save_CtrlEnterStoresNoteAndTurnsIconOrange()
        {
            OpenAlice();
            // A saved note turns the icon orange and is written to the file as a JSON string.
            Do("type hello", "key ctrl+enter");
            Assert.Equal(Orange, Icons[0].Color);
            Assert.Contains("\"hello\"", File.ReadAllText(Started.NotesFile));
            OpenAlice();
            DeleteButton();
        }

        [Fact]
        public void Save_BySaveButtonOrCtrlKeypadEnter_CappedAt500()
        {
            OpenAlice();
            // (760, 660) is the Save button, left of Delete at (824, 646).
            Do("type a", "mouse 760 660", "click");
            Assert.Equal(Orange, Icons[0].Color);
            OpenAlice();
            Do("type " + new string('b', 600));
            // Sends Ctrl+KeypadEnter as a raw KeyDown event.
            Frame.Run(new Event { type = EventType.KeyDown, keyCode = KeyCode.KeypadEnter, control = true });
            OpenAlice();
            // The reopened editor holds "a", typing appends 600 b's to make 601 characters, and
            // only the first 500 are kept, giving "a" plus 499 b's.
            Assert.Equal("a" + new string('b', 499), TextArea);
            DeleteButton();
        }

        [Fact]
        public void Delete_ButtonOrEmptyTextRemovesNote()
        {
            OpenAlice();
            Do("type x", "key ctrl+enter");
            OpenAlice();
            DeleteButton();
            Assert.Equal(Color.white, Icons[0].Color);
            Assert.DoesNotContain("Alice", File.ReadAllText(Started.NotesFile));
            OpenAlice();
            Do("type y", "key ctrl+enter");
            OpenAlice();
            // Backspace removes the single "y", and saving an empty text deletes the note just as
            // the button does.
            Do("key backspace", "key ctrl+enter");
            Assert.Equal(Color.white, Icons[0].Color);
        }

        [Theory]
        [InlineData("key esc")]
        [InlineData("mouse 1150 660", "click")]
        [InlineData("page off", "page on")]
        [InlineData("state InLevel", "state Lobby")]
        public void Close_WithoutSaving(params string[] close)
        {
            OpenAlice();
            Do("type unsaved");
            Do(close);
            Assert.Null(TextArea);
            Assert.Equal(Color.white, Icons[0].Color);
        }

        [Fact]
        public void Cursors_FreedWhileEditingThenRestored()
        {
            // With the cursor locked, a click while the game cursor is over Bob's icon opens his
            // editor.
            Do("lock", "cursor 1800 140", "click");
            Assert.Equal("Player Note · Bob", GUI.Painted.First(d => d.Kind == "label").Text);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            Assert.True(Cursor.visible);
            Assert.False(Lobby.CursorSprite.enabled);
            // Esc closes the editor, and the extra empty command runs one more frame before the
            // restored cursor state is checked.
            Do("key esc", "");
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            Assert.False(Cursor.visible);
            Assert.True(Lobby.CursorSprite.enabled);
            Do("cursor 960 540", "unlock");
        }

        [Fact]
        public void Click_HitsInsideTheSixPixelPaddingOnly()
        {
            // (343, 122) is 5 px left of and above Alice's icon corner at (348, 127), inside the
            // padding, while (341, 140) is 7 px to the left and misses.
            ClickAt(343, 122);
            Assert.NotNull(TextArea);
            Do("key esc");
            ClickAt(341, 140);
            Assert.Null(TextArea);
        }

        [Fact]
        public void Camera_SkipsOneMissingTheLayerAndOneRenderingToATexture()
        {
            var log = Started.Log.ToString();
            Assert.Contains("[Cam] using 'UICamera'", log);
            Assert.DoesNotContain("[Cam] using 'Decoy'", log);
            Assert.DoesNotContain("[Cam] using 'Portrait'", log);
        }

        [Fact]
        public void Notes_ReadBackFromFileOnStart()
        {
            OpenBob();
            Do("type remember", "key ctrl+enter");
            var saved = File.ReadAllText(Started.NotesFile);
            OpenBob();
            DeleteButton();
            File.WriteAllText(Started.NotesFile, saved);
            // Writing the saved text back and reloading brings the deleted note back, which shows
            // that Load reads the file.
            NoteStore.Load();
            OpenBob();
            Assert.Equal("remember", TextArea);
            DeleteButton();
        }

        [Fact]
        public void Diagnostics_LoggedOnChangeAndMissesCapped()
        {
            int Count(string pattern) => Regex.Matches(Started.Log.ToString(), Regex.Escape(pattern)).Count;
            Assert.True(Count("[Cam] scan for 'NickText' layer=5") >= 1);
            Assert.True(Count("[Cursor] using 'Cursor'") >= 1);
            int before = Count("[Diag] PageLoadout inactive");
            // The page turning inactive is logged once on the change, not on each frame it stays
            // off.
            Do("page off", "", "page on");
            Assert.Equal(before + 1, Count("[Diag] PageLoadout inactive"));
            // Eleven misses, plus any from other tests, still leave exactly ten lines, so the cap
            // covers the whole run.
            for (int i = 0; i < 11; i++) ClickAt(10, 10);
            Assert.Equal(10, Count("[Click] miss"));
        }
    }
}
