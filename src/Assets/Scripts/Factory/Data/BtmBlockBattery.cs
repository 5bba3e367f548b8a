/*
 * Saves a BtmBlockBattery as a JSON delta against its prefab and loads such a delta back. The
 * delta covers its charge settings, its toggle frequency, four connector flags, Material and four
 * stick flags. Only differing fields get a key, and load touches only the keys present, so an
 * actor must start from the prefab's values for the round trip to hold.
 */
using System;
using Boomlagoon.Json;
namespace Factory.Data
{

public static class BtmBlockBattery
{
	public static JsonObject save(global::BtmBlockBattery _actor,global::BtmBlockBattery _prefab)
	{
		JsonObject result = new JsonObject();
		if(_actor.StartsCharged != _prefab.StartsCharged)
			result.Add("StartCharged", _actor.StartsCharged);
		if(_actor.CanBeUncharged != _prefab.CanBeUncharged)
			result.Add("CanBeUncharged", _actor.CanBeUncharged);
		// Floats are compared exactly: prefab 1.0 and actor 1.0 writes nothing, while actor 0.5
		// writes ToggleFreq 0.5.
		if(_actor.ToggleFreq != _prefab.ToggleFreq)
			result.Add("ToggleFreq", _actor.ToggleFreq);
		if(_actor.ConnectorN != _prefab.ConnectorN)
			result.Add("ConnectorN", _actor.ConnectorN);
		if(_actor.ConnectorS != _prefab.ConnectorS)
			result.Add("ConnectorS", _actor.ConnectorS);
		if(_actor.ConnectorW != _prefab.ConnectorW)
			result.Add("ConnectorW", _actor.ConnectorW);
		if(_actor.ConnectorE != _prefab.ConnectorE)
			result.Add("ConnectorE", _actor.ConnectorE);
		if(_actor.Material != _prefab.Material)
			result.Add("Material", _actor.Material);
		if(_actor.StickN != _prefab.StickN)
			result.Add("StickN", _actor.StickN);
		if(_actor.StickS != _prefab.StickS)
			result.Add("StickS", _actor.StickS);
		if(_actor.StickE != _prefab.StickE)
			result.Add("StickE", _actor.StickE);
		if(_actor.StickW != _prefab.StickW)
			result.Add("StickW", _actor.StickW);
		return result;
	}

	public static void load(global::BtmBlockBattery _actor,JsonObject _json)
	{
		// Keys are looked up by name, so their order in the JSON does not matter.
		JsonValue value;
		if(_json.TryGetValue("StartCharged", out value))
			_actor.StartsCharged = (bool)value;
		if(_json.TryGetValue("CanBeUncharged", out value))
			_actor.CanBeUncharged = (bool)value;
		if(_json.TryGetValue("ToggleFreq", out value))
			_actor.ToggleFreq = (float)value;
		if(_json.TryGetValue("ConnectorN", out value))
			_actor.ConnectorN = (bool)value;
		if(_json.TryGetValue("ConnectorS", out value))
			_actor.ConnectorS = (bool)value;
		if(_json.TryGetValue("ConnectorW", out value))
			_actor.ConnectorW = (bool)value;
		if(_json.TryGetValue("ConnectorE", out value))
			_actor.ConnectorE = (bool)value;
		if(_json.TryGetValue("Material", out value))
			_actor.Material = (eMaterial)(int)value;
		if(_json.TryGetValue("StickN", out value))
			_actor.StickN = (bool)value;
		if(_json.TryGetValue("StickS", out value))
			_actor.StickS = (bool)value;
		if(_json.TryGetValue("StickE", out value))
			_actor.StickE = (bool)value;
		if(_json.TryGetValue("StickW", out value))
			_actor.StickW = (bool)value;
	}
}}
