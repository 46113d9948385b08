/*
 * Drives a move bar's visuals. The content object starts hidden and is shown or hidden through
 * SetVisible. UpdateDirection turns each of the four arrows on only when its flag is set in the
 * EditDirection bit mask.
 */
using UnityEngine;

namespace Script.GameEditor.EditTool
{
    public class EditMoveBarDrag : MonoBehaviour
    {
        public GameObject LeftArrow;
        public GameObject RightArrow;
        public GameObject UpArrow;
        public GameObject DownArrow;
        public GameObject Content;

        private void Awake()
        {
            SetVisible(false);
        }

        public void SetVisible(bool visible)
        {
            Content.SetActive(visible);
        }

        public void UpdateDirection(EditDirection direction)
        {
            // Each arrow tests its own bit, so a combined value such as Left | Up shows two arrows
            // at once.
            LeftArrow.SetActive((direction & EditDirection.Left) == EditDirection.Left);
            RightArrow.SetActive((direction & EditDirection.Right) == EditDirection.Right);
            UpArrow.SetActive((direction & EditDirection.Up) == EditDirection.Up);
            DownArrow.SetActive((direction & EditDirection.Down) == EditDirection.Down);
        }
    }
}
