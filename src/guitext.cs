/*
 * Shows the static total string as a GUIText, keeps it centred and raised above the ad area, and
 * changes its font to follow demo.theme.
 */
using UnityEngine;

public class guitext : MonoBehaviour
{
    /// <summary>
    /// Set from outside; Update copies it into the GUIText every frame.
    /// </summary>
    public static string total = string.Empty;
    public Font hollow;
    public Font regular;

    /// <summary>
    /// Remembers the font last chosen, so the font is set only when the theme changes.
    /// </summary>
    string currentFont = "hollow";

    void Start()
    {
        guiText.transform.localScale = new Vector3(0.56f,0.304f,0);
        // Height as a viewport fraction. Example: width 480, height 800 and adsHeight 50 give
        // max(50 + 40, 60) / 800 = 0.1125.
        float yP = Mathf.Max(1.0f * (demo.adsHeight + Screen.width / 12), Screen.width / 8) / Screen.height;

        transform.position = new Vector3(0.5f, yP, 0);

    }

    void Update()
    {
        guiText.text = guitext.total;

        // Theme "_l" picks the hollow font and "_s" the regular one; any other theme keeps the
        // current font.
        if (demo.theme == "_l")
        {
            if (currentFont != "hollow")
            {
                changeFont("hollow");
                guiText.font = hollow;
            }
        }
        if (demo.theme == "_s")
        {
            if (currentFont != "regular")
            {
                changeFont("regular");
                guiText.font = regular;
            }
        }

    }

    private void changeFont(string fnt)
    {
        this.currentFont = fnt;
    }
	
    void FixedUpdate()
    {
        // Worked out again every physics step, so the text follows changes to adsHeight or screen
        // size.
        float yP = Mathf.Max(1.0f * (demo.adsHeight + Screen.width / 12), Screen.width / 8) / Screen.height;

        transform.position = new Vector3(0.5f, yP, 0);

    }
}
