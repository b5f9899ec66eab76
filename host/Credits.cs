// The credits scene "Assets/Scenes/CreditsScene.unity", loaded over the master scene: texts that fade in, the credits roll,
// the credits video and timeline, and the cutscene whose clip starts the ending theme and the krill choir.
using AI.Boids;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Video;
using Make = Build;

public static class Credits
{
    public const string Scene = "Assets/Scenes/CreditsScene.unity";

    public static void Build()
    {
        GameObject canvas = Make.Ui("Credits Canvas", null);
        TextMeshProUGUI thanks = Make.Text("Thanks Text", canvas, "Thank you for playing!");
        TextMeshProUGUI team = Make.Text("Team Text", canvas, "Made by the krill team");
        thanks.color = team.color = Color.clear;
        GameObject roll = Make.Ui("Credits Roll", canvas, typeof(Animator));
        Make.Text("Roll Text", roll, "Design, code, art and music: the krill team");
        roll.SetActive(false);
        GameObject krillion = Make.Text("Krillion Text", canvas, "A krillion thanks").gameObject;

        AudioSource theme = Make.Obj("Ending Theme", null, typeof(AudioSource)).GetComponent<AudioSource>();
        theme.clip = Make.Clip("Ending Theme", 180f);
        GameObject screen = Make.Obj("Credits Video", null, typeof(VideoPlayer), typeof(PlayableDirector));
        VideoPlayer video = screen.GetComponent<VideoPlayer>();
        video.clipLength = 220.0;
        PlayableDirector director = screen.GetComponent<PlayableDirector>();

        // The choir: each singer bobs to the beat with its notes.
        GameObject choir = Make.Obj("Kroir", new Vector3(0f, 0f, 5f));
        KroirManager kroir = Make.Add<KroirManager>(choir, ("Director", director));
        for (int i = 0; i < 3; i++)
        {
            GameObject singer = Make.Obj("Krill Singer " + i, new Vector3(2f * i - 2f, 0f, 0f), choir);
            ParticleSystem notes = Make.Obj("Notes", singer, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            notes.playOnAwake = false;
            Make.Add<KrillSinger>(singer, ("FloatBPM", 120f), ("FloatAmplitude", 0.5f), ("NoteParticles", notes));
        }

        GameObject cutscene = Make.Obj("Credits Cutscene", null, typeof(Animator));
        Make.Add<CreditsCutsceneController>(cutscene, ("Kroir", kroir), ("EndingTheme", theme));
        ChangeSceneOnTimer timer = Make.Add<ChangeSceneOnTimer>(cutscene, ("changeTime", 225f), ("returningToMain", true));
        Make.Add<ClipEvents>(cutscene, ("times", new[] { 1f, 2f, 2f }), ("methods", new[] { "StartTheme", "StartKroir", "SetChangeTrue" }));

        Make.Add<CreditsController>(Make.Obj("Credits Controller"),
            ("timerScript", timer), ("endTheme", theme), ("textToAppear", new[] { thanks, team }), ("credits", roll),
            ("krillionText", krillion), ("canvasRef", canvas), ("directorRef", director), ("videoRef", video),
            ("appearDurations", new[] { 1f, 1f }), ("appearDelay", new[] { 0.5f, 0.5f }));
    }
}

// A clip's animation events as the Animator beside it plays them: each method is sent to the object at its time
// (clip time runs at the Animator's speed).
public class ClipEvents : MonoBehaviour
{
    public float[] times;
    public string[] methods;
    float clipTime;
    int next;

    void Update()
    {
        clipTime += Time.deltaTime * GetComponent<Animator>().speed;
        while (next < times.Length && clipTime >= times[next]) Engine.SendMessageToObject(gameObject, methods[next++]);
    }
}
