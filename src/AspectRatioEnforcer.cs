/*
 * Shrinks the attached camera's viewport to a centered 2:3 area once at Start; while playing, an
 * Awake that finds no shared background camera creates one that draws no layers.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class AspectRatioEnforcer : MonoBehaviour
{
    private static GameObject _cameraBoxing = null;

    void Awake()
    {
		if(Application.isPlaying && _cameraBoxing == null)
        {
            _cameraBoxing = new GameObject("-Camera Boxing");
            _cameraBoxing.AddComponent("Camera");

            Camera boxingCam = _cameraBoxing.GetComponent("Camera") as Camera;
            boxingCam.depth = -100;
            boxingCam.cullingMask = 0;
            boxingCam.backgroundColor = Color.black;
        }
    }

    void Start()
    {
        float targetAspect = 2.0f / 3.0f;

        // Screen aspect over target aspect: 1080x1920 gives 0.5625/0.667 = 0.84, so height 0.84
        // with y 0.08 leaves bars at top and bottom.
        float scale = (float)Screen.width / (float)Screen.height / targetAspect;

        Camera cam = GetComponent<Camera>();

        if(scale < 1)
        {
            Rect rect = cam.rect;

            rect.width = 1;
            rect.height = scale;
            rect.x = 0;
            rect.y = (1-scale) / 2;

            cam.rect = rect;
        }
        else
        {
            // 1536x2048 gives scale 1.125, so width 0.89 and x 0.056 leave bars at the sides.
            float newWidth = 1 / scale;
            Rect rect = cam.rect;

            rect.width = newWidth;
            rect.height = 1;

            rect.x = (1 - newWidth) / 2;
            rect.y = 0;

            cam.rect = rect;
        }
    }
}
