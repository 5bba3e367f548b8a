/*
 * Keeps the player's settings in one Data object: Awake registers the manager under
 * Manager.settings and fills Data from the settings file of the save folder, and save() writes it
 * back whole. The gamepad mapping goes through reflection. Each public InputButtonMapping field of
 * GamepadMappings becomes a JSON member named after the field, holding its KeyCode as an integer.
 * Reading sets those inputs back on a fresh GamepadMappings. A missing, empty or unparsable file
 * leaves the defaults, a null gamepad.
 */
using System;
using System.Reflection;
using Boomlagoon.Json;
using UnityEngine;

/// <summary>
/// The player's settings (Manager.settings), kept in a file of the game's save folder: read when it wakes up, written by save().
/// </summary>
public class UserSettingsManager : MonoBehaviour
{
    public const string fileName = "settings.json";

    [Serializable]
    public class Data
    {
        /// <summary>The player's gamepad mapping, null while the defaults are used.</summary>
        public GamepadMappings gamepad;
    }

    public Data data { get; private set; }

    protected void Awake()
    {
        Manager.settings = this;
        load();
    }

    protected void OnDestroy()
    {
        if (Manager.settings == this) {
            Manager.settings = null;
        }
    }

    private void load()
    {
        // Data is replaced before anything is read, so every early return still leaves a non-null
        // Data whose gamepad is null.
        data = new Data();

        string content = GameSaveUtility.readFile(fileName);
        if (content.isNullOrEmpty()) {
            return;
        }

        JsonObject json = JsonObject.Parse(content);
        if (json == null) {
            return;
        }
        JsonValue gamepad = json.GetValue("gamepad");
        if (gamepad != null && gamepad.Type == JsonValueType.Object) {
            data.gamepad = readMappings(gamepad.Obj);
        }
    }

    public void save()
    {
        var json = new JsonObject();
        // A null mapping is written as JSON null, which load skips because it only reads an
        // object, so the defaults come back next time.
        json.Add("gamepad", data.gamepad != null ? writeMappings(data.gamepad) : JsonValue.Null);
        GameSaveUtility.writeFile(fileName, json.ToString());
    }

    // one number (the KeyCode) for each InputButtonMapping of the mapping
    private static JsonObject writeMappings(GamepadMappings _mappings)
    {
        var json = new JsonObject();
        foreach (FieldInfo field in typeof(GamepadMappings).GetFields()) {
            if (field.FieldType == typeof(InputButtonMapping)) {
                json.Add(field.Name, (int)((InputButtonMapping)field.GetValue(_mappings)).input);
            }
        }
        return json;
    }

    private static GamepadMappings readMappings(JsonObject _json)
    {
        var mappings = new GamepadMappings();
        foreach (FieldInfo field in typeof(GamepadMappings).GetFields()) {
            JsonValue value = _json.GetValue(field.Name);
            // A field missing from the file keeps the value a new GamepadMappings gives it.
            if (field.FieldType == typeof(InputButtonMapping) && value != null) {
                ((InputButtonMapping)field.GetValue(mappings)).input = (KeyCode)(int)value;
            }
        }
        // Set even when no field matched: an empty object {} still yields a mapping marked as
        // having data.
        mappings.hasData = true;
        return mappings;
    }
}
