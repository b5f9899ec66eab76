// The start: a console host doing the Unity player's part. It boots the game at the splash scene,
// then runs one command a line from standard input and prints a status line after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using AI.Flocking;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

/// <summary>
/// Stands in for the player loop. Main feeds each input line to Run, which acts through EngineHost
/// and then steps frames with Wait. Status and Show turn the game's objects back into text.
/// </summary>
public static class Program
{
    /// <summary>
    /// One simulated frame at 60 fps, about 0.0167 s. Every engine step advances by exactly this,
    /// so waits are rounded to whole frames.
    /// </summary>
    const float Frame = 1f / 60f;

    /// <summary>
    /// Prints a status line before reading any input, so the booted state is visible. Returns 0
    /// both at the end of input and on quit.
    /// </summary>
    public static int Main(string[] args)
    {
        Game.Boot();
        Console.WriteLine(Status());
        string line;
        // A null from ReadLine means the input stream has ended; the engine is still shut down
        // after the loop.
        while ((line = Console.In.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped with no echo and no status, so
            // command scripts can carry comments.
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            string reply = Run(line);
            if (reply != null) Console.WriteLine(reply);
            // Checked after Run, so a command whose frames made the game ask to quit (such as a
            // quit button click) also ends the loop. The literal quit command does nothing in Run
            // and is caught here. No status line follows a quit.
            if (EngineHost.QuitRequested || line == "quit")
            {
                EngineHost.Quit();
                Console.WriteLine("quit");
                return 0;
            }
            Console.WriteLine(Status());
        }
        EngineHost.Quit();
        return 0;
    }

    /// <summary>
    /// Steps seconds / Frame frames, rounded, with at least one: wait 0.5 gives 30 frames, while
    /// wait 0 or a negative value still steps one. The loop stops early once the game requests
    /// quit.
    /// </summary>
    public static void Wait(float seconds)
    {
        int frames = Math.Max(1, (int)Math.Round(seconds / Frame));
        for (int i = 0; i < frames && !EngineHost.QuitRequested; i++) EngineHost.Step(Frame);
    }

    // Runs one command; returns what it prints besides the status line (or null).
    public static string Run(string line)
    {
        // words[0] is the command, and rest is the trimmed remainder, so multi-word names such as
        // How To Play stay whole. Main never passes an empty line here.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string rest = line.Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "wait":
                // The invariant culture makes 0.5 parse the same on any locale; text that is not a
                // number makes float.Parse throw.
                Wait(float.Parse(rest, CultureInfo.InvariantCulture));
                return null;
            case "hold":
                // Each input change is followed by one frame, so the game sees it before the next
                // command runs.
                EngineHost.Hold(rest);
                Wait(Frame);
                return null;
            case "release":
                EngineHost.Release(rest);
                Wait(Frame);
                return null;
            case "move":
                // move reads words[1] and words[2] as two numbers; with fewer words the indexing
                // throws.
                EngineHost.Move(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
                Wait(Frame);
                return null;
            case "click":
                // Unknown names are refused, and so are destroyed buttons (false under Unity's
                // bool test) and inactive ones, so only controls on the screen can be clicked.
                if (!Scenes.Buttons.TryGetValue(rest, out var button) || !button.button || !button.button.activeInHierarchy)
                {
                    return "no button '" + rest + "' on the screen";
                }
                // As the EventSystem does for a mouse: the pointer enters the button, then the click reaches every
                // IPointerClickHandler on it.
                var pointer = new PointerEventData(EventSystem.current);
                EventSystem.Send<IPointerEnterHandler>(button.button, h => h.OnPointerEnter(pointer));
                EventSystem.Send<IPointerClickHandler>(button.button, h => h.OnPointerClick(pointer));
                // After the pointer events, the handler stored in Scenes.Buttons runs in place of
                // the button's onClick.
                button.onClick();
                Wait(Frame);
                return null;
            case "slide":
                // The last space splits the name from the value: slide Music 50 names Music with
                // the value 50. With no space there is no value, so the slider is refused.
                int cut = rest.LastIndexOf(' ');
                string name = cut < 0 ? rest : rest.Substring(0, cut);
                if (cut < 0 || !Scenes.Buttons.TryGetValue(name, out var slider) || !slider.button || !slider.button.activeInHierarchy || !slider.button.GetComponent<Slider>())
                {
                    return "no slider '" + name + "' on the screen";
                }
                // The value is set directly, then the wired handler is called so the settings menu
                // reads the new value.
                slider.button.GetComponent<Slider>().value = float.Parse(rest.Substring(cut + 1), CultureInfo.InvariantCulture);
                slider.onClick();
                Wait(Frame);
                return null;
            case "focus":
                // Any argument other than off turns focus on, including no argument at all.
                EngineHost.Focus(rest != "off");
                Wait(Frame);
                return null;
            case "key":
                // Input System key names (Digit0) name the same keys as KeyCode's (Alpha0).
                if (!Enum.TryParse(rest.Replace("Digit", "Alpha"), true, out KeyCode key)) return "unknown key '" + rest + "'";
                // Only a recognised key is sent; an unknown name returns before any frame passes.
                EngineHost.Key(key);
                Wait(Frame);
                return null;
            case "show":
                // show prints a snapshot and steps no frames.
                return Show();
            case "quit":
                // Nothing to do here: Main sees the quit line after Run returns.
                return null;
            default:
                // A single unknown word is treated as a named button press; the same word followed
                // by more words is an unknown command.
                if (words.Length > 1) return "unknown command '" + line + "'";
                // The pause key is the Start button, which the Menu map reads as back (PauseSystem.HandleBack).
                PlayerController pc = UnityEngine.Object.FindObjectOfType<PlayerController>();
                // Outside Menu control, or when no PlayerController exists, the word is pressed
                // exactly as given.
                EngineHost.Press(words[0] == "pause" && pc && pc.ActiveControl == PlayerController.ControlType.Menu ? "back" : words[0]);
                // Presses step two frames, one more than the other input commands.
                Wait(2 * Frame);
                return null;
        }
    }

    /// <summary>
    /// Formats with at most two decimals and a dot whatever the locale: 0.333 gives 0.33, 12.5
    /// gives 12.5, and 3 gives 3.
    /// </summary>
    static string F(float v)
    {
        return v.ToString("0.##", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Builds one line of parts joined by ' | '. The scenes and the time scale always appear;
    /// control, player and enemies appear only when their objects are found.
    /// </summary>
    public static string Status()
    {
        var s = new StringBuilder();
        s.Append("scenes: ").Append(string.Join(", ", EngineHost.LoadedScenes));
        PlayerController pc = UnityEngine.Object.FindObjectOfType<PlayerController>();
        if (pc) s.Append(" | control: ").Append(pc.ActiveControl);
        s.Append(" | time scale: ").Append(F(Time.timeScale));
        Player player = UnityEngine.Object.FindObjectOfType<Player>();
        if (player)
        {
            Vector3 p = player.transform.position;
            s.Append(" | player: health ").Append(F(player.health)).Append('/').Append(F(player.healthMax))
                .Append(" krill ").Append(F(player.krill)).Append('/').Append(F(player.krillMax))
                .Append(' ').Append(pc ? pc.GetControlType().ToString() : "?")
                .Append(player.dead ? " dead" : "").Append(player.overkrill ? " overkrill" : "")
                .Append(" at (").Append(F(p.x)).Append(", ").Append(F(p.y)).Append(", ").Append(F(p.z)).Append(')');
        }
        Enemy[] enemies = UnityEngine.Object.FindObjectsOfType<Enemy>();
        if (enemies.Length > 0)
        {
            // Each enemy appears as its name and its health, in the order the search returns them.
            s.Append(" | enemies: ").Append(string.Join(", ", enemies.Select(e => e.name + " " + F(e.health))));
        }
        return s.ToString();
    }

    /// <summary>
    /// Recurses up to the root. A Text under Play, under Main Menu, under PauseSystem, under Canvas
    /// gives Canvas/PauseSystem/Main Menu/Play/Text.
    /// </summary>
    static string PathOf(Transform t)
    {
        return t.parent == null ? t.gameObject.name : PathOf(t.parent) + "/" + t.gameObject.name;
    }

    // A line of the named items, left out when there are none.
    static void Line(StringBuilder s, string name, IEnumerable<string> items)
    {
        // Any tests for emptiness and Join enumerates again, so a lazy query passed in runs twice.
        if (items.Any()) s.Append(name).Append(": ").Append(string.Join(", ", items)).Append('\n');
    }

    // The screen as text: the UI's texts, bars and images, the sounds, the camera, the screen effects and the
    // swarm, then the world's root objects.
    public static string Show()
    {
        // Only active objects are listed. An enabled, non-empty text takes the place of a bar on
        // the same object, but that object's sprite is still listed.
        var s = new StringBuilder("-- screen --\n");
        foreach (GameObject go in EngineHost.Objects.Where(o => o.activeInHierarchy))
        {
            TMP_Text text = go.GetComponent<TMP_Text>();
            Image image = go.GetComponent<Image>();
            if (text && text.enabled && !string.IsNullOrEmpty(text.text)) s.Append(PathOf(go.transform)).Append(": \"").Append(text.text).Append("\"\n");
            else if (image && image.enabled && image.fillAmount < 1f) s.Append(PathOf(go.transform)).Append(": bar ").Append(F(image.fillAmount)).Append('\n');
            if (image && image.enabled && image.sprite) s.Append(PathOf(go.transform)).Append(": image ").Append(image.sprite.name).Append('\n');
        }

        // The sources playing now, and the one-shots played since the last show.
        AudioSource[] sources = EngineHost.Objects.SelectMany(o => o.components.OfType<AudioSource>()).ToArray();
        // Each playing source is listed once by its clip's name.
        Line(s, "sounds", sources.Where(a => a.isPlaying).Select(a => a.clip.name));
        Line(s, "one-shots", sources.SelectMany(a => a.oneShots).Select(c => c.name).ToArray());
        // Clearing after listing makes each show report only the one-shots since the previous
        // show; the names are already taken by then.
        foreach (AudioSource a in sources) a.oneShots.Clear();

        // The virtual camera that drives the main camera, and the group it frames.
        CameraEffects cam = UnityEngine.Object.FindObjectOfType<CameraEffects>();
        CinemachineTargetGroup group = UnityEngine.Object.FindObjectOfType<CinemachineTargetGroup>();
        if (cam)
        {
            // Relies on the CameraEffects object also carrying the virtual camera, as BuildMaster
            // builds it.
            s.Append("camera: fov ").Append(F(cam.GetComponent<CinemachineVirtualCamera>().m_Lens.FieldOfView));
            // Group entries whose target is destroyed or unset are skipped.
            if (group) s.Append(" | targets: ").Append(string.Join(", ", group.m_Targets.Where(t => t.target).Select(t => t.target.name)));
            s.Append('\n');
        }
        ScreenEffectController fx = UnityEngine.Object.FindObjectOfType<ScreenEffectController>();
        var effects = new List<string>();
        // Shake is listed while the impulse end time is still ahead of Time.time.
        if (cam && Time.time < cam.GetComponent<CinemachineImpulseSource>().impulseEnd) effects.Add("shake");
        // The renderer features are private fields, read by name through Build.Get.
        if (fx && ((ScriptableRendererFeature)Build.Get(fx, "_screenWave")).isActive) effects.Add("wave");
        if (fx && ((ScriptableRendererFeature)Build.Get(fx, "_damageVignette")).isActive) effects.Add("vignette");
        Line(s, "effects", effects);

        foreach (BoidManager manager in UnityEngine.Object.FindObjectsOfType<BoidManager>())
        {
            GameObject swarm = (GameObject)Build.Get(manager, "_boidSwarm");
            if (!swarm || swarm.transform.childCount == 0) continue;
            Vector3 c = Vector3.zero;
            // The centre is the mean of the boid positions, each divided by the count as it is
            // added: boids at x 0 and x 2 give x 1.
            foreach (Transform boid in swarm.transform) c += boid.position / swarm.transform.childCount;
            s.Append("swarm: ").Append(swarm.transform.childCount).Append(" boids around (").Append(F(c.x)).Append(", ").Append(F(c.y))
                .Append(", ").Append(F(c.z)).Append((bool)Build.Get(manager, "_followPlayer") ? "), following\n" : ")\n");
        }
        s.Append("-- world --\n");
        // The world lists only active root objects and leaves out UI roots, which carry
        // RectTransforms.
        foreach (GameObject go in EngineHost.Objects.Where(o => o.activeInHierarchy && o.transform.parent == null && !(o.transform is RectTransform)))
        {
            Vector3 p = go.transform.position;
            s.Append(go.name).Append(" (").Append(F(p.x)).Append(", ").Append(F(p.y)).Append(", ").Append(F(p.z)).Append(")\n");
        }
        // TrimEnd drops the last newline, so Main's WriteLine prints no blank line after the
        // snapshot.
        return s.ToString().TrimEnd();
    }
}
