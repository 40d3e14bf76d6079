/*
 * On quit, restores shared material properties: full cutoff on each listed material and cleared
 * light data.
 */
using UnityEngine;

public class MaterialReset : MonoBehaviour {
    public Material[] CutoffMaterials;
    public Material LightMaterial;

    public void OnApplicationQuit()
    {
        foreach (var m in CutoffMaterials)
        {
            m.SetFloat("_Cutoff", 1);
        }
        // Resets the light point and sets the light count to zero.
        LightMaterial.SetVector("_Point", new Vector4(25, 0, 0, 20));
        LightMaterial.SetInt("_LightsSize", 0);
        LightMaterial.SetTexture("_Lights", null);
    }
}
