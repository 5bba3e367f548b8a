/*
 * Converts the settings of a global BtmBlockSwitch actor to and from a JsonObject, storing only
 * the fields whose values differ from a reference prefab. save checks the fields one by one and
 * adds a key for each difference. load looks up the same keys and assigns only those it finds,
 * leaving every other field as it was. An actor rebuilt by load therefore matches the saved one
 * only if it starts with the prefab's values. Some keys are shorter than their field names, and
 * those strings must stay identical in both methods.
 */
using UnityEngine;
using Boomlagoon.Json;

namespace Factory.Data
{
    public static class BtmBlockSwitch
    {
        /// <summary>
        /// Returns a new JsonObject and modifies neither argument. For example, a switch whose only
        /// change from its prefab is ActivableE set differently gives an object with the single key
        /// E.
        /// </summary>
        public static JsonObject save(global::BtmBlockSwitch _actor, global::BtmBlockSwitch _prefab)
        {
            JsonObject json = new JsonObject();

            // SwitchID is a string, so != compares its text rather than the object reference, and
            // an equal ID is not written.
            if (_actor.SwitchID != _prefab.SwitchID)
            {
                json.Add("SwitchID", _actor.SwitchID);
            }

            if (_actor.HideSwitchIdIcon != _prefab.HideSwitchIdIcon)
            {
                json.Add("HideSwitchIdIcon", _actor.HideSwitchIdIcon);
            }

            if (_actor.ToggleActivation != _prefab.ToggleActivation)
            {
                json.Add("ToggleActivation", _actor.ToggleActivation);
            }

            if (_actor.AllowLinkFeedback != _prefab.AllowLinkFeedback)
            {
                json.Add("AllowLinkFeedback", _actor.AllowLinkFeedback);
            }

            if (_actor.OneShotActivation != _prefab.OneShotActivation)
            {
                // The key is OneShot, not OneShotActivation. load must look up this same string or
                // the value is lost on load.
                json.Add("OneShot", _actor.OneShotActivation);
            }

            if (_actor.ActivableN != _prefab.ActivableN)
            {
                // N, S, E and W hold the Activable flags and are distinct from the StickN to
                // StickW keys written below.
                json.Add("N", _actor.ActivableN);
            }

            if (_actor.ActivableS != _prefab.ActivableS)
            {
                json.Add("S", _actor.ActivableS);
            }

            if (_actor.ActivableE != _prefab.ActivableE)
            {
                json.Add("E", _actor.ActivableE);
            }

            if (_actor.ActivableW != _prefab.ActivableW)
            {
                json.Add("W", _actor.ActivableW);
            }

            if (_actor.Material != _prefab.Material)
            {
                json.Add("Material", _actor.Material);
            }

            if (_actor.StickN != _prefab.StickN)
            {
                json.Add("StickN", _actor.StickN);
            }

            if (_actor.StickS != _prefab.StickS)
            {
                json.Add("StickS", _actor.StickS);
            }

            if (_actor.StickE != _prefab.StickE)
            {
                json.Add("StickE", _actor.StickE);
            }

            if (_actor.StickW != _prefab.StickW)
            {
                json.Add("StickW", _actor.StickW);
            }

            return json;
        }

        /// <summary>
        /// Copies each key present in _json onto _actor in place. An empty object changes nothing,
        /// and key order is irrelevant because each lookup is by name.
        /// </summary>
        public static void load(global::BtmBlockSwitch _actor, JsonObject _json)
        {
            // Reused for every lookup, and each successful TryGetValue replaces its contents.
            JsonValue json;
            if (_json.TryGetValue("SwitchID", out json))
            {
                {
                    // SwitchID is read back with a string cast, mirroring how save adds it.
                    _actor.SwitchID = ((string)json);
                }
            }

            if (_json.TryGetValue("HideSwitchIdIcon", out json))
            {
                {
                    _actor.HideSwitchIdIcon = ((bool)json);
                }
            }

            if (_json.TryGetValue("ToggleActivation", out json))
            {
                {
                    _actor.ToggleActivation = ((bool)json);
                }
            }

            if (_json.TryGetValue("AllowLinkFeedback", out json))
            {
                {
                    _actor.AllowLinkFeedback = ((bool)json);
                }
            }

            if (_json.TryGetValue("OneShot", out json))
            {
                {
                    // Reads the OneShot key into OneShotActivation.
                    _actor.OneShotActivation = ((bool)json);
                }
            }

            if (_json.TryGetValue("N", out json))
            {
                {
                    _actor.ActivableN = ((bool)json);
                }
            }

            if (_json.TryGetValue("S", out json))
            {
                {
                    _actor.ActivableS = ((bool)json);
                }
            }

            if (_json.TryGetValue("E", out json))
            {
                {
                    _actor.ActivableE = ((bool)json);
                }
            }

            if (_json.TryGetValue("W", out json))
            {
                {
                    _actor.ActivableW = ((bool)json);
                }
            }

            if (_json.TryGetValue("Material", out json))
            {
                {
                    // Material is read as an int and cast to eMaterial, and any int is accepted by
                    // the cast.
                    _actor.Material = ((eMaterial)((int)json));
                }
            }

            if (_json.TryGetValue("StickN", out json))
            {
                {
                    _actor.StickN = ((bool)json);
                }
            }

            if (_json.TryGetValue("StickS", out json))
            {
                {
                    _actor.StickS = ((bool)json);
                }
            }

            if (_json.TryGetValue("StickE", out json))
            {
                {
                    _actor.StickE = ((bool)json);
                }
            }

            if (_json.TryGetValue("StickW", out json))
            {
                {
                    _actor.StickW = ((bool)json);
                }
            }

        }
    }
}
