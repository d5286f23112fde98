// A plain stand-in for the Unity engine, which is not rebuilt here: the UI text, analytics, scene
// loading and XR modules, each printing what it would show or do.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        string value;

        public string text
        {
            get => value;
            set
            {
                this.value = value;
                Engine.Print(name + " text " + value);
            }
        }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Engine.Print("analytics " + customEventName + string.Concat(eventData.Select(p => " " + p.Key + "=" + p.Value)));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Engine.Print("scene " + sceneName);
        }
    }
}

namespace UnityEngine.XR
{
    public static class XRSettings
    {
        public static bool enabled
        {
            set
            {
                if (!value)
                    Engine.Print("vr off");
            }
        }
    }
}
