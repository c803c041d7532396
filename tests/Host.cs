using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

/// <summary>
/// Starts the program afresh, as a new start of the game on the phone: its own copy of the game's
/// assemblies, so static state starts over. PlayerPrefs are cleared unless kept.
/// </summary>
static class Host
{
    class FreshStart : AssemblyLoadContext
    {
        protected override Assembly Load(AssemblyName name)
        {
            return name.Name is "Example" or "Minigames" or "Stubs" ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
        }
    }

    public static string Play(string commands, bool keepPrefs = false, params string[] args)
    {
        if (!keepPrefs)
        {
            File.Delete(Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt"));
        }
        var output = new StringWriter();
        TextWriter stdout = Console.Out;
        Console.SetOut(output);
        Console.SetIn(new StringReader(commands));
        try
        {
            new FreshStart().LoadFromAssemblyName(new AssemblyName("Example")).EntryPoint.Invoke(null, new object[] { args });
        }
        finally
        {
            Console.SetOut(stdout);
        }
        return output.ToString();
    }

    /// <summary>The output of the last "show" command.</summary>
    public static string LastShow(string output)
    {
        return output.Substring(output.LastIndexOf("scene "));
    }

    public static string Repeat(string command, int times)
    {
        return string.Concat(System.Linq.Enumerable.Repeat(command + "\n", times));
    }
}
