/*
 * Loads the music and effects volumes from zero-based entries 3 and 4 of Options.ini at startup
 * and applies them to the mixer's exposed parameters.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.IO;

public class Audio : MonoBehaviour {

    public AudioMixer masterMixer;

    // Use this for initialization
    void Start()
    {
        // A missing file, a short file or an unparsable number is caught and only logged, so the
        // mixer keeps its current values.
        try
        {
            string[] optionsArray = File.ReadAllLines(Application.dataPath.Substring(0, Application.dataPath.Length - 17) + "Options.ini");
            setMusic(float.Parse(optionsArray[3]));
            setSFX(float.Parse(optionsArray[4]));
        }
        catch
        {
            Debug.Log("Napaka pri zvoku");
        }
    }

     // Set SFX volume
    public void setSFX (float vol)
    {
        masterMixer.SetFloat("sfxVol", vol);
    }

    // Set music volume
    public void setMusic (float vol)
    {
        masterMixer.SetFloat("musicVol", vol);
    }
}
