// Stand-in for Unity's rendering, input and 2D physics types: they hold their state and draw nothing.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }
    }

    public struct Vector3
    {
        public float x, y, z;
        public static readonly Vector3 zero = new Vector3(0, 0, 0);
        public static readonly Vector3 one = new Vector3(1, 1, 1);

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public static readonly Quaternion identity = new Quaternion { w = 1 };
    }

    public struct Color
    {
        public float r, g, b, a;
        public static readonly Color white = new Color(1, 1, 1, 1);
        public static readonly Color black = new Color(0, 0, 0, 1);

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class RenderTexture : Texture
    {
        public int depth;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            // Gives a shader for any name, where Unity gives null for one it cannot find.
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public Texture mainTexture;

        public Material(Shader shader)
        {
            this.shader = shader;
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices;
        public Color[] colors;
        public int[] triangles;
        public Vector2[] uv;

        public void Clear()
        {
            vertices = null;
            colors = null;
            triangles = null;
            uv = null;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class MeshRenderer : Component
    {
        public Material material;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;
        public int particleCount;

        public void Clear()
        {
            particleCount = 0;
        }

        public void Play()
        {
            // No particles are ever made, so particleCount stays as it was set.
            isPlaying = true;
        }
    }

    public class Camera : Behaviour
    {
        float? mAspect;
        public RenderTexture targetTexture;
        public bool orthographic;
        public float orthographicSize = 5, nearClipPlane = 0.3f, farClipPlane = 1000, depth;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor;

        // The screen's width over its height until one is set.
        public float aspect
        {
            get { return mAspect ?? (float)Screen.width / Screen.height; }
            set { mAspect = value; }
        }

        public static Camera main
        {
            get { return Engine.Live().OfType<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera"); }
        }

        // As an orthographic camera maps the screen: its centre at the camera, orthographicSize half high.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // A perspective camera is mapped the same way, where Unity projects through its field
            // of view.
            Vector3 at = transform.position;
            return new Vector3(at.x + (position.x / Screen.width * 2 - 1) * orthographicSize * aspect,
                at.y + (position.y / Screen.height * 2 - 1) * orthographicSize, at.z + position.z);
        }
    }

    public static class Screen
    {
        public static int sleepTimeout;
        /// <summary>
        /// Fixed at 1280 by 720 unless set, where Unity's are read-only and report the real screen.
        /// </summary>
        public static int width = 1280, height = 720;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Input
    {
        public static Vector3 mousePosition;
    }

    // A box of size centred at its transform's position plus offset.
    public class Collider2D : Behaviour
    {
        public Vector2 size = new Vector2(1, 1), offset;
    }

    public static class Physics2D
    {
        public static Collider2D OverlapPoint(Vector2 point)
        {
            // Every Collider2D is treated as a box, and the transform's scale and rotation are
            // ignored, which Unity applies.
            return Engine.Live().OfType<Collider2D>().FirstOrDefault(c =>
                Math.Abs(point.x - c.transform.position.x - c.offset.x) <= c.size.x / 2 &&
                Math.Abs(point.y - c.transform.position.y - c.offset.y) <= c.size.y / 2);
        }
    }

    public static class GUI
    {
        // What the last Label showed, for the host's part to read back.
        public static string shown;

        public static void Label(Rect position, string text)
        {
            shown = text;
        }
    }
}
