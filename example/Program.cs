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
        Console.WriteLine("facepunch.io: click <object> <method> [argument], type <object> <text>, move <x> <y>, key escape, wait <seconds>, show, quit");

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

            case "type":
                TypeText(words[1], string.Join(" ", words.Skip(2)));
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
        // A name may hold spaces: the longest run of words after click that names a showing object.
        int length = words.Length - 2;

        while (length > 1 && GameObject.Find(string.Join(" ", words, 1, length)) == null)
            length--;

        words = words.Take(1).Append(string.Join(" ", words, 1, length)).Concat(words.Skip(1 + length)).ToArray();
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

    // What typing into the named (showing) InputField does.
    static void TypeText(string objectName, string text)
    {
        GameObject target = GameObject.Find(objectName);
        InputField field = target == null ? null : target.GetComponent<InputField>();

        if (field == null)
            Console.WriteLine("No field named " + objectName + " is showing");
        else
            field.text = text;
    }

    // The names of GameManager's GameObjects that are active and of the tutorial page that is showing, then each active Text
    // that is not empty and each active InputField, then what the camera sees while the player is in the arena.
    static void Show()
    {
        GameManager gameManager = GameManager.Instance;
        FieldInfo[] fields = typeof(GameManager).GetFields().Where(x => x.FieldType == typeof(GameObject) && ((GameObject)x.GetValue(gameManager)).activeInHierarchy
            || x.FieldType == typeof(Tutorial) && ((Tutorial)x.GetValue(gameManager)).tutorialParentObject.activeInHierarchy).ToArray();

        Console.WriteLine("Showing: " + string.Join(", ", fields.Select(x => x.Name)));

        foreach (GameObject gameObject in Engine.objects)
        {
            Text text = gameObject.GetComponent<Text>();
            InputField field = gameObject.GetComponent<InputField>();

            if (text != null && text.isActiveAndEnabled && text.text != string.Empty)
                Console.WriteLine("  " + gameObject.name + ": " + text.text);
            else if (field != null && field.isActiveAndEnabled)
                Console.WriteLine("  " + gameObject.name + " (field): " + field.text);
        }

        Cat player = gameManager.player;

        if (!player.gameObject.activeSelf)
            return;

        Camera camera = gameManager.playerController.gameCamera;
        float height = camera.orthographicSize;
        float width = height * 16 / 9;
        Vector3 playerPosition = player.transform.position;
        Func<Vector3, bool> inView = x => Math.Abs(x.x - camera.transform.position.x) <= width && Math.Abs(x.y - camera.transform.position.y) <= height;
        // One decimal; adding 0 turns a rounded -0 into 0.
        Func<double, string> number = x => (Math.Round(x, 1) + 0).ToString("0.0", CultureInfo.InvariantCulture);
        Func<Vector3, string> offset = x => "(" + number(x.x - playerPosition.x) + ", " + number(x.y - playerPosition.y) + ")";

        Console.WriteLine("Arena, " + number(2 * width) + " wide and " + number(2 * height) + " high, around you at (" + number(playerPosition.x) + ", " + number(playerPosition.y)
            + "): score " + player.score + ", health " + Math.Round(player.health) + "/" + Math.Round(player.maxHealth) + ", size " + number(player.bodySize));

        foreach (Cat cat in gameManager.cats.Where(x => x != player && x.IsAlive() && inView(x.transform.position)))
            Console.WriteLine("  " + cat.catName + " at " + offset(cat.transform.position) + ": score " + cat.score + ", health " + Math.Round(cat.health));

        Console.WriteLine("  pieces at " + string.Join(" ", PoolManager.Instance.poolDictionary["Piece"].Where(x => x.activeSelf && inView(x.transform.position))
            .Select(x => x.transform.position).OrderBy(x => Vector3.Distance(x, playerPosition)).Take(6).Select(offset)));
    }
}
