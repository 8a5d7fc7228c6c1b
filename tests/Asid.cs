using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;

/// <summary>Runs the built asid.exe under mono in a folder of input files, as a user does.</summary>
static class Asid
{
    /// <summary>A new temporary folder holding the files given as name, text, name, text...</summary>
    public static string Folder(params string[] namesAndTexts)
    {
        string dir = Path.Combine(Path.GetTempPath(), "asid-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        for (int i = 0; i < namesAndTexts.Length; i += 2)
        {
            string path = Path.Combine(dir, namesAndTexts[i]);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, namesAndTexts[i + 1]);
        }
        return dir;
    }

    /// <summary>Runs asid.exe with dir as the current folder; returns the exit code, output in text.</summary>
    public static int Run(string dir, out string text, params string[] args)
    {
        string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "asid.exe");
        var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args))
        {
            WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true
        };
        using (Process p = Process.Start(info))
        {
            text = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return p.ExitCode;
        }
    }

    public static Bitmap Picture(string dir, string name = "x.asid")
    {
        using (var stream = new MemoryStream(File.ReadAllBytes(Path.Combine(dir, name))))
            return new Bitmap(stream);
    }

    public static bool Is(Bitmap b, int x, int y, Color c)
    {
        return b.GetPixel(x, y).ToArgb() == Color.FromArgb(255, c).ToArgb();
    }
}
