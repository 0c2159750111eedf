// Does the Unity player's part for the scripts in src/ (not Unity's code): builds the four scenes in code,
// loads menu_scene, then reads one command a line and runs one frame after each. See README.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Keeps what outlives a single scene: the prefabs and materials each game scene is handed, the
/// mixer whose volumes List reports, and the loaded flag that Build raises and Shown lowers, so
/// each built scene is announced once.
/// </summary>
public class Player
{
    /// <summary>
    /// Index i of shapeNames matches index i of shapes, and index i of materialNames matches
    /// materials. GuiDraw's textures are built from these same names, and Instantiation writes
    /// these indices into saved maps, so reordering either array changes what old maps load.
    /// </summary>
    static readonly string[] shapeNames = { "block", "bomb" };
    static readonly string[] materialNames = { "brick", "rock", "wood", "metal", "glass", "sand" };
    readonly GameObject[] shapes;
    readonly Material[] materials;
    /// <summary>
    /// One mixer lasts for the whole run and is handed to each game scene's Audio, so volumes set
    /// in one visit are still there in the next.
    /// </summary>
    readonly AudioMixer mixer = new AudioMixer();
    bool loaded;

    static void Main(string[] args)
    {
        Player player = new Player(args.Length > 0 ? args[0] : ".");
        string line;
        // Stops at end of input, or once a script has called Application.Quit, which sets
        // Engine.quit.
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            string output = player.Run(line);
            if (output != "") Console.WriteLine(output);
        }
    }

    // The game's folder is made if missing; the data folder name is 17 characters long
    public Player(string folder)
    {
        Directory.CreateDirectory(folder);
        // Instantiation cuts 17 characters off this path, which leaves the full folder path plus a
        // slash, so it reads Options.ini straight from the game's folder.
        Engine.Boot(Path.GetFullPath(folder) + "/BlockBuilder_Data", new[] { "menu_scene", "options_scene", "credits_scene", "game_scene" }, Build);
        materials = materialNames.Select(name => new Material { name = name + "_material" }).ToArray();
        // Block comes first and Bomb second, to match shapeNames.
        shapes = new[] { Block(), Bomb() };
        // Building menu_scene sets loaded, so the Shown call below runs its first frame and prints
        // scene menu_scene.
        Engine.Load(0);
        Console.WriteLine(Shown());
    }

    // A scene just loaded gets its first frame, so its scripts have started, and its name is printed
    string Shown()
    {
        if (!loaded) return "";
        // Cleared before the frame: if a script asks for another scene during it, Build sets the
        // flag again and the next Run prints as well.
        loaded = false;
        Engine.Frame();
        return "scene " + Application.loadedLevelName;
    }

    /// <summary>
    /// Called by Engine.Load with the scene's name after the old objects are gone; any name other
    /// than the first three builds the game scene.
    /// </summary>
    void Build(string scene)
    {
        loaded = true;
        if (scene == "menu_scene")
        {
            // Set by hand because Script fills only fields typed as Behaviour subclasses, and this
            // one takes the GameObject holding the Text.
            Script<MainMenu>().update = Make("update", null, typeof(Text));
        }
        else if (scene == "options_scene")
        {
            OptionsMenu options = Script<OptionsMenu>();
            // The three option panels start turned off, which List shows as (off).
            options.vid.enabled = options.sou.enabled = options.con.enabled = false;
        }
        else if (scene == "credits_scene")
        {
            Script<CreditsMenu>();
        }
        else
        {
            GameObject camera = Make("Main Camera", null, typeof(Instantiation), typeof(GuiDraw), typeof(VignetteAndChromaticAberration),
                typeof(CameraMotionBlur), typeof(Antialiasing), typeof(ScreenSpaceAmbientOcclusion), typeof(Audio));
            // The tag lets the camera command find this object.
            camera.tag = "MainCamera";
            // With the default rotation, forward is (0, 0, 1), so the first block placed lands on
            // cell (0, 1, 2).
            camera.transform.position = new Vector3(0, 1, 0);
            // Every game scene gets the same prefab and material objects, not copies.
            camera.GetComponent<Instantiation>().shapes = shapes;
            camera.GetComponent<Instantiation>().materials = materials;
            GuiDraw draw = camera.GetComponent<GuiDraw>();
            draw.selectedTex = new Texture { name = "selected" };
            draw.previewTexHolder = shapeNames.Select(name => new Texture { name = name }).ToArray();
            draw.texHolder = materialNames.Select(name => new Texture { name = name }).ToArray();
            camera.GetComponent<Audio>().masterMixer = mixer;
            GameMenu menu = Script<GameMenu>();
            menu.playerObject = camera;
            menu.pausedCanvas.enabled = menu.saveCanvas.enabled = menu.loadCanvas.enabled = false;
        }
    }

    // A script's object, with its UI fields filled by objects named after them
    static T Script<T>() where T : MonoBehaviour
    {
        T script = Make(typeof(T).Name, null, typeof(T)).GetComponent<T>();
        // Takes public fields whose type derives strictly from Behaviour; a field typed Behaviour
        // itself is skipped, because IsSubclassOf is false for the type itself. Each field gets a
        // new root object named after it, holding a new component of exactly the field's type.
        foreach (FieldInfo field in typeof(T).GetFields().Where(f => f.FieldType.IsSubclassOf(typeof(Behaviour))))
        {
            field.SetValue(script, Make(field.Name, null).AddComponent(field.FieldType));
        }
        return script;
    }

    static GameObject Make(string name, GameObject parent, params Type[] components)
    {
        GameObject obj = new GameObject(name);
        // A null parent leaves the object at the root.
        obj.transform.parent = parent?.transform;
        foreach (Type type in components) obj.AddComponent(type);
        return obj;
    }

    // Prefabs: built before the first scene loads, so they stay out of every scene
    static GameObject Block()
    {
        GameObject block = Make("block", null);
        // The physics parts sit on a child also named block, under an empty root. Instantiate
        // copies the whole tree, so Instantiation finds the child's renderer with
        // GetComponentInChildren.
        GameObject body = Make("block", block, typeof(MeshRenderer), typeof(Collider), typeof(Rigidbody), typeof(FixedJoint), typeof(Fracture));
        body.tag = "block";
        body.GetComponent<Rigidbody>().mass = 10;
        // Kinematic until physics mode, when Instantiation clears it on every Rigidbody under each
        // placed block.
        body.GetComponent<Rigidbody>().isKinematic = true;
        Fracture fracture = body.GetComponent<Fracture>();
        fracture.fractures_2 = new[] { Pieces(2) };
        fracture.fractures_3 = new[] { Pieces(3) };
        // fractures and fractures_4 share one array.
        fracture.fractures = fracture.fractures_4 = new[] { Pieces(4) };
        fracture.fractures_5 = new[] { Pieces(5) };
        return block;
    }

    static GameObject Pieces(int count)
    {
        GameObject set = Make("pieces", null);
        GameObject holder = Make("holder", set);
        for (int i = 0; i < count; i++)
        {
            // Pieces are 0.2 apart along x, centred on 0: count 4 gives x = -0.3, -0.1, 0.1 and
            // 0.3.
            Make("piece", holder, typeof(MeshRenderer), typeof(Collider), typeof(Rigidbody)).transform.position = new Vector3(0.2f * i - 0.1f * (count - 1), 0, 0);
        }
        return set;
    }

    static GameObject Bomb()
    {
        GameObject bomb = Make("bomb", null, typeof(BombExplosion), typeof(Collider), typeof(Rigidbody), typeof(MeshRenderer));
        bomb.GetComponent<Rigidbody>().isKinematic = true;
        // The explosion is its own root object, not a child, so a cloned bomb refers to this same
        // object instead of a copy.
        bomb.GetComponent<BombExplosion>().explosion = Make("explosion", null, typeof(ExplosionForce));
        return bomb;
    }

    // One typed command, then its frames; returns what it prints
    public string Run(string line)
    {
        // Runs of spaces count as one separator; a blank line returns at once and runs no frame.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        string output = "";
        int frames = 1;
        try
        {
            switch (words[0])
            {
                // Input given here lasts only for the next frame, because each Frame clears it.
                case "key": Input.keys.Add(Enum.Parse<KeyCode>(words[1])); break;
                // click alone means button 0.
                case "click": Input.buttons.Add(words.Length > 1 ? int.Parse(words[1]) : 0); break;
                case "scroll": Input.scroll = float.Parse(words[1]); break;
                case "frames": frames = int.Parse(words[1]); break;
                // GUI.drawn is refilled each frame, so this shows what OnGUI drew in the frame
                // before this command.
                case "gui": output = string.Join("\n", GUI.drawn); break;
                case "list": output = List(); break;
                case "camera":
                    Transform view = GameObject.FindWithTag("MainCamera").transform;
                    view.position = Cell(words);
                    // Rotation is set only when both pitch and yaw follow the three coordinates.
                    // Outside the game scene no object has the tag, so the null result throws and
                    // its message is printed.
                    if (words.Length > 5) view.rotation = Quaternion.Euler(float.Parse(words[4]), float.Parse(words[5]), 0);
                    break;
                case "hit":
                    // Start runs first for scripts that have not started yet, such as those on
                    // blocks placed since the last frame, so they are ready for the contact.
                    Engine.StartScripts();
                    // hit x y z speed: the speed becomes the x part of the relative velocity.
                    Collision collision = new Collision { relativeVelocity = new Vector3(float.Parse(words[4]), 0, 0) };
                    foreach (GameObject obj in At(Cell(words))) obj.SendMessage("OnCollisionEnter", collision);
                    break;
                case "touch":
                    Engine.StartScripts();
                    // No argument is sent, so a handler that takes one gets null.
                    foreach (GameObject obj in At(Cell(words))) obj.SendMessage("OnTriggerEnter");
                    break;
                default: output = words[0].Contains('.') ? Member(words) : Button(words[0]); break;
            }
        }
        catch (Exception e)
        {
            // Missing or unparsable arguments end up here as their message; the frames below still
            // run.
            output = e.Message;
        }
        for (int i = 0; i < frames && !Engine.quit; i++) Engine.Frame();
        // The command's output comes first, then the scene name if a scene was built.
        return string.Join("\n", new[] { output, Shown() }.Where(text => text != ""));
    }

    static Vector3 Cell(string[] words) => new Vector3(float.Parse(words[1]), float.Parse(words[2]), float.Parse(words[3]));
    /// <summary>
    /// Matches world positions within 0.5 of the point, so a placed block's root and its body,
    /// which share a position, both receive the message.
    /// </summary>
    static List<GameObject> At(Vector3 cell) => Engine.scene.Where(g => (g.transform.position - cell).magnitude < 0.5f).ToList();

    // The button that calls a public method of a script in the scene
    static string Button(string name)
    {
        // Scans the scene in order and takes the first script that itself declares a public
        // instance method of that exact name; DeclaredOnly keeps inherited methods such as
        // StartCoroutine from counting.
        MonoBehaviour script = Engine.scene.SelectMany(g => g.GetComponents<MonoBehaviour>())
            .FirstOrDefault(s => s.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly) != null);
        if (script == null) return "no button " + name;
        Engine.Call(script, name);
        return "";
    }

    // NAME.MEMBER prints a member of the object NAME; NAME.MEMBER VALUE sets it
    static string Member(string[] words)
    {
        // Only the first two dot-separated parts count. The command was split on spaces, so an
        // object whose name has a space, such as Main Camera, cannot be reached here.
        string[] path = words[0].Split('.');
        foreach (Component component in Engine.scene.Where(g => g.name == path[0]).SelectMany(g => g.GetComponents<Component>()))
        {
            // Public members only; components without a field or property of that name are skipped
            // until one has it.
            MemberInfo member = component.GetType().GetMember(path[1]).FirstOrDefault();
            FieldInfo field = member as FieldInfo;
            PropertyInfo property = member as PropertyInfo;
            if (field == null && property == null) continue;
            if (words.Length == 1) return Show(field != null ? field.GetValue(component) : property.GetValue(component));
            // The remaining words, rejoined with single spaces, are converted to the member's
            // type, so 3, true or 0.5 work; a type Convert cannot reach, such as Vector3, throws,
            // and Run prints the message.
            object value = Convert.ChangeType(string.Join(' ', words.Skip(1)), field != null ? field.FieldType : property.PropertyType);
            if (field != null) field.SetValue(component, value);
            else property.SetValue(component, value);
            return "";
        }
        return "no " + words[0];
    }

    // A list prints its items, a UI text its text
    static string Show(object value) => value switch
    {
        Text text => text.text,
        Dropdown.OptionData option => option.text,
        IEnumerable list and not string => string.Join("\n", list.Cast<object>().Select(Show)),
        _ => Convert.ToString(value)
    };

    // The scene's objects, then the engine's state
    string List()
    {
        List<string> lines = new List<string>();
        foreach (GameObject obj in Engine.scene)
        {
            string line = obj.name + " " + obj.tag + " " + obj.transform.position + " "
                + string.Join(",", obj.GetComponents<Component>().Select(c => c.GetType().Name + (c is Behaviour b && !b.enabled ? "(off)" : "")));
            MeshRenderer renderer = obj.GetComponent<MeshRenderer>();
            // sharedMaterial is read instead of material, whose getter would give the renderer its
            // own renamed copy.
            if (renderer?.sharedMaterial != null) line += " " + renderer.sharedMaterial.name;
            Rigidbody body = obj.GetComponent<Rigidbody>();
            if (body != null) line += " mass " + body.mass + " velocity " + body.velocity + (body.isKinematic ? " kinematic" : "");
            lines.Add(line);
        }
        string state = "time scale " + Time.timeScale + ", fps cap " + Application.targetFrameRate + ", screen " + Screen.width + "x" + Screen.height
            + (Screen.fullScreen ? " fullscreen" : "") + ", quality " + QualitySettings.GetQualityLevel();
        foreach (string name in new[] { "musicVol", "sfxVol" })
        {
            // Only volumes the mixer has been given are listed.
            if (mixer.GetFloat(name, out float level)) state += ", " + name + " " + level;
        }
        lines.Add(state);
        return string.Join("\n", lines);
    }
}
