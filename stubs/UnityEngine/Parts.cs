// Stand-in for the Unity engine, not Unity's code: time, input, application, math, and the plain parts
// (animator, renderers, particles, camera, audio) as far as the game's scripts use them.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now;
        public static float timeScale = 1;

        public static float time
        {
            get { return (float)now; }
        }

        public static float deltaTime { get; internal set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static bool tap;

        public static int touchCount
        {
            // Always 0 in this stub, so no touch is ever reported, unlike Unity, which counts the
            // current touches.
            get { return 0; }
        }

        public static Touch GetTouch(int index)
        {
            throw new ArgumentOutOfRangeException(nameof(index));
        }

        public static bool GetMouseButtonDown(int button)
        {
            // Only button 0 counts here, and only while the host's tap flag is set; Unity reads
            // the real mouse.
            return button == 0 && tap;
        }

        public static bool GetButtonDown(string buttonName)
        {
            // Always false in this stub, unlike Unity, which reports the state of the named
            // virtual button.
            return false;
        }
    }

    public enum RuntimePlatform { OSXPlayer, IPhonePlayer, LinuxPlayer }

    public static class Application
    {
        static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "game");

        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(dataPath); return dataPath; }
            // Read-only in Unity; this stub adds a setter so the data folder can be moved.
            set { dataPath = value; }
        }

        public static RuntimePlatform platform
        {
            // Fixed to LinuxPlayer in this stub, unlike Unity, which reports the platform it runs
            // on.
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static bool CanStreamedLevelBeLoaded(string levelName)
        {
            return Engine.sceneNames.Contains(levelName);
        }

        public static void Quit()
        {
            Engine.QuitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 down
        {
            get { return new Vector2(0, -1); }
        }

        public float this[int i]
        {
            get { return i == 0 ? x : y; }
            set { if (i == 0) x = value; else y = value; }
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero
        {
            get { return new Vector3(0, 0, 0); }
        }

        public float this[int i]
        {
            get { return i == 0 ? x : i == 1 ? y : z; }
            set { if (i == 0) x = value; else if (i == 1) y = value; else z = value; }
        }

        public float magnitude
        {
            get { return (float)Math.Sqrt(x * x + y * y + z * z); }
        }

        public Vector3 normalized
        {
            get { float m = magnitude; return m > 1e-5f ? this * (1 / m) : new Vector3(0, 0, 0); }
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp(t, 0, 1);
            return a + (b - a) * t;
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }
    }

    public struct Quaternion
    {
        public static Quaternion identity
        {
            get { return new Quaternion(); }
        }
    }

    public static class Mathf
    {
        public static float Ceil(float f)
        {
            return (float)Math.Ceiling(f);
        }

        public static float Clamp(float value, float min, float max)
        {
            return Math.Min(Math.Max(value, min), max);
        }

        public static float PingPong(float t, float length)
        {
            float r = t % (2 * length);
            return r <= length ? r : 2 * length - r;
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static float value
        {
            get { return (float)random.NextDouble(); }
        }
    }

    // A named blank placeholder for an art asset.
    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    // A named blank placeholder for a sound asset.
    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    // Plays nothing: writes "[audio] <clip>" to the console when a clip starts while audible.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, mute;
        public float volume = 1;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            // isPlaying stays true here until Stop, whereas Unity clears it when a non-looping
            // clip ends.
            isPlaying = clip != null;
            PlayOneShot(clip);
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null && !mute && volume > 0) Console.WriteLine("[audio] " + clip.name);
        }
    }

    public class Animator : Behaviour
    {
        Dictionary<string, bool> bools;

        public void SetBool(string name, bool value)
        {
            (bools = bools ?? new Dictionary<string, bool>())[name] = value;
        }

        public bool GetBool(string name)
        {
            bool value;
            return bools != null && bools.TryGetValue(name, out value) && value;
        }
    }

    public class SpriteRenderer : Component
    {
        public bool flipX;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get { return GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>(); }
        }
    }
}
