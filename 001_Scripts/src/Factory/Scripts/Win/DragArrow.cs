/*
 * Lets the user drag a UI element while keeping it inside the canvas. The begin-drag handler
 * records where within the element it was grabbed. Every drag event then moves the element under
 * the pointer by that offset and clamps its local position.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DragArrow : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    private Vector3 dir;

    private RectTransform rt;

    private Transform mTran;

    private Transform mycanvas;

    private Vector2 screenSize;

    private Vector2 arrowSize;

    // Use this for initialization
    void Start()
    {
        mTran = transform;
        rt = gameObject.GetComponent<RectTransform>();

        Bounds b = RectTransformUtility.CalculateRelativeRectTransformBounds(transform.parent, transform);
        // The canvas is taken to be four parents up. Its size and the arrow's size set the clamp
        // limits and are read once here.
        mycanvas = mTran.parent.parent.parent.parent;
        screenSize = mycanvas.GetComponent<RectTransform>().sizeDelta;
        arrowSize = mTran.GetComponent<RectTransform>().sizeDelta;
    }

    void Update()
    {

    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        Vector3 pos;
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, eventData.position, eventData.pressEventCamera, out pos);

        // Offset from the element's position to the grab point, so the element does not jump to
        // center itself under the pointer.
        dir = pos - rt.position;

        SetDraggedPosition(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        SetDraggedPosition(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        SetDraggedPosition(eventData);
    }

    void SetDraggedPosition(PointerEventData eventData)
    {
        Vector3 pos;
        // If the screen point cannot be mapped onto the element's plane, the position is left as
        // it was.
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rt,
                eventData.position, eventData.pressEventCamera, out pos))
        {
            rt.position = pos - dir;

            // Each axis is clamped to plus or minus half the canvas size minus half the arrow
            // size. Example: a canvas 1080 wide and an arrow 100 wide keep x within -490 to 490.
            if(rt.localPosition.x < arrowSize.x/ 2 - screenSize.x/2)
            {
                rt.localPosition = new Vector3(arrowSize.x / 2 - screenSize.x / 2, rt.localPosition.y, rt.localPosition.z);
            }
            if(rt.localPosition.x > (screenSize.x / 2 - arrowSize.x / 2))
            {
                rt.localPosition = new Vector3(screenSize.x / 2 - arrowSize.x / 2, rt.localPosition.y, rt.localPosition.z);
            }
            if(rt.localPosition.y < (arrowSize.y / 2 - screenSize.y / 2))
            {
                rt.localPosition = new Vector3(rt.localPosition.x, arrowSize.y / 2 - screenSize.y / 2, rt.localPosition.z);
            }
            if (rt.localPosition.y > (screenSize.y / 2 - arrowSize.y / 2))
            {
                rt.localPosition = new Vector3(rt.localPosition.x, screenSize.y / 2 - arrowSize.y / 2, rt.localPosition.z);
            }
        }
        Debug.Log(rt.localPosition);
    }
}
