/*
 * Relays Unity's Update, LateUpdate and OnGUI callbacks from this component to matching static
 * LobbyNoteUI methods.
 */
using UnityEngine;

namespace LobbyNotes
{
    public class NoteOverlay : MonoBehaviour
    {
        public NoteOverlay(System.IntPtr ptr) : base(ptr) { }

        /// <summary>
        /// Unity may call OnGUI several times per frame, once per GUI event, so Draw can run
        /// repeatedly.
        /// </summary>
        private void OnGUI()
        {
            LobbyNoteUI.Draw();
        }

        private void Update()
        {
            LobbyNoteUI.Update();
        }

        private void LateUpdate()
        {
            LobbyNoteUI.LateUpdate();
        }
    }
}
