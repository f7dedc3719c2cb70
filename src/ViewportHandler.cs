/*
 * Sets the orthographic size every frame, editor included, so the view spans targetWidth pixels,
 * e.g. 640 on 1920x1080 gives size 1.8.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class ViewportHandler : MonoBehaviour
{
    public int targetWidth = 640;
    public float pixelsToUnits = 100;

    void Update()
    {
        Camera camera = GetComponent<Camera>();
        int height = Mathf.RoundToInt(targetWidth / (float) Screen.width * Screen.height);
        camera.orthographicSize = height / pixelsToUnits / 2;
    }
}
