using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Camera's builder: places the selected shape in the selected material, saves and loads maps and
/// releases the placed blocks for physics mode.
/// </summary>
public class Instantiation : MonoBehaviour {

    public GameObject[] shapes;
    public Material[] materials;

    public int maxCounter;
    public int physicsQuality;
    public int get_count = 0;
    public int matSelected = 0;
    public int shapeSelected = 0;
    public bool isPhysx = false;
    public bool enablePhysxRequest = false;
    public bool mapChangesSaved = false;

    // Placed objects and their map lines, "shape material x y z"
    private List<GameObject> placedObjects = new List<GameObject>();
    private List<string> mapLines = new List<string>();

    // On startup
    void Start()
    {
        string[] optionsArray = File.ReadAllLines(Application.dataPath.Substring(0, Application.dataPath.Length - 17) + "Options.ini");
        maxCounter = int.Parse(optionsArray[1]);
        physicsQuality = int.Parse(optionsArray[2]);
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing changes while paused
        if (Time.timeScale == 0)
        {
            return;
        }

        // Release the placed blocks
        if (enablePhysxRequest)
        {
            enablePhysxRequest = false;
            isPhysx = true;
            foreach (GameObject placed in placedObjects)
            {
                foreach (Rigidbody body in placed.GetComponentsInChildren<Rigidbody>())
                {
                    body.isKinematic = false;
                }
            }
        }

        if (!isPhysx)
        {
            // Mouse wheel steps the material, Tab the shape; both wrap around
            float scroll = Input.GetAxis("Mouse ScrollWheel");
            if (scroll > 0)
            {
                matSelected = (matSelected + 1) % materials.Length;
            }
            else if (scroll < 0)
            {
                matSelected = (matSelected + materials.Length - 1) % materials.Length;
            }
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                shapeSelected = (shapeSelected + 1) % shapes.Length;
            }

            // Place on the whole-number cell two units in front of the camera
            if (Input.GetMouseButtonDown(0) && get_count < maxCounter)
            {
                Vector3 cell = transform.position + transform.forward * 2;
                Place(shapeSelected, matSelected, new Vector3(Mathf.Round(cell.x), Mathf.Round(cell.y), Mathf.Round(cell.z)));
                get_count++;
                mapChangesSaved = false;
            }
        }
    }

    void Place(int shape, int material, Vector3 position)
    {
        GameObject placed = Instantiate(shapes[shape], position, Quaternion.identity) as GameObject;
        placed.GetComponentInChildren<MeshRenderer>().material = materials[material];
        placedObjects.Add(placed);
        mapLines.Add(shape + " " + material + " " + position.x + " " + position.y + " " + position.z);
    }

    // Save the placed objects, one line each
    public void saveMap(string path)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllLines(path, mapLines.ToArray());
        mapChangesSaved = true;
    }

    // Replace the placed objects with the map's; a missing file throws before anything changes
    public void loadMap(string path)
    {
        string[] lines = File.ReadAllLines(path);
        foreach (GameObject placed in placedObjects)
        {
            Destroy(placed);
        }
        placedObjects.Clear();
        mapLines.Clear();
        foreach (string line in lines)
        {
            string[] values = line.Split(' ');
            Place(int.Parse(values[0]), int.Parse(values[1]), new Vector3(float.Parse(values[2]), float.Parse(values[3]), float.Parse(values[4])));
        }
        get_count = lines.Length;
        mapChangesSaved = true;
    }
}
