/*
 * Places the joystick wherever a press lands inside this field and forwards every drag event to
 * its Joystic component, so the stick works from any touch point.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class JoysticField : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler
{
  public GameObject joystic;

  public void OnPointerDown(PointerEventData eventData)
  {
    Vector2 localPoint;

    // Converts the press from screen space into this rectangle's local space using the main
    // camera.
    RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), eventData.position, Camera.main, out localPoint);
    joystic.GetComponent<RectTransform>().anchoredPosition = new Vector2(localPoint.x, localPoint.y);
    joystic.GetComponent<Joystic>().borders.GetComponent<RectTransform>().anchoredPosition = joystic.GetComponent<RectTransform>().anchoredPosition;
    // Starting and updating the drag at once makes the press itself count as stick input without
    // waiting for movement.
    joystic.GetComponent<Joystic>().OnBeginDrag(eventData);
    joystic.GetComponent<Joystic>().OnDrag(eventData);
  }

  public void OnBeginDrag(PointerEventData eventData) { joystic.GetComponent<Joystic>().OnBeginDrag(eventData); }

  public void OnDrag(PointerEventData eventData) { joystic.GetComponent<Joystic>().OnDrag(eventData); }

  public void OnEndDrag(PointerEventData eventData) { joystic.GetComponent<Joystic>().OnEndDrag(eventData); }
}
