/*
 * Converts a placed BtmBlockPipe's settings into a prefab-relative JSON delta and back. The
 * settings are the HACK_DiscardCameraMove enum, four Pipe flags, LinkOtherScreen, Material and
 * four Stick flags. save writes only the fields that differ from the prefab. load assigns only the
 * fields whose keys exist, so values the delta omits are kept from the actor's state before the
 * call. The HACK_DiscardCameraMove enum type is nested in BtmBlockPipe, and the pipe-entrance
 * serializer reads it too.
 */
using System;
using Boomlagoon.Json;

namespace Factory.Data
{
    public static class BtmBlockPipe
    {
        /// <summary>
        /// For example, a pipe whose PipeW and PipeE are set where the prefab has both clear, with
        /// everything else matching, saves just those two keys.
        /// </summary>
        public static JsonObject save( global::BtmBlockPipe _actor, global::BtmBlockPipe _prefab )
        {
            var json_object = new JsonObject();
            
            // This compares values of the nested eHACK_CameraMoveModifier enum, which load casts
            // back from an int.
            if( _actor.HACK_DiscardCameraMove != _prefab.HACK_DiscardCameraMove )
            {
                json_object[ "HACK_DiscardCameraMove" ] = _actor.HACK_DiscardCameraMove;
            }
            
            // The Pipe flags are written in the order N, S, W, E, unlike the N, S, E, W order of
            // the Stick flags. Lookups are by key, so the order does not change the saved data or
            // the load.
            if( _actor.PipeN != _prefab.PipeN )
            {
                json_object[ "PipeN" ] = _actor.PipeN;
            }
            
            if( _actor.PipeS != _prefab.PipeS )
            {
                json_object[ "PipeS" ] = _actor.PipeS;
            }
            
            if( _actor.PipeW != _prefab.PipeW )
            {
                json_object[ "PipeW" ] = _actor.PipeW;
            }
            
            if( _actor.PipeE != _prefab.PipeE )
            {
                json_object[ "PipeE" ] = _actor.PipeE;
            }
            
            if( _actor.LinkOtherScreen != _prefab.LinkOtherScreen )
            {
                json_object[ "LinkOtherScreen" ] = _actor.LinkOtherScreen;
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
            
            // An unchanged pipe gives an empty object, and loading that empty object leaves the
            // actor untouched.
            return json_object;
        }
        
        public static void load( global::BtmBlockPipe _actor, JsonObject _json )
        {
            JsonValue json_value;
            
            if( _json.TryGetValue( "HACK_DiscardCameraMove", out json_value ) )
            {
                // The integer is cast to BtmBlockPipe.eHACK_CameraMoveModifier without a range
                // check, so an unknown number is stored as is.
                _actor.HACK_DiscardCameraMove = (global::BtmBlockPipe.eHACK_CameraMoveModifier)((int)json_value);
            }
            
            if( _json.TryGetValue( "PipeN", out json_value ) )
            {
                _actor.PipeN = (bool)json_value;
            }
            
            if( _json.TryGetValue( "PipeS", out json_value ) )
            {
                _actor.PipeS = (bool)json_value;
            }
            
            if( _json.TryGetValue( "PipeW", out json_value ) )
            {
                _actor.PipeW = (bool)json_value;
            }
            
            if( _json.TryGetValue( "PipeE", out json_value ) )
            {
                _actor.PipeE = (bool)json_value;
            }
            
            if( _json.TryGetValue( "LinkOtherScreen", out json_value ) )
            {
                // LinkOtherScreen is read as a bool, like the Pipe and Stick flags around it.
                _actor.LinkOtherScreen = (bool)json_value;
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
