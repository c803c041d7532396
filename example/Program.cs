// The host: plays the part of the engine's player on a phone. It loads StartScreen, runs the
// frames and turns typed commands into input; Scenes.cs builds each scene's objects.
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    public static void Main(string[] args)
    {
        // Each flag takes the word after it as its value, so a flag given as the last argument
        // makes the args[index + 1] read throw.
        int configUrlArg = Array.IndexOf(args, "--config-url");
        if (configUrlArg >= 0)
        {
            ConfigLoader.CONFIG_URL = args[configUrlArg + 1];
        }
        int platformArg = Array.IndexOf(args, "--platform");
        if (platformArg >= 0)
        {
            // Enum.Parse throws for a name that RuntimePlatform lacks. The platform is set before
            // Scenes.Register and the first load, so everything built afterwards sees it.
            Application.platform = Enum.Parse<RuntimePlatform>(args[platformArg + 1]);
        }
        Scenes.Register();
        AsyncOperation load = SceneManager.LoadSceneAsync("StartScreen");
        // Engine raises progress by 0.3 per frame up to 0.9 and builds the scene on the frame
        // after that, so this loop runs four frames: 0.3, 0.6, 0.9, then done.
        while (!load.isDone)
        {
            Engine.Frame();
        }
        // The scene's objects are woken at the end of the loading frame but only get Start at the
        // beginning of a frame, so this extra frame starts them before the first command is read.
        Engine.Frame();
        string line;
        // Reading stops on quit, at the end of input (ReadLine gives null) or once the application
        // is quitting. Each command then runs its own frames.
        while (!Application.isQuitting && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            // Runs of spaces count as one separator, so a blank line gives no words and is
            // skipped.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length > 0)
            {
                Run(words);
            }
        }
    }

    static void Run(string[] words)
    {
        // Arguments are positional. A missing or unparsable one throws out of Run, nothing here
        // catches it, and the program ends.
        switch (words[0])
        {
            case "show":
                Show();
                return;
            case "click":
                // The argument after the method name is optional. The frame afterwards lets the
                // scene react to the call.
                Click(words[1], words.Length > 2 ? words[2] : null);
                Engine.Frame();
                return;
            case "pick":
                foreach (HSVPicker picker in Object.FindObjectsOfType<HSVPicker>())
                {
                    // Every HSVPicker found gets the same colour, read as three floats r g b, and
                    // the three-argument Color sets alpha to 1.
                    picker.AssignColor(new Color(Number(words[1]), Number(words[2]), Number(words[3])));
                }
                Engine.Frame();
                return;
            case "tap":
                // Words after the command are x y pairs: "tap 10 20 30 40" has five words, and 5 /
                // 2 = 2 touches at (10, 20) and (30, 40).
                var touches = new Touch[words.Length / 2];
                for (int i = 0; i < touches.Length; i++)
                {
                    touches[i].position = new Vector2(Number(words[2 * i + 1]), Number(words[2 * i + 2]));
                }
                Input.SetTouches(touches);
                Engine.Frame();
                // The touches stay down for one frame with their default phase and are lifted with
                // Ended on the next, so one tap spans two frames.
                for (int i = 0; i < touches.Length; i++)
                {
                    touches[i].phase = TouchPhase.Ended;
                }
                Input.SetTouches(touches);
                Engine.Frame();
                return;
            case "key":
                Input.PressKey(Enum.Parse<KeyCode>(words[1]));
                Engine.Frame();
                return;
            case "wait":
                for (int i = int.Parse(words[1]); i > 0; i--)
                {
                    Engine.Frame();
                }
                return;
            default:
                Console.WriteLine("Unknown command: " + words[0] + " (show, click, pick, tap, key, wait, quit)");
                return;
        }
    }

    /// <summary>
    /// Invariant culture keeps the dot as the decimal separator whatever the machine's locale, so
    /// 0.5 always parses as one half.
    /// </summary>
    static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

    /// <summary>As a button wired in the scene would: the public method of the Main Camera's
    /// controller, with an int or string argument.</summary>
    static void Click(string methodName, string arg)
    {
        // The false argument limits the search to active behaviours under the camera. The first
        // behaviour with a public method of that name and parameter count wins, and only it is
        // called.
        foreach (MonoBehaviour controller in GameObject.Find("Main Camera").GetComponentsInChildren<MonoBehaviour>(false))
        {
            MethodInfo method = Array.Find(controller.GetType().GetMethods(),
                    m => m.Name == methodName && m.GetParameters().Length == (arg == null ? 0 : 1));
            if (method == null)
            {
                continue;
            }
            int number;
            // An argument that parses as an int is passed as an int, otherwise as the string. If
            // the method's parameter has the other type, Invoke throws ArgumentException, which
            // the catch below does not take.
            object[] args = arg == null ? new object[0] : new object[] { int.TryParse(arg, out number) ? number : (object)arg };
            try
            {
                method.Invoke(controller, args);
            }
            catch (TargetInvocationException e)
            {
                // Exceptions raised inside the called method arrive wrapped. Only the inner one is
                // printed, and the command loop goes on.
                Console.WriteLine("Error: " + e.InnerException.GetType().Name + ": " + e.InnerException.Message);
            }
            return;
        }
        Console.WriteLine("No button calls " + methodName);
    }

    /// <summary>The scene's name, then each active object with its text, image or sprite.</summary>
    static void Show()
    {
        Console.WriteLine("scene " + SceneManager.GetActiveScene().name);
        // Each object prints at most one line: Text wins over Image, and Image over
        // SpriteRenderer. Objects with none of them print nothing.
        foreach (Transform transform in Object.FindObjectsOfType<Transform>())
        {
            Text text = transform.GetComponent<Text>();
            Image image = transform.GetComponent<Image>();
            SpriteRenderer sprite = transform.GetComponent<SpriteRenderer>();
            if (text != null)
            {
                Console.WriteLine(transform.name + " \"" + text.text + "\" #" + text.color);
            }
            else if (image != null)
            {
                // An image with no sprite prints empty brackets.
                Console.WriteLine(transform.name + " [" + (image.sprite == null ? "" : image.sprite.name) + "] #" + image.color);
            }
            else if (sprite != null)
            {
                Console.WriteLine(transform.name + " [" + sprite.sprite.name + "] #" + sprite.color + " at " + transform.position);
            }
        }
    }
}
