/*
 * Converts a global BtmBlockSubActor actor's Material and four Stick flags to and from a
 * JsonObject. save writes only the values that differ from the prefab. load restores only the keys
 * present, so any field not in the object keeps the actor's current value.
 */
using UnityEngine;
using Boomlagoon.Json;

namespace Factory.Data
{
    public static class BtmBlockSubActor
    {
        /// <summary>
        /// Returns a new JsonObject that holds at most five keys, one per field differing from the
        /// prefab. Identical actors give an empty object.
        /// </summary>
        public static JsonObject save(global::BtmBlockSubActor _actor, global::BtmBlockSubActor _prefab)
        {
            JsonObject json = new JsonObject();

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
        /// Writes present keys onto _actor in place. Material is read as an int and cast to
        /// eMaterial, and the cast accepts any int.
        /// </summary>
        public static void load(global::BtmBlockSubActor _actor, JsonObject _json)
        {
            JsonValue json;
            if (_json.TryGetValue("Material", out json))
            {
                {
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
