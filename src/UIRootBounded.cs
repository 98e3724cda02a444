using UnityEngine;

/// <summary>
/// This script makes it possible to scale NGUI widgets dynamically, while keeping them pixel-perfect.
/// If you use this script, be sure to attach it to the root object of your NGUI hierarchy.
/// </summary>
[AddComponentMenu("NGUI/UI/Root Bounded")]
[ExecuteInEditMode]
public class UIRootBounded : UIBaseBroadcaster {

    public Vector2 designedSize = new Vector2(480, 320);
    public Vector2 calculatedSize = new Vector2(320, 480);
    public bool useHorizontal = true;
    public bool forceHorizontal = false;    // Ignore designedSize.y, keeping the current bounds
    public BoxCollider fullAreaCollider;

    [HideInInspector] public int manualHeight = 800;

    Transform mTrans;
    Camera mCam;

    void Start () {
        mTrans = transform;
        mCam = camera;
        if(mCam == null) mCam = GetComponentInChildren<Camera>();

        // Turn off the UIOrthoCamera because this script is going to do the same thing
        UIOrthoCamera mOrthoCam = GetComponentInChildren<UIOrthoCamera>();
        if(mOrthoCam != null) {
            Camera cam = mOrthoCam.gameObject.GetComponent<Camera>();
            mOrthoCam.enabled = false;
            if(cam != null) {
                // An orthographic size of 1 makes the view 2 units high, which is why the scales
                // below are 2 divided by a design size.
                cam.orthographicSize = 1f;
            }
        }
    }

    void Update () {
        // With no camera found, the root is never rescaled.
        if(mCam == null)
            return;

        // Make sure that we stay pixel-perfect
        Vector3 scale = mTrans.localScale;

        // X = Y * ratio
        float ratio = (float)Screen.width / (float)Screen.height;

        // True when the screen is narrower than the design aspect. For 480x320 on 1024x768: 320 *
        // 1.333 = 426.7 < 480, so the width is held at 480 and the height becomes 360. On
        // 1920x1080 (568.9 > 480), the height is held at 320 and the width becomes 568.9.
        bool fits = designedSize.y * Screen.width / Screen.height < designedSize.x;

        if(forceHorizontal) {
            useHorizontal = true;
        } else {
            useHorizontal = fits;
        }

        float scaleX;
        float scaleY;
        if(!useHorizontal) {
            // For example, 2 / 320 = 0.00625, so 320 design pixels fill the 2-unit view height.
            scaleY = 2f / designedSize.y;
            scaleX = scaleY;
            calculatedSize.y = designedSize.y;
            calculatedSize.x = calculatedSize.y * ratio;
        } else {
            // The view is 2 * ratio units wide: 2 / 480 * 1.333 ≈ 0.00556, and 480 pixels then
            // span 2.667 units.
            scaleX = 2f / designedSize.x * ratio;
            scaleY = scaleX;
            calculatedSize.x = designedSize.x;
            calculatedSize.y = calculatedSize.x / ratio;
        }

        if(fullAreaCollider != null) {
            fullAreaCollider.size = calculatedSize;
        }

        manualHeight = (int)calculatedSize.y;

        // The scale is written only when it differs, and z uses scaleX to keep it uniform.
        if(
            !Mathf.Approximately(scale.x, scaleX) ||
            !Mathf.Approximately(scale.y, scaleY) ||
            !Mathf.Approximately(scale.z, scaleX)
        )
            mTrans.localScale = new Vector3(scaleX, scaleY, scaleX);
    }
}
