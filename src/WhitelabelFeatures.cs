/*
 * A serializable pairing of an app id with a list of feature GameObjects.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class WhitelabelFeatures
{
    public string appId;
    public List<GameObject> features;
}
