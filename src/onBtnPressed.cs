using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using Path = System.IO.Path;
using UnityEngine;
using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public class onBtnPressed : MonoBehaviour
{
    public demo gm;
    public string methodName = "onHistBtnPressed";

    /// <summary>
    /// Calls the public demo method named in methodName by reflection; an unknown name returns
    /// null, so Invoke throws.
    /// </summary>
    void OnClick()
    {
        var info = gm.GetType().GetMethod(methodName);
        info.Invoke(gm, null);
    }
}
