// Stand-in for Unity's bridge to the phone (AndroidJavaClass, AndroidJavaObject): the device isn't here.
// It records the calls the game makes on an object; a startActivity prints the intent that was built.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public string className;
        public List<string> calls = new List<string>();

        public AndroidJavaObject(string className) { this.className = className; }

        public T Call<T>(string methodName, params object[] args)
        {
            calls.Add(methodName + "(" + string.Join(", ", args) + ")");
            // Always default here, where Unity returns the Java method's result.
            return default;
        }

        public void Call(string methodName, params object[] args)
        {
            if (methodName == "startActivity")
                Debug.Log(className + " starts " + string.Join(" ", ((AndroidJavaObject)args[0]).calls));
        }

        // A constant's value is its Java name; an object is a new stand-in.
        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(string))
                return (T)(object)(className + "." + fieldName);
            return (T)(object)new AndroidJavaObject(className + "." + fieldName);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
