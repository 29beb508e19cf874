/*
 * Sets up a Unity camera and projector pair so that a shadow texture is projected onto surfaces.
 * SetPara optionally sets up a Camera on this object to render only CameraLayerMask against a
 * fully transparent background. It then chooses the texture, with shadowTexture taking precedence
 * over the camera's target. Finally it matches the Projector's mode, size and depth to the camera
 * and passes the color and texture to the projector's material.
 */
using UnityEngine;

namespace FastShadow
{
    [RequireComponent(typeof(Projector))]
    [ExecuteInEditMode]
    public class FastShadow : MonoBehaviour
    {
        public float Size;
        public float Depth;

        public Texture shadowTexture;
        public LayerMask CameraLayerMask;
        public LayerMask ProjectorLayerMask;

        public Color ShadowColor;

        private Camera sCamera;
        private Projector sProjector;
        private Texture sRenderTexture;
        private Material sMaterial;
        
        public bool orthographic; //得到阴影的方式，投影还是正交

        public void Update()
        {
            // The component turns itself off during its first Update, so settings only take effect
            // when SetPara is called explicitly.
            enabled = false;
        }

        public void SetPara()
        {
            sCamera = GetComponent<Camera>();
            if (sCamera)
            {
                sCamera.clearFlags = CameraClearFlags.SolidColor;
                sCamera.backgroundColor = new Color(0, 0, 0, 0);
                sCamera.cullingMask = CameraLayerMask;
                sCamera.orthographic = orthographic;
                sCamera.orthographicSize = Size;
                sCamera.nearClipPlane = 0.01f;
                sCamera.farClipPlane = Depth;
                sCamera.rect = new Rect(0, 0, 1, 1);
                sCamera.depth = -10;
                sCamera.renderingPath = RenderingPath.Forward;
                sCamera.useOcclusionCulling = false;
                sCamera.hdr = false;

                // A non-null shadowTexture replaces this camera target just below.
                sRenderTexture = sCamera.targetTexture;
            }

            if (shadowTexture)
            {
                sRenderTexture = shadowTexture;
            }

            // If neither source supplies a texture, the projector and material are left unchanged.
            if (sRenderTexture != null)
            {
                sRenderTexture.wrapMode = TextureWrapMode.Clamp;
                sRenderTexture.filterMode = FilterMode.Bilinear;
                sRenderTexture.anisoLevel = 0;

                sProjector = GetComponent<Projector>();
                sProjector.orthographic = orthographic;
                // Uses the same Size, clip planes and mode as the camera, so the projected image
                // covers the area the camera captured.
                sProjector.orthographicSize = Size;
                sProjector.nearClipPlane = 0.01f;
                sProjector.farClipPlane = Depth;
                sProjector.aspectRatio = 1;
                // The mask is inverted, so the projector ignores every layer outside
                // ProjectorLayerMask.
                sProjector.ignoreLayers = ~ProjectorLayerMask;

                sMaterial = sProjector.material;
                sMaterial.SetColor("_Color", ShadowColor);
                sMaterial.SetTexture("_MainTex", sRenderTexture);
            }
        }
    }
}
