/*
 * Shows the static roll_info string near the left edge and moves it every physics step, using
 * screen width in p_mode and screen height otherwise.
 */
using UnityEngine;

public class guitext2 : MonoBehaviour
{

    public static string roll_info = string.Empty;

    void Start()
    {
        guiText.transform.localScale = new Vector3(0.3f, 0.2f, 0);
        // Example: width 480, height 800 and adsHeight 50 give max(50 + 80 + 20, 80 + 40) / 800 =
        // 0.1875.
        float yP = Mathf.Max(1.0f * (demo.adsHeight + Screen.width / 6 + 20), Screen.width / 6 + Screen.width / 12) / Screen.height;
        transform.position = new Vector3(0.03f, yP, 0);
    }

    void Update()
    {
        // Copied from the static field each frame, so other code only has to set roll_info.
        guiText.text = guitext2.roll_info;
    }

    void FixedUpdate()
    {

        if (demo.p_mode)
        {
            float yP = Mathf.Max(1.0f * (demo.adsHeight + Screen.width / 6 + 20), Screen.width / 6 + Screen.width / 12) / Screen.height;
            transform.position = new Vector3(0.03f, yP, 0);
            transform.localScale = new Vector3(0.3f, 0.2f, 0);
        }
        else
        {
            // Outside p_mode, height replaces width in the offsets and the x scale is halved to
            // 0.15.
            float yP = Mathf.Max(1.0f * (demo.adsHeight + Screen.height / 6 + 20), Screen.height / 6 + Screen.height / 12) / Screen.height;
            transform.position = new Vector3(0.03f, yP, 0);
            transform.localScale = new Vector3(0.15f, 0.2f, 0);
        }
    }
}
