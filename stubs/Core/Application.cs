// Stand-in for UnityEngine.Application (UnityEngine.CoreModule): quit request, data folder, frame rate.
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;

        // The editor's data folder is the project's Assets folder; here it is one in the working folder.
        public static string dataPath
        {
            get
            {
                string path = Path.Combine(Directory.GetCurrentDirectory(), "Assets");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void Quit()
        {
            Engine.quitRequested = true;
        }
    }
}
