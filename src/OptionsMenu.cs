/*
 * Shows and edits the settings stored in Options.ini, plus screen resolution, quality level and
 * fullscreen. Start loads every entry into the form and finds the current resolution and quality
 * level; the step buttons move through fixed tables. applySettings applies resolution and quality
 * at once and writes the form back over the same array. Resolution, quality and fullscreen go to
 * Unity's own settings, not to the file.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class OptionsMenu : MonoBehaviour {
	
	private string[] optionsArray;
	/// <summary>
	/// Width and height pairs: a width at an even index with its height at the next one, so 14
	/// entries hold 7 modes.
	/// </summary>
	private int[] resolutionsArray = new int[14];
	private int resolutionQuality;
	private string[] graphicsArray = new string[6];
	private int graphicsQuality;
	private bool resolutionFullscreen;
	
	public Text resolutionText;
	public Text qualityText;
	
	public InputField fpsLimit;
	public InputField blockLimit;
	
	public Toggle showFPS;
	public Toggle showBlock;
    public Toggle showVig;
    public Toggle showBlur;
    public Toggle showAA;
    public Toggle showAO;
	public Slider physicsQuality;
	public Slider musicVolume;
	public Slider sfxVolume;

    public Toggle fullscreenToggle;

    public Canvas gen;
    public Canvas vid;
    public Canvas sou;
    public Canvas con;

    // On startup
    void Start()
    {
        Application.targetFrameRate = 30;

        // Get stuff from options file
        optionsArray = File.ReadAllLines(Application.dataPath.Substring(0, Application.dataPath.Length - 17) + "Options.ini");
        fpsLimit.text = optionsArray[0];
        blockLimit.text = optionsArray[1];
        physicsQuality.value = int.Parse(optionsArray[2]);
        musicVolume.value = float.Parse(optionsArray[3]);
        sfxVolume.value = float.Parse(optionsArray[4]);
        showFPS.isOn = bool.Parse(optionsArray[5]);
        showBlock.isOn = bool.Parse(optionsArray[6]);
        showVig.isOn = bool.Parse(optionsArray[7]);
        showBlur.isOn = bool.Parse(optionsArray[8]);
        showAA.isOn = bool.Parse(optionsArray[9]);
        showAO.isOn = bool.Parse(optionsArray[10]);

        // Set basic resolutions
        resolutionsArray[0] = 1024;
        resolutionsArray[1] = 768;
        resolutionsArray[2] = 1152;
        resolutionsArray[3] = 864;
        resolutionsArray[4] = 1280;
        resolutionsArray[5] = 720;
        resolutionsArray[6] = 1366;
        resolutionsArray[7] = 768;
        resolutionsArray[8] = 1600;
        resolutionsArray[9] = 900;
        resolutionsArray[10] = 1680;
        resolutionsArray[11] = 1050;
        resolutionsArray[12] = 1920;
        resolutionsArray[13] = 1080;  

        graphicsArray[0] = "Lowest";
        graphicsArray[1] = "Low";
        graphicsArray[2] = "Medium";
        graphicsArray[3] = "High";
        graphicsArray[4] = "Very high";
        graphicsArray[5] = "Ultra";
        
        // Set current resolution text
        int currentResolution = Screen.width;
        // Only widths are compared, stepping by 2; if none matches, resolutionQuality stays 0, so
        // 1024*768 is shown and later applied.
        for(var i=0; i<resolutionsArray.Length; i+=2)
        {
            if (currentResolution == resolutionsArray[i])
            {
                resolutionQuality = i;
                break;
            }
        }

        resolutionText.text = "" + resolutionsArray[resolutionQuality] + "*" + resolutionsArray[resolutionQuality+1];

        // Set current qualitylevel text
        graphicsQuality = QualitySettings.GetQualityLevel();
        // The level is used as an index, so it must lie within the six names.
        qualityText.text = graphicsArray[graphicsQuality];

        // Get fake toggle option for fullscreen
        // The stored fullscreen flag starts from the screen too, so the toggle flips it.
        resolutionFullscreen = Screen.fullScreen;
        if (Screen.fullScreen)
        {
            fullscreenToggle.isOn = true;
        }
        else
        {
            fullscreenToggle.isOn = false;
        }
    }

    #region Canvas swithcing

    // Hide all but general
    public void onGen()
    {
        // Each of these handlers enables exactly one of the four canvases.
        sou.enabled = false;
        con.enabled = false;
        vid.enabled = false;
        gen.enabled = true;
    }

    // Hide all but video
    public void onVideo()
    {
        sou.enabled = false;
        con.enabled = false;
        vid.enabled = true;
        gen.enabled = false;
    }

    // Hide all but sound
    public void onSound()
    {
        sou.enabled = true;
        con.enabled = false;
        vid.enabled = false;
        gen.enabled = false;
    }

    // Hide all but controls
    public void onControls()
    {
        sou.enabled = false;
        con.enabled = true;
        vid.enabled = false;
        gen.enabled = false;
    }

    #endregion

    // Logic for buttons
    public void incResolution() 
	{
        // Index 10 is the last start that can step up, reaching 12, the 1920*1080 pair, so the
        // index stays even and within 0 to 12.
        if (resolutionQuality <= 10)
        {
            resolutionQuality += 2;
            resolutionText.text = "" + resolutionsArray[resolutionQuality] + "*" + resolutionsArray[resolutionQuality + 1];
        }
	}

    public void decResolution() 
	{
        if (resolutionQuality >= 2)
        {
            resolutionQuality -= 2;
            resolutionText.text = "" + resolutionsArray[resolutionQuality] + "*" + resolutionsArray[resolutionQuality + 1];
        }
	}

    public void incQuality() 
	{
        // Stops at 5, the last of the six quality names.
        if (graphicsQuality <= 4)
        {
            graphicsQuality += 1;
            qualityText.text = graphicsArray[graphicsQuality];
        }
	}

    public void decQuality() 
	{
        if (graphicsQuality >= 1)
        {
            graphicsQuality -= 1;
            qualityText.text = graphicsArray[graphicsQuality];
        }
	}

    public void goMainMenu() 
	{
        Application.LoadLevel("menu_scene");
	}

	public void toggleFullscreen () 
	{
		resolutionFullscreen = !resolutionFullscreen;
	}

    public void minFPS()
    {
        // Values below 10 are raised to 10; an empty or non-numeric entry makes int.Parse throw.
        if (int.Parse(fpsLimit.text) < 10)
        {
            fpsLimit.text = "10";
        }
    }

    // Apply and save current options.
    public void applySettings()
    {

        // The fullscreen argument is the flag flipped by toggleFullscreen, not the toggle's isOn.
        Screen.SetResolution(resolutionsArray[resolutionQuality], resolutionsArray[resolutionQuality + 1], resolutionFullscreen);
        QualitySettings.SetQualityLevel(graphicsQuality);

        optionsArray[0] = fpsLimit.text;
        optionsArray[1] = blockLimit.text;
        optionsArray[2] = physicsQuality.value.ToString();
        optionsArray[3] = musicVolume.value.ToString();
        optionsArray[4] = sfxVolume.value.ToString();
        // bool.ToString writes "True" or "False"; bool.Parse ignores case, so Start and GuiDraw
        // read them back.
        optionsArray[5] = showFPS.isOn.ToString();
        optionsArray[6] = showBlock.isOn.ToString();
        optionsArray[7] = showVig.isOn.ToString();
        optionsArray[8] = showBlur.isOn.ToString();
        optionsArray[9] = showAA.isOn.ToString();
        optionsArray[10] = showAO.isOn.ToString();

        // Reusing the loaded array keeps any entries past index 10 in the file unchanged.
        File.WriteAllLines(Application.dataPath.Substring(0, Application.dataPath.Length - 17) + "Options.ini", optionsArray);
    }
}
