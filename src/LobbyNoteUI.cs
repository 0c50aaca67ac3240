using System;
using System.Collections.Generic;
using UnityEngine;
using Il2CppInterop.Runtime;

namespace LobbyNotes
{
    // --------------------------------------------------------------------
    // Lobby UI: draws a note icon next to each player's nickname on the loadout page,
    // using the camera that renders the nameplate (WorldToViewportPoint). Clicking an icon opens
    // the note editor; while it is open, the OS cursor is forced on and the game's cursor is hidden
    // (Update + LateUpdate). Notes are keyed by the player's Steam ID (Lookup).
    // --------------------------------------------------------------------
    internal static class LobbyNoteUI
    {
        // --- editor ---
        private static readonly Color Orange = new Color(1f, 0.55f, 0.1f, 1f);

        /// <summary>Steam ID of the player whose note we're editing (0 = editor closed).</summary>
        private static ulong _editId;
        private static string _editName = "";
        private static string _editText = "";

        // --- drawing ---
        // The game's cursor (GameObject "Cursor") is a plain UnityEngine.Transform. Its world position is
        // converted to GUI coordinates each frame with the camera that renders the nameplates.
        private const float IconSize = 26f;
        private static Texture2D _icon;
        private static Texture2D _panelBg;
        private static Camera _cam;

        /// <summary>Current game cursor GUI coordinates (computed once per frame in Update).</summary>
        private static Vector2? _gameCursorGui;

        private static bool _noRendererLogged;

        // --- overriding the OS cursor (only while editor is open) ---
        private static bool _cursorOverridden;
        private static CursorLockMode _prevLock;
        private static bool _prevVisible;

        /// <summary>Set to -10 initially so the first cursor scan runs right away.</summary>
        private static float _lastCursorScan = -10f;

        // --- icon clicks ---
        // Clicking an icon DIRECTLY opens the editor. Icon hit areas are collected in Draw.
        private struct IconHit { public Rect Rect; public ulong Id; public string Name; }
        private static readonly List<IconHit> _icons = new List<IconHit>();
        private static int _clickLogs;

        /// <summary>The game's cursor in Unity position. null if not found.</summary>
        private static Transform _cursorTf;
        /// <summary>Renderers we actually turned off (restored later). Empty for pure-Transform cursors.</summary>
        private static readonly List<Renderer> _hiddenCursorRenderers = new List<Renderer>();
        /// Cursor candidates are logged only during the first scan.
        private static bool _cursorListLogged;

        /// Number of camera list scans so far (only the first few are logged).
        private static int _camListLogCount;

        /// <summary>Last logged diagnostics line (the same line is not logged again).</summary>
        private static string _lastDiag = "";
        private static readonly System.Text.StringBuilder _diag = new System.Text.StringBuilder();

        /// <summary>Fallback rect cache — reuse the last position briefly when the rect is lost for a moment.</summary>
        private static readonly Rect[] _lastRect = new Rect[8];
        private static readonly float[] _lastTime = new float[8];
        private static float _lastScanTime = -10f;

