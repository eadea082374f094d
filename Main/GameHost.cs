// The start's player: it holds the device, presses the buttons and reads the screen, one typed
// command at a time, and steps the engine's player loop in between.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Runs the game from the Main scene on commands: wait S, tilt accept|pass|level, tap M [ARG],
/// click NAME, set NAME VALUE, show NAME, back, scene NAME, screen, quit. Each command is followed by
/// one frame so its effects land; Execute returns what was printed meanwhile.
/// </summary>
public class GameHost
{
    private readonly StringBuilder m_log = new StringBuilder();
    private readonly StringBuilder m_last = new StringBuilder();

    public bool quit { get; private set; }

    /// <summary>
    /// Everything printed since the start.
    /// </summary>
    public string log
    {
        get { return m_log.ToString(); }
    }

    public GameHost(bool p_gyro, bool p_offline)
    {
        EngineHost.output = p_line =>
        {
            m_log.AppendLine(p_line);
            m_last.AppendLine(p_line);
            Console.WriteLine(p_line);
        };
        // The game's quit ends the start, as it closes the app on a phone.
        Application.quitting += () => quit = true;
        SystemInfo.supportsGyroscope = p_gyro;
        Application.internetReachability = p_offline ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
        Hold("level");
        EngineHost.sceneLoader = Scenes.Build;
        Scenes.Build(Scenes.MAIN);
        EngineHost.Step();
    }

    public string Execute(string p_line)
    {
        m_last.Clear();
        string[] words = (p_line ?? string.Empty).Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        string arg = words.Length > 1 ? words[1].Trim() : string.Empty;
        try
        {
            switch (words.Length > 0 ? words[0] : string.Empty)
            {
                case "":
                    return string.Empty;
                case "wait":
                    EngineHost.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                    return m_last.ToString();
                case "tilt":
                    Hold(arg);
                    break;
                case "tap":
                    Tap(arg);
                    break;
                case "click":
                    Press(arg);
                    break;
                case "set":
                    string[] nameValue = arg.Split(new[] { ' ' }, 2);
                    Set(nameValue[0], nameValue.Length > 1 ? nameValue[1] : string.Empty);
                    break;
                case "show":
                    UIScreenManager.Instance.Show(arg);
                    break;
                case "back":
                    Input.SimulateKeyDown(KeyCode.Escape);
                    break;
                case "scene":
                    SceneManager.LoadScene(arg);
                    break;
                case "screen":
                    PrintScreen();
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    Print("unknown command: " + words[0]);
                    return m_last.ToString();
            }
            EngineHost.Step();
        }
        catch (Exception e)
        {
            Print("error: " + (e is TargetInvocationException && null != e.InnerException ? e.InnerException : e));
        }
        return m_last.ToString();
    }

    private void Print(string p_line)
    {
        EngineHost.output(p_line);
    }

    /// <summary>
    /// Holds the phone level on the forehead, its screen tipped down to the floor (accept) or up to
    /// the ceiling (pass), as the accelerometer and the gyroscope read it.
    /// </summary>
    private void Hold(string p_pose)
    {
        float tilt;
        switch (p_pose)
        {
            case "level": tilt = 0f; break;
            case "accept": tilt = 60f; break;
            case "pass": tilt = -90f; break;
            default: throw new ArgumentException("tilt accept, pass or level");
        }
        float rad = tilt * Mathf.Deg2Rad;
        Input.acceleration = new Vector3(0f, -Mathf.Cos(rad), Mathf.Sin(rad));
        Input.gyro.attitude = Attitude(-Mathf.Clamp(tilt, -60f, 60f));
    }

    /// <summary>
    /// The gyroscope's attitude for which DeviceRotation reads the given pitch.
    /// </summary>
    private static Quaternion Attitude(float p_pitch)
    {
        // DeviceRotation reads an attitude a as (0.5, 0.5, -0.5, 0.5) * a * (0, 0, 1, 0).
        return Quaternion.Inverse(new Quaternion(0.5f, 0.5f, -0.5f, 0.5f)) * Quaternion.Euler(p_pitch, 0f, 0f)
            * Quaternion.Inverse(new Quaternion(0f, 0f, 1f, 0f));
    }

    /// <summary>
    /// Calls the public method of that name on the active screen's components, as a button wired to
    /// it in the scene would.
    /// </summary>
    private void Tap(string p_args)
    {
        string[] parts = p_args.Split(new[] { ' ' }, 2);
        string arg = parts.Length > 1 ? parts[1] : null;
        foreach (MonoBehaviour component in ActiveScreen().GetComponentsInChildren<MonoBehaviour>())
        {
            foreach (MethodInfo method in component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                ParameterInfo[] ps = method.GetParameters();
                if (method.Name != parts[0] || ps.Length > 1 || (null != arg && ps.Length == 0) || (null == arg && ps.Length == 1 && !ps[0].IsOptional))
                {
                    continue;
                }
                object[] values = ps.Length == 0 ? new object[0] : new[] { null == arg ? ps[0].DefaultValue : Convert.ChangeType(arg, ps[0].ParameterType, CultureInfo.InvariantCulture) };
                object result = method.Invoke(component, values);
                if (result is IEnumerator routine)
                {
                    component.StartCoroutine(routine);
                }
                return;
            }
        }
        Print("no method " + parts[0] + " on " + ActiveScreen().name);
    }

