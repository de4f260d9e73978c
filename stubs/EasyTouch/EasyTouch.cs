// Stand-in for the EasyTouch library: turns the pointer on Input into touch and drag gestures.
using System;
using System.Linq;
using UnityEngine;

public class Gesture { public Vector2 position; public GameObject pickObject; }

public class EasyTouch : MonoBehaviour
{
    public static event Action<Gesture> On_TouchStart, On_DragStart, On_Drag, On_DragEnd;

    bool down, dragging;
    Vector2 last;
    GameObject picked;

    void Update()
    {
        Vector2 pos = Input.mousePosition;
        bool now = Input.GetMouseButton(0);
        if (now && !down)
        {
            picked = Pick(pos);
            dragging = false;
            Raise(On_TouchStart, pos);
        }
        else if (now && pos != last)
        {
            if (!dragging) { dragging = true; Raise(On_DragStart, pos); }
            Raise(On_Drag, pos);
        }
        else if (!now && down && dragging) Raise(On_DragEnd, pos);
        down = now;
        last = pos;
    }

    void Raise(Action<Gesture> e, Vector2 pos) => e?.Invoke(new Gesture { position = pos, pickObject = picked });

    // The object whose enabled 2D collider holds the touched world point, the one nearest the camera first.
    static GameObject Pick(Vector2 screen)
    {
        Vector2 p = Camera.main.ScreenToWorldPoint(screen);
        return FindObjectsOfType<Collider2D>()
            .Where(c => c.enabled && c.OverlapPoint(p))
            .OrderBy(c => c.transform.position.z).Select(c => c.gameObject).FirstOrDefault();
    }
}