        /// <summary>Per-frame work: editor keys and cursor handling, game cursor position and icon clicks.</summary>
        public static void Update()
        {
            try
            {
                if (_editId != 0)
                {
                    ForceOsCursor(true);
                    HideGameCursor(true);
                    if (Input.GetKeyDown(KeyCode.Escape)) { CloseEditor(); return; }
                    // Ctrl+Enter is also polled here, alongside the key event check in DrawEditor,
                    // so either path saves.
                    if ((Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) &&
                        (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)))
                        SaveAndClose();
                    // No click handling and no cursor position update while the editor is open;
                    // _gameCursorGui keeps its last value.
                    return;
                }

                // Both calls do nothing unless an override or hidden renderers are still pending.
                ForceOsCursor(false);
                HideGameCursor(false);
                _gameCursorGui = GetGameCursorGui();

                if (!Input.GetMouseButtonDown(0) || _icons.Count == 0) return;

                // Input.mousePosition counts y from the bottom and GUI from the top, hence the
                // flip. The OS mouse is used only when it is visible and unlocked; otherwise only
                // the game cursor can hit an icon.
                Vector2? mouse = null;
                if (Cursor.visible && Cursor.lockState == CursorLockMode.None)
                {
                    var mp = Input.mousePosition;
                    mouse = new Vector2(mp.x, Screen.height - mp.y);
                }
                var cur = _gameCursorGui;

                foreach (var h in _icons)
                {
                    // Each hit area is padded by 6px per side, so a 26px icon is clickable over
                    // 38x38. The first icon that matches wins.
                    var r = new Rect(h.Rect.x - 6f, h.Rect.y - 6f, h.Rect.width + 12f, h.Rect.height + 12f);
                    if ((mouse.HasValue && r.Contains(mouse.Value)) || (cur.HasValue && r.Contains(cur.Value)))
                    { OpenEditor(h.Id, h.Name); return; }
                }

                // The miss log is capped at 10 lines, and the count is shared with exception
                // logging.
                if (Plugin.DebugLog.Value && _clickLogs < 10)
                {
                    _clickLogs++;
                    var a = _icons.Count > 0 ? _icons[0].Rect : default;
                    Plugin.L.LogInfo("[Click] miss: mouse=" +
                        (mouse.HasValue ? $"({mouse.Value.x:0},{mouse.Value.y:0})" : "locked") +
                        " gameCursor=" + (cur.HasValue ? $"({cur.Value.x:0},{cur.Value.y:0})" : "none") +
                        $" icon0=({a.x:0},{a.y:0}) lock={Cursor.lockState} visible={Cursor.visible}");
                }
            }
            catch (Exception e) { if (_clickLogs++ < 10) Plugin.L.LogError($"[Click] {e}"); }
        }

        /// <summary>Re-applies the cursor override late in the frame while the editor is open, in case the game changed it.</summary>
        public static void LateUpdate()
        {
            if (_editId == 0) return;
            ForceOsCursor(true);
            HideGameCursor(true);
        }

        private static void SaveAndClose() { NoteStore.Set(_editId, _editName, _editText); CloseEditor(); }
        /// <summary>
        /// Deleting is expressed as saving an empty text for this player.
        /// </summary>
        private static void DeleteAndClose() { NoteStore.Set(_editId, _editName, ""); CloseEditor(); }

        // --- game's cursor (renderer components inside its children) ---
        private static void HideGameCursor(bool hide)
        {
            try
            {
                if (hide)
                {
                    // GetGameCursorGui needs _cam, which is set only by icon drawing, so before
                    // any camera is found the game cursor cannot be hidden.
                    if (_cursorTf == null) GetGameCursorGui(); // resolve _cursorTf if not found
                    if (_cursorTf == null) return;
                    if (_hiddenCursorRenderers.Count == 0)
                    {
                        // First time: collect the enabled renderers of the cursor and its children
                        foreach (var c in _cursorTf.GetComponentsInChildren(Il2CppType.Of<Renderer>(), true))
                        {
                            var r = c?.TryCast<Renderer>();
                            // Only renderers that are enabled now are recorded, so restoring never
                            // turns on a renderer the game had switched off.
                            if (r != null && r.enabled) _hiddenCursorRenderers.Add(r);
                        }
                        // With no renderer found the list stays empty, so collection is retried
                        // every frame while the editor is open, but the warning is logged once.
                        if (_hiddenCursorRenderers.Count == 0 && !_noRendererLogged)
                        {
                            _noRendererLogged = true; // log only once
                            Plugin.L.LogWarning($"[Cursor] '{GetPath(_cursorTf)}'에서 숨길 Renderer를 찾지 못함");
                        }
                    }
                    // Applied every frame in case the game turns the renderers back on.
                    foreach (var r in _hiddenCursorRenderers) if (r != null) r.enabled = false;
                }
                else if (_hiddenCursorRenderers.Count > 0)
                {
                    // Re-enable, then clear, so the next time the editor opens the renderers are
                    // collected again from their current state.
                    foreach (var r in _hiddenCursorRenderers) if (r != null) r.enabled = true;
                    _hiddenCursorRenderers.Clear();
                }
            }
            catch (Exception e) { if (_clickLogs++ < 10) Plugin.L.LogError($"[Cursor] {e}"); }
        }

        private static void OpenEditor(ulong id, string name)
        {
            _editId = id;
            _editName = name;
            // The text area starts from the stored note; edits are kept only by SaveAndClose.
            _editText = NoteStore.Get(id);
            // cursor forced in Update while editor is open (also handles game restoring it mid-flight)
        }

