/*
 * Sets the sorting layer and order of this object's particle renderer so particles draw on a
 * chosen UI layer, in play and edit mode.
 */
using UnityEngine;
[ExecuteInEditMode]
public class SortingLayerParticle : MonoBehaviour {

    public bool emmiter;
    public string layer = "ParticleUI";
	void Start () {

        if (emmiter)
        {
           // The legacy renderer gets the configurable layer and a fixed order of 100.
           GetComponent<ParticleRenderer>().sortingLayerName = layer;
            GetComponent<ParticleRenderer>().sortingOrder = 100;
        }else
            GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "ParticleUI";
	}
}
