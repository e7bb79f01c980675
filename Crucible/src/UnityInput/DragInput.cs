/*
 * Turns the first touch or the left mouse button into drag messages, sent with SendMessage to
 * components on this GameObject. Each Update first ends a drag on touch end or mouse release, then
 * checks for a new press. A press at a point blocked by any enabled UserInterface does not start a
 * drag. While a drag lasts, OnDragDelta and OnDragPosition go out every frame, even when the
 * pointer has not moved.
 */
using UnityEngine;
using Crucible.UI;

namespace Crucible.UnityInput
{
    public class DragInput : MonoBehaviour
    {
        private bool _isDragging;
        private Vector2 _lastInputPosition;

        private void Update()
        {
            bool wasDragging = _isDragging;

            if (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Ended)
            {
                _isDragging = false;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                _isDragging = false;
            }

            // Starts from the last drag position, so OnDragStop reports that point unless a press
            // arrives in the same frame.
            Vector2 inputPos = _lastInputPosition;
            bool startedDragging = false;

            if (Input.GetMouseButtonDown(0))
            {
                inputPos = Input.mousePosition;
                startedDragging = true;
            }
            else if (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began)
            {
                inputPos = Input.touches[0].position;
                startedDragging = true;
            }

            if (wasDragging && !_isDragging)
            {
                SendMessage("OnDragStop", inputPos, SendMessageOptions.DontRequireReceiver);
            }

            // A release and a new press in one frame send OnDragStop first and then OnDragStart.
            if (startedDragging && !UserInterface.ContainsPoint(inputPos))
            {
                _isDragging = true;
                _lastInputPosition = inputPos;

                SendMessage("OnDragStart", inputPos, SendMessageOptions.DontRequireReceiver);
            }

            if (_isDragging)
            {
                Vector2 newPosition = _lastInputPosition;
                if (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Moved)
                {
                    newPosition = Input.touches[0].position;
                }
                else if (Input.GetMouseButton(0))
                {
                    newPosition = Input.mousePosition;
                }

                // The delta is zero when the touch is not moving and the button is not held, for
                // example during a stationary touch.
                Vector2 delta = newPosition - _lastInputPosition;
                _lastInputPosition = newPosition;

                SendMessage("OnDragDelta", delta, SendMessageOptions.DontRequireReceiver);
                SendMessage("OnDragPosition", newPosition, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
