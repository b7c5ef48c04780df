using Luminosity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

[System.Serializable]
public class SaveState
{
    /// <summary>
    /// Serialized under the key "Data"; renaming the field keeps the file layout, but changing this
    /// name orphans existing saves.
    /// </summary>
    [JsonProperty("Data")]
    private Dictionary<string, object> saveData;

    public SaveState()
    {
        saveData = new Dictionary<string, object>();
    }

    public void Set(string key, object value)
    {
        if (saveData.ContainsKey(key))
        {
            saveData[key] = value;
        }
        else
        {
            saveData.Add(key, value);
        }
    }

    /// <summary>
    /// Returns defValue when the key is missing, when no conversion applies, or when conversion
    /// throws. JSON numbers come back as long or double, so int and float keys are narrowed; other
    /// stored values arrive as JToken and are converted once with ToObject.
    /// </summary>
    public T Get<T>(string key, T defValue)
    {
        object value = null;
        if (saveData.TryGetValue(key, out value))
        {
            if (value is T)
            {
                return (T)value;
            }
            else // attempt to convert type (json serialization loses type information)
            {
                try
                {
                    if (typeof(T) == typeof(int) && value is long)
                    {
                        // A stored long outside the int range makes ToInt32 throw, which falls
                        // through to defValue.
                        return (T)(object)System.Convert.ToInt32(value);
                    }
                    else if (typeof(T) == typeof(float) && value is double)
                    {
                        return (T)(object)System.Convert.ToSingle(value);
                    }
                    else if (value is JToken)
                    {
                        // Kept in place of the token, so a value changed in place is saved.
                        T converted = ((JToken)value).ToObject<T>();
                        saveData[key] = converted;
                        return converted;
                    }
                }
                catch
                {
                    return defValue;
                }
            }
        }

        return defValue;
    }

    public bool Has(string key)
    {
        return saveData.ContainsKey(key);
    }

    public void Delete(string key)
    {
        saveData.Remove(key);
    }

    public void DeleteAll()
    {
        saveData.Clear();
    }
}
