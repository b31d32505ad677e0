/*
 * Each frame, records the name of the 2D collider under the mouse. The name is drawn at the top
 * left and kept after the pointer moves off.
 */
using UnityEngine;

public class MouseTest : MonoBehaviour {

    string lastHit = string.Empty;

	void Update()
    {
        if (Camera.main != null)
        {
            // Mouse pixels are converted to world space for the 2D point query.
            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Collider2D col = Physics2D.OverlapPoint(pos);
            if (col != null && col.gameObject != null)
            {
                lastHit = col.gameObject.name;
            }
        }
    }

    void OnGUI()
    {
        GUI.Label(new Rect(0, 0, 300, 50), lastHit);
    }
}
