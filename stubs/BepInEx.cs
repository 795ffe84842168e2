// BepInEx stand-in; its logger writes to the console.
using System;

namespace BepInEx;

public class BepInPlugin : Attribute {
    /// <summary>
    /// Ignored here; BepInEx keeps them as metadata.
    /// </summary>
    public BepInPlugin(string GUID, string Name, string Version) { }
}

public class BepInDependency : Attribute {
    public BepInDependency(string GUID) { }
}

public class BaseUnityPlugin {
    protected LogSource Logger = new();
}

public class LogSource {
    public void LogInfo(object data) => Console.WriteLine($"[Info] {data}");
}
