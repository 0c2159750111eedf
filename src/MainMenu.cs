using UnityEngine;
using System.Collections;
using System.IO;
using UnityEngine.UI;

/// <summary>
/// Main menu; creates the options file with defaults on first launch and shows a remote update log.
/// </summary>
public class MainMenu : MonoBehaviour {

    public string upd;
    public GameObject update;

    // Set up things on startup
    void Start ()
	{
		Application.targetFrameRate = 30;
        
        //If the options file doesn't exists, set up default values as a new file
		if (!File.Exists(Application.dataPath.Substring(0, Application.dataPath.Length - 17) + "Options.ini")) 
		{
			// Line order is shared with the options menu, audio and GUI readers: fps, block limit,
			// physics quality, music, sfx, then six on/off flags.
			string[] defaultOptions = {"30", "9999", "4", "-5", "10", "false", "false", "true", "false", "false", "true"};
			File.WriteAllLines(Application.dataPath.Substring(0, Application.dataPath.Length - 17) + "Options.ini", defaultOptions);
		}
        
        // Unlock cursor if it was locked in the game
        Screen.lockCursor = false;

        // Display update log
        StartCoroutine(RetrieveText("https://downloads.example/Unity/update.txt"));
	}

    // Start game
	public void goPlay()
	{
		Application.LoadLevel("game_scene");
	}

    // Go to options
	public void goOptions () 
	{
        Application.LoadLevel("options_scene");
	}

    // Go to credits
    public void goCredits()
    {
        Application.LoadLevel("credits_scene");
    }

    // Quit application
	public void Quit () 
	{
		Application.Quit ();
	}

    void OnGUI()
    {
    }

    // Retrieve update log
    IEnumerator RetrieveText(string url)
    {
        WWW lookup = new WWW(url);
        // Resumes once the download completes or fails.
        yield return lookup;
        if (lookup.error == null)
        {
            upd = lookup.text;
            update.GetComponent<Text>().text = lookup.text;
        }
        else
        {
            // Shown for any download error, including no network.
            update.GetComponent<Text>().text = "Update log not found.";
        }
    }
}
