/*
 * Stores a placed BtmBlockLaserMirror's direction, material and four Stick flags as JSON, omitting
 * every field that equals the prefab's. load writes back only the keys it finds, so it relies on
 * the actor starting from prefab values. Unlike most blocks here, Direction uses the mirror's own
 * nested eMirrorDirection type rather than the shared eDirection.
 */
using System;
using Boomlagoon.Json;

namespace Factory.Data
{
    public static class BtmBlockLaserMirror
    {
        public static JsonObject save( global::BtmBlockLaserMirror _actor, global::BtmBlockLaserMirror _prefab )
        {
            var json_object = new JsonObject();
            
            // This compares eMirrorDirection values; the key name Direction is shared with other
            // blocks, but the enum behind it is different.
            if( _actor.Direction != _prefab.Direction )
            {
                json_object[ "Direction" ] = _actor.Direction;
            }
            
            if( _actor.Material != _prefab.Material )
            {
                json_object[ "Material" ] = _actor.Material;
            }
            
            if( _actor.StickN != _prefab.StickN )
            {
                json_object[ "StickN" ] = _actor.StickN;
            }
            
            if( _actor.StickS != _prefab.StickS )
            {
                json_object[ "StickS" ] = _actor.StickS;
            }
            
            if( _actor.StickE != _prefab.StickE )
            {
                json_object[ "StickE" ] = _actor.StickE;
            }
            
            if( _actor.StickW != _prefab.StickW )
            {
                json_object[ "StickW" ] = _actor.StickW;
            }
            
            return json_object;
        }
        
        public static void load( global::BtmBlockLaserMirror _actor, JsonObject _json )
        {
            JsonValue json_value;
            
            if( _json.TryGetValue( "Direction", out json_value ) )
            {
                // The stored number is cast to BtmBlockLaserMirror.eMirrorDirection, not
                // eDirection, so a delta saved from another block type would be read against a
                // different set of members.
                _actor.Direction = (global::BtmBlockLaserMirror.eMirrorDirection)((int)json_value);
            }
            
            if( _json.TryGetValue( "Material", out json_value ) )
            {
                _actor.Material = (global::eMaterial)((int)json_value);
            }
            
            if( _json.TryGetValue( "StickN", out json_value ) )
            {
                _actor.StickN = (bool)json_value;
            }
            
            if( _json.TryGetValue( "StickS", out json_value ) )
            {
                _actor.StickS = (bool)json_value;
            }
            
            if( _json.TryGetValue( "StickE", out json_value ) )
            {
                _actor.StickE = (bool)json_value;
            }
            
            if( _json.TryGetValue( "StickW", out json_value ) )
            {
                _actor.StickW = (bool)json_value;
            }
        }
    }
}
