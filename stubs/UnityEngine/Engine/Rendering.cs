// Stand-in for the Unity engine: what the game touches of rendering, lights, cameras, canvases
// and animations. Nothing is drawn: these keep the state the game sets and reads.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public float mipMapBias;
    }

    public class Material : Object
    {
        public Texture mainTexture = new Texture();
    }

    public class Sprite : Object
    {
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] materials = { new Material() };
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
        /// <summary>Removes the trail's points; the stand-in draws none.</summary>
        public void Clear()
        {
        }
    }

    public class LineRenderer : Renderer
    {
        public int positionCount;
        internal Vector3[] positions = new Vector3[0];

        public void SetPositions(Vector3[] points)
        {
            positions = (Vector3[])points.Clone();
        }
    }

    public enum LightShadows
    {
        None,
        Hard,
        Soft
    }

    public class Light : Behaviour
    {
        public LightShadows shadows = LightShadows.Soft;
    }

    public class Projector : Behaviour
    {
    }

    public class Camera : Behaviour
    {
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool interactable = true;
    }

    /// <summary>The stand-in has no animation clips: a clip plays out at once.</summary>
    public class Animation : Behaviour
    {
        public void Play(string animation)
        {
        }

        public bool IsPlaying(string name)
        {
            return false;
        }
    }
}
