// Stand-in for the Java side of Mono.Android (Java.Lang, Java.IO) and Android's Org.Json, which
// exist only on an Android device: the members the app calls.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public void Dispose() { }
    }

    public class Exception : System.Exception
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    public interface IRunnable
    {
        void Run();
    }

    public class Runnable : Object, IRunnable
    {
        readonly Action _action;
        public Runnable(Action action) { _action = action; }
        public void Run() => _action();
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
        public string AbsolutePath { get; }
        /// <summary>
        /// Changes no permission bits and only reports whether the file exists. Java sets the
        /// owner's read permission and returns whether that succeeded.
        /// </summary>
        public bool SetReadable(bool readable) => System.IO.File.Exists(AbsolutePath);
    }
}

namespace Org.Json
{
    public class JSONException : Java.Lang.Exception
    {
        public JSONException(string message) : base(message) { }
    }

    /// <summary>A JSON object, kept in Newtonsoft.Json's JObject.</summary>
    public class JSONObject : Java.Lang.Object
    {
        readonly JObject _json;
        public JSONObject() { _json = new JObject(); }
        public JSONObject(string json)
        {
            try { _json = JObject.Parse(json); }
            catch (JsonException e) { throw new JSONException(e.Message); }
        }
        public JSONObject Put(string name, string value) { _json[name] = value; return this; }
        public string GetString(string name)
        {
            var token = _json[name];
            if (token == null) throw new JSONException("No value for " + name);
            return token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
        }
        public override string ToString() => _json.ToString(Formatting.None);
    }
}
