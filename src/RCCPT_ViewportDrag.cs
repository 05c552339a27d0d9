/*
 * Turns pointer input on this component's UI element into camera commands for whichever
 * RCCPT_CameraDirector is active. Pointer down and drag register each contact by id, and pointer
 * up and end-drag drop it. With one contact a drag sends its frame delta to FeedOrbit. With two or
 * more, the change in distance between the first two contacts goes to FeedZoom, and mouse-wheel
 * scroll goes to FeedZoom directly. Disabling the component clears all contacts and the pinch
 * baseline.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace QualeVo.RCCP.Tuner {

    /// <summary>
    /// Attach to the preview RawImage (which should have Raycast Target enabled) to drive the tuner camera
    /// with pointer drags and scroll/pinch zoom.
    /// </summary>
    [AddComponentMenu("BoneCracker Games/RCCP Tuner/RCCPT Viewport Drag")]
    public class RCCPT_ViewportDrag : MonoBehaviour, IPointerDownHandler, IDragHandler, IEndDragHandler, IPointerUpHandler, IScrollHandler {

        /// <summary>
        /// Example: the two contacts move from 246 to 300 pixels apart on a 1080-pixel-high screen,
        /// so (300 - 246) / 1080 = 0.05, and times the default 18 that sends a zoom of 0.9.
        /// </summary>
        [Tooltip("Zoom units applied per screen-height of two-finger pinch travel (higher = faster pinch zoom). The pinch distance is normalized by screen height first, so the feel is resolution independent.")]
        [Range(1f, 60f)]
        public float pinchZoomSensitivity = 18f;

        /// <summary>
        /// Keeps ids in the order they were first tracked, so a pinch always uses the two oldest
        /// contacts, while the dictionary holds each contact's latest position.
        /// </summary>
        private readonly List<int> pointerIds = new List<int>();
        private readonly Dictionary<int, Vector2> pointerPositions = new Dictionary<int, Vector2>();
        /// <summary>
        /// -1 means there is no baseline, so the next two-contact drag only records a distance and
        /// sends no zoom.
        /// </summary>
        private float lastPinchDistance = -1f;

        public void OnPointerDown(PointerEventData eventData) {
            Track(eventData);
        }

        public void OnPointerUp(PointerEventData eventData) {
            Untrack(eventData);
        }

        public void OnEndDrag(PointerEventData eventData) {
            Untrack(eventData);
        }

        public void OnDrag(PointerEventData eventData) {
            // Returns before Track, so without a director this drag adds no contact, but contacts
            // already added by pointer-down stay tracked.
            if (RCCPT_CameraDirector.ActiveDirector == null)
                return;

            Track(eventData);
            pointerPositions[eventData.pointerId] = eventData.position;

            // With two or more contacts no orbit is sent, even for the finger that moved, and any
            // third contact is tracked but left out of the distance.
            if (pointerIds.Count >= 2) {
                // Two-finger pinch: zoom from the change in the distance between the two contacts, normalized
                // by screen height so the feel is the same at any resolution/DPI.
                if (pointerPositions.TryGetValue(pointerIds[0], out Vector2 a) && pointerPositions.TryGetValue(pointerIds[1], out Vector2 b)) {
                    float dist = Vector2.Distance(a, b);
                    // Sends no zoom on the first frame after a reset and avoids dividing by a zero
                    // screen height.
                    if (lastPinchDistance >= 0f && Screen.height > 0) {
                        float normalizedDelta = (dist - lastPinchDistance) / Screen.height;
                        if (!Mathf.Approximately(normalizedDelta, 0f))
                            RCCPT_CameraDirector.ActiveDirector.FeedZoom(normalizedDelta * pinchZoomSensitivity);
                    }
                    lastPinchDistance = dist;
                }
            } else {
                RCCPT_CameraDirector.ActiveDirector.FeedOrbit(eventData.delta);
            }
        }

        public void OnScroll(PointerEventData eventData) {
            // The scroll delta is passed unscaled, because pinchZoomSensitivity applies only to
            // pinch.
            if (RCCPT_CameraDirector.ActiveDirector != null)
                RCCPT_CameraDirector.ActiveDirector.FeedZoom(eventData.scrollDelta.y);
        }

        /// <summary>
        /// Without this, contacts still held when the component is disabled would stay in the lists
        /// and could later count toward a pinch.
        /// </summary>
        private void OnDisable() {
            pointerIds.Clear();
            pointerPositions.Clear();
            lastPinchDistance = -1f;
        }

        private void Track(PointerEventData eventData) {
            if (!pointerPositions.ContainsKey(eventData.pointerId)) {
                pointerIds.Add(eventData.pointerId);
                lastPinchDistance = -1f;          // a new finger invalidates the pinch baseline
            }
            pointerPositions[eventData.pointerId] = eventData.position;
        }

        /// <summary>
        /// OnPointerUp and OnEndDrag both call this, so the second call finds nothing to remove but
        /// still resets the baseline, and the remaining fingers start a fresh pinch.
        /// </summary>
        private void Untrack(PointerEventData eventData) {
            if (pointerPositions.Remove(eventData.pointerId))
                pointerIds.Remove(eventData.pointerId);
            lastPinchDistance = -1f;
        }

    }

}
