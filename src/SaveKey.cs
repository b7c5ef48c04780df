/*
 * Typed handle to one named entry in either the global or the session SaveState. The state is
 * picked on each access, so the key follows whatever SaveSystem instance exists. Without one,
 * reads return the default and writes are dropped.
 */
using Luminosity;


public class SaveKey<T> where T : struct
{
    private T defaultValue;
    private string name;
    private bool isGlobal;

    public SaveKey(string name, T defaultValue, bool isGlobal)
    {
        this.isGlobal = isGlobal;
        this.name = name;
        this.defaultValue = defaultValue;
    }

    public event System.Action<T> Changed;

    public bool IsSet
    {
        get
        {
            SaveState save = GetSaveState();
            return save != null && save.Has(name);
        }
    }

    public string Name { get { return name; } }

    public T Value
    {
        get { return Get(); }
        set { Set(value); }
    }

    public T Get()
    {
        SaveState save = GetSaveState();
        return (save != null) ? save.Get<T>(name, defaultValue) : defaultValue;
    }

    public void Set(T value)
    {
        SaveState save = GetSaveState();
        if (save != null)
        {
            save.Set(name, value);
            // Changed fires only after a value reached a save state, not when Set was dropped.
            if (Changed != null)
            {
                Changed(value);
            }
        }
    }

    /// <summary>
    /// Writes the default rather than deleting the entry, so IsSet stays true afterwards.
    /// </summary>
    public void Reset()
    {
        Set(defaultValue);
    }

    public bool IsType(System.Type type)
    {
        // Exact match only; a base type or interface of T returns false.
        return typeof(T).Equals(type);
    }

    private SaveState GetSaveState()
    {
        return isGlobal ? SaveSystem.GlobalState : SaveSystem.Session;
    }
}
