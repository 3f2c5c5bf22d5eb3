using System.Collections.Generic;
using UnityEngine;

public class GlowObjectCmd : MonoBehaviour
{
    public LayerMask previousLayer;
    public List<GameObject> children;

    void init()
    {
        LayerMask rawLayer = this.gameObject.layer;
        previousLayer = rawLayer;

        foreach (Transform child in this.transform)
        {
            children.Add(child.gameObject);
        }
    }

    public void SetOutlineColor(bool outlineEnabled)
    {
        if (outlineEnabled)
        {
            LayerMask rawLayer = this.gameObject.layer;
            // Remember the current layer so that turning the outline off can put it back; a second
            // call while outlined keeps the layer from before the first.
            if (rawLayer != LayerMask.NameToLayer("OverUI"))
                previousLayer = rawLayer;
            // Only this object changes layer; child objects keep their own layers.
            this.transform.gameObject.layer = LayerMask.NameToLayer("OverUI");
        }
        else
        {
            this.transform.gameObject.layer = previousLayer;
        }
    }
}
