// Stand-in for Unity's UI, its audio mixer and the Standard Assets image effects (not their code):
// the members that src/ and player/ call.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Text : Behaviour { public string text = ""; }
    public class InputField : Behaviour { public string text = ""; }
    public class Toggle : Behaviour { public bool isOn; }
    public class Slider : Behaviour { public float value; }

    public class Dropdown : Behaviour
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        public List<OptionData> options = new List<OptionData>();
        public Text captionText = new Text();
        private int chosen;

        // Choosing an option shows it in the caption
        public int value
        {
            get => chosen;
            set { chosen = value; captionText.text = options[value].text; }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}

// Camera effects: on or off only
namespace UnityStandardAssets.ImageEffects
{
    public class VignetteAndChromaticAberration : MonoBehaviour { }
    public class CameraMotionBlur : MonoBehaviour { }
    public class Antialiasing : MonoBehaviour { }
    public class ScreenSpaceAmbientOcclusion : MonoBehaviour { }
}
