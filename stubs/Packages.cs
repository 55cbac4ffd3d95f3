// Stand-in for the engine's packages (not the packages themselves): UI, events, splines, text and
// the virtual camera, as far as the game's scripts use them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Serialization
{
    public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() => calls.ToList().ForEach(c => c());

        // A listener on an object that was cloned is bound to the clone.
        internal UnityEvent Copy(Func<object, object> remap)
        {
            var copy = new UnityEvent();
            foreach (var c in calls)
            {
                var target = c.Target is Object ? remap(c.Target) : c.Target;
                copy.calls.Add(target == c.Target ? c : (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target, c.Method));
            }
            return copy;
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Color color = new Color(1, 1, 1, 1);
    }

    // HOST: the start program's typed clicks invoke onClick.
    public class Button : Component
    {
        public UnityEvent onClick = new UnityEvent();
    }
}

namespace UnityEngine.Splines
{
    public class SplineContainer : Component
    {
        public List<Vector3> points = new List<Vector3>(); // HOST: a polyline in this transform's space

        internal List<Vector3> World() => points.Select(transform.TransformPoint).ToList();
    }

    // While playing, moves its object along the container's polyline at MaxSpeed units a second,
    // facing along the path.
    public class SplineAnimate : MonoBehaviour
    {
        public SplineContainer Container;
        public float MaxSpeed = 1;
        private float distance;
        private bool playing;

        private float Length() => Length(Container ? Container.World() : new List<Vector3>());
        private static float Length(List<Vector3> p) => p.Zip(p.Skip(1), Vector3.Distance).Sum();

        public float NormalizedTime
        {
            get
            {
                float length = Length();
                return length > 0 ? distance / length : 0;
            }
            set => distance = value * Length();
        }

        public void Play() => playing = true;
        public void Pause() => playing = false;

        private void Update()
        {
            if (!playing || !Container) return;
            var p = Container.World();
            distance = Math.Min(distance + MaxSpeed * Time.deltaTime, Length(p));
            float left = distance;
            for (int i = 1; i < p.Count; i++)
            {
                float segment = Vector3.Distance(p[i - 1], p[i]);
                if (left > segment && i < p.Count - 1) { left -= segment; continue; }
                var direction = (p[i] - p[i - 1]).normalized;
                transform.SetPositionAndRotation(p[i - 1] + direction * left, Quaternion.LookRotation(direction));
                return;
            }
        }
    }
}

namespace TMPro
{
    public class TMP_Text : Component
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_Dropdown : Component
    {
        public int value;
    }
}

namespace Unity.Cinemachine
{
    public class CinemachineCamera : Component { }

    // Keeps the offset; the stand-in does not move the camera.
    public class CinemachineFollow : Component
    {
        public Vector3 FollowOffset;
    }
}
