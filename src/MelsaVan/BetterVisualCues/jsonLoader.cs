using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
namespace MelsaVan.BetterVisualCues;
public static class jsonLoader
{
    /// <summary>
    /// One definition per *.json file in the Animations folder beside the plug-in's dll, in file-name
    /// order, since AnimationHandler lets a later definition win over an earlier overlapping one.
    /// </summary>
    public static List<Animation> LoadAllAnimationFiles()
    {
        var folder = Path.Combine(Path.GetDirectoryName(typeof(jsonLoader).Assembly.Location)!, "Animations");
        var files = Directory.GetFiles(folder, "*.json");
        Array.Sort(files, StringComparer.Ordinal);
        var loaded = new List<Animation>();
        foreach (var file in files)
        {
            loaded.Add(JsonConvert.DeserializeObject<Animation>(File.ReadAllText(file))!);
        }
        return loaded;
    }
}
