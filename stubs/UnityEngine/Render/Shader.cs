// Stand-in for UnityEngine.Shader: property names to stable ids.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly object gate = new object();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        // The same id for the same name for the whole run (the game keeps them in static fields).
        public static int PropertyToID(string name)
        {
            lock (gate)
            {
                if (!ids.TryGetValue(name, out int id))
                {
                    id = ids.Count + 1;
                    ids[name] = id;
                }
                return id;
            }
        }
    }
}
