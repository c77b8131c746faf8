// Stand-in for Unity's engine part: the EventSystem's pointer input module (engine not available here), written for
// this project. The host calls these to press, release, click and drag on a UI object; as Unity's ExecuteEvents
// does, each event goes to the first object from the target up through its parents that has an active handler.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public static class PointerInput
    {
        static Vector2 pressPosition;
        internal static bool pointerOverUI;

        static PointerEventData Data(Vector2 pos, Vector2 delta = default, int pointerId = 0) => new PointerEventData(EventSystem.current)
        {
            position = pos, delta = delta, pressPosition = pressPosition, pointerId = pointerId, eligibleForClick = true,
            clickCount = 1, clickTime = Time.unscaledTime,
        };

        public static bool Down(GameObject target, Vector2 pos)
        {
            pressPosition = pos;
            pointerOverUI = true;
            return Send<IPointerDownHandler>(target, Data(pos), (h, d) => h.OnPointerDown(d));
        }
        public static bool Up(GameObject target, Vector2 pos)
        {
            pointerOverUI = false;
            return Send<IPointerUpHandler>(target, Data(pos), (h, d) => h.OnPointerUp(d));
        }
        // A tap: down, up, then the click (Button.onClick if interactable, a Toggle flips).
        public static bool Click(GameObject target) => Click(target, ScreenCenterOf(target));
        public static bool Click(GameObject target, Vector2 pos)
        {
            bool any = Down(target, pos);
            any |= Up(target, pos);
            any |= Send<IPointerClickHandler>(target, Data(pos), (h, d) => h.OnPointerClick(d));
            return any;
        }
        public static bool BeginDrag(GameObject target, Vector2 pos)
        {
            pressPosition = pos;
            var d = Data(pos); d.dragging = true;
            return Send<IBeginDragHandler>(target, d, (h, e) => h.OnBeginDrag(e));
        }
        public static bool Drag(GameObject target, Vector2 pos, Vector2 delta)
        {
            var d = Data(pos, delta); d.dragging = true;
            return Send<IDragHandler>(target, d, (h, e) => h.OnDrag(e));
        }
        public static bool EndDrag(GameObject target, Vector2 pos)
        {
            return Send<IEndDragHandler>(target, Data(pos), (h, e) => h.OnEndDrag(e));
        }

        // Typing into an InputField: its text changes (onValueChanged), then editing ends (onEndEdit).
        public static bool Type(GameObject target, string text)
        {
            var field = target != null ? target.GetComponent<InputField>() : null;
            if (field == null || !field.IsActive() || !field.IsInteractable()) return false;
            Guard(field, () => { field.text = text; field.onEndEdit.Invoke(field.text); });
            return true;
        }

        // Moving a Slider to a value (onValueChanged fires if it changes).
        public static bool Slide(GameObject target, float value)
        {
            var slider = target != null ? target.GetComponent<Slider>() : null;
            if (slider == null || !slider.IsActive() || !slider.IsInteractable()) return false;
            Guard(slider, () => slider.value = value);
            return true;
        }

        static void Guard(Object context, Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e, context); }
        }

        static Vector2 ScreenCenterOf(GameObject target) =>
            target != null && target.transform is RectTransform rt ? rt.anchoredPosition : new Vector2(Screen.width / 2f, Screen.height / 2f);

        // ExecuteEvents.ExecuteHierarchy: the first object (target, then its parents) with an active handler gets it.
        static bool Send<T>(GameObject target, PointerEventData data, Action<T, PointerEventData> call) where T : class, IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            var handlers = new List<Component>();
            for (var t = target.transform; t != null; t = t.parent)
            {
                handlers.Clear();
                foreach (var c in t.gameObject.GetComponents<Component>())
                    if (c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)) handlers.Add(c);
                if (handlers.Count == 0) continue;
                data.pointerPress = t.gameObject;
                foreach (var h in handlers)
                {
                    try { call((T)(object)h, data); }
                    catch (Exception e) { Debug.LogException(e, h); }
                }
                return true;
            }
            return false;
        }
    }
}
