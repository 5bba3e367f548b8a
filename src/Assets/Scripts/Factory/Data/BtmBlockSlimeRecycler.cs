/*
 * Converts a global BtmBlockSlimeRecycler actor's two direction fields, its Material and its four
 * Stick flags to and from a JsonObject. save records only the fields that differ from the prefab.
 * load applies only the keys it finds, so a field missing from the object keeps whatever value the
 * actor already holds. Calling load on an actor that starts with the prefab's values reproduces
 * the saved state.
 */
using UnityEngine;
using Boomlagoon.Json;

namespace Factory.Data
{
    public static class BtmBlockSlimeRecycler
    {
        /// <summary>
        /// Returns a new JsonObject and leaves both arguments unchanged. For example, if
        /// TransformDir2 and StickW differ from the prefab, only those two keys are added.
        /// </summary>
        public static JsonObject save(global::BtmBlockSlimeRecycler _actor, global::BtmBlockSlimeRecycler _prefab)
        {
            JsonObject json = new JsonObject();

            // TransformDir1 and TransformDir2 are saved under separate keys, so each can differ
            // from the prefab independently.
            if (_actor.TransformDir1 != _prefab.TransformDir1)
            {
                json.Add("TransformDir1", _actor.TransformDir1);
            }

            if (_actor.TransformDir2 != _prefab.TransformDir2)
            {
                json.Add("TransformDir2", _actor.TransformDir2);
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
        /// Applies each present key to _actor in place. The order of the keys in _json does not
        /// matter, because each is fetched by name.
        /// </summary>
        public static void load(global::BtmBlockSlimeRecycler _actor, JsonObject _json)
        {
            JsonValue json;
            if (_json.TryGetValue("TransformDir1", out json))
            {
                {
                    // Each direction is read as an int and cast to eDirection, and the cast
                    // accepts values that match no named member.
                    _actor.TransformDir1 = ((eDirection)((int)json));
                }
            }

            if (_json.TryGetValue("TransformDir2", out json))
            {
                {
                    _actor.TransformDir2 = ((eDirection)((int)json));
                }
            }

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
