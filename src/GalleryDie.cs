using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using Path = System.IO.Path;
using UnityEngine;
using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

/// <summary>
/// Holds a single slider die's GameObject.
/// </summary>
public class GalleryDie
{
    public GameObject gameObject;
    public GalleryDie(GameObject gameObject)
    {
        this.gameObject = gameObject;
    }
}
