// The host's part, which Unity plays for the scripts: the scene, the Inspector, the keyboard and the
// screen. Each line of standard input is one frame: `name=value` sets a public field of BoidManager,
// `I`, `2` and `3` are keys pressed in that frame. After each frame it prints every active
// GameObject with its position, rotation and scale.
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

GameObject scene = new GameObject("BoidManager");
BoidManager manager = scene.AddComponent<BoidManager>();
scene.AddComponent<BoidClusterAnalysis>();

int frame = 0;
string line;
while ((line = Console.ReadLine()) != null)
{
    foreach (string word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
    {
        switch (word)
        {
            case "I": Input.PressKey(KeyCode.I); continue;
            case "2": Input.PressKey(KeyCode.Alpha2); continue;
            case "3": Input.PressKey(KeyCode.Alpha3); continue;
        }
        string[] setting = word.Split('=', 2);
        FieldInfo field = typeof(BoidManager).GetField(setting[0]);
        if (field == null || setting.Length < 2)
        {
            Console.Error.WriteLine(field == null ? $"BoidManager has no field {setting[0]}" : $"no value in {word}");
            continue;
        }
        field.SetValue(manager, Convert.ChangeType(setting[1], field.FieldType, CultureInfo.InvariantCulture));
    }

    Console.WriteLine($"frame {++frame}");
    FrameLoop.Step();
    foreach (GameObject gameObject in FrameLoop.Objects)
    {
        if (gameObject.activeSelf)
        {
            Transform t = gameObject.transform;
            Console.WriteLine($"{gameObject.name} {t.position} {t.rotation} {t.localScale}");
        }
    }
}
