// Stand-in for the installer that the download server serves: it only says that it ran.
class Setup
{
    static void Main()
    {
        System.Console.WriteLine("PointKit Scan installer ran");
    }
}
