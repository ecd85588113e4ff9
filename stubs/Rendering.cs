// Stand-in for Unity's volume framework, HDRP's film grain and lens distortion, and the VFX Graph's
// VisualEffect (Unity cannot be had here): only the members that src/ and the example use. Nothing
// is drawn; the values are kept for whoever reads them.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    public class Volume : MonoBehaviour
    {
        public VolumeProfile profile;
    }

    public class VolumeProfile : ScriptableObject
    {
        readonly List<VolumeComponent> components = new();
        public T Add<T>() where T : VolumeComponent, new()
        {
            var component = new T();
            components.Add(component);
            return component;
        }
        // Leaves the out value null when the profile lacks that override.
        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = components.OfType<T>().FirstOrDefault();
            return component != null;
        }
    }

    public class VolumeComponent : ScriptableObject { }

    public class FloatParameter
    {
        public float value;
        public FloatParameter(float value, bool overrideState = false) { this.value = value; }
        public void SetValue(FloatParameter parameter) => value = parameter.value;
    }

    public class MinFloatParameter : FloatParameter
    {
        public MinFloatParameter(float value, float min, bool overrideState = false) : base(value, overrideState) { }
    }
}

namespace UnityEngine.Rendering.HighDefinition
{
    public class FilmGrain : VolumeComponent
    {
        public FloatParameter intensity = new(0);
    }

    public class LensDistortion : VolumeComponent
    {
        public FloatParameter intensity = new(0), scale = new(1);
    }
}

namespace UnityEngine.VFX
{
    public class VisualEffect : Component
    {
        readonly Dictionary<string, Vector4> vectors = new();
        public void SetVector4(string name, Vector4 value) => vectors[name] = value;
        public Vector4 GetVector4(string name) => vectors.GetValueOrDefault(name);
    }
}