        private static void CloseEditor()
        {
            _editId = 0;
            // The cursor is restored in Update.
        }

        private static void ForceOsCursor(bool on)
        {
            if (on)
            {
                // The previous lock and visibility are saved only on the first forced frame, so
                // calling this every frame does not overwrite them with the forced values.
                if (!_cursorOverridden)
                {
                    _prevLock = Cursor.lockState;
                    _prevVisible = Cursor.visible;
                    _cursorOverridden = true;
                }
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            }
            else if (_cursorOverridden)
            {
                Cursor.lockState = _prevLock;
                Cursor.visible = _prevVisible;
                _cursorOverridden = false;
            }
        }

        /// <summary>The game's cursor → GUI coordinates. Position is Unity cursor Transform + WorldToViewportPoint only.</summary>
        private static Vector2? GetGameCursorGui()
        {
            if (_cam == null) return null;

            if (_cursorTf == null || !_cursorTf.gameObject.activeInHierarchy)
            {
                // inactive means it disappeared — don't keep the reference, search again next time
                _cursorTf = null;
                // The search over every Transform runs at most every 2 seconds while the cursor is
                // missing; the -10 start lets the first one run at once.
                const float rescanInterval = 2f;
                if (Time.unscaledTime - _lastCursorScan < rescanInterval) return null;
                _lastCursorScan = Time.unscaledTime;

                int mask = _cam.cullingMask;
                foreach (var obj in Resources.FindObjectsOfTypeAll(Il2CppType.Of<Transform>()))
                {
                    var t = obj?.TryCast<Transform>();
                    if (t == null || !t.gameObject.activeInHierarchy) continue;
                    // Only objects on a layer this camera renders can be the visible cursor.
                    if ((mask & (1 << t.gameObject.layer)) == 0) continue; // layer rendered by the camera
                    if (t.name.IndexOf("cursor", StringComparison.OrdinalIgnoreCase) < 0) continue;
                    if (!_cursorListLogged) Plugin.L.LogInfo($"[Cursor] candidate '{GetPath(t)}'");
                    // Of several candidates keep the OUTERMOST one ("Cursor" > "Cursor/CursorRotator" > ...),
                    // which is the one to hide together with its children.
                    if (_cursorTf == null || GetDepth(t) < GetDepth(_cursorTf)) _cursorTf = t;
                }
                // Set after the first scan even if it found nothing, so candidates are only ever
                // logged for that scan.
                _cursorListLogged = true;
                if (_cursorTf == null) return null;
                Plugin.L.LogInfo($"[Cursor] using '{GetPath(_cursorTf)}'");
            }

            var vp = _cam.WorldToViewportPoint(_cursorTf.position);
            // Viewport y grows upward and GUI y downward. Example: vp (0.5, 0.25) on 1920x1080
            // gives (960, 810).
            return new Vector2(vp.x * Screen.width, (1f - vp.y) * Screen.height);
        }

        private static int GetDepth(Transform t)
        {
            int d = 0;
            for (var p = t.parent; p != null; p = p.parent) d++;
            return d;
        }

        private static string GetPath(Transform t)
        {
            string path = t.name;
            for (var p = t.parent; p != null; p = p.parent) path = p.name + "/" + path;
            return path;
        }

        // screen drawing
        private static void Diag(string s) { _diag.Append(s).Append(" | "); }

        private static void FlushDiag()
        {
            // Draw runs for every GUI event and clears the buffer each time, so only the Repaint
            // pass reaches the log.
            if (Event.current == null || Event.current.type != EventType.Repaint) return; // log once per frame
            string s = _diag.ToString(); _diag.Clear();
            // The buffer is cleared even with debug logging off, and a line equal to the last one
            // logged is not repeated.
            if (!Plugin.DebugLog.Value || s == _lastDiag) return;
            _lastDiag = s;
            Plugin.L.LogInfo($"[Diag] {s}");
        }

        public static void Draw()
        {
            _diag.Clear();
            try { DrawInner(); }
            catch (Exception e) { Diag("EXCEPTION " + e.GetType().Name + ": " + e.Message); }
            FlushDiag();
        }

