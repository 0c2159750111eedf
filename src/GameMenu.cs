/*
 * Runs the in-game pause menu and its save and load screens by toggling canvases and
 * Time.timeScale. Escape pauses, and the button handlers resume, restart, leave, save or load a
 * map, or request physics mode through the Instantiation component on playerObject. Physics mode
 * is allowed only after map changes are saved. isPaused and timeScale are set together, and a
 * short status text stays shown while timer is above zero.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;

public class GameMenu : MonoBehaviour {
	
    public GameObject playerObject;
    public Text saveMapName;
    public Dropdown loadMapName;

    public Canvas pausedCanvas;
    public Canvas saveCanvas;
    public Canvas loadCanvas;

    public bool isPaused = false;
    public float timer = 0f;

    public Text pauseStatus;

    void Update()
    {

        // Pause the game on escape
        if(Input.GetKeyDown(KeyCode.Escape) && Time.timeScale != 0)
        {
            Time.timeScale = 0f;
            pausedCanvas.enabled = true;
            isPaused = true;
        }

        // Display status on pause menu screen
        if (timer > 0)
        {
            // Time.deltaTime scales with timeScale, so while paused the timer does not fall and a
            // status set then stays shown until play resumes.
            timer -= Time.deltaTime;
        }
        else
        {
            pauseStatus.enabled = false;
        }
    }

    // Back to main menu
    public void MainMenu()
    {
        Time.timeScale = 1f;
        Application.LoadLevel("menu_scene");
    }

    // Resume game on 'Resume' press
    public void Resume() 
    {
        Time.timeScale = 1f;
        pausedCanvas.enabled = false;
        isPaused = false;
    }

    // Switch to physX (only if map changes have been saved)
    public void Physx()
    {
        if(playerObject.GetComponent<Instantiation>().mapChangesSaved == true)
        {
            Time.timeScale = 1f;
            playerObject.GetComponent<Instantiation>().enablePhysxRequest = true;
            pausedCanvas.enabled = false;
            isPaused = false;
        }
        else
        {
            timer = 0.01f;
            pauseStatus.text = "Map changes need to be saved first";
            pauseStatus.enabled = true;
        }
    }

    // Restart if 'Restart' pressed
    public void Restart()
    {
        Application.LoadLevel(Application.loadedLevel);
        // timeScale survives a scene load, so it is reset here to keep the reloaded scene from
        // starting frozen.
        Time.timeScale = 1f;
    }

    // Back to pause screen from save/load screen
    public void Back()
    {
        pausedCanvas.enabled = true;
        saveCanvas.enabled = false;
        loadCanvas.enabled = false;
        // LoadMenu appends one option per file, so clearing here keeps the list from repeating
        // when the load screen is opened again.
        loadMapName.options.Clear();
    }

    // Switch to save menu
    public void SaveMenu()
    {
        pausedCanvas.enabled = false;
        saveCanvas.enabled = true;
    }

    // Save map
    public void SaveMap()
    {
        // An empty name saves nothing, and the save screen stays open.
        if(saveMapName.text != String.Empty)
        {
            playerObject.GetComponent<Instantiation>().saveMap(Application.dataPath.Substring(0, Application.dataPath.Length - 17) + "Maps/" + saveMapName.text + ".map");
            Time.timeScale = 1f;
            saveCanvas.enabled = false;
            isPaused = false;
        }
    }

    // Switch to load menu
    public void LoadMenu()
    {
        pausedCanvas.enabled = false;
        loadCanvas.enabled = true;

        DirectoryInfo info = new DirectoryInfo(Application.dataPath.Substring(0, Application.dataPath.Length - 17) + "Maps");
        FileInfo[] mapFiles = info.GetFiles("*.map");
        foreach(FileInfo mapFile in mapFiles)
        {
            // The file's name alone, as LoadMap adds the Maps folder to it.
            loadMapName.options.Add(new Dropdown.OptionData(mapFile.Name));
        }
    }

    // Load map
    public void LoadMap()
    {       
        try
        {
            loadMapName.options.Clear();
            Debug.Log(Application.dataPath.Substring(0, Application.dataPath.Length - 17) + "Maps/" + loadMapName.captionText.text);
            // The dropdown caption holds the chosen file name; an IOException from loading leaves
            // the game paused with the load screen still shown.
            playerObject.GetComponent<Instantiation>().loadMap(Application.dataPath.Substring(0, Application.dataPath.Length - 17) + "Maps/" + loadMapName.captionText.text);
            Time.timeScale = 1f;
            loadCanvas.enabled = false;
            isPaused = false;
        }
        catch(IOException)
        {
        }
    }
}
