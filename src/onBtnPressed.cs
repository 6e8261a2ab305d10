/*
 * On click, calls the public parameterless method named by methodName on the demo instance gm
 * through reflection.
 */
using UnityEngine;

public class onBtnPressed : MonoBehaviour
{
    public demo gm;
    public string methodName = "onHistBtnPressed";

    void OnClick()
    {
        // GetMethod finds only public methods; if no method matches, info is null and the Invoke
        // call throws.
        var info = gm.GetType().GetMethod(methodName);
        info.Invoke(gm, null);
    }
}
