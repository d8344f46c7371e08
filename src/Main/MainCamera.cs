/*
 * Keeps the camera above a target, looking straight down, with an offset the player controls: the
 * scroll wheel zooms relative to the point under the cursor, holding the mouse at a screen edge
 * pans, and a button recentres. The offset's height is clamped, and the camera eases toward the
 * offset each frame.
 */
using UnityEngine;

public class MainCamera : MonoBehaviour
{
    public Transform target;         // game object to follow
    public float dampingSpeed = 5;

    public float zoomSpeed = 1.0f;
    public float maxZoom = 700;
    public float minZoom = 10;
    public float defaultZoom = 200;
    
    public float mouseScrollSpeed = 0.7f;
    public float mouseOutside = 50;

    public Vector3 offsetFromTarget = new Vector3(0, 100, 0);
    /// <summary>
    /// Smoothed copy of offsetFromTarget; this is the offset the camera actually uses.
    /// </summary>
    Vector3 currentOffsetFromTarget = new Vector3(0, 100, 0);
    
    void Start()
    {
        // Start replaces any offset set in the inspector with a straight-down one at defaultZoom.
        offsetFromTarget = new Vector3(0, defaultZoom, 0);
        currentOffsetFromTarget = offsetFromTarget;
    }

    void LateUpdate()
    {
        if (!target)
        {
            return;
        }
                
        // adjust zoom in and out
        float mouseWheel = Input.GetAxis("Mouse ScrollWheel");
        Ray ray = camera.ScreenPointToRay(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
        // Intersects the cursor ray with the horizontal plane at the target's height to get the
        // world point the zoom moves toward.
        float t = (target.position.y - ray.origin.y) / ray.direction.y;
        Vector3 point = ray.origin + t * ray.direction;
        // Step length scales with height: at height 200 with zoomSpeed 1, a wheel value of 0.1
        // moves 20 units along the line to that point, so zoom feels the same at every height. A
        // negative value moves away from the point.
        Vector3 change = Vector3.MoveTowards(target.position + offsetFromTarget, point, mouseWheel * zoomSpeed * offsetFromTarget.y) - (target.position + offsetFromTarget);
        if (mouseWheel < 0)
        {
            // Zooming out keeps the upward part of the step but mirrors its sideways part.
            change = new Vector3(-change.x, change.y, -change.z);
        }
        offsetFromTarget += change;
        
        // zoom limits
        if (offsetFromTarget.y < minZoom) {
            offsetFromTarget = new Vector3(offsetFromTarget.x, minZoom, offsetFromTarget.z);
        }
        else if (offsetFromTarget.y > maxZoom) {
            offsetFromTarget = new Vector3(offsetFromTarget.x, maxZoom, offsetFromTarget.z);
        }
        
        // scroll camera when mouse is near edge of screen
        //   only scroll if mouse is not too far away from game window (keeps camera from
        //   scrolling forever when cursor is moved away from game window)
        if (Input.mousePosition.x <= 0)
        {
            if (Input.mousePosition.x >= -mouseOutside)
            {
                // Pans only while the cursor is at the edge or at most mouseOutside pixels beyond
                // it; speed grows with height, e.g. 0.7 times 200 gives 140 units a second.
                offsetFromTarget -= Vector3.right * mouseScrollSpeed * Time.deltaTime * offsetFromTarget.y;
            }
        }
        if (Input.mousePosition.x >= Screen.width-1)
        {
            if (Input.mousePosition.x <= Screen.width + mouseOutside)
            {
                offsetFromTarget += Vector3.right * mouseScrollSpeed * Time.deltaTime * offsetFromTarget.y;
            }
        }
        
        if (Input.mousePosition.y <= 0)
        {
            if (Input.mousePosition.y >= -mouseOutside)
            {
                offsetFromTarget -= Vector3.forward * mouseScrollSpeed * Time.deltaTime * offsetFromTarget.y;
            }
        }
        if (Input.mousePosition.y >= Screen.height-1)
        {
            if (Input.mousePosition.y <= Screen.height + mouseOutside)
            {
                offsetFromTarget += Vector3.forward * mouseScrollSpeed * Time.deltaTime * offsetFromTarget.y;
            }
        }
        
        // center on player ship
        if (Input.GetButton("Center On Player"))
        {
            offsetFromTarget = new Vector3(0, offsetFromTarget.y, 0);
        }
        
        // Closes dampingSpeed times deltaTime of the remaining gap each frame: 5 at 50 frames a
        // second closes a tenth.
        currentOffsetFromTarget = Vector3.Lerp(currentOffsetFromTarget, offsetFromTarget, dampingSpeed * Time.deltaTime);
        
        transform.position = target.position + currentOffsetFromTarget;
        // Looks at the ground point straight below, so the view stays top-down.
        transform.LookAt(new Vector3(transform.position.x, 0, transform.position.z));
    }
}
