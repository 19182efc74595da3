// Stand-in for the Unity engine (UnityEngine): asset types, ParticleSystem and the attributes the
// scripts use. There is no renderer: these keep only their state.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        public Texture() { }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { }
    }

    public class Font : Object { }

    public class AudioClip : Object { }

    /// <summary>A text file answered by Resources.Load.</summary>
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public override string ToString() => text;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

    /// <summary>AddComponent adds the named components first when they are missing.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