        private static void DrawInner()
        {
            // Hit areas are cleared and refilled only on Repaint, so the list survives the Layout
            // and input passes and Update always tests against the rects from the last painted
            // frame. While the editor is open nothing is added, so the list stays empty and clicks
            // can't fall through to an icon.
            if (Event.current != null && Event.current.type == EventType.Repaint) _icons.Clear(); // hit areas are collected on Repaint

            if (!LoadoutPageOpen())
            {
                // Leaving the loadout page closes the editor without saving. Update then sees
                // _editId == 0 and restores the cursor.
                _editId = 0;
                return;
            }
            EnsureTextures();

            if (_editId != 0)
            {
                DrawEditor();
                return;
            }
            DrawIcons();
        }

        /// <summary>Is the loadout page open in the Lobby state?</summary>
        private static bool LoadoutPageOpen()
        {
            eGameStateName state = GameStateManager.CurrentStateName;
            if (state != eGameStateName.Lobby)
            {
                Diag($"state={state}");
                return false;
            }
            var layer = MainMenuGuiLayer.Current;
            if (layer == null) { Diag("MainMenuGuiLayer null"); return false; }
            var page = layer.PageLoadout;
            if (page == null) { Diag("PageLoadout null"); return false; }
            if (!page.gameObject.activeInHierarchy) { Diag("PageLoadout inactive"); return false; }
            return true;
        }

        private static void DrawIcons()
        {
            // Safe to dereference here because LoadoutPageOpen has already checked Current and
            // PageLoadout.
            var bars = MainMenuGuiLayer.Current.PageLoadout.m_playerLobbyBars;
            if (bars == null) { Diag("bars null"); return; }
            for (int i = 0; i < bars.Length; i++)
            {
                var bar = bars[i];
                if (bar == null) { Diag($"#{i} bar null"); continue; }
                var p = bar.m_player;
                if (p == null) { Diag($"#{i} empty"); continue; }
                if (p.IsBot) { Diag($"#{i} bot"); continue; }
                if (p.IsLocal && !Plugin.ShowOnSelf.Value) { Diag($"#{i} self(skip)"); continue; }
                var nick = bar.m_nickText;
                if (nick == null) { Diag($"#{i} nickText null"); continue; }

                Rect r = default;
                string why = "";
                // If the rect can't be computed, the last rect of this slot is reused for up to
                // 0.5 seconds. Only slots below 8 have a cache; others are skipped at once.
                if (nick.gameObject.activeInHierarchy && TryGetIconRect(nick.gameObject, out r, out why))
                {
                    if (i < _lastRect.Length) { _lastRect[i] = r; _lastTime[i] = Time.unscaledTime; }
                    Diag($"#{i} OK {p.NickName}");
                }
                else if (i < _lastRect.Length && Time.unscaledTime - _lastTime[i] < 0.5f) { r = _lastRect[i]; }
                else { Diag($"#{i} {(nick.gameObject.activeInHierarchy ? why : "nickText inactive")}"); continue; }

                ulong id = p.Lookup;
                GUI.color = NoteStore.HasNote(id) ? Orange : Color.white;
                if (Event.current.type == EventType.Repaint)
                    _icons.Add(new IconHit { Rect = r, Id = id, Name = p.NickName });

                // game's cursor is over this icon → tint it toward yellow
                if (_gameCursorGui.HasValue && r.Contains(_gameCursorGui.Value))
                    GUI.color = Color.Lerp(GUI.color, Color.yellow, 0.5f);

                if (_icon != null) GUI.DrawTexture(r, _icon);
                // Reset so GUI drawn after the icons is not tinted.
                GUI.color = Color.white;
            }
        }

