/*
 * On Start, loads the LUT texture named by LutTextureName (DLC first, then Resources) and assigns
 * it to the main camera's AmplifyColorEffect, doing nothing if either is missing.
 */
using UnityEngine;
using JCore;

public class CChangeLUT : MonoBehaviour
{
    public string LutTextureName = "LUT_chap1";

    void Start()
    {

        Texture lut = CDlcUtility.GetPrefab<Texture>("Textures/Camera_LUT/" + LutTextureName, ".prefab");
        if (lut == null)
        {
            return;
        }
        AmplifyColorEffect clrEffect = Camera.main.GetComponent<AmplifyColorEffect>();
        if (clrEffect == null)
        {
            return;
        }
        clrEffect.LutTexture = lut;
    }
}
