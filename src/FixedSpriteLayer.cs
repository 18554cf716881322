/*
 * Sets the object's z to −(layer × 50 + subLayer) at Start and on each of the next three frames;
 * layer 2 with sub-layer 3 gives −103. Setting subLayer alone does not move the object until
 * UpdateZ runs again.
 */
using UnityEngine;
using System.Collections;

public class FixedSpriteLayer : MonoBehaviour {

    public SpriteLayer layer;
    int _subLayer;

    public int subLayer {
        get { return _subLayer; }
        set {
            _subLayer = value;
        }
    }

    public IEnumerator Start() {
        UpdateZ();
        yield return null;
        UpdateZ();
        yield return null;
        UpdateZ();
        yield return null;
        UpdateZ();
    }

    public void UpdateZ() {
        Vector3 p = transform.position;
        float z = -((int)layer*50f + _subLayer);
        transform.position = new Vector3( p.x, p.y, z );
    }
}
