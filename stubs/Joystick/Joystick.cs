// Stand-in for the Joystick Pack on-screen joystick (asset not available here): Horizontal/Vertical from the pointer on it, or set by the host.
using UnityEngine;
using UnityEngine.EventSystems;

public class Joystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    private Vector2 _input;

    public float Horizontal => _input.x;
    public float Vertical => _input.y;

    /// <summary>Holds the stick at (horizontal, vertical), clamped to the unit circle, as a finger would.</summary>
    public void SetInput(float horizontal, float vertical) =>
        _input = Vector2.ClampMagnitude(new Vector2(horizontal, vertical), 1f);

    public void OnPointerDown(PointerEventData eventData) => OnDrag(eventData);

    /// <summary>Offset of the pointer from the joystick's centre over its radius (half its width, else 100).</summary>
    public void OnDrag(PointerEventData eventData)
    {
        var rectTransform = transform as RectTransform;
        var radius = rectTransform != null && rectTransform.sizeDelta.x > 0 ? rectTransform.sizeDelta.x / 2 : 100f;
        var offset = eventData.position - (Vector2) transform.position;
        SetInput(offset.x / radius, offset.y / radius);
    }

    public void OnPointerUp(PointerEventData eventData) => _input = Vector2.zero;
}
