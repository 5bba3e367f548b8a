/*
 * Saves an electric block as a diff against its prefab and restores it. save writes the four
 * Connector flags, the material and the four Stick flags, but only where the instance differs from
 * the prefab. load assigns only the keys present, so a missing key keeps the actor's current value
 * rather than resetting it to the prefab's.
 */
using System;
using UnityEngine;
using Boomlagoon.Json;
using Factory;
using Factory.Addons;
using Factory.Blocks;
using Factory.Model;
using Factory.Scenes;
using Factory.Scenes.LeFort;
using Factory.Data;
using Factory.Inputs;
using InternalRealtimeCSG;
using TMD;
using eKeys = Factory.Inputs.Keys;
using File = System.IO.File;
using Object = UnityEngine.Object;

namespace Factory.Data
{

public static class BtmBlockElectric                       
{
	/// <summary>
	/// global:: refers to the component type rather than this same-named static class.
	/// </summary>
	public static JsonObject save(global::BtmBlockElectric _actor,global::BtmBlockElectric _prefab)
	{
		JsonObject result = new JsonObject();
		// Example: on a prefab with every connector false, an instance with only the north
		// connector set yields just ConnectorN with true.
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

	/// <summary>
	/// Each key is looked up on its own, so reordering these blocks changes nothing, but the key
	/// strings must stay identical to those in save.
	/// </summary>
	public static void load(global::BtmBlockElectric _actor,JsonObject _json)
	{
		JsonValue value;
		if(_json.TryGetValue("ConnectorN", out value))
			_actor.ConnectorN = (bool)value;
		if(_json.TryGetValue("ConnectorS", out value))
			_actor.ConnectorS = (bool)value;
		if(_json.TryGetValue("ConnectorW", out value))
			_actor.ConnectorW = (bool)value;
		if(_json.TryGetValue("ConnectorE", out value))
			_actor.ConnectorE = (bool)value;
		// The integer is cast to eMaterial with no range check.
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
