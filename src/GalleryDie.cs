/*
 * Holds a reference to one die GameObject shown in a gallery row.
 */
using UnityEngine;

public class GalleryDie
{
    public GameObject gameObject;
    public GalleryDie(GameObject gameObject)
    {
        this.gameObject = gameObject;
    }
}
