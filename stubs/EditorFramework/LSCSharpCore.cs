// Stand-in for the toolkit: LSCSharpCore's paths, vectors, bounds and guards.

namespace LSCSharpCore
{
    public struct Path : IEquatable<Path>
    {
        public Path(string path)
        {
            StringPath = path;
        }

        public string StringPath { get; }

        public static implicit operator Path(string path) => new Path(path);

        public static string Combine(params string[] paths) => System.IO.Path.Combine(paths);

        public static string Combine(Path first, params string[] paths) => System.IO.Path.Combine(new[] { first.StringPath }.Concat(paths).ToArray());

        public static string GetDirectoryName(string path) => System.IO.Path.GetDirectoryName(path);

        public static string GetFileName(string path) => System.IO.Path.GetFileName(path);

        public static string GetFileNameWithoutExtension(string path) => System.IO.Path.GetFileNameWithoutExtension(path);

        public static string GetTempPath() => System.IO.Path.GetTempPath();

        public string GetDirectoryName() => System.IO.Path.GetDirectoryName(StringPath);

        public string GetFileNameWithoutExtension() => System.IO.Path.GetFileNameWithoutExtension(StringPath);

        public bool StartsWith(Path other) => Normalized.StartsWith(other.Normalized, StringComparison.OrdinalIgnoreCase);

        private string Normalized => (StringPath ?? string.Empty).Replace('\\', '/');

        public bool Equals(Path other) => string.Equals(Normalized, other.Normalized, StringComparison.OrdinalIgnoreCase);

        public override bool Equals(object obj) => obj is Path other && Equals(other);

        public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(Normalized);

        public override string ToString() => StringPath;
    }

    public struct Vector2
    {
        public float X;
        public float Y;

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }
    }

    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float value)
            : this(value, value, value)
        {
        }

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector3 Zero => new Vector3(0f);

        public static Vector3 YAxis => new Vector3(0f, 1f, 0f);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.X * f, a.Y * f, a.Z * f);
    }

    public struct Bound
    {
        public Vector3 Min;
        public Vector3 Max;

        public Bound(Vector3 min, Vector3 max)
        {
            Min = min;
            Max = max;
        }

        public Vector3 Center => (Min + Max) * 0.5f;

        public Vector3 Size => Max - Min;
    }

    // The toolkit's log; here it writes to the trace.
    public static class LogWrapper
    {
        public static Logger Log { get; } = new Logger();

        public sealed class Logger
        {
            public void Information(string message) => System.Diagnostics.Trace.TraceInformation(message);
        }
    }

    public sealed class Guard
    {
        public int Depth { get; private set; }

        public IDisposable Enter()
        {
            Depth++;
            return new Scope(this);
        }

        private sealed class Scope : IDisposable
        {
            private Guard m_Guard;

            public Scope(Guard guard)
            {
                m_Guard = guard;
            }

            public void Dispose()
            {
                if (m_Guard != null)
                {
                    m_Guard.Depth--;
                    m_Guard = null;
                }
            }
        }
    }
}
