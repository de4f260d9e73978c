/*
 * Moves a ring or gift with the finger through EasyTouch drag events, subscribing only while
 * enabled. A drag counts only if it started on this object; pick-up and drop are forwarded to the
 * object's ring or gift controller.
 */
using UnityEngine;

public class Drag : MonoBehaviour
{
    bool isDragged;

    void OnEnable()
    {
        EasyTouch.On_DragStart += On_DragStart;
        EasyTouch.On_Drag += On_Drag;
        EasyTouch.On_DragEnd += On_DragEnd;
    }

    void OnDisable()
    {
        EasyTouch.On_DragStart -= On_DragStart;
        EasyTouch.On_Drag -= On_Drag;
        EasyTouch.On_DragEnd -= On_DragEnd;
    }

    void OnDestroy()
    {
        // Unsubscribing again is harmless: removing a handler that is not attached leaves a C#
        // event unchanged.
        EasyTouch.On_DragStart -= On_DragStart;
        EasyTouch.On_Drag -= On_Drag;
        EasyTouch.On_DragEnd -= On_DragEnd;
    }

    public void On_DragStart(Gesture gesture)
    {
        // Only a drag that began on this object moves it.
        isDragged = gesture.pickObject == gameObject;
        if (!isDragged)
        {
            return;
        }
        RingObjectController ring = GetComponent<RingObjectController>();
        if (ring != null)
        {
            ring.PickUpRingObject();
        }
        else
        {
            // Without a ring controller, the object is taken to be a gift.
            GetComponent<GiftController>().PickUpGiftObject(gameObject);
        }
    }

    public void On_Drag(Gesture gesture)
    {
        if (isDragged)
        {
            Vector3 position = Camera.main.ScreenToWorldPoint(gesture.position);
            // Only x and y follow the finger; the object keeps its own depth.
            position.z = transform.position.z;
            transform.position = position;
        }
    }

    public void On_DragEnd(Gesture gesture)
    {
        if (!isDragged)
        {
            return;
        }
        // Cleared before the drop, so a later drag end cannot drop the object twice.
        isDragged = false;
        RingObjectController ring = GetComponent<RingObjectController>();
        if (ring != null)
        {
            ring.DropRingObject();
        }
        else
        {
            GetComponent<GiftController>().DropGiftObject(gameObject);
        }
    }
}
