// What every test shares: one test at a time (the engine stand-in and GlobalData are static), and
// each test begins from an empty world, GlobalData as first loaded and empty PlayerPrefs.
using System.Reflection;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Host : IDisposable
{
    static readonly FieldInfo[] fields = typeof(GlobalData).GetFields(BindingFlags.Public | BindingFlags.Static);
    static readonly object[] initial = fields.Select(f => Copy(f.GetValue(null))).ToArray();

    static object Copy(object value) => value is Array a ? a.Clone() : value is List<int> l ? new List<int>(l) : value;

    protected Host() => Restart();

    /// <summary>An empty world, GlobalData as first loaded and empty PlayerPrefs, as a new process would have.</summary>
    protected static void Restart()
    {
        World.Reset();
        for (int i = 0; i < fields.Length; i++) fields[i].SetValue(null, Copy(initial[i]));
    }

    public void Dispose() => Assert.Equal("", string.Join("\n", Debug.Logged.Where(line => line.StartsWith("Exception"))));

    protected static T Find<T>() where T : Object => Object.FindObjectOfType<T>();
}