    /// <summary>
    /// Presses the button of that name, or the deck button showing that deck id.
    /// </summary>
    private void Press(string p_name)
    {
        Button button = Find<Button>(p_name);
        if (null == button)
        {
            PickCategoryButton deck = ActiveObjects<PickCategoryButton>().FirstOrDefault(b => b.file == p_name);
            button = null == deck ? null : deck.GetComponentInParent<Button>();
        }
        if (null == button)
        {
            Print("no button " + p_name);
            return;
        }
        button.onClick.Invoke();
    }

    /// <summary>
    /// Types into the input field of that name, or moves its slider or dropdown, raising its events.
    /// </summary>
    private void Set(string p_name, string p_value)
    {
        InputField field = Find<InputField>(p_name);
        Slider slider = Find<Slider>(p_name);
        Dropdown dropdown = Find<Dropdown>(p_name);
        if (null != field)
        {
            field.text = p_value;
            field.onEndEdit.Invoke(p_value);
        }
        else if (null != slider)
        {
            slider.value = float.Parse(p_value, CultureInfo.InvariantCulture);
        }
        else if (null != dropdown)
        {
            dropdown.value = int.Parse(p_value, CultureInfo.InvariantCulture);
        }
        else
        {
            Print("no field " + p_name);
        }
    }

    private void PrintScreen()
    {
        UIScreenManager manager = UIScreenManager.Instance;
        GameObject active = ActiveScreen();
        // The manager keeps its stack to itself: the host reads it as a debugger would.
        IEnumerable<UIScreenManager.UIScreen> stack = (IEnumerable<UIScreenManager.UIScreen>)typeof(UIScreenManager)
            .GetField("m_stack", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager);
        Print("stack: " + string.Join(" > ", stack.Select(s => s.name)));
        Print("active: " + active.name);
        foreach (Text text in active.GetComponentsInChildren<Text>().Where(t => !string.IsNullOrEmpty(t.text)))
        {
            // A button's label is shown under the button's name, the name click takes.
            Button button = text.GetComponentInParent<Button>();
            string name = null != button && text.name == "Label" ? "[" + button.name + "]" : text.name;
            Print("  " + name + ": " + text.text.Replace("\n", " / "));
        }
        foreach (Slider slider in active.GetComponentsInChildren<Slider>())
        {
            Print("  " + slider.name + ": " + slider.value.ToString(CultureInfo.InvariantCulture));
        }
        foreach (Dropdown dropdown in active.GetComponentsInChildren<Dropdown>())
        {
            Print("  " + dropdown.name + ": " + dropdown.options[dropdown.value].text);
        }
        // The on-screen debug log shows over the round while its debug panel is open.
        if (null != active.GetComponentInChildren<DebugGameAngles>() && null != ScrollingTextArea.instance)
        {
            Print("  " + ScrollingTextArea.instance.name + ": " + ScrollingTextArea.instance.text.text.Replace("\n", " / "));
        }
        SelectCategoryScreen decks = manager.GetComponentsInChildren<SelectCategoryScreen>().FirstOrDefault();
        if (null != decks)
        {
            Print("  what's hot: " + Decks(decks.whatsHot));
            Print("  grid: " + Decks(decks.gridParent));
            Print("  divider: " + Decks(decks.divider));
        }
        else if (null != active.GetComponentInChildren<PickCategoryButton>())
        {
            Print("  decks: " + string.Join(", ", active.GetComponentsInChildren<PickCategoryButton>().Select(b => b.file)));
        }
    }

    private static string Decks(Transform p_section)
    {
        List<string> ids = new List<string>();
        for (int i = 0; i < p_section.childCount; i++)
        {
            PickCategoryButton button = p_section.GetChild(i).GetComponent<PickCategoryButton>();
            if (null != button && button.gameObject.activeInHierarchy)
            {
                ids.Add(button.file);
            }
        }
        return string.Join(", ", ids);
    }

    private static GameObject ActiveScreen()
    {
        return UIScreenManager.Instance.GetActiveScreenComponent<UIScreenManager.UIScreen>().gameObject;
    }

    /// <summary>
    /// The active component on an object of that name: on the active screen first, then anywhere.
    /// </summary>
    private static T Find<T>(string p_name) where T : Component
    {
        return ActiveObjects<T>().FirstOrDefault(c => c.name == p_name);
    }

    private static IEnumerable<T> ActiveObjects<T>() where T : Component
    {
        return ActiveScreen().GetComponentsInChildren<T>().Concat(UnityEngine.Object.FindObjectsOfType<T>());
    }
}