        /// <summary>Player nameplate bounds → GUI rectangle next to the nickname, vertically centred on it.</summary>
        private static bool TryGetIconRect(GameObject nickObj, out Rect rect, out string why)
        {
            rect = default;
            why = "";

            // bounds = union of all renderers on nameplate (Sprite/Mesh). World AABB.
            bool has = false;
            Bounds b = default;
            // false: renderers on inactive children are left out of the bounds.
            foreach (var comp in nickObj.GetComponentsInChildren(Il2CppType.Of<Renderer>(), false))
            {
                var r = comp?.TryCast<Renderer>();
                if (r == null || !r.enabled) continue;
                var rb = r.bounds;
                // Renderers whose bounds size is under 1e-4 in length are ignored.
                if (rb.size.sqrMagnitude < 1e-8f) continue; // skip empty bounds
                // The first valid bounds seed b instead of being encapsulated into the default
                // value, because a default Bounds sits at the world origin and would stretch the
                // union out to it.
                if (!has) { b = rb; has = true; } else { b.Encapsulate(rb); }
            }
            if (!has) { why = "no Renderer"; return false; }

            // right end of the nameplate, at its vertical centre
            var world = new Vector3(b.max.x, b.center.y, b.center.z);
            var cam = FindCamera(nickObj.layer, world, nickObj.name);
            if (cam == null) { why = $"no camera sees layer {nickObj.layer}"; return false; }

            var vp = cam.WorldToViewportPoint(world);
            // Example: vp (0.6, 0.5) on 1920x1080 gives x = 1152 + 8 = 1160 and y = 540 - 13 =
            // 527.
            float x = vp.x * Screen.width + 8f;                 // 8px right of the nameplate end
            float y = (1f - vp.y) * Screen.height - IconSize * 0.5f;
            rect = new Rect(x, y, IconSize, IconSize);          // icon centred on the nameplate height
            return true;
        }

        /// <summary>Is the world point in front of the camera and inside its viewport (x,y in 0..1, small margin)?</summary>
        private static bool InView(Camera c, Vector3 world, out Vector3 vp)
        {
            vp = c.WorldToViewportPoint(world);
            // z > 0 means the point is in front of the camera. x and y may be up to 5% outside the
            // 0..1 viewport.
            return vp.z > 0f && vp.x >= -0.05f && vp.x <= 1.05f && vp.y >= -0.05f && vp.y <= 1.05f;
        }

        /// <summary>Returns the camera that renders the nameplate at the given world point, or null.
        /// The cached camera is used while it still sees the point; otherwise all cameras are scanned,
        /// at most once per second, so a camera change is picked up without scanning every frame.</summary>
        private static Camera FindCamera(int layer, Vector3 world, string objName)
        {
            int bit = 1 << layer;

            // Trust the cache only if the camera renders this layer AND the point is inside its viewport.
            if (_cam != null && (_cam.cullingMask & bit) != 0 && InView(_cam, world, out _))
                return _cam;

            // --- Camera full list scan (1 per second if failed) ---
            if (Time.unscaledTime - _lastScanTime < 1f) return null;
            _lastScanTime = Time.unscaledTime;

            bool log = _camListLogCount < 3;
            _camListLogCount++;
            if (log) Plugin.L.LogInfo($"[Cam] scan for '{objName}' layer={layer} screen={Screen.width}x{Screen.height}");
            Camera best = null;
            float bestScore = float.MinValue;
            foreach (var obj in Resources.FindObjectsOfTypeAll(Il2CppType.Of<Camera>()))
            {
                var c = obj?.TryCast<Camera>();
                if (c == null) continue;
                // FindObjectsOfTypeAll also returns cameras that belong to no loaded scene, and
                // this check drops them.
                if (!c.gameObject.scene.IsValid()) continue; // only real in-scene cameras

                bool layerOK = (c.cullingMask & bit) != 0;
                bool viewOK = InView(c, world, out var vp);
                if (log)
                    Plugin.L.LogInfo($"[Cam]   '{c.name}' layer={layerOK} view={viewOK} enabled={c.enabled} " +
                                     $"active={c.gameObject.activeInHierarchy} rt={c.targetTexture != null} " +
                                     $"ortho={c.orthographic} px={c.pixelWidth}x{c.pixelHeight} depth={c.depth} " +
                                     $"vp=({vp.x:0.00},{vp.y:0.00},{vp.z:0.0})");

                if (!layerOK) continue; // obj would be invisible
                if (!viewOK) continue;  // obj is outside its viewport (direction/projection mismatch)

                // active cameras first, then screen (not render target) cameras, then by depth
                float score = (c.gameObject.activeInHierarchy ? 100f : 0f)
                            + (c.targetTexture == null ? 10f : 0f) // main screen, not render target
                            + c.depth * 0.01f;
                if (score > bestScore) { bestScore = score; best = c; }
            }
            // _cam changes only when a different camera wins; after a failed scan the old camera
            // stays cached and GetGameCursorGui keeps using it.
            if (best != null && best != _cam)
            {
                _cam = best;
                Plugin.L.LogInfo($"[Cam] using '{best.name}'");
            }
            return best;
        }

