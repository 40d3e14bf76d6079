/*
 * Blurs the camera image. OnRenderImage shrinks the frame to a quarter of its width and height,
 * blurs it with a set number of four-tap passes, then stretches the result to the output. Start
 * turns the component off when image effects or the shader are unsupported. Enabling it turns off
 * the linked disableBlur component, and disabling it turns that one back on when the open window
 * carries a BlurBG.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Blur/Blur")]
public class BlurEffect : MonoBehaviour
{

    public Shader blurShader;
    public BlurEffect disableBlur;
    public int iterations = 3;
    public float blurSpread = 0.6f;

    /// <summary>
    /// Built on first use from blurShader and kept in a static field, so every instance shares one
    /// material; HideFlags.DontSave keeps it out of saved scenes.
    /// </summary>
    protected Material material
    {
        get
        {
            if (m_Material == null)
            {
                m_Material = new Material(blurShader);
                m_Material.hideFlags = HideFlags.DontSave;
            }
            return m_Material;
        }
    }
    protected void Start()
    {
        if (!SystemInfo.supportsImageEffects)
        {
            enabled = false;
            return;
        }

        if (!blurShader || !material.shader.isSupported)
        {
            enabled = false;
            return;
        }
    }

    // Performs one blur iteration.
    public void FourTapCone(RenderTexture source, RenderTexture dest, int iteration)
    {
        // The tap offset grows with each pass: with the default spread of 0.6, pass 0 samples at
        // ±0.5, pass 1 at ±1.1 and pass 2 at ±1.7.
        float off = 0.5f + iteration * blurSpread;
        Graphics.BlitMultiTap(source, dest, material,
                              new Vector2(-off, -off),
                              new Vector2(-off, off),
                              new Vector2(off, off),
                              new Vector2(off, -off));
    }

    // Downsamples the texture to a quarter resolution.
    private void DownSample4x(RenderTexture source, RenderTexture dest)
    {
        float off = 1;
        Graphics.BlitMultiTap(source, dest, material,
                              new Vector2(-off, -off),
                              new Vector2(-off, off),
                              new Vector2(off, off),
                              new Vector2(off, -off));
    }

    // Called by the camera to apply the image effect
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // Integer division: a 1920x1080 source gives a 480x270 buffer.
        int rtW = source.width / 4;
        int rtH = source.height / 4;
        RenderTexture buffer = RenderTexture.GetTemporary(rtW, rtH, 0);

        // Copy source to the 4x4 smaller texture.
        DownSample4x(source, buffer);

        // Blur the small texture
        for (int i = 0; i < iterations; i++)
        {
            // Each pass reads the previous buffer and writes a fresh temporary one, and the old
            // one is released at once, so only the last buffer is held after the loop; with zero
            // iterations the downsampled buffer is blitted directly.
            RenderTexture buffer2 = RenderTexture.GetTemporary(rtW, rtH, 0);
            FourTapCone(buffer, buffer2, i);
            RenderTexture.ReleaseTemporary(buffer);
            buffer = buffer2;
        }

        Graphics.Blit(buffer, destination);
        RenderTexture.ReleaseTemporary(buffer);
    }

    void OnEnable()
    {
        if (disableBlur != null)
        {
            disableBlur.enabled = false;
        }
    }
    protected void OnDisable()
    {
        // The material is static, so destroying it here also takes it away from any other
        // instance; the getter builds a new one on its next use.
        if (m_Material)
        {
            DestroyImmediate(m_Material);
        }
        if (disableBlur != null)
        {
            // disableBlur is turned back on only when InterfaceController reports an open window
            // and that window has a BlurBG component.
            var anyWindowOpen = InterfaceController.instance.GetAnyWindowOpen();
            if (anyWindowOpen == null)
                return;
            if (!anyWindowOpen.GetComponent<BlurBG>())
                return;
            disableBlur.enabled = true;    
        }
        
    }
    static Material m_Material = null;
}
