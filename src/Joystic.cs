/*
 * Implements a floating on-screen joystick that turns a drag into eight-way integer input for
 * PlayerMovement. A pointer press moves the knob and its borders to the touch point. Each drag
 * clamps the knob within radius of the borders' centre, and PassToPlayer maps the offset to -1, 0
 * or 1 on each axis. Ending the drag zeroes the input and recentres the knob. startPosition is
 * reread from borders in FixedUpdate and at the start of each drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Joystic : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler
{
    /// <summary>
    /// A world-space distance. Awake scales borders to the diameter, so a border graphic of unit
    /// size matches the clamp circle.
    /// </summary>
    public float radius;
    /// <summary>
    /// The fraction of radius the knob must travel before any input is sent: with radius 2 and
    /// margin 0.5, offsets shorter than 1 send zeros.
    /// </summary>
    public float margin = 0.5f;
    /// <summary>
    /// Bounds on |x|/|y| that count as diagonal. A ratio of 0.7 to 1.4 means both axes move.
    /// </summary>
    public float diagonalRangeMin = 0.7f;
    public float diagonalRangeMax = 1.4f;
    public Vector2 startPosition;
    public Vector2 posChangeVector;
    public Vector2 selectedTouchVector = Vector2.zero;
    public float xMoved = 0f;
    public float yMoved = 0f;
    public bool gotStartPos = false;
    public Touch myTouch;

    public GameObject borders;

    private void Awake()
    {
        borders.transform.localScale = new Vector3(radius*2, radius*2, 1);
    }

    private void FixedUpdate()
    {
        startPosition = borders.transform.position;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        startPosition = borders.transform.position;
        transform.position = startPosition;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Converts screen pixels to world space so the touch can be compared with the world-space
        // startPosition. The z component is dropped by the assignment to Vector2.
        selectedTouchVector = Camera.main.ScreenToWorldPoint(eventData.position);
        posChangeVector = selectedTouchVector - startPosition;
        posChangeVector = Vector2.ClampMagnitude(posChangeVector, radius);
        transform.position = startPosition + posChangeVector;

        // Measured after clamping, so the offset's length never exceeds radius.
        xMoved = transform.position.x - startPosition.x;
        yMoved = transform.position.y - startPosition.y;

        PassToPlayer();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Clears the input so the player does not keep moving after release.
        GameManager.instance.Player.GetComponent<PlayerMovement>().horizontal = 0;
        GameManager.instance.Player.GetComponent<PlayerMovement>().vertical = 0;
        
        transform.position = startPosition;
        posChangeVector = Vector2.zero;

        xMoved = 0;
        yMoved = 0;
    }

    void PassToPlayer()
    {
        int horMove = 0;
        int verMove = 0;
        if (posChangeVector.magnitude / radius >= margin)
        {
            int dirX = xMoved >= 0 ? 1 : -1;
            int dirY = yMoved >= 0 ? 1 : -1;

            // Example: x 1 and y -1.2 give a ratio of about 0.83, which is diagonal, so the output
            // is 1 and -1. x 1.5 and y 0.5 give 3, so only horizontal is sent. With y at 0 the
            // float division yields infinity, which is not diagonal, so the horizontal branch
            // runs.
            bool isDiagonal = Mathf.Abs(xMoved) / Mathf.Abs(yMoved) >= diagonalRangeMin && Mathf.Abs(xMoved) / Mathf.Abs(yMoved) <= diagonalRangeMax;
            Debug.Log(isDiagonal);

            if (isDiagonal)
            {
                horMove = dirX;
                verMove = dirY;
            }
            else if (Mathf.Abs(xMoved) > Mathf.Abs(yMoved))
            {
                horMove = dirX;
            }
            else
            {
                verMove = dirY;
            }
        }
        // Written on every drag event, including zeros inside the dead zone, so the player stops
        // once the knob comes back near the centre.
        GameManager.instance.Player.GetComponent<PlayerMovement>().horizontal = horMove;
        GameManager.instance.Player.GetComponent<PlayerMovement>().vertical = verMove;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Vector2 localPoint;
        // Turns the touch into a point local to the knob's rect. Adding it to anchoredPosition
        // moves the knob onto the touch, and borders follow so the next drag is centred there.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), eventData.position, Camera.main, out localPoint);
        GetComponent<RectTransform>().anchoredPosition = new Vector2(GetComponent<RectTransform>().anchoredPosition.x + localPoint.x, GetComponent<RectTransform>().anchoredPosition.y + localPoint.y);
        borders.GetComponent<RectTransform>().anchoredPosition = GetComponent<RectTransform>().anchoredPosition;
    }
}
