/*
 * Draws the on-screen HUD: a block counter, an FPS readout and, outside physics mode, the shape
 * and material pickers with a highlight on the selected one. Start reads display flags and the
 * frame-rate limit from Options.ini and switches the camera effects on or off. Update copies
 * counts and selections from the Instantiation component on the same object each frame, and OnGUI
 * draws from those copies.
 */
using System;
using UnityEngine;
using System.IO;
using UnityStandardAssets.ImageEffects;

public class GuiDraw : MonoBehaviour {
    private int getCounter;
    private int getMaxCounter;
    public Texture selectedTex;
    private int getSelected;
    public Texture[] texHolder;
    private int previewSelected;
    public Texture[] previewTexHolder;
    private static Double fpsCounter;

    private bool showFPS;
    private bool showBlock;
    private bool showVig;
    private bool showBlur;
    private bool showAA;
    private bool showAO;
    	
    // On Startup
	void Start () 
	{
        // Entries 5 to 10 are the display flags and entry 0 is the frame-rate limit; a missing
        // file or unparsable entry throws here, leaving the rest of Start undone.
        string[] optionsArray = File.ReadAllLines(Application.dataPath.Substring(0, Application.dataPath.Length - 17) + "Options.ini");
        showFPS = bool.Parse(optionsArray[5]);
        showBlock = bool.Parse(optionsArray[6]);
        showVig = bool.Parse(optionsArray[7]);
        showBlur = bool.Parse(optionsArray[8]);
        showAA = bool.Parse(optionsArray[9]);
        showAO = bool.Parse(optionsArray[10]);

        // Enable/Disable effects
        GetComponent<VignetteAndChromaticAberration>().enabled = showVig;
        GetComponent<CameraMotionBlur>().enabled = showBlur;
        GetComponent<Antialiasing>().enabled = showAA;
        GetComponent<ScreenSpaceAmbientOcclusion>().enabled = showAO;

        // Set FPS limit
        Application.targetFrameRate = int.Parse(optionsArray[0]);
	}

	// Update is called once per frame
	void Update () 
	{
		getCounter     =    GetComponent<Instantiation>().get_count;
		getSelected    =    GetComponent<Instantiation>().matSelected;
        previewSelected =   GetComponent<Instantiation>().shapeSelected;
        getMaxCounter = GetComponent<Instantiation>().maxCounter;

        // A frame of 0.02 seconds gives 50; the cast drops the fraction.
        fpsCounter = (int)(1d / Time.deltaTime);
	}
    
    // OnGUI
	void OnGUI()
	{
        // Block counter
        if (showBlock) 
        {
            GUI.Label(new Rect(10, 5, 250, 20), "Number of blocks: " + getCounter + " / " + getMaxCounter);
        }

        // FPS counter
        if (showFPS)
        {
            if (fpsCounter > 0)
            {
                GUI.Label(new Rect(10, 20, 250, 30), "Frames per second: " + fpsCounter);
            }
            else
            {
                GUI.Label(new Rect(10, 20, 250, 30), "Frames per second: 0");
            }
        }
        
        if (!GetComponent<Instantiation>().isPhysx)
        {

            // ScrollView for preview materials
            for (var i = 0; i < previewTexHolder.Length; i++)
            {
                // The column is centred on mid-screen: with 5 previews, -5/2 is -2.5 in float
                // math, so the first icon's top sits at half height plus 5 minus 58 × 2.5 = 145,
                // and 48-pixel icons are spaced 58 pixels apart.
                GUI.DrawTexture(new Rect(27, Screen.height / 2 + 5 + (58f * (-Mathf.Floor(previewTexHolder.Length) / 2 + i)), 48, 48), previewTexHolder[i], ScaleMode.ScaleToFit, true, 0);
                if (previewSelected == i)
                {
                    // The selection texture is drawn over the icon in the same rectangle.
                    GUI.DrawTexture(new Rect(27, Screen.height / 2 + 5 + (58f * (-Mathf.Floor(previewTexHolder.Length) / 2 + i)), 48, 48), selectedTex, ScaleMode.ScaleToFit, true, 0);
                }

            }

            // ScrollView for building materials
            for (var i = 0; i < texHolder.Length; i++)
            {
                // The same centring runs along the x axis, with the row 75 pixels above the bottom
                // edge.
                GUI.DrawTexture(new Rect(Screen.width / 2 + 5 + (58f * (-Mathf.Floor(texHolder.Length) / 2 + i)), Screen.height - 75, 48, 48), texHolder[i], ScaleMode.ScaleToFit, true, 0);
                if (getSelected == i)
                {
                    GUI.DrawTexture(new Rect(Screen.width / 2 + 5 + (58f * (-Mathf.Floor(texHolder.Length) / 2 + i)), Screen.height - 75, 48, 48), selectedTex, ScaleMode.ScaleToFit, true, 0);
                }

            }
        }
	}
	
}
