/*
 * Caps the frame rate at 30 and returns to the main menu scene.
 */
using UnityEngine;

public class CreditsMenu : MonoBehaviour {

    public void Start()
    {
        Application.targetFrameRate = 30;
    }

    public void goMainMenu()
    {
        Application.LoadLevel("menu_scene");
    }
}
