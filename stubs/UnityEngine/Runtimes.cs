// Stand-in for the UnityScript.Lang and Boo.Lang runtimes the scripts import (engine stand-in, not Unity's code).
using System.Collections;

namespace UnityScript.Lang
{
    public class UnityRuntimeServices
    {
        public static IEnumerator GetEnumerator(object obj)
        {
            if (obj == null) return new object[0].GetEnumerator();
            var e = obj as IEnumerable;
            if (e != null) return e.GetEnumerator();
            var en = obj as IEnumerator;
            return en ?? new[] { obj }.GetEnumerator();
        }
    }
}

namespace Boo.Lang
{
    internal class Placeholder { }
}
