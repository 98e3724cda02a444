/*
 * When the height-to-width ratio exceeds 1.5, shrinks the object to 1.5 / ratio, so 2160 by 1080
 * gives 0.75; otherwise the scale is 1.
 */
using UnityEngine;

public class UIListRoot:MonoBehaviour
{
    float fixRes = 1.5f;
    float currentRes = -1;

    void Update()
    {
        float co = (float)Screen.height / (float)Screen.width;
        if (co != currentRes)
        {
            currentRes = co;
            float ccc = 1;
            if (co > fixRes)
            {
                ccc = fixRes / co;
            }
            transform.localScale = new Vector3(ccc, ccc, 1);
        }
    }
}
