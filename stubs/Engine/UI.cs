// Stand-in for the game engine's events, UI and scene manager (UnityEngine.Events, UnityEngine.UI,
// UnityEngine.SceneManagement), TextMeshPro (TMPro) and Cinemachine: plain replacements with only the
// members the scripts, the start and the tests call. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() { foreach (UnityAction call in calls.ToList()) call(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in calls.ToList()) call(arg0); }
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : Behaviour
    {
        bool value;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public bool isOn
        {
            get => value;
            set { if (this.value == value) return; this.value = value; onValueChanged.Invoke(value); }
        }
    }

    public class Slider : Behaviour { }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        /// <summary>
        /// Scenes match by name here, whereas Unity compares scene handles.
        /// </summary>
        public static bool operator ==(Scene a, Scene b) => a.name == b.name;
        public static bool operator !=(Scene a, Scene b) => a.name != b.name;
        public override bool Equals(object obj) => obj is Scene s && s == this;
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        /// <summary>Loads the scene at the end of the frame: what DontDestroyOnLoad did not keep is destroyed, then the scene is built.</summary>
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
        /// <summary>
        /// Any name gives a scene here, whereas Unity finds only loaded scenes and otherwise
        /// returns an invalid one.
        /// </summary>
        public static Scene GetSceneByName(string name) => new Scene { name = name };
    }
}

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text = "";
    }

    public class TMP_InputField : Behaviour
    {
        public string text = "";
    }

    public class TMP_Dropdown : Behaviour
    {
        public class OptionData
        {
            public string text;
        }

        int selected;
        public List<OptionData> options = new List<OptionData>();
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();

        public int value
        {
            get => selected;
            set { if (selected == value) return; selected = value; onValueChanged.Invoke(value); }
        }

        public void SetValueWithoutNotify(int input) => selected = input;
        public void ClearOptions() => options.Clear();
        public void AddOptions(List<string> names) => options.AddRange(names.Select(n => new OptionData { text = n }));
        /// <summary>
        /// Does nothing here, whereas TextMeshPro updates the shown caption to the selected option.
        /// </summary>
        public void RefreshShownValue() { }
    }
}

namespace Cinemachine
{
    public struct AxisState
    {
        public float m_MaxSpeed;
        public bool m_InvertInput;
        public string m_InputAxisName;
        public float m_InputAxisValue;
    }

    public class CinemachineFreeLook : Behaviour
    {
        public AxisState m_XAxis, m_YAxis;
    }
}
