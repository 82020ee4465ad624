// The host's part that Unity would do: loads the scene, runs the frames at 60 a second and reads typed commands,
// so that a person can play the game in a terminal. The log goes to standard output as it happens.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public const float FrameTime = 1f / 60;

    public static void Main()
    {
        Scene.Build();
        Engine.Load();
        Engine.Frame(FrameTime);
        Console.WriteLine("facepunch.io: click <object> <method> [argument], move <x> <y>, key escape, wait <seconds>, show, quit");

        string line;

        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            try
            {
                Run(line);
            }
            catch (SystemException)
            {
                Console.WriteLine("Not a command: " + line);
            }
        }
    }

    // One command, then one frame.
    public static void Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);

        if (words.Length == 0)
            return;

        switch (words[0])
        {
            case "click":
                Click(words);
                break;

            case "move":
                GameManager.Instance.joyStick.HorizintalAxis.Value = float.Parse(words[1], CultureInfo.InvariantCulture);
                GameManager.Instance.joyStick.VerticalAxis.Value = float.Parse(words[2], CultureInfo.InvariantCulture);
                break;

            case "key":
                Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                break;

            case "wait":
                for (int i = 1; i < float.Parse(words[1], CultureInfo.InvariantCulture) / FrameTime; i++)
                    Engine.Frame(FrameTime);
                break;

            case "show":
                Show();
                break;

            case "quit":
                Engine.quit = true;
                return;

            default:
                Console.WriteLine("Unknown command: " + words[0]);
                return;
        }

        Engine.Frame(FrameTime);
    }

    // What a Button's On Click does: calls that public method on a component of the named object;
    // an argument that names an object passes its component.
    static void Click(string[] words)
    {
        GameObject target = GameObject.Find(words[1]);

        if (target == null)
        {
            Console.WriteLine("Nothing named " + words[1] + " is showing");
            return;
        }

        foreach (Component component in target.components)
        {
            MethodInfo method = component.GetType().GetMethods().FirstOrDefault(x => x.Name == words[2] && x.GetParameters().Length == words.Length - 3);

            if (method == null)
                continue;

            ParameterInfo[] parameters = method.GetParameters();
            object[] arguments = new object[parameters.Length];

            for (int i = 0; i < parameters.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                GameObject named = GameObject.Find(words[i + 3]);
                arguments[i] = typeof(Component).IsAssignableFrom(type) ? named == null ? null : named.GetComponent(type) : Convert.ChangeType(words[i + 3], type, CultureInfo.InvariantCulture);
            }

            try
            {
                method.Invoke(component, arguments);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
            }
            return;
        }

        Console.WriteLine(words[1] + " has no method " + words[2] + " with " + (words.Length - 3) + " argument(s)");
    }

    // The names of GameManager's GameObjects that are active, then each active Text that is not empty.
    static void Show()
    {
        GameManager gameManager = GameManager.Instance;
        FieldInfo[] fields = typeof(GameManager).GetFields().Where(x => x.FieldType == typeof(GameObject) && ((GameObject)x.GetValue(gameManager)).activeInHierarchy).ToArray();

        Console.WriteLine("Showing: " + string.Join(", ", fields.Select(x => x.Name)));

        foreach (GameObject gameObject in Engine.objects)
        {
            Text text = gameObject.GetComponent<Text>();

            if (text != null && text.isActiveAndEnabled && text.text != string.Empty)
                Console.WriteLine("  " + gameObject.name + ": " + text.text);
        }
    }
}
