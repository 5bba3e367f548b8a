/*
 * Converts a placed BtmBlockManualSwitch to and from a JSON delta against its prefab, covering
 * switch, activation, material and Stick settings. Several keys are shorter than their fields:
 * OneShotActivation is stored as OneShot, and ActivableN, S, E and W as N, S, E and W. save writes
 * a key only when the actor's field differs from the prefab's. load reads the same short keys and
 * updates only the fields whose keys are present, so the actor should start from prefab values.
 */
using Boomlagoon.Json;

namespace Factory.Data
{
    /// <summary>
    /// global:: in the method signatures selects the switch component, because inside Factory.Data
    /// the bare name refers to this static class.
    /// </summary>
    public static class BtmBlockManualSwitch
    {
        /// <summary>
        /// For example, an actor with ActivableE set to true where the prefab has false, and all
        /// else equal, yields only E: true.
        /// </summary>
        public static JsonObject save( global::BtmBlockManualSwitch _actor, global::BtmBlockManualSwitch _prefab )
        {
            var json_object = new JsonObject();
            
            if( _actor.SwitchID != _prefab.SwitchID )
            {
                json_object[ "SwitchID" ] = _actor.SwitchID;
            }
            
            if( _actor.HideSwitchIdIcon != _prefab.HideSwitchIdIcon )
            {
                json_object[ "HideSwitchIdIcon" ] = _actor.HideSwitchIdIcon;
            }
            
            if( _actor.ToggleActivation != _prefab.ToggleActivation )
            {
                json_object[ "ToggleActivation" ] = _actor.ToggleActivation;
            }
            
            if( _actor.AllowLinkFeedback != _prefab.AllowLinkFeedback )
            {
                json_object[ "AllowLinkFeedback" ] = _actor.AllowLinkFeedback;
            }
            
            if( _actor.OneShotActivation != _prefab.OneShotActivation )
            {
                // Stored as OneShot; load reads this same short key, so changing it in one method
                // alone loses the setting.
                json_object[ "OneShot" ] = _actor.OneShotActivation;
            }
            
            if( _actor.ActivableN != _prefab.ActivableN )
            {
                // The single-letter keys N, S, E and W hold the Activable flags. The separate
                // StickN through StickW flags keep their full names, so the two sets of keys do
                // not collide.
                json_object[ "N" ] = _actor.ActivableN;
            }
            
            if( _actor.ActivableS != _prefab.ActivableS )
            {
                json_object[ "S" ] = _actor.ActivableS;
            }
            
            if( _actor.ActivableE != _prefab.ActivableE )
            {
                json_object[ "E" ] = _actor.ActivableE;
            }
            
            if( _actor.ActivableW != _prefab.ActivableW )
            {
                json_object[ "W" ] = _actor.ActivableW;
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
        
        /// <summary>
        /// Each key is applied independently, and keys absent from the delta keep the actor's
        /// current values. A null _json throws on the first lookup.
        /// </summary>
        public static void load( global::BtmBlockManualSwitch _actor, JsonObject _json )
        {
            JsonValue json_value;
            
            if( _json.TryGetValue( "SwitchID", out json_value ) )
            {
                // SwitchID is converted back to a string; the other fields in this method, apart
                // from Material, are read as bools.
                _actor.SwitchID = (string)json_value;
            }
            
            if( _json.TryGetValue( "HideSwitchIdIcon", out json_value ) )
            {
                _actor.HideSwitchIdIcon = (bool)json_value;
            }
            
            if( _json.TryGetValue( "ToggleActivation", out json_value ) )
            {
                _actor.ToggleActivation = (bool)json_value;
            }
            
            if( _json.TryGetValue( "AllowLinkFeedback", out json_value ) )
            {
                _actor.AllowLinkFeedback = (bool)json_value;
            }
            
            if( _json.TryGetValue( "OneShot", out json_value ) )
            {
                _actor.OneShotActivation = (bool)json_value;
            }
            
            if( _json.TryGetValue( "N", out json_value ) )
            {
                _actor.ActivableN = (bool)json_value;
            }
            
            if( _json.TryGetValue( "S", out json_value ) )
            {
                _actor.ActivableS = (bool)json_value;
            }
            
            if( _json.TryGetValue( "E", out json_value ) )
            {
                _actor.ActivableE = (bool)json_value;
            }
            
            if( _json.TryGetValue( "W", out json_value ) )
            {
                _actor.ActivableW = (bool)json_value;
            }
            
            if( _json.TryGetValue( "Material", out json_value ) )
            {
                // Material is cast from int to eMaterial unchecked, so a number with no enum
                // member is still assigned.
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
