// Stand-in for the Dorvalin Desktop installer that the download server serves:
// it writes the arguments it got to a file beside itself and exits.
using System.IO;
using System.Reflection;

static class Installer
{
    static void Main(string[] args)
    {
        File.WriteAllText(Assembly.GetExecutingAssembly().Location + ".args", string.Join(" ", args));
    }
}
