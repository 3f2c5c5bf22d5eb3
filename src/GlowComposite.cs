/*
 * Builds a material from a hidden shader on Awake, runs each rendered camera image through its
 * first pass, and destroys it on teardown.
 */
using UnityEngine;

/// <summary>
/// 将轮廓图与原图合成，输出最终可视图
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class GlowComposite : MonoBehaviour
{
    Material _compositeMat;

    void Awake()
    {
        _compositeMat = new Material(Shader.Find("Hidden/GlowComposite"));
    }

    void OnDestroy()
    {
        DestroyImmediate(_compositeMat);
    }

    void OnRenderImage(RenderTexture src, RenderTexture dst)
    {
        // Pass 0 writes the camera image, after compositing, into dst.
        Graphics.Blit(src, dst, _compositeMat, 0);
    }
}
