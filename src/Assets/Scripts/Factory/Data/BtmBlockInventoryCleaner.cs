/*
 * Saves and restores the settings of a placed BtmBlockInventoryCleaner as a JSON delta against a
 * prefab. save compares fifteen fields of the actor with the same fields of the prefab and writes
 * only the fields that differ, each under a fixed string key. load looks up each of those keys and
 * overwrites the matching field only when that key is present. Fields equal to the prefab are
 * never written, so a load restores the saved state only onto an actor that already holds the
 * prefab's values. The key strings in the two methods must stay identical, or saved data stops
 * loading.
 */
using Boomlagoon.Json;

namespace Factory.Data
{
    /// <summary>
    /// This static class has the same name as the component it serializes and sits inside
    /// Factory.Data, so the parameters need global:: to reach the component; without it the name
    /// would resolve to this static class.
    /// </summary>
    public static class BtmBlockInventoryCleaner
    {
        /// <summary>
        /// Builds the delta one field at a time. For example, if SwitchCount is 3 on the actor and
        /// 1 on the prefab and every other field matches, the result is the single pair
        /// SwitchCount: 3. A null actor or prefab throws NullReferenceException on the first field
        /// access.
        /// </summary>
        public static JsonObject save( global::BtmBlockInventoryCleaner _actor, global::BtmBlockInventoryCleaner _prefab )
        {
            var json_object = new JsonObject();
            
            // string != compares contents rather than references, so a SwitchID with the same text
            // as the prefab's counts as unchanged and is skipped.
            if( _actor.SwitchID != _prefab.SwitchID )
            {
                json_object[ "SwitchID" ] = _actor.SwitchID;
            }
            
            if( _actor.HideSwitchIdIcon != _prefab.HideSwitchIdIcon )
            {
                json_object[ "HideSwitchIdIcon" ] = _actor.HideSwitchIdIcon;
            }
            
            if( _actor.TickChannel != _prefab.TickChannel )
            {
                json_object[ "TickChannel" ] = _actor.TickChannel;
            }
            
            if( _actor.Tick1 != _prefab.Tick1 )
            {
                json_object[ "Tick1" ] = _actor.Tick1;
            }
            
            if( _actor.Tick2 != _prefab.Tick2 )
            {
                json_object[ "Tick2" ] = _actor.Tick2;
            }
            
            if( _actor.Tick3 != _prefab.Tick3 )
            {
                json_object[ "Tick3" ] = _actor.Tick3;
            }
            
            if( _actor.Tick4 != _prefab.Tick4 )
            {
                json_object[ "Tick4" ] = _actor.Tick4;
            }
            
            if( _actor.SwitchCount != _prefab.SwitchCount )
            {
                json_object[ "SwitchCount" ] = _actor.SwitchCount;
            }
            
            // Direction is an eDirection enum; load reads this key back through an int cast, so
            // whatever form the enum is stored in must convert to an int.
            if( _actor.Direction != _prefab.Direction )
            {
                json_object[ "Direction" ] = _actor.Direction;
            }
            
            if( _actor.StartClosed != _prefab.StartClosed )
            {
                json_object[ "StartClosed" ] = _actor.StartClosed;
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
            
            // When every field matches the prefab, this is an empty object rather than null, and
            // loading it changes nothing.
            return json_object;
        }
        
        /// <summary>
        /// Applies a delta made by save. Each key is checked on its own with TryGetValue, so an
        /// absent key leaves the actor's current value in place, and the order of the checks does
        /// not affect the result. Keys that are not listed here are ignored.
        /// </summary>
        public static void load( global::BtmBlockInventoryCleaner _actor, JsonObject _json )
        {
            JsonValue json_value;
            
            if( _json.TryGetValue( "SwitchID", out json_value ) )
            {
                _actor.SwitchID = (string)json_value;
            }
            
            if( _json.TryGetValue( "HideSwitchIdIcon", out json_value ) )
            {
                _actor.HideSwitchIdIcon = (bool)json_value;
            }
            
            if( _json.TryGetValue( "TickChannel", out json_value ) )
            {
                _actor.TickChannel = (int)json_value;
            }
            
            if( _json.TryGetValue( "Tick1", out json_value ) )
            {
                _actor.Tick1 = (bool)json_value;
            }
            
            if( _json.TryGetValue( "Tick2", out json_value ) )
            {
                _actor.Tick2 = (bool)json_value;
            }
            
            if( _json.TryGetValue( "Tick3", out json_value ) )
            {
                _actor.Tick3 = (bool)json_value;
            }
            
            if( _json.TryGetValue( "Tick4", out json_value ) )
            {
                _actor.Tick4 = (bool)json_value;
            }
            
            if( _json.TryGetValue( "SwitchCount", out json_value ) )
            {
                _actor.SwitchCount = (int)json_value;
            }
            
            if( _json.TryGetValue( "Direction", out json_value ) )
            {
                // The int is cast straight to eDirection. C# does not range-check enum casts, so a
                // number that matches no member is still assigned.
                _actor.Direction = (global::eDirection)((int)json_value);
            }
            
            if( _json.TryGetValue( "StartClosed", out json_value ) )
            {
                _actor.StartClosed = (bool)json_value;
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
