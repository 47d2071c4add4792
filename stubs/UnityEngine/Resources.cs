// Stand-in for the Unity engine's Resources: reads a prefab in Unity's YAML format from the
// Resources folder beside the running program.
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>
        /// A template GameObject, not in the scene, with a component for each component document of
        /// Resources/&lt;path&gt;.prefab; null where there is no such prefab.
        /// </summary>
        public static Object Load(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".prefab");
            if (!File.Exists(file))
            {
                return null;
            }
            GameObject template = new GameObject(Path.GetFileName(path), false);
            string classId = "";
            foreach (string line in File.ReadLines(file))
            {
                Match document = Regex.Match(line, @"^--- !u!(\d+) ");
                if (document.Success)
                {
                    // 4 is the Transform that every GameObject has already.
                    classId = document.Groups[1].Value;
                    if (classId == "54")
                    {
                        template.AddComponent(typeof(Rigidbody));
                    }
                }
                Match script = Regex.Match(line, @"^\s*m_Script: \{fileID: 11500000, guid: (\w+)");
                if (classId == "114" && script.Success)
                {
                    template.AddComponent(ScriptType(script.Groups[1].Value));
                }
            }
            return template;
        }

        /// <summary>
        /// The script of Assembly-CSharp whose .cs.meta holds the guid.
        /// </summary>
        private static Type ScriptType(string guid)
        {
            foreach (string meta in Directory.GetFiles(AppContext.BaseDirectory, "*.cs.meta"))
            {
                if (File.ReadAllText(meta).Contains("guid: " + guid))
                {
                    string script = Path.GetFileName(meta).Replace(".cs.meta", "");
                    return Type.GetType(script + ", Assembly-CSharp", true);
                }
            }
            throw new FileNotFoundException("No script's .cs.meta holds guid " + guid);
        }
    }
}