        private static void DrawEditor()
        {
            // Capped at 520px wide, leaving at least 20px on each side of narrow screens.
            float w = Mathf.Min(520f, Screen.width - 40f);
            float h = 300f;
            var win = new Rect((Screen.width - w) / 2f, (Screen.height - h) / 2f, w, h);

            var box = new GUIStyle(GUI.skin.box);
            box.normal.background = _panelBg;
            GUI.color = Color.white;
            GUI.Box(win, "", box);

            GUI.Label(new Rect(win.x + 14f, win.y + 10f, w - 28f, 22f), "Player Note · " + _editName);
            GUI.Label(new Rect(win.x + 14f, win.y + 30f, w - 28f, 20f),
                $"Steam ID: {_editId}  (only visible to you)   Ctrl+Enter: Save · Esc: Close");

            // Handle Esc and Ctrl+Enter before the TextArea consumes the key events
            var ev = Event.current;
            if (ev != null && ev.type == EventType.KeyDown)
            {
                if (ev.keyCode == KeyCode.Escape) { ev.Use(); CloseEditor(); return; }
                if (ev.keyCode == KeyCode.Return || ev.keyCode == KeyCode.KeypadEnter)
                {
                    if (ev.control || ev.command) { ev.Use(); SaveAndClose(); return; } // Ctrl/Cmd+Enter = Save
                }
                // A separate character event for Enter with Ctrl or Cmd held is consumed so it
                // does not insert a line break before the save.
                if (ev.character == '\n' && (ev.control || ev.command)) ev.Use();
            }

            const string taName = "LobbyNotesText";
            GUI.SetNextControlName(taName);
            // The note is limited to 500 characters.
            _editText = GUI.TextArea(new Rect(win.x + 14f, win.y + 56f, w - 28f, h - 112f), _editText, 500);
            // Focus is forced on every pass, so the text area keeps keyboard focus while the
            // editor is open.
            GUI.FocusControl(taName); // auto-focus so you can type right away

            float by = win.y + h - 44f;
            float bw = 100f;
            if (GUI.Button(new Rect(win.x + 14f, by, bw, 30f), "Save")) { SaveAndClose(); return; }
            if (GUI.Button(new Rect(win.x + 24f + bw, by, bw, 30f), "Delete")) { DeleteAndClose(); return; }
            if (GUI.Button(new Rect(win.xMax - 14f - bw, by, bw, 30f), "Close")) CloseEditor();
        }

        private static void EnsureTextures()
        {
            if (_icon == null) _icon = MakeNotepadIcon();
            if (_panelBg == null)
            {
                // A 1x1 texture stretched as the panel background; HideAndDontSave keeps it out of
                // the hierarchy and out of unused-asset unloading.
                _panelBg = new Texture2D(1, 1) { hideFlags = HideFlags.HideAndDontSave };
                _panelBg.SetPixel(0, 0, new Color(0.08f, 0.08f, 0.09f, 0.95f));
                _panelBg.Apply();
            }
        }

        /// <summary>Builds a 32x32 notepad icon in code.</summary>
        private static Texture2D MakeNotepadIcon()
        {
            const int sz = 32;
            var t = new Texture2D(sz, sz, TextureFormat.RGBA32, false) { hideFlags = HideFlags.HideAndDontSave };
            t.filterMode = FilterMode.Bilinear;
            var clear = new Color(1, 1, 1, 0);
            // White ink lets GUI.color give the final colour: white, orange or the yellow hover
            // tint.
            var ink = Color.white; // white + different tints from GUI.color when drawing
            for (int y = 0; y < sz; y++)
                for (int x = 0; x < sz; x++)
                {
                    // SetPixel row 0 is the bottom of the texture, so rows 26 to 28 with the holes
                    // lie near the top edge.
                    bool page = x >= 6 && x <= 25 && y >= 3 && y <= 28;
                    bool fold = x + (31 - y) > 33 && x > 19 && y > 22; // fold corner
                    bool holes = y >= 26 && y <= 28 && x >= 6 && x <= 25 && ((x + 1) % 4 == 2); // spiral holes
                    bool line1 = (y == 8 || y == 13 || y == 18) && x >= 10 && x <= 21;
                    bool line2 = y == 23 && x >= 10 && x <= 17;
                    bool inside = page && !fold && !holes && !line1 && !line2;
                    t.SetPixel(x, y, inside ? ink : clear);
                }
            t.Apply();
            return t;
        }
    }
}
