// Stand-in for the game engine (not the engine itself): rendering, animation and sound kept as
// state only. Nothing is drawn, animated or played.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Component
    {
        public static int StringToHash(string name)
        {
            int hash = 17;
            foreach (char c in name) hash = hash * 31 + c;
            return hash;
        }

        /// <summary>
        /// This does nothing. In Unity it sets the trigger parameter in the animator's controller.
        /// </summary>
        public void SetTrigger(int id) { }
    }

    public class AudioSource : Component
    {
        public float pitch = 1;
        public bool loop;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public class Material : Object
    {
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        public void SetFloat(int nameID, float value) => floats[nameID] = value;
    }

    public class Shader : Object
    {
        public static int PropertyToID(string name) => Animator.StringToHash(name);
    }

    public class Mesh : Object { }

    public class MeshRenderer : Component
    {
        public Material material;
    }

    public class LineRenderer : Component
    {
        public Material material;
        public Vector3[] positions = new Vector3[2]; // HOST: the line's points
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public static class Graphics
    {
        public static readonly List<Matrix4x4> drawn = new List<Matrix4x4>(); // HOST: what the last frame drew

        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, List<Matrix4x4> matrices) =>
            drawn.AddRange(matrices);
    }

    public static class Gizmos
    {
        public static Matrix4x4 matrix;
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }
}
